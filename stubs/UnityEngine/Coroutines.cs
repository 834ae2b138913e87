// Stand-in for coroutines: Coroutine, WaitForSeconds, WaitUntil, CustomYieldInstruction; resumed after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The coroutine waits while keepWaiting is true, checked from the next frame on.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>
    /// This class has an implicit public constructor, so new Coroutine() compiles here; Unity's
    /// constructor is not public.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> all = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float resumeAt;
        int lastFrame;
        internal bool done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            all.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            done = true;
            all.Remove(this);
        }

        internal static void ResumeAll()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner)) { c.Stop(); continue; }
                if (c.lastFrame >= World.frame) continue;
                bool ready;
                if (c.wait is WaitForSeconds) ready = Time.time >= c.resumeAt - 1e-4f;
                else if (c.wait is Coroutine co) ready = co.done;
                else if (c.wait is CustomYieldInstruction cy) ready = !cy.keepWaiting;
                else ready = true;
                if (ready) c.Step();
            }
        }

        void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Engine.LogException(owner.GetType().Name + "." + RoutineName(root), e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                // A wait is first checked on the next frame, after Update, even when already over.
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                wait = y;
                if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
                lastFrame = World.frame;
                return;
            }
        }

        static string RoutineName(IEnumerator e)
        {
            var n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }
    }
}
