/*
 * Drives the Google Play purchase path through Lua and checks what reaches the game server, Adjust
 * and the Android callbacks. StartPay resets the static store controller and adds a new
 * GooglePayFunc, and InitPay then builds the products from a Lua table. Buy marks the next
 * purchase as paid and points GAME_SERVER_URL at a free loopback port. It optionally serves one
 * answer there and returns the posted path and form fields. Counts reads three Lua counters that
 * the tests compare after a failed post, a Google sign-in and a push token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrilaRex;
using GooglePlayGames;
using LuaInterface;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PayTests
{
    // The store controller is static, as the game keeps one store for the session: each test
    // starts from an uninitialised store on a fresh GameManager object.
    static void StartPay()
    {
        // Reflection clears the private static field, so a store initialised by an earlier test
        // cannot make this test's first purchase behave as initialised.
        typeof(GooglePayFunc).GetField("m_StoreController", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        LuaWorld.Start();
        GameObject.FindGameObjectWithTag("GameManager").AddComponent<GooglePayFunc>();
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port. Stopping the probe frees the port
        // again, either for the HttpListener or to be left with nothing listening when Buy gets no
        // answer.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Buys the product, its payment set as paid, with GAME_SERVER_URL on a local endpoint
    /// answering `answer` (none listens when it is null); returns the path and form fields it
    /// received.
    /// </summary>
    static Dictionary<string, string> Buy(string product, int level, int vipLv, string transaction, string answer)
    {
        int port = FreePort();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
        HttpListener http = new HttpListener();
        Dictionary<string, string> form = new Dictionary<string, string>();
        Task serve = null;
        // With a null answer nothing binds the port, so the game's post fails; the second test
        // counts that failure in the first Lua counter.
        if (answer != null)
        {
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            serve = Task.Run(() =>
            {
                HttpListenerContext c = http.GetContext();
                form["path"] = c.Request.Url.AbsolutePath;
                foreach (string field in new StreamReader(c.Request.InputStream).ReadToEnd().Split('&'))
                {
                    // The count of 2 splits only at the first '=', so a value that itself holds
                    // '=' stays whole.
                    string[] kv = field.Split(new[] { '=' }, 2);
                    // Form encoding writes spaces as '+', so '+' becomes a space before
                    // unescaping; a literal '+' survives only if the game sent it escaped, which
                    // the signature assertion checks.
                    form[kv[0]] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            });
        }
        // The receipt nests JSON as strings: Payload is the serialised pair of order json and
        // signature, carried as one string next to Store and TransactionID. The game posts the
        // inner json as signature_data and the transaction as orderID and appOrderID.
        string payload = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "json", "{\"orderId\":\"" + transaction + "\"}" }, { "signature", "c2ln+Lw/9=" } });
        string receipt = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", transaction }, { "Payload", payload } });
        try
        {
            UnityPurchasing.PayNextPurchase(transaction, receipt);
            LuaHelper.BuyProduct(product, level, vipLv);
            // The listener must see the post within five seconds or the test fails; with no
            // listener there is nothing to wait for.
            if (serve != null) Assert.True(serve.Wait(5000));
        }
        finally
        {
            // Runs even when an assertion throws, so the next test neither finds the port bound
            // nor inherits the URL.
            if (answer != null) http.Close();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        }
        return form;
    }

    static object[] Counts()
    {
        // Convert.ToInt32 turns the three Lua results into boxed ints so Assert.Equal matches them
        // against int arrays. In these tests the first rises when an order post fails, the second
        // when the Google login callback runs, and the third when a push token arrives.
        object[] r = Util.CallMethod("Pay", "Counts");
        return new object[] { Convert.ToInt32(r[0]), Convert.ToInt32(r[1]), Convert.ToInt32(r[2]) };
    }

    [Fact]
    public void InitPayBuildsTheProductsFromLuaAndAnUnpaidPurchaseFails()
    {
        StartPay();
        string before = World.Log(() => LuaHelper.BuyProduct("gem_2", 1, 0));
        Assert.Contains("BuyProductID FAIL. Not initialized.", before);

        LuaHelper.InitPay((LuaTable)Util.CallMethod("Pay", "Products")[0]);
        string unknown = World.Log(() => LuaHelper.BuyProduct("gem_9", 1, 0));
        Assert.Contains("Not purchasing product  id:gem_9", unknown);
        string unpaid = World.Log(() => LuaHelper.BuyProduct("gem_2", 1, 0));
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gem_2', PurchaseFailureReason: PaymentDeclined", unpaid);

        // "38" came as a Lua string, 7.99 as a number: both are prices in HKD, sent in cents.
        Assert.Equal("3800", Buy("gem_2", 1, 0, "GPA.2", "{\"state\":\"1\"}")["amount"]);
    }

    [Fact]
    public void ACompletedPurchasePostsTheOrderAndAnswersOnTheServersState()
    {
        StartPay();
        LuaHelper.InitPay((LuaTable)Util.CallMethod("Pay", "Products")[0]);
        AppConst.UID = "4711";
        Dictionary<string, string> order = null;

        // State "0" is the accepted answer: the order is posted and Adjust logs revenue 7.99 HKD,
        // sent as amount 799 cents.
        string paid = World.Log(() => order = Buy("gem_1", 12, 3, "GPA.1", "{\"state\":\"0\"}"));
        Assert.Equal("/dow/Pay/order", order["path"]);
        Assert.Equal("4711", order["uid"]);
        Assert.Equal("799", order["amount"]);
        Assert.Equal("GPA.1", order["orderID"]);
        Assert.Equal("GPA.1", order["appOrderID"]);
        // The extend field is comma-joined; 4711 is AppConst.UID, and 12 and 3 are the level and
        // vipLv passed to Buy.
        Assert.Equal("4711,1,gem_1,01," + SystemInfo.deviceUniqueIdentifier + ",Andriod,12,3,1,1,HK,Google", order["extend"]);
        // The signature is base64: its '+' and '/' must reach the server as they are.
        Assert.Equal("c2ln+Lw/9=", order["signature"]);
        Assert.Equal("{\"orderId\":\"GPA.1\"}", order["signature_data"]);
        Assert.Contains("Adjust: trackEvent ADJUST_EVENT_TOKEN revenue 7.99 HKD", paid);

        string refused = World.Log(() => Buy("gem_1", 12, 3, "GPA.3", "{\"state\":\"2\"}"));
        Assert.DoesNotContain("trackEvent", refused);
        Assert.Equal(new object[] { 0, 0, 0 }, Counts());

        // No listener answers, so the post fails: no Adjust event is sent, and the first counter
        // goes from 0 to 1.
        string failed = World.Log(() => Buy("gem_1", 12, 3, "GPA.4", null));
        Assert.DoesNotContain("trackEvent", failed);
        Assert.Equal(new object[] { 1, 0, 0 }, Counts());
    }

    [Fact]
    public void GoogleSignInFailsUnlessAllowedAndThenKeepsTheMailAndCallsBack()
    {
        StartPay();
        LuaFunction callback = (LuaFunction)Util.CallMethod("Pay", "LoginCallback")[0];
        // No sign-in result is set, so the login fails: the callback does not run and no mail is
        // stored.
        LuaHelper.LoginGoogle(callback);
        Assert.Equal(new object[] { 0, 0, 0 }, Counts());
        Assert.Equal("", PlayerPrefs.GetString("GoogleMail"));

        PlayGamesPlatform.SetSignInResult("Player", "player@example.com", "id-token");
        try
        {
            LuaHelper.LoginGoogle(callback);
        }
        finally
        {
            PlayGamesPlatform.SetSignInResult(null, null, null);
        }
        Assert.Equal(new object[] { 0, 1, 0 }, Counts());
        Assert.Equal("player@example.com", PlayerPrefs.GetString("GoogleMail"));
    }

    [Fact]
    public void AdjustEventsCarryRevenueOnlyWithAnAmount()
    {
        World.Reset();
        string log = World.Log(() =>
        {
            LuaHelper.SendAdjustEvent("tok_a");
            LuaHelper.SendAdjustEvent("tok_b", 2.5);
            LuaHelper.SendAdjustEventWithValue("tok_c", "42");
        });
        // Without an amount the event carries no revenue, a double amount adds revenue in HKD, and
        // a string value goes out as uid=.
        Assert.Contains("Adjust: trackEvent tok_a" + Environment.NewLine, log);
        Assert.Contains("Adjust: trackEvent tok_b revenue 2.5 HKD" + Environment.NewLine, log);
        Assert.Contains("Adjust: trackEvent tok_c uid=42" + Environment.NewLine, log);
        Assert.Equal("", LuaHelper.GetADGroupFromAdjust());
    }

    [Fact]
    public void TheAndroidCallbacksReachLuaWithTheTokenAndAnswerTheFirstStartFlag()
    {
        LuaWorld.Start();
        CallBackListener listener = GameObject.FindGameObjectWithTag("GameManager").AddComponent<CallBackListener>();
        listener.OnGetTokenCB("push-token");
        Assert.Equal("push-token", AppConst.MsgToken);
        Assert.Equal(new object[] { 0, 0, 1 }, Counts());

        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        // Before any update completes, the callback sets isFirstTime on the activity to 1; once
        // the first-update event has been sent, it sets 0.
        listener.OnUpdateFirstTimeCB("");
        Assert.Equal(1, activity.Get<int>("isFirstTime"));

        // Two starts reach a completed update; only the first sends the first-update event.
        AppFacade.Instance.AddManager<ConfigManager>("ConfigManager");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + FreePort());
        string log = World.Log(() =>
        {
            for (int start = 0; start < 2; start++)
            {
                AppFacade.Instance.RegisterCommand("UpdateMessage", typeof(UpdateMessageCommand));
                AppFacade.Instance.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.complete));
            }
        });
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Assert.Single(Regex.Matches(log, "trackEvent ADJUST_EVENT_TOKEN"));
        listener.OnUpdateFirstTimeCB("");
        Assert.Equal(0, activity.Get<int>("isFirstTime"));
    }
}
