using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Clones of one prefab, kept inactive under the pool's own object until taken.
    /// </summary>
    public class GameObjectPool : AbstractPoolBase, IGameObjectPool
    {
        private GameObject prefab;
        private Transform root;

        public GameObjectPool(string poolName, GameObject prefab, Transform parent, int initSize, int maxSize)
            : base(initSize, maxSize)
        {
            this.prefab = prefab;
            root = new GameObject("Pool_" + poolName).transform;
            root.SetParent(parent, false);
            Fill();
        }

        public Transform Root { get { return root; } }

        protected override object CreateItem()
        {
            GameObject obj = Object.Instantiate(prefab);
            obj.SetActive(false);
            obj.transform.SetParent(root, false);
            return obj;
        }

        protected override void DestroyItem(object obj)
        {
            Object.Destroy((GameObject)obj);
        }

        /// <summary>
        /// A kept object, or a new clone when none is free; it is active when handed out.
        /// </summary>
        public GameObject Get()
        {
            GameObject obj = (GameObject)Take(o => (GameObject)o != null);
            if (obj == null)
            {
                obj = (GameObject)CreateItem();
                activeItems.Add(obj);
            }
            obj.SetActive(true);
            return obj;
        }

        public void Remove(GameObject obj)
        {
            if (obj == null) return;
            if (Give(obj))
            {
                obj.SetActive(false);
                obj.transform.SetParent(root, false);
            }
        }
    }
}
