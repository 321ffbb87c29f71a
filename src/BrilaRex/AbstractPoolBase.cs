using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The bookkeeping shared by the pools: objects handed out (active) and objects kept for reuse
    /// (not active), with the time each was given back. initSize is how many a pool keeps ready,
    /// maxSize how many it keeps at most; objects given back beyond it are destroyed.
    /// </summary>
    public abstract class AbstractPoolBase : IPool
    {
        protected class IdleItem
        {
            public object obj;
            public float returnTime;
        }

        protected int initSize;
        protected int maxSize;
        protected List<object> activeItems = new List<object>();
        // Oldest first.
        protected List<IdleItem> idleItems = new List<IdleItem>();

        protected AbstractPoolBase(int initSize, int maxSize)
        {
            this.initSize = initSize;
            this.maxSize = maxSize;
        }

        public int ActivatedCount { get { return activeItems.Count; } }

        public int NotActiveCount { get { return idleItems.Count; } }

        /// <summary>
        /// A new object for the pool, or null when the pool cannot make one by itself.
        /// </summary>
        protected abstract object CreateItem();

        protected abstract void DestroyItem(object obj);

        /// <summary>
        /// Moves the most recently kept object that matches to the active ones; null when none
        /// matches.
        /// </summary>
        protected object Take(System.Predicate<object> match)
        {
            for (int i = idleItems.Count - 1; i >= 0; i--)
            {
                object obj = idleItems[i].obj;
                if (match(obj))
                {
                    idleItems.RemoveAt(i);
                    activeItems.Add(obj);
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the object for reuse, or destroys it when maxSize are kept already.
        /// </summary>
        protected bool Give(object obj)
        {
            activeItems.Remove(obj);
            if (idleItems.Count >= maxSize)
            {
                DestroyItem(obj);
                return false;
            }
            idleItems.Add(new IdleItem { obj = obj, returnTime = Time.realtimeSinceStartup });
            return true;
        }

        protected void Fill()
        {
            while (idleItems.Count < initSize && idleItems.Count < maxSize)
            {
                object obj = CreateItem();
                if (obj == null) return;
                idleItems.Add(new IdleItem { obj = obj, returnTime = Time.realtimeSinceStartup });
            }
        }

        void DestroyIdle(int keep)
        {
            while (idleItems.Count > keep)
            {
                DestroyItem(idleItems[0].obj);
                idleItems.RemoveAt(0);
            }
        }

        void DestroyActive()
        {
            foreach (object obj in activeItems) DestroyItem(obj);
            activeItems.Clear();
        }

        public void ClearAll()
        {
            ClearKeepActive();
            DestroyActive();
        }

        /// <summary>
        /// Destroys the kept objects; those handed out stay.
        /// </summary>
        public void ClearKeepActive()
        {
            DestroyIdle(0);
        }

        /// <summary>
        /// Keeps initSize objects for reuse; those handed out are destroyed too unless
        /// keepActive.
        /// </summary>
        public void ClearKeepInit(bool keepActive = false)
        {
            DestroyIdle(initSize);
            if (!keepActive) DestroyActive();
        }

        /// <summary>
        /// Destroys the objects kept unused for more than the given seconds; with keepInit, the
        /// newest initSize stay whatever their age.
        /// </summary>
        public void ClearKeepOvertime(int second, bool keepInit = true)
        {
            float now = Time.realtimeSinceStartup;
            for (int i = idleItems.Count - 1; i >= 0; i--)
            {
                bool protectedByInit = keepInit && i >= idleItems.Count - initSize;
                if (!protectedByInit && now - idleItems[i].returnTime > second)
                {
                    DestroyItem(idleItems[i].obj);
                    idleItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// New sizes that the pool reaches as objects are taken and given back.
        /// </summary>
        public void Resize(int initSize, int maxSize)
        {
            this.initSize = initSize;
            this.maxSize = maxSize;
        }

        /// <summary>
        /// New sizes applied at once: kept objects beyond maxSize are destroyed and the pool is
        /// filled up to initSize.
        /// </summary>
        public void ResizeImmediate(int initSize, int maxSize)
        {
            Resize(initSize, maxSize);
            DestroyIdle(maxSize);
            Fill();
        }
    }
}
