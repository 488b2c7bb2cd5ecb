/*
 * Holds the tuned settings for one kind of order as an editor-created asset: timing limits,
 * cleanliness thresholds, base and tip rewards, and the phrase pools and speech tones for a
 * customer's arrival, failure, success and perfect result. PickPhrase draws one entry from a pool
 * and skips blank entries, so an empty inspector slot is never spoken.
 */
using SpaceWash.Messages;
using UnityEngine;

namespace SpaceWash.Ships
{
    [CreateAssetMenu(fileName = "New Order", menuName = "SpaceWash/Order")]
    public class OrderData : ScriptableObject
    {
        [Header("Order")]
        public Sprite Icon;
        [Tooltip("Only one ship with this order may be present, including arrival and departure.")]
        public bool IsUnique;

        [Header("Time")]
        public float MaximumLifetime = 120f;
        /// <summary>
        /// An order finished within this many seconds can still earn the tip; after that it can
        /// earn only BaseReward.
        /// </summary>
        public float MaximumRewardTime = 60f;

        [Header("Cleanliness")]
        [Range(0f, 100f)]
        public float MinimumCleanliness = 50f;

        [Header("Reward")]
        public int BaseReward = 100;
        public int TipReward = 50;

        /// <summary>
        /// A tip needs cleanliness at or above this and a finish within MaximumRewardTime.
        /// </summary>
        [Range(0f, 100f)]
        public float TipCleanliness = 90f;

        [Header("Customer phrases & Tones")]
        [TextArea(2, 5), SerializeField] private string[] arrivalPhrases = System.Array.Empty<string>();
        public string[] ArrivalPhrases => arrivalPhrases;

        [TextArea(2, 5), SerializeField] private string[] failurePhrases = System.Array.Empty<string>();
        public string[] FailurePhrases => failurePhrases;
        [SerializeField] private SpeechTone arrivalTone;
        public SpeechTone ArrivalTone => arrivalTone;
        [SerializeField] private SpeechTone failureTone = SpeechTone.Angry;
        public SpeechTone FailureTone => failureTone;

        [TextArea(2, 5), SerializeField] private string[] successPhrases = System.Array.Empty<string>();
        public string[] SuccessPhrases => successPhrases;
        [SerializeField] private SpeechTone successTone = SpeechTone.Kind;
        public SpeechTone SuccessTone => successTone;

        [TextArea(2, 5), SerializeField] private string[] perfectPhrases = System.Array.Empty<string>();
        public string[] PerfectPhrases => perfectPhrases;
        [SerializeField] private SpeechTone perfectTone = SpeechTone.Kind;
        public SpeechTone PerfectTone => perfectTone;

        /// <summary>Picks a random non-blank phrase, or null when there is none.</summary>
        public string PickPhrase(string[] phrases)
        {
            if (phrases == null)
                return null;

            // Non-blank phrases are counted first so the random index covers only them. For
            // example, {"Hi", " ", "Yo"} gives a count of 2, and Random.Range(0, 2) returns 0 or 1
            // because the int overload excludes the upper bound. The second loop decrements the
            // index on each non-blank entry, so 1 selects "Yo".
            int count = 0;
            foreach (string phrase in phrases)
                if (!string.IsNullOrWhiteSpace(phrase))
                    count++;

            if (count == 0)
                return null;

            int index = Random.Range(0, count);
            foreach (string phrase in phrases)
            {
                if (string.IsNullOrWhiteSpace(phrase))
                    continue;
                if (index-- == 0)
                    return phrase;
            }
            return null;
        }
    }
}
