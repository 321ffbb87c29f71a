namespace BrilaRex
{
    public abstract class AbstractPoolBase : IPool
    {
        public int ActivatedCount { get { return 0; } }

        public int NotActiveCount { get { return 0; } }

        public void ClearAll()
        {
        }

        public void ClearKeepActive()
        {
        }

        public void ClearKeepInit(bool keepActive = false)
        {
        }

        public void ClearKeepOvertime(int second, bool keepInit = true)
        {
        }

        public void Resize(int initSize, int maxSize)
        {
        }

        public void ResizeImmediate(int initSize, int maxSize)
        {
        }
    }
}
