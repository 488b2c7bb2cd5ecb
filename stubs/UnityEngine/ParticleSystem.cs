// Stand-in for the Unity engine (particles): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSubEmitterType { Birth, Collision, Death, Trigger, Manual }
    public enum ParticleSystemSubEmitterProperties { InheritNothing }

    // State only: nothing is simulated. After Stop(StopEmitting) the system keeps playing for one particle lifetime.
    public partial class ParticleSystem : Component
    {
        [SerializeField] MinMaxCurve rate = 10f, distanceRate, lifetime = 5f;
        [SerializeField] bool emissionOn = true;
        [SerializeField] int max = 1000;
        [SerializeField] Burst[] bursts = new Burst[0];
        [SerializeField] List<ParticleSystem> subSystems = new();
        [SerializeField] List<ParticleSystemSubEmitterType> subTypes = new();
        [SerializeField] List<float> subChances = new();
        bool playing, emitting;
        float stoppedAt;

        public bool isEmitting => emitting;
        public bool isPlaying => playing && (emitting || Time.time < stoppedAt + lifetime.constant);
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.playing = p.emitting = true; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Systems(withChildren))
            {
                if (p.emitting) p.stoppedAt = Time.time;
                p.emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.playing = false;
            }
        }
        public void Clear(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (!p.emitting) p.playing = false; }

        public EmissionModule emission => new(this);
        public MainModule main => new(this);
        public SubEmittersModule subEmitters => new(this);

        public partial struct MinMaxCurve
        {
            /// <summary>
            /// Only a constant is kept, with no counterpart to Unity's curve and random-between
            /// modes, so lifetime is read as this single value.
            /// </summary>
            public float constant;
            public MinMaxCurve(float constant) => this.constant = constant;
            public static implicit operator MinMaxCurve(float constant) => new(constant);
        }

        public partial struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public Burst(float _time, short _count) { time = _time; count = _count; }
        }

        public partial struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) => this.s = s;
            public bool enabled { get => s.emissionOn; set => s.emissionOn = value; }
            public MinMaxCurve rateOverTime { get => s.rate; set => s.rate = value; }
            public MinMaxCurve rateOverDistance { get => s.distanceRate; set => s.distanceRate = value; }
            public void SetBursts(Burst[] bursts) => s.bursts = (Burst[])bursts.Clone();
        }

        public partial struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) => this.s = s;
            public int maxParticles { get => s.max; set => s.max = value; }
        }

        public partial struct SubEmittersModule
        {
            readonly ParticleSystem s;
            internal SubEmittersModule(ParticleSystem s) => this.s = s;
            public int subEmittersCount => s.subSystems.Count;
            public ParticleSystem GetSubEmitterSystem(int index) => s.subSystems[index];
            public void SetSubEmitterEmitProbability(int index, float emitProbability) => s.subChances[index] = emitProbability;
            /// <summary>
            /// The properties argument is ignored here, while Unity stores it with the sub-emitter.
            /// </summary>
            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties, float emitProbability = 1f)
            {
                s.subSystems.Add(subEmitter); s.subTypes.Add(type); s.subChances.Add(emitProbability);
            }
        }
    }
}
