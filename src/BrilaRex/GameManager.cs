/*
 * Drives startup and runs per-frame upkeep for the network layer. On Awake it starts a resource
 * check, then picks a path from its result: go straight to init, prompt for an update, or quit. A
 * separate coroutine path compares a streaming-assets version file with the one saved in
 * PlayerPrefs and, on mismatch, unzips or copies bundled files into Util.DataPath before handing
 * off to the update coroutine. Each frame it reports reply ping statistics over HTTP every
 * interval and times out requests still waiting for a server reply. SaveSN and ChargeOffSN share a
 * lock-guarded timestamp table with that report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BrilaRex
{
    public class GameManager : BaseManager
    {
        /// <summary>
        /// Set true only by OnInitialize, once ResManager has finished initializing.
        /// </summary>
        protected static bool initialize = false;
        public static GameObject UIRoot = null;
        public static GameObject GameRoot = null;
        public static bool StartSceenShot = false;

        /// <summary>
        /// Seconds of Time.deltaTime gathered before a ping report is sent and the statistics
        /// reset.
        /// </summary>
        private float m_pingInterval = 60; // 1 min
        /// <summary>
        /// Ping samples are kept in DateTime ticks (100 ns each); ResetPing seeds this with a large
        /// value so the first sample replaces it.
        /// </summary>
        private int m_minPing;
        private int m_maxPing;
        private int m_totalPing;
        private int m_pingTimes;
        private float m_pingTimer = 0.0f;
        /// <summary>
        /// Send time in ticks for each sequence number, held until ChargeOffSN turns it into a
        /// sample.
        /// </summary>
        private Dictionary<Int32, Int64> m_msgTimeStamp = new Dictionary<int, long>();
        private static Action rm;
        /// <summary>
        /// Guards the ping fields and m_msgTimeStamp across SaveSN, ChargeOffSN and the report in
        /// UpdatePing.
        /// </summary>
        private readonly object m_lockObj = new object();

        /// <summary>
        /// Seconds between checks for replies that are overdue.
        /// </summary>
        private float checkInterval = 1f;
        /// <summary>
        /// Seconds gathered since the last overdue check; it keeps its remainder rather than
        /// resetting to zero.
        /// </summary>
        private float checkTimer;
        /// <summary>
        /// Reused MsgWaitingData objects; ReturnMsgWaitingData caps it at 10.
        /// </summary>
        private Queue<MsgWaitingData> msgWaitingDataPool = new Queue<MsgWaitingData>();
        /// <summary>
        /// Requests still waiting for a reply, keyed by sequence number; its count going 0→1 or 1→0
        /// shows or hides the Lua waiting indicator.
        /// </summary>
        private Dictionary<int, MsgWaitingData> msgSnWaitingDict = new Dictionary<int, MsgWaitingData>();

        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Order matters: the resource check starts before the roots are found, and ResetPing runs
        /// last so the min-ping sentinel is in place before Update first reports.
        /// </summary>
        private void Init()
        {
            // Turns off all Unity logger output for the rest of the session, including the
            // Debug.Log calls in this class.
            UnityEngine.Debug.logger.logEnabled = false;
            AppFacade.Instance.GetManager<SoundManager>("SoundManager").PlayBGMFromRes("m_battle");
            DontDestroyOnLoad(gameObject);  // 防止销毁自己
            // Only starts the checker; its callbacks (OnResCheckFin, OnResCheckProgressing,
            // OnNeedUpdate) carry startup on in later frames.
            CheckExtractResource(); //释放资源
            Screen.sleepTimeout = ScreenSleepTimeout.NeverSleep;

            Application.targetFrameRate = 30;
            UIRoot = GameObject.Find("UI Root");
            // UIRoot must be found while the first scene is loaded; once kept with
            // DontDestroyOnLoad it survives later scene changes.
            DontDestroyOnLoad(UIRoot);
            HaveRoot();
            ResetPing();
        }

        /// <summary>
        /// Looks up "Game Root" again each time it is called, then calls the Lua Launcher.Reset
        /// entry.
        /// </summary>
        public static void HaveRoot()
        {
            GameRoot = GameObject.Find("Game Root");
            Util.CallMethod("Launcher", "Reset");  // 启动游戏入口
        }

        /// <summary>
        /// When the version in StreamingVersion.txt equals the one saved in PlayerPrefs, extraction
        /// is skipped; otherwise files are unzipped or copied into Util.DataPath first. Either way
        /// the flow ends in OnUpdateResource.
        /// </summary>
        IEnumerator LoadStreamingAssetVersion()
        {
            string filePath = Application.streamingAssetsPath + "/StreamingVersion.txt";
            WWW www = new WWW(filePath);
            yield return www;

            if (www.isDone)
            {
                string version = www.text;
                // Trailing CR/LF is trimmed so that a file saved with a final newline still equals
                // the stored version string.
                version = version.TrimEnd('\r', '\n');
                string curVersion = PlayerPrefs.GetString("StreamingVersion");
                UnityEngine.Debug.LogWarning("当前资源版本:" + version);
                UnityEngine.Debug.LogWarning("当前使用资源版本:" + curVersion);
                if (curVersion == version)
                {
                    StartCoroutine(OnUpdateResource());
                }
                else
                {
                    // The zip path hands off to another coroutine, which saves the version itself.
                    if (AppConst.zipStreamingAssets)
                    {
                        UnzipStreamingAsset(version);
                    }
                    else
                    {
                        UnityEngine.Debug.Log ("!!!!!!!!!!!!!!Start copy file to persistent");
                        LuaHelper.SendTimeInfoByHttp(Enum_MainTime.startCopyToPersistentDataPath);
                        FirstPage.Instance.ShowLoading();
                        // Unity .meta files are left out of the copy. The package on Android
                        // cannot be listed, so there the files are the ones its file list names,
                        // and the list itself.
                        string[] files;
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            WWW list = new WWW(Util.AppContentPath() + AppConst.fileList);
                            yield return list;
                            // Each non-blank line is split on '|' and only the first field, the
                            // relative path, is kept; e.g. "lua/main.lua|abc|123" gives
                            // AppContentPath() + "lua/main.lua".
                            files = list.text.Split('\n').Where(line => line.Trim() != string.Empty).Select(line => Util.AppContentPath() + line.Split('|')[0].Trim()).Concat(new[] { Util.AppContentPath() + AppConst.fileList }).ToArray();
                        }
                        else
                        {
                            files = Directory.GetFiles(Application.streamingAssetsPath, "*.*", SearchOption.AllDirectories).Where(file => !file.EndsWith(".meta")).ToArray();
                        }

                        {
                            int i = 0;

                            while (i < files.Length)
                            {
                                string file = files[i];

                                // Maps each source path to the same relative path under
                                // Util.DataPath, then normalises separators to '/'.
                                string newPath = file.Replace(Application.streamingAssetsPath, Util.DataPath);
                                newPath = newPath.Replace("\\", "/");

                                if (!Directory.Exists(Path.GetDirectoryName(newPath)))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(newPath));
                                }

                                // On Android the file sits inside the package and can only be read
                                // through WWW, one file per frame; elsewhere File.Copy overwrites
                                // in place.
                                if (Application.platform == RuntimePlatform.Android)
                                {
                                    using (var _www = new WWW(file))
                                    {
                                        yield return _www;

                                        if (_www.isDone)
                                        {
                                            File.WriteAllBytes(newPath, _www.bytes);
                                        }

                                        string fileName = System.IO.Path.GetFileName(file);
                                        UnityEngine.Debug.Log(string.Format("Copy file {0} -> {1}", fileName, newPath));
                                        // Progress is reported as the index i out of files.Length,
                                        // so the last file shows as length-1 of length.
                                        facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在准备启动文件:>" + fileName, i, files.Length));
                                    }
                                }
                                else
                                { 
                                    string fileName = System.IO.Path.GetFileName(file);
                                    UnityEngine.Debug.Log(string.Format("Copy file {0} -> {1}", fileName, newPath));
                                    System.IO.File.Copy(file, newPath, true);
                                    facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在准备启动文件:>" + fileName, i, files.Length));
                                }
                                i++;
                            }
                        }

                        facade.RemoveMultiCommand("InitExtract");

                        UnityEngine.Debug.LogWarning("Current version:" + version);
                        // The version is stored only after every file has been written, so a copy
                        // cut short is run again in full on the next launch.
                        PlayerPrefs.SetString("StreamingVersion", version);

                        LuaHelper.SendTimeInfoByHttp(Enum_MainTime.finishCopyToPersistentDataPath);
                        StartCoroutine(OnUpdateResource());
                    }
                }
            }
        }

        /// <summary>
        /// Turns each checker stage into an "InitExtract" progress message. When the server config
        /// ShowUpdateDebugInfo is "yes" in any letter case, verify and download show the file name.
        /// Other check types send nothing.
        /// </summary>
        private void OnResCheckProgressing(ELTools.ResCheckType checkType, string fileName, int cur, int total)
        {
            switch (checkType)
            {
                case ELTools.ResCheckType.VERIFY:
                    if (AppConst.GetServerConfig("ShowUpdateDebugInfo").ToLower() == "yes")
                    {
                        facade.SendMessageCommand("InitExtract", InitExtractMessage.Create(string.Format("文件校驗:{0}  ", fileName), cur, total));
                    }
                    else
                    { 
                        facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在進行文件校驗(恭喜你，此過程不消耗流量噢)...", cur, total));
                    }
                    break;
                case ELTools.ResCheckType.CHECKUPDATE:
                    facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在檢測是否需要更新呢...", cur, total));
                    break;
                case ELTools.ResCheckType.DOWNLOAD:
                    if (AppConst.GetServerConfig("ShowUpdateDebugInfo").ToLower() == "yes")
                    {
                        facade.SendMessageCommand("InitExtract", InitExtractMessage.Create(string.Format("文件下載:{0}  ", fileName), cur, total));
                    }
                    else
                    {
                        facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在下載更新文件...", cur, total));
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the checker's final result. "UpdateMessage" is removed first because
        /// OnNeedUpdate may have registered it. On LOW_VERSION the app cannot go on, so the
        /// prompt's action opens VersionDownloadURL when set and quits either way.
        /// </summary>
        private void OnResCheckFin(ELTools.ResCheckRst rst)
        {
            AppFacade.Instance.RemoveMultiCommand("UpdateMessage");
                        
            switch (rst)
            {
                case ELTools.ResCheckRst.SUCCESS:
                    OnResourceInited();
                    break;
                case ELTools.ResCheckRst.FAILED:
                    Application.Quit();
                    break;
                case ELTools.ResCheckRst.LOW_VERSION:
                    ConfigManager configManager = AppFacade.Instance.GetManager<ConfigManager>("ConfigManager");
                    string startUpLangInfo = configManager.GetStartUpLangID("10011");
                    string downloadTips = AppConst.GetServerConfig("ShowVersionDownloadTips");
                    FirstPage.Instance.SetUpgradeTips("10014", downloadTips, () =>
                    {
                        // An empty VersionDownloadURL skips opening a page and only quits.
                        if (AppConst.GetServerConfig("VersionDownloadURL") != string.Empty)
                        {
                            WWW _www = new WWW(AppConst.GetServerConfig("VersionDownloadURL"));
                        
                            Application.OpenURL(_www.url);
                        }
                        Application.Quit();
                    }, null, "10012", string.Empty);
                    break;
            }
        }
                
        /// <summary>
        /// Called when the checker finds files to download. The tip text is the startup language
        /// string 10011 with its {0} filled by the readable size, then a newline and the server's
        /// upgrade detail.
        /// </summary>
        private void OnNeedUpdate(long updateSize, string upgradeDetail)
        {
            // Registered before the prompt so the confirm action can send UpdateState.choice to
            // it.
            facade.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
            ConfigManager configManager = AppFacade.Instance.GetManager<ConfigManager>("ConfigManager");
            string startUpLangInfo = configManager.GetStartUpLangID("10011");           
            string desc = string.Format("{0}\n{1}", string.Format(startUpLangInfo, Util.CountSizeString(updateSize)), upgradeDetail);
            FirstPage.Instance.SetUpgradeTips("10014", desc, () =>
            {
                facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.choice, string.Empty));       
                FirstPage.Instance.HideUpgradeTips();
            }, null, "10012", string.Empty);
        }

        /// <summary>
        /// ResourcesChecker is attached to this GameObject. If CreateInstance yields a null or
        /// destroyed object, Unity's bool conversion is false and startup does not go on from here.
        /// </summary>
        public void CheckExtractResource()
        {
            ELTools.ResourcesChecker checker = ELTools.ResourcesChecker.CreateInstance(this.gameObject);
            if (checker)
            {
                checker.CheckResources(OnResCheckFin, OnResCheckProgressing, OnNeedUpdate);
            }
        }
        
        /// <summary>
        /// Records the copy-start time, then runs the zip extraction as a coroutine.
        /// </summary>
        void UnzipStreamingAsset(string version)
        {
            LuaHelper.SendTimeInfoByHttp(Enum_MainTime.startCopyToPersistentDataPath);
            StartCoroutine(OnExtractResource(version));
        }

        /// <summary>
        /// Wipes Util.DataPath, brings StreamingAssets.zip across from streaming assets, and
        /// unpacks it entry by entry with SharpZipLib. It yields once per file so progress can
        /// draw. It then deletes the zip, saves the version and starts the update coroutine.
        /// </summary>
        IEnumerator OnExtractResource(string version)
        {
            FirstPage.Instance.ShowLoading();

            string dataPath = Util.DataPath;
            // Deleting and recreating the data folder makes the unzip start from an empty tree, so
            // no files from an earlier version remain.
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
            Directory.CreateDirectory(dataPath);

            string resPath = Application.streamingAssetsPath;
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
            Directory.CreateDirectory(dataPath);

            string infile = resPath + "/StreamingAssets.zip";
            // Plain concatenation, so Util.DataPath must end with a path separator for the zip to
            // land inside it.
            string outfile = dataPath + "StreamingAssets.zip";

            if (File.Exists(outfile)) File.Delete(outfile);

            // As with the file copy, Android's packaged streaming assets are read through WWW and
            // written out as bytes.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else File.Copy(infile, outfile, true);

            yield return new WaitForEndOfFrame();

            string zipFilePath = dataPath + "StreamingAssets.zip";

            if (File.Exists(zipFilePath))
            {
                using (FileStream compressed = File.OpenRead(zipFilePath))
                {
                    dataPath = Path.GetFullPath(dataPath);
                    using (var decompressor = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(compressed))
                    {
                        for (var entry = decompressor.GetNextEntry(); entry != null; entry = decompressor.GetNextEntry())
                        {
                            string name = entry.Name;
                            // Leading '\' or '/' is stripped so Path.Combine treats the name as
                            // relative; a rooted second argument would make Combine discard
                            // dataPath.
                            if (entry.IsDirectory && entry.Name.StartsWith("\\"))
                            {
                                name = entry.Name.TrimStart('\\');
                            }                        
                            if (name.StartsWith("/"))
                            {
                                name = name.TrimStart('/');
                            }
                            string filePath = System.IO.Path.Combine(dataPath, name);                        
                            string directoryPath = System.IO.Path.GetDirectoryName(filePath);
                            // Progress is the decompressor's byte position over the compressed
                            // file length, both cast to int.
                            facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在解包文件:>" + name, (int)decompressor.Position, (int)compressed.Length));
            
                            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                            {
                                Directory.CreateDirectory(directoryPath);
                            }

                            //目录文件专门用来做目录占位，是可以没有的
                            if (entry.IsDirectory)
                            {
                                // Directory entries only ensure their folder exists; no file is
                                // written for them.
                                continue;
                            }

                            // Each entry is streamed out in 2048-byte chunks until Read returns 0
                            // at the end of that entry.
                            byte[] data = new byte[2048];
                            using (FileStream streamWriter = File.Create(filePath))
                            {
                                int size;
                                while ((size = decompressor.Read(data, 0, data.Length)) > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                            }

                            // Yields after each file so a large archive is spread over frames
                            // instead of blocking one.
                            yield return 0;
                        }
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Zip不存在: " + zipFilePath);
            }

            // The zip is removed whether or not unpacking ran, and the version is still saved
            // afterwards.
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }

            facade.RemoveMultiCommand("InitExtract");
            UnityEngine.Debug.LogWarning("记录当前版本号:" + version);
            PlayerPrefs.SetString("StreamingVersion", version);

            LuaHelper.SendTimeInfoByHttp(Enum_MainTime.finishCopyToPersistentDataPath);
            StartCoroutine(OnUpdateResource());
        }

        /// <summary>
        /// Copies a list file named filesName from AppContentPath() into dataPath, reads it back,
        /// and copies every file its lines name. A line's first '|' field is the relative path. It
        /// waits a frame per file and ends with a 1-of-1 "done" message.
        /// </summary>
        IEnumerator OnExtractResource(string filesName, string dataPath)
        {
            string resPath = Util.AppContentPath();
            string infile = resPath + filesName;
            string outfile = dataPath + filesName;

            if (File.Exists(outfile)) File.Delete(outfile);
            facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("準備解包:>" + filesName, 0, 1));

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else File.Copy(infile, outfile, true);

            yield return new WaitForEndOfFrame();

            // 释放所有文件到数据目录
            string[] files = File.ReadAllLines(outfile);

            {
                int i = 0;
                while (i < files.Length)
                {
                    string file = files[i];
                    // Only fs[0] is used; the other '|' fields of a line are ignored here.
                    string[] fs = file.Split('|');
                    infile = resPath + fs[0];
                    outfile = dataPath + fs[0];

                    facade.SendMessageCommand("InitExtract", InitExtractMessage.Create("正在解包文件:>" + fs[0], i, files.Length));

                    string dir = Path.GetDirectoryName(outfile);
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    // An existing target is deleted before the write, so each listed file is
                    // replaced outright.
                    if (File.Exists(outfile)) File.Delete(outfile);
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        WWW www = new WWW(infile);
                        yield return www;

                        if (www.isDone)
                        {
                            File.WriteAllBytes(outfile, www.bytes);
                        }
                        yield return 0;
                    }
                    else File.Copy(infile, outfile, true);
                    yield return new WaitForEndOfFrame();

                    i++;
                }
            }
            // 0.1 s pause after the final message, presumably so it is drawn before the caller
            // goes on.
            facade.SendMessageCommand("InitExtract", InitExtractMessage.Create(filesName + "解包完成!!!", 1, 1));
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Sends the start-update timing mark, then yields on UpdateManager's update routine.
        /// </summary>
        IEnumerator OnUpdateResource()
        {
            LuaHelper.SendTimeInfoByHttp(Enum_MainTime.startUpdateResourceHaveStat);
            yield return UpdateManager.OnUpdateResourceHaveStat();
        }

        public void OnResourceInited()
        {
            // The callback runs once the "StreamingAssets" resources are ready; it marks
            // initialization and sends UpdateState.complete through a freshly registered
            // "UpdateMessage" command.
            ResManager.Initialize("StreamingAssets", delegate()
            {
                Debug.Log("Initialize OK!!!");
                OnInitialize();
                facade.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
                facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.complete));
            });
        }

        void OnInitialize()
        {
            initialize = true;
        }

        /// <summary>
        /// Shuts down the network manager and the Lua state when this persistent object is
        /// destroyed, each only if present.
        /// </summary>
        void OnDestroy()
        {
            if (NetManager != null)
            {
                NetManager.Unload();
            }

            if (LuaManager != null)
            {
                LuaManager.Close();
            }
            Debug.Log("~GameManager was destroyed");
        }

        /// <summary>
        /// 关闭第一个场景
        /// </summary>
        public static void CloseFirst()
        {
            FirstPage.Instance.Close();
        }

        /// <summary>
        /// 统计平均ping
        /// </summary>
        public void ChargeOffSN(Int32 sn)
        {
            // The lock keeps the read, the statistics update and the removal together against
            // SaveSN and the report in UpdatePing.
            lock (m_lockObj)
            {
                // Only sequence numbers recorded by SaveSN count; a second reply for the same sn
                // finds no entry and adds no sample.
                if (m_msgTimeStamp.ContainsKey(sn))
                {
                    // Elapsed time in ticks; e.g. a reply 45 ms after sending gives 450000.
                    int ping = (int) (System.DateTime.Now.Ticks - m_msgTimeStamp[sn]);
                    m_minPing = Mathf.Min(ping, m_minPing);
                    m_maxPing = System.Math.Max(ping, m_maxPing);
                    m_totalPing += ping;
                    ++m_pingTimes;
                    m_msgTimeStamp.Remove(sn);
                }
            }
        }

        /// <summary>
        /// Stamps the send time for sn; saving the same sn again overwrites the earlier stamp.
        /// </summary>
        public void SaveSN(Int32 sn)
        {
            lock (m_lockObj)
            {
                m_msgTimeStamp[sn] = System.DateTime.Now.Ticks;
            }
        }

        private void ResetPing()
        {
            // Sentinel that the first sample always undercuts. If a report goes out with no
            // samples, the min field carries this value scaled, about 10000, and max is 0.
            m_minPing   = 99999999;
            m_maxPing   = 0;
            m_totalPing = 0;
            m_pingTimes = 0;
            m_pingTimer = 0f;
            m_msgTimeStamp.Clear();
        }

        /// <summary>
        /// Runs ping reporting, reply timeouts and, in debug test mode only, the delayed debug
        /// socket actions, each frame in that order.
        /// </summary>
        void Update()
        {
            UpdatePing();
            UpdateMsgWaitingState();
            if (AppConst.DebugTestMode)
            {
                UpdateDebugSocket();
            }
        }

        private void UpdatePing()
        {
            m_pingTimer += Time.deltaTime;
            if (m_pingTimer >= m_pingInterval)
            {
                // Under the lock that SaveSN and ChargeOffSN take, so no sample comes between the
                // report and the reset.
                lock (m_lockObj)
                {
                    // Ticks × 0.0001 gives milliseconds. The average is an integer tick division
                    // first; e.g. total 3000000 over 3 samples → 1000000 ticks → 100 ms. Dividing
                    // by Math.Max(count, 1) avoids a divide by zero when no reply came in.
                    LuaHelper.SendPingInfoByHttp(
                        Mathf.RoundToInt(m_totalPing/Math.Max(m_pingTimes,1)*0.0001f),
                        Mathf.RoundToInt(m_minPing*0.0001f),
                        Mathf.RoundToInt(m_maxPing*0.0001f),
                        Mathf.RoundToInt(m_pingInterval),
                        m_pingTimes);
                    ResetPing();
                }
            }
        }

        /// <summary>
        /// Takes a pooled object when one is free; otherwise allocates a new one. Callers overwrite
        /// every field.
        /// </summary>
        private MsgWaitingData GetOneMsgWaitingData()
        {
            if (msgWaitingDataPool.Count > 0)
            {
                return msgWaitingDataPool.Dequeue();
            }
            else
            {
                return new MsgWaitingData();
            }
        }

        private void ReturnMsgWaitingData(MsgWaitingData mwd)
        {
            // Beyond 10 pooled objects, returned ones are dropped and left to the garbage
            // collector.
            if (mwd != null && msgWaitingDataPool.Count < 10)
            {
                msgWaitingDataPool.Enqueue(mwd);
            }
        }

        /// <summary>
        /// Registers a request as awaiting its reply, stamped with the current time for
        /// UpdateMsgWaitingState.
        /// </summary>
        public void AddWaitingForSn(Int16 type, Int32 sn)
        {
            MsgWaitingData tmp = GetOneMsgWaitingData();
            tmp.type = type;
            tmp.sn = sn;
            tmp.startTime = DateTime.Now.Ticks;
            // Dictionary.Add throws on a duplicate sn, so each sn may be waiting only once at a
            // time.
            msgSnWaitingDict.Add(sn,tmp);
            // The indicator is shown only on the transition from zero to one pending request.
            if (msgSnWaitingDict.Count == 1)
            {
                Util.CallMethod ("_G","ShowWaiting");
            }
        }

        /// <summary>
        /// Does nothing for an sn that is not waiting. It hides the indicator only when the last
        /// pending request clears.
        /// </summary>
        public void RemoveWaitingForSn(int sn)
        {
            MsgWaitingData tmp = null;
            msgSnWaitingDict.TryGetValue(sn, out tmp);
            if (tmp != null)
            {
                ReturnMsgWaitingData(tmp);
                msgSnWaitingDict.Remove(sn);
                if (msgSnWaitingDict.Count == 0)
                {
                    Util.CallMethod ("_G","HideWaiting");
                }
            }
        }

        /// <summary>
        /// Passes the request's ToString text to the Lua Network.OnWaitingOutOfTime, then removes
        /// it, which may hide the waiting indicator.
        /// </summary>
        private void OnWaitingOutOfTime(int sn)
        {
            MsgWaitingData msg = msgSnWaitingDict[sn];
            Util.CallMethod ("Network", "OnWaitingOutOfTime",msg.ToString());
            RemoveWaitingForSn(sn);
        }

        /// <summary>
        /// Checks at most once per checkInterval. Elapsed ticks × 0.0001 (milliseconds) is compared
        /// with AppConst.WaitServerTime.
        /// </summary>
        private void UpdateMsgWaitingState()
        {
            checkTimer += Time.deltaTime;
            if (checkTimer < checkInterval)
            {
                return;
            }
            // Subtracting rather than zeroing keeps the leftover time; e.g. 1.03 s gathered leaves
            // 0.03 s toward the next check.
            checkTimer -= checkInterval;
            // -1 marks "none found", so an sn below zero is never timed out here.
            int outOfTimeKey = -1;
            foreach(var kvp in msgSnWaitingDict)
            {
                MsgWaitingData mwd = kvp.Value;
                // Only the last overdue entry met in enumeration order is kept, so one request
                // times out per check; any others are handled on later checks.
                if (Mathf.Round((DateTime.Now.Ticks - mwd.startTime) * 0.0001f) > AppConst.WaitServerTime)
                {
                    outOfTimeKey = mwd.sn;
                }
            }

            // Handled after the loop because removing from msgSnWaitingDict during foreach would
            // throw InvalidOperationException.
            if (outOfTimeKey >= 0)
            {
                OnWaitingOutOfTime(outOfTimeKey);
            }
        }

        /// <summary>
        /// One pending request: its sequence number, message type and send time in DateTime ticks.
        /// </summary>
        private class MsgWaitingData
        {
            public int sn;
            public long startTime;
            public int type;

            public override string ToString()
            {
                // startTime holds DateTime ticks, so it rebuilds a DateTime directly and prints it
                // in the round-trip "o" format.
                DateTime dt = new DateTime(this.startTime);
                return string.Format("Message Waiting: sn={0}, type={1}, startTime={2} ",sn,type,dt.ToString("o"));
            }
        }

        #region debug only code

        /// <summary>
        /// Extra delay in milliseconds added to each queued debug action.
        /// </summary>
        private long m_simulateSocketDelay;
        public long SimulateSocketDelay
        {
            get { return m_simulateSocketDelay; }
            set { m_simulateSocketDelay = value; }
        }

        /// <summary>
        /// Debug actions waiting until their trigger time; only drained while
        /// AppConst.DebugTestMode is on.
        /// </summary>
        List<DebugSocketItem> m_debugSocketDataItems = new List<DebugSocketItem>();

        private class DebugSocketItem
        {
            public Int64 triggerTick;
            public Action fuckTheSocket;
        }

        public void Debug_SocketDelay(Action fuckTheSocket)
        {
            if (fuckTheSocket != null)
            {
                DebugSocketItem socketItem = new DebugSocketItem();
                // Trigger time in milliseconds: current ticks ÷ TicksPerMillisecond plus the
                // simulated delay; e.g. delay 500 fires about half a second later.
                socketItem.triggerTick = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + m_simulateSocketDelay;
                socketItem.fuckTheSocket = fuckTheSocket;
                m_debugSocketDataItems.Add(socketItem);
            }
        }

        /// <summary>
        /// Runs and removes every action whose trigger time has passed.
        /// </summary>
        private void UpdateDebugSocket()
        {
            // Walks backwards so RemoveAt(i) does not shift entries that are still to be visited.
            for (int i = m_debugSocketDataItems.Count - 1; i >= 0; i--)
            {
                var cur = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                if (cur >= m_debugSocketDataItems[i].triggerTick)
                {
                    m_debugSocketDataItems[i].fuckTheSocket.Invoke();
                    m_debugSocketDataItems.RemoveAt(i);
                }
            }
        }
        #endregion
    }
}
