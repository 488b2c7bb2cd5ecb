/*
 * Drives the stream particle system from WaterJet's firing state and normalized pressure every
 * frame, and touches the particle modules only when the rate or firing state changes. The splash
 * system is set up as a budgeted burst emitter fired through the stream's sub-emitter slot with a
 * set probability. Disabling the component clears both systems.
 */
using UnityEngine;

namespace SpaceWash.Weapon
{
    /// <summary>
    /// Декорации играют локально. Очистка слоя грязи остается только в WaterJet.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class WaterJetVisual : MonoBehaviour
    {
        [SerializeField] private WaterJet _jet;
        [SerializeField] private ParticleSystem _stream;
        [SerializeField] private ParticleSystem _splash;
        [Header("Stream: particles per second")]
        [Min(0f)][SerializeField] private float _minParticlesPerSecond = 25f;
        [Min(0f)][SerializeField] private float _maxParticlesPerSecond = 125f;
        [Header("Collision splashes: performance budget")]
        [Range(0f,1f)][SerializeField] private float _splashProbability = 0.2f;
        [Range(1,16)][SerializeField] private int _splashParticlesPerHit = 4;
        [Min(1)][SerializeField] private int _maxSplashParticles = 128;
        /// <summary>
        /// -1 is a sentinel: no real rate is negative, so the first call always writes the rate.
        /// </summary>
        private float _lastRate = -1f;
        private bool _wasFiring;

        private void Awake()
        {
            if (_jet == null) _jet = GetComponent<WaterJet>();
            if (_stream == null) _stream = GetComponent<ParticleSystem>();
            StopAndClear();
            ApplySplashBudget();
        }

        private void Update()
        {
            // WaterJet не выбрасывает события потока; этот компонент малый и не аллоцирует мусор.
            SetVisualState(_jet != null && _jet.IsFiring, _jet != null ? _jet.NormalizedPressure : 0f);
        }

        public void SetVisualState(bool firing, float normalizedPressure)
        {
            if (_stream == null) return;
            // With the defaults, a pressure of 0.5 gives 75 particles per second.
            float rate = Mathf.Lerp(Mathf.Max(0f, _minParticlesPerSecond), Mathf.Max(0f, _maxParticlesPerSecond), Mathf.Clamp01(normalizedPressure));
            if (!Mathf.Approximately(rate, _lastRate))
            {
                var emission = _stream.emission; emission.rateOverTime = rate; _lastRate = rate;
            }
            if (firing != _wasFiring)
            {
                // Passing false to Play and Stop leaves child particle systems untouched.
                if (firing) { _stream.Play(false); }
                else { _stream.Stop(false, ParticleSystemStopBehavior.StopEmitting); }
                _wasFiring = firing;
            }
        }

        private void ApplySplashBudget()
        {
            if (_splash == null) return;
            var main = _splash.main;
            main.maxParticles = Mathf.Max(1, _maxSplashParticles);
            // Continuous emission is zeroed, so splashes come only from one burst at time 0 each
            // time the sub-emitter triggers.
            var e = _splash.emission; e.rateOverTime = 0f; e.rateOverDistance = 0f;
            e.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)Mathf.Clamp(_splashParticlesPerHit, 1, 16)) });
            if (_stream == null) return;
            var subs = _stream.subEmitters;
            // The probability is set only on the slot holding _splash; if the splash is not wired
            // as a sub-emitter, no probability is set.
            for (int i = 0; i < subs.subEmittersCount; i++)
                if (subs.GetSubEmitterSystem(i) == _splash) subs.SetSubEmitterEmitProbability(i, Mathf.Clamp01(_splashProbability));
        }

        /// <summary>
        /// Editor edits reapply the budget and force the rate to be written again.
        /// </summary>
        private void OnValidate() { _lastRate = -1f; ApplySplashBudget(); }
        private void OnDisable() { StopAndClear(); }

        private void StopAndClear()
        {
            if (_stream != null) _stream.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            if (_splash != null) _splash.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            // Resetting the caches makes the next Update write the rate and firing state again.
            _wasFiring = false; _lastRate = -1f;
        }
    }
}
