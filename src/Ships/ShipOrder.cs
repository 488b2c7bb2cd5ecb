/*
 * Runs the timed wash order on a ship. Begin resets the state and announces acceptance. Update
 * adds up elapsed time and samples cleanliness from a WashProgressCollector at intervals. The
 * order ends when CheckOrder is called or when MaximumLifetime runs out. Finish runs once: it
 * picks the outcome, applies money and reputation to the GameManager, and raises the local
 * OnFinished event, the inspector events, the caller's callback and the static OrderSettled event,
 * then plays a sound. The static events let listeners such as ShiftStatistics track every ship
 * without holding a reference to it.
 */
using System;
using SpaceWash.Dirt;
using UnityEngine;
using UnityEngine.Events;

namespace SpaceWash.Ships
{
    /// <summary>
    /// A concrete subclass lets the inspector serialize an int-carrying UnityEvent.
    /// </summary>
    [Serializable]
    public class IntEvent : UnityEvent<int> { }

    public class ShipOrder : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private WashProgressCollector _progressCollector;

        /// <summary>
        /// Seconds between cleanliness samples while the order is active; Update also enforces at
        /// least 0.05.
        /// </summary>
        [SerializeField, Min(0.05f)] private float cleanlinessRefreshSeconds = 0.25f;

        [Header("Events")]
        [SerializeField] private UnityEvent _onOrderStarted;
        [SerializeField] private UnityEvent _onSuccess;
        [SerializeField] private UnityEvent _onFailed;
        [SerializeField] private IntEvent _onMoneyEarned;
        [SerializeField] private IntEvent _onReputationChanged;

        /// <summary>Fired when an order begins.</summary>
        public static event Action<ShipOrder> OrderAccepted;

        /// <summary>Fired once per order when it settles: the money actually
        /// credited and the tip portion of it.</summary>
        public static event Action<ShipOrder, int, int> OrderSettled;

        /// <summary>
        /// Clears static subscribers when play starts, so handlers from an earlier session are not
        /// kept when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetEvents() { OrderAccepted = null; OrderSettled = null; }

        private OrderData _data;
        private Action<bool> _onFinished;

        private float _elapsedTime;
        private bool _isActive;
        private bool _isFinished;
        private float _nextCleanlinessRefresh;

        public OrderData Data => _data;
        public OrderOutcome Outcome { get; private set; }
        public float ElapsedTime => _elapsedTime;
        public float RemainingTime => Mathf.Max(0f, _data.MaximumLifetime - _elapsedTime);
        public float CurrentCleanliness { get; private set; }

        /// <summary>
        /// Raised for every finish with the success flag, before the outcome-specific events.
        /// </summary>
        public event Action<bool> OnFinished;
        // =========================================================
        // Start processing the order
        // =========================================================
        public void Begin(OrderData data, Action<bool> onFinished)
        {
            _data = data;
            // Outcome starts as Failed, so reading it before Finish reports a failure.
            Outcome = OrderOutcome.Failed;

            _onFinished = onFinished;
            _elapsedTime = 0f;

            _isFinished = false;
            _isActive = true;
            // Acceptance is raised before the collector check, so an order that fails immediately
            // is still counted as accepted and then settled.
            OrderAccepted?.Invoke(this);

            if (_progressCollector == null)
            {
                _progressCollector = GetComponentInChildren<WashProgressCollector>();
            }

            if (_progressCollector == null)
            {
                Debug.LogError("WashProgressCollector not found!", this);
                Finish(false);
                return;
            }

            _onOrderStarted?.Invoke();

            RefreshCleanliness();
            _nextCleanlinessRefresh = Time.time + cleanlinessRefreshSeconds;
        }

        private void Update()
        {
            if (!_isActive || _isFinished)
                return;

            // Scaled deltaTime is used, so a time scale of zero stops the order clock.
            _elapsedTime += Time.deltaTime;

            // Update cleanliness at regular intervals
            if (Time.time >= _nextCleanlinessRefresh)
            {
                RefreshCleanliness();
                _nextCleanlinessRefresh = Time.time + Mathf.Max(0.05f, cleanlinessRefreshSeconds);
            }

            // Time expired = failure
            if (_elapsedTime >= _data.MaximumLifetime)
            {
                Finish(false);
            }
        }

        public void CheckOrder()
        {
            if (!_isActive || _isFinished)
                return;

            RefreshCleanliness();

            // The order passes when cleanliness is at least MinimumCleanliness. With a minimum of
            // 50, a reading of 50 succeeds and 49.9 fails.
            if (CurrentCleanliness < _data.MinimumCleanliness)
            {
                Finish(false);
            }
            else
            {
                Finish(true);
            }
        }

        // =========================================================
        // Cleanliness
        // =========================================================
        public void RefreshCleanliness()
        {
            if (_progressCollector == null)
                return;

            _progressCollector.UpdateProgress();

            // Collector progress is clamped to 0–100 to match the percentage thresholds in
            // OrderData.
            CurrentCleanliness = Mathf.Clamp(_progressCollector.TotalWashProgress, 0f, 100f);
        }

        // =========================================================
        // Finish
        // =========================================================
        private void Finish(bool success)
        {
            // Ensures only the first finish applies its rewards and events.
            if (_isFinished)
                return;

            _isFinished = true;
            _isActive = false;

            // With the default settings, a finish at 45 s with 92% cleanliness meets both the 60 s
            // and the 90% limits, so a successful order becomes Perfect; at 70 s it is only
            // Success. A TipReward of zero or less never gives Perfect.
            bool withinRewardTime = _elapsedTime <= _data.MaximumRewardTime;
            bool tipCleanliness = CurrentCleanliness >= _data.TipCleanliness;
            bool receivedTip = success && withinRewardTime && tipCleanliness;
            Outcome = !success ? OrderOutcome.Failed : receivedTip && _data.TipReward > 0
                ? OrderOutcome.Perfect : OrderOutcome.Success;

            // Local subscribers (effects) fire for every finished order.
            OnFinished?.Invoke(success);

            // A failure costs 5 reputation, earns no money, and settles with zero income and zero
            // tip.
            if (!success)
            {
                _onFailed?.Invoke();
                _onReputationChanged?.Invoke(-5);
                _onFinished?.Invoke(false);
                GameManager.MANAGER.Reputation -= 5;
                OrderSettled?.Invoke(this, 0, 0);

                if (SoundManager.Instance != null && SoundManager.Instance.OrderFailedSound != null)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.OrderFailedSound, 1f);
                }

                return;
            }

            // With the defaults, a tipped order earns the base 100 plus the 50 tip, for 150.
            int reward = _data.BaseReward;

            if (receivedTip)
                reward += _data.TipReward;

            // The bonus is cleanliness divided by 20, rounded. For example, 92% gives 4.6, which
            // rounds to 5, and a tip adds 2 for a total of 7.
            int reputationBonus = Mathf.RoundToInt(CurrentCleanliness / 20f);

            if (receivedTip)
                reputationBonus += 2;

            _onMoneyEarned?.Invoke(reward);
            _onReputationChanged?.Invoke(reputationBonus);
            _onSuccess?.Invoke();
            _onFinished?.Invoke(true);
            GameManager.MANAGER.Money += reward;
            GameManager.MANAGER.Reputation += reputationBonus;
            // The reward already includes the tip; the tip part is reported separately and clamped
            // to be non-negative.
            OrderSettled?.Invoke(this, reward, receivedTip ? Mathf.Max(0, _data.TipReward) : 0);

            if (SoundManager.Instance != null && SoundManager.Instance.CompleteOrderSound != null)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.CompleteOrderSound, 1f);
            }

            Debug.Log(
                $"Order completed! Cleanliness: {CurrentCleanliness}% " +
                $"Reward: {reward}, Reputation: +{reputationBonus}"
            );
        }
    }
}
