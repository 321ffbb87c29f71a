/*
 * Tests the program's UI and scene components in the test engine. Each test builds its objects by
 * hand, often on an inactive GameObject so that Awake and OnEnable see fields that are already
 * assigned. It then calls methods or runs frames and checks the result. Private fields are filled
 * through reflection, some behaviour is reached through the Lua module Components, and Frame
 * sleeps before each engine frame so that time moves on between frames.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using BrilaRex;
using DOW;
using EL_Helper;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Writes a private instance field by name. A misspelled name makes GetField answer null, and
    /// the call then throws.
    /// </summary>
    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    /// <summary>
    /// Adds a RectTransform to a new named GameObject and parents it with worldPositionStays false,
    /// so its local values are kept. A null parent leaves it at the scene root.
    /// </summary>
    static RectTransform Rect(string name, Transform parent)
    {
        RectTransform rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        return rt;
    }

    /// <summary>
    /// The 20 ms sleep before each frame makes Time.deltaTime nonzero and holds the rate to about
    /// 50 frames a second, which the FPS test relies on.
    /// </summary>
    static void Frame()
    {
        Thread.Sleep(20);
        EngineLoop.Frame();
    }

    [Fact]
    public void TouchesFallThroughTheHoleThatLuaPlaces()
    {
        LuaWorld.Start();
        Host.BuildScene();
        // On the program's UI Root, which spans the screen: the hole is placed from its corner.
        RectTransform touch = Rect("touch", GameObject.Find("UI Root").transform);
        touch.anchorMin = touch.anchorMax = Vector2.zero;
        InverseMask hole = touch.gameObject.AddComponent<InverseMask>();
        touch.gameObject.AddComponent<InverseImage>();
        RectTransform mask = Rect("mask", touch);
        mask.gameObject.AddComponent<InverseImage>();
        GameObject go = new GameObject("panel");
        // The panel's object stays inactive until touchAera and maskAera are set, because Unity
        // holds back a component's Awake and OnEnable on an inactive object until it is activated.
        go.SetActive(false);
        InverseMaskPanel panel = go.AddComponent<InverseMaskPanel>();
        panel.touchAera = touch;
        panel.maskAera = mask;
        go.SetActive(true);

        // Before Lua places the hole, the point (100, 50) is caught by the touch area.
        Assert.True(hole.IsRaycastLocationValid(new Vector2(100, 50), null));
        Assert.Same(mask, Util.CallMethod("Components", "Hole", panel)[0]);
        // Once Components.Hole has run, that same point falls through, while (125, 50) is still
        // caught.
        Assert.False(hole.IsRaycastLocationValid(new Vector2(100, 50), null));
        Assert.True(hole.IsRaycastLocationValid(new Vector2(125, 50), null));
        // The mask stays where it was while the hole moves.
        Assert.Equal(Vector3.zero, mask.position);
    }

    [Fact]
    public void AnImageInsideTwoMasksDrawsOutsideTheirStencil()
    {
        World.Reset();
        RectTransform root = Rect("Canvas", null);
        root.gameObject.AddComponent<Canvas>();
        RectTransform outer = Rect("outer", root);
        outer.gameObject.AddComponent<Mask>();
        RectTransform inner = Rect("inner", outer);
        inner.gameObject.AddComponent<Mask>();
        InverseImage image = Rect("image", inner).gameObject.AddComponent<InverseImage>();
        Material baseMat = new Material(Shader.Find("UI/Default"));

        // With two nested Mask components above the image, the stencil value and read mask are 3.
        // The NotEqual comparison makes the image draw outside the masks' stencil.
        Material mat = image.GetModifiedMaterial(baseMat);
        Assert.Equal(3f, mat.GetFloat("_Stencil"));
        Assert.Equal(3f, mat.GetFloat("_StencilReadMask"));
        Assert.Equal((float)CompareFunction.NotEqual, mat.GetFloat("_StencilComp"));
        // A second call with the same base material answers the same modified instance.
        Assert.Same(mat, image.GetModifiedMaterial(baseMat));
        // A mask of its own on the image leaves its material as it is.
        image.gameObject.AddComponent<Mask>();
        Assert.Same(baseMat, image.GetModifiedMaterial(baseMat));
    }

    [Fact]
    public void EffectMaterialsFollowTheMaskRect()
    {
        LuaWorld.Start();
        RectTransform rt = Rect("clip", null);
        rt.pivot = Vector2.zero;
        rt.sizeDelta = new Vector2(4, 2);
        MaskForEff mask = rt.gameObject.AddComponent<MaskForEff>();
        Material mat = new Material(Shader.Find("Particles/Clip"));

        // Components.Clip answers the rect's corners. Pivot zero and size 4x2 give (0, 0) to (4,
        // 2), and these values are also written to _MinX, _MinY, _MaxX and _MaxY.
        object[] r = Util.CallMethod("Components", "Clip", mask, mat);
        Assert.Equal(new[] { 0.0, 0.0, 4.0, 2.0 }, Array.ConvertAll(r, Convert.ToDouble));
        Assert.Equal(4f, mat.GetFloat("_MaxX"));
        // The size change is already in the material without running any frame. The move to (1, 1)
        // is checked after one frame and shifts _MinX to 1.
        rt.sizeDelta = new Vector2(6, 3);
        Assert.Equal(new[] { 0f, 0f, 6f, 3f }, new[] { mat.GetFloat("_MinX"), mat.GetFloat("_MinY"), mat.GetFloat("_MaxX"), mat.GetFloat("_MaxY") });
        rt.anchoredPosition = new Vector2(1, 1);
        World.Frames(1);
        Assert.Equal(1f, mat.GetFloat("_MinX"));
    }

    [Fact]
    public void GradientColoursTheMeshFromTopToBottom()
    {
        World.Reset();
        Gradient gradient = new GameObject("text").AddComponent<Gradient>();
        Set(gradient, "topColor", (Color32)Color.red);
        Set(gradient, "bottomColor", (Color32)Color.blue);
        VertexHelper vh = new VertexHelper();
        var quad = new List<UIVertex>();
        // Two triangles make six vertices: three at y 15 and three at y 5.
        foreach (float y in new float[] { 5, 15, 15, 15, 5, 5 }) quad.Add(new UIVertex { position = new Vector3(0, y, 0) });
        vh.AddUIVertexTriangleStream(quad);

        gradient.ModifyMesh(vh);
        vh.GetUIVertexStream(quad);
        Assert.Equal(6, quad.Count);
        foreach (UIVertex v in quad)
        {
            Color32 c = v.color;
            // Vertices at the top height of 15 get topColor red, and those at 5 get bottomColor
            // blue. Alpha is not checked.
            Assert.Equal(v.position.y == 15 ? new byte[] { 255, 0, 0 } : new byte[] { 0, 0, 255 }, new[] { c.r, c.g, c.b });
        }
    }

    [Fact]
    public void UIDepthSetsTheCanvasOrRendererOrder()
    {
        World.Reset();
        // ui keeps isUI as it was constructed and ends up with a Canvas that has override sorting,
        // plus a GraphicRaycaster. world sets isUI false, so its order goes to renderers instead.
        UIDepth ui = new GameObject("ui").AddComponent<UIDepth>();
        ui.order = 5;
        UIDepth world = new GameObject("world").AddComponent<UIDepth>();
        world.isUI = false;
        world.order = 7;
        GameObject child = new GameObject("sprite");
        child.transform.SetParent(world.transform);
        // The sprite's object is inactive, yet after one frame its SpriteRenderer still has order
        // 7.
        child.SetActive(false);
        Renderer sprite = child.AddComponent<SpriteRenderer>();
        World.Frames(1);

        Canvas canvas = ui.GetComponent<Canvas>();
        Assert.True(canvas.overrideSorting);
        Assert.Equal(5, canvas.sortingOrder);
        Assert.NotNull(ui.GetComponent<GraphicRaycaster>());
        Assert.Equal(7, sprite.sortingOrder);
        // UpdateOrder applies a changed order at once, without running a frame.
        ui.order = 8;
        ui.UpdateOrder();
        Assert.Equal(8, canvas.sortingOrder);
    }

    /// <summary>
    /// Builds a camera controller and stores its private start point (0, 10, -10) and end point (0,
    /// 40, -40) through reflection, with move speeds from 1 to 2. It then runs one frame. The start
    /// point lies sqrt(10² + 10²) = sqrt(200) ≈ 14.14 from the origin, which is the value the test
    /// reads as m_minDistance.
    /// </summary>
    static EL_WorldCameraController WorldCamera()
    {
        World.Reset();
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        EL_WorldCameraController c = cam.AddComponent<EL_WorldCameraController>();
        c.m_tranWorldCameraTarget = new GameObject("target").transform;
        Transform start = new GameObject("start").transform;
        start.position = new Vector3(0, 10, -10);
        start.rotation = Quaternion.Euler(45, 0, 0);
        Transform end = new GameObject("end").transform;
        end.position = new Vector3(0, 40, -40);
        end.rotation = Quaternion.Euler(60, 0, 0);
        Set(c, "m_startPosAndRotation", start);
        Set(c, "m_endCameraPosAndRotation", end);
        c.m_cameraMoveSpeedRange = new Vector2(1, 2);
        World.Frames(1);
        return c;
    }

    [Fact]
    public void MouseDragMovesTheTargetAndTheWheelZoomsWithinTheDistances()
    {
        EL_WorldCameraController c = WorldCamera();
        Transform target = c.m_tranWorldCameraTarget;
        Assert.Equal(Math.Sqrt(200), c.m_minDistance, 4);
        Assert.Equal(c.m_minDistance, Vector3.Distance(c.transform.position, target.position), 4);
        Input.mousePosition = new Vector3(100, 100, 0);
        Input.SetMouseButton(0, true);
        Frame();
        // The drag goes from (100, 100) to (220, 260): a delta of (120, 160), length 200,
        // direction (0.6, 0.8).
        Input.mousePosition = new Vector3(220, 260, 0);
        Frame();
        // 200 px up and right at speed 2 (zoomed in) moves the target back by 2 * 200 / 10 a second.
        Assert.Equal(-0.6 * 40 * Time.deltaTime, target.position.x, 4);
        Assert.Equal(-0.8 * 40 * Time.deltaTime, target.position.z, 4);

        Input.SetMouseButton(0, false);
        Input.SetMouseButton(1, true);
        Frame();
        // A huge scale speed makes one wheel step overshoot, so the distance stops at the clamp
        // m_maxDistance, and the camera really sits at that distance from the target.
        c.m_cameraScaleSpeed = 1e6f;
        Input.SetAxis("Mouse ScrollWheel", -1);
        Frame();
        Assert.Equal(c.m_maxDistance, c.m_curDistance);
        Assert.Equal(c.m_maxDistance, Vector3.Distance(c.transform.position, target.position), 3);
        c.m_cameraScaleSpeed = 1;
        Input.SetAxis("Mouse ScrollWheel", 1);
        Frame();
        // Zooming in after zooming out starts where the target is (the world center), not where
        // the zoom-out started.
        Assert.Equal(0, target.position.x, 4);
        // The same overshoot going inward stops at m_minDistance.
        c.m_cameraScaleSpeed = 1e6f;
        Frame();
        Assert.Equal(c.m_minDistance, c.m_curDistance);

        // A pinch: two steps of 30 px pass the 50 px threshold together and zoom out.
        c.m_mouseMode = false;
        // The first touch stays at (0, 0). The first pass begins both touches, and the next two
        // move them.
        foreach (float x in new float[] { 300, 270, 240 })
        {
            TouchPhase phase = x == 300 ? TouchPhase.Began : TouchPhase.Moved;
            Input.SetTouches(new Touch { phase = phase }, new Touch { phase = phase, position = new Vector2(x, 0) });
            Frame();
        }
        Assert.Equal(c.m_maxDistance, c.m_curDistance);
    }

    [Fact]
    public void DebugPanelShowsAndWritesBackTheCameraValues()
    {
        EL_WorldCameraController c = WorldCamera();
        GameObject go = new GameObject("debug");
        go.SetActive(false);
        EL_DebugPanel p = go.AddComponent<EL_DebugPanel>();
        // Each public field of the panel gets a new component of its own type on its own
        // GameObject. This happens while the panel's object is inactive, so Awake sees every field
        // set.
        foreach (FieldInfo f in typeof(EL_DebugPanel).GetFields()) f.SetValue(p, new GameObject(f.Name).AddComponent(f.FieldType));
        go.SetActive(true);
        Assert.False(p.m_debugPanel.gameObject.activeSelf);

        // Clicking the show button opens the panel and fills it from the camera. "2" is the top of
        // the 1-to-2 speed range.
        p.m_showDebugPanel.OnPointerClick(null);
        Assert.True(p.m_debugPanel.gameObject.activeSelf);
        Assert.Equal(c.m_minDistance.ToString(), p.m_cameraDistanceMin.text);
        Assert.Equal("2", p.m_cameraSpeedMax.text);
        p.m_cameraSpeedMax.text = "7";
        p.m_cameraScaleSpeed.text = "42";
        // OK parses the edited texts back. The new maximum 7 joins the unchanged minimum 1, and
        // the scale speed becomes 42.
        p.m_okButton.OnPointerClick(null);
        Assert.Equal(new Vector2(1, 7), c.m_cameraMoveSpeedRange);
        Assert.Equal(42f, c.m_cameraScaleSpeed);
        // A distance changed on the camera shows in the panel after one frame.
        c.m_curDistance = 20;
        Frame();
        Assert.Equal("20", p.m_cameraDistanceCur.text);
    }

    [Fact]
    public void BodySwaysWithTheSineOfTime()
    {
        World.Reset();
        EL_SwayYourBody sway = new GameObject("sway").AddComponent<EL_SwayYourBody>();
        Transform body = new GameObject("body").transform;
        Set(sway, "m_tranSway", body);
        Set(sway, "m_startSpeed", (float)Math.PI);
        Set(sway, "m_maxSwayAngle", 30f);
        for (int i = 0; i < 3; i++)
        {
            // Each 150 ms sleep moves Time.time on, so the three checks see different angles.
            Thread.Sleep(150);
            EngineLoop.Frame();
            // With speed π and 30 degrees, the angle is sin(π·t)·30 degrees about z. Rotating up
            // by an angle a about z gives (-sin a, cos a).
            double a = Math.Sin(Time.time * Math.PI) * 30 * Mathf.Deg2Rad;
            Vector3 up = body.rotation * Vector3.up;
            Assert.Equal(-Math.Sin(a), up.x, 4);
            Assert.Equal(Math.Cos(a), up.y, 4);
        }
    }

    [Fact]
    public void TankHpIsClampedAtZeroAndGivenAsAFraction()
    {
        World.Reset();
        EXPTank tank = new GameObject("tank").AddComponent<EXPTank>();
        tank.Init(new EXPTankData(1, "red", 100, 1, 0));
        // A negative hp answers 0, and 45 comes back as set. HPValue gives 0.45, which is 45 over
        // the 100 passed to EXPTankData.
        Assert.Equal(0, tank.SetHp(-5));
        Assert.Equal(45, tank.SetHp(45));
        Assert.Equal(0.45f, tank.HPValue(), 5);
    }

    [Fact]
    public void FpsLabelAndFillTextFollowTheFrames()
    {
        World.Reset();
        GameObject go = new GameObject("hud");
        // Both components go on an inactive object and are set up before it is activated.
        go.SetActive(false);
        go.AddComponent<DisplayFPS>().updateInterval = 0;
        SetLoadingFillAmount fill = go.AddComponent<SetLoadingFillAmount>();
        fill.fill = new GameObject("fill").AddComponent<Image>();
        fill.fill.fillAmount = 0.12345f;
        fill.txt_fill = new GameObject("text").AddComponent<Text>();
        go.SetActive(true);
        // The fill text is set as soon as the object is enabled: 0.12345 shows with two decimals,
        // as 12.34%.
        Assert.Equal("12.34%", fill.txt_fill.text);

        fill.fill.fillAmount = 0.5f;
        for (int i = 0; i < 3; i++) Frame();
        // An exact 0.5 prints as 50%, without decimals.
        Assert.Equal("50%", fill.txt_fill.text);
        // A frame every 20 ms or more: at most 50 frames a second.
        Assert.Matches(@"^ \d+\.\d\d$", GUILayout.labels[0]);
        // The label is a space and then the rate with two decimals. The upper bound leaves 0.5
        // over the 50 frames a second.
        Assert.InRange(float.Parse(GUILayout.labels[0]), 1f, 50.5f);
    }

    [Fact]
    public void LuaReadsTheComponentRefs()
    {
        LuaWorld.Start();
        LuaComponentRef refs = new GameObject("refs").AddComponent<LuaComponentRef>();
        // The null in the middle still counts. Components.Refs answers a count of 3 and the third
        // object, so the slots keep their indexes.
        refs.obj = new[] { new GameObject("a"), null, new GameObject("c") };
        object[] r = Util.CallMethod("Components", "Refs", refs);
        Assert.Equal(3, Convert.ToInt32(r[0]));
        Assert.Same(refs.obj[2], r[1]);
    }

    [Fact]
    public void MapManagerIsFoundByTagOnce()
    {
        World.Reset();
        // No instance is found before any object carries the tag.
        Assert.Null(WorldMapMgr_3D.GetInstance());
        GameObject go = new GameObject("map");
        go.tag = "WorldMapMgr_3D";
        WorldMapMgr_3D map = go.AddComponent<WorldMapMgr_3D>();
        Assert.Same(map, WorldMapMgr_3D.GetInstance());
        // Once found, the manager is kept: untagging its object does not lose it.
        go.tag = "Untagged";
        Assert.Same(map, WorldMapMgr_3D.GetInstance());
    }

    [Fact]
    public void TimeStampIsTheGivenTimesUnixSeconds()
    {
        // The extension type is reached by name through reflection, from the assembly that holds
        // AppFacade. The call answers the Unix seconds of a UTC instant.
        MethodInfo toTimeStamp = typeof(AppFacade).Assembly.GetType("BrilaRex.Extension.DateTimeExtension.DateTimeExtension").GetMethod("ToTimeStamp");
        Assert.Equal(1577836800, toTimeStamp.Invoke(null, new object[] { new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc) }));
    }
}
