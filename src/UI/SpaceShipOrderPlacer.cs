/*
 * Drives one order card for a single ship. Initialize binds the card to a ship controller and
 * wires both the order's finish event and the send button to that order. Update redraws texts and
 * icons on a fixed interval. When the order finishes, the card shows its final state, tints green
 * or red, unbinds and destroys itself two seconds later.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.UI
{
    using Ships;

    public class SpaceShipOrderPlacer : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _cutomerNameText;
        [SerializeField] private TextMeshProUGUI _vehicleNameText;
        [SerializeField] private TextMeshProUGUI _timeLeftText;
        [SerializeField] private TextMeshProUGUI _cleanLevelText;
        [SerializeField] private Image _questPanel;
        [SerializeField] private Image _vehicleIcon;
        [SerializeField] private Image _orderIcon;
        [SerializeField] private Button _sendBtn;
        [SerializeField, Min(0.05f)] private float refreshSeconds = 0.25f;

        private ShipController currentController;
        private float nextRefresh;

        public void Initialize(ShipController controller)
        {
            Detach();
            // Controllers without an order are rejected, and the previous binding is removed first
            // so one card never listens to two orders.
            currentController = controller != null && controller.ShipOrder != null ? controller : null;
            if (currentController == null) return;

            controller.ShipOrder.OnFinished += OnOrderFinished;
            if (_sendBtn != null) _sendBtn.onClick.AddListener(controller.ShipOrder.CheckOrder);
            RefreshView();
        }

        private void Update()
        {
            if (currentController == null || Time.time < nextRefresh) return;
            // Throttles redraws to one per refreshSeconds and never faster than 0.05 s. Because it
            // reads scaled Time.time, redraws pause while the time scale is zero.
            nextRefresh = Time.time + Mathf.Max(0.05f, refreshSeconds);
            RefreshView();
        }

        private void RefreshView()
        {
            if (currentController == null) return;
            ShipOrder order = currentController.ShipOrder;
            // Cleanliness is recalculated before it is read below, so the percentage matches the
            // ship's current state.
            order.RefreshCleanliness();

            if (_cutomerNameText != null)
                _cutomerNameText.text = "Заказчик: " + (currentController.CustomerName ?? "-");
            if (_vehicleNameText != null)
                _vehicleNameText.text = "Транспорт: " + (currentController.Transport != null ?
                    currentController.Transport.TransportName : "-");
            if (_vehicleIcon != null)
                _vehicleIcon.sprite = currentController.Transport != null ?
                    currentController.Transport.Icon : null;
            if (_orderIcon != null)
                _orderIcon.sprite = currentController.Order != null ?
                    currentController.Order.Icon : null;
            if (_timeLeftText != null)
                _timeLeftText.text = order.Data != null ?
                    $"Осталось времени: {order.RemainingTime:F1} с" : "Прибытие клиента";
            if (_cleanLevelText != null)
                _cleanLevelText.text = $"Чистота: {order.CurrentCleanliness:F1}%";
        }

        private void Detach()
        {
            if (currentController == null || currentController.ShipOrder == null) return;
            currentController.ShipOrder.OnFinished -= OnOrderFinished;
            if (_sendBtn != null) _sendBtn.onClick.RemoveListener(currentController.ShipOrder.CheckOrder);
        }

        private void OnOrderFinished(bool won)
        {
            // The last redraw happens before unbinding, so the final time and cleanliness are
            // shown. Clearing the controller stops Update, and the later OnDestroy call to Detach
            // then returns early.
            RefreshView();
            Detach();
            currentController = null;
            if (_sendBtn != null) _sendBtn.interactable = false;
            if (_questPanel != null) _questPanel.color = won ? Color.green : Color.red;
            Destroy(gameObject, 2f);
        }

        private void OnDestroy() { Detach(); }
    }
}
