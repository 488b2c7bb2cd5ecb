/*
 * Drives a Rigidbody first-person character. An input source writes MoveInput, LookInput and
 * PressureInput and calls SetAttack, SetPull, Jump and the cursor methods, and the Unity callbacks
 * turn that state into motion, camera rotation, animation and sound. Init must run before Update
 * and FixedUpdate do anything, while LateUpdate's look and visuals run regardless. FixedUpdate
 * sets the body's velocity from the input and from the yaw that HandleLook accumulates in
 * LateUpdate. Update adjusts jet pressure and drives footstep audio through the SoundManager
 * singleton. The CheckGrounded raycast is shared by movement, jumping, the run animation and
 * footsteps.
 */
using SpaceWash.Settings;
using SpaceWash.Weapon;
using UnityEngine;

namespace SpaceWash.Movement
{
    /// <summary>
    /// The required Rigidbody is what Awake's GetComponent fallback finds when rb is not assigned
    /// in the inspector.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class PlayerController : MonoBehaviour, IController
    {
        /// <summary>
        /// Hashed once so the Animator parameter is set by integer id every frame rather than
        /// looked up by string.
        /// </summary>
        private static readonly int RunId = Animator.StringToHash("Run");

        [SerializeField]
        private Rigidbody rb;

        [SerializeField]
        private Transform cameraTransform;

        [Header("Character Visuals")]
        [SerializeField]
        private Transform characterMesh;

        [SerializeField]
        private Animator characterAnimator;

        /// <summary>
        /// Degrees added to the camera's horizontal heading when rotating characterMesh, for a
        /// model whose forward axis differs from world +Z.
        /// </summary>
        [SerializeField]
        private float meshYawOffset;

        [Header("Movement Settings")]
        [SerializeField]
        private float moveSpeed = 5f;

        [SerializeField]
        private float airMoveSpeed = 2f;

        [SerializeField]
        private float jumpForce = 5f;

        /// <summary>
        /// HandleMovement clamps vertical velocity to plus or minus this value, so it limits both
        /// falling and rising speed.
        /// </summary>
        [SerializeField]
        private float maxVerticalSpeed = 20f;

        /// <summary>
        /// Multiplied with GameSettings sensitivity, or with 1 when no GameSettings instance
        /// exists, to turn LookInput into degrees.
        /// </summary>
        [Header("Look Settings")]
        [Range(0f, 1f)]
        [SerializeField]
        private float lookSensitivity = 1f;

        /// <summary>
        /// Pitch is kept in the range from -maxDownAngle to maxUpAngle, so the defaults allow 80
        /// degrees each way.
        /// </summary>
        [SerializeField]
        private float maxUpAngle = 80f;

        [SerializeField]
        private float maxDownAngle = 80f;

        [Header("Ground Check")]
        [SerializeField]
        private Transform groundCheckPoint;

        [SerializeField]
        private LayerMask groundLayer;

        /// <summary>
        /// Length of the downward ray cast from groundCheckPoint. Only colliders on groundLayer
        /// count as ground.
        /// </summary>
        [SerializeField]
        private float raycastDistance = 0.2f;

        [SerializeField]
        private bool showGroundGizmo = true;

        [Header("Audio Settings")]
        [SerializeField]
        private AudioSource playerAudioSource;

        [SerializeField]
        private float baseFootstepInterval = 0.5f;

        [SerializeField]
        private float minFootstepInterval = 0.25f;

        /// <summary>
        /// Minimum vertical relative speed of a collision with a ship-tagged object that plays the
        /// landing sound.
        /// </summary>
        [SerializeField]
        private float hardLandingThreshold = 7f;

        [SerializeField]
        private string shipTag = "Ship";

        /// <summary>
        /// Counts down in HandleFootsteps. When it reaches zero, the walk loop is restarted and the
        /// timer is reloaded.
        /// </summary>
        private float footstepTimer;

        private IWaterJet waterJet;

        private IWaterHosePullable hosePullable;

        /// <summary>
        /// Degrees, with positive values looking up. Yaw is never wrapped and simply accumulates.
        /// </summary>
        private float currentPitch;

        private float currentYaw;

        private bool isInitialized;

        /// <summary>
        /// x strafes and y moves forward, both relative to currentYaw. Input setters write these,
        /// and SetCursorState clears them.
        /// </summary>
        public Vector2 MoveInput { get; set; }

        public Vector2 LookInput { get; set; }

        /// <summary>
        /// Only the y component is read, by HandlePressureInput.
        /// </summary>
        public Vector2 PressureInput { get; set; }

        /// <summary>
        /// Stores both devices and marks the controller initialized even when either is null, after
        /// logging an error. SetAttack, SetPull and HandlePressureInput therefore check each device
        /// for null on their own.
        /// </summary>
        public void Init(IWaterJet waterJetDevice, IWaterHosePullable hoseDevice)
        {
            waterJet = waterJetDevice;
            hosePullable = hoseDevice;

            if (waterJet == null)
            {
                Debug.LogError("Переданный объект водомёта равен null!", this);
            }

            if (hosePullable == null)
            {
                Debug.LogError("Переданный объект шланга равен null!", this);
            }

            isInitialized = true;
        }

        private void Awake()
        {
            // An inspector reference takes precedence. Otherwise the Rigidbody guaranteed by
            // RequireComponent is used.
            rb = rb != null ? rb : GetComponent<Rigidbody>();

            if (playerAudioSource == null)
            {
                playerAudioSource = GetComponent<AudioSource>();
            }

            if (characterAnimator == null)
            {
                characterAnimator = GetComponentInChildren<Animator>();
            }

            // Falls back to the animator's own transform, so the rotation turns the animated
            // model.
            if (characterMesh == null && characterAnimator != null)
            {
                characterMesh = characterAnimator.transform;
            }
        }

        private void Update()
        {
            if (!isInitialized)
            {
                return;
            }

            HandlePressureInput();
            HandleFootsteps();
        }

        private void FixedUpdate()
        {
            if (!isInitialized)
            {
                return;
            }

            HandleMovement();
        }

        /// <summary>
        /// Not gated by isInitialized. Running after Update and FixedUpdate means the camera and
        /// mesh reflect this frame's input and physics.
        /// </summary>
        private void LateUpdate()
        {
            HandleLook();
            UpdateCharacterVisuals();
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag(shipTag))
            {
                float impactSpeed = Mathf.Abs(collision.relativeVelocity.y);
                if (impactSpeed >= hardLandingThreshold
                    && SoundManager.Instance != null
                    && SoundManager.Instance.LandingSound != null
                    && playerAudioSource != null)
                {
                    // Volume rises from 0.5 to 1 as the impact goes from 0 to 15 m/s. With the
                    // default threshold of 7, the quietest landing is 7/15 = 0.47, which gives a
                    // volume of about 0.73.
                    float volumeScale = Mathf.Clamp01(impactSpeed / 15f);
                    playerAudioSource.PlayOneShot(SoundManager.Instance.LandingSound, Mathf.Lerp(0.5f, 1f, volumeScale));
                }
            }
        }

        private void UpdateCharacterVisuals()
        {
            // Повернут так, чтобы персонаж смотрел туда, куда смотрит игрок
            if (characterMesh != null && cameraTransform != null)
            {
                // Projecting onto the ground plane ignores pitch. The length check skips
                // straight-up or straight-down views, where the projection is near zero and its
                // heading is meaningless.
                Vector3 lookDir = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up);
                if (lookDir.sqrMagnitude > 0.00001f)
                {
                    // Atan2(x, z) measures the heading from world +Z. For example, lookDir (1, 0,
                    // 0) gives 90 degrees plus meshYawOffset.
                    characterMesh.rotation = Quaternion.Euler(0f, Mathf.Atan2(lookDir.x, lookDir.z) * Mathf.Rad2Deg + meshYawOffset, 0f);
                }
            }

            // Проигрывает анимации
            if (characterAnimator != null)
            {
                Vector3 velocity = rb != null ? rb.linearVelocity : Vector3.zero;

                // Если игрок движется по земле — запускаем анимацию РАН
                bool isRunning = isInitialized
                    && CheckGrounded()
                    && MoveInput.sqrMagnitude > 0.01f
                    && (velocity.x * velocity.x + velocity.z * velocity.z) > 0.1f
                    && velocity.y <= 0.1f;

                characterAnimator.SetBool(RunId, isRunning);
            }
        }

        private void OnDisable()
        {
            if (characterAnimator != null)
            {
                // Clears the run flag so the model does not stay in the run state while this
                // component is inactive.
                characterAnimator.SetBool(RunId, false);
            }
        }

        private void HandleLook()
        {
            // While the settings panel is open, the cursor is unlocked or the window lacks focus,
            // LookInput is ignored and the view stays put.
            if (SettingsPanel.IsOpen)
            {
                return;
            }

            if (Cursor.lockState != CursorLockMode.Locked || !Application.isFocused)
            {
                return;
            }

            float settingsScale = GameSettings.Instance != null ? GameSettings.Instance.Sensitivity : 1f;

            currentYaw += LookInput.x * lookSensitivity * settingsScale;
            currentPitch += LookInput.y * lookSensitivity * settingsScale;
            currentPitch = Mathf.Clamp(currentPitch, -maxDownAngle, maxUpAngle);

            if (cameraTransform)
            {
                // Pitch is negated because a positive Euler X tilts the camera down. Both pitch
                // and yaw are applied to the camera's local rotation, not to the body.
                cameraTransform.localRotation = Quaternion.Euler(-currentPitch, currentYaw, 0f);
            }
        }

        private void HandleMovement()
        {
            if (!rb)
            {
                return;
            }

            bool grounded = CheckGrounded();

            // Вычисляем вектор управления WASD
            Vector3 inputVector = new Vector3(MoveInput.x, 0, MoveInput.y).normalized;

            // Горизонтальная скорость для ЗЕМЛИ
            Vector3 targetGroundVelocity = Quaternion.Euler(0, currentYaw, 0) * inputVector * moveSpeed;

            Vector3 currentVelocity = rb.linearVelocity;

            if (grounded)
            {
                // On the ground, horizontal velocity is replaced outright, so starting and
                // stopping are instant. Keeping y lets the jump impulse and gravity carry through.
                currentVelocity = targetGroundVelocity;
                currentVelocity.y = rb.linearVelocity.y;
            }
            else
            {
                // Для ВОЗДУХА: Запоминаем текущую вертикальную скорость (падение/прыжок)
                float airY = currentVelocity.y;

                // Обнуляем её, чтобы не мешала контролю
                currentVelocity.y = 0f;

                if (inputVector.sqrMagnitude > 0.01f)
                {
                    // ПОДРУЛИВАНИЕ: Добавляем к текущей скорости ускорение в ЛЮБУЮ сторону,
                    // нажатую на клавиатуре (даже если эта сторона против текущего полета).
                    Vector3 targetAirVelocity = Quaternion.Euler(0, currentYaw, 0) * inputVector * airMoveSpeed;

                    // Скорость растёт не выше большей из текущей и воздушной, так что инерция прыжка не гасится
                    currentVelocity = Vector3.ClampMagnitude(currentVelocity + targetAirVelocity * (5f * Time.fixedDeltaTime), Mathf.Max(currentVelocity.magnitude, airMoveSpeed));
                }

                currentVelocity.y = airY; // Возвращаем вертикальную скорость
            }

            // Ограничиваем максимальную скорость
            currentVelocity.y = Mathf.Clamp(currentVelocity.y, -maxVerticalSpeed, maxVerticalSpeed);

            rb.linearVelocity = currentVelocity;
        }

        /// <summary>
        /// Footsteps are a looping sound that is restarted and re-volumed, not individual
        /// one-shots. Leaving the ground fades the sound out faster than stopping does.
        /// </summary>
        private void HandleFootsteps()
        {
            if (!CheckGrounded())
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.FadeOutPlayerSound(10f);
                }

                return;
            }

            Vector2 horizontalVelocity = new Vector2(rb.linearVelocity.x, rb.linearVelocity.z);
            float speedMagnitude = horizontalVelocity.magnitude;

            if (MoveInput.sqrMagnitude > 0.01f && speedMagnitude > 0.2f)
            {
                // Example: at 2.5 m/s with moveSpeed 5, the fraction is 0.5, giving a 0.375 s
                // interval and 0.7 volume.
                float speedFraction = Mathf.Clamp01(speedMagnitude / moveSpeed);

                float currentInterval = Mathf.Lerp(baseFootstepInterval, minFootstepInterval, speedFraction);
                float targetVolume = Mathf.Lerp(0.4f, 1f, speedFraction);

                footstepTimer -= Time.deltaTime;

                // Between restarts, only the volume of the running loop follows the speed.
                if (footstepTimer <= 0f)
                {
                    if (SoundManager.Instance != null && SoundManager.Instance.WalkSound != null)
                    {
                        SoundManager.Instance.PlayLoopPlayerSound(SoundManager.Instance.WalkSound, targetVolume);
                    }

                    footstepTimer = currentInterval;
                }
                else if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.SetPlayerSoundVolume(targetVolume);
                }
            }
            else
            {
                // Resetting the timer makes the next movement start the walk sound on its first
                // frame.
                footstepTimer = 0f;
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.FadeOutPlayerSound(8f);
                }
            }
        }

        private void HandlePressureInput()
        {
            if (waterJet == null)
            {
                return;
            }

            // Регулировка давления по вводу PressureInput
            if (Mathf.Abs(PressureInput.y) > 0.01f)
            {
                // Applied once per Update, so holding y = 1 adds 5 to the pressure every frame.
                float pressureStep = PressureInput.y * 5f;
                waterJet.Pressure += pressureStep;
            }
        }

        private bool CheckGrounded()
        {
            if (!groundCheckPoint)
            {
                return false;
            }

            // Returns true only when the ray hits a collider on groundLayer within
            // raycastDistance.
            return Physics.Raycast(groundCheckPoint.position, Vector3.down, raycastDistance, groundLayer);
        }

        /// <summary>
        /// Forwards fire start and stop to the water jet. Calls before Init or without a jet do
        /// nothing.
        /// </summary>
        public void SetAttack(bool isAttacking)
        {
            if (!isInitialized || waterJet == null)
            {
                return;
            }

            if (isAttacking)
            {
                waterJet.StartFire();
                Debug.Log("Начал атаку");
            }
            else
            {
                waterJet.StopFire();
                Debug.Log("Закончил атаку");
            }
        }

        /// <summary>
        /// Forwards pull start and stop to the hose. Calls before Init or without a hose do
        /// nothing.
        /// </summary>
        public void SetPull(bool isPulling)
        {
            if (!isInitialized)
            {
                return;
            }
            
            if (hosePullable != null)
            {
                if (isPulling)
                {
                    hosePullable.StartPull();
                    Debug.Log("Начал подтягивание по шлангу");
                }
                else
                {
                    hosePullable.StopPull();
                    Debug.Log("Закончил подтягивание по шлангу");
                }
            }
        }

        public void Interact()
        {
            if (!isInitialized)
            {
                return;
            }

            Debug.Log("Interact triggered!");
        }

        public void Jump()
        {
            if (!isInitialized)
            {
                return;
            }

            if (CheckGrounded())
            {
                // An impulse changes velocity by jumpForce divided by mass, so the default 5 gives
                // +5 m/s on a 1 kg body. Grounded movement keeps y, so the impulse survives the
                // next FixedUpdate.
                rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
            }
        }

        public void ToggleCursorVisibility()
        {
            // Inverts the current visibility and applies the matching lock mode.
            SetCursorState(!Cursor.visible);
        }

        public void SetCursorState(bool visible)
        {
            if (visible)
            {
                // Showing the cursor zeroes all input and ends firing and pulling, so the
                // character stops. Hiding the cursor restores nothing, and input resumes from the
                // next writes.
                MoveInput = Vector2.zero;
                LookInput = Vector2.zero;
                PressureInput = Vector2.zero;

                SetAttack(false);
                SetPull(false);
            }

            Cursor.visible = visible;
            Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }
}
