// Stand-in for Unity's engine (not rebuilt here): Coroutine and the yield instructions, resumed by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        private enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine
        }

        internal static readonly List<Coroutine> mRunning = new List<Coroutine>();
        private static bool mInEndOfFrame;

        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal bool mDone;
        // Nested IEnumerators run on a stack: the parent resumes when the child ends.
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private Wait mWait;
        private int mResumeFrame;
        private float mResumeTime;
        private Coroutine mWaitedCoroutine;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            mOwner = pOwner;
            mRoutine = pRoutine ?? throw new ArgumentNullException("routine");
            mStack.Push(pRoutine);
        }

        /// <summary>Runs the routine until its next wait.</summary>
        internal void Advance()
        {
            while (!mDone)
            {
                if (mStack.Count == 0)
                {
                    mDone = true;
                    // Those that wait for this one go on at once, as in Unity.
                    foreach (Coroutine lWaiting in mRunning.ToArray())
                    {
                        if (!lWaiting.mDone && lWaiting.mWait == Wait.Coroutine && lWaiting.mWaitedCoroutine == this)
                        {
                            lWaiting.Advance();
                        }
                    }
                    return;
                }
                IEnumerator lTop = mStack.Peek();
                bool lMore;
                try
                {
                    lMore = lTop.MoveNext();
                }
                catch (Exception lException)
                {
                    Debug.LogException(lException);
                    mDone = true;
                    return;
                }
                if (!lMore)
                {
                    mStack.Pop();
                    continue;
                }
                object lYielded = lTop.Current;
                if (lYielded is IEnumerator lNested)
                {
                    mStack.Push(lNested);
                    continue;
                }
                mResumeFrame = Time.frameCount + 1;
                if (lYielded is WaitForSeconds lSeconds)
                {
                    mWait = Wait.Seconds;
                    mResumeTime = Time.time + lSeconds.mSeconds;
                }
                else if (lYielded is WaitForEndOfFrame)
                {
                    mWait = Wait.EndOfFrame;
                    mResumeFrame = mInEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                else if (lYielded is Coroutine lCoroutine)
                {
                    mWait = Wait.Coroutine;
                    mWaitedCoroutine = lCoroutine;
                }
                else
                {
                    mWait = Wait.NextFrame;
                }
                return;
            }
        }

        private bool IsReady(bool pEndOfFrame)
        {
            switch (mWait)
            {
                case Wait.Seconds:
                    // Unity resumes once the game time reaches the target. Here the wait may end
                    // up to 1e-4 s early, and never in the frame in which it began:
                    // WaitForSeconds(0.5) started at time 2.0 resumes in the first later frame
                    // whose Time.time is at least 2.4999.
                    return !pEndOfFrame && Time.frameCount >= mResumeFrame && Time.time >= mResumeTime - 1e-4f;
                case Wait.EndOfFrame:
                    return pEndOfFrame && Time.frameCount >= mResumeFrame;
                case Wait.Coroutine:
                    return !pEndOfFrame && mWaitedCoroutine.mDone;
                default:
                    return !pEndOfFrame && Time.frameCount >= mResumeFrame;
            }
        }

        /// <summary>Resumes the waiting coroutines: after Update, or at the end of the frame.</summary>
        internal static void ResumeAll(bool pEndOfFrame)
        {
            mInEndOfFrame = pEndOfFrame;
            foreach (Coroutine lCoroutine in mRunning.ToArray())
            {
                if (!lCoroutine.mDone && lCoroutine.IsReady(pEndOfFrame))
                {
                    lCoroutine.Advance();
                }
            }
            mRunning.RemoveAll(pCoroutine => pCoroutine.mDone);
            mInEndOfFrame = false;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>Unity resumes after the next physics step; here, at the next frame.</summary>
    public sealed class WaitForFixedUpdate
    {
    }
}
