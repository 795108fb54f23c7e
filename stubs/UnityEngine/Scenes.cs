// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement) and Resources: a scene is a
// builder registered with StandIn that creates its objects in code; Resources.Load returns a registered asset or
// reads Resources/<path>.* beside the program: a TextAsset for text, a Texture2D for
// images, a ScriptableObject subclass filled from .json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public bool IsValid() { return m_Name != null; }
        public bool isLoaded { get { return m_Name != null && SceneManager.s_Loaded.Contains(m_Name); } }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static readonly List<string> s_Loaded = new List<string>();
        internal static readonly List<KeyValuePair<string, LoadSceneMode>> s_Pending = new List<KeyValuePair<string, LoadSceneMode>>();
        internal static string s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene { m_Name = s_Active }; }

        // As in Unity, the load takes place at the end of the frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        internal static void RunPending()
        {
            while (s_Pending.Count > 0)
            {
                var load = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (load.Value == LoadSceneMode.Single)
                {
                    foreach (GameObject root in StandIn.Roots().Where(r => !r.m_DontDestroy).ToList()) root.DestroyNow();
                    s_Loaded.Clear();
                    s_Active = load.Key;
                    StandIn.s_LevelLoadTime = Time.time;
                }
                s_Loaded.Add(load.Key);
                s_Builders[load.Key]();
                sceneLoaded?.Invoke(new Scene { m_Name = load.Key }, load.Value);
            }
        }

        internal static void Reset()
        {
            s_Builders.Clear(); s_Loaded.Clear(); s_Pending.Clear(); s_Active = null;
        }
    }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Assets.TryGetValue(path, out Object registered) && registered)
                return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            Object asset = null;
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else switch (extension)
            {
                case ".txt": case ".xml": case ".json": case ".bytes": case ".csv":
                    asset = new TextAsset(File.ReadAllBytes(file));
                    break;
                case ".png": case ".jpg":
                    var texture = new Texture2D(2, 2);
                    if (texture.LoadImage(File.ReadAllBytes(file))) asset = texture;
                    break;
            }
            if (asset == null || !systemTypeInstance.IsInstanceOfType(asset)) return null;
            asset.name = Path.GetFileName(path);
            return asset;
        }
        /// <summary>
        /// UnloadAsset does nothing in this stub, while Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}

namespace UnityEngine
{
    // Fills an object's public and [SerializeField] fields from JSON, as Unity's JsonUtility does.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // Any type is created here, Object subclasses included. Unity's FromJson refuses
            // MonoBehaviour and ScriptableObject types and needs FromJsonOverwrite for them.
            object o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = System.Text.Json.JsonDocument.Parse(json)) Fill(objectToOverwrite, doc.RootElement);
        }

        static void Fill(object target, System.Text.Json.JsonElement json)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && json.TryGetProperty(f.Name, out var value))
                        f.SetValue(target, Convert(value, f.FieldType));
        }

        static object Convert(System.Text.Json.JsonElement v, Type type)
        {
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == System.Text.Json.JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
                int i = 0;
                foreach (var e in v.EnumerateArray()) a.SetValue(Convert(e, type.GetElementType()), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0]));
                return list;
            }
            object o = Activator.CreateInstance(type, true);
            Fill(o, v);
            return o;
        }
    }
}
