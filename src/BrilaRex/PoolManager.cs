using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The one pool manager: GameObject pools by name and the object pool by type.
    /// </summary>
    public class PoolManager : MonoBehaviour, IPoolManager, IGameObjectPoolManager
    {
        private static PoolManager instance;
        private Dictionary<string, GameObjectPool> m_pools = new Dictionary<string, GameObjectPool>();
        private ObjectPool m_objectPool = new ObjectPool(0, 100);

        /// <summary>
        /// The one instance, made with its own object when there is none.
        /// </summary>
        public static IPoolManager GetInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PoolManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PoolManager>();
            }
            return instance;
        }

        public IObjectPoolManager ObjectPool { get { return m_objectPool; } }

        public IGameObjectPoolManager GameObjectPool { get { return this; } }

        /// <summary>
        /// A name already in use answers its pool.
        /// </summary>
        public IGameObjectPool CreateGameObjectPool(string poolName, GameObject basePrefab, int initSize = 3, int maxSize = 10)
        {
            GameObjectPool pool;
            if (!m_pools.TryGetValue(poolName, out pool))
            {
                pool = new GameObjectPool(poolName, basePrefab, transform, initSize, maxSize);
                m_pools.Add(poolName, pool);
            }
            return pool;
        }

        public IGameObjectPool GetGameObjectPool(string poolName)
        {
            GameObjectPool pool;
            m_pools.TryGetValue(poolName, out pool);
            return pool;
        }

        /// <summary>
        /// An object from the pool of that name; null when there is no such pool.
        /// </summary>
        public GameObject GetGameObject(string prefabName)
        {
            IGameObjectPool pool = GetGameObjectPool(prefabName);
            return pool == null ? null : pool.Get();
        }

        /// <summary>
        /// An object of the type named by key from the object pool; null for an unknown type.
        /// </summary>
        public object GetObject(string key)
        {
            Type type = LuaHelper.GetType(key) ?? Type.GetType(key);
            return type == null ? null : m_objectPool.Get(type);
        }

        public void ClearAll()
        {
            ClearAll(null);
        }

        public void ClearAll(string exceptPoolName)
        {
            foreach (KeyValuePair<string, GameObjectPool> pair in m_pools)
            {
                if (pair.Key != exceptPoolName) pair.Value.ClearAll();
            }
            m_objectPool.ClearAll();
        }

        public void RemovePool(string poolName)
        {
            GameObjectPool pool;
            if (m_pools.TryGetValue(poolName, out pool))
            {
                pool.ClearAll();
                Destroy(pool.Root.gameObject);
                m_pools.Remove(poolName);
            }
        }
    }
}
