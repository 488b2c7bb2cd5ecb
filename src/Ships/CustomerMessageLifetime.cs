using SpaceWash.Messages;
using UnityEngine;

namespace SpaceWash.Ships
{
    /// <summary>
    /// Keeps a spawned customer speech bubble at its point and destroys it,
    /// together with its message data, once its text has ended.
    /// </summary>
    [DefaultExecutionOrder(-20)]
    public sealed class CustomerMessageLifetime : MonoBehaviour
    {
        private IdleMessage _message;
        private MessageInfo _data;
        private Transform _point, _source;

        /// <summary>
        /// Subscribes to the message's finish event; the bubble removes itself when its text ends.
        /// </summary>
        public void Initialize(IdleMessage message, MessageInfo data, Transform point, Transform source)
        {
            _message = message; _data = data; _point = point; _source = source;
            _message.OnMessageFinished += Finish;
        }

        /// <summary>
        /// Follows the anchor point every frame after movement, so the bubble keeps up with a
        /// moving ship.
        /// </summary>
        private void LateUpdate()
        {
            if (_point != null) transform.position = _point.position;
            // If the speaking source has been destroyed, the message is detached from it and does
            // not point at a dead object.
            if (_source == null && _message != null) _message.Source = null;
        }

        private void Finish()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// The message data is destroyed here too, so every data instance passed in must belong
        /// only to this bubble.
        /// </summary>
        private void OnDestroy()
        {
            if (SoundManager.Instance != null) SoundManager.Instance.StopSpeechSound();
            if (_message != null) _message.OnMessageFinished -= Finish;
            if (_data != null) Destroy(_data);
        }
    }
}
