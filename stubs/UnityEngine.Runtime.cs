// Stand-in for the Unity engine's runtime services (log, input, screen, application, quality,
// textures, audio, animation, physics parts, immediate-mode GUI): plain, called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Russian = 30, Unknown = 42 }

    public enum KeyCode { None = 0, G = 103, M = 109, R = 114, LeftAlt = 308 }

    public enum TextureFormat { RGB24 = 3 }

    public static class Debug
    {
        /// <summary>
        /// Settable here; in Unity it is read-only.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        private static void Write(object message, LogType type)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These are read-only in Unity; here the host sets them.
        /// </summary>
        public static string streamingAssetsPath { get; set; }
        public static string companyName { get; set; }
        public static string productName { get; set; }
        public static SystemLanguage systemLanguage { get; set; }

        internal static void RaiseLog(string text, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(text, string.Empty, type);
        }

        /// <summary>
        /// The player stops after the current frame.
        /// </summary>
        public static void Quit()
        {
            Host.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the address; Unity opens it in the system browser.
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step per frame, set by the host.
        /// </summary>
        public static float deltaTime { get; set; }
        /// <summary>
        /// Same as deltaTime, since this stub has no time scale; in Unity deltaTime is scaled by
        /// Time.timeScale.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }

        static Time()
        {
            deltaTime = 0.02f;
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Host.s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.s_Down.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }

        static Screen()
        {
            width = 1280;
            height = 720;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once and ignores fullscreen; Unity applies a resolution change after
            // the current frame.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int qualityLevel { get; private set; }

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }
    }

    public static class Profiler
    {
        public static long GetTotalAllocatedMemory()
        {
            return GC.GetTotalMemory(false);
        }
    }

    /// <summary>
    /// Pixels in memory; the screen it reads from is blank (black).
    /// </summary>
    public class Texture2D : Object
    {
        private readonly Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_Pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>
        /// Empty because pixels live only in the array; Unity's Apply uploads changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// No clamping or wrapping: an x past the width reads the next row and out-of-range indices
        /// throw, where Unity clamps or repeats by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var rgb = new byte[width * height * 3];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                // Rows are stored bottom-up, as in the engine; JPEG rows go top-down.
                var c = m_Pixels[(height - 1 - i / width) * width + i % width];
                rgb[i * 3] = (byte)(c.r * 255f);
                rgb[i * 3 + 1] = (byte)(c.g * 255f);
                rgb[i * 3 + 2] = (byte)(c.b * 255f);
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Missing art: a blank placeholder.
    /// </summary>
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing plays on, so isPlaying stays as set until Stop; in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        internal readonly List<string> m_Triggers = new List<string>();

        public void SetTrigger(string name) { m_Triggers.Add(name); }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Moves the transform at once; Unity applies MovePosition in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
    }

    public class Collider : Component { }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { normal = new GUIStyleState(); }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public GUIStyleState normal { get; private set; }

        /// <summary>
        /// Fixed-width glyphs: no font metrics here.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2(content.text.Length * 8f, 20f);
        }
    }

    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }

        public string text { get; set; }
    }

    public class GUISkin
    {
        public GUISkin() { label = new GUIStyle(); }

        public GUIStyle label { get; set; }
    }

    /// <summary>
    /// Immediate-mode GUI: labels drawn this frame are kept, and the host can type into the next
    /// text field and click a button by its caption.
    /// </summary>
    public static class GUI
    {
        public static GUISkin skin { get; private set; }

        internal static readonly List<KeyValuePair<string, GUIStyle>> s_Labels = new List<KeyValuePair<string, GUIStyle>>();
        internal static readonly List<string> s_Clicks = new List<string>();
        internal static string s_Typed;

        static GUI()
        {
            skin = new GUISkin();
        }

        internal static void Reset()
        {
            s_Labels.Clear();
            s_Clicks.Clear();
            s_Typed = null;
        }

        internal static void BeginFrame()
        {
            s_Labels.Clear();
        }

        public static string TextField(Rect position, string text)
        {
            var typed = s_Typed ?? text;
            s_Typed = null;
            return typed;
        }

        public static bool Button(Rect position, string text)
        {
            return s_Clicks.Remove(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            s_Labels.Add(new KeyValuePair<string, GUIStyle>(text, style));
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Exposed parameters by name, in decibels.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is accepted and true returned; Unity returns false for a parameter the
            // mixer does not expose.
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in m_Listeners.ToList()) l(arg0);
        }
    }
}
