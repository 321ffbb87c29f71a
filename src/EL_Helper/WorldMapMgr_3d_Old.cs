/*
 * Scene singleton for a 3D world map: GetInstance finds the object tagged WorldMapMgr_3D, caches
 * its component and runs the one-time Init. CheckPic creates an entry once when its bundle and
 * asset names match, and marks it so later matches skip it. The creation, loading and data setup
 * methods have empty bodies here. SurfaceData and TerrainData subclass CommonData without adding
 * members.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EL_Helper
{
    public class WorldMapMgr_3D : MonoBehaviour
    {
        private static WorldMapMgr_3D instance = null;

        private bool m_inited = false;

        /// <summary>
        /// Returns the cached instance, or logs an error and returns null when the tagged object or
        /// its component is missing; a failed lookup is tried again on the next call.
        /// </summary>
        public static WorldMapMgr_3D GetInstance()
        {
            if (instance != null)

            {
                return instance;
            }

            GameObject obj = GameObject.FindGameObjectWithTag("WorldMapMgr_3D");
            if (obj == null)
            {
                Debug.LogError("严重错误，找不到3d地图管理器");
                return null;
            }

            instance = obj.GetComponent<WorldMapMgr_3D>();
            if (instance == null)
            {
                Debug.LogError("严重错误，找不到3d地图管理器");
                return null;
            }

            instance.Init();
            return instance;
        }

        public void Init()
        {
            // Guard so repeated calls, including those from GetInstance, run the setup once.
            if (m_inited)
            {
                return;
            }
            Debug.LogWarning("地图管理器初始化完毕");          
            m_inited = true;
        }

        AssetBundle terrainBundle;
        [SerializeField]
        Transform m_terrainNode;
        [SerializeField]
        Transform m_surfaceNode;
        [SerializeField]
        Transform m_buildingNode;

        void CheckPic(CommonData data, string bundleName, string assetName)
        {
            Debug.Log("Check:" + assetName);
            string curBundleName = RealPath(data.bundleName).ToLower();
            string curAssetName = data.assetName.ToLower();
            // Only the data's names are lowercased; the bundleName and assetName arguments are
            // compared as passed.
            if (curBundleName == bundleName && assetName == curAssetName && data.already == false)
            {
                CreatePic(data);
                data.already = true;
            }
        }


        void AssetsReady(string bundle, string[] asset, System.Type[] types)
        {
        }

        void CreatePic(CommonData data)
        {
        }

        List<CommonData> m_terrainData = new List<CommonData>();
        List<CommonData> m_surfaceData = new List<CommonData>();
        List<CommonData> m_buildingData = new List<CommonData>();

        List<CommonData> m_necessary = new List<CommonData>();
        List<CommonData> m_later = new List<CommonData>();
        bool m_already = false;
        void InitBaseData()
        {
        }

        string RealPath(string bundlePath)
        {            
            return string.Empty;
        }

        public void StartGame()
        {
            Debug.LogError(123123);
        }

        void PreLoadReady()
        {
        }
    }


    [System.Serializable]
    public class SurfaceData : CommonData
    {

    }

    /// <summary>
    /// Inside EL_Helper this name refers to this class rather than UnityEngine.TerrainData.
    /// </summary>
    [System.Serializable]
    public class TerrainData : CommonData
    {
    }
}
