// Stand-in for Unity's engine (not rebuilt here): Instantiate's copy of a hierarchy, with the fields Unity would serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags cFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Copies the object (a GameObject with its children and components, or a component's whole GameObject); references
        /// inside the copied hierarchy point at the copy; Awake and OnEnable run if the copy is active.
        /// </summary>
        internal static Object Clone(Object pOriginal)
        {
            GameObject lSource = pOriginal is Component lComponent ? lComponent.mGameObject : pOriginal as GameObject;
            if (lSource == null)
            {
                // A copy of anything but a GameObject or component is a shallow memberwise one
                // here, so list and other reference fields stay shared with the original; Unity's
                // Instantiate copies the serialized data instead.
                Object lShallow = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pOriginal, null);
                lShallow.mName = pOriginal.mName + "(Clone)";
                lShallow.mDestroyQueued = false;
                return lShallow;
            }
            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
            GameObject lCopy = CopyObject(lSource, null, lMap);
            lCopy.mName = lSource.mName + "(Clone)";
            foreach (KeyValuePair<Object, Object> lPair in lMap)
            {
                if (lPair.Key is Component && !(lPair.Key is Transform))
                {
                    CopyFields(lPair.Key, lPair.Value, lMap);
                }
            }
            if (lCopy.activeInHierarchy)
            {
                PlayerLoop.Activate(lCopy);
            }
            return lMap[pOriginal];
        }

        private static GameObject CopyObject(GameObject pSource, Transform pParent, Dictionary<Object, Object> pMap)
        {
            GameObject lCopy = new GameObject(pSource.mName, false);
            lCopy.mActiveSelf = pSource.mActiveSelf;
            lCopy.layer = pSource.layer;
            if (pParent != null)
            {
                lCopy.mTransform.SetParent(pParent, false);
            }
            if (pSource.mTransform is RectTransform)
            {
                lCopy.ToRectTransform();
            }
            lCopy.mTransform.CopyPlacement(pSource.mTransform);
            pMap[pSource] = lCopy;
            pMap[pSource.mTransform] = lCopy.mTransform;
            foreach (Component lComponent in pSource.mComponents)
            {
                if (!(lComponent is Transform))
                {
                    Component lCopied = lCopy.CreateComponent(lComponent.GetType());
                    if (lComponent is Behaviour lBehaviour)
                    {
                        ((Behaviour)lCopied).mEnabled = lBehaviour.mEnabled;
                    }
                    pMap[lComponent] = lCopied;
                }
            }
            foreach (Transform lChild in pSource.mTransform.mChildren)
            {
                CopyObject(lChild.mGameObject, lCopy.mTransform, pMap);
            }
            return lCopy;
        }

        /// <summary>The engine's own components copy all their state; scripts copy their public and [SerializeField] fields.</summary>
        private static void CopyFields(object pSource, object pCopy, Dictionary<Object, Object> pMap)
        {
            for (Type lType = pSource.GetType(); lType != null && lType != typeof(MonoBehaviour) && lType != typeof(Behaviour) && lType != typeof(Component) && lType != typeof(object); lType = lType.BaseType)
            {
                bool lEngine = lType.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo lField in lType.GetFields(cFields))
                {
                    if (lField.IsInitOnly || lField.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (lEngine || ((lField.IsPublic || lField.IsDefined(typeof(SerializeField))) && IsSerialized(lField.FieldType)))
                    {
                        lField.SetValue(pCopy, CopyValue(lField.GetValue(pSource), pMap));
                    }
                }
            }
        }

        private static object CopyValue(object pValue, Dictionary<Object, Object> pMap)
        {
            if (pValue == null || pValue is string || pValue.GetType().IsValueType)
            {
                return pValue;
            }
            if (pValue is Object lObject)
            {
                return pMap.TryGetValue(lObject, out Object lCopied) ? lCopied : lObject;
            }
            if (pValue is UnityEventBase)
            {
                // Only listeners added by code exist here, and Unity does not copy those.
                return Activator.CreateInstance(pValue.GetType(), true);
            }
            if (pValue is IList lList)
            {
                IList lCopy = pValue is Array lArray ? Array.CreateInstance(lArray.GetType().GetElementType(), lArray.Length) : (IList)Activator.CreateInstance(pValue.GetType());
                for (int i = 0; i < lList.Count; i++)
                {
                    object lItem = CopyValue(lList[i], pMap);
                    if (lCopy is Array)
                    {
                        lCopy[i] = lItem;
                    }
                    else
                    {
                        lCopy.Add(lItem);
                    }
                }
                return lCopy;
            }
            if (IsSerializable(pValue.GetType()) && pValue.GetType().Assembly != typeof(Object).Assembly)
            {
                object lCopy = Activator.CreateInstance(pValue.GetType(), true);
                CopyFields(pValue, lCopy, pMap);
                return lCopy;
            }
            return pValue;
        }

        /// <summary>The field types that Unity serializes.</summary>
        private static bool IsSerialized(Type pType)
        {
            if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType))
            {
                return true;
            }
            if (pType.IsArray)
            {
                return pType.GetArrayRank() == 1 && IsSerialized(pType.GetElementType());
            }
            if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerialized(pType.GetGenericArguments()[0]);
            }
            if (pType.Assembly == typeof(Object).Assembly)
            {
                return pType.IsValueType || typeof(UnityEventBase).IsAssignableFrom(pType);
            }
            bool lSystem = pType.Namespace != null && pType.Namespace.StartsWith("System");
            return !lSystem && !typeof(Delegate).IsAssignableFrom(pType) && IsSerializable(pType) && !pType.IsAbstract;
        }

        private static bool IsSerializable(Type pType)
        {
            return pType.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
