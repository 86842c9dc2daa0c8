// Stand-in for the engine's coroutine and Invoke runner: resumes coroutines and calls invoked methods each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<Coroutine, string> names = new Dictionary<Coroutine, string>();

        class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public int frame; }

        internal static void Reset() { running.Clear(); invokes.Clear(); names.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name = null)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            if (!World.Runs(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            if (name != null) names[co] = name;
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); ResumeWaiting(co); }
                    continue;
                }
                object y = top.Current;
                co.resumeFrame = Time.frameCount + 1;
                if (y is CustomYieldInstruction) { co.waitingOn = y; return; }
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done) continue;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                co.waitingOn = y;
                return;
            }
        }

        // A coroutine that waited on one that just ended goes on in the same frame.
        static void ResumeWaiting(Coroutine ended)
        {
            foreach (Coroutine co in running.Where(c => c.waitingOn == ended && Time.frameCount >= c.resumeFrame).ToArray()) Step(co);
        }

        static void Finish(Coroutine co) { co.done = true; running.Remove(co); names.Remove(co); }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.resumeFrame) return false;
            switch (co.waitingOn)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction wait: return !wait.keepWaiting;
                default: return true;
            }
        }

        // After Update: coroutines whose wait is over resume, then due Invokes run.
        internal static void RunFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !World.Runs(co.owner.gameObject)) { Finish(co); continue; }
                if (Ready(co)) Step(co);
            }
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.frame >= Time.frameCount || inv.at > Time.time) continue;
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (inv.rate < 0f) invokes.Remove(inv);
                else inv.at += inv.rate;
                World.CallNamed(inv.owner, inv.method, null);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in running.Where(c => c.waitingOn is WaitForEndOfFrame).ToArray())
                if (!co.done && co.owner && World.Runs(co.owner.gameObject)) Step(co);
        }

        internal static void Stop(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner).ToArray()) Finish(co);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            if (World.FindMethod(owner.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate, frame = Time.frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }
    }
}
