// Stand-in for the Unity engine: only the members the project's scripts call, behaving as Unity's
// do on one main thread. A host (stubs/Player, or a test) runs the frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum KeyCode { RightArrow = 275, LeftArrow = 276 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>The host's side of the engine: frames, keys and scene builders.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool quitting;
        internal static int frame;

        public static IEnumerable<GameObject> Roots => roots.ToList();
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }

        /// <summary>Runs one frame; false once the application has quit.</summary>
        public static bool RunFrame()
        {
            Time.Tick();
            frame++;
            var behaviours = Behaviours();
            foreach (var b in behaviours.Where(b => b && b.enabledNow && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in behaviours.Where(b => b && b.enabledNow)) b.Send("Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.frame == frame) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy || !c.Step()) coroutines.Remove(c);
            }
            if (!quitting) return true;
            foreach (var b in Behaviours()) b.Send("OnApplicationQuit");
            return false;
        }

        static List<MonoBehaviour> Behaviours() => roots.ToList().SelectMany(r => r.Tree()).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
    }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        static GameObject OwnerOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

        /// <summary>
        /// Destroy takes effect at once in this stub: it sends OnDisable and OnDestroy and detaches
        /// the object before returning. Unity's Destroy waits until after the current frame's
        /// update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                var tree = go.Tree().ToList();
                var all = tree.SelectMany(g => g.components).ToList();
                foreach (var b in all.OfType<MonoBehaviour>().Where(b => b.enabledNow)) b.Send("OnDisable");
                foreach (var b in all.OfType<MonoBehaviour>().Where(b => b.awoken)) b.Send("OnDestroy");
                foreach (var x in tree.Cast<Object>().Concat(all)) x.destroyed = true;
                go.transform.SetParent(null);
                Host.roots.Remove(go);
                return;
            }
            var c = (Component)o;
            if (c is MonoBehaviour m && m.enabledNow) m.Send("OnDisable");
            if (c is MonoBehaviour n && n.awoken) n.Send("OnDestroy");
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o) { OwnerOf(o).transform.root.gameObject.keep = true; }

        public static T FindObjectOfType<T>() where T : Object =>
            Host.roots.SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(t => t.gameObject.Tree()));

        public void SetActive(bool value) { active = value; Sync(); }

        /// <summary>Sends Awake, OnEnable and OnDisable wherever activation changed below this object.</summary>
        internal void Sync()
        {
            foreach (var g in Tree().ToList())
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!b) continue;
                    bool on = g.activeInHierarchy;
                    if (on && !b.awoken) { b.awoken = true; b.Send("Awake"); }
                    if (on == b.enabledNow || !b) continue;
                    b.enabledNow = on;
                    b.Send(on ? "OnEnable" : "OnDisable");
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null) AddComponent(r.type);
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            Sync();
            return c;
        }

        Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// This stub also searches inactive children. Unity's GetComponentInChildren skips
        /// components on inactive objects by default.
        /// </summary>
        public T GetComponentInChildren<T>() => gameObject.Tree().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this); else Host.roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this); else if (!gameObject.destroyed) Host.roots.Add(gameObject);
            gameObject.Sync();
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledNow, started;

        internal void Send(string message)
        {
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            if (c.Step()) Host.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { Host.coroutines.RemoveAll(c => c.root == routine); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly int frame = Host.frame;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float resumeAt;

        /// <summary>Runs to the next yield; false when the coroutine has ended.</summary>
        internal bool Step()
        {
            if (Time.realtimeSinceStartup < resumeAt) return true;
            while (stack.Count > 0)
            {
                try
                {
                    if (!stack.Peek().MoveNext()) { stack.Pop(); continue; }
                }
                catch (Exception e) { Debug.LogException(e); return false; }
                switch (stack.Peek().Current)
                {
                    case WaitForSeconds w: resumeAt = Time.realtimeSinceStartup + w.seconds; return true;
                    case IEnumerator inner: stack.Push(inner); continue;
                    default: return true;
                }
            }
            return false;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastFrame;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void Tick() { deltaTime = realtimeSinceStartup - lastFrame; lastFrame = realtimeSinceStartup; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.keys.Contains(key);
    }

    public static class Debug
    {
        static void Print(string message, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
            Application.Raise(message, type);
        }
        public static void Log(object message) => Print(message?.ToString(), LogType.Log);
        public static void LogWarning(object message) => Print(message?.ToString(), LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Print(string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Print(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Print(e.ToString(), LogType.Exception);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack trace handed to logMessageReceived is always empty here, unlike Unity, which
        /// passes the trace.
        /// </summary>
        internal static void Raise(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        static Assembly Scripts => AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "Assembly-CSharp");
        /// <summary>
        /// Taken from the Assembly-CSharp assembly's version, cut to three parts, not from the
        /// player settings as in Unity. First throws when that assembly is not loaded.
        /// </summary>
        public static string version => Scripts.GetName().Version.ToString(3);

        /// <summary>Unity's place on Linux: $XDG_CONFIG_HOME or ~/.config, then unity3d/company/product.</summary>
        public static string persistentDataPath
        {
            get
            {
                string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config)) config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                // Company and product come from the Assembly-CSharp assembly attributes here, not
                // from the player settings that Unity uses.
                string path = Path.Combine(config, "unity3d", Scripts.GetCustomAttribute<AssemblyCompanyAttribute>().Company, Scripts.GetCustomAttribute<AssemblyProductAttribute>().Product);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>
        /// Only prints the address; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Host.quitting = true; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json stands in for Unity's serializer. It also writes public properties and
        /// handles dictionaries such as the PlayerPrefs store, which Unity's JsonUtility does not.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    /// <summary>Kept as JSON in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string File => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Dictionary<string, string> Prefs => prefs ??= System.IO.File.Exists(File) ? JsonUtility.FromJson<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Prefs[key] = value; }
        /// <summary>
        /// A value set with SetString that is not a number makes GetInt throw here, where Unity
        /// returns the default value.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
        /// <summary>
        /// In this stub, prefs reach the file only through Save; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() { System.IO.File.WriteAllText(File, JsonUtility.ToJson(Prefs)); }
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    /// <summary>The player's -screen-width and -screen-height arguments; 1920 x 1080 without.</summary>
    public static class Screen
    {
        static int Argument(string name, int otherwise)
        {
            var args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : otherwise;
        }
        public static int width => Argument("-screen-width", 1920);
        public static int height => Argument("-screen-height", 1080);
    }

    public class WWW
    {
        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }

    /// <summary>The clipboard is a value the host can read.</summary>
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; }
    }

    public class Texture : Object { }

    /// <summary>Keeps the bytes it loads: there is nothing to draw them on.</summary>
    public class Texture2D : Texture
    {
        public byte[] bytes;
        public Texture2D(int width, int height) { }
        /// <summary>
        /// Accepts any bytes and always returns true here, and the width and height are ignored.
        /// Unity's LoadImage returns false for data that is not a PNG or JPG image.
        /// </summary>
        public bool LoadImage(byte[] data) { bytes = data; return true; }
    }

    /// <summary>There is no sound device: the clip played is printed.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: " + clip.name); }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the objects of the scene before, but those kept on load, then builds the named scene.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var g in Host.roots.Where(g => !g.keep).ToList()) Object.Destroy(g);
            Host.scenes[sceneName]();
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>There is no analytics service: the event is printed.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
