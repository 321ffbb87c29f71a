using UnityEngine;

namespace BrilaRex
{
    public class PoolManager : MonoBehaviour, IPoolManager, IGameObjectPoolManager
    {
        public static IPoolManager GetInstance()
        {
            return null;
        }

        public IObjectPoolManager ObjectPool { get { return null; } }

        public IGameObjectPoolManager GameObjectPool { get { return null; } }

        public IGameObjectPool CreateGameObjectPool(string poolName, GameObject basePrefab, int initSize = 3, int maxSize = 10)
        {
            return null;
        }

        public IGameObjectPool GetGameObjectPool(string poolName)
        {
            return null;
        }

        public GameObject GetGameObject(string prefabName)
        {
            return null;
        }

        public object GetObject(string key)
        {
            return null;
        }

        public void ClearAll()
        {
        }

        public void ClearAll(string exceptPoolName)
        {
        }

        public void RemovePool(string poolName)
        {
        }
    }
}
