using System.Collections;
using System.Collections.Generic;
using VELNELIA.VALDEZO.Internal;
using UnityEngine;

namespace VELNELIA.VALDEZO {
	public sealed class UCoroutine {

		bool m_IsRunning;
		Coroutine m_Cor;

		/// <summary>
		/// Every routine started through Start is tracked here so StopAll can stop it.
		/// </summary>
		static List<Coroutine> m_CorList = new List<Coroutine>();

        /// <summary>
        /// 开始协同操作
        /// </summary>
        /// <param name="routine"></param>
        /// <returns></returns>
        public static Coroutine Start(IEnumerator routine) {
            // Depends on the shared UCoroutineScript instance; every routine runs on that object.
            var cor = UCoroutineScript.instance.StartCoroutine(routine);
			m_CorList.Add(cor);
			return cor;
        }

		/// <summary>
		/// 停止协同操作
		/// </summary>
		/// <param name="routine"></param>
		public static void Stop(Coroutine routine) {
			if (routine == null) return;
			if (m_CorList.Contains(routine)) m_CorList.Remove(routine);
			UCoroutineScript.instance.StopCoroutine(routine);
		}

        /// <summary>
        /// 停止所有协同操作
        /// </summary>
        public static void StopAll() {
            new List<Coroutine>(m_CorList).ForEach(cor=>Stop(cor));
            m_CorList.Clear();
            UCoroutineScript.instance.StopAllCoroutines();
        }

        List<CoroutineCallback> m_List = new List<CoroutineCallback>();

        /// <summary>
        /// 协同操作是否正在运行
        /// </summary>
        // A loop that Stop or StopAll has halted is no longer tracked, so it does not count as
        // running; m_Cor is null only while a new loop takes its first step.
        public bool isRunning { get { return m_IsRunning && (m_Cor == null || m_CorList.Contains(m_Cor)); } }

        /// <summary>
        /// 当前协同
        /// </summary>
        public CoroutineCallback current {get;private set;}

        /// <summary>
        /// 将该协同操作添加至顺序执行
        /// </summary>
        /// <param name="routine"></param>
        public void Add(CoroutineCallback routine) {
            m_List.Add(routine);
            if (!isRunning) {
                m_Cor = null;
                m_Cor = Start(Update());
            }
        }

        /// <summary>
        /// 将该协同操作优先执行
        /// </summary>
        public void Priority(CoroutineCallback routine) {
            // A routine already queued moves to the front, so it stays in the queue once.
            var index = m_List.IndexOf(routine);
            if (index != -1) {
                m_List.RemoveAt(index);
            }
            m_List.Insert(0, routine);
            if (!isRunning) {
                m_Cor = null;
                m_Cor = Start(Update());
            }
        }

        /// <summary>
        /// Runs the queue one routine at a time, in order; each routine must finish before the next
        /// one starts.
        /// </summary>
        System.Collections.IEnumerator Update() {
            // Set on the first step of the routine, so a second Add in the same frame can see it
            // as running and does not start a second loop.
            m_IsRunning = true;
            while (m_List.Count > 0) {
                current = m_List[0];
				m_List.RemoveAt(0);
                // Waiting on the started coroutine pauses the loop until current() completes.
                yield return Start(current());
                current = null;
            }
            m_IsRunning = false;
        }
	}
}
