// Stand-in for the Unity engine (meshes): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        Vector3[] _vertices = Array.Empty<Vector3>();
        int[] _triangles = Array.Empty<int>();
        Vector2[] _uv = Array.Empty<Vector2>(), _uv2 = Array.Empty<Vector2>();
        Vector3[] _normals = Array.Empty<Vector3>();

        /// <summary>
        /// Always true here, while in Unity a mesh imported without read/write access reports
        /// false.
        /// </summary>
        public bool isReadable => true;
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => _vertices; set { _vertices = value ?? Array.Empty<Vector3>(); RecalculateBounds(); } }
        public Vector3[] normals { get => _normals; set => _normals = value ?? Array.Empty<Vector3>(); }
        public Vector2[] uv { get => _uv; set => _uv = value ?? Array.Empty<Vector2>(); }
        public Vector2[] uv2 { get => _uv2; set => _uv2 = value ?? Array.Empty<Vector2>(); }
        public int[] triangles { get => _triangles; set => _triangles = value ?? Array.Empty<int>(); }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var p in _vertices) b.Encapsulate(p);
            bounds = b;
        }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, while Unity's getter copies it on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
}
