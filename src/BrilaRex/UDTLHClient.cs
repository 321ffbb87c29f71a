/*
 * Carries numbered messages over UDP and makes them reliable by acknowledgement and resending.
 * SendMessage frames each message with its index and the current acknowledgement and queues it.
 * Send runs on a timer from DispatcherMSGEvent, drops what the server has acknowledged and resends
 * the rest. A receive thread started by SendConnect splits datagrams by length prefix and queues
 * payloads by server index. DispatcherMSGEvent hands them on in index order, stopping at the first
 * gap; the queues and the dispatched index are static, shared by every instance.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BrilaRex
{
    public class UDTLHClient : AbstractConnect
    {
        /// <summary>
        /// Next index SendMessage hands out before incrementing: the first message gets 1, the next
        /// 2.
        /// </summary>
        private int cltidx = 1;

        /// <summary>
        /// Highest server index dispatched so far; AddMessage drops any index at or below it, so a
        /// resent message is never dispatched twice.
        /// </summary>
        private static int revIndexToTop = 0;

        public UdpClient client = null;

        private static readonly object m_lockObject_Send = new object();
        /// <summary>
        /// The lock is reentrant, so AddMessage can take it again inside OnReceivedMessage.
        /// </summary>
        private static readonly object m_lockObject_Read = new object();

        //Client to Server的发送队列
        private static Dictionary<int, DefaultNetWriter> messageSendQueue = new Dictionary<int, DefaultNetWriter>();
        /// <summary>
        /// Keys are gathered here first, since a Dictionary cannot change while its keys are
        /// enumerated.
        /// </summary>
        private static List<int> sendRemoveList = new List<int>();

        //Server to client的收到队列
        private static SortedDictionary<int, KeyValuePair<int,ByteBuffer>> messageReadQueue =
            new SortedDictionary<int, KeyValuePair<int, ByteBuffer>>();



        /// <summary>
        /// One writer is reused to build every outgoing packet, by every client, so Close keeps it.
        /// </summary>
        private static DefaultNetWriter sendWriter = DefaultNetPool.Instance.WriterPool.Get<DefaultNetWriter>();


        Thread mThread;


        /// <summary>
        /// Highest server index received with every lower one since the last reset; each outgoing
        /// header carries it as the acknowledgement.
        /// </summary>
        private int CRevSIndex;
        /// <summary>
        /// Highest of our own indexes the server has acknowledged; only ever raised, and Send frees
        /// queued messages at or below it.
        /// </summary>
        private int SRevCIndex;

        /// <summary>
        /// Received bytes not yet cut into messages; a partial frame stays here until a later
        /// datagram completes it.
        /// </summary>
        MemoryStream memStream;
        BinaryReader reader;
        float sendDelta = 0.066f;
        float delta = 0f;
        public UDTLHClient() : base()
        {
            memStream = new MemoryStream();
            reader = new BinaryReader(memStream);
        }

        public override void SendConnect()
        {
            // A new connection numbers its messages from 1 again, both ways.
            lock (m_lockObject_Read)
            {
                revIndexToTop = 0;
                messageReadQueue.Clear();
                CRevSIndex = 0;
            }
            lock (m_lockObject_Send)
            {
                foreach (DefaultNetWriter writer in messageSendQueue.Values)
                {
                    DefaultNetPool.Instance.WriterPool.Remove<DefaultNetWriter>(writer);
                }
                messageSendQueue.Clear();
            }
            client = null;
            client = new UdpClient();
            try
            {
                client.Connect(iep);
                connecting = true;
                mThread = new Thread(RevMessageThread);
                mThread.Start();
                var buf = new ByteBuffer();
                buf.WriteString(Name);
                AddConnectState(ConnectStateCode.Connect, buf);
            }
            catch (Exception e)
            {
                Close();
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Exceptions are caught, reported and followed by the next Receive; only an abort ends the
        /// loop, because a ThreadAbortException is raised again at the end of the catch block.
        /// </summary>
        void RevMessageThread()
        {
            while (true)
            {
                try
                {
                    byte[] buffer = client.Receive(ref iep);
                    if (buffer.Length > 0)
                    {
                        OnReceive(buffer, buffer.Length);
                    }
                    else
                    {
                        OnDisconnected(DisType.Disconnect, "bytesRead < 1");
                    }
                }
                catch (Exception e)
                {
                    OnDisconnected(DisType.Exception, e.Message);
                }
            }
        }

        /// <summary>
        /// Appends the datagram to leftovers and cuts off each complete frame: a big-endian 16-bit
        /// length, then that many bytes. With length 5, five body bytes and 2 more, one frame is
        /// handled and 2 bytes kept.
        /// </summary>
        void OnReceive(byte[] bytes, int length)
        {
            memStream.Seek(0, SeekOrigin.End);
            memStream.Write(bytes, 0, length);
            //Reset to beginning
            memStream.Seek(0, SeekOrigin.Begin);
            // More than 2 bytes are needed, so a lone length field waits for more data.
            while (RemainingBytes() > 2)
            {
                short messageLen = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                if (RemainingBytes() >= messageLen)
                {
                    var packReader = DefaultNetPool.Instance.ReaderPool.Get<DefaultNetReader>();
                    packReader.Reset(reader.ReadBytes(messageLen), messageLen);
                    OnReceivedMessage(packReader);

                    // The reader returns to the pool right after the handler, which copies the
                    // payload out with ReadBytesAll first.
                    DefaultNetPool.Instance.ReaderPool.Remove<DefaultNetReader>(packReader);
                }
                else
                {
                    //Back up the position two bytes
                    memStream.Position = memStream.Position - 2;
                    break;
                }
            }
            //Create a new stream with any leftover bytes
            byte[] leftover = reader.ReadBytes((int)this.RemainingBytes());
            // SetLength(0) also sets Position to 0, so the leftover is written at the start.
            memStream.SetLength(0);     //Clear
            memStream.Write(leftover, 0, leftover.Length);
        }

        /// <summary>
        /// After the length come a 16-bit type, the message's index from the server, then the
        /// server's acknowledgement of our indexes, all big-endian.
        /// </summary>
        public override void OnReceivedMessage(IReader iReader)
        {
            var type = IPAddress.NetworkToHostOrder(iReader.ReadInt16());
            var CliIndex = IPAddress.NetworkToHostOrder(iReader.ReadInt32());
            var SerRevIndex = IPAddress.NetworkToHostOrder(iReader.ReadInt32());
            // Kept as a maximum, so a late or reordered packet cannot lower the acknowledgement.
            if (SerRevIndex > SRevCIndex)
            {
                SRevCIndex = SerRevIndex;
            }
            var payload = iReader.ReadBytesAll();
            // Queued and acknowledged under one lock, so dispatch cannot take the index between.
            lock (m_lockObject_Read)
            {
                AddMessage(CliIndex, type, new ByteBuffer(payload));

                // Example: with CRevSIndex 3 and 4, 5 and 7 queued, the pass moves to 4 then 5; 7
                // waits for 6.
                if (CliIndex > CRevSIndex)
                {
                    // The acknowledgement runs over the server indexes received in a row; the read
                    // queue is sorted, so one pass covers a run.
                    foreach (int i in messageReadQueue.Keys)
                    {
                        if (i == CRevSIndex+1)
                        {
                            CRevSIndex = i;
                        }
                    }
                }
            }
        }

        //获取未读数据大小
        long RemainingBytes()
        {
            return memStream.Length - memStream.Position;
        }

        /// <summary>
        /// Drops an index already dispatched or already queued, so a resent message is kept once
        /// and the first copy wins.
        /// </summary>
        public static void AddMessage(int revIndex,int messageType, ByteBuffer data)
        {
            lock (m_lockObject_Read)
            {
                if (revIndex <= revIndexToTop)
                {
                    return;
                }
                else if (messageReadQueue.ContainsKey(revIndex))
                {
                    return;
                }
                else
                {
                    messageReadQueue.Add(revIndex, new KeyValuePair<int, ByteBuffer>(messageType, data));
                }
            }
        }

        public override void Close()
        {
            // A close asked for is not reported: the aborted receive thread finds it not connecting.
            connecting = false;
            // Let go first: a second abort from a later Close would crash Mono.
            Thread thread = mThread;
            mThread = null;
            // The receive thread closing itself is aborted last, since its abort ends this call;
            // any other is aborted before its client closes, so it never receives from a closed one.
            bool self = thread == Thread.CurrentThread;
            if (thread != null && thread.IsAlive && !self)
            {
                thread.Interrupt();
                thread.Abort();
            }
            // Under the send lock, so Send finds the client open or gone.
            lock (m_lockObject_Send)
            {
                if (client != null)
                {
                    client.Close();
                    client = null;
                }
            }
            if (self)
            {
                thread.Abort();
            }
        }

        /// <summary>
        /// Sends nothing itself: the framed packet waits in the queue and each Send resends it
        /// until the server's acknowledgement reaches its index; only then is the writer pooled
        /// again.
        /// </summary>
        public override void SendMessage(short messageType, byte[] message)
        {
            var netWriter = DefaultNetPool.Instance.WriterPool.Get<DefaultNetWriter>();
            netWriter.Reset();
            int idex = cltidx++;
            // The length field holds the message length plus 14, so a 20-byte message gives 34.
            netWriter.writer.Write(IPAddress.HostToNetworkOrder((short)(message.Length+14)));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(messageType));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(SessionId));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(idex));
            netWriter.writer.Write(IPAddress.HostToNetworkOrder(CRevSIndex));
            netWriter.writer.Write(message);
            messageSendQueue.Add(idex, netWriter);
        }
        void Send()
        {
            lock (m_lockObject_Send)
            {
                if (client == null)
                {
                    return;
                }
                foreach (int key in messageSendQueue.Keys) {
                    // An acknowledgement at index N confirms every message up to N, so all keys at
                    // or below it go.
                    if (key <= SRevCIndex)
                    {
                        sendRemoveList.Add(key);
                    }
                }
                foreach (int key in sendRemoveList)
                {
                    DefaultNetPool.Instance.WriterPool.Remove<DefaultNetWriter>(messageSendQueue[key]);
                    messageSendQueue.Remove(key);
                }
                sendRemoveList.Clear();
                sendWriter.Reset();
                if (messageSendQueue.Count > 0)
                {
                    foreach (var item in messageSendQueue.Values)
                    {
                        // One message a datagram.
                        sendWriter.Reset();
                        // Each still unacknowledged packet is copied out and sent whole on every
                        // tick.
                        sendWriter.writer.Write(item.ReadBytesAll());
                        var packetTmp = sendWriter.ReadBytesAll();
                        client.Send(packetTmp, packetTmp.Length);
                    }
                }
                else
                {
                    // With nothing to resend, a header-only packet of type UDTLHNullMessage and index
                    // -1 still carries the acknowledgement.
                    sendWriter.writer.Write(IPAddress.HostToNetworkOrder((short)14));
                    sendWriter.writer.Write(IPAddress.HostToNetworkOrder(ConnectStateCode.UDTLHNullMessage));
                    sendWriter.writer.Write(IPAddress.HostToNetworkOrder(SessionId));
                    // -1 lies below every real index, as numbering starts at 1.
                    sendWriter.writer.Write(IPAddress.HostToNetworkOrder(-1));
                    sendWriter.writer.Write(IPAddress.HostToNetworkOrder(CRevSIndex));
                    var packet = sendWriter.ReadBytesAll();
                    client.Send(packet, packet.Length);
                }
            }
        }

        public override void OnSendHeart()
        {
        }

        /// <summary>
        /// Reads Time.deltaTime, so it runs on the frame loop; dispatch and sending happen there,
        /// not on the receive thread.
        /// </summary>
        public override void DispatcherMSGEvent()
        {
            base.DispatcherMSGEvent();
            lock (m_lockObject_Read)
            {
                while(messageReadQueue.Count>0)
                {
                    // Example: with revIndexToTop 3 and 4, 5 and 7 queued, 4 and 5 are dispatched,
                    // 6 is missing, the index steps back to 5 and 7 waits.
                    revIndexToTop++;
                    if (!messageReadQueue.ContainsKey(revIndexToTop))
                    {
                        revIndexToTop--;
                        break;
                    }
                    else
                    {
                        var sc = messageReadQueue[revIndexToTop];

                        messageReadQueue.Remove(revIndexToTop);
                        AppFacade.Instance.SendMessageCommand("DispatchMessage", sc, null);
                    }
                }
            }
            delta += Time.deltaTime;
            if(delta>=sendDelta)
            {
                Send();
                // Reset to zero, so leftover time is dropped: with 0.05 s frames, every second
                // frame sends.
                delta = 0f;
            }
        }
    }
}
