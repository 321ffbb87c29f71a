using System;
using UnityEngine;

namespace BrilaRex
{
    public class ResourceManager : BaseManager
    {
        public void Initialize(string manifestName, Action initOK)
        {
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
