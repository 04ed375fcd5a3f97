// Stand-in for the Unity engine (UnityEngine with UI, SceneManagement, Networking and Events).
// It is not Unity: no renderer, physics or editor. It keeps the object model, messages, coroutines,
// scenes, Resources, AssetBundles (folders of plain files) and JSON that the scripts in src/ rely on,
// and gives a host program (Engine) the calls that play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    // ==========
    // Host side: scenes, templates, frames, touches and quitting
    // ==========
    public static class Engine
    {
        public static bool quit;
        internal static int building;
        internal static double clock;
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;

        // the scene's root objects, in creation order
        public static IEnumerable<GameObject> roots => all.Where(g => g.transform.parent == null && !g.template).ToList();

        public static void Scene(string name, Action build)
        {
            scenes[name] = build;
        }

        // builds an object that is not in the scene (a prefab); with a path, Resources.Load finds it
        public static GameObject Prefab(Func<GameObject> build, string path = null)
        {
            building++;
            GameObject template;
            try { template = build(); }
            finally { building--; }
            template.template = true;
            if (path != null)
                Resources.prefabs[path] = template;
            return template;
        }

        // runs frames for the given game time
        public static void Run(float seconds)
        {
            var end = clock + seconds - 1e-6;
            while (clock < end && !quit)
                Frame();
        }

        // one frame with these fingers on the screen
        public static void Touch(params Touch[] touches)
        {
            Input.touches = touches;
            Frame();
        }

        static void Frame()
        {
            if (pendingScene != null)
                LoadScene();
            Vuforia.VuforiaARController.Instance.Tick();
            // Each frame adds a fixed 1/targetFrameRate seconds, or 1/60 when none is set (e.g.
            // 1/30 s at 30), where Unity measures the real time between frames.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            clock += Time.deltaTime;

            for (var todo = Unstarted(); todo.Count > 0; todo = Unstarted())
            {
                foreach (var c in todo)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            foreach (var c in Live())
            {
                // There is no enabled flag here, so no single script can be switched off as in
                // Unity; only its object's activity decides.
                if (c.started && Ready(c))
                    Send(c, "Update");
            }
            MonoBehaviour.Resume(false);
            foreach (var c in Live())
            {
                // Every component on an object with an Animator gets OnAnimatorIK with layer 0
                // each frame, where Unity calls it only for layers with IK Pass on.
                if (Ready(c) && c.GetComponent<Animator>() != null)
                    Send(c, "OnAnimatorIK", 0);
            }
            MonoBehaviour.Resume(true);

            foreach (var g in doomed.ToList())
                Kill(g);
            doomed.Clear();
            Input.touches = new Touch[0];
        }

        // leaves nothing behind: objects, prefabs, scenes, loaded assets, plug-in state
        public static void Reset()
        {
            foreach (var g in all.Where(g => g.transform.parent == null).ToList())
                Kill(g);
            all.Clear();
            doomed.Clear();
            scenes.Clear();
            pendingScene = null;
            MonoBehaviour.routines.Clear();
            Resources.prefabs.Clear();
            Resources.loaded.Clear();
            AssetBundle.UnloadAllAssetBundles(true);
            Debug.logs.Clear();
            Input.touches = new Touch[0];
            Application.targetFrameRate = -1;
            clock = 0;
            quit = false;
            Vuforia.VuforiaARController.Instance = new Vuforia.VuforiaARController();
            Vuforia.TrackerManager.Instance = new Vuforia.TrackerManager();
            Vuforia.VuforiaRenderer.Instance = new Vuforia.VuforiaRenderer();
            ImaginationOverflow.UniversalDeepLinking.DeepLinkManager.Instance = new ImaginationOverflow.UniversalDeepLinking.DeepLinkManager();
        }

        static void LoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var g in roots.Where(g => !g.kept))
                Kill(g);
            building++;
            try { scenes[name](); }
            finally { building--; }
            foreach (var g in roots.Where(g => !g.kept && g.activeSelf))
                Walk(g, true);
        }

        static List<Component> Unstarted()
        {
            return Live().Where(c => !c.started && Ready(c)).ToList();
        }

        // the components on active objects in the scene
        internal static List<Component> Live()
        {
            var list = new List<Component>();
            foreach (var g in roots)
                Collect(g, list);
            return list;
        }

        static void Collect(GameObject g, List<Component> list)
        {
            if (!g.activeSelf)
                return;
            list.AddRange(g.components);
            foreach (var child in g.transform.children)
                Collect(child.gameObject, list);
        }

        static bool Ready(Component c)
        {
            return !c.gameObject.dying && !c.gameObject.destroyed && c.gameObject.activeInHierarchy;
        }

        // sends OnEnable (after Awake the first time) or OnDisable down the active children
        internal static void Walk(GameObject g, bool enable)
        {
            foreach (var c in g.components.ToList())
            {
                if (enable && !c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                Send(c, enable ? "OnEnable" : "OnDisable");
            }
            foreach (var child in g.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                    Walk(child.gameObject, enable);
            }
        }

        internal static void Changed(GameObject g, bool wasActive)
        {
            if (building == 0 && wasActive != g.activeInHierarchy)
                Walk(g, !wasActive);
        }

        internal static void Kill(GameObject g)
        {
            if (g.destroyed)
                return;
            if (g.activeInHierarchy)
                Walk(g, false);
            g.transform.parent?.children.Remove(g.transform);
            MarkDestroyed(g);
        }

        static void MarkDestroyed(GameObject g)
        {
            all.Remove(g);
            g.destroyed = true;
            foreach (var child in g.transform.children)
                MarkDestroyed(child.gameObject);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // calls a message method if the component has one; an exception is logged, as Unity does
        internal static void Send(Component c, string message, params object[] args)
        {
            if (c.gameObject.destroyed)
                return;
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                var types = args.Select(a => a.GetType()).ToArray();
                for (var t = c.GetType(); method == null && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                messages[key] = method;
            }
            try
            {
                method?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // Unity's defaults for serialized fields left null: "", empty lists, filled plain classes
        internal static void Fill(object target, int depth)
        {
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.GetValue(target) != null)
                    continue;
                var type = field.FieldType;
                if (type == typeof(string))
                    field.SetValue(target, "");
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(target, Activator.CreateInstance(type));
                else if (depth < 7 && Plain(type) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(type);
                    Fill(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        static bool Plain(Type type)
        {
            return type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System");
        }

        // copies a hierarchy as Instantiate does: references inside it point at the copies
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(original, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        for (var t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                        {
                            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                                field.SetValue(pair.Value, Map(field.GetValue(from), map));
                        }
                    }
                }
                copy.name = original.name + "(Clone)";
                copy.transform.parent = parent;
            }
            finally { building--; }
            if (copy.activeInHierarchy)
                Walk(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            var from = original.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.localScale = from.localScale;
            copy.transform.localEulerAngles = from.localEulerAngles;
            map[original] = copy;
            map[from] = copy.transform;
            foreach (var c in original.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in from.children)
                CloneTree(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Delegate d:
                    return d.Target is Object target && map.TryGetValue(target, out var to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(Map(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(Map(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (!Plain(type))
                return value;
            var plain = Activator.CreateInstance(type, true);
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(plain, Map(field.GetValue(value), map));
            }
            return plain;
        }
    }

    // ==========
    // Objects
    // ==========
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal virtual bool Dead => destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Dead;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject original is copied here; Unity also takes a component and returns
            // that component on the copy.
            return Engine.Clone(original as GameObject, parent) as T;
        }

        // takes effect at the end of the frame
        public static void Destroy(Object obj)
        {
            var target = obj as GameObject;
            // Only GameObjects are destroyed here and any other Object is ignored, where Unity's
            // Destroy also removes a single component from its object.
            if (target == null || target.dying)
                return;
            target.MarkDying();
            Engine.doomed.Add(target);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        // the active components of a type in the scene
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Live().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template, kept, dying;

        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null ? !template : transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.all.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void MarkDying()
        {
            dying = true;
            foreach (var child in transform.children)
                child.gameObject.MarkDying();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            var was = activeInHierarchy;
            activeSelf = value;
            Engine.Changed(this, was);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            if (Engine.building == 0 && activeInHierarchy)
            {
                c.awoken = true;
                Engine.Send(c, "Awake");
                Engine.Send(c, "OnEnable");
            }
            return c;
        }

        // an active object by name
        public static GameObject Find(string name)
        {
            // Only an exact name is matched here; Unity also treats a name containing a slash as a
            // path.
            return Engine.all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Dead => destroyed || gameObject.destroyed;

        protected Component()
        {
            Engine.Fill(this, 0);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Quaternion localRotation
        {
            get => new Quaternion { euler = localEulerAngles };
            set => localEulerAngles = value.euler;
        }

        // world position: the parents' positions added up (rotation and scale left out)
        public Vector3 position => parentTransform == null ? localPosition : parentTransform.position + localPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                var was = gameObject.activeInHierarchy;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                Engine.Changed(gameObject, was);
            }
        }

        public Transform Find(string name)
        {
            // Only direct children with this exact name are searched; Unity also follows a path
            // such as "a/b".
            return children.FirstOrDefault(c => c.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double until;
        }

        internal static readonly List<Routine> routines = new List<Routine>();

        // runs to the first yield now, then on from the frames
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Step(new Routine { owner = this, steps = routine });
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            if (r.steps.Current is WaitForSeconds wait)
                r.until = Engine.clock + wait.seconds - 1e-6;
            routines.Add(r);
        }

        // resumes the coroutines whose wait is over; an inactive or destroyed owner stops them
        internal static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (r.owner.Dead || r.owner.gameObject.dying || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                    continue;
                }
                // A routine yielding null, a nested coroutine or any other value resumes at the
                // next pass, which for one started during Update is later in the same frame; Unity
                // waits for the next frame, and for a nested coroutine to finish.
                var ready = r.steps.Current is WaitForEndOfFrame ? endOfFrame : !endOfFrame && Engine.clock >= r.until;
                if (ready)
                {
                    routines.Remove(r);
                    Step(r);
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        protected ScriptableObject()
        {
            Engine.Fill(this, 0);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable is sent to the new instance, unlike Unity's CreateInstance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
    }

    // ==========
    // Attributes (editor hints; nothing reads them here)
    // ==========
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    // ==========
    // Application, device, time and input
    // ==========
    public static class Debug
    {
        // every line logged, for the host to read
        public static readonly List<string> logs = new List<string>();

        public static void Log(object message)
        {
            logs.Add(message?.ToString());
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            logs.Add(message?.ToString());
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName);
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public enum OperatingSystemFamily
    {
        Other,
        MacOSX,
        Windows,
        Linux
    }

    // read from this machine
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => RuntimeInformation.OSArchitecture.ToString();
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Other;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    // holds the Euler angles it was made from; no rotation maths
    public struct Quaternion
    {
        internal Vector3 euler;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    // ==========
    // Assets and components
    // ==========
    public class TextAsset : Object
    {
        public byte[] bytes;
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class Texture : Object
    {
    }

    // no pixels: a name and a size
    public class Texture2D : Texture
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class AudioClip : Object
    {
    }

    // keeps the clip and whether it plays; no sound
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        /// <summary>
        /// The delay is ignored and the source counts as playing at once; Unity starts it after
        /// delay seconds.
        /// </summary>
        public void PlayDelayed(float delay) => isPlaying = true;

        void OnDisable() => isPlaying = false;
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name;
        internal bool value;
    }

    // keeps bool parameters (a host declares them with SetBool); no animation or IK
    public class Animator : Component
    {
        List<AnimatorControllerParameter> bools = new List<AnimatorControllerParameter>();

        public AnimatorControllerParameter[] parameters => bools.ToArray();

        public void SetBool(string name, bool value)
        {
            var parameter = bools.FirstOrDefault(p => p.name == name);
            // An unknown name is added as a new parameter; Unity only warns that the parameter
            // does not exist.
            if (parameter == null)
                bools.Add(parameter = new AnimatorControllerParameter { name = name });
            parameter.value = value;
        }

        public bool GetBool(string name) => bools.FirstOrDefault(p => p.name == name)?.value ?? false;
        public void SetLookAtPosition(Vector3 position) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight) { }
    }

    public class Camera : Component
    {
        /// <summary>
        /// The first active Camera of any tag; Unity returns the first enabled one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class CanvasGroup : Component
    {
        float value = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        // clamped to 0..1, as in Unity
        public float alpha
        {
            get => value;
            set => this.value = Math.Clamp(value, 0f, 1f);
        }
    }

    public class MeshRenderer : Component
    {
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        // a file under the Resources folder, path without extension, or a registered prefab
        public static T Load<T>(string path) where T : Object
        {
            if (prefabs.TryGetValue(path, out var prefab))
                return prefab as T;
            var key = typeof(T).FullName + ":" + path.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out var asset))
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) : null;
                if (file == null)
                    return null;
                // A ScriptableObject is read from a JSON file here, where Unity loads the
                // serialized asset; other types are made from the file's extension.
                if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                {
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                }
                else
                    asset = AssetBundle.Make(file);
                loaded[key] = asset;
            }
            return asset as T;
        }
    }

    // reads a package as a folder "<name>.and/" of plain files, not the editor's binary format
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> open = new List<AssetBundle>();
        readonly string folder;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        AssetBundle(string folder)
        {
            this.folder = folder;
            name = Path.GetFileName(folder);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
                return null;
            var bundle = new AssetBundle(path);
            open.Add(bundle);
            return bundle;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in open)
            {
                bundle.destroyed = true;
                foreach (var asset in bundle.assets.Values)
                    asset.destroyed |= unloadAllObjects;
            }
            open.Clear();
        }

        string FileOf(string name)
        {
            return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name)
        {
            return FileOf(name) != null;
        }

        public Object LoadAsset(string name)
        {
            var file = FileOf(name);
            if (file == null)
                return null;
            if (!assets.TryGetValue(file, out var asset))
                assets[file] = asset = Make(file);
            return asset;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        // an asset from a plain file, by its extension
        internal static Object Make(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".bytes": case ".txt": case ".json": case ".xml":
                    return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
                case ".png": case ".jpg": case ".jpeg":
                    // Image files give a 0 by 0 texture with no pixels; Unity's loaded texture has
                    // the image's size.
                    return new Texture2D(0, 0) { name = name };
                case ".wav": case ".mp3": case ".ogg":
                    return new AudioClip { name = name };
                case ".prefab":
                    return Engine.Prefab(() => new GameObject(name));
            }
            return null;
        }
    }

    // hands on to Newtonsoft.Json
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Newtonsoft.Json also reads and writes public properties and dictionaries and skips
            // private [SerializeField] fields, unlike Unity's JsonUtility.
            JsonConvert.PopulateObject(json, objectToOverwrite);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in calls.ToList())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class RawImage : Component
    {
        public Texture texture;
        public Color color = new Color(1, 1, 1, 1);
    }

    // for the host's taps
    public class Button : Component
    {
        /// <summary>
        /// No interactable flag or pointer handling: onClick runs whenever invoked, where Unity's
        /// Button ignores clicks while not interactable.
        /// </summary>
        public UnityEngine.Events.UnityEvent onClick;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // the scene as the host registered it, built at the start of the next frame
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}

namespace UnityEngine.Networking
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    // a real HTTP POST of the form; the answer is in when SendWebRequest returns
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request shares a ten-second timeout; Unity's timeout defaults to none.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        readonly WWWForm form;

        public bool chunkedTransfer;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            return new UnityWebRequest(uri, form);
        }

        public AsyncOperation SendWebRequest()
        {
            try
            {
                using (var answer = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult())
                {
                    downloadHandler.text = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    isHttpError = !answer.IsSuccessStatusCode;
                    if (isHttpError)
                        error = "HTTP/1.1 " + (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new AsyncOperation();
        }

        /// <summary>
        /// Dispose does nothing here; Unity's frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
