/*
 * Runs queued AbstractThreadEvent jobs one at a time on a single background thread that is created
 * in Awake, started in Start and aborted in OnDestroy; the queue is static and locked, so AddEvent
 * can be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BrilaRex {

	public class ThreadManager : BaseManager {

		private static readonly object m_lockObject = new object();
		private static Queue<AbstractThreadEvent> events = new Queue<AbstractThreadEvent>();
		
		Thread thread;
		// Use this for initialization
		void Awake () {
			thread = new Thread(OnUpdate);
		}

		void Start() {
			thread.Start();
		}
		
		public void AddEvent(AbstractThreadEvent ev) {
			lock(m_lockObject) {
				events.Enqueue(ev);
			}
		}

		void OnUpdate() {
			while (true) {
				// The event runs outside the lock, so AddEvent never waits for it.
				AbstractThreadEvent ev=null;
				lock(m_lockObject) {
					if(events.Count>0) {
						ev=events.Dequeue();
					}
				}
				if(ev!=null) {
					try{
						ev.UpdateEvent();
					}catch(Exception exe){
						Debug.LogError(exe.Message);
					}
				}
				// Sleeps 1 ms on every pass, busy or idle, so at most one event starts per pass.
				Thread.Sleep(1);
			}
		}

		void OnDestroy() {
			thread.Abort();
		}
	}
}
