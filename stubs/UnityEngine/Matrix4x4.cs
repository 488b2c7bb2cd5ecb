// Stand-in for the Unity engine (values): written for this project, not Unity's code.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial struct Matrix4x4
    {
        [InlineArray(16)] struct Cells { float e; }
        Cells c;
        public float this[int i] { get => c[i]; set => c[i] = value; }
        public float this[int row, int col] { get => c[row + col * 4]; set => c[row + col * 4] = value; }
        public Matrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3) : this() { SetColumn(0, c0); SetColumn(1, c1); SetColumn(2, c2); SetColumn(3, c3); }
        public static Matrix4x4 zero => default;
        public static Matrix4x4 identity => new(new(1, 0, 0, 0), new(0, 1, 0, 0), new(0, 0, 1, 0), new(0, 0, 0, 1));
        public Vector4 GetRow(int i) => new(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
        public void SetColumn(int i, Vector4 v) { for (int r = 0; r < 4; r++) this[r, i] = v[r]; }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) =>
            new(q * new Vector3(s.x, 0, 0), q * new Vector3(0, s.y, 0), q * new Vector3(0, 0, s.z), new Vector4(pos.x, pos.y, pos.z, 1));
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = zero;
            for (int r = 0; r < 4; r++) for (int k = 0; k < 4; k++) for (int i = 0; i < 4; i++) m[r, k] += a[r, i] * b[i, k];
            return m;
        }
        public static Vector4 operator *(Matrix4x4 a, Vector4 v) => new(Vector4.Dot(a.GetRow(0), v), Vector4.Dot(a.GetRow(1), v), Vector4.Dot(a.GetRow(2), v), Vector4.Dot(a.GetRow(3), v));
        public Vector3 MultiplyPoint3x4(Vector3 p) => this * new Vector4(p.x, p.y, p.z, 1);
        public Vector3 MultiplyVector(Vector3 v) => this * (Vector4)v;
        public Matrix4x4 transpose { get { var m = zero; for (int i = 0; i < 16; i++) m[i / 4, i % 4] = this[i % 4, i / 4]; return m; } }
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int r = 0; r < 4; r++) { for (int k = 0; k < 4; k++) a[r, k] = this[r, k]; a[r, r + 4] = 1; }
                for (int col = 0; col < 4; col++)
                {
                    int p = col;
                    for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[p, col])) p = r;
                    if (Math.Abs(a[p, col]) < 1e-12) return zero;
                    for (int k = 0; k < 8; k++) (a[col, k], a[p, k]) = (a[p, k], a[col, k]);
                    double d = a[col, col];
                    for (int k = 0; k < 8; k++) a[col, k] /= d;
                    for (int r = 0; r < 4; r++)
                        if (r != col) { double f = a[r, col]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[col, k]; }
                }
                var m = zero;
                for (int r = 0; r < 4; r++) for (int k = 0; k < 4; k++) m[r, k] = (float)a[r, k + 4];
                return m;
            }
        }
        public override string ToString()
        {
            var s = "";
            for (int r = 0; r < 4; r++) s += FormattableString.Invariant($"{this[r, 0]:F5}\t{this[r, 1]:F5}\t{this[r, 2]:F5}\t{this[r, 3]:F5}\n");
            return s;
        }
    }
}
