/*
 * Builds a per-texel sample grid from the mesh's UVs and a readable dirt mask, then lets water
 * hits clean it and shows the progress through a runtime texture. Initialize rasterizes each
 * triangle into UV texels, storing a local position, a normal and an area-times-dirt weight, and
 * buckets the dirty texels into a spatial hash. PaintSurface looks up the nearby cells, raises
 * each texel's cleaned value and cleanedWeight, and flags the mask; LateUpdate uploads it at most
 * once per frame. Initialize must succeed before any other method does work, and it builds its
 * data only once per instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceWash.Dirt
{
    /// <summary>
    /// Runtime-cleans a dirt mask that uses the mesh's original UV layout.
    /// No atlas or second UV generation is used.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
    public sealed class HullDirtCleaner : MonoBehaviour, Interfaces.IWashProgressCheckable
    {
        private static readonly int CleaningMaskId = Shader.PropertyToID("_CleaningMask");

        /// <summary>
        /// Side length of the square sample grid and mask; Initialize clamps it again to 128..1024,
        /// so 512 gives 262,144 texels.
        /// </summary>
        [SerializeField, Range(128, 1024)] private int resolution = 512;
        [SerializeField] private Texture2D initialDirtMask;
        /// <summary>
        /// 0 reads mesh.uv and any other value reads mesh.uv2; the same number goes to the material
        /// as _DirtUvChannel.
        /// </summary>
        [SerializeField, Range(0, 1)] private int uvChannel;
        [SerializeField, Tooltip("Original FBX mesh. Used only by Rebuild Mesh From Source in the component menu.")] private Mesh sourceMesh;
        /// <summary>
        /// Multiplies power in PaintSurface; with speed 1 and power 0.25, a texel in the
        /// full-strength zone needs four hits.
        /// </summary>
        [SerializeField, Min(0.01f)] private float cleaningSpeed = 1f;

        private struct Sample
        {
            public Vector3 position;
            public Vector3 normal;
            public float weight;
        }

        /// <summary>
        /// Parallel arrays indexed by y * resolution + x; a sample with weight 0 has no dirt and is
        /// never painted.
        /// </summary>
        private Sample[] samples;
        private float[] cleaned;
        private Color32[] pixels;
        private Texture2D cleaningMask;
        /// <summary>
        /// Maps local-space cell coordinates to sample indices; Initialize fills it and
        /// PaintSurface reads it.
        /// </summary>
        private readonly Dictionary<Vector3Int, List<int>> cells = new Dictionary<Vector3Int, List<int>>();
        private float cellSize;
        private double totalWeight;
        private double cleanedWeight;
        private bool initialized;
        private bool needsUpload;

        /// <summary>
        /// Fraction of dirt weight removed: 0 before initialization, 1 when no texel carries dirt,
        /// otherwise cleanedWeight / totalWeight clamped to 0..1.
        /// </summary>
        public float washDone => initialized ? (totalWeight > 0.0 ? Mathf.Clamp01((float)(cleanedWeight / totalWeight)) : 1f) : 0f;
        public int MappedDirtTexels { get; private set; }

        private void OnEnable()
        {
            if (Initialize()) ResetDirt();
        }

        public bool Initialize()
        {
            // Later calls return at once, so cells and totalWeight are built only once.
            if (initialized) return true;

            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter.sharedMesh;
            if (initialDirtMask == null || !initialDirtMask.isReadable || mesh == null || !mesh.isReadable)
            {
                Debug.LogError("HullDirtCleaner: assign a readable dirt mask and readable mesh.", this);
                return false;
            }

            Vector2[] uvs = uvChannel == 0 ? mesh.uv : mesh.uv2;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            // A channel the mesh lacks gives an array whose length differs from the vertex count.
            if (uvs.Length != vertices.Length)
            {
                Debug.LogError("HullDirtCleaner: the selected UV channel is missing.", this);
                return false;
            }

            resolution = Mathf.Clamp(resolution, 128, 1024);
            samples = new Sample[resolution * resolution];
            cleaned = new float[samples.Length];
            pixels = new Color32[samples.Length];
            Color32[] source = initialDirtMask.GetPixels32();
            int sourceWidth = initialDirtMask.width;
            int sourceHeight = initialDirtMask.height;

            int[] triangles = mesh.triangles;
            int overlaps = 0;
            for (int ti = 0; ti < triangles.Length; ti += 3)
            {
                int i0 = triangles[ti], i1 = triangles[ti + 1], i2 = triangles[ti + 2];
                Vector2 a = uvs[i0], b = uvs[i1], c = uvs[i2];
                // Twice the signed UV area of the triangle; near-zero means degenerate UVs,
                // skipped because the barycentrics divide by it.
                float denominator = (b.y - c.y) * (a.x - c.x) + (c.x - b.x) * (a.y - c.y);
                if (Mathf.Abs(denominator) < 1e-12f) continue;

                float triangleArea = Vector3.Cross(vertices[i1] - vertices[i0], vertices[i2] - vertices[i0]).magnitude * 0.5f;
                // World area divided by the texel count the UV triangle covers. Example: UV area
                // 0.01 at 512 covers about 2621 texels, so a 2 m² triangle gives about 0.00076 per
                // texel.
                float weightPerTexel = triangleArea / (Mathf.Abs(denominator) * 0.5f * resolution * resolution);
                // Texel bounding box of the UV triangle, clamped to the grid; texels outside the
                // triangle are rejected below.
                int minX = Mathf.Clamp(Mathf.FloorToInt(Mathf.Min(a.x, Mathf.Min(b.x, c.x)) * resolution), 0, resolution - 1);
                int maxX = Mathf.Clamp(Mathf.CeilToInt(Mathf.Max(a.x, Mathf.Max(b.x, c.x)) * resolution), 0, resolution - 1);
                int minY = Mathf.Clamp(Mathf.FloorToInt(Mathf.Min(a.y, Mathf.Min(b.y, c.y)) * resolution), 0, resolution - 1);
                int maxY = Mathf.Clamp(Mathf.CeilToInt(Mathf.Max(a.y, Mathf.Max(b.y, c.y)) * resolution), 0, resolution - 1);

                for (int y = minY; y <= maxY; y++)
                for (int x = minX; x <= maxX; x++)
                {
                    Vector2 uv = new Vector2((x + 0.5f) / resolution, (y + 0.5f) / resolution);
                    float wa = ((b.y - c.y) * (uv.x - c.x) + (c.x - b.x) * (uv.y - c.y)) / denominator;
                    float wb = ((c.y - a.y) * (uv.x - c.x) + (a.x - c.x) * (uv.y - c.y)) / denominator;
                    float wc = 1f - wa - wb;
                    // The small negative tolerance keeps texels whose centre lies on a shared
                    // edge.
                    if (wa < -1e-5f || wb < -1e-5f || wc < -1e-5f) continue;

                    // Nearest-texel lookup into a source mask that may differ in size; only the
                    // red channel is read.
                    int sourceX = Mathf.Clamp((int)(uv.x * sourceWidth), 0, sourceWidth - 1);
                    int sourceY = Mathf.Clamp((int)(uv.y * sourceHeight), 0, sourceHeight - 1);
                    float sourceDirt = source[sourceY * sourceWidth + sourceX].r / 255f;
                    // Texels that are clean in the source get no sample, so they never add to
                    // totalWeight or progress.
                    if (sourceDirt <= 0f) continue;

                    int index = y * resolution + x;
                    Vector3 position = vertices[i0] * wa + vertices[i1] * wb + vertices[i2] * wc;
                    // The first triangle to claim a texel keeps it; a later claim counts as an
                    // overlap only if it lies more than 0.1% of the bounds diagonal away.
                    if (samples[index].weight > 0f)
                    {
                        // Overlay seams/weld boundaries are skipped to avoid double-counting one UV texel.
                        if ((samples[index].position - position).sqrMagnitude > mesh.bounds.size.sqrMagnitude * 1e-6f) overlaps++;
                        continue;
                    }

                    // Interpolated vertex normals when present, otherwise the face normal from the
                    // cross product; normalized either way.
                    Vector3 normal = normals.Length == vertices.Length ? normals[i0] * wa + normals[i1] * wb + normals[i2] * wc :
                        Vector3.Cross(vertices[i1] - vertices[i0], vertices[i2] - vertices[i0]);
                    samples[index] = new Sample { position = position, normal = normal.normalized, weight = sourceDirt * weightPerTexel };
                    totalWeight += samples[index].weight;
                    MappedDirtTexels++;
                }
            }

            // Cell edge is one 32nd of the largest bounds extent, e.g. 0.25 for an 8-unit hull;
            // the floor keeps GetCell from dividing by zero.
            cellSize = Mathf.Max(0.0001f, Mathf.Max(mesh.bounds.size.x, Mathf.Max(mesh.bounds.size.y, mesh.bounds.size.z)) / 32f);
            for (int i = 0; i < samples.Length; i++)
            {
                if (samples[i].weight <= 0f) continue;
                Vector3Int cell = GetCell(samples[i].position);
                if (!cells.TryGetValue(cell, out List<int> indices)) cells.Add(cell, indices = new List<int>());
                indices.Add(i);
            }
            if (overlaps > 10) Debug.LogWarning($"HullDirtCleaner: overlapping dirty UV texels: {overlaps}. Use non-overlapping UV islands for independent washing.", this);

            // Linear RGBA without mips, so the stored bytes are not sRGB-decoded.
            cleaningMask = new Texture2D(resolution, resolution, TextureFormat.RGBA32, false, true)
            {
                name = name + " Runtime Cleaning Mask",
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Bilinear
            };

            MaterialPropertyBlock block = new MaterialPropertyBlock();
            MeshRenderer renderer = GetComponent<MeshRenderer>();
            // Reading the current block first keeps other per-renderer overrides.
            renderer.GetPropertyBlock(block);
            block.SetTexture(CleaningMaskId, cleaningMask);
            block.SetTexture("_DirtMask", initialDirtMask);
            block.SetFloat("_DirtUvChannel", uvChannel);
            renderer.SetPropertyBlock(block);
            initialized = true;
            return true;
        }

        public void ResetDirt()
        {
            if (!Initialize()) return;
            // Zeroed pixels mean fully dirty, and the mask is uploaded at once instead of in
            // LateUpdate.
            System.Array.Clear(cleaned, 0, cleaned.Length);
            System.Array.Clear(pixels, 0, pixels.Length);
            cleanedWeight = 0.0;
            needsUpload = true;
            UploadMask();
        }

        public void PaintSurface(Vector3 point, Vector3 waterOrigin, float radius, float power)
        {
            if (!Initialize() || radius <= 0f || power <= 0f || washDone >= 1f) return;

            Vector3 scale = transform.lossyScale;
            // Dividing by the smallest scale axis gives the largest local radius, so the cell
            // range covers the whole world-space sphere.
            float minScale = Mathf.Max(1e-5f, Mathf.Min(Mathf.Abs(scale.x), Mathf.Min(Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
            Vector3 localPoint = transform.InverseTransformPoint(point);
            float localRadius = radius / minScale;
            Vector3Int min = GetCell(localPoint - Vector3.one * localRadius), max = GetCell(localPoint + Vector3.one * localRadius);
            Matrix4x4 localToWorld = transform.localToWorldMatrix;
            // The inverse-transpose keeps normals perpendicular to the surface under non-uniform
            // scale.
            Matrix4x4 localToWorldNormal = localToWorld.inverse.transpose;

            for (int z = min.z; z <= max.z; z++)
            for (int y = min.y; y <= max.y; y++)
            for (int x = min.x; x <= max.x; x++)
            {
                if (!cells.TryGetValue(new Vector3Int(x, y, z), out List<int> indices)) continue;
                foreach (int index in indices)
                {
                    if (cleaned[index] >= 1f) continue;
                    Vector3 texelPoint = localToWorld.MultiplyPoint3x4(samples[index].position);
                    float distance = Vector3.Distance(texelPoint, point);
                    if (distance > radius) continue;
                    Vector3 texelNormal = localToWorldNormal.MultiplyVector(samples[index].normal);
                    // Texels whose normal points away from the water origin are skipped, so only
                    // surfaces facing the source get cleaned.
                    if (Vector3.Dot(texelNormal, waterOrigin - texelPoint) <= 0f) continue;

                    // Full strength within 70% of the radius, easing to 0 at the edge: radius 1
                    // and distance 0.85 give InverseLerp 0.5, SmoothStep 0.5, falloff 0.5.
                    float falloff = 1f - Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(radius * 0.7f, radius, distance));
                    float next = Mathf.Min(1f, cleaned[index] + power * cleaningSpeed * falloff);
                    // Only the increase left after capping at 1 is added, scaled by the texel's
                    // weight.
                    cleanedWeight += (next - cleaned[index]) * samples[index].weight;
                    cleaned[index] = next;
                    byte value = (byte)Mathf.RoundToInt(next * 255f);
                    pixels[index] = new Color32(value, value, value, 255);
                    needsUpload = true;
                }
            }

            CompleteCleaningIfReady();
        }

        // Once more than 95% of the dirt weight is cleaned, the whole
        // mask is marked clean.
        private void CompleteCleaningIfReady()
        {
            // Returns unless strictly over 95%; with no dirt weight the mask is never forced clean
            // here.
            if (totalWeight <= 0.0 || cleanedWeight <= totalWeight * 0.95) return;

            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(255, 255, 255, 255);
                cleaned[i] = 1f;
            }

            cleanedWeight = totalWeight;
            needsUpload = true;
        }

        /// <summary>
        /// Flooring keeps negative coordinates in their own cell: -0.1 with cell size 0.25 gives
        /// -1, not 0.
        /// </summary>
        private Vector3Int GetCell(Vector3 point) =>
            new Vector3Int(Mathf.FloorToInt(point.x / cellSize), Mathf.FloorToInt(point.y / cellSize), Mathf.FloorToInt(point.z / cellSize));
        /// <summary>
        /// All PaintSurface changes made in a frame go up in one upload.
        /// </summary>
        private void LateUpdate() => UploadMask();

        private void UploadMask()
        {
            if (!needsUpload || cleaningMask == null) return;
            cleaningMask.SetPixels32(pixels);
            // Skips mipmap updates and keeps the texture readable for the next SetPixels32.
            cleaningMask.Apply(false, false);
            needsUpload = false;
        }

        private void OnDestroy()
        {
            if (cleaningMask != null)
            {
                // Destroy is not allowed outside play mode, so the editor path uses
                // DestroyImmediate.
                if (Application.isPlaying) Destroy(cleaningMask);
                else DestroyImmediate(cleaningMask);
            }
        }
    }
}
