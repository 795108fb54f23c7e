// Stand-in for the Unity engine's rendering side (UnityEngine), without a renderer: cameras with real projection
// math, renderers and their bounds, materials and their properties, shaders (properties declared in
// ProjectSettings/Shaders.txt beside the program), quality levels (ProjectSettings/QualitySettings.txt), fog,
// particle systems' limits and the device's description.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(rect.height * Screen.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        public static Camera main { get { return StandIn.FindAll(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return StandIn.FindAll(typeof(Camera)).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

        /// <summary>
        /// Only the two callbacks run and nothing is drawn, unlike Unity, which renders the
        /// camera's view.
        /// </summary>
        public void Render()
        {
            onPreRender?.Invoke(this);
            onPostRender?.Invoke(this);
        }

        // Half the view's extent at distance z along the camera's forward.
        Vector2 HalfExtent(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfExtent(orthographic ? 1f : v.z);
            if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(v.x / half.x * 0.5f + 0.5f, v.y / half.y * 0.5f + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfExtent(p.z);
            return transform.position + transform.rotation * new Vector3((p.x * 2f - 1f) * half.x, (p.y * 2f - 1f) * half.y, p.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static Dictionary<string, string[]> s_Declared;
        internal string[] m_Properties = new string[0];
        public int renderQueue { get; internal set; } = 2000;

        /// <summary>
        /// An unknown name gives a new shader with no properties in this stub, unlike Unity, which
        /// returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s))
            {
                string[] declared;
                Declared.TryGetValue(name, out declared);
                s_Shaders[name] = s = new Shader { name = name, m_Properties = declared ?? new string[0] };
            }
            return s;
        }

        // "Shader name: _Prop _Prop ..." a line.
        static Dictionary<string, string[]> Declared
        {
            get
            {
                if (s_Declared != null) return s_Declared;
                s_Declared = new Dictionary<string, string[]>();
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Shaders.txt");
                foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                {
                    int colon = line.LastIndexOf(':');
                    if (colon > 0) s_Declared[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return s_Declared;
            }
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
        internal static string IdToName(int id) { return s_Ids.First(p => p.Value == id).Key; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        int m_RenderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var p in source.m_Values) m_Values[p.Key] = p.Value;
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; } set { m_RenderQueue = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// Also true for any name already set on this material, whereas Unity checks only the
        /// shader's properties.
        /// </summary>
        public bool HasProperty(string name) { return m_Values.ContainsKey(name) || shader != null && shader.m_Properties.Contains(name); }
        public bool HasProperty(int id) { return HasProperty(Shader.IdToName(id)); }
        T Get<T>(string name, T fallback) { return m_Values.TryGetValue(name, out object v) && v is T t ? t : fallback; }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.IdToName(id), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int id) { return GetFloat(Shader.IdToName(id)); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public void SetColor(int id, Color value) { SetColor(Shader.IdToName(id), value); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public Color GetColor(int id) { return GetColor(Shader.IdToName(id)); }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public void SetTexture(int id, Texture value) { SetTexture(Shader.IdToName(id), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    }

    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        bool m_Enabled = true, m_Instanced;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public bool isVisible { get; internal set; }
        public int sortingOrder { get; set; }

        public Material sharedMaterial { get { return m_Shared.Length > 0 ? m_Shared[0] : null; } set { sharedMaterials = new[] { value }; } }
        public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = (Material[])value.Clone(); m_Instanced = false; } }
        // As in Unity, reading material makes the renderer's own copies of its shared materials once.
        public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterial = value; m_Instanced = true; } }
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Shared = m_Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_Instanced = true;
                }
                return (Material[])m_Shared.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        /// <summary>The mesh's box in the object's space: a unit cube unless a mesh gives another.</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds { get { return LocalBounds.Mapped(transform.TransformPoint); } }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class ParticleSystem : Component
    {
        public int maxParticles { get; set; } = 1000;
    }

    public static class QualitySettings
    {
        static string[] s_Names;
        static int s_Level = -1;
        // The project's quality levels, from ProjectSettings/QualitySettings.txt beside the program: a name a line.
        public static string[] names
        {
            get
            {
                if (s_Names == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "QualitySettings.txt");
                    s_Names = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToArray() : new[] { "Default" };
                }
                return (string[])s_Names.Clone();
            }
        }
        public static float lodBias { get; set; } = 1f;
        public static int GetQualityLevel() { return s_Level < 0 ? names.Length - 1 : s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored and only the clamped index is stored, whereas in Unity
        /// it decides whether costly changes such as anti-aliasing apply at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        internal static void Reset() { s_Level = -1; lodBias = 1f; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color fogColor { get; set; } = Color.gray;
        internal static void Reset() { fog = false; fogStartDistance = 0f; fogEndDistance = 300f; fogColor = Color.gray; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values in this stub, whereas Unity reports the device it runs on.
        /// </summary>
        public static string deviceModel { get; internal set; } = "PC";
        public static int systemMemorySize { get; internal set; } = 4096;
        public static string graphicsDeviceVersion { get; internal set; } = "OpenGL ES 3.0";
        public static string deviceUniqueIdentifier { get; internal set; } = "0000-standin";
        public static string operatingSystem { get { return "Android OS 9"; } }
    }
}
