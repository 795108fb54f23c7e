// Stand-in for the Unity engine's meshes, the UI canvas renderer and the animator (UnityEngine): meshes hold
// their vertices, uvs and triangles and compute bounds and normals; a canvas renderer holds the mesh it is given;
// an animator holds its parameters and its current state, which Play sets (there is no controller to run); the legacy animation holds the clip last played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; private set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }
        public void Clear() { m_Vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; normals = new Vector3[0]; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        // Each vertex's normal is the normalized sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public partial class MeshRenderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds;
            }
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class CanvasRenderer : Component
    {
        public Mesh Mesh { get; private set; }
        public Material Material { get; private set; }
        public void Clear() { Mesh = null; Material = null; }
        public void SetMesh(Mesh mesh) { Mesh = mesh; }
        public void SetMaterial(Material material, Texture texture) { Material = material; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return Animator.StringToHash(name) == fullPathHash || Animator.StringToHash(name) == shortNameHash; }
    }

    /// <summary>The legacy animation component: it holds the clip last played (no clips are run).</summary>
    public class Animation : Behaviour
    {
        string m_Playing;
        public bool Play(string name) { m_Playing = name; return true; }
        public bool IsPlaying(string name) { return m_Playing == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        string m_State = "";
        float m_StateStart;

        // FNV-1a, so that the same name gives the same hash in every run.
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void Play(string stateName) { m_State = stateName; m_StateStart = Time.time; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string shortName = m_State.Substring(m_State.LastIndexOf('.') + 1);
            return new AnimatorStateInfo { fullPathHash = StringToHash(m_State), shortNameHash = StringToHash(shortName), normalizedTime = Time.time - m_StateStart };
        }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { return m_Parameters.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0; }
        /// <summary>A trigger stays set until ResetTrigger, or until IsTriggerSet has reported it.</summary>
        public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = "trigger"; }
        public void ResetTrigger(string name) { m_Parameters.Remove(StringToHash(name)); }
        public bool IsTriggerSet(string name) { return m_Parameters.Remove(StringToHash(name)); }
    }
}
