using System.Collections.Generic;

namespace BrilaRex
{
    /// <summary>
    /// Where configuration is read from: the folders searched, and the bundles it is packed in
    /// when beZip is set.
    /// </summary>
    public class ConfigLoader
    {
        public bool beZip = false;
        private List<string> m_searchPaths = new List<string>();
        private List<string> m_bundles = new List<string>();

        public void AddSearchFullPath(string path)
        {
            if (!m_searchPaths.Contains(path))
            {
                m_searchPaths.Add(path);
            }
        }

        public void AddBundle(string bundleName)
        {
            if (!m_bundles.Contains(bundleName))
            {
                m_bundles.Add(bundleName);
            }
        }
    }
}
