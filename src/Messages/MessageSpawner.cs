/*
 * Spawns an instance of a message prefab at a spawn point, keeps at most one instance current, and
 * plays a speech sound as it shows. A newer spawn or CancelCurrent hides and destroys the current
 * instance without raising the finished event. Only when the instance completes is it destroyed
 * and the finished event forwarded.
 */
using SpaceWash.Settings;
using UnityEngine;
using UnityEngine.Events;

namespace SpaceWash.Messages
{
    public sealed class MessageSpawner : MonoBehaviour
    {
        [SerializeField]
        private IdleMessage _prefab;

        [SerializeField]
        private DeafultMessage _message;

        [Tooltip("Where the message appears. Independent of the speaker / line endpoint."), SerializeField]
        private Transform _spawnPoint;

        [Tooltip("Line endpoint 1. Defaults to this object."), SerializeField]
        private Transform _source;

        [SerializeField]
        private bool _followSpawnPoint = true;

        [SerializeField]
        private bool _spawnOnStart;

        [SerializeField]
        private UnityEvent _onMessageFinished = new UnityEvent();

        public IdleMessage CurrentMessage { get; private set; }

        private void Start()
        {
            if (_spawnOnStart)
                SpawnConfigured();
        }

        [ContextMenu("Spawn Configured Message")]
        public void SpawnConfigured() => Spawn(_message);

        public IdleMessage Spawn(DeafultMessage data, SpeechTone tone = SpeechTone.Neutral) =>
            SpawnAt(data, _spawnPoint, _source, tone);

        public IdleMessage SpawnAt(DeafultMessage data, Transform spawnPoint, Transform source,
            SpeechTone tone = SpeechTone.Neutral)
        {
            if (!Application.isPlaying)
            {
                Debug.LogWarning("Messages are spawned in Play Mode.", this);
                return null;
            }

            if (_prefab == null || data == null || spawnPoint == null)
            {
                Debug.LogWarning("Assign Message Prefab, Message and Spawn Point before spawning.", this);
                return null;
            }

            // Replaces the previous message, which is destroyed silently rather than reported as
            // finished.
            CancelCurrent();

            var message = Instantiate(_prefab, spawnPoint.position, spawnPoint.rotation);
            // Parenting keeps the world pose but makes the message follow the spawn point
            // afterwards.
            if (_followSpawnPoint)
                message.transform.SetParent(spawnPoint, true);
            CurrentMessage = message;

            var manager = GameManager.MANAGER;
            // A null camera or canvas is resolved inside the message; without a source, the line
            // ends at this spawner.
            message.Initialize(manager != null ? manager.PlayerCamera : null,
                manager != null ? manager.MessageCanvas : null,
                source != null ? source : transform);
            message.OnMessageFinished += () =>
            {
                // Clears the field only when it still refers to this instance.
                if (CurrentMessage == message)
                    CurrentMessage = null;
                Destroy(message.gameObject);
                _onMessageFinished?.Invoke();
            };

            if (SoundManager.Instance != null)
                SoundManager.Instance.PlaySpeechSound(tone);
            message.Show(data);
            return message;
        }

        public void CancelCurrent()
        {
            var message = CurrentMessage;
            CurrentMessage = null;
            if (message == null)
                return;

            if (SoundManager.Instance != null)
                SoundManager.Instance.StopSpeechSound();
            // Hide runs first because Destroy takes effect only at the end of the frame, and
            // calling it lets the message's OnHidden run.
            message.Hide();
            Destroy(message.gameObject);
        }

        /// <summary>
        /// A spawned message does not outlive its spawner.
        /// </summary>
        private void OnDestroy() => CancelCurrent();
    }
}
