using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using LuaInterface;
using UnityEngine;

namespace BrilaRex
{
    public static class Util
    {
        /// <summary>
        /// The writable data folder, ending with a separator.
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// The packaged content, ending with a separator.
        /// </summary>
        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        /// <summary>
        /// The data folder must be writable; nothing starts otherwise.
        /// </summary>
        public static bool CheckEnvironment()
        {
            try
            {
                Directory.CreateDirectory(DataPath);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Data path is not usable: " + DataPath + " " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Calls the Lua function module.func and answers its results; null when Lua is not
        /// running or there is no such function.
        /// </summary>
        public static object[] CallMethod(string module, string func, params object[] args)
        {
            LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (luaMgr == null) return null;
            return luaMgr.CallFunction(module + "." + func, args);
        }

        /// <summary>
        /// Calls a Lua function taken from a table; anything else is ignored.
        /// </summary>
        public static object[] CallMethod(object func, params object[] args)
        {
            LuaFunction luaFunc = func as LuaFunction;
            if (luaFunc == null) return null;
            return luaFunc.Call(args);
        }

        public static void ClearMemory()
        {
            GC.Collect();
            LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (luaMgr != null) luaMgr.LuaGC();
        }

        public static string md5file(string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(fs);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// A byte count for display: 512B, 1.50KB, 2.25MB.
        /// </summary>
        public static string CountSizeString(long size)
        {
            if (size < 1024) return size + "B";
            if (size < 1024 * 1024) return (size / 1024f).ToString("F2") + "KB";
            if (size < 1024L * 1024 * 1024) return (size / (1024f * 1024f)).ToString("F2") + "MB";
            return (size / (1024f * 1024f * 1024f)).ToString("F2") + "GB";
        }

        /// <summary>
        /// Posts the form data and answers the response body.
        /// </summary>
        public static string HttpPost(string url, string data)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, "POST", data);
            }
        }
    }
}
