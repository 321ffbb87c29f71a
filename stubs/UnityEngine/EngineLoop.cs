// The engine stand-in's player loop, which the host runs: the scene's objects, the message
// methods (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines
// and destruction at the end of the frame. It plays the engine's part; it is not engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
        static bool s_InEndOfFrame;
        static bool s_QuitRequested;

        /// <summary>
        /// Set by Application.Quit: Run ends after the current frame.
        /// </summary>
        public static bool QuitRequested { get { return s_QuitRequested; } }

        internal static void RequestQuit() { s_QuitRequested = true; }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static List<GameObject> SceneObjects()
        {
            return s_Objects.FindAll(go => go.m_InScene && !go.m_Destroyed);
        }

        /// <summary>
        /// Runs frames until Application.Quit, paced by Application.targetFrameRate, then destroys
        /// what remains, as the engine does when the player quits.
        /// </summary>
        public static void Run()
        {
            // No OnApplicationQuit is sent before the objects are destroyed, unlike Unity, which
            // sends it to every behaviour on quitting.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!s_QuitRequested)
            {
                double start = clock.Elapsed.TotalSeconds;
                Frame();
                int rate = Application.targetFrameRate;
                if (rate > 0)
                {
                    double wait = 1.0 / rate - (clock.Elapsed.TotalSeconds - start);
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            DestroyAll();
        }

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, scene loading, LateUpdate,
        /// OnGUI, the end-of-frame coroutines, then the objects destroyed during the frame.
        /// </summary>
        public static void Frame()
        {
            // No FixedUpdate is ever sent, and OnGUI runs once a frame here, where Unity calls it
            // once for each GUI event, layout and repaint included.
            Time.Advance();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && mb.isActiveAndEnabled && mb.m_Awoken)
                {
                    mb.m_Started = true;
                    Invoke(mb, "Start");
                }
            }
            CallEach("Update");
            ResumeCoroutines(false);
            SceneManagement.SceneManager.Step();
            CallEach("LateUpdate");
            GUILayout.BeginPass();
            CallEach("OnGUI");
            s_InEndOfFrame = true;
            ResumeCoroutines(true);
            s_InEndOfFrame = false;
            ProcessDestroyQueue();
        }

        /// <summary>
        /// Destroys every object at once and starts a new world: for tests, between cases.
        /// </summary>
        public static void Reset()
        {
            DestroyAll();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_QuitRequested = false;
            Application.targetFrameRate = -1;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        static void DestroyAll()
        {
            ProcessDestroyQueue();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
            }
            ProcessDestroyQueue();
        }

        /// <summary>
        /// Destroys the scene's objects that were not kept with DontDestroyOnLoad, for a scene
        /// load.
        /// </summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_InScene && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            }
        }

        static void CallEach(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled) Invoke(mb, message);
            }
        }

        internal static void SendMessage(GameObject go, string message)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Invoke(mb, message);
            }
        }

        /// <summary>
        /// Calls a message method declared on the behaviour's class or its bases, the most derived
        /// one first, public or not.
        /// </summary>
        static void Invoke(MonoBehaviour mb, string message)
        {
            // A message method that returns IEnumerator, such as a Start coroutine, is only called
            // here, so its enumerator is dropped and its body never runs; Unity starts such a
            // method as a coroutine.
            MethodInfo method = FindMessage(mb.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.AssemblyQualifiedName + ":" + message;
            MethodInfo method;
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue(key, out method)) return method;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null) break;
                }
                s_Messages[key] = method;
            }
            return method;
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Invoke(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Invoke(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else Deactivate(mb);
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
        {
            var states = new List<KeyValuePair<GameObject, bool>>();
            CollectStates(root, states);
            return states;
        }

        static void CollectStates(GameObject go, List<KeyValuePair<GameObject, bool>> states)
        {
            states.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
            foreach (Transform child in go.transform.m_Children) CollectStates(child.gameObject, states);
        }

        /// <summary>
        /// Sends OnEnable (and a first Awake) to what became active and OnDisable to what became
        /// inactive; coroutines of deactivated objects stop, as in the engine.
        /// </summary>
        internal static void ActiveChanged(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var state in before)
            {
                GameObject go = state.Key;
                bool now = go.activeInHierarchy;
                if (now == state.Value) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (now)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        Deactivate(mb);
                        StopCoroutines(mb);
                    }
                }
            }
        }

        /// <summary>
        /// A clone is complete: its objects take part in the scene from now on.
        /// </summary>
        internal static void Activated(GameObject root)
        {
            var tree = ActiveStates(root);
            foreach (var state in tree) state.Key.m_Building = false;
            ActiveChanged(tree);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            if (Step(co)) s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            s_Coroutines.RemoveAll(co => co.m_Owner == (object)owner);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!s_Coroutines.Contains(co) || !Ready(co, endOfFrame)) continue;
                if (!Step(co)) s_Coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (Time.frameCount < co.m_ResumeFrame) return false;
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= co.m_ResumeTime;
            AsyncOperation op = wait as AsyncOperation;
            if (op != null) return op.isDone;
            WWW www = wait as WWW;
            if (www != null) return www.isDone;
            Coroutine other = wait as Coroutine;
            if (other != null) return other.m_Done;
            return true;
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        /// Answers false when it has ended.
        /// </summary>
        static bool Step(Coroutine co)
        {
            while (co.m_Stack.Count > 0)
            {
                IEnumerator e = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.m_Stack.Clear();
                    break;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = e.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_ResumeFrame = Time.frameCount + (y is WaitForEndOfFrame && !s_InEndOfFrame ? 0 : 1);
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null) co.m_ResumeTime = Time.time + seconds.m_Seconds;
                return true;
            }
            co.m_Done = true;
            return false;
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            lock (s_DestroyQueue)
            {
                if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
            }
        }

        static void ProcessDestroyQueue()
        {
            while (true)
            {
                Object[] pending;
                lock (s_DestroyQueue)
                {
                    if (s_DestroyQueue.Count == 0) return;
                    pending = s_DestroyQueue.ToArray();
                    s_DestroyQueue.Clear();
                }
                foreach (Object obj in pending)
                {
                    if (!obj.m_Destroyed) DestroyNow(obj);
                }
            }
        }

        static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                var tree = ActiveStates(go);
                foreach (var state in tree)
                {
                    foreach (Component comp in state.Key.m_Components.ToArray()) DisableForDestroy(comp);
                }
                foreach (var state in tree)
                {
                    foreach (Component comp in state.Key.m_Components.ToArray()) FinishDestroy(comp);
                }
                // Marked only now: in OnDestroy the other components are still there, as in Unity.
                foreach (var state in tree)
                {
                    foreach (Component comp in state.Key.m_Components) comp.m_Destroyed = true;
                    state.Key.m_Destroyed = true;
                    s_Objects.Remove(state.Key);
                }
                go.transform.SetParentRaw(null);
            }
            else if (c != null)
            {
                DisableForDestroy(c);
                FinishDestroy(c);
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DisableForDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            Deactivate(mb);
            StopCoroutines(mb);
        }

        static void FinishDestroy(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_Awoken) Invoke(mb, "OnDestroy");
                StopCoroutines(mb);
                s_Behaviours.Remove(mb);
            }
        }
    }
}
