using UnityEngine;

namespace BrilaRex
{
    public class SocketClient : AbstractConnect
    {
        public static bool loggedIn = false;

        public override void SendConnect()
        {
        }

        public override void Close()
        {
        }

        public override void SendMessage(short msgType, byte[] buffer)
        {
        }

        public override void SendMessage(short msgType, byte[] buffer, bool isWaitingBack)
        {
        }

        public override void OnReceivedMessage(IReader iReader)
        {
        }

        public override void OnSendHeart()
        {
        }

        public override void DispatcherMSGEvent()
        {
        }

        public static void AddMessage(int type, ByteBuffer buffer)
        {
        }

        public static void AddMsgSn(int sn)
        {
        }
    }
}
