/*
 * Shows an upgrade level both as "current/maximum" text and as a row of segments coloured filled
 * or empty.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SpaceWash.UI
{
    public sealed class UpgradeLevelView : MonoBehaviour
    {
        public Image[] segments;
        public TMP_Text levelText;
        public Color filledColor = new Color(0.15f, 0.85f, 1f);
        public Color emptyColor = new Color(0.15f, 0.2f, 0.26f);

        public void Refresh(int current, int maximum)
        {
            if (levelText != null) levelText.text = $"{current}/{maximum}";
            if (segments == null) return;
            for (int i = 0; i < segments.Length; i++)
            {
                // Segments with an index below current are filled, so current 2 with five segments
                // fills the first two. Values past the array length fill all of them.
                if (segments[i] != null) segments[i].color = i < current ? filledColor : emptyColor;
            }
        }
    }
}
