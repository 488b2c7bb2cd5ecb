// Stand-in for Unity's Mathematics package (values): written for this project, not Unity's code.
namespace Unity.Mathematics
{
    public partial struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator float3(UnityEngine.Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new(v.x, v.y, v.z);
        public override string ToString() => System.FormattableString.Invariant($"float3({x}f, {y}f, {z}f)");
    }
}
