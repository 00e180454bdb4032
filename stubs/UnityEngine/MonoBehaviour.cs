// Stand-in for Unity's engine (not rebuilt here): MonoBehaviour, its messages (found by reflection) and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> mMessages = new Dictionary<(Type, string), MethodInfo>();

        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnableSent;
        [NonSerialized] internal bool mStarted;

        /// <summary>Runs the routine up to its first yield now, then once a frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine lCoroutine = new Coroutine(this, routine);
            Coroutine.mRunning.Add(lCoroutine);
            lCoroutine.Advance();
            return lCoroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine lCoroutine in Coroutine.mRunning)
            {
                if (lCoroutine.mOwner == this && lCoroutine.mRoutine == routine)
                {
                    lCoroutine.mDone = true;
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.mOwner == this)
            {
                routine.mDone = true;
            }
        }

        /// <summary>Logs the message, as Debug.Log.</summary>
        public static void print(object message)
        {
            Debug.Log(message);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine lCoroutine in Coroutine.mRunning)
            {
                if (lCoroutine.mOwner == this)
                {
                    lCoroutine.mDone = true;
                }
            }
        }

        /// <summary>The object became active in the hierarchy (or the component was added to an active one).</summary>
        internal void Activate()
        {
            if (!mAwoken)
            {
                mAwoken = true;
                Send("Awake");
                if (mDestroyed || !mGameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (mEnabled && !mEnableSent)
            {
                mEnableSent = true;
                Send("OnEnable");
            }
        }

        /// <summary>The object became inactive in the hierarchy: its coroutines stop.</summary>
        internal void Deactivate()
        {
            StopAllCoroutines();
            Disable();
        }

        internal void Disable()
        {
            if (mEnableSent)
            {
                mEnableSent = false;
                Send("OnDisable");
            }
        }

        internal override void OnEnabledChanged()
        {
            if (mGameObject.mIsAsset || mDestroyed || !mGameObject.activeInHierarchy)
            {
                return;
            }
            if (mEnabled)
            {
                Activate();
            }
            else
            {
                Disable();
            }
        }

        /// <summary>Calls the message method if the class (or a base class) declares one; exceptions are logged.</summary>
        internal object Send(string pMessage)
        {
            MethodInfo lMethod = FindMessage(GetType(), pMessage);
            if (lMethod == null)
            {
                return null;
            }
            try
            {
                return lMethod.Invoke(this, null);
            }
            catch (TargetInvocationException lException)
            {
                Debug.LogException(lException.InnerException);
                return null;
            }
        }

        internal bool HasMessage(string pMessage)
        {
            return FindMessage(GetType(), pMessage) != null;
        }

        private static MethodInfo FindMessage(Type pType, string pMessage)
        {
            if (!mMessages.TryGetValue((pType, pMessage), out MethodInfo lMethod))
            {
                for (Type lType = pType; lMethod == null && lType != typeof(MonoBehaviour); lType = lType.BaseType)
                {
                    // Only parameterless methods are found (Type.EmptyTypes), so in this stub a
                    // message that takes an argument, such as OnApplicationPause(bool), is never
                    // found or sent, unlike Unity, which also calls message methods with
                    // parameters.
                    lMethod = lType.GetMethod(pMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                mMessages[(pType, pMessage)] = lMethod;
            }
            return lMethod;
        }
    }
}
