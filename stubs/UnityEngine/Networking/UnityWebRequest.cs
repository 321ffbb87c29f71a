// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET on a worker thread.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequest
    {
        readonly string m_Url;
        readonly DownloadHandler m_Handler = new DownloadHandler();
        string m_Error;
        long m_ResponseCode;

        UnityWebRequest(string url) { m_Url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public AsyncOperation Send()
        {
            AsyncOperation op = new AsyncOperation();
            WebFetch.Start(m_Url, f =>
            {
                m_Handler.m_Data = f.bytes ?? new byte[0];
                m_ResponseCode = f.responseCode;
                m_Error = f.error;
                op.m_Progress = 1f;
                op.m_IsDone = true;
            });
            return op;
        }

        public string error { get { return m_Error; } }

        public long responseCode { get { return m_ResponseCode; } }

        public DownloadHandler downloadHandler { get { return m_Handler; } }

        /// <summary>
        /// Dispose does nothing in this stub; in Unity it frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
