/*
 * Tests for LuaBehaviour, touch events, the UI manager and the scene manager, each driven through
 * functions of Lua modules reached with Util.CallMethod. The Lua side records the calls it
 * receives, and Log hands back that record comma-joined, starting afresh after each read. Each
 * test calls LuaWorld.Start first; the scene tests also keep the GameManager object across loads
 * and register GameSceneManager. Time advances only through World.Frames and World.RunUntil, so
 * Start, Update, delays and scene loads happen inside those calls.
 */
using System;
using System.Collections.Generic;
using BrilaRex;
using LuaInterface;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    static string Log()
    {
        return (string)Util.CallMethod("UI", "Log")[0];
    }

    [Fact]
    public void BindLuaClassSetsUpTheClassThenStartsAndUpdatesIt()
    {
        LuaWorld.Start();
        GameObject go = new GameObject("panel");
        LuaBehaviour b = go.AddComponent<LuaBehaviour>();
        object[] r = Util.CallMethod("UI", "Bind", b, true, false);
        LuaTable cls = (LuaTable)r[0];
        Assert.Equal("Probe", r[1]);
        // Binding makes these three calls at once, while Start and Update wait for frames.
        Assert.Equal("SetGameObject,SetBehaviour,Awake", Log());
        Assert.Same(go, cls["go"]);
        Assert.Same(b, cls["behaviour"]);
        World.Frames(2);
        // Start runs on the first frame, and Update runs on each of the two.
        Assert.Equal("Start,Update,Update", Log());

        // Update added after binding is never called.
        LuaBehaviour late = new GameObject("late").AddComponent<LuaBehaviour>();
        Util.CallMethod("UI", "AddUpdate", Util.CallMethod("UI", "Bind", late, false, false)[0]);
        // Discards the record left by binding the late behaviour.
        Log();
        World.Frames(2);
        Assert.Equal("Start,Update,Update", Log());
    }

    [Fact]
    public void TouchEventsReachLuaUntilRemovedOrCleared()
    {
        LuaWorld.Start();
        GameObject panel = new GameObject("panel");
        LuaBehaviour b = panel.AddComponent<LuaBehaviour>();
        Util.CallMethod("UI", "Bind", b, false, false);
        GameObject button = new GameObject("ok");
        button.transform.SetParent(panel.transform);

        Util.CallMethod("UI", "Touch", b, button);
        // Clicks the object named ok through a command line of text.
        HostInput.Handle("click ok");
        object[] r = Util.CallMethod("UI", "Clicks");
        Assert.Equal(new object[] { 1.0, true, button, 1.0 }, Numbers(r));

        b.RemoveTouchEvent(button);
        HostInput.Click(button);
        // After the removal the fourth value drops to 0, while the others stay as they were.
        Assert.Equal(new object[] { 1.0, true, button, 0.0 }, Numbers(Util.CallMethod("UI", "Clicks")));

        // ClearTouchEvent leaves the listener on the object: the disposed function is skipped,
        // and the listeners after it still hear the click.
        Util.CallMethod("UI", "Touch", b, button);
        int heard = 0;
        EventTriggerListener.AddListenerCSharp(EventTriggerListenerType.onClick, (o, data) => heard++, button);
        b.ClearTouchEvent();
        HostInput.Click(button);
        Assert.Equal(new object[] { 1.0, true, button, 0.0 }, Numbers(Util.CallMethod("UI", "Clicks")));
        Assert.Equal(1, heard);
    }

    /// <summary>
    /// The counts are turned into doubles so that they compare equal to the expected array whatever
    /// numeric type Lua hands back.
    /// </summary>
    static object[] Numbers(object[] r)
    {
        return new object[] { Convert.ToDouble(r[0]), r[1], r[2], Convert.ToDouble(r[3]) };
    }

    [Fact]
    public void ResetDelayAndDestroy()
    {
        LuaWorld.Start();
        LuaBehaviour kept = new GameObject("kept").AddComponent<LuaBehaviour>();
        // The two bindings differ only in Bind's last argument.
        Util.CallMethod("UI", "Bind", kept, false, true);
        LuaBehaviour gone = new GameObject("gone").AddComponent<LuaBehaviour>();
        Util.CallMethod("UI", "Bind", gone, false, false);
        LuaTable goneClass = gone.GetLuaClass();
        World.Frames(1);
        Log();

        kept.ResetLuaInstance();
        gone.ResetLuaInstance();
        // Only one OnReset is logged for the two resets.
        Assert.Equal("OnReset", Log());
        World.Frames(1);
        Assert.True(kept != null);
        // A frame later the behaviour bound with false is destroyed and the other is kept.
        Assert.True(gone == null);
        // OnDestroy disposed the class.
        Assert.Throws<LuaException>(() => goneClass["Awake"]);

        Util.CallMethod("UI", "Delay", kept, 0.3);
        float start = Time.time;
        World.Frames(1);
        // One frame is not enough for the 0.3-second delay.
        Assert.Equal(false, Util.CallMethod("UI", "Delayed")[0]);
        Assert.True(World.RunUntil(() => (bool)Util.CallMethod("UI", "Delayed")[0]));
        // The delay fired only after at least 0.3 seconds of game time.
        Assert.True(Time.time - start >= 0.3f);
    }

    [Fact]
    public void UIManagerAsksPageManagerAndCallsBackOnce()
    {
        LuaWorld.Start();
        AppFacade.Instance.AddManager<UIManager>("UIManager");
        UIManager ui = LuaHelper.GetUIManager();
        LuaTable args = (LuaTable)Util.CallMethod("Probe", "MakeTable")[0];
        args["k"] = "v";
        int called = 0;

        ui.ShowPage("Bag", 2, args, () => called++);
        ui.HidePage("Shop");
        ui.ReplacePage("Map", 1);
        ui.HideAllPage();
        // Each call reaches Lua in order; ReplacePage was given no arguments, so Lua sees nil.
        Assert.Equal("ShowPage Bag 2 v,HidePage Shop,ReplacePage Map 1 nil,HideAllPage", Log());

        GameObject page = new GameObject("BagPage");
        Util.CallMethod("UI", "SetPage", "Bag", page);
        Assert.Same(page, ui.GetPage("Bag"));

        ui.CallBack("Bag");
        ui.CallBack("Bag");
        // The second CallBack for the same page does nothing.
        Assert.Equal(1, called);

        // A page asked for again before its callback arrives is still asked for, and a Lua
        // callback hears the page once.
        LuaFunction done = (LuaFunction)Util.CallMethod("UI", "Recorder", "done")[0];
        ui.HidePage("Shop", null, done);
        Assert.Equal("HidePage Shop", Log());
        ui.CallBack("Shop");
        ui.CallBack("Shop");
        Assert.Equal("done", Log());
        // The Lua function is disposed after its one call.
        Assert.False(done.IsAlive);
    }

    class ProgressStyle : BaseLoadStyle
    {
        /// <summary>
        /// Every progress value the scene manager reports through this style, in order.
        /// </summary>
        public List<float> seen = new List<float>();

        public override void Progress(AsyncOperation op) { seen.Add(op.progress); }
    }

    static GameSceneManager StartScenes()
    {
        LuaWorld.Start();
        // The GameManager object is kept so that it survives the scene loads below.
        UnityEngine.Object.DontDestroyOnLoad(GameObject.FindGameObjectWithTag("GameManager"));
        AppFacade.Instance.AddManager<GameSceneManager>("GameSceneManager");
        return LuaHelper.GetSceneManager();
    }

    [Fact]
    public void LoadStyleSeesProgressEachFrameAndOutlivesTheScene()
    {
        GameSceneManager scenes = StartScenes();
        GameObject old = new GameObject("old");
        ProgressStyle style = new GameObject("loading").AddComponent<ProgressStyle>();

        style.loadScene("Battle");
        // loadScene starts the load at once, as the logged scene change shows.
        Assert.Equal("SceneChanged Battle", Log());
        // The same scene again is ignored.
        scenes.LoadScene("Battle", op => style.seen.Add(-1f));
        World.Frames(4);

        // Four frames give three progress reports, rounded to two places so that float steps
        // compare exactly.
        Assert.Equal(new[] { 0.3f, 0.6f, 1f }, style.seen.ConvertAll(p => (float)Math.Round(p, 2)));
        Assert.Equal("", Log());
        Assert.Equal("Battle", Application.loadedLevelName);
        Assert.True(old == null);
        // The load destroyed the object made before it, but not the load style.
        Assert.True(style != null);

        // Once it has loaded, the same scene loads again.
        scenes.LoadScene("Battle", op => style.seen.Add(-1f));
        World.Frames(4);
        Assert.Equal("SceneChanged Battle", Log());
        // A final -1 shows that the second request's C# callback ran.
        Assert.Equal(-1f, style.seen[style.seen.Count - 1]);
    }

    [Fact]
    public void LuaCallbacksHearEachFrameAndTheLoadOnceThenBackToThePreviousScene()
    {
        GameSceneManager scenes = StartScenes();
        LuaFunction progress = (LuaFunction)Util.CallMethod("UI", "Recorder", "progress")[0];
        LuaFunction loaded = (LuaFunction)Util.CallMethod("UI", "Recorder", "loaded")[0];

        scenes.LoadScene("Town", progress, loaded);
        World.Frames(4);
        // Progress fires on three frames and loaded once, each given the operation as userdata.
        Assert.Equal("SceneChanged Town,progress userdata,progress userdata,progress userdata,loaded userdata", Log());
        Assert.False(progress.IsAlive);
        // Both Lua functions are disposed once the load is done.
        Assert.False(loaded.IsAlive);

        bool done = false;
        scenes.BackPreScene(op => done = op.isDone);
        World.Frames(3);
        Assert.True(done);
        // Main is the scene that was loaded before Town.
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
