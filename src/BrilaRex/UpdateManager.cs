/*
 * Updates game resources from a server by fetching remote file lists, comparing them with local
 * copies of those lists and the files on disk, downloading what differs, then initializing
 * ResManager and sending an UpdateMessage that reports completion. One flow,
 * OnUpdateResourceHaveStat followed by DownloadStart, measures the total size first and so can
 * report byte progress; the other, OnUpdateResource, downloads list by list as it compares. Each
 * download is queued as a thread event whose WebClient callback adds the local path to
 * downloadFiles or failedFiles, and the coroutines poll those lists every frame under one lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using UnityEngine;
using LuaInterface;
using UnityEngine.Networking;

namespace BrilaRex {

	public class UpdateInfo {

		public UpdateState state;
		public string message = "";

		public UpdateInfo (UpdateState state) {
			this.state = state;
			message=string.Empty;
		}

		public UpdateInfo (UpdateState state, string message) {
			this.state = state;
			this.message = message;
		}
	}

	/// <summary>
	/// One file to fetch: its URL, its path under Util.DataPath and its size from the remote list.
	/// </summary>
	public class DownData {
		public string urlfile;
		public string localfile;
		public long size;
	}

	/// <summary>
	/// A list's pending files, plus the remote list text and local list path needed to rewrite the
	/// local copy after downloading.
	/// </summary>
	public class DownDatas {
		public List<DownData> list;
		public string filetext;
		public string srcFile;
	}
	
	public class UpdateManager : BaseManager {
		
		/// <summary>
		/// Read from the PlayerPrefs key in DLS; sets how many package lists OnUpdateResource
		/// walks.
		/// </summary>
		public int downloadSign=0;
		public string DLS = "dls";
		public string url = AppConst.UpdateUrl+"Android/";

		

		private Dictionary<string,DownDatas> waitDownload_Dic=new Dictionary<string, DownDatas>();
		private List<string> downloadFiles=new List<string>();
		private List<string> failedFiles=new List<string>();
		private long downsize=0;
		private long curLoadSize = 0;
		private long addLoadSize = 0;
		private string currDownFile = string.Empty;

		//统计包内要更新的文件
		public IEnumerator OnUpdateResourceHaveStat() {
			facade.RegisterCommand ("UpdateMessage", typeof(UpdateMessageCommand));
			yield return StatFiles(AppConst.fileList);
			// When anything is pending, initialization is left to OnDownloadResource, started by
			// DownloadStart; otherwise it happens at once.
			if(downsize>0) {
			} else {
				ResManager.Initialize("StreamingAssets",
				                      () =>
				                      {
					Debug.Log("Initialize OK!!!");                      
					facade.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
					facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.complete), null);
				}
				                      );
			}
		}
		
		IEnumerator StatFiles(string fileName) {
			string srcFile = Util.DataPath + fileName;
			UnityWebRequest www=UnityWebRequest.Get(url + fileName);
			Debug.Log(url + fileName);
			yield return www.Send();
			// A transport error or any status other than 200 fails the whole check with an empty
			// file name.
			if(www.error!=null ||www.responseCode!=200){
				www.Dispose();
				OnUpdateFailed(string.Empty);
				yield break;
			}
			string destFilesText=www.downloadHandler.text;
			www.Dispose();
			string[] destFiles = destFilesText.Split('\n');
			Dictionary<string,string> srcFiles=new Dictionary<string,string>();
			if(File.Exists(srcFile)) {
				string[] fs=File.ReadAllLines(srcFile);
				for(int j=0;j<fs.Length;j++) {
					string[] keyValueTemp=fs[j].Split('|');
					srcFiles.Add(keyValueTemp[0],keyValueTemp[1]);
				}
			}

			List<DownData> list=new List<DownData>();
			for(int i = 0;i<destFiles.Length;i++)
			{
				if(string.IsNullOrEmpty(destFiles[i]))
				{
					continue;
				}
				
				// Remote lines are path|md5|size.
				string[] keyValue = destFiles[i].Split('|');
				string f = keyValue[0];
				string fMd5=null;

				string localfile =(Util.DataPath + f).Trim();
				// Skips entries whose path leaves the data folder, such as ../x.
				if(!IsUnderDataPath(localfile)) {
					continue;
				}
				// A file is fetched if it is absent from the local list, its md5 there differs
				// from the remote one, its folder is missing (the folder is then created), or the
				// file is missing on disk or its computed md5 differs.
				bool isNeedUpdate=false;
				if(!srcFiles.TryGetValue(f,out fMd5)) {
					isNeedUpdate=true;
				}
				else if (!fMd5.Trim().Equals(keyValue[1].Trim())){
					isNeedUpdate=true;
				}
				else if(!isNeedUpdate){
					string dir = Path.GetDirectoryName(localfile);
					if(!Directory.Exists(dir)) {
						Directory.CreateDirectory(dir);
						isNeedUpdate=true;
					}
					else if (!File.Exists(localfile) || !Util.md5file(localfile.Trim()).Equals(fMd5.Trim())){
						isNeedUpdate=true;
					}
				}
				if(isNeedUpdate) {
					DownData dd=new DownData();
					dd.urlfile=url+f;
					dd.localfile=localfile;
					dd.size=long.Parse(keyValue[2]);
					list.Add(dd);
					downsize+=dd.size;
				}
			}
			
			// Only lists with pending files are stored, keyed by list name; a second StatFiles for
			// the same name would make Add throw.
			if(list.Count>0) {
				DownDatas dds=new DownDatas();
				dds.list=list;
				dds.filetext=destFilesText;
				dds.srcFile=srcFile;
				waitDownload_Dic.Add(fileName,dds);
			}
			yield return new WaitForEndOfFrame();
		}
		
		public void DownloadStart() {
			StartCoroutine(OnDownloadResource());
		}
		
		//下载统计出来要更新的文件
		public IEnumerator OnDownloadResource() {
			facade.RegisterCommand("UpdateProgress", typeof(UpdateProgressCommand));
			// Files are fetched one by one; the loop waits each frame until the WebClient callback
			// reports the path done or failed.
			foreach(string filename in waitDownload_Dic.Keys) {
				DownDatas dds=waitDownload_Dic[filename];
				for(int i=0;i<dds.list.Count;i++) {
					DownData data=dds.list[i];
					BeginDownload(data.urlfile, data.localfile);
					while(!IsDownOK(data.localfile)) {
						if(IsDownFailed(data.localfile)) {
							// Stopping here skips the local list rewrite, so the next check finds
							// the same files again.
							OnUpdateFailed(data.localfile);
							yield break;
						}
						yield return new WaitForEndOfFrame();
					}
					// curLoadSize grows only after a file completes, and the next BeginDownload
					// passes the new total to its event.
					curLoadSize+=data.size;
				}
				yield return new WaitForEndOfFrame();
				File.Delete(dds.srcFile);
				File.WriteAllText(dds.srcFile,dds.filetext);
			}
			
			yield return new WaitForEndOfFrame();
			ResManager.Initialize("StreamingAssets",
			                      () =>
			                      {
				Debug.Log("Initialize OK!!!");                      
				facade.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
				facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.complete), null);
			}
			                      );
		}
		
		
		
		/// <summary>
		/// 启动更新下载
		/// </summary>
		public IEnumerator OnUpdateResource() {
			// With downloadSign 3 the lists are fileList, package 1 and package 2, and only
			// package 2 runs the final initialization; with 0 or 1 only fileList runs, as the
			// last.
			downloadSign = PlayerPrefs.GetInt(DLS);
			
			yield return new WaitForEndOfFrame();
			yield return DownFiles(AppConst.fileList, downloadSign <= 1);
			for (int i = 1; i < downloadSign; i++) {
				yield return DownFiles(string.Format(AppConst.packageFilesPre, i), i == downloadSign - 1);
			}
		}

		/// <summary>
		/// Only the last list initializes the resources and reports the update complete.
		/// </summary>
		IEnumerator DownFiles(string fileName, bool last) {
			string srcFile = Util.DataPath + fileName;
			WWW www=new WWW(url + fileName);
			yield return www;
			if(www.error!=null){
				OnUpdateFailed(string.Empty);
				yield break;
			}
			string destFilesText = www.text;
			string[] destFiles = destFilesText.Split('\n');
			Dictionary<string,string> srcFiles=new Dictionary<string,string>();
			if(File.Exists(srcFile)) {
				string[] fs=File.ReadAllLines(srcFile);
				for(int j=0;j<fs.Length;j++) {
					string[] keyValueTemp=fs[j].Split('|');
					srcFiles.Add(keyValueTemp[0],keyValueTemp[1]);
				}
			}

			for(int i = 0;i<destFiles.Length;i++)
			{
				if(string.IsNullOrEmpty(destFiles[i]))
				{
					continue;
				}
				
				string[] keyValue = destFiles[i].Split('|');
				string f = keyValue[0];
				string fMd5=null;

				string localfile = (Util.DataPath + f).Trim();
				if(!IsUnderDataPath(localfile)) {
					continue;
				}
				bool isNeedUpdate=false;
				if(!srcFiles.TryGetValue(f,out fMd5)) {
					isNeedUpdate=true;
				}
				else if (!fMd5.Trim().Equals(keyValue[1].Trim())){
					isNeedUpdate=true;
				}
				else if(!isNeedUpdate){
					string dir = Path.GetDirectoryName(localfile);
					if(!Directory.Exists(dir)) {
						Directory.CreateDirectory(dir);
						isNeedUpdate=true;
					}
					else if (!File.Exists(localfile) || !Util.md5file(localfile.Trim()).Equals(fMd5.Trim())){
							isNeedUpdate=true;
						}
					}
					
					
					
				if(isNeedUpdate) {
					string fileUrl = url + f;
					BeginDownload(fileUrl, localfile);
					while(!IsDownOK(localfile)) {
						if(IsDownFailed(localfile)) {
							OnUpdateFailed(localfile);
							yield break;
						}
						yield return new WaitForEndOfFrame();
					}
				}
			}
			yield return new WaitForEndOfFrame();
			// The remote text becomes the local list, so the next run compares against what was
			// just downloaded.
			File.Delete(srcFile);
			File.WriteAllText(srcFile,destFilesText);
			if(!last) {
				yield break;
			}
			ResManager.Initialize("StreamingAssets",
			                      () =>
			                      {
									Debug.Log("Initialize OK!!!");                      
									facade.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
									facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.complete), null);
								}
			                      );
		}
				
		private void BeginDownload(string urlfile, string file) {     
			object[] param = new object[] { urlfile, file};
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			
			AbstractThreadEvent ev=new UpdateThreadEvent(this.curLoadSize,this.downsize,OnThreadCompleted);
			ev.Key="UpdateDownload";
			ev.evParams.AddRange(param);
			ThreadManager.AddEvent(ev);
		}
		
		/// <summary>
		/// 线程完成
		/// </summary>
		private void OnThreadCompleted(NotiData data) {
			switch(data.evName) {
			case "UpdateExtract":{
			} break;
			case "UpdateDownload":{ //下载完成时
				// Runs on whatever thread raises the WebClient event, so both lists share the
				// downloadFiles lock with IsDownOK and IsDownFailed.
				lock(downloadFiles) downloadFiles.Add(data.evParam.ToString());
			} break;
			case "UpdateFailed":{
				lock(downloadFiles) failedFiles.Add(data.evParam.ToString());
			} break;
			}
		}

		void OnUpdateFailed(string file) {
			facade.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.error,"更新失败!>" + file), null);
		}
		
		/// <summary>
		/// 是否文件已经下载
		/// </summary>
		bool IsDownOK(string file) {
			lock(downloadFiles) return downloadFiles.Contains(file);
		}

		/// <summary>
		/// Whether the file's download failed; the failure is taken, so a later try starts afresh.
		/// </summary>
		bool IsDownFailed(string file) {
			lock(downloadFiles) return failedFiles.Remove(file);
		}

		private static bool IsUnderDataPath(string localfile) {
			// An empty DataPath means the current folder. The separator is appended so a root
			// /data/app does not match /data/app2/x; with root /data/app/, the path
			// /data/app/../evil resolves to /data/evil and is refused.
			string root = Path.GetFullPath(string.IsNullOrEmpty(Util.DataPath) ? "." : Util.DataPath);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(localfile);
			return full.StartsWith(root, StringComparison.Ordinal);
		}
		
		
		//--thread event
		public void OnDownloadFile(List<object> evParams) {
			string url=evParams[0].ToString();
			// Parameters come in the order BeginDownload builds them, URL then local path. The
			// path is kept in currDownFile because the completion event carries only an error, not
			// which file finished.
			currDownFile=evParams[1].ToString();

			using (WebClient wc=new WebClient()) {
				wc.DownloadProgressChanged+=new DownloadProgressChangedEventHandler(ProgressChanged);
				wc.DownloadFileCompleted+=new AsyncCompletedEventHandler(DownloadCompleted);
				wc.DownloadFileAsync(new Uri(url),currDownFile);
			}
		}

		void ProgressChanged(object sender,DownloadProgressChangedEventArgs e){
			// Shows curLoadSize plus the bytes received so far, out of downsize; both totals are
			// advanced only by the StatFiles flow.
			string show=Util.CountSizeString(curLoadSize+e.BytesReceived)+"/"+Util.CountSizeString(downsize);
			facade.SendMessageCommand("UpdateProgress", show, null);
		}

		void DownloadCompleted(object sender,AsyncCompletedEventArgs e){
			OnThreadCompleted(new NotiData(e.Error==null ? "UpdateDownload" : "UpdateFailed",currDownFile));
		}
	}
}
