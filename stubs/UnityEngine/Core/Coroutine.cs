// Stand-in for Unity's coroutine handle and yield instructions (UnityEngine), for running the scripts outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;

        public virtual bool isDone
        {
            get { return m_Done; }
        }

        /// <summary>
        /// This is only 0 before SetDone and 1 after, whereas Unity reports intermediate progress
        /// while an operation runs.
        /// </summary>
        public virtual float progress
        {
            get { return m_Done ? 1f : 0f; }
        }

        internal void SetDone()
        {
            m_Done = true;
        }
    }
}
