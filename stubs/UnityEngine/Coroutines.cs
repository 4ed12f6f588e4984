// Stand-in for Unity coroutines (Unity engine): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitUntil/WaitWhile, WaitForSecondsRealtime, CustomYieldInstruction, AsyncOperation; run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always reports finished, with progress 1. Unity's AsyncOperation reports loading
        /// progress and is done only when the operation completes.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Realtime + waitTime;
                bool wait = Time.s_Realtime + Engine.Eps < m_Until;
                if (!wait) m_Until = -1;
                return wait;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Kind { NextFrame, Seconds, EndOfFrame, Child }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal Kind m_Kind;
        internal double m_Until;
        internal int m_Frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }
    }

    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = Add(owner, routine, methodName);
            Step(co);
            return co;
        }

        static Coroutine Add(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            owner.m_Coroutines.Add(co);
            s_All.Add(co);
            return co;
        }

        // Runs the routine up to its next yield and notes what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception ex) { Engine.LogException(ex); more = false; }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                object y = co.m_Routine.Current;
                co.m_Frame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    co.m_Kind = Coroutine.Kind.Seconds;
                    co.m_Until = Time.s_Time + w.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame) { co.m_Kind = Coroutine.Kind.EndOfFrame; return; }
                if (y is Coroutine c)
                {
                    if (c.m_Done) continue;
                    co.m_Kind = Coroutine.Kind.Child;
                    c.m_Waiters.Add(co);
                    return;
                }
                if (y is IEnumerator e)
                {
                    Coroutine child = Add(co.m_Owner, e, null);
                    Step(child);
                    if (child.m_Done) continue;
                    co.m_Kind = Coroutine.Kind.Child;
                    child.m_Waiters.Add(co);
                    return;
                }
                co.m_Kind = Coroutine.Kind.NextFrame;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            Remove(co);
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_Done) Step(w);
        }

        static void Remove(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            s_All.Remove(co);
        }

        internal static void Stop(Coroutine co) { if (!co.m_Done) Remove(co); }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner.m_Coroutines.ToArray()) Remove(co);
        }

        internal static void Clear() { s_All.Clear(); }

        // After Update: those waiting a frame or for seconds.
        internal static void Tick()
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done || co.m_Frame >= Time.frameCount) continue;
                if (co.m_Owner.m_Destroyed) { Remove(co); continue; }
                if (co.m_Kind == Coroutine.Kind.NextFrame || (co.m_Kind == Coroutine.Kind.Seconds && Time.s_Time + Engine.Eps >= co.m_Until))
                    Step(co);
            }
        }

        // After LateUpdate and Invoke timers: those waiting for the end of the frame.
        internal static void EndOfFrame()
        {
            foreach (Coroutine co in s_All.ToArray())
                if (!co.m_Done && co.m_Kind == Coroutine.Kind.EndOfFrame) Step(co);
        }
    }
}
