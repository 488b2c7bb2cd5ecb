/*
 * Asset describing one ending: its id, title, priority, fallback flag, unlock thresholds, novel
 * and scene. Matches accepts only non-fallback endings whose thresholds are both strictly
 * exceeded.
 */
using UnityEngine;

namespace SpaceWash.Endings
{
    [CreateAssetMenu(fileName = "NewEnding", menuName = "SpaceWash/Endings/Ending")]
    public sealed class EndingDefinition : ScriptableObject
    {
        public string Id;
        public string Title;
        public int Priority;
        public bool IsFallback;
        [Min(0)] public int AcceptedClientsExclusive;
        [Min(0f)] public float ReputationExclusive;
        public NovelDefinition Novel;
        public bool Matches(int accepted, float reputation)
        {
            // Both comparisons are strict. With AcceptedClientsExclusive 10, accepted 10 fails and
            // 11 passes, as long as reputation also exceeds its threshold.
            return !IsFallback && accepted > AcceptedClientsExclusive && reputation > ReputationExclusive;
        }
        public string SceneName = "EndingA";
    }
}
