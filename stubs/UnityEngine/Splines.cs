// Stand-in for Unity's Splines package (splines): written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public enum TangentMode { AutoSmooth, Linear, Mirrored, Continuous, Broken }

    [Serializable]
    public partial struct BezierKnot
    {
        public float3 Position;
        public BezierKnot(float3 position) => Position = position;
    }

    [Serializable]
    public partial class Spline
    {
        [SerializeField] List<BezierKnot> knots = new();
        [SerializeField] List<TangentMode> modes = new();
        public int Count => knots.Count;
        public BezierKnot this[int index] { get => knots[index]; set => knots[index] = value; }
        public void Add(BezierKnot knot, TangentMode mode = TangentMode.Broken) { knots.Add(knot); modes.Add(mode); }
        /// <summary>
        /// This stub only stores the mode; Unity also recomputes the knot's tangents.
        /// </summary>
        public void SetTangentMode(int index, TangentMode mode) => modes[index] = mode;
        public void SetTangentMode(TangentMode mode) { for (int i = 0; i < modes.Count; i++) modes[i] = mode; }
    }

    public partial class SplineContainer : MonoBehaviour
    {
        [SerializeField] Spline m_Spline = new();
        public Spline Spline { get => m_Spline; set => m_Spline = value; }
    }
}
