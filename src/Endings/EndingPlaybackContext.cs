/*
 * Static slot that carries a novel across a scene load. The caller uses Set before loading, and
 * the new scene uses Take, which returns the value and clears it so it is used only once.
 */
using UnityEngine;

namespace SpaceWash.Endings
{
    public static class EndingPlaybackContext
    {
        private static NovelDefinition _novel;
        /// <summary>
        /// Clearing at subsystem registration keeps a stale novel from surviving a play session
        /// when the editor skips domain reload.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset() { _novel = null; }
        public static void Set(NovelDefinition novel) { _novel = novel; }
        public static NovelDefinition Take() { var result = _novel; _novel = null; return result; }
    }
}
