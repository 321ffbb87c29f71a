/*
 * SyncCaller plays the game's part for GameSync. Its Frame resolvers decode a frame id and int
 * operation types from a ByteBuffer, encode queued local operations into one, and record runs,
 * deletions and logic steps in a log that Take drains. SyncTests create GameSync in LockStep or
 * SimpleState mode over a UDTLHClient, feed frames with RevDataInSyncToLogicQueue, drive it with
 * UpdateSynce and compare the log. They cover sending input only after StartSync, running frames
 * once due, catching up by the drift factor, single mode and SimpleState. RandomTests check the
 * seeded generator's draws.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using BrilaRex;
using GameServers;
using UnityEngine;
using Xunit;

/// <summary>
/// What a GameSync caller hands in: frames whose data is a frame id and then operation types,
/// a factory for them and a logic, all writing what they do to one log.
/// </summary>
public class SyncCaller : IFrameResolverFactory, IGameLogic
{
    public readonly List<string> Log = new List<string>();
    /// <summary>
    /// 0x700 is 1792, the number the socket entry in the first test shows.
    /// </summary>
    public const short MessageType = 0x700;

    public class Op : IOperation
    {
        public int OpType { get; set; }
        public object Encode() { return OpType; }
    }

    class Frame : IFrameResolver
    {
        public SyncCaller caller;
        List<int> ops = new List<int>();
        public uint FrameId { get; set; }
        public short MessageType { get; set; }

        public void AddOperation(IOperation operation) { ops.Add(operation.OpType); }

        public void SetData(ByteBuffer buffer)
        {
            // The frame id comes first, then ints until the buffer ends: Data(3, 11) decodes to
            // FrameId 3 and ops [11]. The sync may set FrameId again, since in the LockStep test
            // the data for frame 1 runs as frame 3.
            FrameId = (uint)buffer.ReadInt();
            while (buffer.Position() < buffer.Length()) ops.Add(buffer.ReadInt());
        }

        public void ExecCommand() { caller.Log.Add("run " + FrameId + " ops " + string.Join(",", ops)); }

        public byte[] GetOperationData()
        {
            // Returns null when nothing is queued. Clearing after encoding means each operation is
            // sent once, so a later update with no new input sends nothing.
            if (ops.Count == 0) return null;
            ByteBuffer data = new ByteBuffer();
            foreach (int op in ops) data.WriteInt(op);
            ops.Clear();
            return data.ToBytes();
        }
    }

    public IFrameResolver Create() { return new Frame { caller = this, MessageType = MessageType }; }

    public void Delete(IFrameResolver frameResolver) { Log.Add("delete"); }

    public void UpdateTail() { }

    public void UpdateLogic(float delta) { Log.Add("logic " + delta.ToString("0.###")); }

    public static ByteBuffer Data(int frameId, params int[] ops)
    {
        ByteBuffer data = new ByteBuffer();
        data.WriteInt(frameId);
        foreach (int op in ops) data.WriteInt(op);
        return new ByteBuffer(data.ToBytes());
    }

    public string Take()
    {
        // Clears as it reads, so each assertion sees only entries since the last Take.
        string log = string.Join(";", Log);
        Log.Clear();
        return log;
    }
}

public class SyncTests
{
    static UDTLHClient Connect(UdtlhServer server)
    {
        UDTLHClient client = new UDTLHClient();
        client.Name = "udt-sync";
        client.SetAddress("127.0.0.1", server.Port);
        client.SendConnect();
        return client;
    }

    [Fact]
    public void LockStepSendsLocalOperationsUnderTheResolversMessageType()
    {
        NetWorld.Start();
        UdtlhServer server = new UdtlhServer(0);
        UDTLHClient client = Connect(server);
        SyncCaller caller = new SyncCaller();
        GameSync.Instance.Create(GameSyncType.LockStep, client, caller, caller);

        GameSync.Instance.AddOperation(new SyncCaller.Op { OpType = 5 });
        GameSync.Instance.AddOperation(new SyncCaller.Op { OpType = 6 });
        GameSync.Instance.UpdateSynce();
        // Before StartSync the two queued operations stay unsent.
        Assert.Equal(0, NetWorld.SendQueue.Count);
        GameSync.Instance.StartSync();
        GameSync.Instance.UpdateSynce();
        // Sent once: the next update has no input left.
        GameSync.Instance.UpdateSynce();
        Assert.Equal(1, NetWorld.SendQueue.Count);

        Assert.Equal("socket 1792", NetWorld.Collect(e => e != "", client));
        ByteBuffer echo = new ByteBuffer(NetWorld.Buffer());
        // The server's echo holds the operations in the order they were added.
        Assert.Equal(new[] { 5, 6 }, new[] { echo.ReadInt(), echo.ReadInt() });
        client.Close();
        server.Stop();
    }

    [Fact]
    public void LockStepRunsReceivedFramesInOrderOnceDueAndCatchesUpByTheDriftFactor()
    {
        NetWorld.Start();
        UdtlhServer server = new UdtlhServer(0);
        UDTLHClient client = Connect(server);
        SyncCaller caller = new SyncCaller();
        // A frame owed per millisecond since start, and server frames too far apart to count as
        // jitter: the steps depend on the frames received alone.
        GameSync.Instance.Create(GameSyncType.LockStep, client, caller, caller, 1000000, 1);
        LockStepSync sync = GameSync.Instance.GetISync<LockStepSync>();
        sync.SvrFrameLater = 2;
        while (Time.realtimeSinceStartup < 0.2f) Thread.Sleep(10);
        GameSync.Instance.StartSync();

        GameSync.Instance.UpdateSynce();
        Assert.Equal("", caller.Take());
        for (int id = 1; id <= 3; id++) GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(id, 10 + id));
        // EndFrameNum is the last id received plus SvrFrameLater: 3 + 2 = 5.
        Assert.Equal(5u, sync.EndFrameNum);

        // One step per update; the frame with op 10 + n runs at n + SvrFrameLater, once.
        List<string> steps = new List<string>();
        for (int i = 0; i < 6; i++)
        {
            GameSync.Instance.UpdateSynce();
            steps.Add(sync.CurFrameNum + ":" + Regex.Replace(caller.Take(), "logic [0-9.]+", "logic"));
        }
        // Updates 1 and 2 only step logic, and updates 3 to 5 each run one frame received as 1 to
        // 3, followed by its deletion. The sixth has reached EndFrameNum 5, so nothing steps or
        // logs.
        Assert.Equal(new[] { "1:logic", "2:logic", "3:run 3 ops 11;delete;logic", "4:run 4 ops 12;delete;logic", "5:run 5 ops 13;delete;logic", "5:" }, steps);

        // 37 frames behind with nDriftFactor 4: 9 steps in one update, each of one FrameDelta.
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(40));
        GameSync.Instance.UpdateSynce();
        Assert.Equal(14u, sync.CurFrameNum);
        // Frame 40 makes EndFrameNum 42, which is 37 ahead of 5; 37 / 4 gives 9 steps, reaching
        // 14. No frame runs, since the only one queued is due at 42, and each step logs the 1 ms
        // FrameDelta.
        Assert.Equal(string.Join(";", System.Linq.Enumerable.Repeat("logic 0.001", 9)), caller.Take());

        // Syncing to a frame sets logic time to that frame's, whatever ran before.
        sync.SyncCurFrame(20);
        Assert.Equal(20ul, sync.LogicFrameTick);

        sync.FrameSpeed = 5;
        // FrameSpeed is clamped to its limits.
        Assert.Equal(LockStepSync.MAX_FRAME_SPEED, sync.FrameSpeed);
        sync.FrameSpeed = 0;
        Assert.Equal(LockStepSync.MIN_FRAME_SPEED, sync.FrameSpeed);
        client.Close();
        server.Stop();
    }

    [Fact]
    public void SingleModeRunsQueuedFramesAtOnceWithTheClampedDelta()
    {
        World.Reset();
        SyncCaller caller = new SyncCaller();
        GameSync.Instance.Create(GameSyncType.LockStep, new UDTLHClient(), caller, caller);
        GameSync.Instance.GetISync<LockStepSync>().SetIsSingle(true);
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(7, 1));
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(3, 2));
        World.Frames(1);
        Thread.Sleep(150);
        World.Frames(1);
        GameSync.Instance.UpdateSynce();
        // Single mode runs the frames in arrival order, 7 before 3, in one update; the logic step
        // is 0.1 though over 150 ms passed between frames.
        Assert.Equal("run 7 ops 1;delete;run 3 ops 2;delete;logic 0.1", caller.Take());

        // Without a game logic the frames still run.
        GameSync.Instance.Create(GameSyncType.LockStep, new UDTLHClient(), caller);
        GameSync.Instance.GetISync<LockStepSync>().SetIsSingle(true);
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(8, 3));
        World.Frames(1);
        GameSync.Instance.UpdateSynce();
        // With no logic given, no logic entry appears.
        Assert.Equal("run 8 ops 3;delete", caller.Take());
    }

    [Fact]
    public void SimpleStateRunsQueuedPacketsOnTheNextUpdateAndStepsByTheFrameTime()
    {
        World.Reset();
        SyncCaller caller = new SyncCaller();
        GameSync.Instance.Create(GameSyncType.SimpleState, new UDTLHClient(), caller, caller);
        GameSync.Instance.StartSync();
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(9, 1));
        GameSync.Instance.RevDataInSyncToLogicQueue(SyncCaller.Data(2, 2));
        World.Frames(2);
        GameSync.Instance.UpdateSynce();
        // SimpleState also runs packets in arrival order, then steps logic by Time.deltaTime; the
        // second update has no packets and only steps.
        Assert.Equal("run 9 ops 1;delete;run 2 ops 2;delete;logic " + Time.deltaTime.ToString("0.###"), caller.Take());
        GameSync.Instance.UpdateSynce();
        Assert.Equal("logic " + Time.deltaTime.ToString("0.###"), caller.Take());
    }
}

public class RandomTests
{
    [Fact]
    public void OneSeedGivesOneSequenceAndSettingItRestarts()
    {
        RTGameRandom random = new RTGameRandom(42);
        // The sequence java.util.Random gives for seed 42, whose generator this is.
        int[] first = { random.RandomInt(100), random.RandomInt(100), random.RandomInt(100), random.RandomInt(100), random.RandomInt(100), random.RandomInt(64) };
        Assert.Equal(new[] { 30, 63, 48, 84, 70, 60 }, first);
        Assert.Equal(0.27707845f, random.RandomFloat(1));

        random.SetGameSeed(42);
        Assert.Equal(42L, random.GetGameSeed());
        // Setting the seed restarts the sequence, so the first draw below 100 is 30 again.
        Assert.Equal(30, random.RandomRange(0, 100));
        RTGameRandomUtils.Seed = -7;
        Assert.Equal(662, RTGameRandomUtils.RandomInt(1000));
    }

    [Fact]
    public void DrawsKeepTheRulesTheirCommentsState()
    {
        RTGameRandom random = new RTGameRandom(1);
        // Equal bounds return that value; the upper bound is exclusive, so (-3, 4) stays within -3
        // to 3.
        Assert.Equal(5, random.RandomRange(5, 5));
        for (int i = 0; i < 200; i++)
        {
            Assert.InRange(random.RandomRange(-3, 4), -3, 3);
            Assert.InRange(random.NextFloat(), 0f, 0.99999994f);
        }

        // Weights {2,3,5}: about a fifth, three tenths and a half; zero weights are never drawn.
        int[] counts = new int[4];
        for (int i = 0; i < 1000; i++) counts[random.RandomByWeights(new[] { 2, 0, 3, 5 })]++;
        Assert.Equal(0, counts[1]);
        Assert.InRange(counts[0], 150, 250);
        Assert.InRange(counts[3], 450, 550);
        // All-zero weights or none at all return -1.
        Assert.Equal(-1, random.RandomByWeights(new[] { 0, 0 }));
        Assert.Equal(-1, random.RandomByWeights(new int[0]));

        // Loose ints take the sum form: the sum 10 reaches past the weights 1 and 1.
        int[] sumCounts = new int[3];
        // The first int is the total: weights 1 and 1 cover 2 of 10, so about 8 in 10 draws return
        // -1, counted at index 0 after the +1.
        for (int i = 0; i < 1000; i++) sumCounts[random.RandomByWeights(10, 1, 1) + 1]++;
        Assert.InRange(sumCounts[0], 720, 880);

        int[] weights = { 4, 4, 4 };
        for (int i = 0; i < 50; i++) Assert.Equal(1, random.RandomByWeightsAndExcepts(new[] { 0, 2 }, weights));
        // The excepted indices 0 and 2 are zeroed in the array passed in, leaving only index 1 to
        // draw.
        Assert.Equal(new[] { 0, 4, 0 }, weights);

        // Hit is possibility out of denominator: 0 of 1 never hits, 1 of 2 about half the time.
        for (int i = 0; i < 50; i++) Assert.False(random.Hit(0, 1));
        int hits = 0;
        for (int i = 0; i < 1000; i++) if (random.Hit(1, 2)) hits++;
        Assert.InRange(hits, 420, 580);
    }
}
