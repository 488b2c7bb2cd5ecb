/*
 * Popup that announces an unlocked ending. While the component is enabled, its two buttons call
 * the campaign's WatchEnding and ChooseEndless. Show sets the title, brings the panel to the
 * front, blocks player input and frees the cursor. Hide closes the panel and unblocks input but
 * leaves the cursor as it is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.Endings
{
    public sealed class EndingChoicePanel : MonoBehaviour
    {
        [SerializeField] private CampaignEndings _campaign;
        [SerializeField] private GameObject _panel;
        [SerializeField] private TMP_Text _title;
        [SerializeField] private Button _watchButton;
        [SerializeField] private Button _endlessButton;
        [SerializeField] private Movement.InputProvider _input;

        private void Awake() { _panel.SetActive(false); }

        private void OnEnable()
        {
            // Listeners are added on enable and removed on disable with the same method groups, so
            // enable cycles never stack duplicate handlers.
            _watchButton.onClick.AddListener(_campaign.WatchEnding);
            _endlessButton.onClick.AddListener(_campaign.ChooseEndless);
        }

        private void OnDisable()
        {
            _watchButton.onClick.RemoveListener(_campaign.WatchEnding);
            _endlessButton.onClick.RemoveListener(_campaign.ChooseEndless);
        }

        public void Show(EndingDefinition ending)
        {
            _title.text = "Открыта концовка «" + ending.Title + "»";
            _panel.SetActive(true);
            _panel.transform.SetAsLastSibling();
            if (_input != null) _input.SetBlocked(true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        public void Hide()
        {
            _panel.SetActive(false);
            if (_input != null) _input.SetBlocked(false);
        }
    }
}
