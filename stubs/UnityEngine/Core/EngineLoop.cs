// Stand-in for the Unity engine: the frame loop the host drives, with the lifecycle messages and object bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static bool s_InEndOfFrame;
        static bool s_QuitSent;
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame, s_FixedReal;
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        public static double fixedDeltaTime { get; set; }
        public static bool quitRequested { get; set; }
        public static event Action onFrameEnd;

        internal static double RealTime { get { return fixedDeltaTime > 0 ? s_FixedReal : s_Clock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Unlike Unity's player loop, no FixedUpdate, physics or rendering phase runs; a frame
        /// here is Start, Update, coroutines, LateUpdate, OnGUI for each event, end-of-frame
        /// coroutines, then pending destruction.
        /// </summary>
        public static void Step()
        {
            AdvanceTime();
            SceneManager.ProcessPending();
            RunStarts();
            foreach (var mb in s_Behaviours.ToArray()) if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) SendMessageTo(mb, "Update");
            RunCoroutines(false);
            foreach (var mb in s_Behaviours.ToArray()) if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) SendMessageTo(mb, "LateUpdate");
            foreach (var e in Event.FrameEvents())
            {
                Event.current = e;
                foreach (var mb in s_Behaviours.ToArray()) if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) SendMessageTo(mb, "OnGUI");
            }
            Event.current = null;
            s_InEndOfFrame = true;
            try { RunCoroutines(true); } finally { s_InEndOfFrame = false; }
            FlushDestroy();
            var h = onFrameEnd;
            if (h != null)
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            // Only OnApplicationQuit is sent, after the frame; Unity also disables and destroys
            // the remaining objects on quit, which this stub leaves alive.
            if (quitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (var mb in s_Behaviours.ToArray()) if (mb.m_Live) SendMessageTo(mb, "OnApplicationQuit");
            }
        }

        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 30)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Step();
            }
        }

        public static void Run() { while (!quitRequested) Step(); }

        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray()) if (go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (var go in s_GameObjects.ToArray()) DestroyNow(go);
            s_GameObjects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear();
            SceneManager.ResetLoaded();
            Time.Reset();
            s_LastFrame = s_Clock.Elapsed.TotalSeconds; s_FixedReal = 0;
            quitRequested = false; s_QuitSent = false;
            Application.ResetState();
            Input.ResetState();
            Screen.ResetState();
        }

        static void AdvanceTime()
        {
            double dt;
            // Unlike Unity, where frame time comes from the clock, a positive fixedDeltaTime makes
            // every frame last exactly that long and skips the frame-rate wait.
            if (fixedDeltaTime > 0) { dt = fixedDeltaTime; s_FixedReal += dt; }
            else
            {
                int fps = Application.targetFrameRate;
                if (fps > 0)
                {
                    double wait = s_LastFrame + 1.0 / fps - s_Clock.Elapsed.TotalSeconds;
                    if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                double now = s_Clock.Elapsed.TotalSeconds;
                dt = Math.Min(now - s_LastFrame, 1.0 / 3);
                s_LastFrame = now;
            }
            Time.Advance(dt);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Live || mb.m_Started || mb.m_Destroyed) continue;
                    any = true;
                    mb.m_Started = true;
                    SendMessageTo(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!c.m_Owner.m_GameObject.activeInHierarchy || c.m_Owner.m_Destroyed) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Advance();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in s_Coroutines) if (ReferenceEquals(c.m_Owner, mb)) c.Stop();
        }

        static void FlushDestroy()
        {
            for (int pass = 0; pass < 100 && s_PendingDestroy.Count > 0; pass++)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed || mb.m_Dying) return;
            var go = mb.m_GameObject;
            if (!go.activeInHierarchy)
            {
                StopCoroutines(mb);
                if (mb.m_Live) { mb.m_Live = false; SendMessageTo(mb, "OnDisable"); }
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                SendMessageTo(mb, "Awake");
                if (mb.m_Destroyed || mb.m_Dying || !go.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_Live) { mb.m_Live = true; SendMessageTo(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.m_Live) { mb.m_Live = false; SendMessageTo(mb, "OnDisable"); }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) RefreshHierarchy(ch.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.m_Dying) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) { g.m_Dying = true; foreach (var c in g.m_Components) c.m_Dying = true; }
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb) { StopCoroutines(mb); if (mb.m_Live) { mb.m_Live = false; SendMessageTo(mb, "OnDisable"); } }
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken) SendMessageTo(mb, "OnDestroy");
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); StopCoroutines(mb); }
                    s_GameObjects.Remove(g);
                }
                foreach (var g in all) { foreach (var c in g.m_Components) c.m_Destroyed = true; g.m_Destroyed = true; }
            }
            else if (obj is Component comp)
            {
                comp.m_Dying = true;
                if (comp is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.m_Live) { mb.m_Live = false; SendMessageTo(mb, "OnDisable"); }
                    if (mb.m_Awoken) SendMessageTo(mb, "OnDestroy");
                    s_Behaviours.Remove(mb);
                    StopCoroutines(mb);
                }
                comp.m_GameObject?.m_Components.Remove(comp);
                comp.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var ch in go.m_Transform.m_Children) Collect(ch.gameObject, all);
        }

        internal static void SendMessageTo(MonoBehaviour mb, string message)
        {
            var m = FindMessage(mb.GetType(), message);
            if (m != null) Invoke(mb, m, null);
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue((type, message), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == message && mi.GetParameters().Length == 0 && !mi.ContainsGenericParameters) { found = mi; break; }
                    if (found != null) break;
                }
                s_Messages[(type, message)] = found;
                return found;
            }
        }

        internal static object Invoke(Component target, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            // Any message returning IEnumerator is started as a coroutine here; Unity allows this
            // for Start and some event messages but refuses it for Update.
            if (result is IEnumerator routine && target is MonoBehaviour mb && Object.IsAlive(mb)) mb.StartCoroutine(routine);
            return result;
        }
    }
}
