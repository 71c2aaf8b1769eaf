// Stand-in for Unity's coroutine scheduler and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
        }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.methodName = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == (object)owner && !co.finished && match(co))
                    Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            co.stack.Clear();
            coroutines.Remove(co);
            foreach (Coroutine waiter in coroutines.ToArray())
                if (waiter.waitingOn == co && !waiter.finished)
                    Advance(waiter);
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    WriteLog(LogType.Exception, e);
                    Finish(co);
                    return;
                }
                if (co.finished)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null && other.finished)
                    continue;
                co.waitingOn = current;
                co.yieldFrame = Time.frameCount;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null)
                    co.resumeTime = Time.time + wait.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitingOn;
            if (co.yieldFrame >= Time.frameCount)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= co.resumeTime;
            if (w is Coroutine)
                return ((Coroutine)w).finished;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            // Any other yield value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
            // like null on the next frame's coroutine pass, unlike Unity, where WaitForEndOfFrame
            // resumes at the end of the same frame and WaitForFixedUpdate after the next physics
            // step.
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished)
                    continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co))
                    Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            Invocation inv = new Invocation();
            inv.owner = owner;
            inv.methodName = methodName;
            inv.time = Time.time + time;
            invocations.Add(inv);
        }

        static void CancelInvokes(MonoBehaviour owner)
        {
            invocations.RemoveAll(i => i.owner == (object)owner);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invocations.ToArray())
            {
                if (!invocations.Contains(inv) || Time.time < inv.time)
                    continue;
                if (inv.owner == null)
                {
                    invocations.Remove(inv);
                    continue;
                }
                invocations.Remove(inv);
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.methodName, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
                else
                    Invoke(inv.owner, m, null);
            }
        }
    }
}
