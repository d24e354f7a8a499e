// Stand-in for the game engine (Unity): the player that runs the frames (messages, coroutines,
// deferred destroys, scene loads, Instantiate), with Time, Debug, Application, Resources, Input and
// SceneManager. Player's public members are the host's side, not an engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        private static List<Component> building;
        private static int pendingScene = -1;
        internal static bool quitRequested;

        private enum Phase { FixedUpdate, Update, EndOfFrame }

        private class Waiting
        {
            public Coroutine coroutine;
            public Phase phase;
            public float until;
            public int frame;
        }

        private static readonly List<Waiting> waiting = new List<Waiting>();

        public static bool HasQuit { get; private set; }
        internal static int ActiveScene { get; private set; } = -1;
        internal static int FrameCount { get; private set; }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>
        /// A prefab asset: its subtree gets no messages and is not found in the scene.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.assetRoot = true;
            return go;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            if (HasQuit)
            {
                return;
            }
            FrameCount++;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.BeginFrame();
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Load(index);
            }
            for (bool any = true; any;)
            {
                any = false;
                foreach (Component c in Live().Where(c => awoken.Contains(c) && !started.Contains(c)).ToList())
                {
                    if (Runs(c) && !started.Contains(c))
                    {
                        started.Add(c);
                        Messages.Send(c, "Start");
                        any = true;
                    }
                }
            }
            // FixedUpdate is sent exactly once per frame here, ahead of Update. Unity sends it
            // zero or more times per frame to keep to its fixed timestep.
            SendAll("FixedUpdate");
            Resume(Phase.FixedUpdate);
            SendAll("Update");
            Resume(Phase.Update);
            // No LateUpdate is sent between Update and the end of the frame, unlike Unity.
            Resume(Phase.EndOfFrame);
            foreach (var d in destroys.Where(d => d.time <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            if (quitRequested)
            {
                foreach (Component c in Live().Where(c => c is MonoBehaviour && awoken.Contains(c) && c.gameObject.activeInHierarchy).ToList())
                {
                    Messages.Send(c, "OnApplicationQuit");
                }
                HasQuit = true;
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys everything and clears the scenes, time, input, quit and the stand-ins' statics.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            objects.Clear();
            components.Clear();
            awoken.Clear();
            started.Clear();
            scenes.Clear();
            destroys.Clear();
            waiting.Clear();
            building = null;
            pendingScene = -1;
            ActiveScene = -1;
            FrameCount = 0;
            quitRequested = false;
            HasQuit = false;
            Time.time = 0f;
            Time.timeSinceLevelLoad = 0f;
            Input.Clear();
            LayerMask.Clear();
            XR.InputDevices.Clear();
            DG.Tweening.DOTween.ResetStatics();
            I2.Loc.LocalizationManager.ResetStatics();
            Valve.VR.OpenVR.ResetStatics();
            Valve.VR.SteamVR_Events.ResetStatics();
        }

        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build settings");
                return;
            }
            pendingScene = index;
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : "";

        private static void Load(int index)
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.persistent && !g.assetRoot).ToList())
            {
                DestroyNow(go);
            }
            ActiveScene = index;
            Time.timeSinceLevelLoad = 0f;
            building = new List<Component>();
            try
            {
                scenes[index].build();
            }
            finally
            {
                List<Component> created = building;
                building = null;
                foreach (Component c in created)
                {
                    Wake(c);
                }
            }
        }

        internal static IEnumerable<Component> Components() => Live();

        private static IEnumerable<Component> Live() => components.Where(c => !c.destroyed).ToList();

        private static bool Runs(Component c)
        {
            return !c.destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;
        }

        private static void SendAll(string message)
        {
            foreach (Component c in Live())
            {
                if (c is MonoBehaviour && started.Contains(c) && Runs(c))
                {
                    Messages.Send(c, message);
                }
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Created(Component c)
        {
            components.Add(c);
            if (building != null)
            {
                building.Add(c);
            }
            else if (!(c is Transform))
            {
                Wake(c);
            }
        }

        internal static void Replaced(Transform old, Transform now)
        {
            components[components.IndexOf(old)] = now;
            if (building != null && building.Contains(old))
            {
                building[building.IndexOf(old)] = now;
            }
        }

        /// <summary>
        /// Awake then OnEnable, once the component's object is active in the scene.
        /// </summary>
        private static void Wake(Component c)
        {
            if (c.destroyed || awoken.Contains(c) || !c.gameObject.activeInHierarchy || c.gameObject.IsAsset)
            {
                return;
            }
            awoken.Add(c);
            if (c is MonoBehaviour)
            {
                Messages.Send(c, "Awake");
                if (Runs(c))
                {
                    Messages.Send(c, "OnEnable");
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (building != null || go.IsAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (nowActive)
                {
                    if (!awoken.Contains(c))
                    {
                        Wake(c);
                    }
                    else if (Runs(c) && c is MonoBehaviour)
                    {
                        Messages.Send(c, "OnEnable");
                    }
                }
                else if (awoken.Contains(c) && c is MonoBehaviour mb)
                {
                    StopCoroutines(w => w.owner == mb);
                    if (mb.enabled)
                    {
                        Messages.Send(c, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building != null || !(b is MonoBehaviour) || !awoken.Contains(b) || !b.gameObject.activeInHierarchy || b.gameObject.IsAsset)
            {
                return;
            }
            Messages.Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyLater(Object target, float t)
        {
            if (target)
            {
                destroys.Add((target, Time.time + t));
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && awoken.Contains(c))
            {
                StopCoroutines(w => w.owner == mb);
                if (Runs(c))
                {
                    Messages.Send(c, "OnDisable");
                }
                Messages.Send(c, "OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
            awoken.Remove(c);
            started.Remove(c);
        }

        /// <summary>
        /// Runs a coroutine to its next yield and files it under the phase it waits for.
        /// </summary>
        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, c.owner);
                more = false;
            }
            if (!more || c.owner.destroyed)
            {
                return;
            }
            Waiting w = new Waiting { coroutine = c, phase = Phase.Update, frame = FrameCount };
            switch (c.routine.Current)
            {
                case WaitForFixedUpdate _:
                    w.phase = Phase.FixedUpdate;
                    break;
                case WaitForEndOfFrame _:
                    w.phase = Phase.EndOfFrame;
                    break;
                case WaitForSeconds s:
                    w.until = Time.time + s.seconds;
                    break;
                case WaitForSecondsRealtime s:
                    // Realtime waits count game time here, on the same clock as WaitForSeconds.
                    // Unity counts unscaled real time for them.
                    w.until = Time.time + s.seconds;
                    break;
            }
            waiting.Add(w);
        }

        private static void Resume(Phase phase)
        {
            foreach (Waiting w in waiting.Where(w => w.phase == phase).ToList())
            {
                if (!waiting.Contains(w))
                {
                    continue;
                }
                if (phase == Phase.Update && (w.frame >= FrameCount || Time.time + 1e-4f < w.until))
                {
                    continue;
                }
                waiting.Remove(w);
                Step(w.coroutine);
            }
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Waiting w in waiting.Where(w => which(w.coroutine)).ToList())
            {
                waiting.Remove(w);
            }
        }

        /// <summary>
        /// Clones the object's subtree. Serialized fields are copied, with references into the
        /// subtree pointed at the clones; UnityEvent fields stay new and empty.
        /// </summary>
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> before = building;
            building = new List<Component>();
            GameObject root;
            try
            {
                root = CloneTree(source, parent, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                List<Component> created = building;
                building = before;
                if (before != null)
                {
                    before.AddRange(created);
                }
                else
                {
                    foreach (Component c in created)
                    {
                        Wake(c);
                    }
                }
            }
            return root;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            go.transform.CopyPose(source.transform);
            go.transform.SetParent(parent, false);
            if (!source.activeSelf)
            {
                go.SetActive(false);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>
        /// As the engine's serializer does, a serialized field is never null: strings, lists,
        /// arrays and serializable classes are created empty.
        /// </summary>
        internal static void InitSerialized(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type type = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(type) || type.IsValueType || type.IsAbstract)
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type) || (type.IsDefined(typeof(SerializableAttribute)) && !typeof(IDictionary).IsAssignableFrom(type) && depth < 4 && type.GetConstructor(Type.EmptyTypes) != null))
                {
                    object value = Activator.CreateInstance(type);
                    f.SetValue(target, value);
                    InitSerialized(value, depth + 1);
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (Copy(f.GetValue(from), f.FieldType, map, depth, out object value))
                {
                    f.SetValue(to, value);
                }
            }
        }

        private static bool Copy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                copy = Activator.CreateInstance(type);
                return true;
            }
            if (value == null || type.IsValueType || type == typeof(string))
            {
                return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray || IsList(type) || type.IsDefined(typeof(SerializableAttribute));
            }
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            if (depth > 7)
            {
                return false;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    if (Copy(source.GetValue(i), type.GetElementType(), map, depth + 1, out object item))
                    {
                        array.SetValue(item, i);
                    }
                }
                copy = array;
                return true;
            }
            if (IsList(type))
            {
                Type itemType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    Copy(element, itemType, map, depth + 1, out object item);
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute)) && !(value is IDictionary))
            {
                copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map, depth + 1);
                return true;
            }
            return false;
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds, so Run(1f) plays 50 frames. Unity's deltaTime
        /// varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float smoothDeltaTime => 0.02f;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context object is ignored. Unity uses it to point the console entry at that object
        /// in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogError(object message, Object context) => Console.WriteLine(message);
        public static void LogException(Exception exception, Object context) => Console.WriteLine(exception);
    }

    public static class Application
    {
        /// <summary>
        /// The Data folder beside the program.
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>
        /// The run ends at the end of the frame, after OnApplicationQuit.
        /// </summary>
        public static void Quit()
        {
            Player.quitRequested = true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        internal TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/path.txt beside the program, or gives null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only text assets are loaded, from a .txt file, and any other type gives null. Unity
            // loads any asset type under a Resources folder.
            if (systemTypeInstance != typeof(TextAsset) || !File.Exists(file))
            {
                return null;
            }
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public enum KeyCode
    {
        None,
        C,
        F,
        Escape,
        Space,
        KeypadEnter,
    }

    public static class Input
    {
        private static readonly HashSet<string> pressed = new HashSet<string>();
        private static readonly HashSet<string> down = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// KeyCode.Space is kept as "Space" but Press("space") as "space", so a press in one form
        /// is not seen through the other. In Unity both name the same key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>
        /// Host side: the key is down during the next frame.
        /// </summary>
        public static void Press(KeyCode key) => pressed.Add(key.ToString());
        public static void Press(string name) => pressed.Add(name.ToLowerInvariant());

        /// <summary>
        /// Host side: the axis keeps this value until set again.
        /// </summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() => down.Clear();

        internal static void Clear()
        {
            pressed.Clear();
            down.Clear();
            axes.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => Player.SceneName(buildIndex);
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the start of the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Player.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Player.RequestLoad(Player.SceneIndex(sceneName));
        public static Scene GetActiveScene() => new Scene { buildIndex = Player.ActiveScene };
    }
}
