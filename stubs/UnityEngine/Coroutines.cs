// Stand-in for Unity's coroutine and yield types (Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation, ResourceRequest), resumed by the Host's frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// While an operation is not done, progress here stays at a fixed 0.9, whereas Unity's
        /// AsyncOperation reports it rising from 0 as the load goes on. In both, a finished
        /// operation gives 1.
        /// </summary>
        public float progress => isDone ? 1f : 0.9f;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// One running routine of a MonoBehaviour. It runs at once up to its first yield, then
    /// resumes in the frame loop when what it yielded is over.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        internal bool m_done;
        internal bool m_endOfFrame;
        int m_frame;
        internal long m_tick;
        double m_resumeAt;
        Func<bool> m_ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        internal void Advance()
        {
            if (m_done)
                return;
            bool more;
            try
            {
                more = m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || m_done)
            {
                Stop();
                return;
            }
            object y = m_routine.Current;
            m_frame = Host.s_frame;
            m_tick = Host.s_tick++;
            m_resumeAt = 0;
            m_endOfFrame = false;
            m_ready = null;
            switch (y)
            {
                case WaitForSeconds w:
                    m_resumeAt = Host.s_time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    m_endOfFrame = true;
                    break;
                case Coroutine c:
                    m_ready = () => c.m_done;
                    break;
                case AsyncOperation op:
                    m_ready = () => op.isDone;
                    break;
                case CustomYieldInstruction ci:
                    m_ready = () => !ci.keepWaiting;
                    break;
                case IEnumerator e:
                    Coroutine nested = Host.StartCoroutine(m_owner, e);
                    m_ready = () => nested == null || nested.m_done;
                    break;
            }
        }

        internal bool ReadyInUpdate()
        {
            return !m_done && !m_endOfFrame && Host.s_frame > m_frame && Host.s_time >= m_resumeAt - 1e-6 && (m_ready == null || m_ready());
        }
    }
}
