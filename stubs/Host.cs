// Stand-in for the Unity engine's player loop and scene system (UnityEngine.SceneManagement), with
// the helpers a host (the example, the tests) uses to do the editor's and the runtime's part: scenes
// registered with a method that builds their objects, serialized fields set by name, frames run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static float fixedTime;

        /// <summary>
        /// Registers a scene as the build settings would: its buildIndex is the order of registration.
        /// </summary>
        public static void AddScene(string name, Action build) => SceneManager.registered.Add((name, build));

        /// <summary>
        /// Sets a serialized field by name, as a scene file would.
        /// </summary>
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
            return target;
        }

        /// <summary>
        /// Runs one frame: Start for the scripts not yet started, FixedUpdate and a physics step for each
        /// fixed step of scaled time, Update, then the coroutines.
        /// </summary>
        public static void Frame()
        {
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Behaviours().ForEach(b => Call(b, "FixedUpdate"));
                foreach (var body in Live().SelectMany(go => go.components).OfType<Rigidbody2D>().Where(rb => rb.simulated))
                {
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                }
            }
            Behaviours().ForEach(b => Call(b, "Update"));
            foreach (var coroutine in routines.ToList())
            {
                if (coroutine.owner == null || !Step(coroutine.routine))
                {
                    routines.Remove(coroutine);
                }
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Empties the world between tests: every object, scene and coroutine, and the engine's settings.
        /// </summary>
        public static void Reset()
        {
            SceneManager.Clear();
            DG.Tweening.DOTween.KillAll(false);
            routines.Clear();
            fixedTime = 0;
            Time.timeScale = 1;
            Application.isPlaying = true;
            Rendering.VolumeManager.instance.stack = null;
        }

        /// <summary>
        /// The active objects of the loaded scenes and of the kept ones, in the order they were made.
        /// </summary>
        internal static IEnumerable<GameObject> Live() => SceneManager.loaded.Append(SceneManager.kept).SelectMany(s => s.objects).Where(go => go.activeSelf).ToList();

        static List<MonoBehaviour> Behaviours() => Live().SelectMany(go => go.components).OfType<MonoBehaviour>().Where(b => b.awake).ToList();

        /// <summary>
        /// Calls a script's message method, if it has one, unless the script is gone or inactive; in edit
        /// mode only [ExecuteAlways] scripts run.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string method, params object[] args)
        {
            if (behaviour.destroyed || !behaviour.gameObject.activeSelf
                || (!Application.isPlaying && !behaviour.GetType().IsDefined(typeof(ExecuteAlways), true)))
            {
                return;
            }
            behaviour.GetType().GetMethod(method, Members)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awake)
            {
                behaviour.awake = true;
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Gives the serialized fields left null what a scene file would: "" for a string, an empty array,
        /// a new instance of a serializable class such as UnityEvent or Gradient.
        /// </summary>
        internal static void Deserialize(Component component)
        {
            foreach (var field in component.GetType().GetFields(Members))
            {
                var type = field.FieldType;
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null
                    && !typeof(Object).IsAssignableFrom(type) && (type.IsArray || type == typeof(string) || type.GetConstructor(Type.EmptyTypes) != null))
                {
                    field.SetValue(component, type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.components.ToList().ForEach(Destroy);
                go.scene.objects.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awake)
                {
                    Call(behaviour, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Step(routine))
            {
                routines.Add((owner, routine));
            }
        }

        /// <summary>
        /// Runs a coroutine up to a yield that waits for the next frame; a done AsyncOperation does not
        /// wait. False once it has ended.
        /// </summary>
        static bool Step(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (!(routine.Current is AsyncOperation operation && operation.isDone))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Scene operations finish at once.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone => true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public class Scene
    {
        internal readonly List<GameObject> objects = new List<GameObject>();

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static readonly Scene kept = new Scene("DontDestroyOnLoad", -1);
        internal static Scene active, building;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        public static Scene GetSceneByName(string name) => loaded.Find(s => s.name == name);

        public static bool SetActiveScene(Scene scene)
        {
            var previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        /// <summary>
        /// Builds the scene with its registered method, then wakes its active objects; a Single load
        /// first unloads every loaded scene and then makes the new one active.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                loaded.ToList().ForEach(Unload);
            }
            int index = registered.FindIndex(r => r.name == sceneName);
            var scene = building = new Scene(sceneName, index);
            loaded.Add(scene);
            registered[index].build();
            building = null;
            foreach (var go in scene.objects.Where(go => go.activeSelf).ToList())
            {
                go.components.ToList().ForEach(Host.Wake);
            }
            if (mode == LoadSceneMode.Single)
            {
                SetActiveScene(scene);
            }
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            Unload(loaded.Find(s => s.buildIndex == sceneBuildIndex));
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Unload(GetSceneByName(sceneName));
            return new AsyncOperation();
        }

        /// <summary>
        /// Destroys the scene's objects but those kept by DontDestroyOnLoad.
        /// </summary>
        static void Unload(Scene scene)
        {
            loaded.Remove(scene);
            scene.objects.ToList().ForEach(Host.Destroy);
        }

        internal static void Clear()
        {
            loaded.Append(kept).SelectMany(s => s.objects).ToList().ForEach(Host.Destroy);
            loaded.Clear();
            registered.Clear();
            active = null;
            activeSceneChanged = null;
        }
    }
}
