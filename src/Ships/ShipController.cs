/*
 * Moves one customer ship through its visit. Initialize sends it to the dock. Arrival triggers the
 * arrival line and starts the order. When the order finishes, the ship says its result line and
 * flies to the exit. Reaching the exit fires the departure callback and destroys the ship. A
 * static set of enabled ships lets IsOrderAvailable refuse a unique order that is still present.
 */
using UnityEngine;
using UnityEngine.Splines;
using System;
using System.Collections.Generic;

namespace SpaceWash.Ships
{
    public class ShipController : MonoBehaviour
    {
        [SerializeField] private ShipMovement _movement;
        [SerializeField] private ShipOrder _order;

        private ShipCustomerMessages _messages;
        private Transform _exitPoint;
        private Action _onDeparted;

        /// <summary>Ships currently in the room, including those finishing their exit
        /// sequence, so a second order cannot appear before the first has left.</summary>
        private static readonly HashSet<ShipController> PresentShips = new HashSet<ShipController>();

        /// <summary>
        /// Clears the static set when play starts, so no entries carry over from an earlier session
        /// when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetPresentShips() { PresentShips.Clear(); }

        private void OnEnable() { PresentShips.Add(this); }
        private void OnDisable() { PresentShips.Remove(this); }

        /// <summary>False when an equal unique order is already docked or leaving.</summary>
        public static bool IsOrderAvailable(OrderData order)
        {
            if (order == null)
                return false;
            if (!order.IsUnique)
                return true;

            foreach (ShipController ship in PresentShips)
                if (ship != null && ship.Order == order)
                    return false;
            return true;
        }

        public TransportData Transport { get; private set; }
        public OrderData Order { get; private set; }
        public ShipOrder ShipOrder => _order;
        public string CustomerName { get; private set; }

        /// <summary>
        /// The ship does nothing until this is called. onDeparted runs once, just before the ship
        /// is destroyed.
        /// </summary>
        public void Initialize(TransportData transport, OrderData order, string customerName, Transform dockPoint, Transform exitPoint, Action onDeparted)
        {
            Transport = transport;
            Order = order;
            CustomerName = customerName;
            _messages = GetComponent<ShipCustomerMessages>();
            _exitPoint = exitPoint;
            _onDeparted = onDeparted;

            if (_movement == null)
                _movement = GetComponent<ShipMovement>();

            if (_order == null)
                _order = GetComponent<ShipOrder>();

            _movement.MoveTo(dockPoint, OnArrived);
        }

        private void OnArrived()
        {
            Debug.Log($"{CustomerName} arrived with {Transport.TransportName}");
            _messages?.SayArrival(Order);
            // The order starts only on arrival, so its clock starts at the dock and not during the
            // approach.
            _order.Begin(Order, OnOrderFinished);
        }

        private void OnOrderFinished(bool success)
        {
            Debug.Log(success ? $"{CustomerName} is satisfied!" : $"{CustomerName} is angry!");
            _messages?.SayResult(Order, _order.Outcome);
            _movement.MoveTo(_exitPoint, OnDeparted);
        }

        private void OnDeparted()
        {
            // Clears the callback before invoking it, so it runs at most once.
            Action onDeparted = _onDeparted;
            _onDeparted = null;
            onDeparted?.Invoke();
            // Destroying the object disables this component, and OnDisable removes it from
            // PresentShips.
            Destroy(gameObject);
        }
    }
}
