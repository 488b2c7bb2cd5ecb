/*
 * Shows a timed shift-start banner. It listens for the day manager's day-start event and fills the
 * label with the shift number. It then plays an appear animation, waits in real time inside a
 * coroutine, plays a disappear animation and hides the panel. Only one show sequence runs at a
 * time, because a new call cancels the running one and restarts the timer.
 */
using SpaceWash.Ships;
using TMPro;
using UnityEngine;

namespace SpaceWash.UI
{
    // Shows a short message when a new shift starts.
    public sealed class NewDayPanelController : MonoBehaviour
    {
        [SerializeField] private DayManager _days;
        [SerializeField] private GameObject _panel;
        [SerializeField] private TMP_Text _dayNumberText;
        [SerializeField] private Animator _animator;
        [SerializeField, Min(0f)] private float _displayDuration = 5f;
        [SerializeField, Min(0f)] private float _disappearDuration = 0.2f;
        private Coroutine _sequence;

        private void Awake()
        {
            // The unscaled animator and the realtime waits keep the banner animating and hiding
            // even while the game's time scale is zero.
            if (_animator != null) _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            if (_panel != null) _panel.SetActive(false);
        }

        private void OnEnable()
        {
            if (_days == null) return;
            _days.OnDayStarted += ShowShift;
            // Covers being enabled after the day has already started, when the event has already
            // fired.
            if (_days.State == DayState.Active) ShowShift(_days.CurrentDayNumber);
        }

        private void OnDisable()
        {
            if (_days != null) _days.OnDayStarted -= ShowShift;
            // Stopping the sequence and hiding the panel here keeps the banner from staying on
            // screen with no coroutine left to hide it.
            if (_sequence != null) StopCoroutine(_sequence);
            _sequence = null;
            if (_panel != null) _panel.SetActive(false);
        }

        public void ShowShift(int shiftNumber)
        {
            if (!isActiveAndEnabled || _panel == null || _dayNumberText == null) return;
            if (_sequence != null) StopCoroutine(_sequence);
            // Shift numbers below 1 are shown as 1, so 0 or -3 both display as shift 1.
            _dayNumberText.SetText("Смена {0}", Mathf.Max(1, shiftNumber));
            _panel.SetActive(true);
            _panel.transform.SetAsLastSibling();
            if (_animator != null && _animator.runtimeAnimatorController != null)
                _animator.Play("Base Layer.Appear", 0, 0f);
            _sequence = StartCoroutine(HideAfterDisplay());
        }

        private System.Collections.IEnumerator HideAfterDisplay()
        {
            yield return new WaitForSecondsRealtime(_displayDuration);
            if (_animator != null && _animator.runtimeAnimatorController != null)
            {
                _animator.Play("Base Layer.Disappear", 0, 0f);
                yield return new WaitForSecondsRealtime(_disappearDuration);
            }
            _panel.SetActive(false);
            _sequence = null;
        }
    }
}
