// The host example: it does the engine's part and no more. It builds the scene's objects that
// the game looks up by name or tag, runs frames until Application.Quit, shows the screen's texts
// on the console and takes the player's input as lines on standard input.
using System;
using System.Collections.Generic;
using System.Threading;
using BrilaRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// The first scene: the object named and tagged GameManager carrying Main, CallBackListener
    /// and GooglePayFunc, the UI and game roots, and the cameras.
    /// </summary>
    public static GameObject BuildScene()
    {
        GameObject uiRoot = new GameObject("UI Root");
        uiRoot.tag = "UIRoot";
        // The engine sizes a root canvas to the screen, from the origin.
        RectTransform uiRect = uiRoot.AddComponent<RectTransform>();
        uiRect.pivot = Vector2.zero;
        uiRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        uiRoot.AddComponent<Canvas>();
        new GameObject("Game Root");

        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        GameObject uiCamera = new GameObject("UICamera");
        uiCamera.tag = "UICamera";
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<EL_Helper.EL_BlurScreen>();

        GameObject gameManager = new GameObject("GameManager");
        gameManager.tag = "GameManager";
        gameManager.AddComponent<Main>();
        gameManager.AddComponent<CallBackListener>();
        gameManager.AddComponent<GooglePayFunc>();
        GameObject host = new GameObject("[Host]");
        host.AddComponent<HostInput>();
        host.AddComponent<HostScreen>();
        UnityEngine.Object.DontDestroyOnLoad(host);
        return gameManager;
    }

    public static void Main()
    {
        BuildScene();
        EngineLoop.Run();
    }
}

/// <summary>
/// Reads standard input on a background thread and acts on each line in the frame after it
/// arrives: "click NAME" clicks the active object of that name, "quit" quits.
/// </summary>
public class HostInput : MonoBehaviour
{
    static readonly Queue<string> s_Lines = new Queue<string>();
    static Thread s_Reader;

    void Awake()
    {
        if (s_Reader != null) return;
        s_Reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lock (s_Lines) s_Lines.Enqueue(line.Trim());
            }
        });
        s_Reader.IsBackground = true;
        s_Reader.Start();
    }

    void Update()
    {
        while (true)
        {
            string line;
            lock (s_Lines)
            {
                if (s_Lines.Count == 0) return;
                line = s_Lines.Dequeue();
            }
            Handle(line);
        }
    }

    public static void Handle(string line)
    {
        if (line == "quit")
        {
            Application.Quit();
        }
        else if (line.StartsWith("click "))
        {
            string name = line.Substring(6).Trim();
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                Console.WriteLine("[host] no active object named " + name);
                return;
            }
            Click(target);
        }
        else if (line.Length > 0)
        {
            Console.WriteLine("[host] commands: click NAME, quit");
        }
    }

    /// <summary>
    /// A pointer press and release on the object, then the click, as the input module sends
    /// them.
    /// </summary>
    public static void Click(GameObject target)
    {
        PointerEventData data = new PointerEventData();
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
    }
}

/// <summary>
/// The screen on the console: after each frame, the texts under UI Root that became visible or
/// changed, a button's text with the button's name (what "click NAME" takes).
/// </summary>
public class HostScreen : MonoBehaviour
{
    readonly Dictionary<Text, string> m_Shown = new Dictionary<Text, string>();

    void LateUpdate()
    {
        GameObject root = GameObject.Find("UI Root");
        var visible = new List<Text>(root != null ? root.GetComponentsInChildren<Text>() : new Text[0]);
        foreach (Text text in new List<Text>(m_Shown.Keys))
        {
            if (!visible.Contains(text)) m_Shown.Remove(text);
        }
        foreach (Text text in visible)
        {
            string shown;
            if (m_Shown.TryGetValue(text, out shown) && shown == text.text) continue;
            m_Shown[text] = text.text;
            if (text.text.Length == 0) continue;
            Transform parent = text.transform.parent;
            if (parent != null && parent.GetComponent<Button>() != null)
            {
                Console.WriteLine("[screen] button " + parent.name + ": " + text.text);
            }
            else
            {
                Console.WriteLine("[screen] " + text.name + ": " + text.text);
            }
        }
    }
}
