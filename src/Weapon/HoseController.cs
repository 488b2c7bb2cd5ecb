using UnityEngine;
using UnityEngine.Splines;

namespace SpaceWash.Weapon
{
    /// <summary>
    /// Провод/шланг, соединяющий мойку и устройство игрока.
    /// Подключается к интерфейсу <see cref="IWaterHosePullable"/>.
    /// </summary>
    [DefaultExecutionOrder(1000)] // Гарантия выполнения в самом конце кадра
    public class HoseController : MonoBehaviour, IWaterHosePullable
    {
        [Header("Ссылки")] [Tooltip("Колонка (начало шланга)")] [SerializeField]
        private Transform columnTransform;

        [Tooltip("Второй конец шланга (точка для расчета длины и визуального сплайна)")] [SerializeField]
        private Transform endTransform;

        [Tooltip("Rigidbody игрока (на него будет действовать физика ограничения и подтягивания)")] [SerializeField]
        private Rigidbody playerRigidbody;

        [Tooltip("Контейнер сплайна на этом же объекте")] [SerializeField]
        private SplineContainer splineContainer;

        [Header("Настройки")]
        [Tooltip("Максимальная длина шланга")]
        [SerializeField] private float maxLength = 20.0f;

        [Tooltip("Максимальная сила провисания шланга посередине")]
        [SerializeField] private float maxSag = 1.5f;

        [Header("Настройки подтягивания")]
        [Tooltip("Скорость, с которой игрок подтягивается к колонке")]
        [SerializeField] private float pullSpeed = 4f;

        [Tooltip("Минимальная дистанция до колонки, при которой подтягивание прекращается")]
        [SerializeField] private float stopDistance = 1.5f;

        [Header("Пружина шланга")]
        [SerializeField] private float springForce = 15f;
        [Tooltip("Для жёсткости 15 критическое демпфирование ~7.7")]
        [SerializeField] private float dampingForce = 8f;
        [Tooltip("На какой растяжке демпфирование выходит на полную силу (убирает скачок)")]
        [SerializeField] private float dampingRampDistance = 0.3f;

        // Состояние подтягивания
        private bool isPulling;
        /// <summary>
        /// This is the working limit; StartPull shortens it, and StopPull or AddMaxLength reset it
        /// to maxLength.
        /// </summary>
        private float currentMaxLength;

        // Visual Smoothing
        private float currentSag;
        private float sagVelocity;

        [Header("Visual Smoothing")]
        [Tooltip("Сглаживание только провисания шланга. " +
                 "Позиции точек не сглаживаются, отставания нет")]
        [SerializeField] private float sagSmoothTime = 0.15f;


        /// <summary>
        /// This also cancels any shortened pull limit that is in effect.
        /// </summary>
        public void AddMaxLength(float amount)
        {
            maxLength += amount;
            currentMaxLength = maxLength;
        }

        public void AddPullSpeed(float amount)
        {
            pullSpeed += amount;
        }

        private void Awake()
        {
            currentMaxLength = maxLength;

            // Линейные касательные нужны для равномерного провисания посередине
            if (splineContainer)
            {
                splineContainer.Spline.SetTangentMode(TangentMode.Linear);
            }
            
            if (!endTransform && playerRigidbody)
            {
                endTransform = playerRigidbody.transform;
            }
        }

        /// <summary>
        /// Runs after physics and movement, with execution order 1000, so the spline follows this
        /// frame's final positions.
        /// </summary>
        private void LateUpdate()
        {
            if (!columnTransform || !endTransform || !splineContainer)
            {
                return;
            }

            UpdateSplinePoints(columnTransform.position, endTransform.position);
        }

        private void FixedUpdate()
        {
            if (!columnTransform || !endTransform || !playerRigidbody || !splineContainer)
            {
                return;
            }

            Vector3 startPos = columnTransform.position;
            Vector3 endPos = endTransform.position;

            // Фаза 1: Автоподтягивание (только сокращаем лимит, если шланг не натянут сильнее)
            if (isPulling)
            {
                if (Vector3.Distance(endPos, startPos) > stopDistance)
                {
                    // The limit shrinks by pullSpeed per second but never goes below stopDistance;
                    // with 4 and a 0.02 s step it is 0.08 per step.
                    currentMaxLength =
                        Mathf.Max(stopDistance,
                                  currentMaxLength - (pullSpeed * Time.fixedDeltaTime));

                    // Игрока тянет к колонке сила
                    Vector3 direction = (startPos - endPos).normalized;
                    playerRigidbody.AddForce(direction * pullSpeed, ForceMode.Acceleration);
                }
                else
                {
                    // StopPull resets the limit to maxLength, so after arriving the player is free
                    // again.
                    StopPull();
                }
            }

            // Фаза 2: Пружинная хватка
            // Как только длина шланга превышает лимит (currentMaxLength), 
            // прикладывается возвращающая сила,
            // пропорциональная выходу за пределы. 
            // Она направлена строго по натяжению шланга к старту (колонке). 
            // Задача этой силы — не позволить игроку улететь за пределы длины провода.
            Vector3 delta = endPos - startPos;
            float distance = delta.magnitude;

            // The 0.001 guard avoids dividing by zero when both ends coincide.
            if (distance > currentMaxLength && distance > 0.001f)
            {
                Vector3 dir = -delta / distance;
                float stretch = distance - currentMaxLength;

                // Проекция скорости игрока на направление шланга (от колонки к игроку).
                Vector3 hoseDir = delta / distance;
                // A positive value means the player is moving away from the column; only that
                // motion is damped.
                float axialSpeed = Vector3.Dot(playerRigidbody.linearVelocity, hoseDir);

                // Демпфер наращивается по мере растяжки, чтобы не было скачка на нулевой дельте
                // при равенстве максимального демпфирования критическому
                float damperRamp = Mathf.Clamp01(stretch / dampingRampDistance);

                // Суммарная сила натяжения: упругая + демпфирующая
                float tension = (springForce * stretch)
                              + (Mathf.Max(0f, axialSpeed) * dampingForce * damperRamp);

                // Acceleration mode ignores mass, so springForce of 15 means 15 m/s² per metre of
                // stretch.
                playerRigidbody.AddForce(dir * tension, ForceMode.Acceleration);
            }
        }

        // Обязанность активации подтягивания
        public void StartPull()
        {
            isPulling = true;

            // Устанавливаем лимит длины, равный текущему расстоянию до колонки
            if (endTransform && columnTransform)
            {
                // Starting from the current distance means the pull never jerks the player inward
                // at once.
                currentMaxLength = Vector3.Distance(endTransform.position, columnTransform.position);
            }
        }

        // Обязанность деактивации подтягивания
        public void StopPull()
        {
            isPulling = false;
            currentMaxLength = maxLength; // Возвращаем базовую максимальную длину
        }

        // Внутренняя реализация, в которой сплайн между колонкой и игроком заменяет собой провод.
        // Изменение позиций узлов: устанавливаем провисание посередине.
        private void UpdateSplinePoints(Vector3 startPos, Vector3 endPos)
        {
            Spline spline = splineContainer.Spline;
            int knotCount = spline.Count;

            if (knotCount < 2)
            {
                return;
            }

            Vector3 localStart = splineContainer.transform.InverseTransformPoint(startPos);
            Vector3 localEnd = splineContainer.transform.InverseTransformPoint(endPos);

            float distance = Vector3.Distance(localStart, localEnd);
            // Sag is greatest when the ends meet and zero at or beyond maxLength; at half the
            // length it is 0.75 with a maxSag of 1.5.
            float targetSag = maxSag * Mathf.Clamp01(1f - (distance / maxLength));

            // Сглаживание только провисание. 
            // Позиции точек остаются прямым Lerp рассчитанным в этом же кадре
            currentSag = Mathf.SmoothDamp(currentSag, targetSag, ref sagVelocity, sagSmoothTime);

            int lastIndex = knotCount - 1;

            for (int i = 0; i < knotCount; i++)
            {
                // Needs at least two knots, which is checked above, so lastIndex is never zero.
                float t = (float)i / lastIndex;
                Vector3 pos = Vector3.Lerp(localStart, localEnd, t);

                // The parabola 4t(1-t) equals 1 at the midpoint and 0 at both ends, so the ends
                // stay attached.
                pos.y -= currentSag * 4f * t * (1f - t);

                BezierKnot knot = spline[i];
                knot.Position = pos;
                spline[i] = knot;
            }
        }
    }
}
