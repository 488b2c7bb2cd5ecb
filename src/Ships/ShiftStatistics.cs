/*
 * Builds an end-of-shift summary from a DayManager's day events and the static order events. A day
 * start resets the tallies and records the current reputation. Accepted orders are stored by
 * instance ID, and a settlement counts only if its order was accepted during the same shift, and
 * only once. When the matching day completes, collection stops, the reputation change is measured
 * against the starting value, and the report is stored and broadcast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceWash.Ships
{
    /// <summary>End-of-shift summary.</summary>
    public sealed class ShiftReport
    {
        public int DayNumber { get; }
        /// <summary>Orders taken in.</summary>
        public int Accepted { get; }
        public int Successful { get; }
        public int Failed { get; }
        public int TippingCustomers { get; }
        public int Tips { get; }
        public int TotalIncome { get; }
        /// <summary>
        /// Reputation at the end of the shift minus reputation at its start; this can be negative.
        /// </summary>
        public float ReputationChange { get; }

        public ShiftReport(int day, int accepted, int successful, int failed, int tipping,
                           int tips, int income, float reputation)
        {
            DayNumber = day;
            Accepted = accepted;
            Successful = successful;
            Failed = failed;
            TippingCustomers = tipping;
            Tips = tips;
            TotalIncome = income;
            ReputationChange = reputation;
        }
    }

    /// <summary>Tallies each shift from the DayManager and exposes the summary once
    /// the shift is over.</summary>
    [DefaultExecutionOrder(-150)]
    public sealed class ShiftStatistics : MonoBehaviour
    {
        [SerializeField] private DayManager _days;

        /// <summary>
        /// Instance IDs of orders begun during this shift; its count becomes Accepted.
        /// </summary>
        private readonly HashSet<int> _accepted = new HashSet<int>();
        /// <summary>
        /// Instance IDs already counted, so a second settlement for the same order is ignored.
        /// </summary>
        private readonly HashSet<int> _settled = new HashSet<int>();
        private bool _collecting;
        private int _day;
        private int _successful;
        private int _failed;
        private int _tipping;
        private int _tips;
        private int _income;
        private float _startingReputation;

        public ShiftReport LastReport { get; private set; }
        public event Action<ShiftReport> OnReportReady;

        private void OnEnable()
        {
            // Falls back to a DayManager on the same GameObject; without one, nothing is
            // subscribed.
            if (_days == null)
                _days = GetComponent<DayManager>();
            if (_days == null)
                return;

            _days.OnDayStarted += BeginShift;
            _days.OnDayCompleted += FinishShift;
            ShipOrder.OrderAccepted += Accept;
            ShipOrder.OrderSettled += Settle;
        }

        private void OnDisable()
        {
            if (_days != null)
            {
                _days.OnDayStarted -= BeginShift;
                _days.OnDayCompleted -= FinishShift;
            }
            ShipOrder.OrderAccepted -= Accept;
            ShipOrder.OrderSettled -= Settle;
            // Stops collection, so a re-enabled component waits for the next day start instead of
            // adding to old tallies.
            _collecting = false;
        }

        private void BeginShift(int day)
        {
            _day = day;
            _accepted.Clear();
            _settled.Clear();
            _successful = _failed = _tipping = _tips = _income = 0;
            // Without a GameManager, the baseline is zero.
            _startingReputation = GameManager.MANAGER != null ? GameManager.MANAGER.Reputation : 0f;
            _collecting = true;
        }

        private void Accept(ShipOrder order)
        {
            if (_collecting && order != null)
                _accepted.Add(order.GetInstanceID());
        }

        private void Settle(ShipOrder order, int income, int tip)
        {
            // Orders begun before this shift started, or while collection was off, are ignored
            // even if they settle now.
            if (!_collecting || order == null || !_accepted.Contains(order.GetInstanceID()))
                return;
            if (!_settled.Add(order.GetInstanceID()))
                return;

            // Any outcome other than Failed, including Perfect, counts as successful.
            if (order.Outcome == OrderOutcome.Failed) _failed++; else _successful++;
            // Negative income is clamped to zero, so it can never reduce the total.
            _income += Mathf.Max(0, income);
            if (tip > 0)
            {
                _tipping++;
                _tips += tip;
            }
        }

        private void FinishShift(int day)
        {
            // Ignores the completion of a different day from the one started, and any repeated
            // completion after the report is made.
            if (!_collecting || day != _day)
                return;
            _collecting = false;

            // If the GameManager is gone, the starting value is used, so the change reads zero.
            float reputation = GameManager.MANAGER != null ? GameManager.MANAGER.Reputation : _startingReputation;
            LastReport = new ShiftReport(day, _accepted.Count, _successful, _failed, _tipping, _tips,
                                         _income, reputation - _startingReputation);
            OnReportReady?.Invoke(LastReport);
        }
    }
}
