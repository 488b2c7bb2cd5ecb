// Stand-in for the Unity engine (audio): written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;
        /// <summary>
        /// The stream flag is ignored and the clip holds no sample data, only its counts, unlike
        /// Unity's clip, which keeps a sample buffer; length is samples over frequency, so 44100
        /// samples at 44100 Hz last one second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    // Playback runs on unscaled time: a clip that does not loop ends its length after Play.
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, spatialBlend;
        public bool loop;
        bool playing;
        double started;
        readonly List<(AudioClip clip, float scale, double end)> shots = new();
        internal static readonly List<AudioSource> live = new();

        [ModuleInitializer] internal static void Hook() => Engine.Resetting += () => { live.Clear(); AudioListener.volume = 1f; };

        static double Now => Time.realT;
        void Prune()
        {
            if (IsDestroyed || !isActiveAndEnabled) { Stop(); return; }
            if (playing && (clip == null || !loop && Now >= started + clip.length)) playing = false;
            shots.RemoveAll(s => Now >= s.end);
        }
        public bool isPlaying { get { Prune(); return playing || shots.Count > 0; } }
        public void Play() { if (!isActiveAndEnabled || clip == null) return; playing = true; started = Now; Track(); }
        public void Stop() { playing = false; shots.Clear(); }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!isActiveAndEnabled || clip == null) return;
            shots.Add((clip, volumeScale, Now + clip.length));
            Track();
        }
        void Track() { if (!live.Contains(this)) live.Add(this); }

        // Runs the enabled OnAudioFilterRead filters on this object over a buffer of ones; the mean is the gain.
        float Gain()
        {
            // Unity calls OnAudioFilterRead on the audio thread with real samples; here it runs
            // only when Playing is asked, on 64 ones with 2 channels.
            var data = Enumerable.Repeat(1f, 64).ToArray();
            foreach (var m in GetComponents<MonoBehaviour>())
                if (m.isActiveAndEnabled)
                    m.GetType().GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, new object[] { data, 2 });
            return data.Average();
        }

        internal static List<(AudioSource source, string clip, float level)> Playing()
        {
            live.RemoveAll(s => !s.isPlaying);
            var list = new List<(AudioSource, string, float)>();
            foreach (var s in live)
            {
                float level = s.volume * s.Gain() * AudioListener.volume;
                if (s.playing) list.Add((s, s.clip.name, level));
                foreach (var o in s.shots) list.Add((s, o.clip.name, level * o.scale));
            }
            return list;
        }
    }

    // Host API: what is audible now, in the order it started: source, clip name, level.
    public static partial class AudioHost
    {
        public static List<(AudioSource source, string clip, float level)> Playing() => AudioSource.Playing();
    }
}
