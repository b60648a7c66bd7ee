// Stand-in for UnityEngine's Renderer family, Material, Shader, Texture, Texture2D, Mesh and Projector (headless player: they hold their state, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool useLightProbes { get; set; }
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }

        // This renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (!m_Instanced || shared == null)
                {
                    Material own = shared != null ? new Material(shared) : new Material((Shader)null);
                    if (shared != null) own.name = shared.name + " (Instance)";
                    SetFirst(own);
                    m_Instanced = true;
                    return own;
                }
                return shared;
            }
            set { SetFirst(value); m_Instanced = true; }
        }

        // Writes a new array so renderers copied by Instantiate never share one.
        void SetFirst(Material m)
        {
            Material[] copy = new Material[Math.Max(1, m_Materials.Length)];
            Array.Copy(m_Materials, copy, m_Materials.Length);
            copy[0] = m;
            m_Materials = copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Vector3[] p = new Vector3[Math.Max(0, count)];
            Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
            m_Positions = p;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
            Vector3[] p = (Vector3[])m_Positions.Clone();
            p[index] = position;
            m_Positions = p;
        }
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public class Mesh : Object
    {
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // The shader of that name (one instance per name).
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any name gets a shader: an unknown name creates and caches a new one. Unity's
            // Shader.Find returns null when no shader of that name exists.
            if (!s_Shaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            if ((object)source == null) { m_Colors["_Color"] = Color.white; return; }
            name = source.name;
            shader = source.shader;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector2 v; return m_Offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
            set { SetTextureOffset("_MainTex", value); }
        }

        // A property exists once it has been given a value (the colour exists from the start).
        public bool HasProperty(string propertyName)
        {
            // Unity answers this from the properties the shader declares, so a property the shader
            // has but that was never set is true there and false here.
            return m_Floats.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName)
                || m_Textures.ContainsKey(propertyName) || m_Offsets.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            float v;
            return m_Floats.TryGetValue(propertyName, out v) ? v : 0f;
        }

        public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10,
        DXT5 = 12,
        PVRTC_RGBA2 = 31,
        PVRTC_RGBA4 = 33,
        ETC_RGBA8_3DS = 61,
        ATC_RGBA8 = 36,
        ETC2_RGBA8 = 47
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipmap is ignored, and no pixel data or mip chain is kept; only the size and format are
        /// stored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; internal set; }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            return true;
        }

        // Compressed to DXT1 when it is DXT1 already, otherwise to DXT5 (every other format here has alpha).
        public void Compress(bool highQuality)
        {
            // highQuality is ignored. Only the format value changes, since the stub holds no
            // pixels to compress.
            if (format != TextureFormat.DXT1) format = TextureFormat.DXT5;
        }
    }
}
