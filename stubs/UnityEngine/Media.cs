// Stand-in for the Unity engine's textures, WWW, Screen and immediate-mode GUI (UnityEngine). Textures hold real
// pixels (PNG through StbImageSharp and StbImageWriteSharp); WWW reads file:// paths and fetches http(s) URLs;
// OnGUI runs once a frame and GUI.Button reports the click the host made in the frame before.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, ETC2_RGB = 45 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { m_Pixels = (Color32[])colors.Clone(); }
        /// <summary>
        /// Unity clamps or repeats out-of-range coordinates by wrapMode. Here they index the array
        /// directly, so an x past the width lands on the next row and other values throw.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing here, since pixels live only in memory. Unity uploads them to the GPU on
        /// Apply.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes a PNG or JPG into this texture, resizing it; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width; height = image.Height;
                m_Pixels = new Color32[width * height];
                // Image rows run top-down, Unity's bottom-up.
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int i = ((height - 1 - y) * width + x) * 4;
                        m_Pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> m_Task;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://")) { m_Task = s_Client.GetByteArrayAsync(url); return; }
            // A local file is there at once, which keeps runs repeatable.
            try { m_Task = Task.FromResult(File.ReadAllBytes(url.Substring(7))); }
            catch (Exception e) { m_Task = Task.FromException<byte[]>(e); }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return m_Task.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1 here, whereas Unity's progress climbs during a download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!m_Task.IsFaulted) return null;
                Exception e = m_Task.Exception.InnerException ?? m_Task.Exception;
                return string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
            }
        }
        public byte[] bytes { get { return isDone && !m_Task.IsFaulted ? m_Task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        /// <summary>
        /// Empty here, so a pending request runs on. Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and 160 dpi unless set from within this assembly. Unity reports the
        /// real display.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi { get; internal set; } = 160f;
    }

    public class GUISkin : ScriptableObject { }

    public sealed class GUILayoutOption
    {
        internal readonly bool m_Width;
        internal readonly float m_Value;
        internal GUILayoutOption(bool width, float value) { m_Width = width; m_Value = value; }
    }

    // Controls stacked top down from the screen's top left corner, 100 by 20 pixels unless sized.
    public static class GUILayout
    {
        static float s_Y;
        static int s_Frame = -1;

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

        static Rect Next(GUILayoutOption[] options)
        {
            if (s_Frame != Time.frameCount) { s_Frame = Time.frameCount; s_Y = 0f; }
            float w = 100f, h = 20f;
            foreach (GUILayoutOption o in options) { if (o.m_Width) w = o.m_Value; else h = o.m_Value; }
            var r = new Rect(0f, s_Y, w, h);
            s_Y += h;
            return r;
        }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(options), text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(options), text); }
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
        public static Color color { get; set; } = Color.white;

        public static void Box(Rect position, string text) { StandIn.Drawn("Box", position, text); }
        public static void Label(Rect position, string text) { StandIn.Drawn("Label", position, text); }
        public static bool Button(Rect position, string text)
        {
            StandIn.Drawn("Button", position, text);
            return StandIn.TakeClick(position);
        }
    }
}
