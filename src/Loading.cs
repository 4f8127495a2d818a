/*
 * Queues coroutine load steps and runs them one by one in a single runner, with UI input and
 * controls locked while it runs. Load adds a step and starts the runner only when none is active.
 * The runner fires loadStartEvent, awaits each queued step, clears the queue and fires
 * loadEndEvent. It starts over if new steps arrived, then unloads unused assets, collects garbage
 * and restores controls and the event system.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace VELNELIA.VALDEZO
{
    public static class Loading
    {
        /// <summary>
        /// 是否正在载入
        /// </summary>
        static bool m_IsLoading = false;

        /// <summary>
        /// 载入列表
        /// </summary>
        static List<CoroutineCallback> m_List = new List<CoroutineCallback>();

        /// <summary>
        /// 是否正在载入
        /// </summary>
        public static bool isLoading
        {
            get
            {
                return m_IsLoading;
            }
        }

        /// <summary>
        /// 开始载入
        /// </summary>
        /// <param name="loadEvent"></param>
        public static void Load(CoroutineCallback loadEvent)
        {
            // A step added during a run joins the same list; the loop below reads Count on every
            // pass, so it still runs in that pass.
            m_List.Add(loadEvent);

            if (!m_IsLoading)
            {
                // The flag is set by the runner itself, not here.
                UCoroutine.Start(Internal_Load());
            }
        }

        /// <summary>
        /// 内部载入
        /// </summary>
        /// <returns></returns>
        static IEnumerator Internal_Load()
        {
            // The event system is captured once, so the same instance that was disabled is enabled
            // again at the end.
            UnityEngine.EventSystems.EventSystem es = UnityEngine.EventSystems.EventSystem.current;

            if (es != null)
            {
                es.enabled = false;
            }

            UControls.canCtrl = false;
            m_IsLoading = true;

        run:
            //开始载入事件
            if (loadStartEvent != null)
            {
                yield return UCoroutine.Start(UTools.Execute(loadStartEvent));
            }

            for (int i = 0; i < m_List.Count; i++)
            {
                yield return UCoroutine.Start(m_List[i]());
                // Each step is awaited in full, followed by an end-of-frame wait before the next
                // one.
                yield return new WaitForEndOfFrame();
            }

            m_List.Clear();

            //载入完毕事件
            if (loadEndEvent != null)
            {
                yield return UCoroutine.Start(UTools.Execute(loadEndEvent));
            }

            // Steps added during loadEndEvent, or while unused assets unload, are run by this same
            // run from its start event, before the flag clears and controls unlock.
            if (m_List.Count > 0)
            {
                goto run;
            }

            yield return Resources.UnloadUnusedAssets();

            if (m_List.Count > 0)
            {
                goto run;
            }

            System.GC.Collect();

            m_IsLoading = false;

            // In remote start mode, control returns only for the PropertyConsultant user type; in
            // other modes it always returns.
            if (Manager.startMode == StartMode.Remote)
            {
                UControls.canCtrl = Manager.userType == UserType.PropertyConsultant;
            }
            else
            {
                UControls.canCtrl = true;
            }

            if (es != null)
            {
                es.enabled = true;
            }
        }

        public static CoroutineCallback loadStartEvent;
        public static CoroutineCallback loadEndEvent;

        /// <summary>
        /// 清理
        /// </summary>
        internal static void Clear()
        {
            // Only the flag and queue are reset, so the next Load starts a new runner.
            m_IsLoading = false;
            m_List.Clear();
        }
    }
}
