namespace BrilaRex
{
    /// <summary>
    /// The pools the network clients build and read their packets with.
    /// </summary>
    public class DefaultNetPool
    {
        private static DefaultNetPool instance = new DefaultNetPool();
        private ObjectPool writerPool = new ObjectPool(0, 100);
        private ObjectPool readerPool = new ObjectPool(0, 100);

        public static DefaultNetPool Instance { get { return instance; } }

        public IObjectPool WriterPool { get { return writerPool; } }

        public IObjectPool ReaderPool { get { return readerPool; } }
    }
}
