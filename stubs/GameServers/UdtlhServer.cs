// Stands in for the game's UDTLH server (reliable UDP), which UDTLHClient talks to. Each frame
// is a 2-byte big-endian length, then from the client the type (2 bytes), session (4), index (4)
// and acknowledgement (4), to the client the type, index and acknowledgement, then the payload;
// all big-endian. It acknowledges the client's indexes received in a row, echoes each message's
// payload back as its own next indexed message, and resends its messages with every reply until
// the client acknowledges them. Stop says goodbye with an empty datagram.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServers
{
    public class UdtlhServer
    {
        const short NullMessage = 302;

        class Session
        {
            public int received;
            // Client messages after a gap, by index: type and payload.
            public SortedDictionary<int, KeyValuePair<short, byte[]>> early = new SortedDictionary<int, KeyValuePair<short, byte[]>>();
            public int sent;
            public SortedDictionary<int, KeyValuePair<short, byte[]>> unacked = new SortedDictionary<int, KeyValuePair<short, byte[]>>();
        }

        readonly UdpClient m_Udp;
        readonly Dictionary<IPEndPoint, Session> m_Sessions = new Dictionary<IPEndPoint, Session>();

        public int Port { get; private set; }

        public UdtlhServer(int port)
        {
            m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)m_Udp.Client.LocalEndPoint).Port;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        void Run()
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data;
                try
                {
                    data = m_Udp.Receive(ref from);
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_Sessions)
                {
                    Handle(from, data);
                }
            }
        }

        void Handle(IPEndPoint from, byte[] data)
        {
            Session s;
            if (!m_Sessions.TryGetValue(from, out s))
            {
                s = new Session();
                m_Sessions[from] = s;
            }
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            while (r.BaseStream.Length - r.BaseStream.Position >= 16)
            {
                short length = IPAddress.NetworkToHostOrder(r.ReadInt16());
                short type = IPAddress.NetworkToHostOrder(r.ReadInt16());
                r.ReadInt32();
                int index = IPAddress.NetworkToHostOrder(r.ReadInt32());
                int ack = IPAddress.NetworkToHostOrder(r.ReadInt32());
                byte[] payload = r.ReadBytes(length - 14);
                foreach (int i in new List<int>(s.unacked.Keys))
                {
                    if (i <= ack) s.unacked.Remove(i);
                }
                // Index -1 (the client's null message) and indexes already had are only
                // acknowledged.
                if (index > s.received) s.early[index] = new KeyValuePair<short, byte[]>(type, payload);
                while (s.early.ContainsKey(s.received + 1))
                {
                    s.received++;
                    KeyValuePair<short, byte[]> message = s.early[s.received];
                    s.early.Remove(s.received);
                    s.unacked[++s.sent] = message;
                    Console.WriteLine("UDTLH server: echo type " + message.Key + ", " + message.Value.Length + " bytes, as index " + s.sent);
                }
            }
            MemoryStream reply = new MemoryStream();
            BinaryWriter w = new BinaryWriter(reply);
            if (s.unacked.Count == 0) WriteFrame(w, NullMessage, -1, s.received, new byte[0]);
            foreach (var kv in s.unacked) WriteFrame(w, kv.Value.Key, kv.Key, s.received, kv.Value.Value);
            m_Udp.Send(reply.ToArray(), (int)reply.Length, from);
        }

        static void WriteFrame(BinaryWriter w, short type, int index, int ack, byte[] payload)
        {
            w.Write(IPAddress.HostToNetworkOrder((short)(payload.Length + 10)));
            w.Write(IPAddress.HostToNetworkOrder(type));
            w.Write(IPAddress.HostToNetworkOrder(index));
            w.Write(IPAddress.HostToNetworkOrder(ack));
            w.Write(payload);
        }

        public void Stop()
        {
            lock (m_Sessions)
            {
                foreach (IPEndPoint client in m_Sessions.Keys) m_Udp.Send(new byte[0], 0, client);
            }
            m_Udp.Close();
        }
    }
}
