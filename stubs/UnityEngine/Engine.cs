// Stand-in for the Unity player loop, Time, Input, Screen, Application, Debug and JsonUtility (engine stand-in, not the real engine).
// Host is the API the host program and tests drive it with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host (player/, tests) uses in place of the Unity player.</summary>
    public static class Host
    {
        public static bool mouseHeld;                 // Input.GetMouseButton(0)
        public static Vector3 mousePosition;          // Input.mousePosition, screen pixels
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static int screenWidth = 1920, screenHeight = 1080;

        /// <summary>The builder creates the scene's objects when SceneManager.LoadScene(buildIndex) happens.</summary>
        public static void registerScene(int buildIndex, Action build) => SceneManager.builders[buildIndex] = build;

        /// <summary>Input.GetKeyUp(key) is true during the next frame only.</summary>
        public static void releaseKey(KeyCode key) => Engine.keysReleased.Add(key);

        /// <summary>An object outside the scene: never found, never updated, no Awake; Instantiate copies it into the scene.</summary>
        public static GameObject makePrefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>Every live in-scene object, in creation order, inactive ones too.</summary>
        public static List<GameObject> sceneObjects() => Engine.objects.Where(g => !g.destroyed && g.inScene).ToList();

        /// <summary>One frame: Start of new components, Update, coroutines (then those waiting for the end of the frame),
        /// deferred destroys, then a pending scene load.</summary>
        public static void frame(float deltaTime)
        {
            Engine.frameCount++;
            Engine.deltaTime = deltaTime;
            Engine.time += deltaTime;
            Engine.keysUp = Engine.keysReleased;
            Engine.keysReleased = new HashSet<KeyCode>();

            MonoBehaviour[] scripts = Engine.components.OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour mb in scripts)
                if (!mb.destroyed && !mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; mb.call("Start"); }
            foreach (MonoBehaviour mb in scripts)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.call("Update");

            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (!c.done && !c.waitsEndOfFrame && c.ready()) c.step();
            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (!c.done && c.waitsEndOfFrame) c.step();
            Engine.coroutines.RemoveAll(c => c.done);

            Engine.processDestroys();
            SceneManager.processPendingLoad();
            Engine.keysUp.Clear();
        }

        /// <summary>For tests: destroys every object at once (DontDestroyOnLoad ones and prefabs too), clears scene builders,
        /// scene event subscribers, pending load, input and time. persistentDataPath stays.</summary>
        public static void reset()
        {
            foreach (GameObject g in Engine.objects.ToArray())
                if (!g.destroyed && g.transform.parent is null) Engine.destroyNow(g);
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.coroutines.Clear();
            Engine.pendingDestroy.Clear();
            SceneManager.clear();
            mouseHeld = false;
            mousePosition = Vector3.zero;
            Engine.keysReleased.Clear();
            Engine.keysUp.Clear();
            Engine.time = 0;
            Engine.deltaTime = 0;
            Engine.frameCount = 0;
        }
    }

    /// <summary>The engine's state: registries in creation order, coroutines, deferred destroys, clock and keys.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static HashSet<KeyCode> keysReleased = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static double time;
        internal static float deltaTime;
        internal static int frameCount;

        internal static void stopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines) if (which(c)) c.done = true;
        }

        internal static void processDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) destroyNow(o);
            }
        }

        /// <summary>OnDisable (where active and enabled), OnDestroy, then the object and its children are gone.</summary>
        internal static void destroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) mb.call("OnDisable");
                    mb.call("OnDestroy");
                }
                comp.destroyed = true;
                comp.gameObject?.components.Remove(comp);
                components.Remove(comp);
                stopCoroutines(c => c.owner == comp);
                return;
            }
            var go = (GameObject)o;
            List<GameObject> all = go.subtree();
            var scripts = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(mb => mb.awoken).ToArray();
            foreach (MonoBehaviour mb in scripts) if (mb.isActiveAndEnabled) mb.call("OnDisable");
            foreach (MonoBehaviour mb in scripts) mb.call("OnDestroy");
            go.transform.detach();
            var gone = new HashSet<GameObject>(all);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.RemoveAll(gone.Contains);
            components.RemoveAll(c => gone.Contains(c.gameObject));
            stopCoroutines(c => gone.Contains(c.owner.gameObject));
        }
    }

    public static class Time
    {
        /// <summary>Game time at the start of this frame.</summary>
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.deltaTime;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetMouseButton(int button) => button == 0 && Host.mouseHeld;
        public static Vector3 mousePosition => Host.mousePosition;
        public static bool GetKeyUp(KeyCode key) => Engine.keysUp.Contains(key);
    }

    public static class Screen
    {
        public static int width => Host.screenWidth;
        public static int height => Host.screenHeight;
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>Set by the host; the folder is created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath is null) dataPath = Path.Combine(AppContext.BaseDirectory, "data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; Directory.CreateDirectory(value); }
        }

        /// <summary>The browser's stand-in: prints the address.</summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[url] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.Out.WriteLine("ERROR: " + (message?.ToString() ?? "Null"));

        /// <summary>One line: the exception's type and message and where it was thrown.</summary>
        public static void LogException(Exception e)
        {
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            LogError(e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")"));
        }
    }

    /// <summary>JSON of the public fields (not properties) of [Serializable] classes.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info =>
                {
                    if (info.Kind != JsonTypeInfoKind.Object) return;
                    for (int i = info.Properties.Count - 1; i >= 0; i--)
                        if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
                } }
            }
        };
        public static string ToJson(object obj) => obj is null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        /// <summary>Throws on text that is not JSON of T.</summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
