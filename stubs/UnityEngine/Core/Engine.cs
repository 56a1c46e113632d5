// Stand-in for the Unity player loop, which has no public API: the host registers its scene builders and runs frames
// here. One frame: Start (once), Update, Invoke calls, coroutines, LateUpdate, end-of-frame coroutines, destroys, then
// the scene loads asked for during the frame. Exceptions thrown by game scripts are logged, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public int buildIndex;
            public bool isLoaded;
        }

        private sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static readonly List<Action> pendingLoads = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static int deferDepth;
        private static readonly PlayerLoopContext mainThread = new PlayerLoopContext();

        internal static readonly SceneData DontDestroyOnLoadScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        internal static SceneData ActiveScene = new SceneData { name = "", buildIndex = -1, isLoaded = true };
        internal static SceneData CurrentScene;

        /// <summary>Exceptions thrown by game scripts during the loop (logged, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static bool Deferred
        {
            get { return deferDepth > 0; }
        }

        /// <summary>Registers the builder that creates a scene's root objects, as the scene file would.</summary>
        public static void RegisterScene(int buildIndex, string name, Action builder)
        {
            sceneNames[buildIndex] = name;
            builders[name] = builder;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame(float deltaTime)
        {
            // This frame runs no FixedUpdate message and no physics step. Unity's loop calls
            // FixedUpdate zero or more times per frame, before Update.
            Time.Advance(deltaTime);
            System.Threading.SynchronizationContext.SetSynchronizationContext(mainThread);
            foreach (MonoBehaviour mb in LiveBehaviours().Where(b => !b.started).ToList())
            {
                if (IsLive(mb) && !mb.started)
                {
                    mb.started = true;
                    SendMessage(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours().ToList())
            {
                if (IsLive(mb) && mb.started)
                {
                    SendMessage(mb, "Update");
                }
            }
            mainThread.RunPosted();
            foreach (Invocation inv in invocations.Where(i => i.time <= Time.time).ToList())
            {
                invocations.Remove(inv);
                if (inv.target != null)
                {
                    SendMessage(inv.target, inv.method);
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && !(c.waiting is WaitForEndOfFrame) && c.Ready())
                {
                    Step(c);
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours().ToList())
            {
                if (IsLive(mb) && mb.started)
                {
                    SendMessage(mb, "LateUpdate");
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.waiting is WaitForEndOfFrame)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                if (d.Key)
                {
                    DestroyNow(d.Key);
                }
            }
            List<Action> loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach (Action load in loads)
            {
                load();
            }
            Input.EndFrame();
        }

        /// <summary>Calls OnApplicationQuit on every live behaviour, as Unity does before it closes.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours().ToList())
            {
                SendMessage(mb, "OnApplicationQuit");
            }
        }

        /// <summary>Destroys every object and forgets every scene, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            mainThread.Discard();
            loadedScenes.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            ActiveScene = new SceneData { name = "", buildIndex = -1, isLoaded = true };
            Time.Reset();
            Input.Reset();
            Resources.Forget();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.destroyed);
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            return LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled));
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<MonoBehaviour>().Where(IsLive);
        }

        private static bool IsLive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;
        }

        // ---- lifecycle -------------------------------------------------------------------------------------------

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnabled = true;
                SendMessage(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    DisableComponent(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void DisableComponent(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.onEnabled)
            {
                mb.onEnabled = false;
                SendMessage(mb, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Deactivate(go); // as Unity: the whole tree is disabled (OnDisable) before any of it is destroyed
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                // as Unity: every component is disabled before any is destroyed (OnDisable may still use its siblings)
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        DisableComponent(mb);
                    }
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform destroys its whole object in this stub. Unity refuses to
                // destroy a Transform and logs an error instead.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                DisableComponent(mb);
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
                if (mb.awoken)
                {
                    SendMessage(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        internal static void BeginDeferred()
        {
            deferDepth++;
        }

        internal static void EndDeferred(IEnumerable<GameObject> created)
        {
            deferDepth--;
            if (deferDepth == 0)
            {
                foreach (GameObject go in created.ToList())
                {
                    if (!go.destroyed && go.activeInHierarchy)
                    {
                        foreach (Component c in go.components.ToList())
                        {
                            Activate(c);
                        }
                    }
                }
            }
        }

        internal static int ObjectCount
        {
            get { return objects.Count; }
        }

        internal static List<GameObject> ObjectsSince(int count)
        {
            return objects.Skip(count).ToList();
        }

        // ---- messages ----------------------------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
            }
            methodCache[key] = found;
            return found;
        }

        internal static void SendMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- coroutines and Invoke ---------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.waiting = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.Wait(current);
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && match(c)))
            {
                c.done = true;
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        // ---- scenes ------------------------------------------------------------------------------------------------

        internal static SceneData FindScene(string name)
        {
            return loadedScenes.FirstOrDefault(s => s.name == name);
        }

        internal static SceneData FindScene(int buildIndex)
        {
            return loadedScenes.FirstOrDefault(s => s.buildIndex == buildIndex);
        }

        internal static string SceneName(int buildIndex)
        {
            if (!sceneNames.TryGetValue(buildIndex, out string name))
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
            }
            return name;
        }

        internal static int SceneIndex(string name)
        {
            foreach (KeyValuePair<int, string> kv in sceneNames)
            {
                if (kv.Value == name)
                {
                    return kv.Key;
                }
            }
            return -1;
        }

        internal static void QueueLoad(Action load)
        {
            pendingLoads.Add(load);
        }

        internal static void LoadSceneNow(string name, bool additive)
        {
            if (!builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && o.sceneHandle != DontDestroyOnLoadScene).ToList())
                {
                    DestroyNow(go);
                }
                foreach (SceneData s in loadedScenes)
                {
                    s.isLoaded = false;
                }
                loadedScenes.Clear();
            }
            SceneData scene = new SceneData { name = name, buildIndex = SceneIndex(name), isLoaded = true };
            loadedScenes.Add(scene);
            if (!additive)
            {
                ActiveScene = scene;
            }
            SceneData previous = CurrentScene;
            CurrentScene = scene;
            int start = objects.Count;
            BeginDeferred();
            try
            {
                builder();
            }
            finally
            {
                CurrentScene = previous;
                EndDeferred(objects.Skip(start).ToList());
            }
        }

        internal static void UnloadSceneNow(SceneData scene)
        {
            foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && o.sceneHandle == scene).ToList())
            {
                DestroyNow(go);
            }
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
        }
    }

    /// <summary>As Unity's UnitySynchronizationContext: an await in a script resumes on the main thread, in the next frame.</summary>
    internal sealed class PlayerLoopContext : System.Threading.SynchronizationContext
    {
        private readonly List<KeyValuePair<System.Threading.SendOrPostCallback, object>> posted = new List<KeyValuePair<System.Threading.SendOrPostCallback, object>>();

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            lock (posted)
            {
                posted.Add(new KeyValuePair<System.Threading.SendOrPostCallback, object>(d, state));
            }
        }

        /// <summary>
        /// This runs the callback at once on the calling thread. When Unity's context is called
        /// from another thread, it queues the callback for the main thread and waits for it.
        /// </summary>
        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            d(state);
        }

        internal void Discard()
        {
            lock (posted)
            {
                posted.Clear();
            }
        }

        internal void RunPosted()
        {
            List<KeyValuePair<System.Threading.SendOrPostCallback, object>> now;
            lock (posted)
            {
                now = posted.ToList();
                posted.Clear();
            }
            foreach (KeyValuePair<System.Threading.SendOrPostCallback, object> p in now)
            {
                try
                {
                    p.Key(p.Value);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeTime;
        internal int waitFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            waiting = instruction;
            waitFrame = Time.frameCount;
            if (instruction is WaitForSeconds w)
            {
                resumeTime = Time.time + w.seconds;
            }
            else if (instruction == null)
            {
                resumeTime = Time.time;
            }
        }

        internal bool Ready()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                return false;
            }
            switch (waiting)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return Time.frameCount > waitFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Ready treats this like yield null, so the coroutine resumes in the next frame's coroutine
    /// pass after Update. In Unity it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        /// <summary>
        /// A handler added after Complete has run is never called in this stub. Unity calls such a
        /// handler right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            done = true;
            progressValue = 1f;
            completed?.Invoke(this);
        }
    }
}
