namespace BrilaRex
{
    public class ConfigLoader
    {
        public bool beZip = false;

        public void AddSearchFullPath(string path)
        {
        }

        public void AddBundle(string bundleName)
        {
        }
    }
}
