/*
 * Updates the water-jet and day HUD every frame. Texts are rewritten only when their rounded value
 * or state changes, compared against cached last values. The fill bars are set every frame. The
 * day label and status come from DayManager's day number and state, and the cursor hint follows
 * the cursor lock state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SpaceWash.Ships;
using SpaceWash.Weapon;

namespace SpaceWash.UI
{
    /// <summary>Displays the current pressure and limited water reserve of the player's jet.</summary>
    public sealed class WaterJetHud : MonoBehaviour
    {
        [SerializeField] private WaterJet _jet;
        [SerializeField] private DayManager _days;
        [SerializeField] private TMP_Text _pressureText;
        [SerializeField] private TMP_Text _waterText;
        [SerializeField] private TMP_Text _dayText;
        [SerializeField] private TMP_Text _dayStatus;
        [SerializeField] private TMP_Text _cursorHint;
        [SerializeField] private Image _pressureFill;
        [SerializeField] private Image _waterFill;
        /// <summary>
        /// The cached values start at -1, and _lastLocked starts at null, so the first Update
        /// always writes every text.
        /// </summary>
        private int _lastPressure = -1;
        private int _lastWater = -1;
        private int _lastCapacity = -1;
        private int _lastDay = -1;
        private int _lastState = -1;
        private bool? _lastLocked;

        private void Update()
        {
            if (_jet != null)
            {
                float pressure = _jet.NormalizedPressure;
                float capacity = Mathf.Max(0f, _jet.MaxWater);
                float water = Mathf.Clamp(_jet.CurrentWater, 0f, capacity);
                // Rounds to the nearest percent, so 0.456 shows as 46%.
                int pressurePercent = Mathf.RoundToInt(pressure * 100f);
                // Rounding up means any water left shows at least 1. For example, 12.1 shows as
                // 13.
                int remainingWater = Mathf.CeilToInt(water);
                int totalWater = Mathf.CeilToInt(capacity);

                if (_lastPressure != pressurePercent)
                {
                    _pressureText.SetText("{0}%", pressurePercent);
                    _lastPressure = pressurePercent;
                }

                if (_lastWater != remainingWater || _lastCapacity != totalWater)
                {
                    _waterText.SetText("{0} / {1}", remainingWater, totalWater);
                    _lastWater = remainingWater;
                    _lastCapacity = totalWater;
                }

                _pressureFill.fillAmount = pressure;
                _waterFill.fillAmount = capacity > 0f ? water / capacity : 0f;
                // The bar turns to the warning color at 20% or less. With a capacity of 50, that
                // starts at 10 water.
                _waterFill.color = capacity > 0f && (water / capacity) <= 0.2f ? new Color(1f, 0.49f, 0.36f) : new Color(0.26f, 0.65f, 1f);
            }

            // During preparation the upcoming day is shown. Max(1) shows day 1 before any day has
            // started, when CurrentDayNumber is still 0.
            int day = _days != null ? Mathf.Max(1, _days.IsPreparingDay ? _days.PreparingDayNumber : _days.CurrentDayNumber) : 1;
            // -1 stands for no DayManager, so it differs from every real state value.
            int state = _days != null ? (int)_days.State : -1;
            if (_lastDay != day || _lastState != state)
            {
                _dayText.SetText("ДЕНЬ {0}", day);
                // Preparation takes precedence over State, since the state is still Waiting during
                // a tutorial.
                _dayStatus.text = _days == null ? "" :
                    _days.IsPreparingDay ? "ОБУЧЕНИЕ" :
                    _days.State == DayState.Finished ? "ВСЕ ДНИ ЗАВЕРШЕНЫ" :
                    _days.State == DayState.AwaitingReport ? "ИТОГИ СМЕНЫ" :
                    _days.State == DayState.WaitingForShips ? "ОЖИДАНИЕ ОТЛЁТА" :
                    _days.State == DayState.Waiting ? "ПЕРЕРЫВ" :
                    "СМЕНА ИДЁТ";
                _lastDay = day;
                _lastState = state;
            }

            // The cursor hint is hidden while a shift report is on screen.
            _cursorHint.gameObject.SetActive(_days == null || _days.State != DayState.AwaitingReport);

            bool locked = Cursor.lockState == CursorLockMode.Locked;
            if (_lastLocked != locked)
            {
                _cursorHint.text = locked ? "Эскейп — освободить курсор" : "Щёлкните по игре, чтобы продолжить";
                _lastLocked = locked;
            }
        }
    }
}
