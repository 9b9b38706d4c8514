// Stand-in of the Unity engine (the engine can't be had here): the frame loop that Unity runs
// (scene loads, lifecycle calls, Invoke and coroutine timing, the physics step) and the hooks that
// the play host uses to register scenes, step frames and feed keys. SceneManager sits here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static double now;
        private static long frame;
        private static bool building;
        private static string nextScene;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Set by Application.Quit; the host ends when it sees it.
        /// </summary>
        public static bool Quit { get; internal set; }

        internal class Routine
        {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator steps;
            public double due;
            public long frame;
        }

        public static void Register(string scene, Action build)
        {
            scenes[scene] = build;
        }

        /// <summary>
        /// Destroys everything, those kept on load too, and loads the scene: a fresh start.
        /// </summary>
        public static void Start(string scene)
        {
            Quit = false;
            foreach (var go in Roots())
            {
                Kill(go);
            }
            Load(scene);
        }

        internal static void RequestLoad(string scene)
        {
            nextScene = scene;
        }

        private static void Load(string scene)
        {
            nextScene = null;
            foreach (var go in Roots().Where(go => !go.keep))
            {
                Kill(go);
            }
            building = true;
            scenes[scene]();
            building = false;
            foreach (var go in Roots())
            {
                Wake(go);
            }
        }

        /// <summary>
        /// Keeps a scene builder's template out of the scene: no lifecycle, physics or finding.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            foreach (var child in go.transform.children)
            {
                Prefab(child.gameObject);
            }
            return go;
        }

        public static void Press(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>
        /// One frame: physics, Start, Update, then due Invokes and coroutines, then a requested load.
        /// </summary>
        public static void Frame()
        {
            ++frame;
            now += FrameTime;
            Physics2D.Simulate(FrameTime);
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                if (Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in Behaviours().Where(b => b.started))
            {
                if (Runs(b))
                {
                    Call(b, "Update");
                }
            }
            foreach (var r in routines.ToList())
            {
                if (routines.Contains(r) && r.frame < frame && now + 1e-6 >= r.due)
                {
                    if (r.steps == null)
                    {
                        routines.Remove(r);
                        Call(r.owner, r.method);
                    }
                    else
                    {
                        Resume(r);
                    }
                }
            }
            keysDown.Clear();
            if (nextScene != null)
            {
                Load(nextScene);
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Live scene objects, children included, in the order they were made.
        /// </summary>
        public static List<GameObject> Live()
        {
            return objects.ToList();
        }

        /// <summary>
        /// The components of type T on live, active objects.
        /// </summary>
        public static IEnumerable<T> Active<T>()
        {
            return Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>();
        }

        public static List<GameObject> Roots()
        {
            return objects.Where(go => go.transform.parent is null).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void Add(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>
        /// Awake for each component that comes alive on an active object, parents first.
        /// </summary>
        internal static void Wake(GameObject go)
        {
            if (building || !objects.Contains(go))
            {
                return;
            }
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken && !b.destroyed && go.activeInHierarchy)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void Kill(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            go.destroyed = true;
            foreach (var component in go.components)
            {
                Finish(component);
            }
            foreach (var child in go.transform.children.ToList())
            {
                Kill(child.gameObject);
            }
            objects.Remove(go);
            go.transform.Attach(null);
        }

        internal static void Finish(Component component)
        {
            if (component is MonoBehaviour b && b.awoken)
            {
                Call(b, "OnDestroy");
            }
            component.destroyed = true;
            routines.RemoveAll(r => r.owner == component);
        }

        internal static Routine Schedule(Routine r)
        {
            r.frame = frame;
            routines.Add(r);
            return r;
        }

        internal static void Resume(Routine r)
        {
            r.frame = frame;
            bool more = r.steps.MoveNext();
            if (!routines.Contains(r))
            {
                return;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.due = now + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0.0f);
        }

        /// <summary>
        /// An object made inactive stops the coroutines of its own and its children's scripts.
        /// </summary>
        internal static void StopCoroutines(GameObject go)
        {
            routines.RemoveAll(r => r.steps != null && Within(r.owner.transform, go.transform));
        }

        private static bool Within(Transform t, Transform root)
        {
            return !(t is null) && (t == root || Within(t.parent, root));
        }

        /// <summary>
        /// Calls a script's message method (public or private) by name, if it has one.
        /// </summary>
        internal static void Call(MonoBehaviour b, string name, Collider2D other = null)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                Type[] parameters = (other is null) ? Type.EmptyTypes : new[] { typeof(Collider2D) };
                method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null);
                methods[key] = method;
            }
            try
            {
                method?.Invoke(b, (other is null) ? null : new object[] { other });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at the end of the frame, by the builder the host registered.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            System.Console.WriteLine($"[scene] {sceneName} loads");
            Engine.RequestLoad(sceneName);
        }
    }
}
