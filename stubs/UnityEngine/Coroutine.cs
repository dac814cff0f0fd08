// Stand-in for Unity's Coroutine: an IEnumerator run by the frame loop, with nested IEnumerators
// run to their end before the outer one goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int resumeFrame;
        private float resumeTime;
        private Func<bool> waitUntil;

        internal bool Done { get; private set; }

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
        }

        internal bool Ready => !Done && Player.frameCount >= resumeFrame && Time.time >= resumeTime && (waitUntil == null || waitUntil());

        internal void Advance()
        {
            waitUntil = null;
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Done = true;
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        resumeTime = Time.time + wait.seconds;
                        resumeFrame = Player.frameCount + 1;
                        return;
                    case Coroutine other:
                        waitUntil = () => other.Done;
                        return;
                    case AsyncOperation operation:
                        waitUntil = () => operation.isDone;
                        return;
                    default:
                        resumeFrame = Player.frameCount + 1;
                        return;
                }
            }
        }
    }
}
