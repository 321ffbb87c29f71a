using System;
using System.IO;
using System.Reflection;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace BrilaRex
{
    public static class LuaHelper
    {
        public static AppFacade GetAppFacade()
        {
            return AppFacade.Instance;
        }

        //C#获取lua所需类型
        public static System.Type GetType(string classname)
        {
            Assembly assb = Assembly.GetExecutingAssembly();
            Type luatype = null;
            luatype = assb.GetType(classname);
            if (luatype == null)
            {
                luatype = assb.GetType(classname);
            }
            return luatype;
        }

        //获取资源管理器
        public static ResourceManager GetResManager()
        {
            return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
        }

        public static NetworkManager GetNetManager()
        {
            return AppFacade.Instance.GetManager<NetworkManager>("NetworkManager");
        }
            
        public static GameManager GetGameManager()
        {
            return AppFacade.Instance.GetManager<GameManager>("GameManager");
        }

        public static UIManager GetUIManager()
        {
            return AppFacade.Instance.GetManager<UIManager>("UIManager");
        }

        public static GameSceneManager GetSceneManager()
        {
            return AppFacade.Instance.GetManager<GameSceneManager>("GameSceneManager");
        }


        public static ConfigManager GetConfigManager()
        {
            return AppFacade.Instance.GetManager<ConfigManager>("ConfigManager");
        }

        public static SoundManager GetSoundManager()
        {
            return AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        }


#region UI utility

        public static void OnCallLuaFunc(LuaByteBuffer data, LuaFunction func)
        {
            if (func != null) func.Call(data);
            Debug.LogWarning("OnCallLuaFunc length:>>" + data.buffer.Length);
        }

        public static void OnJsonCallFunc(string data, LuaFunction func)
        {
            Debug.LogWarning("OnJsonCallback data:>>" + data + " lenght:>>" + data.Length);
            if (func != null) func.Call(data);
        }

        public static LuaBehaviour AddLuaBehaviour(GameObject go)
        {
            return go.AddComponent<LuaBehaviour>();
        }

        public static void AddSliderEvent(Slider slider, LuaFunction luafunc)
        {
            if (slider == null || luafunc == null) return;
            slider.onValueChanged.AddListener(
            delegate (float value)
            {
                luafunc.Call(value);
            }
            );
        }

        public static void RemoveSliderEvent(Slider slider)
        {
            if (slider == null) return;
            slider.onValueChanged.RemoveAllListeners();
        }

        public static void SetDropDownOptions(Dropdown dropdown, LuaTable luaTable)
        {
            if (dropdown == null)
                return;
            dropdown.options.Clear();
            int length = luaTable.Length;
            List<string> options = new List<string>();
            for (int i = 0; i < length; i++)
            {
                options.Add(Convert.ToString(luaTable[i + 1]));
            }
            dropdown.AddOptions(options);
        }

        public static void SetDropDownCallback(Dropdown dropdown, LuaFunction luafunc)
        {
            if (dropdown == null || luafunc == null)
                return;
            dropdown.onValueChanged.AddListener(delegate (int value)
            {
                luafunc.Call(value);
            }
            );
        }

        //相对于设置颜色，该方法绕开了美术素材。但是需要保证所有参与变灰了的对象都有image
        public static void SetObjectGray(GameObject obj, bool isSet)
        {
            Image[] images = obj.GetComponentsInChildren<Image>(true);
            for (int i = 0; i < images.Length; i++)
            {
                if (isSet)
                {
                    images[i].material = Resources.Load("Material/GrayMaterial") as Material;
                }
                else
                {
                    images[i].material = null;
                }
            }
        }

        //照顾到lua，尽量把转化细节藏在cs里。
        public static Vector2 GetScreenSize()
        {
            return new Vector2((float)Screen.width, (float)Screen.height);
        }

        public static void DebugPos(string msg, Vector3 pos)
        {
            Debug.Log(msg + pos);
        }

        public static void ToggleAddListener(Toggle toggle, LuaFunction luafunc)
        {
            if (toggle == null || luafunc == null)
                return;
            toggle.onValueChanged.AddListener(delegate (bool value)
            {
                luafunc.Call(value);
            }
            );
        }

        public static void SetObjInUILayer(GameObject obj)
        {
            foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = 5;
            }
        }

        public static int GetUIOrder(GameObject obj)
        {
            var un = obj.GetComponent<UIDepth>();
            if (un == null) return 0;
            return un.order;
        }

        public static void SetUIOrder(GameObject obj, int order)
        {
            var un = obj.GetComponent<UIDepth>();
            if (un == null)
                un = obj.AddComponent<UIDepth>();
            if (order != un.order)
            {
                un.order = order;
                un.UpdateOrder();
            }
        }

        public static void SetObjUIOrder(GameObject obj, int order)
        {
            SetObjInUILayer(obj);
            var un = obj.GetComponent<UIDepth>();
            if (un == null)
            {
                un = obj.AddComponent<UIDepth>();
                un.isUI = false;
            }
            if (order != un.order)
            {
                un.order = order;
                un.UpdateOrder();
            }
        }

        public static string LoadChatFileFromDisk(int playerID, string file)
        {
            string folder = "/ChatRecord/" + playerID;
            string chatPath = string.Format("{0}/{1}.cr", folder, file);

            if (!Directory.Exists(Util.DataPath + folder))
            {
                Directory.CreateDirectory(Util.DataPath + folder);
            }
            return string.Empty;
        }

        static RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
        public static Sprite CaptureCamera(Camera camera)
        {
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);

            Camera tmpC = Camera.main;
            tmpC.targetTexture = rt;
            tmpC.Render();

            camera.targetTexture = rt;
            camera.Render();

            RenderTexture.active = rt;

            Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(rect, 0, 0);
            screenShot.Apply();

            camera.targetTexture = null;
            tmpC.targetTexture = null;
            RenderTexture.active = null;

            Sprite mSprite = Sprite.Create(screenShot, rect, new Vector2(0.5f, 0.5f));
            return mSprite;
        }

        public static void ObjAddEventListener(GameObject obj, EventTriggerListenerType type, LuaFunction callback)
        {
            if(obj == null || callback == null)
                return;
            EventTriggerListener.AddListenerCSharp(type, (go, data) =>
            {
                callback.Call(go);
            }, obj);
        }

        public static string GetDeviceUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
	
        static Canvas m_rootCanvas;
        public static Vector2 RootSize()
        {
            if (m_rootCanvas == null)
            {
                GameObject obj = GameObject.FindGameObjectWithTag("UIRoot");
                if (obj)
                {
                    m_rootCanvas = obj.GetComponent<Canvas>();
                }
            }
            if (m_rootCanvas)
            {
				return new Vector2(m_rootCanvas.pixelRect.width, m_rootCanvas.pixelRect.height) / m_rootCanvas.scaleFactor;
            }
            return Vector2.zero;
        }

		static EL_Helper.EL_BlurScreen m_blurScreenComp;
        public static void StartGradualBlur(string imageName, Image img, LuaFunction afterCature, float blurTime, int intensity, int blurRadius, float samplerRate, Color fadeTo)
        {
            if (img == null)
            {
                return;
            }
			
			if(m_blurScreenComp == null){
				var obj = GameObject.FindGameObjectWithTag("UICamera");
				if(obj){
					m_blurScreenComp = obj.GetComponent<EL_Helper.EL_BlurScreen>();
				}
				if(m_blurScreenComp == null){
					Debug.LogError("错误！找不到虚化脚本！！");
				}
			}
			if(m_blurScreenComp){
				m_blurScreenComp.StartGradualBlur(imageName, img, fadeTo, afterCature, blurTime, intensity, blurRadius, samplerRate);
			}
        }

        public static void StartGradualBlurWithBlurMask(Transform pt, LuaFunction afterCature, float blurTime, int intensity, int blurRadius, float samplerRate, Color fadeTo)
        {
            if (pt == null)
            {
                return;
            }
            var bgTransForm = pt.Find("BLUR_LAYER");
            Image img = null;
            if (bgTransForm)
            {
                img = bgTransForm.GetComponent<Image>();
            }
            else
            {
                var newobj = new GameObject("BLUR_LAYER");
                newobj.transform.SetParent(pt);
                img = newobj.AddComponent<Image>();
                img.raycastTarget = false;
                newobj.transform.SetAsFirstSibling();
            }
            if (img != null)
            {
                img.rectTransform.localPosition = Vector3.zero;
                img.rectTransform.localScale = Vector3.one;
                img.rectTransform.sizeDelta = RootSize();			
                StartGradualBlur("", img, afterCature, blurTime, intensity, blurRadius, samplerRate, fadeTo);
            }
        }

        public static void StopGradualBlur()
        {
			
			if(m_blurScreenComp == null){
				var obj = GameObject.FindGameObjectWithTag("UICamera");
				if(obj){
					m_blurScreenComp = obj.GetComponent<EL_Helper.EL_BlurScreen>();
				}
				if(m_blurScreenComp == null){
					Debug.LogError("错误！找不到虚化脚本！！");
				}
			}
			if(m_blurScreenComp){
				m_blurScreenComp.StopBlur();
			}
        }


        public static void OpenURL(string url)
        {
            WWW w = new WWW(url);
            Application.OpenURL(w.url);

            Application.Quit();
        }

        public static string CallCSLite(string fName, LuaFunction luaCallback, params object[] args)
        {
            if (fName == "GetSceneName")
            {
                return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            }
            else if (fName == "OpenURL")
            {
                var url = args[0].ToString();
                if (url.Length > 3)
                {
                    WWW w = new WWW(url);
                    Application.OpenURL(w.url);
                }
            }
            else if (fName == "ExistImg")
            {
                var folder = args[0].ToString();
                var file = args[1].ToString();
            }
            else if (fName == "DoTweenTo")
            {
                float start = float.Parse(args[0].ToString());
                float end = float.Parse(args[1].ToString());
                float time = float.Parse(args[2].ToString());
                string id = args[3].ToString();
                LuaFunction affterCallback = null;
                if (args.Length >= 5)
                {
                    affterCallback = (LuaFunction)args[4];
                }

                Sequence seq = DOTween.Sequence();
                Tweener tweener = DOTween.To((float val) =>
                {
                    luaCallback.Call(val);
                }, start, end, time);
                seq.Append(tweener);
                seq.OnComplete(() =>
                {
                    if (affterCallback != null)
                        affterCallback.Call();
                });

                seq.id = id;
                tweener.id = id;
                return id;
            }
            return string.Empty;
        }

        public static void SendTimeInfoByHttp(int type)
        {
            int deltaTime = (int)(Time.time * 1000);

            string url = AppConst.pointUrl;
            url = url + String.Format("id={0}&type={1}&times={2}&stamp={3}", GetDeviceUniqueIdentifier(), type.ToString(), deltaTime, AppConst.StartStamp);

            UnityWebRequest tWebUrlRequest = UnityWebRequest.Get(url);
            tWebUrlRequest.Send();
        }

        public static void SendPingInfoByHttp(int averagePing, int minPing, int maxPing, int interval, int pingTimes)
        {
            string url = AppConst.pingCollectUrl;
            string platform = "DEBUG";
#if UNITY_IOS
            platform = "TAIWAN";
#elif UNITY_ANDROID
            platform = "TAIWAN";
#endif
            
            url += String.Format("id={0}&averagePing={1}&minPing={2}&maxPing={3}&interval={4}&pingTimes={5}&uploadTime={6}&platform={7}", 
                AppConst.UID, averagePing, minPing, maxPing, interval, pingTimes, DateTime.Now.ToString("d"), platform);

            Debug.Log(url);
            UnityWebRequest tWebUrlRequest = UnityWebRequest.Get(url);
            tWebUrlRequest.Send();
        }

        public static void SetButtonClick(GameObject button, LuaFunction onClick)
        {
            var btn = button.GetComponent<Button>();
            if (null != btn)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => onClick.Call(button));
            }
        }

        public static Material[] MakeMaskableForParticles(GameObject go)
        {
            List<Material> mats = new List<Material>();
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer r in renderers)
            {
                r.material.shader = Shader.Find("Particles/MaskableParticles");
                mats.Add(r.material);
            }
            return mats.ToArray();
        }
        
        #region 谷歌支付
        public static void InitPay(LuaTable productTab)
        {
            Dictionary<string, double> mDict = new Dictionary<string, double>();
            LuaDictTable dict = productTab.ToDictTable();
            foreach (DictionaryEntry de in dict)
            {
                LuaTable tab = de.Value as LuaTable;
                mDict.Add(tab ["goodsid"].ToString(), double.Parse(tab ["hkprice"].ToString()));
            }
            GooglePayFunc.Instance.InitializePurchasing(mDict);
        }

        public static void BuyProduct(string productid, int Level, int vipLv)
        {
            GooglePayFunc.Instance.BuyProductID(productid, Level, vipLv);
        }

        public static void LoginGoogle(LuaFunction callback)
        {
            Debug.LogError("------------------------------------------LoginGoogle-------------------------------------");
            GooglePayFunc.Instance.SignIn(callback);
        }

        #endregion
        
        public static void WriteLog(string filename, string content, bool overwrite = false)
        {
            Debug.Log("暂未支持 WriteLog ");
        }

        public static void SetSpritesGray(GameObject obj, bool isSet)
        {
            string shaderName = "Sprites/SpriteMaskableGray";
            SpriteRenderer[] images = obj.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < images.Length; i++)
            {
                var m = images [i].material;
                if(m.shader.name != shaderName)
                    m.shader = Shader.Find(shaderName);
                if (isSet)
                {
                    m.EnableKeyword("_MAKEGRAY_ON");
                }
                else
                {
                    m.DisableKeyword("_MAKEGRAY_ON");
                }
            }
        }

        public static Material[] MakeMaskableForSprites(GameObject go)
        {
            return MakeMaskableForSprites(go, true);
        }
        public static Material[] MakeMaskableForSprites(GameObject go, bool maskable)
        {
            string shaderName = "Sprites/SpriteMaskableGray";
            List<Material> mats = new List<Material>();
            SpriteRenderer[] images = go.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < images.Length; i++)
            {
                var m = images [i].material;
                if(m.shader.name != shaderName )
                    m.shader = Shader.Find(shaderName);
                
                if (maskable)
                {
                    m.EnableKeyword("_MASKABLE_ON");
                }
                else
                {
                    m.DisableKeyword("_MASKABLE_ON");
                }
                mats.Add(m);
            }
            return mats.ToArray();
        }
        
        public static void ResLuaBehaviour(GameObject obj)
        {
            if( obj == null )
                return;
            var behv = obj.GetComponent<LuaBehaviour>();
            if(behv != null){
                var tbimpl = behv.GetLuaClass();
                if(tbimpl != null)
                {
                    behv.ResetLuaInstance();
                }
                else
                {
                    GameObject.Destroy(behv);
                }
            }
        }

        public static void RebuildLayout(RectTransform rt)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
        }

        public static void SendAdjustEventWithValue(string keyStr, string value)
        {
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(keyStr);
            adjustEvent.addCallbackParameter("uid", value);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }

        public static void SendAdjustEventInLua(string keyStr)
        {
            SendAdjustEvent(keyStr);
        }

        public static void SendAdjustEvent(string keyStr, double amount = 0)
        {
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(keyStr);
            if (amount > 0)
            {
                adjustEvent.setRevenue(amount, "HKD");
            }
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }

        public static string GetADGroupFromAdjust()
        {
            string adgroup = string.Empty;
            #if UNITY_ANDROID
            	var attription = com.adjust.sdk.Adjust.getAttribution();
            	if(attription != null && attription.adgroup != null && attription.adgroup != string.Empty)
            	{
                adgroup = attription.adgroup;
            	}
            #endif
            return adgroup;
        }

        public static Material[] ReplaceShader(GameObject go, string shaderName)
        {
            List<Material> mats = new List<Material>();
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer r in renderers)
            {
                r.material.shader = Shader.Find(shaderName);
                mats.Add(r.material);
            }
            return mats.ToArray();
        }
#endregion

    }
}
