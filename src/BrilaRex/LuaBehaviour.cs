/*
 * Bridges a Lua table to a Unity component. BindLuaClass attaches the table, gives it the
 * GameObject and this component, and calls its Awake. Unity's Start and Update then forward to the
 * table's functions of the same names. Lua UI callbacks are registered through
 * EventTriggerListener and also tracked here so they can be disposed. On destroy, assets held for
 * this GameObject go back to ResourceManager, and the callbacks and the table are disposed.
 * Coroutine helpers allow delayed Lua calls.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

namespace BrilaRex
{
    public class LuaBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Lua lua脚本
        /// </summary>
        private string data = null;
        /// <summary>
        /// Set by BindLuaClass, which overwrites any value serialized here.
        /// </summary>
        [SerializeField]
		string luaClassName;
		/// <summary>
		/// Decided once at bind time; an Update added to the table later is not called.
		/// </summary>
		private bool isUpdate = false;
		private LuaInterface.LuaTable luaClassIntance = null;
        /// <summary>
        /// Keyed by GameObject name, so objects that share a name share one list.
        /// </summary>
        private Dictionary<string, List<LuaFunction>> luaFuncs = new Dictionary<string, List<LuaFunction>>();
        private List<LuaFunction> luaList = new List<LuaFunction>();

		public LuaTable GetLuaClass(){ return luaClassIntance;}
		public string GetLuaClassName(){ return luaClassName;}

		public void BindLuaClass(LuaTable luaTable, string className)
		{
			luaClassIntance = luaTable;
			luaClassName = className;
			Util.CallMethod(luaClassIntance["SetGameObject"], luaClassIntance, gameObject);
			Util.CallMethod(luaClassIntance["SetBehaviour"], luaClassIntance, this);
			Util.CallMethod(luaClassIntance["Awake"], luaClassIntance);
			// Awake runs before Update is checked, so an Update that Awake adds to the table is
			// still seen.
			isUpdate = luaClassIntance["Update"] != null;
		}

		void Start()
		{
			// BindLuaClass must run before Unity calls Start, because the table is indexed here.
			Util.CallMethod (luaClassIntance["Start"], luaClassIntance);
		}

        void Update()
        {
            if (!isUpdate)
            {
                return;
            }
            Util.CallMethod(luaClassIntance["Update"], luaClassIntance);
        }


        /// <summary>
        /// 在 UI的滚动面板 上 添加滚动监听事件。让这一组的UI可滚动。
        /// </summary>
        /// <param name="go"></param>
        /// <param name="sr"></param>
        public void AddTouchEventScrollRect(GameObject go, ScrollRect sr)
        {
            EventTriggerListener.Get(go).scrollRect = sr;
        }

        /// <summary>
        /// 添加 点击UI的回调函数
        /// </summary>
        /// <param name="go">一个 go</param>
        /// <param name="luafunc">回调方法</param>
        public void AddTouchEvent(EventTriggerListenerType type, GameObject go, LuaFunction luafunc)
        {
			// A null object or null function is ignored without registering anything.
			if(go == null || luafunc == null){
				return;
			}

            List<LuaFunction> list = null;
            luaFuncs.TryGetValue(go.name, out list);
            if (list == null)
            {
                list = new List<LuaFunction>();
                luaFuncs.Add(go.name, list);
            }
            list.Add(luafunc);
            // The listener is given the table, so the callback is called with it as self.
            EventTriggerListener.AddListenerLuaFunc(type, luaClassIntance, luafunc, go);
        }

        /// <summary>
        /// 移除一个UIGameobject上注册  的回调函数
        /// </summary>
        /// <param name="go"></param>
        public void RemoveTouchEvent(GameObject go)
        {
			// Removal goes by the object's name, so the entry of any other object with the same
			// name is disposed too.
			if(go == null){
				return;
			}
            EventTriggerListener.ClearAllListener(go);
            List<LuaFunction> list = null;
            if (luaFuncs.TryGetValue(go.name, out list))
            {
                // Each function is disposed before the name's entry is dropped.
                for (int i = 0; i < list.Count; i++)
                    list[i].Dispose();
                list.Clear();
                luaFuncs.Remove(go.name);
            }
        }

        /// <summary>
        /// 清除整个 LuaBehaviour 克隆物件上注册的回调函数。点击或者其他UI触发逻辑
        /// </summary>
        public void ClearTouchEvent()
        {
            // Disposes the tracked functions only; no listener on any object is cleared here.
            foreach (var item in luaFuncs)
            {
                if (item.Value != null)
                {
                    for (int j = 0; j < item.Value.Count; j++)
                    {
                        item.Value[j].Dispose();
                    }
                    item.Value.Clear();
                }
            }
            luaFuncs.Clear();
        }
        public void ReturnAllAssetsAndClones()
        {
            ResourceManager resManager = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
            // Skipped when no ResourceManager is registered.
            if (resManager)
            {
                resManager.ReturnAllByRequester(gameObject, true, true);
            }
           
        }
        protected new void OnDestroy()
		{
			// Assets are returned before the callbacks and the table are disposed.
			ReturnAllAssetsAndClones();
            ClearTouchEvent();
			if (luaClassIntance != null) {
				luaClassIntance.Dispose();
			}
			luaClassIntance = null;
			Util.ClearMemory();
			Debug.Log("~" + name + " was destroy!");
		}

		/// <summary>
		/// Runs on this component, so the call is lost if it is destroyed or deactivated before the
		/// delay ends.
		/// </summary>
		public void LuaFunctionDelay(LuaFunction func, float seconds)
		{
			StartCoroutine(luaFunctionDelay(func, seconds));
		}

		IEnumerator luaFunctionDelay(LuaFunction func, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			func.Call();
		}
		public void StartCSCoroutine(IEnumerator csfunc)
		{
			StartCoroutine(csfunc);
		}
        public void ResetLuaInstance()
        {
            if(null == luaClassIntance)
            {
                return;
            }

            // A table with OnReset is reset in place; otherwise this component is destroyed, which
            // runs the OnDestroy cleanup.
            if (luaClassIntance["OnReset"] != null)
            {
                Util.CallMethod(luaClassIntance["OnReset"], luaClassIntance);
            }
            else
            {
                Destroy(this);
            }
        }
    }
}
