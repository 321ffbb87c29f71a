/*
 * Loads a GameObject asset from a bundle, at Start or after DelayLoad seconds, and clones it under
 * this object. When the load completes it places the clone at the local origin, activates it and
 * sets its UI sort order from the nearest UIDepth. The bundle is unloaded on destroy, or at load
 * time if this component is already gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELTools;
using BrilaRex;
namespace DOW
{
    public class PrefabLoader : MonoBehaviour
    {
        public bool LoadOnStart = true;
        public string BundlePath = string.Empty;
        public string AssetName = string.Empty;
        public GameObject PrefabToLoad;
        public int UIOrderOffset = 0;
        public float DelayLoad = 0;
        GameObject m_LoadedPrefab;

        // Use this for initialization
        void Start()
        {
            if (LoadOnStart)
            {
                // Only an exact zero loads at once; any other value, even a tiny one, waits at
                // least one frame through the coroutine.
                if (DelayLoad == 0)
                {
                    LoadPrefabFromBundle();
                }
                else
                {
                    StartCoroutine(DelayToInvokeDo(DelayLoad,LoadPrefabFromBundle));
                }
            }

        }

        IEnumerator DelayToInvokeDo(float delaySeconds, System.Action action)
        {
            yield return new WaitForSeconds(delaySeconds);
            action();
        }
        void LoadPrefabFromBundle()
        {
            // Unity's overloaded null test is true once the component is destroyed, so a delayed
            // call after destruction makes no request.
            if(this == null) return;
            Debug.Log("LoadPrefabFromBundle");
            ELTools.ResourceManager.Instance.RequestAssetsFromBundle(BundlePath, 
                new string[1] { AssetName },
                new System.Type[1] { typeof(GameObject) }, 
                this.gameObject, OnResLoaded);
        }

        void OnDestroy()
        {
            // Unload only if a clone was made; if the load had not finished, OnResLoaded unloads
            // the bundle when it arrives.
            if (m_LoadedPrefab)
            {
                AppFacade.Instance.GetManager<BrilaRex.ResourceManager>("ResourceManager").UnloadAssetBundle(BundlePath, false);
            }
        }
        public void OnResLoaded(string bundleName, string[] assets, System.Type[] types)
        {
            if (this == null)
            {
                //说明PrefabLoader被销毁
                AppFacade.Instance.GetManager<BrilaRex.ResourceManager>("ResourceManager").UnloadAssetBundle(BundlePath, false);
            }
            else
            {
                m_LoadedPrefab = ELTools.ResourceManager.Instance.CloneAsset(bundleName, assets[0], this.gameObject);
                // Passing false keeps the prefab's local values relative to this parent instead of
                // preserving its world placement.
                m_LoadedPrefab.transform.SetParent(this.transform, false);
                m_LoadedPrefab.transform.localPosition = Vector3.zero;
                m_LoadedPrefab.SetActive(true);
                UpdateUILayer();
            }
        }

        public void UpdateUILayer(GameObject obj = null)
        {
            if(obj == null)
            {
                obj = m_LoadedPrefab;
            }
            // Order is the parent UIDepth order plus UIOrderOffset, e.g. 100 + 5 gives 105; with
            // no UIDepth above, the offset alone is used.
            int parentOrder = 0;
            UIDepth uiDepth = GetComponentInParent<UIDepth>();
            if (uiDepth)
            {
               parentOrder = uiDepth.order;
            }
            BrilaRex.LuaHelper.SetObjUIOrder(obj, parentOrder + UIOrderOffset);
        }
    }
}
