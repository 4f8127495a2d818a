// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal bool m_Done;
        object m_Wait;
        int m_WaitFrame, m_EofFrame = -1;
        double m_WaitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }

        internal void Stop() { m_Done = true; }

        internal void Advance()
        {
            bool more;
            try { more = m_Routine.MoveNext(); }
            catch (Exception e) { m_Done = true; Debug.LogException(e); return; }
            if (m_Done) return;
            if (!more) { m_Done = true; return; }
            object y = m_Routine.Current;
            m_WaitFrame = Time.frameCount;
            m_EofFrame = -1;
            if (y is WaitForSeconds w) m_WaitUntil = Time.s_Time + w.m_Seconds;
            else if (y is WaitForEndOfFrame) m_EofFrame = EngineLoop.s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction)) y = m_Owner.StartCoroutine(e);
            m_Wait = y;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_EofFrame >= 0) return endOfFrame && Time.frameCount >= m_EofFrame;
            if (endOfFrame) return false;
            switch (m_Wait)
            {
                case Coroutine c: return c.m_Done;
                case AsyncOperation a: return a.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case WaitForSeconds _: return Time.frameCount > m_WaitFrame && Time.s_Time >= m_WaitUntil;
                default: return Time.frameCount > m_WaitFrame;
            }
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public partial class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has progress, allowSceneActivation and a completed event;
        /// here only isDone exists, set through Finish.
        /// </summary>
        public bool isDone { get; internal set; }
        internal void Finish() { isDone = true; }
    }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
}
