/*
 * Runs the working-day cycle for the ship spawner and chooses which ships and orders each day may
 * produce. DayDefinition holds one day's length and its weighted lists of ships and orders, and
 * turns a 0–1 sample into one pick. DayManager moves through its states: waiting, an optional
 * preparation pause, an active countdown, waiting for ships to leave, an optional report, and
 * finished. Update drives these timed changes, while public methods let other objects continue
 * after a preparation or a report. Each day is started by handing its DayDefinition to
 * ShipSpawner.BeginDay, and the day is ended with StopSpawning.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace SpaceWash.Ships
{
    /// <summary>
    /// One available ship and the relative chance it may be authored for a day.
    /// </summary>
    [Serializable]
    public sealed class AvailableShip
    {
        public TransportData Transport;
        /// <summary>
        /// IsUsable rejects a weight of 0 or anything above 100, so such an entry is never picked
        /// and adds nothing to the total.
        /// </summary>
        [Range(0f, 100f)]
        public float SpawnPercentage = 100f;
    }

    /// <summary>
    /// One available order and its relative chance.
    /// </summary>
    [Serializable]
    public sealed class AvailableQuest
    {
        public OrderData Order;
        [Range(0f, 100f)]
        public float SpawnPercentage = 100f;
    }

    /// <summary>
    /// Settings for one working day. Percentages are relative weights and need not total 100.
    /// </summary>
    [Serializable]
    public sealed class DayDefinition
    {
        /// <summary>
        /// IsValid also rejects an infinite length, so a day is always certain to time out.
        /// </summary>
        [Min(0.01f)]
        public float DayLengthSeconds = 120f;
        [Tooltip("Relative chances: 75 and 25 mean 75% and 25%; 0 excludes an entry. Values are normalized automatically.")]
        public AvailableShip[] AvailableShips = Array.Empty<AvailableShip>();
        [Tooltip("Relative chances, normalized among the available orders. 0 excludes an entry.")]
        public AvailableQuest[] AvailableQuests = Array.Empty<AvailableQuest>();

        /// <summary>
        /// Sample 0 returns the first usable entry, so each pick is non-null exactly when at least
        /// one usable ship and one usable order exist.
        /// </summary>
        public bool IsValid =>
            DayLengthSeconds > 0f && !float.IsInfinity(DayLengthSeconds) &&
            PickTransport(0f) != null &&
            PickOrder(0f) != null;

        /// <summary>
        /// Weighted pick in two passes: first sum the usable weights, then walk them again,
        /// subtracting each weight from a cursor until it goes negative. With weights 75 and 25 and
        /// a sample of 0.8, the total is 100 and the cursor is 80. The first entry leaves 5, and
        /// the second leaves -20, so the second ship is returned.
        /// </summary>
        public TransportData PickTransport(float sample)
        {
            float total = 0f;
            if (AvailableShips == null) return null;
            foreach (AvailableShip entry in AvailableShips) if (IsUsable(entry)) total += entry.SpawnPercentage;
            if (total <= 0f) return null;

            // Clamping keeps out-of-range samples inside the list. A sample of 0.5 with the 75/25
            // weights gives 50 - 75 < 0, so the first entry is picked.
            float cursor = Mathf.Clamp01(sample) * total;
            TransportData fallback = null;
            foreach (AvailableShip entry in AvailableShips)
            {
                if (!IsUsable(entry)) continue;
                fallback = entry.Transport;
                cursor -= entry.SpawnPercentage;
                if (cursor < 0f) return entry.Transport;
            }
            // Reached when the cursor ends at exactly zero, for example with sample 1 (100 - 75 -
            // 25 = 0). The last usable entry is returned instead of null.
            return fallback;
        }

        /// <summary>
        /// Both passes call isAvailable for every usable entry, so it must return the same answer
        /// both times. Otherwise the total and the walk would disagree.
        /// </summary>
        public OrderData PickOrder(float sample, Predicate<OrderData> isAvailable = null)
        {
            float total = 0f;
            if (AvailableQuests == null) return null;
            foreach (AvailableQuest entry in AvailableQuests)
                if (IsUsable(entry) && (isAvailable == null || isAvailable(entry.Order))) total += entry.SpawnPercentage;
            if (total <= 0f) return null;

            float cursor = Mathf.Clamp01(sample) * total;
            OrderData fallback = null;
            foreach (AvailableQuest entry in AvailableQuests)
            {
                if (!IsUsable(entry) || (isAvailable != null && !isAvailable(entry.Order))) continue;
                fallback = entry.Order;
                cursor -= entry.SpawnPercentage;
                if (cursor < 0f) return entry.Order;
            }
            return fallback;
        }

        /// <summary>
        /// A ship counts only if its prefab carries ShipController, ShipMovement and ShipOrder, so
        /// a bad prefab is skipped rather than spawned.
        /// </summary>
        private static bool IsUsable(AvailableShip entry) =>
            entry != null && entry.SpawnPercentage > 0f && entry.SpawnPercentage <= 100f && entry.Transport != null &&
            entry.Transport.Prefab != null && entry.Transport.Prefab.GetComponent<ShipController>() != null &&
            entry.Transport.Prefab.GetComponent<ShipMovement>() != null && entry.Transport.Prefab.GetComponent<ShipOrder>() != null;

        private static bool IsUsable(AvailableQuest entry) =>
            entry != null && entry.SpawnPercentage > 0f && entry.SpawnPercentage <= 100f && entry.Order != null;
    }

    /// <summary>
    /// Starts daily configurations, ends a day after its duration, waits for every
    /// ship to leave, pauses briefly, and then starts the next day.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    [RequireComponent(typeof(ShipSpawner))]
    public sealed class DayManager : MonoBehaviour
    {
        /// <summary>
        /// In the campaign, day N uses _days[N - 1]. Endless mode draws from indices 1 to 3.
        /// </summary>
        [SerializeField] private DayDefinition[] _days = Array.Empty<DayDefinition>();
        [SerializeField] private ShipSpawner _spawner;
        [SerializeField] private bool _startFirstDayAutomatically = true;
        [SerializeField] private bool _startNextDayAutomatically = true;
        [Min(0f)]
        [SerializeField] private float _nextDayDelay = 3f;
        /// <summary>
        /// When set, every completed day stops in AwaitingReport until ContinueAfterReport,
        /// StartEndlessMode or FinishCampaign is called.
        /// </summary>
        [SerializeField] private bool _waitForReportConfirmation;

        [Header("Events")]
        [SerializeField] private UnityEvent<int> _onDayStarted = new();
        [SerializeField] private UnityEvent<int> _onDayCompleted = new();
        [SerializeField] private UnityEvent _onGameFinished = new();

        /// <summary>
        /// -1 before the first day, so CurrentDayNumber reads 0 and the first StartNextDay targets
        /// index 0.
        /// </summary>
        private int _dayIndex = -1;
        /// <summary>
        /// Infinity means no automatic start is scheduled. Only CompleteDay sets a finite time.
        /// </summary>
        private float _nextDayAt = float.PositiveInfinity;
        /// <summary>
        /// Index of the configuration chosen for the upcoming day, or -1 if none is chosen yet. It
        /// survives a preparation pause or a failed start, so a retry uses the same configuration.
        /// </summary>
        private int _pendingConfiguration = -1;
        private bool _preparationApproved;

        /// <summary>
        /// With four configurations, after day 4 _dayIndex is 3 and 3 + 1 &gt;= 4. It is never true
        /// in endless mode.
        /// </summary>
        public bool IsLastDay => !IsEndlessMode && _dayIndex + 1 >= DayCount;
        public bool IsEndlessMode { get; private set; }
        public int SelectedConfigurationDayNumber { get; private set; }
        public event Action<int> OnDayPreparing;
        public bool IsPreparingDay { get; private set; }
        /// <summary>
        /// While preparing, _dayIndex still points at the previous day. Before day 1 it is -1,
        /// giving -1 + 2 = 1.
        /// </summary>
        public int PreparingDayNumber => IsPreparingDay ? _dayIndex + 2 : 0;
        public event Action<int> OnDayStarted;
        public event Action<int> OnDayCompleted;
        public event Action OnGameFinished;
        public DayState State { get; private set; }
        public int CurrentDayNumber => _dayIndex + 1;
        public float RemainingSeconds { get; private set; }
        public int DayCount => _days != null ? _days.Length : 0;

        private void Awake()
        {
            if (_spawner == null) _spawner = GetComponent<ShipSpawner>();
            // Done in Awake so the spawner is switched over before Start can begin the first day.
            _spawner.UseDayManager();
        }

        private void Start()
        {
            if (_startFirstDayAutomatically) StartNextDay();
        }

        /// <summary>
        /// The three checks run in sequence within one frame. A day whose timer runs out with no
        /// ships left is completed in that same frame, and with a delay of 0 the next day starts in
        /// that frame too.
        /// </summary>
        private void Update()
        {
            if (State == DayState.Active)
            {
                RemainingSeconds = Mathf.Max(0f, RemainingSeconds - Time.deltaTime);
                if (RemainingSeconds <= 0f) EndCurrentDay();
            }

            if (State == DayState.WaitingForShips && _spawner.ActiveShipCount == 0)
            {
                CompleteDay();
            }

            if (State == DayState.Waiting && _startNextDayAutomatically && Time.time >= _nextDayAt)
            {
                StartNextDay();
            }
        }

        public void StartNextDay()
        {
            // A call is ignored during an active day, while waiting for ships or a report, during
            // preparation, or while any ship is still present.
            if (State != DayState.Waiting || IsPreparingDay || _spawner.ActiveShipCount != 0) return;
            _nextDayAt = float.PositiveInfinity;
            int nextIndex = _dayIndex + 1;
            // Running past the last configuration ends the game instead of starting a day.
            if (!IsEndlessMode && nextIndex >= DayCount) { FinishGame(); return; }
            if (IsEndlessMode && DayCount < 2) { Debug.LogError("Endless mode needs configurations for days 2-4.", this); return; }

            // Campaign days map to configurations 1-4. Endless mode selects one from 2-4 when each resumed cycle starts.
            if (_pendingConfiguration < 0) _pendingConfiguration = IsEndlessMode ? Random.Range(1, Mathf.Min(4, DayCount)) : nextIndex;
            // Random.Range with integers excludes its upper bound, so with four configurations it
            // yields 1 to 3, meaning configurations 2 to 4. With only two configurations it always
            // yields 1.
            DayDefinition candidate = _days[_pendingConfiguration];
            // An invalid configuration logs an error and stops here, keeping _pendingConfiguration
            // for the next attempt.
            if (candidate == null || !candidate.IsValid)
            {
                Debug.LogError($"Day {nextIndex + 1} needs a positive duration and valid ships/orders with nonzero chances.", this);
                return;
            }

            // If anything listens, the start is paused until ContinuePreparedDay approves it. With
            // no listeners the day starts at once.
            if (!_preparationApproved && OnDayPreparing != null)
            {
                IsPreparingDay = true;
                OnDayPreparing(nextIndex + 1);
                return;
            }

            // If the spawner refuses, nothing has been committed yet: the state stays Waiting and
            // the configuration stays pending.
            if (!_spawner.BeginDay(candidate))
            {
                return;
            }

            // State is committed only after the spawner accepted the day, and the approval is used
            // up so the next day asks listeners again.
            _preparationApproved = false;
            SelectedConfigurationDayNumber = _pendingConfiguration + 1;
            _pendingConfiguration = -1;
            _dayIndex = nextIndex;
            RemainingSeconds = candidate.DayLengthSeconds;
            State = DayState.Active;
            _onDayStarted?.Invoke(CurrentDayNumber);
            OnDayStarted?.Invoke(CurrentDayNumber);
        }

        /// <summary>Allows a non-destructive object, such as a tutorial, to play before the selected day starts.</summary>
        public void ContinuePreparedDay()
        {
            // IsPreparingDay is cleared before calling StartNextDay, because StartNextDay refuses
            // to run while it is set.
            if (!IsPreparingDay) return;

            IsPreparingDay = false;
            _preparationApproved = true;
            StartNextDay();
        }

        /// <summary>Immediately ends an active day while allowing ships already in flight to finish.</summary>
        public void EndCurrentDay()
        {
            // The day may already have ended by timer, so repeated calls do nothing.
            if (State != DayState.Active) return;

            State = DayState.WaitingForShips;
            RemainingSeconds = 0f;
            // Only new spawns stop. Update completes the day once ActiveShipCount reaches 0.
            _spawner.StopSpawning();
        }

        private void CompleteDay()
        {
            int completedDay = CurrentDayNumber;
            // This is read before State changes, while _dayIndex still names the completed day.
            bool wasLastDay = IsLastDay;
            if (_waitForReportConfirmation)
            {
                State = DayState.AwaitingReport;
            }
            else
            {
                State = DayState.Waiting;
            }
            // With a delay of 3 at Time.time 100, the next day is due at 103. The last day and
            // days awaiting a report get no automatic start.
            _nextDayAt = wasLastDay || _waitForReportConfirmation ? float.PositiveInfinity : Time.time + Mathf.Max(0f, _nextDayDelay);
            if (SoundManager.Instance && SoundManager.Instance.EndOfWorkdaySound) SoundManager.Instance.PlaySound(SoundManager.Instance.EndOfWorkdaySound);
            // The serialized and C# completion events still fire after State is Finished, and
            // game-finished comes after them.
            if (wasLastDay && !_waitForReportConfirmation)
            {
                State = DayState.Finished;
            }
            _onDayCompleted?.Invoke(completedDay);
            OnDayCompleted?.Invoke(completedDay);
            if (wasLastDay && !_waitForReportConfirmation)
            {
                EmitGameFinished();
            }
        }

        /// <summary>Allows the next cycle to start after the completion report is acknowledged.</summary>
        public void ContinueAfterReport()
        {
            if (State != DayState.AwaitingReport) return;
            // A report for the last campaign day ends the game. In endless mode IsLastDay is
            // false, so play continues.
            if (IsLastDay) { FinishGame(); return; }
            State = DayState.Waiting;
            StartNextDay();
        }

        /// <summary>Converts the final campaign summary into a cyclic four-day mode using days 2-4.</summary>
        public void StartEndlessMode()
        {
            // Endless mode can only be entered from a report with no ships present. From then on
            // IsLastDay stays false.
            if (State != DayState.AwaitingReport || _spawner.ActiveShipCount != 0) return;

            IsEndlessMode = true;
            State = DayState.Waiting;
            StartNextDay();
        }

        /// <summary>Finishes a completed day 4 after its report has been shown.</summary>
        public void FinishCampaign()
        {
            if (State == DayState.AwaitingReport) FinishGame();
        }

        private void FinishGame()
        {
            // The Finished guard keeps the game-finished events from firing twice.
            if (State == DayState.Finished) return;

            State = DayState.Finished;
            _spawner.StopSpawning();
            EmitGameFinished();
        }

        private void EmitGameFinished()
        {
            _onGameFinished?.Invoke();
            OnGameFinished?.Invoke();
        }
    }
}
