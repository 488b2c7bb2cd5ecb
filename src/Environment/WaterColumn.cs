/*
 * Holds a water reservoir that ConsumeWater draws from and RefillWater tops up, both bounded by a
 * maximum capacity. While automatic refill is on, it also refills itself each frame at a set rate.
 * The upgrade system raises the capacity and the rate and switches refill on.
 */
using UnityEngine;
using SpaceWash.Weapon;

namespace SpaceWash.Environment
{
    public class WaterColumn : MonoBehaviour, IWaterSource
    {
        [Header("Water Settings")]
        [SerializeField] private float maxWaterCapacity = 100f;
        [SerializeField] private float currentWater;
        
        [Header("Regeneration Settings")]
        [SerializeField] private bool enableAutoRefill = true;
        [SerializeField] private float autoRefillRate = 10f; // Единиц в секунду

        public float CurrentWater => currentWater;
        public float MaxWater => maxWaterCapacity;

        /// <summary>
        /// Совершает апгрейд максимального объёма резервуара колонки.
        /// </summary>
        public void AddMaxCapacity(float amount)
        {
            maxWaterCapacity += amount;
            // Keeps the stored amount inside the new bounds, which matters only when amount is
            // negative.
            currentWater = Mathf.Clamp(currentWater, 0f, maxWaterCapacity);
        }

        /// <summary>
        /// Совершает апгрейд скорости восстановления/генерации воды.
        /// </summary>
        public void AddRegenSpeed(float amount)
        {
            autoRefillRate += amount;
        }

        /// <summary>
        /// Включает или выключает функцию автоматического восстановления/подкачки воды.
        /// </summary>
        public void SetAutomationEnabled(bool isEnabled)
        {
            enableAutoRefill = isEnabled;
        }

        public void Init()
        {
            // Fills the reservoir; until this is called, currentWater holds its serialized value.
            currentWater = maxWaterCapacity;
        }

        private void Update()
        {
            // Плавная подкачка воды в колонку с учетом автоматизации и скорости улучшения
            if (enableAutoRefill && currentWater < maxWaterCapacity)
            {
                // At 10 units per second and 60 frames per second, each frame adds about 0.17,
                // capped at the maximum.
                currentWater = Mathf.Min(currentWater + (autoRefillRate * Time.deltaTime), maxWaterCapacity);
            }
        }

        public bool ConsumeWater(float amount)
        {
            // All or nothing: with 3 stored and 5 requested, the reservoir drops to 0 and the call
            // returns false.
            if (currentWater >= amount)
            {
                currentWater -= amount;
                return true;
            }
            else
            {
                currentWater = 0f;
                return false;
            }
        }

        public void RefillWater(float amount)
        {
            currentWater = Mathf.Clamp(currentWater + amount, 0f, maxWaterCapacity);
        }
    }
}
