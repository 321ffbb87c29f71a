/*
 * Holds the static settings that game startup and hot update read: bundle and Lua options, file
 * names, a local version key and server addresses. ServerConfigURL, HotUpdateUrl and
 * HotUpdateFileList are rebuilt from AppConst on every read. FileListName and GamePath are static
 * fields copied once from AppConst.fileList and Util.DataPath when the class is first initialized,
 * so later changes to those sources do not reach them.
 */
using UnityEngine;
using System;
using Z9.Util;
using BrilaRex;
using LitJson;

namespace ELTools
{
    //游戏参数配置
    public class PackageConfig
    {
        //-----------------------------------------
        //--------  游戏启动初始化参数
        //-------------------------------------
        // bundle 配置文件
        public const string BundleConfigFile = "BundleConfig.csv";
        // 游戏名
        public const string GameName = "DOW";
        // bundle后缀
        public const string BundleSuffix = ".unity3d";

        //-------------------------------------
        //-----缓存相关参数
        //---------------------------------------
        public const string LuaTempPath = "Lua/";
        // 是否使用Lua bundle 用于更新
        public static bool LuaBundleMode = true;
        // 是否使用字节格式lua
        public static bool LuaByteMode = false;
        public const string BundleListName = "BundleList.csv";
        public const string Version = "Version:";
        //服务器参数配置
        public static string ServerConfigURL { get { return AppConst.ServerUrl + "/dow/Update/ServerConfig/ServerConfig.conf"; } }

        //本地版本key
        public const string LocalVersionKey = "LOCAL_VERSION_KEY";

        public const string ServerConfigPrefix = "SERVER_CONFIG_";

        public static string HotUpdateUrl
        {
            get
            {
                // Always appends the Android folder, whatever platform is running.
                return BrilaRex.AppConst.UpdateUrl + "/Android/";
            }

        }

        public static string HotUpdateFileList
        {
            get
            {
                // Joined at read time, so reassigning FileListName changes the result.
                return HotUpdateUrl + FileListName; 
            }
        }
        // 文件列表名称
        public static string FileListName = AppConst.fileList;
        // 本地版本文件读取地址
        public static string StreamingVersionFile = "StreamingVersion.txt";
        // 升级详情文件
        public const string UpgradeDetailFileName = "UpgradeDetail.txt";

        // 当前版本
        public static string CurrentVersion = "0.0.3";
        // 游戏文件写入路径
        public static string GamePath = Util.DataPath;


        

      
    }
}
