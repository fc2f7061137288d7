// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, PlayerPrefs,
// Debug, Gizmos, Handheld (a device: it prints the movie), WWW, renderers, particles, audio and the
// 2D physics components. Effects a player would see or hear are printed as one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None = 0, Space = 32 }

    public static class Input
    {
        static bool down, held, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>
        /// Only button 0 is tracked, so any other button always reads false here; Unity reports the
        /// right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>Host: the button state for the next frame (down and up last one frame).</summary>
        public static void SetMouse(bool pressed, bool holding, bool released) { down = pressed; held = holding; up = released; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }
        internal static void EndFrame() { down = up = false; keysDown.Clear(); }
        internal static void Reset() { EndFrame(); held = false; mousePosition = Vector3.zero; }
    }

    public struct LayerMask { public int value; }

    public static class Screen
    {
        public static float dpi { get { return 0; } }
        /// <summary>
        /// Fixed at 640 by 1136 here; Unity reports the size of the actual screen or window.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here; Unity reports the platform the player really runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GenieInBottle");
        /// <summary>
        /// Settable here, and the getter creates the folder; in Unity this property is read-only.
        /// </summary>
        public static string persistentDataPath { get { Directory.CreateDirectory(dataPath); return dataPath; } set { dataPath = value; } }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 2) values[parts[0]] = parts[1];
                    }
                return values;
            }
        }

        static string Get(string key) { return Values.TryGetValue(key, out var v) ? v : null; }
        /// <summary>
        /// All types share one text table here, so GetInt or GetFloat on a key set by SetString
        /// parses that text and throws if it is not a number; Unity keeps the types apart and
        /// returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0) { var v = Get(key); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value.Replace('\t', ' ').Replace('\n', ' '); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }

        /// <summary>Drops the values held in memory; the next read loads the file again.</summary>
        internal static void Forget() { values = null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print("log: " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Host.Print("warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Host.Print("error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        static string ColorName()
        {
            var c = color;
            if (c.r == 1 && c.g == 0 && c.b == 0) return "red";
            if (c.r == 0 && c.g == 1 && c.b == 0) return "green";
            if (c.r == 1 && c.g > 0.9f && c.b < 0.1f) return "yellow";
            return c.ToString();
        }
        public static void DrawLine(Vector3 from, Vector3 to) { Host.Print("gizmo " + ColorName() + " line " + from + " -> " + to); }
        public static void DrawWireSphere(Vector3 center, float radius) { Host.Print("gizmo " + ColorName() + " wire sphere " + center + " radius " + radius.ToString(CultureInfo.InvariantCulture)); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Host.Print("gizmo " + ColorName() + " wire cube " + center + " size " + size); }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        /// <summary>
        /// Ignores the colour and both modes, which Unity applies to playback, and returns true
        /// whether the file exists or not.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Host.Print("movie: " + path + (File.Exists(path) ? "" : " (missing)"));
            return true;
        }
    }

    /// <summary>
    /// Reads the url as a local file path, again on each bytes access, with isDone always true;
    /// Unity's WWW downloads in the background.
    /// </summary>
    public class WWW
    {
        readonly string url;
        public WWW(string url) { this.url = url; }
        public bool isDone { get { return true; } }
        public byte[] bytes { get { return File.ReadAllBytes(url); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>For a tk2d sprite: its placeholder size times its scale, around the position.</summary>
        public Bounds bounds
        {
            get
            {
                var sprite = GetComponent<tk2dBaseSprite>();
                var size = sprite != null ? Vector3.Scale(sprite.placeholderSize, sprite.scale) : Vector3.one;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public float startWidth = 1, endWidth = 1;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        [NonSerialized] float startedAt = -1;
        public bool isPlaying { get { return startedAt >= 0 && Time.time < startedAt + duration; } }
        public void Play() { startedAt = Time.time; }
        public void Play(bool withChildren) { Play(); }
        /// <summary>
        /// Stop clears IsAlive at once here; in Unity, Stop lets emitted particles live out first.
        /// </summary>
        public void Stop() { startedAt = -1; }
        public bool IsAlive() { return isPlaying; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] float startedAt = -1;
        public bool isPlaying { get { return clip != null && startedAt >= 0 && (loop || Time.unscaledTime < startedAt + clip.length); } }
        public void Play()
        {
            if (clip == null) return;
            startedAt = Time.unscaledTime;
            Host.Print("sound: " + clip.name + (loop ? " (loop)" : ""));
        }
        public void Stop() { startedAt = -1; }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) Host.Print("sound: " + oneShot.name); }
    }

    public static class Physics2D { public static Vector2 gravity = new Vector2(0, -9.81f); }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1, drag, angularDrag = 0.05f, mass = 1;
        public Vector2 velocity;
        public float angularVelocity;
        /// <summary>
        /// Velocity changes at once here; Unity applies the force at the next physics step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1, 1); }

    public class EdgeCollider2D : Collider2D { public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) }; }

    public struct ContactPoint2D { public Vector2 point; public Vector2 normal; }

    public class Collision2D
    {
        public Collision2D(GameObject other, Vector2 normal, Vector2 point)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint2D { normal = normal, point = point } };
        }
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get; private set; }
    }
}
