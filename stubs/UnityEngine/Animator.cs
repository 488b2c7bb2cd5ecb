// Stand-in for the Unity engine (animation): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, Fixed, UnscaledTime }

    public partial class RuntimeAnimatorController : Object { }

    public partial struct AnimatorStateInfo
    {
        internal int full, shortName;
        internal float time;
        public int fullPathHash => full;
        public int shortNameHash => shortName;
        public float normalizedTime => time;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == full || h == shortName; }
    }

    // State only: parameters and the state last played are kept; nothing animates.
    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode;
        readonly Dictionary<int, bool> bools = new();
        AnimatorStateInfo state;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName.Contains('.') ? stateName : "Base Layer." + stateName), layer, normalizedTime);
            state.shortName = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            state = new AnimatorStateInfo { full = stateNameHash, shortName = stateNameHash, time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;
    }
}
