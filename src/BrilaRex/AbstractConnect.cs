/*
 * Base for network connections that keeps the endpoint, session id, name and heartbeat timing.
 * OnDisconnected writes Name and a reason into a ByteBuffer and queues it with a state code in a
 * static queue shared by every connection, guarded by m_lockCSQ so other threads may add to it.
 * DispatcherMSGEvent, called repeatedly from the main loop, drains that queue to the
 * "NetStateMessage" command and then advances the heartbeat timer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using System.Net;
using LitJson;

namespace BrilaRex {
	public abstract class AbstractConnect : IConnect {
		
		private static readonly object m_lockCSQ = new object ();
		private static Queue<KeyValuePair<int,ByteBuffer>> connectStateQueue = new Queue<KeyValuePair<int,ByteBuffer>> ();
		
		protected IPEndPoint iep=null;
		
		protected float heartTick = 15f;
		private string m_name;
		private int m_sessionId=0;
		protected float heartDelta = 0f;
		private bool m_isSendHeart = false;
		protected bool connecting;
		
		public virtual bool IsSendHeart {
			get { return m_isSendHeart;}
			set { 
				m_isSendHeart=value;
			}
		}
		public virtual int SessionId {
			get { return m_sessionId; }
			set { m_sessionId  = value;}
		}
		public virtual string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		
		public void SetAddress(string ip,int port) {
			iep=null;
			// IPAddress.Parse accepts only a literal address, not a host name, and throws on
			// anything else.
			iep=new IPEndPoint(IPAddress.Parse(ip),port);
		}
		
		public abstract void SendConnect();
		
		public abstract void Close();
		
		public virtual void SendMessage(Int16 msgType,byte[] buffer, bool isWaitingBack){
			Debug.LogWarning("最好是override此方法");
			SendMessage(msgType, buffer);
		}
		
		public abstract void SendMessage(Int16 msgType, byte[] buffer);
		
		public abstract void OnReceivedMessage(IReader iReader);
		
		protected static void AddConnectState(int code, ByteBuffer buffer)
		{
			lock (m_lockCSQ) {
				// ToBytes flushes and copies the buffer, so later changes by the caller do not
				// reach the queued message; it needs a buffer built for writing.
				connectStateQueue.Enqueue (new KeyValuePair<int, ByteBuffer> (code, new ByteBuffer (buffer.ToBytes ())));
			}
		}
		
		
		public virtual void DispatcherMSGEvent(){
			if (connectStateQueue.Count > 0) {
				while (connectStateQueue.Count > 0) {
					KeyValuePair<int, ByteBuffer> kvp;
					lock (m_lockCSQ) {
						kvp=connectStateQueue.Dequeue();
					}
					AppFacade.Instance.SendMessageCommand("NetStateMessage",kvp);
				}
			}
			SendHeart();
		}
		
		protected void OnDisconnected(DisType dis,string msg){
			// Only the first disconnect is reported; later calls return at once until connecting
			// is set true again.
			if(!connecting) {
				return;
			}
			connecting=false;
			short code=(dis==DisType.Exception?ConnectStateCode.Exception:ConnectStateCode.Disconnect);
			
			ByteBuffer buffer = new ByteBuffer ();
			buffer.WriteString (Name);
			
			buffer.WriteString (msg);
			AddConnectState (code, buffer);
			
			Debug.LogError("Connection was closed by the server:>" + msg + " Distype:>" + dis);
			// Last, since UDTLHClient's Close aborts the receive thread this may run on.
			Close();

		
		}
		
		/// <summary>
		/// 心跳
		/// </summary>
		public abstract void OnSendHeart();
		
		
		protected void SendHeart()
		{
			if(!IsSendHeart) {
				return;
			}
			// Frame times add up, so with heartTick 15 at 60 fps OnSendHeart runs about every 900
			// frames; the timer advances only while DispatcherMSGEvent is being called.
			heartDelta += Time.deltaTime;
			if (heartDelta < heartTick)
			{
				return;
			}
			heartDelta = 0;
			OnSendHeart();
		}
	}
}
