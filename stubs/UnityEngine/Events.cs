// Stand-in for Unity's engine (not rebuilt here): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // Listeners added by code are not copied by Instantiate, as in Unity.
        [NonSerialized] private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction lListener in mListeners.ToArray())
            {
                lListener();
            }
        }
    }
}
