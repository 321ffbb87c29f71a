using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Loads bundles from the data folder when first asked, with the dependencies the manifest
    /// gives, and keeps per requester the bundles it took assets from and the clones made for it.
    /// ELTools.ResourceManager hands its calls on to this one.
    /// </summary>
    public class ResourceManager : BaseManager
    {
        private AssetBundleManifest m_manifest;
        private Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();
        private Dictionary<object, List<string>> m_bundlesByRequester = new Dictionary<object, List<string>>();
        private Dictionary<object, List<GameObject>> m_clonesByRequester = new Dictionary<object, List<GameObject>>();

        /// <summary>
        /// Reads the manifest bundle from the data folder, then calls back; without it the callback
        /// still comes, with no bundle dependencies known.
        /// </summary>
        public void Initialize(string manifestName, Action initOK)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Util.DataPath + manifestName);
            if (bundle != null)
            {
                m_manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                bundle.Unload(false);
            }
            if (initOK != null)
            {
                initOK();
            }
        }

        private AssetBundle LoadAssetBundle(string abName)
        {
            AssetBundle bundle;
            if (m_bundles.TryGetValue(abName, out bundle))
            {
                return bundle;
            }
            if (m_manifest != null)
            {
                foreach (string dependency in m_manifest.GetAllDependencies(abName))
                {
                    LoadAssetBundle(dependency);
                }
            }
            bundle = AssetBundle.LoadFromFile(Util.DataPath + abName);
            if (bundle != null)
            {
                m_bundles[abName] = bundle;
            }
            return bundle;
        }

        private static void Hold<T>(Dictionary<object, List<T>> held, object requester, T item)
        {
            List<T> items;
            if (!held.TryGetValue(requester, out items))
            {
                items = new List<T>();
                held[requester] = items;
            }
            if (!items.Contains(item))
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Null when the bundle or the asset is missing.
        /// </summary>
        public UnityEngine.Object GetAsset(string abName, string assetName, Type type, object requester)
        {
            AssetBundle bundle = LoadAssetBundle(abName);
            UnityEngine.Object asset = bundle != null ? bundle.LoadAsset(assetName, type) : null;
            if (asset != null)
            {
                Hold(m_bundlesByRequester, requester, abName);
            }
            return asset;
        }

        /// <summary>
        /// The clone comes back inactive and at the root, before its Awake, for the caller to
        /// place; null when the prefab is missing.
        /// </summary>
        public GameObject CloneAsset(string abName, string assetName, GameObject requester)
        {
            GameObject prefab = GetAsset(abName, assetName, typeof(GameObject), requester) as GameObject;
            if (prefab == null)
            {
                return null;
            }
            bool active = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject clone = Instantiate(prefab);
            prefab.SetActive(active);
            Hold(m_clonesByRequester, requester, clone);
            return clone;
        }

        /// <summary>
        /// Loads the assets and calls back on a later frame, even when the requester is destroyed
        /// by then.
        /// </summary>
        public void RequestAssetsFromBundle(string abName, string[] assetNames, Type[] types, GameObject requester, Action<string, string[], Type[]> onLoaded)
        {
            StartCoroutine(RequestAssets(abName, assetNames, types, requester, onLoaded));
        }

        private IEnumerator RequestAssets(string abName, string[] assetNames, Type[] types, GameObject requester, Action<string, string[], Type[]> onLoaded)
        {
            yield return null;
            for (int i = 0; i < assetNames.Length; i++)
            {
                GetAsset(abName, assetNames[i], types[i], requester);
            }
            onLoaded(abName, assetNames, types);
        }

        /// <summary>
        /// Destroys the requester's clones and lets go of its bundles: one that no requester holds
        /// any more is unloaded.
        /// </summary>
        public void ReturnAllByRequester(object requester, bool returnAssets, bool returnClones)
        {
            List<GameObject> clones;
            if (returnClones && m_clonesByRequester.TryGetValue(requester, out clones))
            {
                m_clonesByRequester.Remove(requester);
                foreach (GameObject clone in clones)
                {
                    if (clone != null)
                    {
                        Destroy(clone);
                    }
                }
            }
            List<string> bundles;
            if (returnAssets && m_bundlesByRequester.TryGetValue(requester, out bundles))
            {
                m_bundlesByRequester.Remove(requester);
                foreach (string abName in bundles)
                {
                    bool held = false;
                    foreach (List<string> others in m_bundlesByRequester.Values)
                    {
                        held |= others.Contains(abName);
                    }
                    if (!held)
                    {
                        UnloadAssetBundle(abName, false);
                    }
                }
            }
        }

        /// <summary>
        /// Thorough also destroys the assets loaded from it; clones stay. No requester holds it after.
        /// </summary>
        public void UnloadAssetBundle(string abName, bool isThorough)
        {
            foreach (List<string> bundles in m_bundlesByRequester.Values)
            {
                bundles.Remove(abName);
            }
            AssetBundle bundle;
            if (m_bundles.TryGetValue(abName, out bundle))
            {
                bundle.Unload(isThorough);
                m_bundles.Remove(abName);
            }
        }
    }
}
