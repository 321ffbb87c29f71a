/*
 * Drives the LuaHelper bridge from C# with a started Lua world and checks what reaches Lua.
 * Callbacks are recorder functions from the Lua module UI, which log a name with the value
 * received. Each test reads that comma-joined log to see which callbacks ran and with what values.
 * The other tests cover graying, sorting order, root size, timed blur and resetting Lua
 * behaviours.
 */
using System;
using System.Linq;
using BrilaRex;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LuaHelperTests
{
    /// <summary>
    /// Answers a Lua function from UI.Recorder that logs the given name followed by the argument it
    /// is called with.
    /// </summary>
    static LuaFunction Recorder(string name)
    {
        return (LuaFunction)Util.CallMethod("UI", "Recorder", name)[0];
    }

    /// <summary>
    /// Reads the entries recorded since the last read, joined with commas, or an empty string when
    /// there are none.
    /// </summary>
    static string Log()
    {
        return (string)Util.CallMethod("UI", "Log")[0];
    }

    [Fact]
    public void UIComponentsHandTheirValuesToLua()
    {
        LuaWorld.Start();
        Slider slider = new GameObject("slider").AddComponent<Slider>();
        LuaHelper.AddSliderEvent(slider, Recorder("slider"));
        slider.value = 0.5f;
        // After the slider event is removed, the move to 0.7 is not logged.
        LuaHelper.RemoveSliderEvent(slider);
        slider.value = 0.7f;

        Dropdown dropdown = new GameObject("dropdown").AddComponent<Dropdown>();
        dropdown.AddOptions(new System.Collections.Generic.List<string> { "old" });
        // The table from Probe.MakeTable replaces the earlier "old" option with 10, 20 and 30. The
        // callback is set afterwards, so selecting index 2 is logged.
        LuaHelper.SetDropDownOptions(dropdown, (LuaTable)Util.CallMethod("Probe", "MakeTable")[0]);
        LuaHelper.SetDropDownCallback(dropdown, Recorder("dropdown"));
        dropdown.value = 2;
        Assert.Equal(new[] { "10", "20", "30" }, dropdown.options.Select(o => o.text));

        GameObject toggle = new GameObject("toggle");
        LuaHelper.ToggleAddListener(toggle.AddComponent<Toggle>(), Recorder("toggle"));
        HostInput.Click(toggle);

        GameObject button = new GameObject("button");
        button.AddComponent<Button>();
        LuaHelper.SetButtonClick(button, Recorder("button"));
        // The button gets both a click handler and an onDown listener. One click logs down before
        // button, each with the GameObject as userdata, and Got hands that GameObject back.
        LuaHelper.ObjAddEventListener(button, EventTriggerListenerType.onDown, Recorder("down"));
        HostInput.Click(button);

        Assert.Equal("slider 0.5,dropdown 2,toggle true,down userdata,button userdata", Log());
        Assert.Same(button, Util.CallMethod("UI", "Got", "button")[0]);
        Assert.Same(button, Util.CallMethod("UI", "Got", "down")[0]);
    }

    [Fact]
    public void DoTweenToRisesToTheEndValueThenCompletes()
    {
        LuaWorld.Start();
        // CallCSLite takes a method name and its arguments; GetSceneName needs none.
        Assert.Equal("Main", LuaHelper.CallCSLite("GetSceneName", null));
        // The tween reports each value to the tween recorder and reports once to done. It answers
        // the id it was given, "fade".
        string id = LuaHelper.CallCSLite("DoTweenTo", Recorder("tween"), 2.0, 10.0, 0.2, "fade", Recorder("done"));
        Assert.Equal("fade", id);

        string log = "";
        Assert.True(World.RunUntil(() => (log += Log() + ",").Contains("done")));
        string[] steps = log.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("done", steps.Last());
        // Entries have the form "tween 2.3", and Substring(6) drops the six-character prefix
        // "tween " before parsing.
        double[] values = steps.Take(steps.Length - 1).Select(s => double.Parse(s.Substring(6))).ToArray();
        Assert.True(values.Length > 2);
        // The values never decrease. The first is at or above 2 and below the end, and the last is
        // exactly 10.
        Assert.Equal(values.OrderBy(v => v), values);
        Assert.True(values[0] >= 2.0 && values[0] < 10.0);
        Assert.Equal(10.0, values.Last());
    }

    [Fact]
    public void GrayGoesOnAndOff()
    {
        World.Reset();
        GameObject panel = new GameObject("panel");
        GameObject icon = new GameObject("icon");
        icon.transform.SetParent(panel.transform);
        icon.SetActive(false);
        Image[] images = { panel.AddComponent<Image>(), icon.AddComponent<Image>() };
        SpriteRenderer sprite = new GameObject("unit").AddComponent<SpriteRenderer>();

        // Graying the panel reaches the inactive child icon too. Sprites get their own shader with
        // the _MAKEGRAY_ON keyword.
        LuaHelper.SetObjectGray(panel, true);
        LuaHelper.SetSpritesGray(sprite.gameObject, true);
        Assert.All(images, i => Assert.Equal("UI/Gray", i.material.shader.name));
        Assert.Equal("Sprites/SpriteMaskableGray", sprite.material.shader.name);
        Assert.True(sprite.material.IsKeywordEnabled("_MAKEGRAY_ON"));

        // Turning gray off clears the images' material and turns the sprite's keyword off.
        LuaHelper.SetObjectGray(panel, false);
        LuaHelper.SetSpritesGray(sprite.gameObject, false);
        Assert.All(images, i => Assert.Null(i.material));
        Assert.False(sprite.material.IsKeywordEnabled("_MAKEGRAY_ON"));
    }

    [Fact]
    public void UIOrderGoesToTheCanvasOrToTheRenderers()
    {
        World.Reset();
        GameObject page = new GameObject("page");
        // On an object without a Canvas, SetUIOrder adds one with override sorting, and GetUIOrder
        // reads its order back.
        LuaHelper.SetUIOrder(page, 5);
        Canvas canvas = page.GetComponent<Canvas>();
        Assert.True(canvas.overrideSorting);
        Assert.Equal(5, canvas.sortingOrder);
        Assert.Equal(5, LuaHelper.GetUIOrder(page));

        GameObject effect = new GameObject("effect");
        GameObject child = new GameObject("spark");
        child.transform.SetParent(effect.transform);
        Renderer[] renderers = { effect.AddComponent<SpriteRenderer>(), child.AddComponent<SpriteRenderer>() };
        // SetObjUIOrder works through renderers. After a frame, the root's and the child's
        // renderers have order 7 and layer 5, Unity's UI layer, and no Canvas is added. GetUIOrder
        // answers 7 on the root and 0 on the child.
        LuaHelper.SetObjUIOrder(effect, 7);
        World.Frames(1);
        Assert.All(renderers, r => Assert.Equal(7, r.sortingOrder));
        Assert.All(renderers, r => Assert.Equal(5, r.gameObject.layer));
        Assert.Null(effect.GetComponent<Canvas>());
        Assert.Equal(7, LuaHelper.GetUIOrder(effect));
        Assert.Equal(0, LuaHelper.GetUIOrder(child));
    }

    [Fact]
    public void RootSizeIsTheTaggedCanvasInCanvasUnits()
    {
        World.Reset();
        // With no object tagged UIRoot the size is zero. With one, it is the screen size divided
        // by that canvas's scaleFactor, here 2.
        Assert.Equal(Vector2.zero, LuaHelper.RootSize());
        GameObject root = new GameObject("UI Root");
        root.tag = "UIRoot";
        root.AddComponent<Canvas>().scaleFactor = 2f;
        Assert.Equal(LuaHelper.GetScreenSize() / 2f, LuaHelper.RootSize());
    }

    [Fact]
    public void BlurFadesThenCallsBackAndStops()
    {
        LuaWorld.Start();
        GameObject camera = new GameObject("UICamera");
        camera.tag = "UICamera";
        camera.AddComponent<EL_Helper.EL_BlurScreen>();
        Image img = new GameObject("shot").AddComponent<Image>();

        // The image fades from white toward black and sits partway there before the callback. Only
        // when the fade ends is "blurred" logged, with the colour at black.
        LuaHelper.StartGradualBlur("shot", img, Recorder("blurred"), 0.5f, 1, 2, 1f, Color.black);
        Assert.True(World.RunUntil(() => img.color.r < 1f));
        Assert.True(img.color.r > 0f);
        Assert.Equal("", Log());
        Assert.True(World.RunUntil(() => Log() == "blurred"));
        Assert.Equal(Color.black.ToString(), img.color.ToString());

        GameObject popup = new GameObject("popup");
        // With a blur mask, a BLUR_LAYER child image sized to the root is added. After
        // StopGradualBlur no callback comes within 0.3, and the layer stays white.
        LuaHelper.StartGradualBlurWithBlurMask(popup.transform, Recorder("masked"), 0.1f, 1, 2, 1f, Color.black);
        Image layer = popup.transform.Find("BLUR_LAYER").GetComponent<Image>();
        Assert.Equal(LuaHelper.RootSize(), layer.rectTransform.sizeDelta);
        LuaHelper.StopGradualBlur();
        Assert.False(World.RunUntil(() => Log() != "", 0.3));
        Assert.Equal(Color.white.ToString(), layer.color.ToString());
    }

    [Fact]
    public void ResLuaBehaviourResetsABoundClassAndDropsAnUnboundBehaviour()
    {
        LuaWorld.Start();
        GameObject bound = new GameObject("bound");
        // bound gets a Lua class through UI.Bind. pooled stays inactive with a LuaBehaviour that
        // has no class. The Log call drops what binding recorded.
        Util.CallMethod("UI", "Bind", bound.AddComponent<LuaBehaviour>(), false, true);
        GameObject pooled = new GameObject("pooled");
        pooled.SetActive(false);
        pooled.AddComponent<LuaBehaviour>();
        Log();

        LuaHelper.ResLuaBehaviour(bound);
        LuaHelper.ResLuaBehaviour(pooled);
        World.Frames(1);
        // The log shows OnReset and then Start after a frame. The behaviour without a class is
        // removed.
        Assert.Equal("OnReset,Start", Log());
        Assert.NotNull(bound.GetComponent<LuaBehaviour>());
        Assert.Null(pooled.GetComponent<LuaBehaviour>());
    }
}
