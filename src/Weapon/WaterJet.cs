/*
 * Runs a pressure-driven water jet: while it is firing, each physics step draws water from the
 * source, pushes the player backward and cleans whatever the aim ray hits. Pressure is turned into
 * a 0..1 flow factor that scales water use, wash power, cleaning radius and recoil between their
 * min and max settings. StartFire needs Init to have supplied a source that still holds water, and
 * FixedUpdate stops firing once ConsumeWater refuses. The player's gravity is switched off while
 * firing and back on otherwise.
 */
using System.Collections.Generic;
using SpaceWash.Environment;
using SpaceWash.Interfaces;
using UnityEngine;

namespace SpaceWash.Weapon
{
    public class WaterJet : MonoBehaviour, IWaterJet 
    {
        [Header("Jet Settings")]
        [SerializeField] private Transform firePoint;
        
        [SerializeField] private float maxRange = 10f;
        /// <summary>
        /// The default mask excludes layer 2, Unity's built-in Ignore Raycast layer.
        /// </summary>
        [SerializeField] private LayerMask washMask = ~(1 << 2);
        
        [Header("Flow Power")]
        [SerializeField] private float minPressure = 1f;
        [SerializeField] private float maxPressure = 20f;

        [Header("Cleaning Radius")]
        [SerializeField] private float minDropRadius = 0.05f; // Узкий точечный напор
        [SerializeField] private float maxDropRadius = 0.3f;  // Широкий распыленный напор
        
        [SerializeField] private float minWashPower = 1f;
        [SerializeField] private float maxWashPower = 5f;

        [Header("Recoil Target")]
        [SerializeField] private Rigidbody playerRigidbody;
        [SerializeField] private float minRecoilMultiplier = 2f;
        [SerializeField] private float maxRecoilMultiplier = 12f;
        [Header("Water Consumption Settings")]
        [SerializeField] private float minWaterConsumption = 5f;
        [SerializeField] private float maxWaterConsumption = 25f;
        
        private float _pressure;

        public Vector3 Direction => firePoint != null ? firePoint.forward : transform.forward;
        public float Pressure
        {
            get => _pressure;
            set
            {
                // If maxPressure is below minPressure, the upper bound becomes minPressure, so
                // pressure pins there.
                var high = Mathf.Max(maxPressure, minPressure);
                _pressure = Mathf.Clamp(value, minPressure, high);
            }
        }

        public bool IsFiring { get; private set; }
    
        public float NormalizedPressure => GetFlowFactor();
        public float CurrentWater => waterSource != null ? waterSource.CurrentWater : 0f;
        public float MaxWater     => waterSource != null ? waterSource.MaxWater     : 0f;


        /// <summary>
        /// Starts with room for 32 colliders and grows in WashSurface.
        /// </summary>
        private Collider[] overlapResults = new Collider[32];
        
        // Наборы для предотвращения множественной очистки в одном кадре (например, шасси имеет 4 коллайдера)
        private readonly HashSet<IWashable> washedObjects = new();
        private readonly HashSet<IDirtPainter> paintedObjects = new();
        private readonly HashSet<Dirt.HullDirtCleaner> paintedHulls = new();

        public void AddMaxPressure(float amount)
        {
            maxPressure += amount;
            Pressure = Mathf.Clamp(Pressure, minPressure, maxPressure);
        }

        public void AddMaxRange(float amount)
        {
            maxRange += amount;
        }

        public void AddMaxWashPower(float amount)
        {
            maxWashPower += amount;
        }
        
        private void Awake()
        {
            Pressure = minPressure;
            // Falls back to the nearest Rigidbody on this object or its parents.
            playerRigidbody = playerRigidbody != null ? playerRigidbody : GetComponentInParent<Rigidbody>();
        }
        
        /// <summary>
        /// Null until Init; StartFire refuses to fire while it is null.
        /// </summary>
        private IWaterSource waterSource;
        
        public void Init(IWaterSource source)
        {
            waterSource = source;
        }

        private float GetFlowFactor()
        {
            // Equal bounds would divide by zero; returning 0 makes every Lerp use its minimum
            // value.
            if (Mathf.Approximately(maxPressure, minPressure))
            {
                return 0f;
            }

            // With min 1, max 20 and pressure 10.5, the factor is 0.5.
            return Mathf.Clamp01((Pressure - minPressure) / (maxPressure - minPressure));
        }
        
        public void StartFire()
        {
            // Water is checked only here on start; after that FixedUpdate stops firing once the
            // water runs out.
            if (waterSource == null || waterSource.CurrentWater <= 0f)
            {
                Debug.Log("Воды нет! Стрельба невозможна.");
                return;
            }

            IsFiring = true;

            // Включаем звук шланга
            if (SoundManager.Instance != null && SoundManager.Instance.WaterStreamSound != null)
            {
                SoundManager.Instance.PlayHoseSound(SoundManager.Instance.WaterStreamSound);
            }
        }

        public void StopFire()
        {
            IsFiring = false;

            // Выключаем звук шланга
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.StopHoseSound();
            }
        }
        
        private void FixedUpdate()
        {
            if (IsFiring)
            {
                if (waterSource != null)
                {
                    float factor = GetFlowFactor();
                    // A factor of 0.5 gives 15 units per second, which is 0.3 per step at a
                    // fixedDeltaTime of 0.02.
                    float waterConsumedPerSecond = Mathf.Lerp(minWaterConsumption, maxWaterConsumption, factor);
                    float waterConsumedThisFrame = waterConsumedPerSecond * Time.fixedDeltaTime;

                    // Проверяем, хватает ли воды
                    if (!waterSource.ConsumeWater(waterConsumedThisFrame))
                    {
                        StopFire();
                        Debug.Log("Вода в колонке закончилась во время стрельбы!");
                        return;
                    }
                }

                // Рывок из-за воздействия вылетающей жидкости
                if (playerRigidbody)
                {
                    // Gravity is set every step, off while firing and on otherwise, so this
                    // overrides any other change to useGravity on this body within a step.
                    playerRigidbody.useGravity = false;
                }
                ApplyRecoil();
                WashSurface();
            }
            else if (playerRigidbody)
            {
                playerRigidbody.useGravity = true;
            }
        }

        private void WashSurface()
        {
            Vector3 rayOrigin = firePoint != null ? firePoint.position : transform.position;
            
            // Max guards against a negative range.
            if (!Physics.Raycast(rayOrigin, Direction, out RaycastHit hit, Mathf.Max(0f, maxRange), washMask, QueryTriggerInteraction.Ignore))
            {
                return;
            }

            float factor = GetFlowFactor();
            float currentWashPower = Mathf.Lerp(minWashPower, maxWashPower, factor);
            // The 0.001 floor keeps the overlap sphere from having zero size.
            float currentRadius = Mathf.Max(0.001f, Mathf.Lerp(minDropRadius, maxDropRadius, factor));

            // Буфер результатов растёт, пока в него не поместятся все коллайдеры в радиусе удара.
            int hitCount;
            // A full buffer may mean some colliders were left out, so the buffer doubles and the
            // query runs again; 32 hits gives a 64-slot re-query.
            while (true)
            {
                hitCount = Physics.OverlapSphereNonAlloc(hit.point, currentRadius, overlapResults, washMask, QueryTriggerInteraction.Ignore);
                if (hitCount < overlapResults.Length)
                {
                    break;
                }
                System.Array.Resize(ref overlapResults, overlapResults.Length * 2);
            }
            
            // The sets are cleared each step, so an object with several colliders is washed or
            // painted at most once per step.
            washedObjects.Clear();
            paintedObjects.Clear();
            paintedHulls.Clear();

            for (int i = 0; i < hitCount; i++)
            {
                Collider col = overlapResults[i];

                var washable = col.GetComponentInParent<IWashable>();
                if (washable != null && washedObjects.Add(washable))
                {
                    // Scaling by fixedDeltaTime makes currentWashPower the wash amount per second.
                    washable.Wash(currentWashPower * Time.fixedDeltaTime);
                }

                var hullCleaner = col.GetComponentInParent<Dirt.HullDirtCleaner>();
                // For a collider under a hull cleaner, continue skips the IDirtPainter path,
                // although IWashable has already been handled above.
                if (hullCleaner != null)
                {
                    // Корпус меняет только одну текстурную грязь.
                    if (paintedHulls.Add(hullCleaner))
                    {
                        // Every collider of the hull is painted at the main ray hit point.
                        hullCleaner.PaintSurface(
                            hit.point,
                            rayOrigin,
                            currentRadius,
                            currentWashPower * Time.fixedDeltaTime);
                    }

                    continue;
                }

                var dirtPainter = col.GetComponentInParent<IDirtPainter>();
                if (dirtPainter != null && !paintedObjects.Contains(dirtPainter))
                {
                    RaycastHit surfaceHit;
                    // The collider the aim ray struck reuses that hit, including its texture
                    // coordinate.
                    if (col == hit.collider)
                    {
                        surfaceHit = hit;
                    }
                    else
                    {
                        // Collider.ClosestPoint не работает с невыпуклым mesh collider, поэтому для него берётся точка на bounds.
                        Vector3 point = col is MeshCollider meshCollider && !meshCollider.convex
                            ? col.bounds.ClosestPoint(hit.point)
                            : col.ClosestPoint(hit.point);

                        Vector3 rayDelta = point - rayOrigin;
                        if (rayDelta.sqrMagnitude < 0.000001f)
                        {
                            // If the nearest point lies at the nozzle there is no direction to
                            // cast along, so the collider is skipped.
                            continue;
                        }

                        Ray surfaceRay = new(rayOrigin, rayDelta.normalized);
                        // Casts again against this collider alone, toward its nearest point, to
                        // get a surface hit with a texture coordinate; the length is padded by the
                        // radius plus 0.05 so that the surface is still reached.
                        if (!col.Raycast(surfaceRay, out surfaceHit, rayDelta.magnitude + currentRadius + 0.05f))
                        {
                            continue;
                        }
                    }
                    dirtPainter.Paint(surfaceHit.textureCoord, currentRadius);
                    paintedObjects.Add(dirtPainter);
                }
            }
        }

        private void ApplyRecoil()
        {
            if (playerRigidbody)
            {
                float factor = GetFlowFactor();
                float recoilMultiplier = Mathf.Lerp(minRecoilMultiplier, maxRecoilMultiplier, factor);
                Vector3 recoilDirection = -Direction;

                // At full flow the force is 12 × 0.02 = 0.24, applied as an acceleration in this
                // step.
                Vector3 recoilForce = recoilDirection * (recoilMultiplier * Time.fixedDeltaTime);
                playerRigidbody.AddForce(recoilForce, ForceMode.Acceleration);
            }
        }
    }
}
