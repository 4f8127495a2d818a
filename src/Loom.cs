/*
 * Queues actions from any thread to run on Unity's main thread inside this component's Update,
 * either on the next frame or once Time.time reaches a delay. It also runs background work on the
 * thread pool, with at most eight items in flight. Init creates the single instance on a hidden,
 * persistent GameObject. The static RunOnUnity methods reach into that instance's lists under
 * locks, so Init, or the Awake of a Loom placed in the scene, must run before any call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VELNELIA
{
    namespace VALDEZO
    {
        public class Loom : MonoBehaviour
        {
            /// <summary>
            /// Upper bound on pool work items started by RunAsync that may run at the same time.
            /// </summary>
            private const int maxThreads = 8;
            /// <summary>
            /// Changed only through Interlocked: incremented by RunAsync, which gives the slot back
            /// while all are taken, and decremented by RunAction.
            /// </summary>
            static int m_NumThreads;

            static bool m_Initialized;
            static Loom m_Instance;

            /// <summary>
            /// Actions waiting for the next Update; filled from any thread under a lock on this
            /// list.
            /// </summary>
            List<Action> m_Actions = new List<Action>();
            private struct DelayedQueueItem
            {
                public float time;
                public Action action;
            }
            /// <summary>
            /// Each item's time is an absolute due time on the Time.time clock, not a delay.
            /// </summary>
            List<DelayedQueueItem> m_Delayed = new List<DelayedQueueItem>();

            /// <summary>
            /// Scratch lists reused every frame so that queued actions run outside the locks.
            /// </summary>
            List<DelayedQueueItem> m_CurrentDelayed = new List<DelayedQueueItem>();

            List<Action> m_CurrentActions = new List<Action>();

            /// <summary>
            /// 线程在最后调用，主线程调用
            /// </summary>
            /// <param name="action"></param>
            public static void RunOnUnity(Action action)
            {
                // A zero delay goes to the immediate queue and runs at the next Update.
                RunOnUnity(action, 0f);
            }
            /// <summary>
            /// 线程在最后调用，主线程调用
            /// </summary>
            /// <param name="action"></param>
            public static void RunOnUnity(Action action, float time)
            {
                // Any nonzero delay goes to the delayed list at the next Update, since Time.time
                // can be read on the main thread alone; added there at Time.time 10.0 with time
                // 2.5, the item is due at 12.5 and runs at the first Update where Time.time is at
                // least 12.5.
                if (time != 0)
                {
                    RunOnUnity(() =>
                    {
                        lock (m_Instance.m_Delayed)
                        {
                            m_Instance.m_Delayed.Add(new DelayedQueueItem { time = Time.time + time, action = action });
                        }
                    });
                }
                else
                {
                    try
                    {
                        lock (m_Instance.m_Actions)
                        {
                            m_Instance.m_Actions.Add(action);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            /// <summary>
            /// 线程在最后调用，异步调用
            /// </summary>
            /// <param name="action"></param>
            /// <returns></returns>
            public static Thread RunAsync(Action action)
            {
                // Blocks the caller, sleeping one millisecond at a time, while eight items are
                // already running; the slot is taken and checked in one step, so callers on
                // several threads cannot all pass at once.
                while (Interlocked.Increment(ref m_NumThreads) > maxThreads)
                {
                    Interlocked.Decrement(ref m_NumThreads);
                    Thread.Sleep(1);
                }
                ThreadPool.QueueUserWorkItem(RunAction, action);
                // The result is always null; no thread handle is given back.
                return null;
            }

            public static void Init()
            {
                // Repeat calls do nothing, and outside play mode no object is created.
                if (m_Initialized)
                {
                    return;
                }

                if (!Application.isPlaying)
                {
                    return;
                }

                m_Initialized = true;
                var g = new GameObject("Loom");
                // Hidden from the hierarchy, never saved, and kept across scene loads.
                g.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(g);
                m_Instance = g.AddComponent<Loom>();
            }

            private static void RunAction(object action)
            {
                // Exceptions from background actions are swallowed; the finally block still frees
                // the slot, so a failing action does not lower the limit.
                try
                {
                    ((Action)action)();
                }
                catch
                {
                }
                finally
                {
                    Interlocked.Decrement(ref m_NumThreads);
                }
            }


            void Awake()
            {
                m_Instance = this;
                m_Initialized = true;
            }

            void Update()
            {
                // The queue is copied and cleared under the lock, and the actions run after it is
                // released, so an action that calls RunOnUnity neither blocks nor changes the list
                // being walked; such new work runs next frame.
                lock (m_Actions)
                {
                    m_CurrentActions.Clear();
                    m_CurrentActions.AddRange(m_Actions);
                    m_Actions.Clear();
                }
                foreach (var a in m_CurrentActions)
                {
                    a();
                }
                lock (m_Delayed)
                {
                    m_CurrentDelayed.Clear();
                    // Selects only the items already due; Remove then matches each struct by its
                    // time and action fields.
                    m_CurrentDelayed.AddRange(m_Delayed.Where(d => d.time <= Time.time));
                    foreach (var item in m_CurrentDelayed)
                        m_Delayed.Remove(item);
                }
                foreach (var delayed in m_CurrentDelayed)
                {
                    delayed.action();
                }
            }

            /// <summary>
            /// Only clears the static reference; m_Initialized stays true, so a later Init does not
            /// create a new instance.
            /// </summary>
            void OnDisable()
            {
                if (m_Instance == this)
                {
                    m_Instance = null;
                }
            }
        }
    }
}
