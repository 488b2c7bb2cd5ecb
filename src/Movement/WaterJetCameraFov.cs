/*
 * Widens the camera's field of view while the water jet fires, in proportion to the player's total
 * speed, and eases back to the value the camera had at Awake when firing stops. Awake records that
 * resting value and, when references are not assigned, finds the Rigidbody among parents and the
 * WaterJet beneath it. LateUpdate computes TargetFov and moves the camera toward it with
 * frame-rate-independent smoothing. OnValidate and UpdateFov both sanitize the ranges, so an
 * inconsistent inspector setup still yields min not above max. OnDisable restores the resting
 * value.
 */
using SpaceWash.Weapon;
using UnityEngine;

namespace SpaceWash.Movement
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Camera))]
    public sealed class WaterJetCameraFov : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private WaterJet waterJet;

        [SerializeField]
        private Rigidbody playerRigidbody;

        [Header("Field of view while spraying")]
        [SerializeField]
        [Range(1f, 179f)]
        private float minFov = 60f;

        [SerializeField]
        [Range(1f, 179f)]
        private float maxFov = 80f;

        [Header("Player speed range (m/s, includes vertical movement)")]
        [SerializeField]
        [Min(0f)]
        private float minSpeed;

        [SerializeField]
        [Min(0.01f)]
        private float maxSpeed = 15f;

        [Header("Transition response (higher = faster)")]
        [SerializeField]
        [Min(0.01f)]
        private float responseSpeed = 5f;

        private Camera targetCamera;

        /// <summary>
        /// Captured once in Awake. FOV changes made later by other code are not picked up as the
        /// resting value.
        /// </summary>
        private float restingFov;

        /// <summary>
        /// Uses the full velocity magnitude, so falling or jumping also widens the view.
        /// </summary>
        public float CurrentSpeed => playerRigidbody != null ? playerRigidbody.linearVelocity.magnitude : 0f;

        public float TargetFov { get; private set; }

        private void Awake()
        {
            targetCamera = GetComponent<Camera>();
            restingFov = targetCamera.fieldOfView;
            TargetFov = restingFov;

            if (playerRigidbody == null)
            {
                playerRigidbody = GetComponentInParent<Rigidbody>();
            }

            if (waterJet == null && playerRigidbody != null)
            {
                // The true argument also searches inactive children. isActiveAndEnabled is then
                // checked each frame.
                waterJet = playerRigidbody.GetComponentInChildren<WaterJet>(true);
            }
        }

        private void LateUpdate()
        {
            UpdateFov(Time.deltaTime);
        }

        private void UpdateFov(float deltaTime)
        {
            bool isFiring = waterJet != null && waterJet.isActiveAndEnabled && waterJet.IsFiring;

            float safeMinSpeed = Mathf.Max(0f, minSpeed);
            // The 0.01 margin keeps the InverseLerp span from being zero.
            float safeMaxSpeed = Mathf.Max(safeMinSpeed + 0.01f, maxSpeed);

            float safeMinFov = Mathf.Clamp(minFov, 1f, 179f);
            float safeMaxFov = Mathf.Clamp(maxFov, safeMinFov, 179f);

            // Example: with speeds 0 to 15 and FOV 60 to 80, moving at 7.5 m/s gives a factor of
            // 0.5 and a target of 70.
            float speedFactor = Mathf.InverseLerp(safeMinSpeed, safeMaxSpeed, CurrentSpeed);

            TargetFov = isFiring
                ? Mathf.Lerp(safeMinFov, safeMaxFov, speedFactor)
                : restingFov;

            // A zero delta, as when paused, still updates TargetFov but leaves the camera
            // unchanged.
            if (deltaTime <= 0f)
            {
                return;
            }

            // Exponential smoothing. With responseSpeed 5 and a 0.016 s frame, alpha is about
            // 0.077, and the same result accumulates regardless of frame rate.
            float alpha = 1f - Mathf.Exp(-Mathf.Max(0.01f, responseSpeed) * deltaTime);
            targetCamera.fieldOfView = Mathf.Lerp(targetCamera.fieldOfView, TargetFov, alpha);

            // Snaps the last hundredth of a degree, which smoothing alone would only approach.
            if (Mathf.Abs(targetCamera.fieldOfView - TargetFov) < 0.01f)
            {
                targetCamera.fieldOfView = TargetFov;
            }
        }

        private void OnDisable()
        {
            if (targetCamera != null)
            {
                targetCamera.fieldOfView = restingFov;
            }
        }

        private void OnValidate()
        {
            minFov = Mathf.Clamp(minFov, 1f, 179f);
            maxFov = Mathf.Clamp(maxFov, minFov, 179f);
            minSpeed = Mathf.Max(0f, minSpeed);
            maxSpeed = Mathf.Max(minSpeed + 0.01f, maxSpeed);
            responseSpeed = Mathf.Max(0.01f, responseSpeed);
        }
    }
}
