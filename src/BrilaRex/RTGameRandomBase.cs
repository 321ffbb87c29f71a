namespace BrilaRex
{
    public class RTGameRandomBase
    {
        public RTGameRandomBase(long seed)
        {
        }

        public float NextFloat()
        {
            return 0f;
        }

        public int NextInt(int max)
        {
            return 0;
        }

        public void SetSeed(long seed)
        {
        }
    }
}
