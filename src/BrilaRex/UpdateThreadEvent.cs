using System;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography;
using UnityEngine;
using System.Net.Sockets;

namespace BrilaRex
{
    public class UpdateThreadEvent : AbstractThreadEvent
    {
        long curLoadSize;
        /// <summary>
        /// 此次下载的总大小
        /// </summary>
        long downSize;
        Action<NotiData> func;
        /// <summary>
        /// curLoadSize counts bytes fetched before this file, so progress covers the whole batch of
        /// downSize bytes.
        /// </summary>
        public UpdateThreadEvent(long curLoadSize, long downSize, Action<NotiData> func)
        {
            this.curLoadSize = curLoadSize;
            this.downSize = downSize;
            this.func = func;
        }

        /// <summary>
        /// evParams[0] is the source URL and evParams[1] the destination path. The download runs
        /// asynchronously, reports through ProgressChanged and ends in Completed.
        /// </summary>
        public override void UpdateEvent()
        {
            string address = evParams[0].ToString();
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadProgressChanged +=
                   new DownloadProgressChangedEventHandler(ProgressChanged);
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                webClient.DownloadFileAsync(
                    new Uri(address),
                    evParams[1].ToString());
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string str = Util.CountSizeString(curLoadSize + e.BytesReceived) + "/"
                + Util.CountSizeString(downSize);
            // Example: 40 MB fetched earlier, 10 MB received now and 100 MB total gives 0.5.
            facade.SendMessageCommand("UpdateProgress", ((float)(curLoadSize + e.BytesReceived))
                / downSize, str);
            Debug.Log("下载：" + str);
        }

        /// <summary>
        /// Fires once the file is written, whether or not the server sent its length, and passes
        /// on the saved file path; a failed download is passed on as UpdateFailed.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (func != null)
            { 
                func(new NotiData(e.Error == null ? "UpdateDownload" : "UpdateFailed", evParams[1].ToString()));
            }
        }
    }
}
