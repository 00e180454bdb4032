// Stand-in for Unity's engine (not rebuilt here): the player loop (frames at a fixed time step), Time and the scene's objects.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Game time of one frame: every run is the same.</summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> mRoots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> mBehaviours = new List<MonoBehaviour>();
        private static readonly List<Object> mDestroyQueue = new List<Object>();

        /// <summary>Runs one frame: Start, input events, Update, coroutines, LateUpdate, destroys, end-of-frame coroutines.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // Game time here is the frame count times the fixed step, so after 30 frames it is
            // exactly 1.0, while Unity advances Time.time by the measured real frame time, scaled
            // by timeScale.
            Time.time = (float)(Time.frameCount * (double)FrameTime);
            Time.deltaTime = FrameTime;
            RunStarts();
            PointerInput.Process();
            // No FixedUpdate is ever sent, unlike Unity, which calls it on its own fixed time step
            // before Update.
            SendToAll("Update");
            Coroutine.ResumeAll(false);
            SendToAll("LateUpdate");
            ProcessDestroys();
            Coroutine.ResumeAll(true);
            ProcessDestroys();
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            int lFrames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < lFrames; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys every object of the scene now and sets time, input and loaded resources back to the start.</summary>
        public static void Reset()
        {
            foreach (GameObject lRoot in mRoots.ToArray())
            {
                DestroyNow(lRoot);
            }
            mRoots.Clear();
            mBehaviours.Clear();
            mDestroyQueue.Clear();
            Coroutine.mRunning.Clear();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = FrameTime;
            Input.Clear();
            PointerInput.Reset();
            Resources.mLoaded.Clear();
        }

        private static void RunStarts()
        {
            bool lStarted = true;
            while (lStarted)
            {
                lStarted = false;
                foreach (MonoBehaviour lBehaviour in mBehaviours.ToArray())
                {
                    if (!lBehaviour.mStarted && lBehaviour.mAwoken && lBehaviour.isActiveAndEnabled)
                    {
                        lBehaviour.mStarted = true;
                        lStarted = true;
                        if (lBehaviour.Send("Start") is System.Collections.IEnumerator lRoutine)
                        {
                            lBehaviour.StartCoroutine(lRoutine);
                        }
                    }
                }
            }
        }

        private static void SendToAll(string pMessage)
        {
            foreach (MonoBehaviour lBehaviour in mBehaviours.ToArray())
            {
                if (lBehaviour.mStarted && lBehaviour.isActiveAndEnabled)
                {
                    lBehaviour.Send(pMessage);
                }
            }
        }

        internal static void OnActiveChanged(GameObject pObject, bool pWasActive)
        {
            bool lIsActive = pObject.activeInHierarchy;
            if (pObject.mIsAsset || pObject.mDestroyed || lIsActive == pWasActive)
            {
                return;
            }
            if (lIsActive)
            {
                Activate(pObject);
            }
            else
            {
                Deactivate(pObject);
            }
        }

        /// <summary>Awake (first time) and OnEnable on an object that became active, then on its active children.</summary>
        internal static void Activate(GameObject pObject)
        {
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                if (lComponent is MonoBehaviour lBehaviour && pObject.activeInHierarchy)
                {
                    lBehaviour.Activate();
                }
            }
            foreach (Transform lChild in pObject.mTransform.mChildren.ToArray())
            {
                if (lChild.mGameObject.mActiveSelf && pObject.activeInHierarchy)
                {
                    Activate(lChild.mGameObject);
                }
            }
        }

        private static void Deactivate(GameObject pObject)
        {
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                if (lComponent is MonoBehaviour lBehaviour)
                {
                    lBehaviour.Deactivate();
                }
            }
            foreach (Transform lChild in pObject.mTransform.mChildren.ToArray())
            {
                if (lChild.mGameObject.mActiveSelf)
                {
                    Deactivate(lChild.mGameObject);
                }
            }
        }

        internal static void QueueDestroy(Object pObject)
        {
            if (pObject == null || pObject.mDestroyQueued)
            {
                return;
            }
            if (pObject is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            pObject.mDestroyQueued = true;
            mDestroyQueue.Add(pObject);
        }

        private static void ProcessDestroys()
        {
            while (mDestroyQueue.Count > 0)
            {
                Object lObject = mDestroyQueue[0];
                mDestroyQueue.RemoveAt(0);
                DestroyNow(lObject);
            }
            mBehaviours.RemoveAll(pBehaviour => pBehaviour.mDestroyed);
        }

        internal static void DestroyNow(Object pObject)
        {
            if (pObject.mDestroyed)
            {
                return;
            }
            if (pObject is GameObject lObject)
            {
                if (!lObject.mIsAsset && lObject.activeInHierarchy)
                {
                    Deactivate(lObject);
                }
                SendDestroy(lObject);
                if (lObject.mTransform.mParent != null)
                {
                    lObject.mTransform.mParent.mChildren.Remove(lObject.mTransform);
                }
                else
                {
                    mRoots.Remove(lObject);
                }
                MarkDestroyed(lObject);
            }
            else if (pObject is Component lComponent)
            {
                if (lComponent is MonoBehaviour lBehaviour)
                {
                    lBehaviour.Deactivate();
                    if (lBehaviour.mAwoken)
                    {
                        lBehaviour.Send("OnDestroy");
                    }
                }
                lComponent.mGameObject.mComponents.Remove(lComponent);
                lComponent.mDestroyed = true;
            }
            else
            {
                pObject.mDestroyed = true;
            }
        }

        private static void SendDestroy(GameObject pObject)
        {
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                if (lComponent is MonoBehaviour lBehaviour && lBehaviour.mAwoken)
                {
                    lBehaviour.StopAllCoroutines();
                    lBehaviour.Send("OnDestroy");
                }
            }
            foreach (Transform lChild in pObject.mTransform.mChildren.ToArray())
            {
                SendDestroy(lChild.mGameObject);
            }
        }

        private static void MarkDestroyed(GameObject pObject)
        {
            pObject.mDestroyed = true;
            foreach (Component lComponent in pObject.mComponents)
            {
                lComponent.mDestroyed = true;
                if (lComponent is MonoBehaviour lBehaviour)
                {
                    lBehaviour.StopAllCoroutines();
                }
            }
            foreach (Transform lChild in pObject.mTransform.mChildren)
            {
                MarkDestroyed(lChild.mGameObject);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = PlayerLoop.FrameTime;
        /// <summary>Unity smooths the frame time; here every frame takes the same step.</summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; internal set; }
    }
}
