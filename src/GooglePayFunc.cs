using UnityEngine;


using System.Collections.Generic;



using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using BrilaRex;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Purchasing;
using LuaInterface;

public class GooglePayFunc : MonoBehaviour, IStoreListener
{
    private static GooglePayFunc _instance;

    public static GooglePayFunc Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GooglePayFunc>();
            }
            return _instance;
        }
    }

    private static IStoreController m_StoreController;

    private static IExtensionProvider m_StoreExtensionProvider;

    private static IUnityChannelExtensions m_UnityChannelExtensions;

    private Dictionary<string, double> mProductDic = new Dictionary<string, double>();

    private string ChannelId = "10101";

    static int mLevel = 1;
    static int mVipLv = 0;

    private double adjustPrice;

    public void InitializePurchasing(Dictionary<string, double> productDic)
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (KeyValuePair<string, double> kv in productDic)
        {
            builder.AddProduct(kv.Key, ProductType.Consumable, new IDs
        {
            { kv.Key,GooglePlay.Name }
        });

            mProductDic[kv.Key] = kv.Value;
        }
        UnityPurchasing.Initialize(this, builder);


    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId, int level = 1, int vipLv = 0)
    {
        mLevel = level;
        mVipLv = vipLv;

        Debug.Log(string.Format("TEST ----------------------  mLevel: '{0}' mVipLv: '{1}' ", mLevel, mVipLv));

        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("TEST ----------------------  Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log(string.Format("TEST ----------------------  BuyProductID: FAIL. Not purchasing product  id:{0}", productId));
            }
        }
        else
        {
            Debug.Log("TEST ----------------------  BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
              Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {

                Debug.Log("RestorePurchases continuing: " + result +
                ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized:  IAP初始化成功");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        m_UnityChannelExtensions = extensions.GetExtension<IUnityChannelExtensions>();

        if (m_UnityChannelExtensions == null)
        {
            Debug.LogError("m_UnityChannelExtensions    is   null  ----------------------------------------");
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("TEST ----------------------  Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string platform = string.Empty;

#if UNITY_ANDROID
        platform = "Andriod";
#endif

        string attach = AppConst.UID + ",1," + args.purchasedProduct.definition.storeSpecificId
                                + ",01," + SystemInfo.deviceUniqueIdentifier + "," + platform + "," +
                                mLevel + "," + mVipLv + ",1" + ",1,HK,Google";

        string url = "gameID=1031&channel={0}&uid={1}&appOrderID={2}&amount={3}&extend={4}&orderID={5}&signature={6}&signature_data={7}";

        string orderID = args.purchasedProduct.transactionID;

        string appOrderId = args.purchasedProduct.transactionID;

        adjustPrice = mProductDic[args.purchasedProduct.definition.storeSpecificId];

        double ammount = adjustPrice * 100;

        var receipt = (Dictionary<string, object>)MiniJson.JsonDecode(args.purchasedProduct.receipt);
        string payLoad = (string)receipt["Payload"];


        if (Application.platform == RuntimePlatform.Android)
        {
            // Parse the Google Play Store receipt payload for its signed data and signature.


            Dictionary<string, object> payLoadReceipt = (Dictionary<string, object>)MiniJson.JsonDecode(payLoad);
            string signData = (string)payLoadReceipt["json"];
            string signature = (string)payLoadReceipt["signature"];
            signData = signData.Replace("\\\\\\", string.Empty);
            Debug.Log("signData:   " + signData);
            Debug.Log("signature:   " + signature);

            Debug.Log("TEST ----------------------  ProcessPurchase DATA :    " + string.Format(url, ChannelId, AppConst.UID, appOrderId, ammount, attach
                                                                                , orderID, signature, signData));

            // The post is form-encoded: the base64 signature's '+' would arrive as a space.
            PostUrl(string.Format(url, ChannelId, AppConst.UID, appOrderId, ammount, attach
                                        , orderID, Uri.EscapeDataString(signature), Uri.EscapeDataString(signData)));


        }




        return PurchaseProcessingResult.Complete;
    }

    private void PostUrl(string data)
    {
        //  下订单地址
        string result = string.Empty;

        try
        {

            result = Util.HttpPost(AppConst.payUrl, data);

            Debug.Log("TEST ----------------------  HttpPost   result : " + result);

            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(result);

            int state = int.Parse((string)jd["state"]);

            if (state == 0)
            {
                LuaHelper.SendAdjustEvent("ADJUST_EVENT_TOKEN", adjustPrice);
            }
        }
        catch (Exception e)
        {

            Util.CallMethod("_G", "PayFailTip");

            Debug.LogError("Exception    " + e.Message);

        }
    }




    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                                 product.definition.storeSpecificId, failureReason));

    }

    #region Google Login

    static PlayGamesClientConfiguration config = new PlayGamesClientConfiguration
    .Builder()
    .EnableSavedGames()
    .RequestEmail()
    .RequestServerAuthCode(false)
    .RequestIdToken()
    .Build();
    public void SignIn(LuaFunction  callback)
    {
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        PlayGamesPlatform.Instance.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("userName:" + ((PlayGamesLocalUser)Social.localUser).userName);
                Debug.Log("登录成功");
                //登录成功 根据平台获取相应Token
                string email = ((PlayGamesLocalUser)Social.localUser).Email;
                string tokenStr = ((PlayGamesLocalUser)Social.localUser).GetIdToken();
                PlayerPrefs.SetString("GoogleMail", email);
                Debug.Log("tokenStr:" + (string.IsNullOrEmpty(tokenStr) ? "<empty>" : "<received>"));
                if (null != callback)
                    callback.Call();
            }
            else
            {
                Debug.Log("登录失败");
            }
        });
    }

    #endregion




}
