using System;
using UnityEngine;

namespace ELTools
{
    public class ResourceManager
    {
        private static ResourceManager instance = new ResourceManager();

        public static ResourceManager Instance { get { return instance; } }

        public GameObject CloneAsset(string bundleName, string assetName, GameObject requester)
        {
            return null;
        }

        public void RequestAssetsFromBundle(string bundleName, string[] assetNames, Type[] types, GameObject requester, Action<string, string[], Type[]> onLoaded)
        {
        }

        public void ReturnAllByRequester(GameObject requester, bool returnAssets, bool returnClones)
        {
        }
    }
}
