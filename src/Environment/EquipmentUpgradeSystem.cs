/*
 * Sells six equipment upgrades for GameManager money and applies each bought level to the water
 * jet, the hose or the water column. Five of them are counted levels with a price and a cap; pump
 * automation is a single one-time flag. UpdateUI rewrites every description, price label and
 * button state from these counters and the current balance. It runs at Start, whenever the balance
 * changes, and straight after each purchase. The public Upgrade methods are the only code here
 * that raises the counters.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SpaceWash.Weapon;
using SpaceWash.UI;

namespace SpaceWash.Environment
{
    public class EquipmentUpgradeSystem : MonoBehaviour
    {
        [Header("Ссылки на оборудование")]
        [SerializeField] private WaterJet waterJet = default!;
        [SerializeField] private HoseController hoseController = default!;
        [SerializeField] private WaterColumn waterColumn = default!;

        [Header("UI Ссылки: Мощность водомёта")]
        [SerializeField] private TextMeshProUGUI powerDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI powerButtonText = default!;

        [Header("UI Ссылки: Сила очистки")]
        [SerializeField] private TextMeshProUGUI washPowerDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI washPowerButtonText = default!;

        [Header("UI Ссылки: Длина шланга")]
        [SerializeField] private TextMeshProUGUI hoseDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI hoseButtonText = default!;

        [Header("UI Ссылки: Автоматизация насоса")]
        [SerializeField] private TextMeshProUGUI automationDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI automationButtonText = default!;

        [Header("UI Ссылки: Скорость восстановления")]
        [SerializeField] private TextMeshProUGUI regenDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI regenButtonText = default!;

        [Header("UI Ссылки: Объём резервуара")]
        [SerializeField] private TextMeshProUGUI capacityDescriptionText = default!;
        [SerializeField] private TextMeshProUGUI capacityButtonText = default!;

        [Header("Текстовые описания улучшений")]
        [TextArea] [SerializeField] private string powerDesc = "Увеличивает максимальный напор и силу потока водомёта.";
        [TextArea] [SerializeField] private string washPowerDesc = "Увеличивает эффективность смыва грязи водомётом.";
        [TextArea] [SerializeField] private string hoseDesc = "Увеличивает максимальную длину шланга для свободного перемещения.";
        [TextArea] [SerializeField] private string automationDesc = "Включает автоматическую подкачку воды в резервуар.";
        [TextArea] [SerializeField] private string regenDesc = "Увеличивает скорость восстановления запаса воды в колонке.";
        [TextArea] [SerializeField] private string capacityDesc = "Увеличивает максимальный объём воды в резервуаре.";

        [Header("Улучшения Водомёта (Мощность)")]
        [SerializeField] private int powerUpgradeCost = 100;
        [SerializeField] private float powerIncreaseAmount = 5f;
        [SerializeField] private int maxPowerUpgrades = 5;

        [Header("Улучшения Водомёта (Сила очистки)")]
        [SerializeField] private int washPowerUpgradeCost = 180;
        [SerializeField] private float washPowerIncreaseAmount = 1f;
        [SerializeField] private int maxWashPowerUpgrades = 5;

        [Header("Улучшения Шланга (Длина)")]
        [SerializeField] private int hoseLengthUpgradeCost = 150;
        [SerializeField] private float hoseLengthIncreaseAmount = 2f;
        [SerializeField] private int maxHoseUpgrades = 5;

        /// <summary>
        /// Automation is bought once, so it has a flag instead of a level count and a cap.
        /// </summary>
        [Header("Улучшения Насоса (Автоматизация)")]
        [SerializeField] private int automationUpgradeCost = 500;

        [Header("Улучшения Резервуара (Скорость восстановления)")]
        [SerializeField] private int regenSpeedUpgradeCost = 200;
        [SerializeField] private float regenSpeedIncreaseAmount = 10f;
        [SerializeField] private int maxRegenUpgrades = 5;

        [Header("Улучшения Резервуара (Максимальная вместимость)")]
        [SerializeField] private int maxCapacityUpgradeCost = 250;
        [SerializeField] private float maxCapacityIncreaseAmount = 50f;
        [SerializeField] private int maxCapacityUpgrades = 5;

        /// <summary>
        /// Levels start at zero, and only the Upgrade methods below raise them.
        /// </summary>
        private int currentPowerUpgrades;
        private int currentWashPowerUpgrades;
        private int currentHoseUpgrades;
        private bool isAutomationUnlocked;
        private int currentRegenUpgrades;
        private int currentCapacityUpgrades;

        /// <summary>
        /// Read-only views of the levels and caps, so other code can show progress without changing
        /// it.
        /// </summary>
        public int CurrentPowerUpgrades => currentPowerUpgrades;
        public int MaxPowerUpgrades => maxPowerUpgrades;
        public int CurrentWashPowerUpgrades => currentWashPowerUpgrades;
        public int MaxWashPowerUpgrades => maxWashPowerUpgrades;
        public int CurrentHoseUpgrades => currentHoseUpgrades;
        public int MaxHoseUpgrades => maxHoseUpgrades;
        public bool IsAutomationUnlocked => isAutomationUnlocked;
        public int CurrentRegenUpgrades => currentRegenUpgrades;
        public int MaxRegenUpgrades => maxRegenUpgrades;
        public int CurrentCapacityUpgrades => currentCapacityUpgrades;
        public int MaxCapacityUpgrades => maxCapacityUpgrades;

        private void Start()
        {
            // Draws the UI once; after that, Update redraws only on balance changes.
            UpdateUI();
        }

        /// <summary>
        /// Starts at int.MinValue so the first Update sees a change and refreshes, unless the
        /// balance itself is int.MinValue.
        /// </summary>
        private int lastMoney = int.MinValue;

        private void Update()
        {
            // Polls the balance every frame and rebuilds the UI only when it differs, because
            // affordability follows money that other code can change. A missing GameManager counts
            // as 0.
            int money = GameManager.MANAGER != null ? GameManager.MANAGER.Money : 0;
            if (money != lastMoney)
            {
                lastMoney = money;
                UpdateUI();
            }
        }

        /// <summary>
        /// Buyable buttons use the first color, and capped or unaffordable ones use the second,
        /// which also serves as the disabled tint.
        /// </summary>
        [Header("Purchase button colors")]
        [SerializeField] private Color affordableColor = new Color(0.13f, 0.7f, 0.32f);
        [SerializeField] private Color unavailableColor = new Color(0.38f, 0.4f, 0.43f);

        /// <summary>
        /// Sets one purchase button from its price label: it enables or disables the button,
        /// recolors it, and updates the level indicator next to it.
        /// </summary>
        private void RefreshPurchase(TextMeshProUGUI label, int current, int maximum, int cost)
        {
            if (label == null) return;
            // The price label must sit inside its Button; a label with no Button above it is
            // skipped.
            Button button = label.GetComponentInParent<Button>();
            if (button == null) return;
            // Buyable means below the cap and holding at least the price. With a cost of 100, a
            // balance of 100 enables the button and 99 does not.
            bool canBuy = current < maximum && GameManager.MANAGER != null
                && GameManager.MANAGER.Money >= cost;
            button.interactable = canBuy;
            // Forces tint mode so the color block set below decides the look.
            button.transition = Selectable.Transition.ColorTint;
            Color fill = canBuy ? affordableColor : unavailableColor;
            ColorBlock colors = button.colors;
            colors.normalColor = fill;
            // Highlight is 20% of the way toward white. Pressed multiplies all four channels by
            // 0.8, alpha included.
            colors.highlightedColor = Color.Lerp(fill, Color.white, 0.2f);
            colors.pressedColor = fill * 0.8f;
            colors.selectedColor = fill;
            colors.disabledColor = unavailableColor;
            colors.colorMultiplier = 1f;
            button.colors = colors;
            // Tinting multiplies the graphic's own color, so setting it to white lets the block
            // colors show unchanged.
            if (button.targetGraphic != null) button.targetGraphic.color = Color.white;

            // Searches anywhere under the button's parent, inactive objects included, and uses the
            // first level view found.
            UpgradeLevelView level = button.transform.parent
                .GetComponentInChildren<UpgradeLevelView>(true);
            if (level != null) level.Refresh(current, maximum);
        }

        private void UpdateUI()
        {
            // 1. Обновляем текстовые описания
            if (powerDescriptionText != null) powerDescriptionText.text = powerDesc;
            if (washPowerDescriptionText != null) washPowerDescriptionText.text = washPowerDesc;
            if (hoseDescriptionText != null) hoseDescriptionText.text = hoseDesc;
            if (automationDescriptionText != null) automationDescriptionText.text = automationDesc;
            if (regenDescriptionText != null) regenDescriptionText.text = regenDesc;
            if (capacityDescriptionText != null) capacityDescriptionText.text = capacityDesc;

            // 2. Обновляем цены и статусы на кнопках
            if (powerButtonText != null)
            {
                // A capped upgrade shows the bought label instead of its price; each of the other
                // labels below follows the same rule.
                powerButtonText.text = currentPowerUpgrades >= maxPowerUpgrades 
                    ? "Куплено" 
                    : $"Купить: {powerUpgradeCost}G";
            }

            if (washPowerButtonText != null)
            {
                washPowerButtonText.text = currentWashPowerUpgrades >= maxWashPowerUpgrades 
                    ? "Куплено" 
                    : $"Купить: {washPowerUpgradeCost}G";
            }

            if (hoseButtonText != null)
            {
                hoseButtonText.text = currentHoseUpgrades >= maxHoseUpgrades 
                    ? "Куплено" 
                    : $"Купить: {hoseLengthUpgradeCost}G";
            }

            if (automationButtonText != null)
            {
                automationButtonText.text = isAutomationUnlocked 
                    ? "Куплено" 
                    : $"Купить: {automationUpgradeCost}G";
            }

            if (regenButtonText != null)
            {
                regenButtonText.text = currentRegenUpgrades >= maxRegenUpgrades 
                    ? "Куплено" 
                    : $"Купить: {regenSpeedUpgradeCost}G";
            }

            if (capacityButtonText != null)
            {
                capacityButtonText.text = currentCapacityUpgrades >= maxCapacityUpgrades 
                    ? "Куплено" 
                    : $"Купить: {maxCapacityUpgradeCost}G";
            }

            // 3. Enable only affordable unfinished upgrades so unavailability
            // is clear before the player clicks a button.
            RefreshPurchase(powerButtonText, currentPowerUpgrades,
                maxPowerUpgrades, powerUpgradeCost);
            RefreshPurchase(washPowerButtonText, currentWashPowerUpgrades,
                maxWashPowerUpgrades, washPowerUpgradeCost);
            RefreshPurchase(hoseButtonText, currentHoseUpgrades,
                maxHoseUpgrades, hoseLengthUpgradeCost);
            // Automation maps to level 0 or 1 with a cap of 1 so the shared helper applies; once
            // it is unlocked, 1 ≥ 1 disables the button.
            RefreshPurchase(automationButtonText, isAutomationUnlocked ? 1 : 0,
                1, automationUpgradeCost);
            RefreshPurchase(regenButtonText, currentRegenUpgrades,
                maxRegenUpgrades, regenSpeedUpgradeCost);
            RefreshPurchase(capacityButtonText, currentCapacityUpgrades,
                maxCapacityUpgrades, maxCapacityUpgradeCost);
        }

        /// <summary>
        /// All six purchase methods share this flow. A missing GameManager means a silent return.
        /// At the cap, the refusal sound plays and nothing changes. Otherwise the price is taken,
        /// the level raised, the equipment told, the UI refreshed and the purchase sound played.
        /// </summary>
        public void UpgradeMaxPower()
        {
            // Returns before any sound plays, so without a GameManager a click gives no feedback.
            if (GameManager.MANAGER == null) return;

            if (currentPowerUpgrades >= maxPowerUpgrades)
            {
                Debug.Log("Достигнут максимальный уровень улучшения мощности!");
                // Reaching the cap reuses the insufficient-funds sound as its refusal cue.
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= powerUpgradeCost)
            {
                // With money 250 and cost 100, the balance becomes 150 and the level goes from 0
                // to 1.
                GameManager.MANAGER.Money -= powerUpgradeCost;
                currentPowerUpgrades++;
                
                if (waterJet != null) 
                {
                    // Passes the per-level increment rather than a running total, so each purchase
                    // adds 5 with the default.
                    waterJet.AddMaxPressure(powerIncreaseAmount);
                    Debug.Log($"Мощность водомёта увеличена на {powerIncreaseAmount}! (Уровень {currentPowerUpgrades}/{maxPowerUpgrades})");
                }
                
                // Refreshes now rather than on the next frame's money poll, so the label and level
                // view change on the click itself.
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для улучшения мощности!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// Same flow as UpgradeMaxPower, raising the jet's wash power by washPowerIncreaseAmount
        /// for each level.
        /// </summary>
        public void UpgradeWashPower()
        {
            if (GameManager.MANAGER == null) return;

            if (currentWashPowerUpgrades >= maxWashPowerUpgrades)
            {
                Debug.Log("Достигнут максимальный уровень силы очистки!");
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= washPowerUpgradeCost)
            {
                GameManager.MANAGER.Money -= washPowerUpgradeCost;
                currentWashPowerUpgrades++;
                
                if (waterJet != null) 
                {
                    waterJet.AddMaxWashPower(washPowerIncreaseAmount);
                    Debug.Log($"Сила очистки увеличена на {washPowerIncreaseAmount}! (Уровень {currentWashPowerUpgrades}/{maxWashPowerUpgrades})");
                }
                
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для увеличения силы очистки!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// Same flow, but it lengthens the hose through HoseController by hoseLengthIncreaseAmount
        /// for each level.
        /// </summary>
        public void UpgradeHoseLength()
        {
            if (GameManager.MANAGER == null) return;

            if (currentHoseUpgrades >= maxHoseUpgrades)
            {
                Debug.Log("Достигнута максимальная длина шланга!");
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= hoseLengthUpgradeCost)
            {
                GameManager.MANAGER.Money -= hoseLengthUpgradeCost;
                currentHoseUpgrades++;
                
                if (hoseController != null)
                {
                    hoseController.AddMaxLength(hoseLengthIncreaseAmount);
                    Debug.Log($"Длина шланга увеличена на {hoseLengthIncreaseAmount}! (Уровень {currentHoseUpgrades}/{maxHoseUpgrades})");
                }
                
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для увеличения длины шланга!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// A one-time purchase: once it succeeds, isAutomationUnlocked turns every later call into
        /// a refusal with no charge.
        /// </summary>
        public void UpgradePumpAutomation()
        {
            if (GameManager.MANAGER == null) return;

            if (isAutomationUnlocked)
            {
                Debug.Log("Автоматизация насоса уже разблокирована!");
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= automationUpgradeCost)
            {
                GameManager.MANAGER.Money -= automationUpgradeCost;
                isAutomationUnlocked = true;
                
                if (waterColumn != null)
                {
                    // Turns on the column's per-frame refill. The column has its own serialized
                    // default for this switch, so refill may already run before the purchase.
                    waterColumn.SetAutomationEnabled(true);
                    Debug.Log("Насос успешно автоматизирован!");
                }
                
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для автоматизации насоса!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// Each level adds regenSpeedIncreaseAmount units per second to the column's refill rate.
        /// With defaults, 10 becomes 20 after one level.
        /// </summary>
        public void UpgradeRegenSpeed()
        {
            if (GameManager.MANAGER == null) return;

            if (currentRegenUpgrades >= maxRegenUpgrades)
            {
                Debug.Log("Достигнута максимальная скорость восстановления!");
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= regenSpeedUpgradeCost)
            {
                GameManager.MANAGER.Money -= regenSpeedUpgradeCost;
                currentRegenUpgrades++;
                
                if (waterColumn != null)
                {
                    waterColumn.AddRegenSpeed(regenSpeedIncreaseAmount);
                    Debug.Log($"Скорость восстановления воды увеличена на {regenSpeedIncreaseAmount}! (Уровень {currentRegenUpgrades}/{maxRegenUpgrades})");
                }
                
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для ускорения восстановления воды!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// Each level raises the column's maximum by maxCapacityIncreaseAmount. With defaults, five
        /// levels take a 100-unit column to 350.
        /// </summary>
        public void UpgradeMaxCapacity()
        {
            if (GameManager.MANAGER == null) return;

            if (currentCapacityUpgrades >= maxCapacityUpgrades)
            {
                Debug.Log("Достигнут максимальный объём резервуара!");
                PlayInsufficientFundsSound();
                return;
            }

            if (GameManager.MANAGER.Money >= maxCapacityUpgradeCost)
            {
                GameManager.MANAGER.Money -= maxCapacityUpgradeCost;
                currentCapacityUpgrades++;
                
                if (waterColumn != null)
                {
                    waterColumn.AddMaxCapacity(maxCapacityIncreaseAmount);
                    Debug.Log($"Максимальная вместимость резервуара увеличена на {maxCapacityIncreaseAmount}! (Уровень {currentCapacityUpgrades}/{maxCapacityUpgrades})");
                }
                
                UpdateUI();
                PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Недостаточно средств для увеличения вместимости резервуара!");
                PlayInsufficientFundsSound();
            }
        }

        /// <summary>
        /// Both sound helpers skip quietly when there is no SoundManager or its clip is unassigned.
        /// </summary>
        private void PlayPurchaseSound()
        {
            if (SoundManager.Instance != null && SoundManager.Instance.PurchaseSound != null)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.PurchaseSound, 1f);
            }
        }

        private void PlayInsufficientFundsSound()
        {
            if (SoundManager.Instance != null && SoundManager.Instance.InsufficientFundsSound != null)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.InsufficientFundsSound, 1f);
            }
        }
    }
}
