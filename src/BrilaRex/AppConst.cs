using System;
using BrilaRex.Extension.DateTimeExtension;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The game's constants and the values set while it runs.
    /// </summary>
    public class AppConst
    {
        public static bool DebugTestMode = false;
        // Streaming assets are copied file by file rather than unzipped.
        public static bool zipStreamingAssets = false;
        // Milliseconds a reply may take before Network.OnWaitingOutOfTime.
        public static int WaitServerTime = 10000;

        /// <summary>
        /// The one setting for the servers' address (GAME_SERVER_URL); every server URL below is
        /// built on it, so runs and tests can point it at this machine.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                return string.IsNullOrEmpty(url) ? "http://update-server.example" : url.TrimEnd('/');
            }
        }

        // Hot-update root, ending with '/'.
        public static string UpdateUrl { get { return ServerUrl + "/dow/Update/"; } }
        // Statistics: the query follows.
        public static string pointUrl { get { return ServerUrl + "/dow/Stat/point?"; } }
        public static string pingCollectUrl { get { return ServerUrl + "/dow/Stat/ping?"; } }
        public static string payUrl { get { return ServerUrl + "/dow/Pay/order"; } }

        public static string fileList = "files.txt";
        // Extra file lists, numbered from 1.
        public static string packageFilesPre = "files{0}.txt";
        public static string configFiles = "configfiles.txt";

        // Seconds since 1970 when the game started.
        public static string StartStamp = DateTime.UtcNow.ToTimeStamp().ToString();
        public static string UID = "0";
        public static string Contry = string.Empty;
        public static string Language = string.Empty;
        public static string MsgToken = string.Empty;

        /// <summary>
        /// True until the first update completes, which sets "isFirstTime".
        /// </summary>
        public static bool isFirstStartTime
        {
            get { return PlayerPrefs.GetInt("isFirstTime", 0) == 0; }
        }

        /// <summary>
        /// A server config entry kept by the resource check; "" for a missing key.
        /// </summary>
        public static string GetServerConfig(string key)
        {
            return PlayerPrefs.GetString(ELTools.PackageConfig.ServerConfigPrefix + key, string.Empty);
        }
    }
}
