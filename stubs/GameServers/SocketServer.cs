// Stands in for the game's TCP server, which SocketClient talks to. Each frame is a 2-byte
// big-endian length, then the type (2 bytes) and serial number (4), then the payload; every
// frame is echoed back as it came, so the reply carries the message's serial number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServers
{
    public class SocketServer
    {
        readonly TcpListener m_Listener;
        readonly List<TcpClient> m_Clients = new List<TcpClient>();

        public int Port { get; private set; }

        public SocketServer(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            Start(Accept);
        }

        static void Start(ThreadStart run)
        {
            Thread thread = new Thread(run);
            thread.IsBackground = true;
            thread.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_Clients) m_Clients.Add(client);
                Start(() => Echo(client));
            }
        }

        void Echo(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[2];
                while (ReadFull(stream, head))
                {
                    byte[] frame = new byte[2 + (head[0] << 8 | head[1])];
                    head.CopyTo(frame, 0);
                    if (frame.Length < 8 || !ReadFull(stream, frame, 2)) break;
                    Console.WriteLine("Socket server: echo type " + (frame[2] << 8 | frame[3]) + ", sn " + (frame[4] << 24 | frame[5] << 16 | frame[6] << 8 | frame[7]) + ", " + (frame.Length - 8) + " bytes");
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        static bool ReadFull(Stream stream, byte[] buffer, int offset = 0)
        {
            while (offset < buffer.Length)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n < 1) return false;
                offset += n;
            }
            return true;
        }

        public void Stop()
        {
            m_Listener.Stop();
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients) client.Close();
            }
        }
    }
}
