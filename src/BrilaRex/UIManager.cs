/*
 * Forwards page show, hide and replace requests to the Lua PageManager and keeps, per page name,
 * the C# and Lua callbacks to run when CallBack is later invoked with that name. Each request
 * method stores its callbacks before calling into Lua; HideAllPage stores them under the name
 * "HideAllPage". GetPage returns the first Lua result cast to GameObject.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;



namespace BrilaRex {
	/// <summary>
	/// 负责Lua与游戏界面交互处理等操作
	/// </summary>
	public class UIManager : BaseManager {

		/// <summary>
		/// Callbacks waiting for one page operation; either may be null.
		/// </summary>
		private class LoadUIRequest{
			public string pageName;
			public LuaFunction luaFunc;
			public Action sharpFunc;
		}

		private Dictionary<string,LoadUIRequest> m_LoadRequests=new Dictionary<string, LoadUIRequest>();

		/// <summary>
		/// 显示页面
		/// </summary>
		/// <param name="pageName">页面名称</param>
		/// <param name="bgType">背景类型</param>
		/// <param name="arguments">其他参数</param>
		public void ShowPage(string pageName,int bgType=0,LuaTable arguments=null,Action action=null,LuaFunction func=null)
		{
			// Stored before the Lua call, so the request already exists if CallBack runs during
			// that call.
			createRequest(pageName,action,func);

			Util.CallMethod("PageManager","ShowPage",pageName,bgType,arguments);
		}
		
		/// <summary>
		/// 隐藏页面
		/// </summary>
		/// <param name="pageName">页面名称</param>
		public void HidePage(string pageName,Action action=null,LuaFunction func=null)
		{
			createRequest(pageName,action,func);
			Util.CallMethod("PageManager","HidePage", pageName);
		}

		/// <summary>
		/// 替换页面
		/// </summary>
		/// <param name="targetPageName">目标页面名称</param>
		/// <param name="bgType">背景类型</param>
		/// <param name="arguments">其他参数</param>
		public void ReplacePage(string targetPageName,int bgType = 0, 
		                                LuaTable arguments = null,Action action=null,LuaFunction func=null)
		{
			createRequest(targetPageName,action,func);

			Util.CallMethod("PageManager","ReplacePage",targetPageName,bgType,arguments);
		}

		public void HideAllPage(Action action=null,LuaFunction func=null){
			createRequest("HideAllPage",action,func);
			Util.CallMethod("PageManager","HideAllPage");
		}

		/// <summary>
		/// 获取页面
		/// </summary>
		/// <param name="pageName">界面名称</param>
		public GameObject GetPage(string pageName)
		{
			return (GameObject)Util.CallMethod("PageManager", "GetPage", pageName)[0];
		}

		private LoadUIRequest createRequest(string pageName,Action action=null,LuaFunction func=null) {
			LoadUIRequest req=new LoadUIRequest();
			req.pageName=pageName;
			req.luaFunc=func;
			req.sharpFunc=action;
			// A newer request for the page takes the place of one still waiting for its callback.
			m_LoadRequests[pageName]=req;
			return req;
		}

		public void CallBack(string pageName) {
			LoadUIRequest req=null;
			if(m_LoadRequests.TryGetValue(pageName,out req)) {
				// Removed before the callbacks run, so a callback that asks for the same page
				// again registers a fresh request that is not dropped here.
				m_LoadRequests.Remove(pageName);
				Debug.Log ("m_LoadRequests.Remove ("+pageName+")");
				if(req.sharpFunc!=null) {
					req.sharpFunc();
					req.sharpFunc=null;
				}
				// The C# action runs first; the Lua function is disposed after its single call.
				if(req.luaFunc!=null) {
					req.luaFunc.Call();
					req.luaFunc.Dispose();
					req.luaFunc=null;
				}
			}
		}
	}
}
