// Stand-in for Unity's engine (not rebuilt here): UnityEvent and UnityAction (with or without an argument).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>What every UnityEvent is: Instantiate gives each copy its own, without the listeners added by code.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Listeners added by code are not copied by Instantiate, as in Unity.
        [NonSerialized] private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        /// <summary>Removes every listener that is that call, as Unity does.</summary>
        public void RemoveListener(UnityAction call)
        {
            mListeners.RemoveAll(pListener => pListener == call);
        }

        /// <summary>
        /// Calls only listeners added by code; Unity also calls those set in the inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction lListener in mListeners.ToArray())
            {
                lListener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            mListeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> lListener in mListeners.ToArray())
            {
                lListener(arg0);
            }
        }
    }
}
