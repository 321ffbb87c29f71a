using System;
using BrilaRex;
using UnityEngine;

namespace ELTools
{
    /// <summary>
    /// The asset calls of PrefabLoader and ScrollViewHandler, handed on to BrilaRex's resource
    /// manager, which keeps the bundles and what each requester holds.
    /// </summary>
    public class ResourceManager
    {
        private static ResourceManager instance = new ResourceManager();

        public static ResourceManager Instance { get { return instance; } }

        private static BrilaRex.ResourceManager Manager
        {
            get { return AppFacade.Instance.GetManager<BrilaRex.ResourceManager>("ResourceManager"); }
        }

        public GameObject CloneAsset(string bundleName, string assetName, GameObject requester)
        {
            return Manager.CloneAsset(bundleName, assetName, requester);
        }

        public void RequestAssetsFromBundle(string bundleName, string[] assetNames, Type[] types, GameObject requester, Action<string, string[], Type[]> onLoaded)
        {
            Manager.RequestAssetsFromBundle(bundleName, assetNames, types, requester, onLoaded);
        }

        public void ReturnAllByRequester(GameObject requester, bool returnAssets, bool returnClones)
        {
            // At shutdown the manager may be gone first, and with it what it kept.
            BrilaRex.ResourceManager manager = Manager;
            if (manager != null)
            {
                manager.ReturnAllByRequester(requester, returnAssets, returnClones);
            }
        }
    }
}
