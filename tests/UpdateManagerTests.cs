/*
 * Drives UpdateManager end to end against a local python HTTP server, running engine frames with
 * World.RunUntil until a login request, a saved file or a recorded update state shows up. Each
 * test calls Start, which resets the world and Lua, adds the managers the update uses and routes
 * StartLogin to a counting command reset to zero. Login counts and UpdateMessageRecorder's static
 * state list are the shared observations, so each is reset or cleared before a test waits on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrilaRex;
using UnityEngine;
using Xunit;

public class UpdateManagerTests
{
    /// <summary>
    /// Records the state of each UpdateMessage it receives, in arrival order.
    /// </summary>
    public class UpdateMessageRecorder : ICommand
    {
        /// <summary>
        /// Static, since the facade is given only the type; it persists across tests, so each user
        /// clears it first.
        /// </summary>
        public static readonly List<UpdateState> States = new List<UpdateState>();
        /// <summary>
        /// Throws an InvalidCastException if a message body is not an UpdateInfo.
        /// </summary>
        public void Execute(IMessage message) { States.Add(((UpdateInfo)message.Body).state); }
    }

    /// <summary>
    /// Lua started on a new data folder, and the managers the update needs beside it.
    /// </summary>
    static UpdateManager Start()
    {
        // Runs first: it resets the engine world and data folder, so the managers added after it
        // start on the fresh state.
        LuaWorld.Start();
        AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
        AppFacade.Instance.AddManager<ThreadManager>("ThreadManager");
        AppFacade.Instance.AddManager<UpdateManager>("UpdateManager");
        AppFacade.Instance.AddManager<ConfigManager>("ConfigManager");
        AppFacade.Instance.RegisterCommand("StartLogin", typeof(ResourceCheckTests.StartLoginCommand));
        // Reset after registering, since the counter is static and carries over from earlier
        // tests.
        ResourceCheckTests.StartLoginCommand.Count = 0;
        return AppFacade.Instance.GetManager<UpdateManager>("UpdateManager");
    }

    /// <summary>
    /// Plain concatenation: no separator is inserted between the data path and the relative path.
    /// </summary>
    static string Data(string path) { return Util.DataPath + path; }

    /// <summary>
    /// Null while the download still holds the file.
    /// </summary>
    static string Read(string file)
    {
        // Only IOException maps to null; any other exception still fails the test.
        try { return File.ReadAllText(file); }
        catch (IOException) { return null; }
    }

    [Fact]
    public void LuaStartsTheStatAndWithNothingToFetchItCompletes()
    {
        using (UpdateServer server = new UpdateServer())
        {
            // Keeps only the line at index 1 of the server's list; copying that list and
            // StreamingAssets into the data folder then leaves the local copy matching the server.
            File.WriteAllLines(server.File("files.txt"), new[] { File.ReadAllLines(server.File("files.txt"))[1] });
            UpdateManager manager = Start();
            File.Copy(server.File("files.txt"), Data("files.txt"));
            File.Copy(server.File("StreamingAssets"), Data("StreamingAssets"));
            LuaBehaviour behaviour = new GameObject("probe").AddComponent<LuaBehaviour>();
            // Hands the behaviour and manager to the Lua StartStat function; the test then waits
            // for login to be asked for once.
            Util.CallMethod("Probe", "StartStat", behaviour, manager);
            Assert.True(World.RunUntil(() => ResourceCheckTests.StartLoginCommand.Count == 1));
        }
    }

    IEnumerator StatThenStart(UpdateManager manager)
    {
        // The stat alone must not ask for login; only the start message sent afterwards should
        // lead to it.
        yield return manager.OnUpdateResourceHaveStat();
        Assert.Equal(0, ResourceCheckTests.StartLoginCommand.Count);
        AppFacade.Instance.SendMessageCommand("UpdateMessage", new UpdateInfo(UpdateState.start));
    }

    [Fact]
    public void DownloadStartFetchesThroughTheWorkerThreadSavesTheListAndCompletes()
    {
        using (UpdateServer server = new UpdateServer())
        {
            UpdateManager manager = Start();
            manager.StartCoroutine(StatThenStart(manager));
            Assert.True(World.RunUntil(() => ResourceCheckTests.StartLoginCommand.Count == 1));
            Assert.Equal(File.ReadAllText(server.File("Lua/Main.lua")), File.ReadAllText(Data("Lua/Main.lua")));
            Assert.Equal(File.ReadAllText(server.File("files.txt")), File.ReadAllText(Data("files.txt")));
            // The expected progress text is the two downloaded sizes summed and formatted, shown
            // as done/total once the download finishes.
            string total = Util.CountSizeString(new FileInfo(server.File("Lua/Main.lua")).Length + new FileInfo(server.File("StreamingAssets")).Length);
            Assert.True(World.RunUntil(() => GameObject.Find("Message").GetComponent<UnityEngine.UI.Text>().text == total + "/" + total));
        }
    }

    [Fact]
    public void OnUpdateResourceFetchesTheExtraListsDlsNames()
    {
        using (UpdateServer server = new UpdateServer())
        {
            server.Change("Extra/One.txt", "one", "files1.txt");
            UpdateManager manager = Start();
            // Set before the coroutine starts; the test then expects files1.txt to be fetched
            // beside files.txt.
            PlayerPrefs.SetInt("dls", 2);
            manager.StartCoroutine(manager.OnUpdateResource());
            Assert.True(World.RunUntil(() => File.Exists(Data("files1.txt"))));
            Assert.Equal("one", File.ReadAllText(Data("Extra/One.txt")));
            Assert.Equal(File.ReadAllText(server.File("Lua/Main.lua")), File.ReadAllText(Data("Lua/Main.lua")));
            // The update completes once, after the last list: login is asked for once.
            Assert.True(World.RunUntil(() => ResourceCheckTests.StartLoginCommand.Count == 1));
            // Its result is ignored: it only runs frames for up to one second so a second login
            // request would have time to appear.
            World.RunUntil(() => ResourceCheckTests.StartLoginCommand.Count > 1, 1);
            Assert.Equal(1, ResourceCheckTests.StartLoginCommand.Count);
        }
    }

    [Fact]
    public void FilesServedWithoutLengthsArriveWholeAndAFileMissingOnTheServerEndsTheUpdateWithAnError()
    {
        using (UpdateServer server = new UpdateServer(false))
        {
            // Listing the file and then deleting it leaves the list naming a file the server
            // cannot serve.
            server.Change("Gone.txt", "gone");
            File.Delete(server.File("Gone.txt"));
            UpdateManager manager = Start();
            AppFacade.Instance.RegisterCommand("UpdateMessage", typeof(UpdateMessageRecorder));
            UpdateMessageRecorder.States.Clear();
            manager.StartCoroutine(manager.OnUpdateResource());
            Assert.True(World.RunUntil(() => UpdateMessageRecorder.States.Count > 0));
            Assert.Equal(UpdateState.error, Assert.Single(UpdateMessageRecorder.States));
            Assert.Equal(File.ReadAllText(server.File("Lua/Main.lua")), File.ReadAllText(Data("Lua/Main.lua")));
            // The failed update leaves no file list in the data folder, though Main.lua was saved.
            Assert.False(File.Exists(Data("files.txt")));
        }
    }

    /// <summary>
    /// A worker event that signals Running when it starts and then blocks until Release is set.
    /// </summary>
    class BlockingEvent : AbstractThreadEvent
    {
        public readonly ManualResetEvent Running = new ManualResetEvent(false);
        public readonly ManualResetEvent Release = new ManualResetEvent(false);
        public override void UpdateEvent() { Running.Set(); Release.WaitOne(); }
    }

    [Fact]
    public void AnEventRunningOnTheWorkerLeavesAddEventFree()
    {
        Start();
        ThreadManager threads = AppFacade.Instance.GetManager<ThreadManager>("ThreadManager");
        BlockingEvent running = new BlockingEvent();
        threads.AddEvent(running);
        // Waits until the first event is blocking the worker before the second is added.
        Assert.True(World.RunUntil(() => running.Running.WaitOne(0)));
        BlockingEvent next = new BlockingEvent();
        // Released in advance, so it returns as soon as the worker runs it.
        next.Release.Set();
        // AddEvent is called on another thread with a one-second limit while the first event still
        // blocks; added is false if the call did not return in that time.
        bool added = Task.Run(() => threads.AddEvent(next)).Wait(1000);
        // Released only after the timing, so the worker can go on to the second event.
        running.Release.Set();
        Assert.True(added);
        Assert.True(next.Running.WaitOne(5000));
    }

    [Fact]
    public void AnUnreachableServerSendsAnErrorAndOnDownloadFileFetchesOneFile()
    {
        // Set before Start so the stat's request goes to a port with no listener and fails.
        UpdateServer.Down();
        UpdateManager manager = Start();
        manager.StartCoroutine(manager.OnUpdateResourceHaveStat());
        // Takes the place of the UpdateMessageCommand the stat registered, to see what it sends.
        AppFacade.Instance.RegisterCommand("UpdateMessage", typeof(UpdateMessageRecorder));
        UpdateMessageRecorder.States.Clear();
        Assert.True(World.RunUntil(() => UpdateMessageRecorder.States.Count > 0));
        Assert.Equal(UpdateState.error, Assert.Single(UpdateMessageRecorder.States));

        using (UpdateServer server = new UpdateServer())
        {
            // The list holds the source URL, then the target path.
            manager.OnDownloadFile(new List<object> { AppConst.UpdateUrl + "Android/Lua/Main.lua", Data("One.lua") });
            // Read returns null while the file is still held, so frames keep running until it can
            // be read and matches.
            Assert.True(World.RunUntil(() => Read(Data("One.lua")) == File.ReadAllText(server.File("Lua/Main.lua"))));
        }
    }
}
