// Stand-in for the engine's downloads: WWW and AsyncOperation, doing real HTTP GETs (or reading a
// local file for a path or file:// URL) on a worker thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal volatile float m_Progress;
        internal volatile bool m_IsDone;

        public float progress { get { return m_Progress; } }

        public bool isDone { get { return m_IsDone; } }
    }

    /// <summary>
    /// One GET: the body, the status code and an error text as the engine words it.
    /// </summary>
    internal sealed class WebFetch
    {
        public byte[] bytes;
        public long responseCode;
        public string error;

        public static void Start(string url, Action<WebFetch> done)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                WebFetch f = new WebFetch();
                try
                {
                    Uri uri;
                    if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
                    {
                        string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                        f.bytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                        request.Timeout = 10000;
                        try
                        {
                            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                            {
                                f.Read(response);
                            }
                        }
                        catch (WebException e)
                        {
                            HttpWebResponse response = e.Response as HttpWebResponse;
                            if (response == null) throw;
                            using (response) f.Read(response);
                            f.error = "HTTP/1.1 " + f.responseCode + " " + response.StatusDescription;
                        }
                    }
                }
                catch (Exception e)
                {
                    f.error = e.Message;
                    if (f.bytes == null) f.bytes = new byte[0];
                }
                done(f);
            });
        }

        void Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                bytes = buffer.ToArray();
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        readonly string m_Url;
        volatile WebFetch m_Result;

        public WWW(string url)
        {
            m_Url = url;
            WebFetch.Start(url, f => m_Result = f);
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_Result != null; } }

        public byte[] bytes { get { return m_Result == null ? new byte[0] : m_Result.bytes; } }

        public string text { get { return m_Result == null ? string.Empty : Encoding.UTF8.GetString(m_Result.bytes); } }

        public string error { get { return m_Result == null ? null : m_Result.error; } }

        /// <summary>
        /// Dispose does nothing here, so a running download still completes; Unity's WWW aborts it
        /// and frees its data.
        /// </summary>
        public void Dispose() { }
    }
}
