/*
 * Turns an order's phrase pools into on-screen customer speech with a matching tone sound.
 * SayArrival and SayResult choose a phrase and a tone from the OrderData. Say creates this ship's
 * message object the first time it is used, then reuses it by rewriting the text and lifetime on
 * one runtime MessageInfo. Configure must supply the prefab before anything can be spoken, because
 * Say logs a warning and returns while the prefab is null.
 */
using UnityEngine;
using SpaceWash.Messages;
using SpaceWash.Dirt;

namespace SpaceWash.Ships
{
    /// <summary>
    /// Puts customer speech on screen. The idle-message system is UI-based with
    /// lifetime, animation, avatar and a speaker — this reuses it by giving it a
    /// transient script object, the ship as speaker, and a line source transform.
    /// One message is kept alive and refreshed, so a quick result replaces the
    /// arrival line rather than piling up.
    /// </summary>
    public sealed class ShipCustomerMessages : MonoBehaviour
    {
        /// <summary>
        /// Where the message spawns; without it, the ship's own transform is used.
        /// </summary>
        [SerializeField] private Transform _messagePoint;
        /// <summary>
        /// Transform passed to the message as its line source; it also falls back to the ship.
        /// </summary>
        [SerializeField] private Transform _lineSource;

        private IdleMessage _prefab;
        private string _customerName;
        private IdleMessage _activeMessage;
        /// <summary>
        /// Runtime MessageInfo shared by every line this ship says; after creation, only Text and
        /// Lifetime change.
        /// </summary>
        private MessageInfo _runtimeData;

        public Sprite CustomerAvatar { get; private set; }

        public void Configure(string customerName, Sprite avatar, IdleMessage prefab)
        {
            _customerName = customerName;
            CustomerAvatar = avatar;
            _prefab = prefab;
        }

        public void SayArrival(OrderData order)
        {
            if (order != null)
            {
                string phrase = order.PickPhrase(order.ArrivalPhrases);
                Debug.Log($"[ShipCustomerMessages] SayArrival picked phrase: '{phrase}', tone: {order.ArrivalTone}");
                Say(phrase, order.ArrivalTone);
            }
            else
            {
                Debug.LogWarning("[ShipCustomerMessages] SayArrival received null order!");
            }
        }

        public void SayResult(OrderData order, OrderOutcome outcome)
        {
            if (order == null)
            {
                Debug.LogWarning("[ShipCustomerMessages] SayResult received null order!");
                return;
            }

            string phrase;
            SpeechTone tone;
            // The outcome selects the pool: Failed uses the failure phrases, Perfect uses the
            // perfect phrases, and any other outcome uses the success phrases.
            if (outcome == OrderOutcome.Failed)
            {
                phrase = order.PickPhrase(order.FailurePhrases);
                tone = order.FailureTone;
            }
            else if (outcome == OrderOutcome.Perfect)
            {
                phrase = order.PickPhrase(order.PerfectPhrases);
                tone = order.PerfectTone;
            }
            else
            {
                phrase = order.PickPhrase(order.SuccessPhrases);
                tone = order.SuccessTone;
            }

            Debug.Log($"[ShipCustomerMessages] SayResult outcome: {outcome}, picked phrase: '{phrase}', tone: {tone}");
            Say(phrase, tone);
        }

        private void Say(string phrase, SpeechTone tone)
        {
            // PickPhrase returns null for a pool with no usable entries, so an order with no
            // phrases for an outcome stays silent here instead of showing an empty bubble.
            if (_prefab == null || string.IsNullOrWhiteSpace(phrase))
            {
                Debug.LogWarning($"[ShipCustomerMessages] Cannot say phrase. Prefab exists: {_prefab != null}, Phrase is empty: {string.IsNullOrWhiteSpace(phrase)}");
                return;
            }

            Transform anchor = _messagePoint != null ? _messagePoint : transform;
            Transform lineSource = _lineSource != null ? _lineSource : transform;

            // Unity's == also treats a destroyed message as null, so a fresh message and data
            // object are created once the old message is gone.
            if (_activeMessage == null)
            {
                _activeMessage = Instantiate(_prefab, anchor.position, anchor.rotation);
                _runtimeData = ScriptableObject.CreateInstance<MessageInfo>();
                _runtimeData.name = "CustomerSpeech_Runtime";
                _runtimeData.CharacterName = _customerName;
                _runtimeData.Avatar = CustomerAvatar;

                GameManager gameManager = GameManager.MANAGER;
                // The camera and canvas are passed as null when no GameManager exists.
                _activeMessage.Initialize(gameManager != null ? gameManager.PlayerCamera : null,
                                          gameManager != null ? gameManager.MessageCanvas : null,
                                          lineSource);

                // Adds a CustomerMessageLifetime to the message's own GameObject and hands it the
                // message, the shared data, the anchor and the line source.
                _activeMessage.gameObject.AddComponent<CustomerMessageLifetime>().Initialize(_activeMessage, _runtimeData, anchor, lineSource);
            }

            // Text and lifetime are written before Show, so a reused message displays the new line
            // with a fresh 5-second lifetime.
            _runtimeData.Text = phrase;
            _runtimeData.Lifetime = 5f;

            _activeMessage.Show(_runtimeData);

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySpeechSound(tone);
            }
            else
            {
                Debug.LogError("[ShipCustomerMessages] SoundManager.Instance is null! Cannot play speech sound.");
            }
        }
    }
}
