// Stand-in for Unity's engine (not rebuilt here): asset bundles. Unity's bundle files can't be read here: a bundle is
// a prefab layout file (the format of Resources' prefabs) whose root object is the bundle's one asset, named as the root;
// any art asked of a bundle (a Font, ...) is a blank placeholder named after the bundle, as Resources gives art.
using System;
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation
    {
        /// <summary>Done at once: the next frame sees it done.</summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class AssetBundle : Object
    {
        private GameObject mRoot;

        /// <summary>The bundle in that file; assetBundle is null when the file is missing or not a layout.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest lRequest = new AssetBundleCreateRequest();
            if (File.Exists(path))
            {
                GameObject lRoot = PrefabLayout.Build(Path.GetFileNameWithoutExtension(path), File.ReadAllLines(path));
                lRequest.assetBundle = lRoot == null ? null : new AssetBundle { mRoot = lRoot, mName = Path.GetFileName(path) };
            }
            if (lRequest.assetBundle == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
            }
            return lRequest;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return LoadFromFileAsync(path).assetBundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAssetAsync<T>(name).asset as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (mRoot is T lRoot)
            {
                return new T[] { lRoot };
            }
            T lArt = (T)Activator.CreateInstance(typeof(T), true);
            lArt.mName = Path.GetFileNameWithoutExtension(mName);
            return new T[] { lArt };
        }

        /// <summary>Nothing is held apart from the loaded objects, which stay.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            AssetBundleRequest lRequest = new AssetBundleRequest();
            if (mRoot.name == name && mRoot is T)
            {
                lRequest.asset = mRoot;
            }
            return lRequest;
        }
    }
}
