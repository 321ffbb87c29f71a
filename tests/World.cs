using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// A fresh engine world for each test: the stand-in's objects destroyed, new data folder, the
/// game's Resources folder, and the log on.
/// </summary>
public static class World
{
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

    public static string Reset()
    {
        EngineLoop.Reset();
        UnityEngine.Debug.logger.logEnabled = true;
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo, "src/Resources"));
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(data, "StreamingAssets"));
        return data;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Frame();
    }

    /// <summary>
    /// What the action wrote to the console.
    /// </summary>
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>
    /// Runs frames until the condition holds; false when it did not within the time.
    /// </summary>
    public static bool RunUntil(Func<bool> condition, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return true;
    }
}

public static class LuaWorld
{
    /// <summary>
    /// A GameManager object with a started LuaManager, as UpdateMessageCommand starts it, running
    /// the tests' Lua main placed in the data folder.
    /// </summary>
    static BrilaRex.LuaManager s_Last;

    public static BrilaRex.LuaManager Start()
    {
        if (s_Last != null) s_Last.Close();
        string data = World.Reset();
        string lua = System.IO.Path.Combine(data, "Lua");
        System.IO.Directory.CreateDirectory(lua);
        foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(World.Repo, "tests/Lua")))
        {
            System.IO.File.Copy(file, System.IO.Path.Combine(lua, System.IO.Path.GetFileName(file)));
        }
        GameObject gm = new GameObject("GameManager");
        gm.tag = "GameManager";
        BrilaRex.AppFacade.Instance.AddManager<BrilaRex.LuaManager>("LuaManager");
        BrilaRex.LuaManager manager = BrilaRex.AppFacade.Instance.GetManager<BrilaRex.LuaManager>("LuaManager");
        manager.InitStart();
        s_Last = manager;
        return manager;
    }
}
