/*
 * Stores unlocked endings in PlayerPrefs as the integer 1 under the prefix plus the id. Blank ids
 * are never reported unlocked and never stored.
 */
using UnityEngine;

namespace SpaceWash.Endings
{
    public static class EndingProgress
    {
        private const string Prefix = "SpaceWash.Endings.Unlocked.";
        public static bool IsUnlocked(string id)
        {
            return !string.IsNullOrWhiteSpace(id) && PlayerPrefs.GetInt(Prefix + id, 0) == 1;
        }
        public static void Unlock(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return;
			PlayerPrefs.SetInt(Prefix + id, 1);
			// Save writes the preference to disk right away instead of waiting for a normal quit.
			PlayerPrefs.Save();
        }
    }
}
