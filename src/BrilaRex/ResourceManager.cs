using System;
using UnityEngine;

namespace BrilaRex
{
    public class ResourceManager : BaseManager
    {
        private AssetBundleManifest m_manifest;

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

        public UnityEngine.Object GetAsset(string abName, string assetName, Type type, object requester)
        {
            return null;
        }

        public void ReturnAllByRequester(object requester, bool returnAssets, bool returnClones)
        {
        }

        public void UnloadAssetBundle(string abName, bool isThorough)
        {
        }
    }
}
