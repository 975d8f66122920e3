// Stand-in for the Unity engine (UnityEngine): the frame loop and the host side.
// Engine is not Unity API: the example and the tests use it to load a scene, advance frames and
// deliver the player's input. Time, Debug and Application are the engine's own statics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)s_Time; } }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message)
        {
            Engine.Errors.Add(message.ToString());
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>The host: scene loading, the frame loop and input. Not Unity API.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool s_Loading;

        /// <summary>Exceptions and errors logged while the scripts ran.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Names of the clips that audio sources played (there is no sound device).</summary>
        public static readonly List<string> PlayedSounds = new List<string>();

        /// <summary>
        /// Destroys what is not kept with DontDestroyOnLoad, builds the new scene, then wakes its
        /// active objects, as a scene's objects wake after they are all loaded.
        /// </summary>
        public static void LoadScene(string name, Action build)
        {
            foreach (GameObject go in s_Objects.ToList())
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            Application.loadedLevelName = name;
            int first = s_Objects.Count;
            s_Loading = true;
            try { build(); }
            finally { s_Loading = false; }
            foreach (GameObject go in s_Objects.Skip(first).ToList())
                if (!go.m_Destroyed && go.transform.parent == null) Awaken(go);
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>One frame: Start, Update, coroutines, end-of-frame coroutines, then destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.s_Time += deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(b => !b.m_Started).ToList()).Count > 0)
                foreach (MonoBehaviour b in starting)
                    if (Runs(b) && !b.m_Started)
                    {
                        b.m_Started = true;
                        Invoke(b, "Start");
                    }
            // Update is the only per-frame message after Start. FixedUpdate and LateUpdate are
            // never called here, unlike Unity.
            foreach (MonoBehaviour b in Behaviours().ToList())
                if (Runs(b)) Invoke(b, "Update");
            foreach (Coroutine co in s_Coroutines.ToList())
                if (!co.m_Done && !co.m_EndOfFrame && co.m_Frame < Time.frameCount && Time.s_Time >= co.m_ResumeTime - 1e-5)
                    Resume(co);
            foreach (Coroutine co in s_Coroutines.ToList())
                if (!co.m_Done && co.m_EndOfFrame)
                {
                    co.m_EndOfFrame = false;
                    Resume(co);
                }
            s_Coroutines.RemoveAll(c => c.m_Done);
            while (s_DestroyQueue.Count > 0)
            {
                List<Object> queue = s_DestroyQueue.ToList();
                s_DestroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
        }

        /// <summary>The player releases the mouse over the object: its scripts' OnMouseUp run.</summary>
        public static void MouseUp(GameObject go)
        {
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToList())
                if (Runs(b)) Invoke(b, "OnMouseUp");
        }

        /// <summary>A pointer click on the object reaches its click handlers.</summary>
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            // Only handlers on this object itself are called, disabled ones included. Unity's
            // event system instead sends the click to the nearest object up the parent chain that
            // has a handler, and it skips disabled behaviours.
            foreach (IPointerClickHandler h in go.m_Components.OfType<IPointerClickHandler>().ToList())
                Guard(() => h.OnPointerClick(new PointerEventData()));
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return s_Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy)
                .SelectMany(g => g.m_Components).OfType<MonoBehaviour>().Where(b => b.m_Awoken && b.enabled);
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.enabled && b.m_GameObject.activeInHierarchy;
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        private static void LogException(Exception e)
        {
            Errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }

        internal static void Invoke(MonoBehaviour b, string method)
        {
            MethodInfo m;
            if (!s_Methods.TryGetValue((b.GetType(), method), out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                s_Methods[(b.GetType(), method)] = m;
            }
            // The return value is dropped, so a Start written as an IEnumerator never runs its
            // body, unlike Unity, which runs such a Start as a coroutine.
            if (m != null) Guard(() => m.Invoke(b, null));
        }

        internal static void Awake(Component c)
        {
            if (s_Loading || !(c is MonoBehaviour b) || b.m_Awoken) return;
            b.m_Awoken = true;
            Invoke(b, "Awake");
        }

        /// <summary>Awake for every script of an active hierarchy that has not woken yet.</summary>
        internal static void Awaken(GameObject go)
        {
            if (s_Loading || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList()) Awake(c);
            foreach (Transform child in go.transform.m_Children.ToList()) Awaken(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            // Activation wakes scripts and deactivation stops coroutines, but neither sends
            // OnEnable or OnDisable, unlike Unity.
            if (!wasActive && go.activeInHierarchy) Awaken(go);
            if (wasActive && !go.activeInHierarchy)
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true)) StopCoroutines(b);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c)
            {
                // OnDestroy is sent without a preceding OnDisable, unlike Unity.
                if (c is MonoBehaviour b && b.m_Awoken) Invoke(b, "OnDestroy");
                Retire(c);
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            List<GameObject> tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.m_GameObject).ToList();
            foreach (GameObject g in tree)
                foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToList())
                    if (b.m_Awoken) Invoke(b, "OnDestroy");
            go.transform.Detach();
            foreach (GameObject g in tree)
            {
                foreach (Component part in g.m_Components) Retire(part);
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        private static void Retire(Component c)
        {
            if (c is MonoBehaviour b) StopCoroutines(b);
            c.m_Destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for: a time,
        /// the end of the frame, or (anything else) the next frame.</summary>
        private static void Resume(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                co.m_Done = true;
                return;
            }
            co.m_Frame = Time.frameCount;
            co.m_ResumeTime = Time.s_Time;
            if (co.m_Routine.Current is WaitForSeconds wait) co.m_ResumeTime += wait.m_Seconds;
            // A yielded Coroutine counts as anything else and resumes the waiting routine on the
            // next frame, unlike Unity, where the routine waits until that coroutine finishes.
            co.m_EndOfFrame = co.m_Routine.Current is WaitForEndOfFrame;
        }
    }
}
