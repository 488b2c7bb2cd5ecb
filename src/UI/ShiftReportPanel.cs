/*
 * Shows an end-of-shift summary when the statistics component reports a finished shift. While it
 * is open it blocks player input and frees the cursor. Continue hands control back, either by
 * letting the campaign show a story choice or by unblocking input and telling the day manager to
 * move on.
 */
using SpaceWash.Endings;
using SpaceWash.Movement;
using SpaceWash.Ships;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.UI
{
    public sealed class ShiftReportPanel : MonoBehaviour
    {
        [SerializeField] private DayManager _days;
        [SerializeField] private CampaignEndings _campaign;
        [SerializeField] private ShiftStatistics _statistics;
        [SerializeField] private InputProvider _input;
        [SerializeField] private PlayerController _player;
        [SerializeField] private GameObject _panel;
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text[] _values;
        [SerializeField] private Button _continueButton;
        [SerializeField] private TMP_Text _buttonText;

        private void Awake() { _panel.SetActive(false); }

        private void OnEnable()
        {
            _statistics.OnReportReady += Show;
            _continueButton.onClick.AddListener(Continue);
        }

        private void OnDisable()
        {
            _statistics.OnReportReady -= Show;
            _continueButton.onClick.RemoveListener(Continue);
            // Input is unblocked only if the panel was open, since only Show blocks it.
            if (_panel.activeSelf)
            {
                _panel.SetActive(false);
                if (_input != null) _input.SetBlocked(false);
            }
        }

        private void Show(ShiftReport report)
        {
            _title.SetText("Смена {0} завершена", report.DayNumber);
            int[] numbers =
            {
                report.Accepted, report.Successful, report.Failed,
                report.TippingCustomers, report.Tips, report.TotalIncome
            };
            // The first six labels receive the counts in this order and the reputation change goes
            // to the seventh, so the array needs at least seven entries.
            for (int i = 0; i < numbers.Length; i++) _values[i].SetText("{0}", numbers[i]);
            // Shows a sign and up to two decimals: 1.5 becomes +1.5, -0.25 stays -0.25 and zero
            // shows 0. Zero and gains get the teal colour, and only losses get the red one.
            _values[6].text = report.ReputationChange.ToString("+0.##;-0.##;0");
            _values[6].color = report.ReputationChange < 0
                ? new Color(1f, 0.5f, 0.4f) : new Color(0.25f, 0.94f, 0.82f);
            _buttonText.text = _campaign != null && _campaign.IsStoryReport
                ? "Выбрать продолжение"
                : _days.IsLastDay ? "Завершить" : "Продолжить";
            _panel.SetActive(true);
            _panel.transform.SetAsLastSibling();
            if (_input != null) _input.SetBlocked(true);
            if (_player != null) _player.SetCursorState(true);
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
        }

        public void Continue()
        {
            // Ignores clicks unless the report is showing and the day manager is waiting for it,
            // so repeated presses advance only once.
            if (!_panel.activeSelf || _days.State != DayState.AwaitingReport) return;
            _panel.SetActive(false);
            // When the campaign shows a choice, input stays blocked and the day manager is not
            // advanced here.
            if (_campaign != null && _campaign.TryShowChoice()) return;
            if (_input != null) _input.SetBlocked(false);
            _days.ContinueAfterReport();
        }
    }
}
