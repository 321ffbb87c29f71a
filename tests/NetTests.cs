/*
 * Runs the network layers against loopback servers: UDTLHClient against UdtlhServer and a bare
 * UdpClient, and Lua's socket client against SocketServer and silent TcpListeners. NetWorld
 * registers the commands and managers that messages pass through and reads private state by
 * reflection. Pump and Collect run frames until a condition holds, dispatching a UDTLH client's
 * received messages each frame and gathering what reached Lua through the Net module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using BrilaRex;
using GameServers;
using Xunit;

/// <summary>
/// LuaWorld's Lua with what the network's path runs through, as StartUpCommand sets it up: the
/// two commands, NetworkManager and GameManager (which needs SoundManager).
/// </summary>
public static class NetWorld
{
    /// <summary>
    /// Covers static and instance, public and private, so one lookup finds any field.
    /// </summary>
    const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Start()
    {
        LuaWorld.Start();
        AppFacade.Instance.RegisterCommand("DispatchMessage", typeof(EXPSocketCommand));
        AppFacade.Instance.RegisterCommand("NetStateMessage", typeof(EXPNetStateCommand));
        AppFacade.Instance.AddManager<NetworkManager>("NetworkManager");
        AppFacade.Instance.AddManager<SoundManager>("SoundManager");
        AppFacade.Instance.AddManager<GameManager>("GameManager");
        Events();
    }

    /// <summary>
    /// messageSendQueue is static on UDTLHClient, hence the null object. It holds messages that are
    /// sent but not yet answered by the server.
    /// </summary>
    public static IDictionary SendQueue { get { return (IDictionary)Get(typeof(UDTLHClient), null, "messageSendQueue"); } }

    /// <summary>
    /// m_connected on the NetworkManager lists the names of the connections that are up.
    /// </summary>
    public static List<string> Connected { get { return (List<string>)Get(typeof(NetworkManager), LuaHelper.GetNetManager(), "m_connected"); } }

    /// <summary>
    /// Throws a NullReferenceException when no field has that name, since GetField answers null.
    /// </summary>
    public static object Get(Type type, object obj, string name) { return type.GetField(name, Any).GetValue(obj); }

    public static void Set(Type type, object obj, string name, object value) { type.GetField(name, Any).SetValue(obj, value); }

    /// <summary>
    /// What reached Lua since the last call.
    /// </summary>
    public static string Events()
    {
        return (string)Util.CallMethod("Net", "Events")[0];
    }

    /// <summary>
    /// The content of the last buffer Network.OnSocket got.
    /// </summary>
    public static byte[] Buffer()
    {
        return ((ByteBuffer)Util.CallMethod("Net", "Buffer")[0]).GetBytes();
    }

    public static bool Pump(AbstractConnect client, Func<bool> until)
    {
        // Each frame first dispatches what the client has received and then tests the condition.
        // The result tells whether the condition came true before RunUntil stopped.
        return World.RunUntil(() => { client.DispatcherMSGEvent(); return until(); });
    }

    /// <summary>
    /// Runs frames, pumping the client when one is given (Lua pumps its own), until the events
    /// seen so far, joined with ";", are done; answers them.
    /// </summary>
    public static string Collect(Func<string, bool> done, AbstractConnect client = null)
    {
        List<string> seen = new List<string>();
        World.RunUntil(() =>
        {
            if (client != null) client.DispatcherMSGEvent();
            string e = Events();
            // Only non-empty reads are kept, since Events answers an empty string when nothing has
            // arrived.
            if (e != "") seen.Add(e);
            return done(string.Join(";", seen));
        });
        return string.Join(";", seen);
    }
}

public class UdtlhTests
{
    [Fact]
    public void AMessageIsAcknowledgedDroppedAndEchoedToLuaThenTheServerLeaves()
    {
        NetWorld.Start();
        // The server is given 0, and the client is aimed at the port the server reports.
        UdtlhServer server = new UdtlhServer(0);
        UDTLHClient client = new UDTLHClient();
        client.Name = "udt-battle";
        client.SetAddress("127.0.0.1", server.Port);
        client.SendConnect();
        Assert.True(NetWorld.Pump(client, () => NetWorld.Connected.Contains("udt-battle")));

        // 0x601 is 1537, the number Lua sees. The message stays in the send queue until the server
        // answers it.
        client.SendMessage(0x601, Encoding.UTF8.GetBytes("hello"));
        Assert.Equal(1, NetWorld.SendQueue.Count);
        Assert.True(NetWorld.Pump(client, () => NetWorld.SendQueue.Count == 0));
        Assert.Equal("socket 1537", NetWorld.Collect(e => e != "", client));
        Assert.Equal("hello", Encoding.UTF8.GetString(NetWorld.Buffer()));

        // The server's goodbye is an empty datagram: the disconnect state, to NetworkManager,
        // and the client closed, so nothing more goes out.
        server.Stop();
        Assert.True(NetWorld.Pump(client, () => NetWorld.Connected.Count == 0 && client.client == null));
        client.Close();
        // Closing again afterwards reports nothing more to Lua.
        Assert.Equal("", NetWorld.Events());

        // A second connection's server numbers from 1 again.
        server = new UdtlhServer(0);
        client = new UDTLHClient();
        client.Name = "udt-again";
        client.SetAddress("127.0.0.1", server.Port);
        client.SendConnect();
        client.SendMessage(0x601, Encoding.UTF8.GetBytes("again"));
        Assert.Equal("socket 1537", NetWorld.Collect(e => e.Contains("socket"), client));
        Assert.Equal("again", Encoding.UTF8.GetString(NetWorld.Buffer()));
        client.Close();
        server.Stop();
    }

    [Fact]
    public void ServerMessagesRunInIndexOrderAndLowKeysStayOutOfLua()
    {
        NetWorld.Start();
        // A bare UdpClient plays the server so that frames can be written by hand. The connect
        // datagram is read first to learn the client's endpoint.
        UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        UDTLHClient client = new UDTLHClient();
        client.Name = "udt-order";
        client.SetAddress("127.0.0.1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
        client.SendConnect();
        IPEndPoint from = null;
        Assert.True(NetWorld.Pump(client, () => server.Available > 0));
        server.Receive(ref from);

        // Indexes 4 and 3 arrive first, in one datagram. With 1 and 2 missing, nothing reaches Lua
        // during 300 ms of pumping.
        Send(server, from, Frame(4, 0x825), Frame(3, 0x600));
        var clock = System.Diagnostics.Stopwatch.StartNew();
        NetWorld.Pump(client, () => clock.ElapsedMilliseconds > 300);
        Assert.Equal("", NetWorld.Events());
        Send(server, from, Frame(2, 0x824), Frame(1, 0x5FF));
        // Once 1 and 2 arrive, the messages run by index. Of the types 0x5FF, 0x824, 0x600 and
        // 0x825, only 1536 (0x600) and 2085 (0x825) reach Lua.
        Assert.Equal("socket 1536;socket 2085", NetWorld.Collect(e => e.Contains("2085"), client));

        // The client acknowledges the four indexes it got in a row.
        Assert.True(NetWorld.Pump(client, () =>
        {
            // Datagrams are read as they come, and bytes 12 to 15 hold a big-endian number. When
            // nothing is waiting, 16 zero bytes read as 0 and keep the pump going.
            byte[] packet = server.Available > 0 ? server.Receive(ref from) : new byte[16];
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(packet, 12)) == 4;
        }));

        // Two messages still unacknowledged go out a datagram each: 16 header bytes and 2.
        client.SendMessage(0x601, new byte[1]);
        client.SendMessage(0x602, new byte[2]);
        byte[] second = null;
        // Datagrams of 17 bytes or fewer, such as the first message, are skipped until a longer
        // one arrives.
        Assert.True(NetWorld.Pump(client, () => server.Available > 0 && (second = server.Receive(ref from)).Length > 17));
        Assert.Equal(18, second.Length);
        client.Close();
        server.Close();
    }

    /// <summary>
    /// Builds a 16-byte frame header with each field big-endian: a short that is always 10, then
    /// the type as a short, the index as an int and a zero int.
    /// </summary>
    static byte[] Frame(int index, short type)
    {
        MemoryStream frame = new MemoryStream();
        BinaryWriter w = new BinaryWriter(frame);
        w.Write(IPAddress.HostToNetworkOrder((short)10));
        w.Write(IPAddress.HostToNetworkOrder(type));
        w.Write(IPAddress.HostToNetworkOrder(index));
        w.Write(IPAddress.HostToNetworkOrder(0));
        return frame.ToArray();
    }

    /// <summary>
    /// Joins two frames into one datagram, so both arrive in a single receive.
    /// </summary>
    static void Send(UdpClient server, IPEndPoint to, byte[] a, byte[] b)
    {
        byte[] packet = new byte[a.Length + b.Length];
        a.CopyTo(packet, 0);
        b.CopyTo(packet, a.Length);
        server.Send(packet, packet.Length, to);
    }
}

public class SocketClientTests
{
    [Fact]
    public void LuaConnectsSendsWaitingForTheReplyAndGetsIt()
    {
        NetWorld.Start();
        SocketServer server = new SocketServer(0);
        // Net.Connect opens Lua's socket client to the given port, and the connect is logged.
        Util.CallMethod("Net", "Connect", server.Port);
        Assert.Equal("connect socket-test", NetWorld.Collect(e => e != ""));

        // The true argument makes Lua wait for the reply; show is logged when the message is sent.
        Util.CallMethod("Net", "Send", 0x601, "hello", true);
        // The reply clears the wait before the message goes to Lua.
        Assert.Equal("show;hide;socket 1537", NetWorld.Collect(e => e.Contains("socket")));
        Assert.Equal("hello", Encoding.UTF8.GetString(NetWorld.Buffer()));
        // GameManager's private m_pingTimes has counted the one reply.
        Assert.Equal(1, NetWorld.Get(typeof(GameManager), LuaHelper.GetGameManager(), "m_pingTimes"));
        // A length over 32,767 reads unsigned.
        Util.CallMethod("Net", "Send", 0x601, new string('x', 40000), false);
        Assert.Equal("socket 1537", NetWorld.Collect(e => e != ""));
        // All 40000 bytes of 'x' come back whole.
        Assert.Equal(40000, NetWorld.Buffer().Length);

        // A close asked for reports nothing.
        Util.CallMethod("Net", "Close");
        World.Frames(5);
        Assert.Equal("", NetWorld.Events());
        server.Stop();
    }

    [Fact]
    public void AReplyThatNeverComesTimesOutToLua()
    {
        NetWorld.Start();
        // This listener accepts but never answers. The wait is cut to 100 so that the timeout
        // comes quickly. The finally block restores 10000 and closes, so later tests keep the
        // usual wait.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        AppConst.WaitServerTime = 100;
        try
        {
            Util.CallMethod("Net", "Connect", ((IPEndPoint)silent.LocalEndpoint).Port);
            Util.CallMethod("Net", "Send", 0x602, "", true);
            // The timeout entry names the waiting message's type, 1538 being 0x602, and hide ends
            // the wait.
            Assert.Matches("^show;connect socket-test;timeout Message Waiting: sn=[0-9]+, type=1538, startTime=[^;]+;hide$", NetWorld.Collect(e => e.EndsWith("hide")));
        }
        finally
        {
            AppConst.WaitServerTime = 10000;
            Util.CallMethod("Net", "Close");
            silent.Stop();
        }
    }

    [Fact]
    public void ThePingReportCarriesTheRepliesFiguresThenStartsOver()
    {
        NetWorld.Start();
        TcpListener stat = new TcpListener(IPAddress.Loopback, 0);
        stat.Start();
        SocketServer server = new SocketServer(0);
        // GAME_SERVER_URL points GameManager's report at the stat listener on the loopback.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)stat.LocalEndpoint).Port);
        try
        {
            Util.CallMethod("Net", "Connect", server.Port);
            Util.CallMethod("Net", "Send", 0x601, "a", true);
            Util.CallMethod("Net", "Send", 0x601, "b", true);
            // Two waited sends give two replies, and the pattern lets other events come between
            // them.
            Assert.Matches("^show;connect socket-test;.*socket 1537;.*socket 1537$", NetWorld.Collect(e => e.EndsWith("1537") && e.Contains("hide")));

            Dictionary<string, int> report = Report(stat);
            // pingTimes counts the two replies. averagePing lies between the minimum and the
            // maximum, and the maximum stays within 0 to 1000.
            Assert.Equal(2, report["pingTimes"]);
            Assert.Equal(60, report["interval"]);
            Assert.InRange(report["averagePing"], report["minPing"], report["maxPing"]);
            Assert.InRange(report["maxPing"], 0, 1000);

            // No replies since: no samples, and the minimum's sentinel shows.
            report = Report(stat);
            Assert.Equal(new[] { 0, 0, 10000, 0 }, new[] { report["pingTimes"], report["averagePing"], report["minPing"], report["maxPing"] });
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            Util.CallMethod("Net", "Close");
            server.Stop();
            stat.Stop();
        }
    }

    /// <summary>
    /// Lets the minute pass, and reads the query of the report GameManager sends.
    /// </summary>
    static Dictionary<string, int> Report(TcpListener stat)
    {
        // Setting m_pingTimer to 60 lets the next frame send the report. Connections are then
        // accepted, skipping others, until a request line holds the ping path; AcceptTcpClient
        // blocks until each one comes.
        NetWorld.Set(typeof(GameManager), LuaHelper.GetGameManager(), "m_pingTimer", 60f);
        World.Frames(1);
        string line = "";
        while (!line.Contains("/dow/Stat/ping?"))
        {
            using (TcpClient request = stat.AcceptTcpClient()) line = new StreamReader(request.GetStream()).ReadLine();
        }
        Dictionary<string, int> figures = new Dictionary<string, int>();
        // A request line reads like GET /dow/Stat/ping?a=1&b=2 HTTP/1.1. Its second
        // space-separated part is the target, the query follows the ?, and only values that parse
        // as int are kept.
        foreach (string pair in line.Split(' ')[1].Split('?')[1].Split('&'))
        {
            int value;
            if (int.TryParse(pair.Split('=')[1], out value)) figures[pair.Split('=')[0]] = value;
        }
        return figures;
    }
}
