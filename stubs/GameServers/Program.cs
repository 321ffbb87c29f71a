// Runs the game servers' stand-ins on 127.0.0.1 until stopped: the UDTLH one on the port in
// UDTLH_SERVER_PORT (default 8767), the TCP one on SOCKET_SERVER_PORT (default 8766).
using System;
using System.Threading;

namespace GameServers
{
    public static class Program
    {
        public static void Main()
        {
            UdtlhServer udtlh = new UdtlhServer(Port("UDTLH_SERVER_PORT", 8767));
            SocketServer socket = new SocketServer(Port("SOCKET_SERVER_PORT", 8766));
            Console.WriteLine("Game servers: UDTLH on 127.0.0.1:" + udtlh.Port + ", socket on 127.0.0.1:" + socket.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        static int Port(string name, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : int.Parse(value);
        }
    }
}
