using System;

namespace BrilaRex
{
    /// <summary>
    /// Plain objects kept for reuse, by their type.
    /// </summary>
    public class ObjectPool : AbstractPoolBase, IObjectPool, IObjectPoolManager
    {
        public ObjectPool(int initSize, int maxSize) : base(initSize, maxSize)
        {
        }

        protected override object CreateItem()
        {
            return null;
        }

        protected override void DestroyItem(object obj)
        {
            IDisposable disposable = obj as IDisposable;
            if (disposable != null) disposable.Dispose();
        }

        /// <summary>
        /// A kept instance of T, or a new one.
        /// </summary>
        public T1 Get<T1>() where T1 : class
        {
            return (T1)Get(typeof(T1));
        }

        /// <summary>
        /// Locked, since the network clients use their pools from their receive threads too.
        /// </summary>
        public object Get(Type type)
        {
            lock (idleItems)
            {
                object obj = Take(o => o.GetType() == type);
                if (obj == null)
                {
                    obj = Activator.CreateInstance(type, true);
                    activeItems.Add(obj);
                }
                return obj;
            }
        }

        public void Remove<T>(T obj)
        {
            if (obj == null) return;
            lock (idleItems)
            {
                Give(obj);
            }
        }
    }
}
