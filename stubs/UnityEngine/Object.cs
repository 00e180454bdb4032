// Stand-in for Unity's engine (not rebuilt here): Object, its "destroyed equals null" semantics, Destroy and Instantiate.
using System;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string mName = "";
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] internal bool mDestroyQueued;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return mName;
        }

        internal virtual void SetName(string pName)
        {
            mName = pName;
        }

        private static bool IsNull(Object pObject)
        {
            return (object)pObject == null || pObject.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool lXNull = IsNull(x);
            bool lYNull = IsNull(y);
            if (lXNull || lYNull)
            {
                return lXNull && lYNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return mDestroyed;
            }
            return other is Object lOther && this == lOther;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T lCopy = Instantiate(original);
            Transform lTransform = lCopy is Component lComponent ? lComponent.transform : (lCopy as GameObject)?.transform;
            if (lTransform != null)
            {
                lTransform.position = position;
                lTransform.rotation = rotation;
            }
            return lCopy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T lCopy = Instantiate(original);
            Transform lTransform = lCopy is Component lComponent ? lComponent.transform : (lCopy as GameObject)?.transform;
            if (lTransform != null)
            {
                lTransform.SetParent(parent, false);
            }
            return lCopy;
        }

        /// <summary>Destroys the object now.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                PlayerLoop.DestroyNow(obj);
            }
        }

        /// <summary>The first active and enabled behaviour of that type in the scene, else null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            // In this stub only the MonoBehaviours in PlayerLoop.mBehaviours are searched, so a T
            // that is another kind of Object, such as a built-in component, always gives null,
            // unlike Unity, which searches loaded objects of any Object type.
            foreach (MonoBehaviour lBehaviour in PlayerLoop.mBehaviours)
            {
                if (lBehaviour is T lFound && lBehaviour.isActiveAndEnabled)
                {
                    return lFound;
                }
            }
            return null;
        }

        /// <summary>The stand-in has one scene, never unloaded: every object already lives on.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }
}
