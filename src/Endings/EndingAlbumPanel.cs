/*
 * Shows an album of ending cards. Open remembers the current UI selection, rebuilds the cards,
 * brings the window to the front and frees the cursor. Close hides the window and restores that
 * selection, and Escape closes it unless the settings panel is open. Play hands an unlocked,
 * playable ending's novel to EndingPlaybackContext and loads its scene. The loading flag then
 * makes Open, Close and Play do nothing.
 */
using System.Collections.Generic;
using SpaceWash.Settings;
using SpaceWash.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace SpaceWash.Endings
{
    public sealed class EndingAlbumPanel : MonoBehaviour
    {
        [SerializeField] private GameObject window;
        [SerializeField] private Transform cardsParent;
        [SerializeField] private EndingAlbumCard cardTemplate;
        [SerializeField] private TMP_Text unlockedCountText;
        [SerializeField] private EndingDefinition[] endings;

        private readonly List<EndingAlbumCard> cards = new();

        private GameObject previousSelection;
        private bool loading;

        public bool IsOpen => window != null && window.activeSelf;
        public int CardCount => cards.Count;

        private void Awake()
        {
            // The template stays hidden and only serves as the source for cloned cards.
            cardTemplate.gameObject.SetActive(false);
            window.SetActive(false);
        }

        private void Update()
        {
            if (IsOpen && !SettingsPanel.IsOpen && Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                Close();
            }
        }

        public void Open()
        {
            if (loading) return;
            // The selection is saved only when the window is closed, so refreshing an open album
            // keeps the selection from before it opened.
            if (!IsOpen)
            {
                previousSelection = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            }

            Refresh();
            window.SetActive(true);
            window.transform.SetAsLastSibling();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        }

        public void Close()
        {
            if (loading) return;
            window.SetActive(false);
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(previousSelection);
            }
        }

        public void Refresh()
        {
            foreach (var card in cards)
            {
                if (card == null) continue;
                // Destroy waits until the end of the frame, so the card is hidden first to avoid
                // showing stale cards alongside new ones.
                card.gameObject.SetActive(false);
                Destroy(card.gameObject);
            }
            cards.Clear();

            int unlocked = 0;
            int total = 0;
            var ids = new HashSet<string>();
            if (endings != null)
            {
                foreach (var ending in endings)
                {
                    // Null entries, blank Ids and repeated Ids are skipped. For example, a second
                    // ending with Id "A" creates no card and is not counted.
                    if (ending == null || string.IsNullOrWhiteSpace(ending.Id) || !ids.Add(ending.Id)) continue;
                    total++;
                    if (EndingProgress.IsUnlocked(ending.Id)) unlocked++;

                    var card = Instantiate(cardTemplate, cardsParent);
                    card.name = "EndingCard_" + ending.Id;
                    card.gameObject.SetActive(true);
                    // total is the 1-based position of this card among the valid endings.
                    card.Bind(ending, total, this);
                    cards.Add(card);
                }
            }
            // The label shows the unlocked count out of the total of valid, distinct endings.
            unlockedCountText.text = $"Открыто {unlocked} из {total}";
        }

        public bool CanPlay(EndingDefinition ending)
        {
            // An ending is playable when its novel has at least one frame and its scene name is
            // set and loadable in the build.
            return ending != null && ending.Novel != null && ending.Novel.Frames != null
                && ending.Novel.Frames.Length > 0 && !string.IsNullOrWhiteSpace(ending.SceneName)
                && Application.CanStreamedLevelBeLoaded(ending.SceneName);
        }

        public bool Play(EndingDefinition ending)
        {
            // Playback needs the album open, the ending unlocked and CanPlay true, and no other
            // load in progress.
            if (loading || !IsOpen || ending == null || !EndingProgress.IsUnlocked(ending.Id) || !CanPlay(ending)) return false;
            loading = true;
            // The time scale is set back to 1 so the ending scene does not start paused or slowed.
            Time.timeScale = 1f;
            EndingPlaybackContext.Set(ending.Novel);
            SceneTransition.Load(ending.SceneName);
            return true;
        }
    }
}
