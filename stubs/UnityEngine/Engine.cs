// Stand-in for Unity's player loop (engine side, driven by the host): frames, lifecycle calls, Invoke timers, destroys, scene loads, and the frame's TaskScheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        // Set by the host: builds scene n (SceneManager.LoadScene calls it at the frame's end).
        public static Action<int> BuildScene;
        public static int FrameCount { get { return Time.frameCount; } }
        public static TaskScheduler Scheduler { get { return s_Scheduler; } }

        internal const double Eps = 1e-6;
        static readonly FrameScheduler s_Scheduler = new FrameScheduler();
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        static int s_SceneToLoad = -1;

        class InvokeCall
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Repeat;
            public bool Done;
        }

        // One frame in Unity's order, inside the frame scheduler; then the queued task continuations.
        public static void Frame() { Run(FrameBody); }

        // Runs code on the frame loop (so Task continuations it makes run here too), then drains the queue.
        public static void Run(Action action)
        {
            // Because the frame runs as a task on this scheduler, await continuations made by game
            // code queue here. They run at the drains after Update coroutines, after end-of-frame
            // coroutines and after the frame. Unity instead posts them through its own
            // SynchronizationContext.
            Task.Factory.StartNew(() => Call(action), CancellationToken.None, TaskCreationOptions.None, s_Scheduler);
            s_Scheduler.RunQueued();
        }

        // Destroys every object (no callbacks) and resets time, input, screen, random, logger and resources.
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray()) MarkDestroyed(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            foreach (WeakReference<Object> w in s_Assets)
                if (w.TryGetTarget(out Object o) && !o.m_Destroyed) { o.m_Destroyed = true; o.OnAssetDestroyed(); }
            s_Assets.Clear();
            s_Destroys.Clear();
            s_Invokes.Clear();
            CoroutineRunner.Clear();
            s_Scheduler.Clear();
            s_SceneToLoad = -1;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Random.InitState(Random.DefaultSeed);
            Debug.unityLogger.logEnabled = true;
            Application.targetFrameRate = -1;
            Resources.Reset();
            Firebase.Database.FirebaseDatabase.Reset();
            Firebase.Auth.FirebaseAuth.Reset();
        }

        static void FrameBody()
        {
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Time.BeginFrame();
            RunStarts();
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed)
                    Call(b.m_UpdateCall ?? (b.m_UpdateCall = MakeCall(b, Life(b).Update)));
            CoroutineRunner.Tick();
            s_Scheduler.RunQueued();
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed)
                    Call(b.m_LateUpdateCall ?? (b.m_LateUpdateCall = MakeCall(b, Life(b).LateUpdate)));
            RunInvokes();
            CoroutineRunner.EndOfFrame();
            s_Scheduler.RunQueued();
            // Zero-delay destroys are carried out only here, after end-of-frame coroutines and
            // queued continuations have run, so those still see the objects. Unity finishes such
            // destroys before rendering, which is ahead of WaitForEndOfFrame.
            RunDestroys();
            // The requested scene is built at the end of the same frame, so Awake and OnEnable of
            // its new objects run before the next frame starts. Unity's LoadScene completes in the
            // next frame instead.
            if (s_SceneToLoad >= 0) LoadSceneNow();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !b.m_OnEnabled || b.m_Destroyed) continue;
                    b.m_Started = true;
                    any = true;
                    CallLife(b, Life(b).Start);
                }
                if (!any) break;
            }
        }

        // ---- lifecycle ----

        class LifeMethods { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, LifeMethods> s_Life = new Dictionary<Type, LifeMethods>();
        static readonly Action s_NoCall = () => { };

        static LifeMethods Life(MonoBehaviour b)
        {
            Type type = b.GetType();
            if (!s_Life.TryGetValue(type, out LifeMethods l))
            {
                l = new LifeMethods
                {
                    Awake = FindLife(type, "Awake"), OnEnable = FindLife(type, "OnEnable"), Start = FindLife(type, "Start"),
                    Update = FindLife(type, "Update"), LateUpdate = FindLife(type, "LateUpdate"),
                    OnDisable = FindLife(type, "OnDisable"), OnDestroy = FindLife(type, "OnDestroy"),
                };
                s_Life[type] = l;
            }
            return l;
        }

        static MethodInfo FindLife(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        static Action MakeCall(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return s_NoCall;
            if (m.ReturnType == typeof(void))
                return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            return () => m.Invoke(b, null);
        }

        static void CallLife(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return;
            object r = null;
            Call(() => r = m.Invoke(b, null));
            if (r is IEnumerator e && m.Name == "Start" && !b.m_Destroyed) b.StartCoroutine(e);
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine("Exception: " + e);
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                CallLife(b, Life(b).Awake);
            }
            if (b.m_Enabled && !b.m_OnEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnabled = true;
                CallLife(b, Life(b).OnEnable);
            }
        }

        internal static void EnableBehaviour(MonoBehaviour b) { AwakeAndEnable(b); }
        internal static void DisableBehaviour(MonoBehaviour b)
        {
            if (!b.m_OnEnabled) return;
            b.m_OnEnabled = false;
            CallLife(b, Life(b).OnDisable);
        }

        // The object has just become active in the hierarchy: Awake/OnEnable down the tree.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) return;
                if (c is MonoBehaviour b && !b.m_Destroyed) AwakeAndEnable(b);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) return;
                if (t.m_Parent == go.m_Transform && t.m_GameObject.m_ActiveSelf && !t.m_Destroyed) Activate(t.m_GameObject);
            }
        }

        // The object has just become inactive: OnDisable down the tree, coroutines stopped.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                CoroutineRunner.StopAll(b);
                DisableBehaviour(b);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf && !t.m_Destroyed) Deactivate(t.m_GameObject);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) return null;
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform)) return go.m_Transform as RectTransform ?? ReplaceTransform(go);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            Component c = CreateComponent(go, type);
            if (c is MonoBehaviour mb && go.activeInHierarchy) AwakeAndEnable(mb);
            return c;
        }

        // A component with no callbacks yet (AddComponent, Instantiate).
        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour b) s_Behaviours.Add(b);
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform r = new RectTransform();
            r.m_GameObject = go;
            old.CopyLocal(r);
            r.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = r;
            r.m_Children.AddRange(old.m_Children);
            foreach (Transform c in r.m_Children) c.m_Parent = r;
            go.m_Components[go.m_Components.IndexOf(old)] = r;
            go.m_Transform = r;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            return r;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object o, float t) { s_Destroys.Add(new KeyValuePair<Object, double>(o, Time.s_Time + t)); }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<KeyValuePair<Object, double>> due = s_Destroys.FindAll(d => Time.s_Time + Eps >= d.Value);
                if (due.Count == 0) break;
                s_Destroys.RemoveAll(d => Time.s_Time + Eps >= d.Value);
                foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
            }
            s_Destroys.RemoveAll(d => d.Key.m_Destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.m_Destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                if (go.m_Destroyed) return;
                Transform t = go.m_Transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                MarkDestroyed(go);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    CoroutineRunner.StopAll(b);
                    DisableBehaviour(b);
                    if (b.m_Awoken) { b.m_Awoken = false; CallLife(b, Life(b).OnDestroy); }
                }
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                o.m_Destroyed = true;
                o.OnAssetDestroyed();
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed) { b.m_Awoken = false; CallLife(b, Life(b).OnDestroy); }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (!t.m_Destroyed) CallOnDestroy(t.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour b) CoroutineRunner.StopAll(b);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) MarkDestroyed(t.m_GameObject);
        }

        // ---- scenes ----

        internal static void RequestScene(int n) { s_SceneToLoad = n; }

        static void LoadSceneNow()
        {
            int n = s_SceneToLoad;
            s_SceneToLoad = -1;
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            if (BuildScene != null) Call(() => BuildScene(n));
        }

        // Live root GameObjects in hierarchy order (Unity's Scene.GetRootGameObjects, all scenes).
        public static GameObject[] RootObjects()
        {
            return s_GameObjects.FindAll(go => !go.m_Destroyed && go.m_Transform.m_Parent == null).ToArray();
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in s_GameObjects)
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                if (go.m_Transform == t) return i;
                i++;
            }
            return -1;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeCall { Target = b, Method = method, Due = Time.s_Time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            foreach (InvokeCall c in s_Invokes)
                if (c.Target == (object)b && (method == null || c.Method == method)) c.Done = true;
        }

        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return s_Invokes.Exists(c => !c.Done && c.Target == (object)b && (method == null || c.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall c in s_Invokes.ToArray())
            {
                if (c.Done) continue;
                if (c.Target.m_Destroyed) { c.Done = true; continue; }
                if (Time.s_Time + Eps < c.Due) continue;
                if (c.Repeat > 0f) c.Due += c.Repeat;
                else c.Done = true;
                MethodInfo m = FindMethod(c.Target.GetType(), c.Method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + c.Target.GetType().Name + "." + c.Method + " couldn't be called.");
                else InvokeMethod(c.Target, m, null);
            }
            s_Invokes.RemoveAll(c => c.Done);
        }

        // ---- reflection helpers (SendMessage, Invoke, StartCoroutine(string)) ----

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo zero = null, one = null;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) one = m;
                }
            }
            return value != null ? one ?? zero : zero ?? one;
        }

        internal static object InvokeMethod(object target, MethodInfo m, object value)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { LogException(e); return null; }
        }

        // ---- registry ----

        internal static void RegisterAsset(Object o)
        {
            if (s_Assets.Count > 4096 && (s_Assets.Count & 1023) == 0) s_Assets.RemoveAll(w => !w.TryGetTarget(out _));
            s_Assets.Add(new WeakReference<Object>(o));
        }

        // Live objects of a type: GameObjects and their components (active ones only unless includeInactive), then assets.
        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in s_GameObjects)
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            foreach (WeakReference<Object> w in s_Assets)
                if (w.TryGetTarget(out Object o) && !o.m_Destroyed && type.IsInstanceOfType(o)) list.Add(o);
            return list;
        }

        // Single-threaded scheduler drained on the frame loop; continuations queue here in order.
        sealed class FrameScheduler : TaskScheduler
        {
            readonly Queue<Task> m_Queue = new Queue<Task>();
            [ThreadStatic] static int t_Depth;

            protected override void QueueTask(Task task) { lock (m_Queue) m_Queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return t_Depth > 0 && TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (m_Queue) return m_Queue.ToArray(); }
            public override int MaximumConcurrencyLevel { get { return 1; } }

            internal void Clear() { lock (m_Queue) m_Queue.Clear(); }

            internal void RunQueued()
            {
                t_Depth++;
                try
                {
                    while (true)
                    {
                        Task t;
                        lock (m_Queue)
                        {
                            if (m_Queue.Count == 0) break;
                            t = m_Queue.Dequeue();
                        }
                        if (TryExecuteTask(t) && t.IsFaulted) LogException(t.Exception.InnerException);
                    }
                }
                finally { t_Depth--; }
            }
        }
    }
}
