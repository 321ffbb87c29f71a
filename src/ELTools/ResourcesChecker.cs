/*
 * Runs the start-up resource check as one coroutine on a component that CreateInstance adds to a
 * host object. CheckResources stores the three callbacks, clears agreeDownLoad, registers the
 * InitExtract command and starts Check. Check reports each stage through m_onProgress, asks
 * through m_onNeedUpdate when files differ, and waits on the static agreeDownLoad before
 * downloading. Check ends by calling Finish, which removes InitExtract again and hands one
 * ResCheckRst to m_onFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BrilaRex;
using UnityEngine;

namespace ELTools
{
    /// <summary>
    /// Stage named in each progress call: VERIFY while hashing local files, CHECKUPDATE while
    /// comparing the server's list, DOWNLOAD while fetching.
    /// </summary>
    public enum ResCheckType
    {
        VERIFY,
        CHECKUPDATE,
        DOWNLOAD
    }

    /// <summary>
    /// LOW_VERSION means the server's Version is above PackageConfig.CurrentVersion; nothing is
    /// then verified or downloaded.
    /// </summary>
    public enum ResCheckRst
    {
        SUCCESS,
        FAILED,
        LOW_VERSION
    }

    /// <summary>
    /// The start's resource check: reads the server config, checks the version, verifies the local
    /// files against the local list, compares the server's list with it and, once the player
    /// agrees, downloads what differs and saves the server's list.
    /// </summary>
    public class ResourcesChecker : MonoBehaviour
    {
        /// <summary>
        /// Set when the player accepts the update prompt; the download waits for it.
        /// </summary>
        public static bool agreeDownLoad = false;

        private Action<ResCheckRst> m_onFinish;
        /// <summary>
        /// Arguments are stage, file path, count done and total: list line numbers for VERIFY and
        /// CHECKUPDATE, summed listed sizes for DOWNLOAD.
        /// </summary>
        private Action<ResCheckType, string, int, int> m_onProgress;
        private Action<long, string> m_onNeedUpdate;

        public static ResourcesChecker CreateInstance(GameObject host)
        {
            return host.AddComponent<ResourcesChecker>();
        }

        public void CheckResources(Action<ResCheckRst> onFinish, Action<ResCheckType, string, int, int> onProgress, Action<long, string> onNeedUpdate)
        {
            m_onFinish = onFinish;
            m_onProgress = onProgress;
            m_onNeedUpdate = onNeedUpdate;
            // Cleared so that an acceptance from an earlier check cannot start this check's
            // download without a new prompt.
            agreeDownLoad = false;
            // The progress the callback turns into InitExtract messages reaches the first page.
            AppFacade.Instance.RegisterCommand("InitExtract", typeof(InitExtractCommand));
            StartCoroutine(Check());
        }

        IEnumerator Check()
        {
            WWW www = new WWW(PackageConfig.ServerConfigURL);
            yield return www;
            if (www.error != null)
            {
                Finish(ResCheckRst.FAILED);
                yield break;
            }
            // key=value lines, kept for AppConst.GetServerConfig.
            foreach (string line in www.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                // eq > 0 skips lines with no '=' or an empty key, and only the first '=' splits,
                // so the line Version = 1.2.3 stores key Version with value 1.2.3; Trim also drops
                // a trailing carriage return.
                if (eq > 0)
                {
                    PlayerPrefs.SetString(PackageConfig.ServerConfigPrefix + line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
            }
            string version = AppConst.GetServerConfig("Version");
            // Compared as System.Version, so 1.10 counts as newer than 1.9; an empty server
            // Version skips the check.
            if (version != string.Empty && new Version(version) > new Version(PackageConfig.CurrentVersion))
            {
                Finish(ResCheckRst.LOW_VERSION);
                yield break;
            }

            // Local files whose md5 matches the local list, by path.
            string listFile = Util.DataPath + PackageConfig.FileListName;
            Dictionary<string, string> verified = new Dictionary<string, string>();
            // With no local list nothing is verified, so every entry of the server's list becomes
            // needed.
            string[] lines = File.Exists(listFile) ? File.ReadAllLines(listFile) : new string[0];
            for (int i = 0; i < lines.Length; i++)
            {
                string[] kv = lines[i].Split('|');
                // Entries are path|md5|size; lines with fewer fields are skipped but still counted
                // in the progress total.
                if (kv.Length < 3) continue;
                m_onProgress(ResCheckType.VERIFY, kv[0], i + 1, lines.Length);
                string file = Util.DataPath + kv[0];
                if (File.Exists(file) && Util.md5file(file) == kv[1].Trim())
                {
                    verified[kv[0]] = kv[1].Trim();
                }
                // One file is hashed per frame, so a long list is spread over many frames.
                yield return null;
            }

            www = new WWW(PackageConfig.HotUpdateFileList);
            yield return www;
            if (www.error != null)
            {
                Finish(ResCheckRst.FAILED);
                yield break;
            }
            string fileList = www.text;
            lines = fileList.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<string[]> needed = new List<string[]>();
            long size = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string[] kv = lines[i].Split('|');
                if (kv.Length < 3) continue;
                m_onProgress(ResCheckType.CHECKUPDATE, kv[0], i + 1, lines.Length);
                string md5;
                // Needed when the path was not verified locally or the server lists another md5
                // for it.
                if (!verified.TryGetValue(kv[0], out md5) || md5 != kv[1].Trim())
                {
                    needed.Add(kv);
                    size += long.Parse(kv[2]);
                }
            }

            if (needed.Count > 0)
            {
                www = new WWW(PackageConfig.HotUpdateUrl + PackageConfig.UpgradeDetailFileName);
                yield return www;
                if (www.error != null)
                {
                    Finish(ResCheckRst.FAILED);
                    yield break;
                }
                m_onNeedUpdate(size, www.text);
                // Polled once a frame with no time limit; until the player agrees, the check stays
                // here.
                while (!agreeDownLoad)
                {
                    yield return null;
                }

                long done = 0;
                foreach (string[] kv in needed)
                {
                    m_onProgress(ResCheckType.DOWNLOAD, kv[0], (int)done, (int)size);
                    www = new WWW(PackageConfig.HotUpdateUrl + kv[0]);
                    yield return www;
                    if (www.error != null)
                    {
                        Finish(ResCheckRst.FAILED);
                        yield break;
                    }
                    string file = Util.DataPath + kv[0];
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, www.bytes);
                    // Progress counts listed sizes, not bytes received: with files of 300 and 700,
                    // it reports 0, 300, 300 and 1000, each out of 1000.
                    done += long.Parse(kv[2]);
                    m_onProgress(ResCheckType.DOWNLOAD, kv[0], (int)done, (int)size);
                }
                // Saved only after every file is in place, so an interrupted download is checked
                // again on the next start.
                File.WriteAllText(listFile, fileList);
            }
            Finish(ResCheckRst.SUCCESS);
        }

        void Finish(ResCheckRst rst)
        {
            AppFacade.Instance.RemoveMultiCommand("InitExtract");
            m_onFinish(rst);
        }
    }
}
