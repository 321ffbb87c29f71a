/*
 * Loads start-up configuration for the app. InitStart registers the config search folder with a
 * ConfigLoader and, when that loader works from zipped data, registers each bundle listed in a
 * manifest file. Separately, a table of start-up language IDs is read lazily from a CSV on the
 * first GetStartUpLangID call, so lookups need no prior setup. Awake must run before InitStart,
 * because InitStart uses the loader that Awake creates.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace BrilaRex
{
    public class ConfigManager : BaseManager
    {
        /// <summary>
        /// Created in Awake; InitStart calls methods on it.
        /// </summary>
        ConfigLoader loader;

        /// <summary>
        /// Maps keys to language values from the start-up CSV and is filled on the first lookup.
        /// </summary>
        Dictionary<string, string> m_startUpLangID = new Dictionary<string, string>();

        string StartUpLangFilePath
        {
            get
            {
                return Path.Combine(Util.DataPath, "StartUpLangID.csv");
            }
        }
        // Use this for initialization
        void Awake()
        {
            loader = new ConfigLoader();
        }

        public void InitStart()
        {
            InitConfigPath();
            InitConfigBundle();

            loadConfig();
        }

        private void InitStartUpLangID()
        {
            Debug.Log(string.Format("尝试读取{0}", StartUpLangFilePath));
            // A copy under the data path is used in place of the one built into Resources.
            if (File.Exists(StartUpLangFilePath))
            {
                Debug.Log("获取成功");
                string[] lines = File.ReadAllLines(StartUpLangFilePath);
                ProcessLangID(lines);
            }
            else
            {
                Debug.Log("读取失败，读取本地文件");
                TextAsset text = Resources.Load<TextAsset>("StartUpLangID");
                if (text != null)
                {
                    string content = text.text;
                    // The built-in asset is split on newline characters only.
                    string[] lines = content.Split('\n');
                    ProcessLangID(lines);
                }
                else
                {
                    Debug.LogError("错误，读取start up langID失败~");
                }
            }
        }

        private void ProcessLangID(string[] lines)
        {
            if(lines == null)
            {
                Debug.LogError("错误，转换start up langID失败~");
                return;
            }

            if(lines.Length  > 1)
            {
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] keyVal = lines[i].Split(',');
                    // Only the first two comma fields are used, and for a duplicate key the
                    // earliest row wins: rows "a,x" then "a,y" store a=x.
                    if(keyVal.Length >= 2 && !m_startUpLangID.ContainsKey(keyVal[0]))
                    {
                        m_startUpLangID.Add(keyVal[0], keyVal[1]);
                    }
                }
                Debug.Log("读取完毕");
                foreach (var keyVal in m_startUpLangID)
                {
                    Debug.Log(string.Format("key={0},val={1}", keyVal.Key, keyVal.Value));
                }
            }
        }

        private void InitConfigPath()
        {
            loader.AddSearchFullPath(Util.DataPath + "configfile");
        }

        private void InitConfigBundle()
        {
            // Bundles are only registered when the loader reads zipped data.
            if(loader.beZip)
            {
                string fileBundle = Util.DataPath + AppConst.configFiles;
                if(File.Exists(fileBundle))
                {
                    string[] lines = File.ReadAllLines(fileBundle);
                    for(int i = 0;i < lines.Length; ++i)
                    {
                        // Each manifest line is split on '|', and only the first field is passed
                        // on as the bundle name.
                        string[] KeyVal = lines[i].Split('|');
                        loader.AddBundle(KeyVal[0]);
                    }
                }
            }
        }

        private void loadConfig()
        {
        }

        //获取启动时的配置语言
        public string GetStartUpLangID(string key)
        {
            // An empty table triggers the load, so if loading yields no rows, each call tries
            // reading again.
            if(m_startUpLangID.Count == 0)
            {
                InitStartUpLangID();
            }

            if(!m_startUpLangID.ContainsKey(key))
            {
                Debug.LogWarning(string.Format("尝试获取start up 失败：key= {0}", key));

                // A missing key comes back unchanged, so callers still get a usable string.
                return key;
            }
            else
            {
                return m_startUpLangID[key];
            }
        }
    }
}
