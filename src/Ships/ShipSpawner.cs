/*
 * Spawns customer ships into dock slots keyed by a Transform: the main dock plus extra points
 * unlocked by reputation. In standalone mode the first SummonShip builds a DayDefinition from the
 * inspector arrays. In day mode, UseDayManager stops spawning and BeginDay supplies each day's
 * content. While IsSpawning is true, each Update frees slots whose ship was destroyed and spawns
 * into every free slot whose timer has passed. A ship's departure callback frees its slot and sets
 * when that slot may spawn again.
 */
using SpaceWash.UI;
using System.Collections.Generic;
using UnityEngine;
using SpaceWash.Messages;

namespace SpaceWash.Ships
{
    public class ShipSpawner : MonoBehaviour
    {
        [Header("Available Content (standalone mode)")]
        [SerializeField] TransportData[] _transports;
        [SerializeField] OrderData[] _orders;
        /// <summary>
        /// Null entries are skipped when an avatar is picked.
        /// </summary>
        [SerializeField] Sprite[] _customerAvatars = System.Array.Empty<Sprite>();

        [Header("Customer messages")]
        [SerializeField] IdleMessage _customerMessagePrefab;

        [Header("Spawn Settings")]
        [SerializeField] bool _spawnOnStart = true;
        [SerializeField] bool _autoSpawnNext = true;
        /// <summary>
        /// Waiting time after a departure before the slot spawns again; between spawns in one slot
        /// it is at least 0.1 s.
        /// </summary>
        [SerializeField, Min(0f)] float _spawnDelay = 3f;

        [Header("Points")]
        [SerializeField] Transform _spawnPoint;
        [SerializeField] Transform _dockPoint;
        [SerializeField] Transform _exitPoint;

        [Header("Additional Spawn Points")]
        [SerializeField] ReputationSpawnGroup[] _reputationSpawnGroups;
        [Header("Events")]
        [SerializeField] UnityEngine.Events.UnityEvent _onShipSpawned;
        [SerializeField] UnityEngine.Events.UnityEvent _onShipDeparted;

        [Header("UI")]
        [SerializeField] Transform _clientsPlaceHolder;
        [SerializeField] SpaceShipOrderPlacer _order;

        // Runtime
        readonly Dictionary<Transform, DockSlot> _slots = new();
        readonly List<DockSlot> _snapshot = new();
        readonly HashSet<Transform> _eligible = new();
        /// <summary>
        /// Either the current day or the content built from the inspector arrays.
        /// </summary>
        DayDefinition _content;
        bool _managedByDays;
        public bool IsSpawning { get; private set; }
        /// <summary>
        /// Only the ship at the main dock; ships at extra points are not returned.
        /// </summary>
        public ShipController CurrentShip =>
            _dockPoint != null && _slots.TryGetValue(_dockPoint, out DockSlot slot) ? slot.Ship : null;
        public int ActiveShipCount { get { int count = 0; foreach (var s in _slots.Values) if (s.Occupied) count++; return count; } }

        void Start() { if (!_managedByDays && _spawnOnStart) SummonShip(); }
        void Update()
        {
            _snapshot.Clear(); _snapshot.AddRange(_slots.Values);
            // A slot still marked occupied whose ship object has been destroyed is freed as if the
            // ship had departed. Passing slot.Ship lets the same-ship check in OnShipDeparted
            // pass.
            foreach (var slot in _snapshot)
                if (slot.Occupied && slot.Ship == null) OnShipDeparted(slot, slot.Ship);
            if (IsSpawning) FillAvailableSlots();
        }

        public void UseDayManager() { _managedByDays = true; StopSpawning(); }
        public bool BeginDay(DayDefinition day)
        {
            // Refuses while ships remain or when the day or references are invalid. Clearing the
            // slots means every eligible point spawns on the next Update.
            if (ActiveShipCount > 0 || day == null || !day.IsValid || !ValidateReferences()) return false;
            _content = day; _slots.Clear(); IsSpawning = true; return true;
        }
        public void StopSpawning() { IsSpawning = false; }

        public void SummonShip()
        {
            // In day mode, calls between days do nothing.
            if (_managedByDays && !IsSpawning) return;
            if (!_managedByDays && !IsSpawning)
            {
                if (!ValidateReferences()) return;
                _content = BuildStandaloneContent();
                if (!_content.IsValid) { Debug.LogError("No valid transports or orders assigned!", this); return; }
                IsSpawning = true;
            }
            // Free slots spawn now, including slots parked at infinity when _autoSpawnNext is off;
            // this is how the next ship is summoned by hand.
            if (!_managedByDays)
                foreach (var slot in _slots.Values)
                    if (!slot.Occupied) slot.NextSpawnAt = Time.time;
            FillAvailableSlots();
        }

        bool ValidateReferences()
        {
            if (_spawnPoint && _dockPoint && _exitPoint && _clientsPlaceHolder && _order) return true;
            Debug.LogError("Assign spawn/dock/exit points and order UI references on ShipSpawner.", this); return false;
        }
        DayDefinition BuildStandaloneContent()
        {
            // A null array gives a zero-length list.
            var d = new DayDefinition { AvailableShips = new AvailableShip[_transports == null ? 0 : _transports.Length], AvailableQuests = new AvailableQuest[_orders == null ? 0 : _orders.Length] };
            for (int i = 0; i < d.AvailableShips.Length; i++) d.AvailableShips[i] = new AvailableShip { Transport = _transports[i] };
            for (int i = 0; i < d.AvailableQuests.Length; i++) d.AvailableQuests[i] = new AvailableQuest { Order = _orders[i] };
            return d;
        }
        void FillAvailableSlots()
        {
            if (!IsSpawning || _content == null) return;
            _eligible.Clear();
            if (_dockPoint) _eligible.Add(_dockPoint);
            // Reputation counts as 0 without a GameManager. The check is strictly greater, so a
            // group needing 10 unlocks at 10.5 but not at 10.
            float reputation = GameManager.MANAGER ? GameManager.MANAGER.Reputation : 0f;
            if (_reputationSpawnGroups != null)
                foreach (var group in _reputationSpawnGroups)
                    if (reputation > group.RewardPointsNeeded && group.AdditionalPoints != null)
                        foreach (var point in group.AdditionalPoints) if (point) _eligible.Add(point);

            foreach (Transform point in new List<Transform>(_eligible))
            {
                // Checked again on every iteration because spawn events can stop spawning.
                if (!IsSpawning) return;
                // A newly eligible point gets a slot whose timer has already passed, so it spawns
                // at once.
                if (!_slots.TryGetValue(point, out DockSlot slot)) { slot = new DockSlot { Point = point, NextSpawnAt = Time.time }; _slots.Add(point, slot); }
                if (slot.Occupied || Time.time < slot.NextSpawnAt) continue;
                // The timer is set before spawning. If no transport or order can be picked, the
                // slot stays free and retries after the delay.
                slot.NextSpawnAt = Time.time + Mathf.Max(0.1f, _spawnDelay);
                SpawnShip(slot);
            }
        }
        void SpawnShip(DockSlot slot)
        {
            TransportData transportData = _content.PickTransport(Random.value);
            // Only orders that ShipController.IsOrderAvailable accepts can be picked.
            OrderData orderData = _content.PickOrder(Random.value, ShipController.IsOrderAvailable);
            if (transportData == null || orderData == null) return;
            GameObject spawnedShip = Instantiate(transportData.Prefab, _spawnPoint.position, _spawnPoint.rotation);
            var shipController = spawnedShip.GetComponent<ShipController>();
            slot.Ship = shipController; slot.Occupied = true;
            string customerName = GenerateCustomerName();
            var customerMessages = spawnedShip.GetComponent<ShipCustomerMessages>();
            if (customerMessages != null)
                customerMessages.Configure(customerName, PickCustomerAvatar(), _customerMessagePrefab);
            // The callback captures this slot and this ship, so a late callback after the slot is
            // reused fails the same-ship check.
            shipController.Initialize(transportData, orderData, customerName, slot.Point, _exitPoint, () => OnShipDeparted(slot, shipController));
            Instantiate(_order, _clientsPlaceHolder).Initialize(shipController);
            _onShipSpawned?.Invoke();
        }

        void OnShipDeparted(DockSlot slot, ShipController ship)
        {
            // Ignores a second or stale departure for a slot that is already free or holds another
            // ship.
            if (!slot.Occupied || !ReferenceEquals(slot.Ship, ship)) return;
            slot.Occupied = false; slot.Ship = null;
            // When auto-spawning or in day mode, the next spawn comes after the delay; otherwise
            // the slot waits at infinity until SummonShip resets it.
            slot.NextSpawnAt = IsSpawning && (_managedByDays || _autoSpawnNext) ? Time.time + Mathf.Max(0f, _spawnDelay) : float.PositiveInfinity;
            _onShipDeparted?.Invoke();
        }
        public Sprite PickCustomerAvatar()
        {
            if (_customerAvatars == null) return null;
            // First counts the non-null avatars, then returns the chosen one among them. For
            // example, with [A, null, B], the count is 2 and a pick of 1 returns B.
            int count = 0;
            foreach (Sprite s in _customerAvatars) if (s != null) count++;
            if (count == 0) return null;
            int pick = Random.Range(0, count);
            foreach (Sprite s in _customerAvatars) if (s != null) { if (pick-- == 0) return s; }
            return null;
        }
        static string GenerateCustomerName()
        {
            string[] a = { "Зор", "Век", "Кор", "Лум", "Цар", "Мор", "Никс", "Тал", "Взор", "Зек" };
            string[] b = { "ан", "их", "ор", "ул", "ар", "еск", "он", "ак", "эм", "из" };
            // Joins one of ten first syllables with one of ten endings, giving 100 possible names.
            return a[Random.Range(0, a.Length)] + b[Random.Range(0, b.Length)];
        }

        sealed class DockSlot
        {
            public Transform Point; public ShipController Ship;
            public bool Occupied; public float NextSpawnAt;
        }
    }
}
