// Stand-in for Unity's engine (not rebuilt here): GameObject, its components and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        // A prefab loaded by Resources: it receives no messages and is not part of the scene.
        internal readonly bool mIsAsset;
        internal Transform mTransform;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string pName, bool pIsAsset)
        {
            mName = pName;
            mIsAsset = pIsAsset;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (!pIsAsset)
            {
                PlayerLoop.mRoots.Add(this);
            }
        }

        public Transform transform { get { return mTransform; } }

        /// <summary>The first active object of that name in the scene (null if none).</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject lRoot in PlayerLoop.mRoots)
            {
                // Names are matched whole here, so a path such as "Parent/Child" finds nothing,
                // whereas Unity's GameObject.Find walks a name containing '/' as a hierarchy path.
                Transform lFound = Array.Find(lRoot.GetComponentsInChildren<Transform>(), pTransform => pTransform.mGameObject.mName == name);
                if (lFound != null)
                {
                    return lFound.mGameObject;
                }
            }
            return null;
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public int layer { get; set; }

        /// <summary>Calls the method of that name (without arguments) on each script of the object.</summary>
        public void SendMessage(string methodName)
        {
            bool lReceived = false;
            foreach (MonoBehaviour lBehaviour in GetComponents<MonoBehaviour>())
            {
                lReceived |= lBehaviour.HasMessage(methodName);
                lBehaviour.Send(methodName);
            }
            if (!lReceived)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf != value)
            {
                bool lWasActive = activeInHierarchy;
                mActiveSelf = value;
                PlayerLoop.OnActiveChanged(this, lWasActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return mTransform is RectTransform ? null : ToRectTransform();
            }
            if (componentType == typeof(Transform) || componentType.IsAbstract)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + mName);
                return null;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + mName + " because it already has one");
                return null;
            }
            // Only the first required type of each attribute is added here; Unity's
            // RequireComponent can name up to three types and adds each of them that is missing.
            foreach (RequireComponent lRequire in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(lRequire.m_Type0) == null)
                {
                    AddComponent(lRequire.m_Type0);
                }
            }
            Component lComponent = CreateComponent(componentType);
            if (lComponent is MonoBehaviour lBehaviour && !mIsAsset && activeInHierarchy)
            {
                lBehaviour.Activate();
            }
            return lComponent;
        }

        /// <summary>Adds a component without its requirements and without messages (copies and layouts).</summary>
        internal Component CreateComponent(Type pType)
        {
            Component lComponent = (Component)Activator.CreateInstance(pType, true);
            lComponent.mGameObject = this;
            mComponents.Add(lComponent);
            if (lComponent is MonoBehaviour lBehaviour && !mIsAsset)
            {
                PlayerLoop.mBehaviours.Add(lBehaviour);
            }
            return lComponent;
        }

        /// <summary>Replaces the Transform with a RectTransform at the same place, as adding a UI component does.</summary>
        internal RectTransform ToRectTransform()
        {
            Transform lOld = mTransform;
            RectTransform lNew = new RectTransform();
            lNew.mGameObject = this;
            lNew.mParent = lOld.mParent;
            lNew.mChildren.AddRange(lOld.mChildren);
            foreach (Transform lChild in lNew.mChildren)
            {
                lChild.mParent = lNew;
            }
            if (lOld.mParent != null)
            {
                lOld.mParent.mChildren[lOld.mParent.mChildren.IndexOf(lOld)] = lNew;
            }
            lNew.mLocalRotation = lOld.mLocalRotation;
            lNew.mLocalScale = lOld.mLocalScale;
            mTransform = lNew;
            mComponents[0] = lNew;
            lNew.localPosition = lOld.mLocalPosition;
            lOld.mDestroyed = true;
            return lNew;
        }

        public T GetComponent<T>()
        {
            foreach (Component lComponent in mComponents)
            {
                if (lComponent is T lFound)
                {
                    return lFound;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component lComponent in mComponents)
            {
                if (type.IsInstanceOfType(lComponent))
                {
                    return lComponent;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> lFound = new List<T>();
            foreach (Component lComponent in mComponents)
            {
                if (lComponent is T lTyped)
                {
                    lFound.Add(lTyped);
                }
            }
            return lFound.ToArray();
        }

        /// <summary>Depth first, on active objects only, as Unity does.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] lFound = GetComponentsInChildren<T>();
            return lFound.Length > 0 ? lFound[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> lFound = new List<T>();
            if (activeInHierarchy)
            {
                CollectInChildren(lFound);
            }
            return lFound.ToArray();
        }

        private void CollectInChildren<T>(List<T> pFound)
        {
            pFound.AddRange(GetComponents<T>());
            foreach (Transform lChild in mTransform.mChildren)
            {
                if (lChild.mGameObject.mActiveSelf)
                {
                    lChild.mGameObject.CollectInChildren(pFound);
                }
            }
        }

        /// <summary>With includeInactive, inactive objects and their children count too.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive)
            {
                return GetComponentsInChildren<T>();
            }
            List<T> lFound = new List<T>();
            CollectAllInChildren(lFound);
            return lFound.ToArray();
        }

        private void CollectAllInChildren<T>(List<T> pFound)
        {
            pFound.AddRange(GetComponents<T>());
            foreach (Transform lChild in mTransform.mChildren)
            {
                lChild.mGameObject.CollectAllInChildren(pFound);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform lCurrent = mTransform; lCurrent != null; lCurrent = lCurrent.mParent)
            {
                if (lCurrent.mGameObject.activeInHierarchy)
                {
                    T lFound = lCurrent.mGameObject.GetComponent<T>();
                    if (lFound != null)
                    {
                        return lFound;
                    }
                }
            }
            return default(T);
        }
    }
}
