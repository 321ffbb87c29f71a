namespace BrilaRex
{
    public class DefaultNetPool
    {
        private static DefaultNetPool instance = new DefaultNetPool();

        public static DefaultNetPool Instance { get { return instance; } }

        public IObjectPool WriterPool { get { return null; } }

        public IObjectPool ReaderPool { get { return null; } }
    }
}
