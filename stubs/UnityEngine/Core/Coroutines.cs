// Stand-in for Unity's coroutine scheduler and yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame,
// WaitWhile, CustomYieldInstruction. A yielded IEnumerator or Coroutine runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Start runs a coroutine at once up to its first wait. Resume steps the IEnumerator on top of
    /// the coroutine's stack, pushing a yielded IEnumerator and popping finished ones, and records
    /// what it waits for. Tick is called by Engine.Frame after Update and again at end of frame,
    /// and resumes the coroutines that are due. Next-frame and timed waits resume only in a later
    /// frame than their last step. A coroutine that yields a Coroutine is resumed by Finish when
    /// that one ends.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal int wait;             // Coroutines.Ready, NextFrame, Seconds, EndOfFrame, Nested
        internal int stepFrame;
        internal double resumeTime;
        internal Coroutine waitFor;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Unity's CustomYieldInstruction is an IEnumerator: the scheduler polls MoveNext (= keepWaiting) once per frame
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
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    internal static class Coroutines
    {
        private const int Ready = 0, NextFrame = 1, Seconds = 2, EndOfFrame = 3, Nested = 4;
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            running.Add(c);
            Resume(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            int steps = 0;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c, true);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                c.stepFrame = Time.frameCount;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c, true);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                // Unity hangs on a coroutine that never waits; this gives up after 100000 steps
                // and waits for the next frame.
                if (++steps > 100000)
                {
                    Debug.LogError("A coroutine of " + c.owner.name + " keeps going without waiting; it waits for the next frame.");
                    c.wait = NextFrame;
                    return;
                }
                if (yielded is WaitForSeconds w)
                {
                    c.wait = Seconds;
                    c.resumeTime = Time.timeValue + w.seconds;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    c.wait = EndOfFrame;
                    return;
                }
                if (yielded is Coroutine child)
                {
                    if (child.done)
                    {
                        continue;
                    }
                    c.wait = Nested;
                    c.waitFor = child;
                    child.waiters.Add(c);
                    return;
                }
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = NextFrame;
                return;
            }
        }

        // A coroutine that ends (or fails) resumes the coroutines that yielded it; a stopped one does not
        private static void Finish(Coroutine c, bool resumeWaiters)
        {
            c.done = true;
            running.Remove(c);
            if (!resumeWaiters)
            {
                return;
            }
            foreach (Coroutine waiter in c.waiters.ToArray())
            {
                if (!waiter.done && waiter.wait == Nested && waiter.waitFor == c)
                {
                    waiter.wait = Ready;
                    waiter.waitFor = null;
                    Resume(waiter);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == (object)owner && !c.done && match(c))
                {
                    Finish(c, false);
                }
            }
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                bool ready = endOfFrame ? c.wait == EndOfFrame
                    : Time.frameCount > c.stepFrame && (c.wait == NextFrame || (c.wait == Seconds && Time.timeValue + 1e-6 >= c.resumeTime));
                if (ready)
                {
                    c.wait = Ready;
                    Resume(c);
                }
            }
        }

        internal static void Clear()
        {
            running.ForEach(c => c.done = true);
            running.Clear();
        }
    }
}
