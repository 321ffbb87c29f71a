/*
 * Connection contract: set an address, connect, send byte payloads tagged with a short message
 * type, and accept received data as an IReader.
 */
namespace BrilaRex
{
    public interface IConnect
    {
        int SessionId { get; set; }
        string Name { get; set; }
        bool IsSendHeart { get; set; }

        void SendConnect();
        void SetAddress(string ip, int port);
        void Close ();

		void SendMessage(short msgType, byte[] buffer);
		void SendMessage(short msgType, byte[] buffer, bool isWaitingBack);

		void DispatcherMSGEvent();

        void OnReceivedMessage(IReader iReader);
    }

}
