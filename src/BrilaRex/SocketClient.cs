using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The TCP connection that Lua drives through its wrap. Each frame is a 2-byte big-endian
    /// length, then the message type (2 bytes) and its serial number (4 bytes), both big-endian,
    /// then the payload; a reply carries the serial number of the message it answers.
    /// </summary>
    public class SocketClient : AbstractConnect
    {
        public static bool loggedIn = false;

        private static readonly object m_lockObject_Read = new object();
        // Filled by the receive thread, emptied by DispatcherMSGEvent on the main thread.
        private static Queue<KeyValuePair<int, ByteBuffer>> messageReadQueue = new Queue<KeyValuePair<int, ByteBuffer>>();
        private static Queue<int> snReadQueue = new Queue<int>();
        private static int snIndex = 0;

        private TcpClient client = null;
        private NetworkStream stream = null;
        private Thread mThread;

        MemoryStream memStream;
        BinaryReader reader;

        public SocketClient() : base()
        {
            memStream = new MemoryStream();
            reader = new BinaryReader(memStream);
        }

        /// <summary>
        /// A failed connect is reported as state 102, as a dropped connection is.
        /// </summary>
        public override void SendConnect()
        {
            memStream.SetLength(0);
            connecting = true;
            try
            {
                client = new TcpClient();
                client.Connect(iep);
                stream = client.GetStream();
            }
            catch (Exception e)
            {
                OnDisconnected(DisType.Exception, e.Message);
                return;
            }
            mThread = new Thread(RevMessageThread);
            mThread.IsBackground = true;
            mThread.Start(stream);
            var buf = new ByteBuffer();
            buf.WriteString(Name);
            AddConnectState(ConnectStateCode.Connect, buf);
        }

        /// <summary>
        /// Ends when the connection does: the server closing it is state 103, a failure 102.
        /// </summary>
        void RevMessageThread(object netStream)
        {
            byte[] buffer = new byte[8192];
            try
            {
                while (true)
                {
                    int bytesRead = ((NetworkStream)netStream).Read(buffer, 0, buffer.Length);
                    if (bytesRead < 1)
                    {
                        OnDisconnected(DisType.Disconnect, "bytesRead < 1");
                        return;
                    }
                    OnReceive(buffer, bytesRead);
                }
            }
            catch (Exception e)
            {
                OnDisconnected(DisType.Exception, e.Message);
            }
        }

        /// <summary>
        /// A read may end mid-frame, so the tail is kept and joined to the next one.
        /// </summary>
        void OnReceive(byte[] bytes, int length)
        {
            memStream.Seek(0, SeekOrigin.End);
            memStream.Write(bytes, 0, length);
            memStream.Seek(0, SeekOrigin.Begin);
            while (memStream.Length - memStream.Position >= 2)
            {
                int messageLen = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
                if (memStream.Length - memStream.Position >= messageLen)
                {
                    var packReader = DefaultNetPool.Instance.ReaderPool.Get<DefaultNetReader>();
                    packReader.Reset(reader.ReadBytes(messageLen), messageLen);
                    OnReceivedMessage(packReader);
                    DefaultNetPool.Instance.ReaderPool.Remove<DefaultNetReader>(packReader);
                }
                else
                {
                    memStream.Position = memStream.Position - 2;
                    break;
                }
            }
            byte[] leftover = reader.ReadBytes((int)(memStream.Length - memStream.Position));
            memStream.SetLength(0);
            memStream.Write(leftover, 0, leftover.Length);
        }

        public override void OnReceivedMessage(IReader iReader)
        {
            short type = IPAddress.NetworkToHostOrder(iReader.ReadInt16());
            int sn = IPAddress.NetworkToHostOrder(iReader.ReadInt32());
            // Queued together, so a reply never reaches Lua before its wait is cleared.
            lock (m_lockObject_Read)
            {
                AddMsgSn(sn);
                AddMessage(type, new ByteBuffer(iReader.ReadBytesAll()));
            }
        }

        /// <summary>
        /// A close asked for is not reported: the receive thread ends without a state.
        /// </summary>
        public override void Close()
        {
            connecting = false;
            if (client != null)
            {
                client.Close();
                client = null;
                stream = null;
            }
        }

        public override void SendMessage(short msgType, byte[] buffer)
        {
            SendMessage(msgType, buffer, false);
        }

        /// <summary>
        /// Every message gets the next serial number; one waiting for its reply enters GameManager's
        /// ping and waiting bookkeeping, which the reply's serial number clears.
        /// </summary>
        public override void SendMessage(short msgType, byte[] buffer, bool isWaitingBack)
        {
            int sn = ++snIndex;
            if (isWaitingBack)
            {
                GameManager gameManager = LuaHelper.GetGameManager();
                gameManager.SaveSN(sn);
                gameManager.AddWaitingForSn(msgType, sn);
            }
            var netWriter = DefaultNetPool.Instance.WriterPool.Get<DefaultNetWriter>();
            netWriter.Reset();
            // The length counts everything after the 2-byte prefix: the 6-byte header plus the
            // payload.
            netWriter.writer.Write(IPAddress.HostToNetworkOrder((short)(buffer.Length + 6)));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(msgType));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(sn));
            netWriter.writer.Write(buffer);
            byte[] packet = netWriter.ReadBytesAll();
            DefaultNetPool.Instance.WriterPool.Remove<DefaultNetWriter>(netWriter);
            try
            {
                stream.Write(packet, 0, packet.Length);
            }
            catch (Exception e)
            {
                OnDisconnected(DisType.Exception, e.Message);
            }
        }

        /// <summary>
        /// The heartbeat is an empty message of the TCP heartbeat type, sent every heartTick
        /// seconds while IsSendHeart is on.
        /// </summary>
        public override void OnSendHeart()
        {
            SendMessage(ConnectStateCode.TCPHeartMessage, new byte[0]);
        }

        /// <summary>
        /// Called every frame: connection states and the heartbeat, then the replies' serial
        /// numbers, then the messages received, in the order they came.
        /// </summary>
        public override void DispatcherMSGEvent()
        {
            base.DispatcherMSGEvent();
            GameManager gameManager = LuaHelper.GetGameManager();
            int[] sns;
            KeyValuePair<int, ByteBuffer>[] msgs;
            lock (m_lockObject_Read)
            {
                sns = snReadQueue.ToArray();
                snReadQueue.Clear();
                msgs = messageReadQueue.ToArray();
                messageReadQueue.Clear();
            }
            foreach (int sn in sns)
            {
                gameManager.ChargeOffSN(sn);
                gameManager.RemoveWaitingForSn(sn);
            }
            foreach (var msg in msgs)
            {
                if (AppConst.DebugTestMode)
                {
                    gameManager.Debug_SocketDelay(() => AppFacade.Instance.SendMessageCommand("DispatchMessage", msg, null));
                }
                else
                {
                    AppFacade.Instance.SendMessageCommand("DispatchMessage", msg, null);
                }
            }
        }

        /// <summary>
        /// Called from the receive thread, and from Lua for a message it received some other way.
        /// </summary>
        public static void AddMessage(int type, ByteBuffer buffer)
        {
            lock (m_lockObject_Read)
            {
                messageReadQueue.Enqueue(new KeyValuePair<int, ByteBuffer>(type, buffer));
            }
        }

        /// <summary>
        /// A reply's serial number; Lua may pass one it read from a message's content.
        /// </summary>
        public static void AddMsgSn(int sn)
        {
            lock (m_lockObject_Read)
            {
                snReadQueue.Enqueue(sn);
            }
        }
    }
}
