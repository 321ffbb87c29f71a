/*
 * Checks the startup chain that Host.BuildScene sets off. After one frame, the language is set,
 * the activity's first-time flag is 1, each listed manager is registered with the facade on the
 * returned object, and GameManager holds UI Root and has added a ResourcesChecker. The tests also
 * show that a data path that cannot be made stops the chain before LuaManager and GameManager, and
 * that destroying the managers together logs no exception. FacadeTests covers replacing, removing
 * and sending unknown commands.
 */
using System.Collections.Generic;
using System.IO;
using BrilaRex;
using UnityEngine;
using Xunit;

public class StartUpTests
{
    static readonly string[] Managers =
    {
        "LuaManager", "ResourceManager", "ThreadManager", "UpdateManager", "UIManager",
        "NetworkManager", "GameSceneManager", "ConfigManager", "SoundManager", "GameManager"
    };

    [Fact]
    public void MainStartsTheChainThroughTheFacade()
    {
        World.Reset();
        GameObject gm = Host.BuildScene();
        World.Frames(1);

        Assert.False(string.IsNullOrEmpty(AppConst.Language));
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        Assert.Equal(1, activity.Get<int>("isFirstTime"));
        foreach (string name in Managers)
        {
            Component manager = AppFacade.Instance.GetManager<Component>(name);
            Assert.True(manager != null, name);
            // Every manager must sit on the object BuildScene returned and be registered under its
            // own type name.
            Assert.Same(gm, manager.gameObject);
            Assert.Equal(name, manager.GetType().Name);
        }
        // GameManager's Init ran: it keeps UI Root and started the resource check.
        Assert.Same(GameObject.Find("UI Root"), GameManager.UIRoot);
        Assert.NotNull(gm.GetComponent<ELTools.ResourcesChecker>());

        // "StartFirst" ran once and was removed.
        AppFacade.Instance.SendMessageCommand("StartFirst");
        // Sending StartFirst again must not add a second GameManager.
        Assert.Single(gm.GetComponents<GameManager>());
    }

    [Fact]
    public void AFailingEnvironmentCheckStopsTheChain()
    {
        string data = World.Reset();
        string file = Path.Combine(data, "file");
        File.WriteAllText(file, "");
        // The data path lies under a regular file, so no folder can be made there and the
        // environment check fails; the two frames give the chain time to go on if it would.
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(file, "data"));
        GameObject gm = Host.BuildScene();
        World.Frames(2);

        Assert.Null(gm.GetComponent<LuaManager>());
        Assert.Null(gm.GetComponent<GameManager>());
    }

    [Fact]
    public void DestroyedManagersStillReachEachOtherInTheirOnDestroy()
    {
        World.Reset();
        GameObject gm = Host.BuildScene();
        World.Frames(1);
        // Logging is turned on so messages written during OnDestroy reach the log.
        UnityEngine.Debug.logger.logEnabled = true;
        string log = World.Log(() => { Object.Destroy(gm); World.Frames(1); });
        Assert.Contains("Unload connections:>", log);
        Assert.DoesNotContain("Exception", log);
    }
}

public class FacadeTests
{
    /// <summary>
    /// The facade is given command types only, so the commands write to this static list, cleared
    /// at the start of the test.
    /// </summary>
    public static readonly List<string> Log = new List<string>();

    public class FirstCommand : ICommand
    {
        public void Execute(IMessage message) { Log.Add("first " + message.Name + " " + message.Body + " " + message.Type); }
    }

    public class SecondCommand : ICommand
    {
        public void Execute(IMessage message) { Log.Add("second " + message.Body); }
    }

    [Fact]
    public void CommandsAreReplacedRemovedAndReachedWithTheirBody()
    {
        AppFacade facade = AppFacade.Instance;
        Log.Clear();
        facade.RegisterCommand("T1", typeof(FirstCommand));
        facade.SendMessageCommand("T1", 5, "kind");
        facade.RegisterCommand("T1", typeof(SecondCommand));
        facade.SendMessageCommand("T1", "b");
        Assert.Equal(new[] { "first T1 5 kind", "second b" }, Log);

        facade.RegisterCommand("T2", typeof(FirstCommand));
        facade.RegisterCommand("T3", typeof(FirstCommand));
        // RemoveMultiCommand takes one name or several; afterwards the removed and the unknown
        // messages add nothing, leaving the two entries.
        facade.RemoveMultiCommand("T1");
        facade.RemoveMultiCommand(new[] { "T2", "T3" });
        facade.SendMessageCommand("T1");
        facade.SendMessageCommand("T2");
        facade.SendMessageCommand("T3");
        facade.SendMessageCommand("no such message", 1);
        Assert.Equal(2, Log.Count);
    }
}
