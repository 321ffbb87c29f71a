/*
 * Runs the startup resource check against a local UpdateServer. StartGame resets the world, points
 * the persistent data path at a folder, registers a counting StartLogin command and builds the
 * scene; World.RunUntil then advances until a prompt or StartLogin appears. The tests cover
 * several cases. A first start downloads every listed file after confirm, a second start needs
 * nothing, and a changed file is fetched again. A higher server version asks for a new client and
 * quits, and the game also quits when the server is down or a listed file cannot be fetched.
 */
using System;
using System.IO;
using System.Linq;
using BrilaRex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResourceCheckTests
{
    /// <summary>
    /// The facade is given only this type, so the count lives in a static field, reset in StartGame
    /// before each scene is built.
    /// </summary>
    public class StartLoginCommand : ICommand
    {
        public static int Count;
        public void Execute(IMessage message) { Count++; }
    }

    /// <summary>
    /// The example's scene started on the data folder.
    /// </summary>
    static void StartGame(string data)
    {
        World.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        AppFacade.Instance.RegisterCommand("StartLogin", typeof(StartLoginCommand));
        StartLoginCommand.Count = 0;
        Host.BuildScene();
    }

    static string Shown(string name)
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<Text>().text;
    }

    /// <summary>
    /// Runs until the prompt shows, checks its size and detail, then confirms and runs until
    /// "StartLogin".
    /// </summary>
    static void AgreeAndStart(UpdateServer server, long size)
    {
        Assert.True(World.RunUntil(() => GameObject.Find("BtnConfirm") != null));
        Assert.Equal("更新提示", Shown("Title"));
        // The description joins the download size, as Util.CountSizeString formats it, with the
        // text of the server's UpgradeDetail.txt.
        Assert.Equal(string.Format("發現新版本，需要下載 {0} 的更新內容。\n{1}", Util.CountSizeString(size), File.ReadAllText(server.File("UpgradeDetail.txt"))), Shown("Desc"));
        HostInput.Click(GameObject.Find("BtnConfirm"));
        Assert.True(World.RunUntil(() => StartLoginCommand.Count == 1));
        Assert.Null(GameObject.Find("UpgradeTips"));
    }

    [Fact]
    public void AFirstStartDownloadsOnConfirmASecondNeedsNothingAndAChangedFileIsFetchedAgain()
    {
        using (UpdateServer server = new UpdateServer())
        {
            string data = World.Reset();
            StartGame(data);
            // The third pipe-separated field of each files.txt line is a size; their sum is the
            // download the prompt must show, and the entry "Lua/Missing.lua|0123|10" below would
            // add 10.
            long all = File.ReadAllLines(server.File("files.txt")).Sum(l => long.Parse(l.Split('|')[2]));
            AgreeAndStart(server, all);
            Assert.Equal(File.ReadAllText(server.File("Lua/Main.lua")), File.ReadAllText(data + "/Lua/Main.lua"));
            Assert.Equal(File.ReadAllText(server.File("files.txt")), File.ReadAllText(data + "/files.txt"));
            Assert.True(World.RunUntil(() => Shown("Percent") == "100%"));

            // The local files.txt now matches the server's, so login starts without a prompt.
            StartGame(data);
            Assert.True(World.RunUntil(() => StartLoginCommand.Count == 1));

            server.Change("Lua/Main.lua", "function Main() print('changed') end\n");
            StartGame(data);
            // Only the changed file is fetched, so the prompt shows its size alone.
            AgreeAndStart(server, new FileInfo(server.File("Lua/Main.lua")).Length);
            Assert.Equal("function Main() print('changed') end\n", File.ReadAllText(data + "/Lua/Main.lua"));
        }
    }

    [Fact]
    public void AVersionAboveTheClientsAsksForTheNewOneAndQuits()
    {
        using (UpdateServer server = new UpdateServer())
        {
            // The appended Version makes the prompt show the tip text; confirming requests quit
            // and no files.txt is written.
            File.AppendAllText(Path.Combine(server.Folder, "dow/Update/ServerConfig/ServerConfig.conf"), "Version=0.1.0\nShowVersionDownloadTips=get 0.1.0\n");
            StartGame(World.Reset());
            Assert.True(World.RunUntil(() => GameObject.Find("BtnConfirm") != null));
            Assert.Equal("get 0.1.0", Shown("Desc"));
            Assert.Equal("get 0.1.0", AppConst.GetServerConfig("ShowVersionDownloadTips"));
            Assert.Equal("yes", AppConst.GetServerConfig("ShowUpdateDebugInfo"));
            Assert.Equal("", AppConst.GetServerConfig("NoSuchKey"));
            Assert.False(EngineLoop.QuitRequested);
            HostInput.Click(GameObject.Find("BtnConfirm"));
            Assert.True(EngineLoop.QuitRequested);
            Assert.False(File.Exists(Util.DataPath + "files.txt"));
        }
    }

    [Fact]
    public void AServerDownOrAFailedDownloadQuits()
    {
        UpdateServer.Down();
        StartGame(World.Reset());
        Assert.True(World.RunUntil(() => EngineLoop.QuitRequested));

        using (UpdateServer server = new UpdateServer())
        {
            // The server has no such file, so the download fails after confirm: the game quits,
            // login never starts and files.txt is not written.
            File.AppendAllText(server.File("files.txt"), "Lua/Missing.lua|0123|10\n");
            string data = World.Reset();
            StartGame(data);
            Assert.True(World.RunUntil(() => GameObject.Find("BtnConfirm") != null));
            HostInput.Click(GameObject.Find("BtnConfirm"));
            Assert.True(World.RunUntil(() => EngineLoop.QuitRequested));
            Assert.Equal(0, StartLoginCommand.Count);
            Assert.False(File.Exists(data + "/files.txt"));
        }
    }
}
