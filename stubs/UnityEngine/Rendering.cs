// Stand-in for the Unity engine (rendering): written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new();
        static readonly Dictionary<string, Shader> shaders = new();
        public static int PropertyToID(string name) { lock (ids) return ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count + 1; }
        /// <summary>
        /// An unknown name gives a new empty shader here, unlike Unity, which returns null.
        /// </summary>
        public static Shader Find(string name) { lock (shaders) return shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name }; }
    }

    // Material properties and property blocks share one store keyed by property id.
    public partial class Material : Object
    {
        internal Dictionary<int, object> props = new();
        public Shader shader { get; set; }
        public Material(Shader shader) => this.shader = shader;
        public Material(Material source) { name = source.name; shader = source.shader; props = new(source.props); }
        internal static T Get<T>(Dictionary<int, object> p, int id) => p.TryGetValue(id, out var v) && v is T t ? t : default;
        static int Id(string name) => Shader.PropertyToID(name);
        /// <summary>
        /// True only once a value has been set on this material, unlike Unity, which asks whether
        /// the shader declares the property.
        /// </summary>
        public bool HasProperty(int id) => props.ContainsKey(id);
        public bool HasProperty(string name) => HasProperty(Id(name));
        public void SetFloat(int id, float v) => props[id] = v;
        public void SetFloat(string name, float v) => props[Id(name)] = v;
        public float GetFloat(int id) => Get<float>(props, id);
        public float GetFloat(string name) => GetFloat(Id(name));
        public void SetTexture(int id, Texture v) => props[id] = v;
        public void SetTexture(string name, Texture v) => props[Id(name)] = v;
        public Texture GetTexture(int id) => Get<Texture>(props, id);
        public Texture GetTexture(string name) => GetTexture(Id(name));
        public void SetColor(int id, Color v) => props[id] = v;
        public void SetColor(string name, Color v) => props[Id(name)] = v;
        public Color GetColor(int id) => Get<Color>(props, id);
        public Color GetColor(string name) => GetColor(Id(name));
    }

    public partial class MaterialPropertyBlock
    {
        internal Dictionary<int, object> props = new();
        public void Clear() => props.Clear();
        public void SetFloat(int id, float v) => props[id] = v;
        public void SetFloat(string name, float v) => props[Shader.PropertyToID(name)] = v;
        public float GetFloat(int id) => Material.Get<float>(props, id);
        public void SetTexture(int id, Texture v) => props[id] = v;
        public void SetTexture(string name, Texture v) => props[Shader.PropertyToID(name)] = v;
        public Texture GetTexture(int id) => Material.Get<Texture>(props, id);
    }

    public partial class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        readonly Color32[] px;
        public TextureFormat format { get; }
        public bool isReadable => true;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
        {
            this.width = width; this.height = height; format = textureFormat; px = new Color32[width * height];
        }
        static int Wrap(int v, int n, bool clamp) => clamp ? Math.Clamp(v, 0, n - 1) : (v % n + n) % n;
        int At(int x, int y) => Wrap(y, height, wrapMode == TextureWrapMode.Clamp) * width + Wrap(x, width, wrapMode == TextureWrapMode.Clamp);
        public Color GetPixel(int x, int y) => px[At(x, y)];
        public void SetPixel(int x, int y, Color c) => px[At(x, y)] = c;
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, px, px.Length);
        /// <summary>
        /// An empty body: unlike Unity, nothing is uploaded, and makeNoLongerReadable leaves the
        /// pixels readable.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new() { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID, sortingOrder;
        [SerializeField] Material shared;
        Material own;
        Dictionary<int, object> block = new();
        // The first read after a material is assigned gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (own is null || !ReferenceEquals(own, shared))
                {
                    own = shared is null ? new Material(Shader.Find("Standard")) : new Material(shared);
                    own.name += " (Instance)";
                    shared = own;
                }
                return own;
            }
            set => shared = value;
        }
        /// <summary>
        /// A null block throws here, while Unity clears the renderer's block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = new(properties.props);
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.props = new(block);
    }

    public partial class MeshRenderer : Renderer { }

    public partial class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        [SerializeField] Vector3[] points = new Vector3[2];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public static partial class RenderSettings
    {
        public static Material skybox { get; set; }
        [ModuleInitializer] internal static void Hook() => Engine.Resetting += () => skybox = null;
    }
}
