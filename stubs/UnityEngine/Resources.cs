// Stand-in for Unity's engine (not rebuilt here): Resources.Load, building a prefab from its text layout (Resources/<name>.prefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

        /// <summary>The folder of the prefab layouts (the player sets it).</summary>
        internal static string RootPath { get; set; } = Path.GetFullPath("Resources");

        /// <summary>The prefab of that name, else a blank texture (art is what else Resources holds).</summary>
        public static Object Load(string path)
        {
            return (Object)Load<GameObject>(path) ?? Load<Texture2D>(path);
        }

        /// <summary>A GameObject from its layout (null when there is none); any other asset is a blank placeholder named after the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string lKey = typeof(T).Name + ":" + path;
            if (!mLoaded.TryGetValue(lKey, out Object lAsset))
            {
                if (typeof(T) == typeof(GameObject))
                {
                    string lFile = Path.Combine(RootPath, path + ".prefab");
                    lAsset = File.Exists(lFile) ? PrefabLayout.Build(path, File.ReadAllLines(lFile)) : null;
                }
                else
                {
                    lAsset = (Object)Activator.CreateInstance(typeof(T), true);
                    lAsset.mName = Path.GetFileName(path);
                }
                mLoaded[lKey] = lAsset;
            }
            return (T)lAsset;
        }

        /// <summary>Unity frees the loaded assets that nothing references; here loaded layouts and art stay cached.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// One object per line, two spaces per level, then its components by type name; a component may wire its fields to
    /// objects of the prefab by path: "Name: RectTransform Image Menu(Logo=Header/Logo, Back=.)" ("." is the root), or to
    /// another prefab by its name.
    /// </summary>
    internal static class PrefabLayout
    {
        internal static GameObject Build(string pName, string[] pLines)
        {
            List<GameObject> lLevels = new List<GameObject>();
            List<(Component, string, string)> lWires = new List<(Component, string, string)>();
            foreach (string lLine in pLines)
            {
                string lText = lLine.Trim();
                if (lText.Length == 0)
                {
                    continue;
                }
                int lLevel = (lLine.Length - lLine.TrimStart(' ').Length) / 2;
                int lColon = lText.IndexOf(':');
                GameObject lObject = new GameObject(lColon < 0 ? lText : lText.Substring(0, lColon).Trim(), true);
                if (lLevel > 0)
                {
                    lObject.transform.SetParent(lLevels[lLevel - 1].transform, false);
                }
                lLevels.RemoveRange(lLevel, lLevels.Count - lLevel);
                lLevels.Add(lObject);
                if (lColon >= 0)
                {
                    AddComponents(pName, lObject, lText.Substring(lColon + 1), lWires);
                }
                if (lObject.transform is RectTransform)
                {
                    // A prefab's UI objects are on the "UI" layer, as Unity makes them.
                    lObject.layer = LayerMask.NameToLayer("UI");
                }
            }
            GameObject lRoot = lLevels.Count > 0 ? lLevels[0] : null;
            foreach ((Component lComponent, string lField, string lPath) in lWires)
            {
                if (SetNumbers(lComponent, lField, lPath) || WireArray(pName, lRoot, lComponent, lField, lPath) || SetSprite(lComponent, lField, lPath))
                {
                    continue;
                }
                Transform lTarget = At(lRoot, lPath);
                GameObject lPrefab = lTarget == null ? Resources.Load<GameObject>(lPath) : null;
                if (lTarget == null && lPrefab == null)
                {
                    Debug.LogError("Prefab " + pName + ": no object or prefab '" + lPath + "' for " + lComponent.GetType().Name + "." + lField);
                }
                else
                {
                    Wire(pName, lComponent, lField, lTarget != null ? lTarget.gameObject : lPrefab);
                }
            }
            return lRoot;
        }

        private static void AddComponents(string pName, GameObject pObject, string pText, List<(Component, string, string)> pWires)
        {
            int lIndex = 0;
            while (lIndex < pText.Length)
            {
                if (pText[lIndex] == ' ')
                {
                    lIndex++;
                    continue;
                }
                int lEnd = lIndex;
                while (lEnd < pText.Length && pText[lEnd] != ' ' && pText[lEnd] != '(')
                {
                    lEnd++;
                }
                string lTypeName = pText.Substring(lIndex, lEnd - lIndex);
                string lArguments = "";
                if (lEnd < pText.Length && pText[lEnd] == '(')
                {
                    int lClose = pText.IndexOf(')', lEnd);
                    lClose = lClose < 0 ? pText.Length : lClose;
                    lArguments = pText.Substring(lEnd + 1, lClose - lEnd - 1);
                    lEnd = lClose + 1;
                }
                lIndex = lEnd;
                Type lType = FindComponentType(lTypeName);
                Component lComponent = lType == null ? null : pObject.AddComponent(lType) ?? pObject.GetComponent(lType);
                if (lComponent == null)
                {
                    Debug.LogError("Prefab " + pName + ": unknown component '" + lTypeName + "' on " + pObject.name);
                    continue;
                }
                foreach (string lArgument in lArguments.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] lPair = lArgument.Split('=');
                    pWires.Add((lComponent, lPair[0].Trim(), lPair.Length > 1 ? lPair[1].Trim() : ""));
                }
            }
        }

        /// <summary>A Component class by name (or full name) in the engine or the program.</summary>
        private static Type FindComponentType(string pName)
        {
            foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (lAssembly != typeof(Component).Assembly && Array.Find(lAssembly.GetReferencedAssemblies(), pReference => pReference.Name == "UnityEngine") == null)
                {
                    continue;
                }
                foreach (Type lType in lAssembly.GetTypes())
                {
                    if ((lType.Name == pName || lType.FullName == pName) && typeof(Component).IsAssignableFrom(lType) && !lType.IsAbstract)
                    {
                        return lType;
                    }
                }
            }
            return null;
        }

        /// <summary>A value that the inspector sets, given as numbers: "size=10 0 10" (a Vector3), "pivot=1 0" (a Vector2),
        /// "radius=2" (a float) or "OnHandleColor=1 1 1 1" (a Color, r g b a from 0 to 1, of a property or a field), or "isOn=false" (a bool).</summary>
        private static bool SetNumbers(Component pComponent, string pMember, string pText)
        {
            PropertyInfo lProperty = pComponent.GetType().GetProperty(pMember);
            FieldInfo lField = lProperty == null ? pComponent.GetType().GetField(pMember) : null;
            Type lMemberType = lProperty != null ? lProperty.PropertyType : lField?.FieldType;
            if (lProperty != null && lProperty.PropertyType == typeof(bool) && bool.TryParse(pText, out bool lFlag))
            {
                lProperty.SetValue(pComponent, lFlag);
                return true;
            }
            string[] lWords = pText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float[] lNumbers = new float[lWords.Length];
            for (int i = 0; i < lWords.Length; i++)
            {
                if (!float.TryParse(lWords[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lNumbers[i]))
                {
                    return false;
                }
            }
            object lValue = lNumbers.Length switch
            {
                1 => lNumbers[0],
                2 => new Vector2(lNumbers[0], lNumbers[1]),
                3 => new Vector3(lNumbers[0], lNumbers[1], lNumbers[2]),
                4 when lMemberType == typeof(Color) => new Color(lNumbers[0], lNumbers[1], lNumbers[2], lNumbers[3]),
                _ => null
            };
            if (lValue == null || lMemberType != lValue.GetType())
            {
                return false;
            }
            if (lProperty != null)
            {
                lProperty.SetValue(pComponent, lValue);
            }
            else
            {
                lField.SetValue(pComponent, lValue);
            }
            return true;
        }

        /// <summary>A sprite field that the inspector sets, by the art's name: "OnSprite=ToggleOn" (a blank placeholder, as all art here).</summary>
        private static bool SetSprite(Component pComponent, string pMember, string pName)
        {
            FieldInfo lField = pComponent.GetType().GetField(pMember);
            if (lField == null || lField.FieldType != typeof(Sprite))
            {
                return false;
            }
            lField.SetValue(pComponent, Resources.Load<Sprite>(pName));
            return true;
        }

        /// <summary>The object at that path inside the prefab, "." being its root; null if none.</summary>
        private static Transform At(GameObject pRoot, string pPath)
        {
            return pPath == "." ? pRoot.transform : pRoot.transform.Find(pPath);
        }

        /// <summary>An array field, given as paths joined by '|': "fitters=Top|Bottom" gets the component of each object.</summary>
        private static bool WireArray(string pName, GameObject pRoot, Component pComponent, string pMember, string pPaths)
        {
            FieldInfo lField = pComponent.GetType().GetField(pMember, BindingFlags.Instance | BindingFlags.Public);
            if (lField == null || !lField.FieldType.IsArray)
            {
                return false;
            }
            string[] lPaths = pPaths.Split('|', StringSplitOptions.RemoveEmptyEntries);
            Array lValues = Array.CreateInstance(lField.FieldType.GetElementType(), lPaths.Length);
            for (int i = 0; i < lPaths.Length; i++)
            {
                Transform lTarget = At(pRoot, lPaths[i]);
                Component lValue = lTarget == null ? null : lTarget.GetComponent(lField.FieldType.GetElementType());
                if (lValue == null)
                {
                    Debug.LogError("Prefab " + pName + ": no " + lField.FieldType.GetElementType().Name + " at '" + lPaths[i] + "' for " + pMember);
                }
                lValues.SetValue(lValue, i);
            }
            lField.SetValue(pComponent, lValues);
            return true;
        }

        /// <summary>Sets a field (or property) to the object, its Transform or its component, by the member's type.</summary>
        private static void Wire(string pName, Component pComponent, string pMember, GameObject pTarget)
        {
            for (Type lType = pComponent.GetType(); lType != null; lType = lType.BaseType)
            {
                const BindingFlags cFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo lField = lType.GetField(pMember, cFlags);
                PropertyInfo lProperty = lField == null ? lType.GetProperty(pMember, cFlags) : null;
                Type lMemberType = lField != null ? lField.FieldType : (lProperty != null && lProperty.CanWrite ? lProperty.PropertyType : null);
                if (lMemberType == null)
                {
                    continue;
                }
                object lValue = lMemberType == typeof(GameObject) ? pTarget : (object)pTarget.GetComponent(lMemberType);
                if (lValue == null)
                {
                    Debug.LogError("Prefab " + pName + ": " + pTarget.name + " has no " + lMemberType.Name + " for " + pMember);
                }
                else if (lField != null)
                {
                    lField.SetValue(pComponent, lValue);
                }
                else
                {
                    lProperty.SetValue(pComponent, lValue);
                }
                return;
            }
            Debug.LogError("Prefab " + pName + ": " + pComponent.GetType().Name + " has no field " + pMember);
        }
    }
}
