/*
 * A simpler ISync with no frame timing. In multiplayer, each update runs every queued received
 * command, steps logic by Unity's deltaTime, then sends pending local operations. Single mode runs
 * queued commands and steps logic by deltaTime clamped to 100 ms. Init must come first, and
 * multiplayer updates start only after StartSync. Each incoming packet gets a new resolver, while
 * outgoing operations collect in the one created at Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
	public  class SimpleStateSync : ISync
	{
		private IFrameResolverFactory frameResolverFactory;
		private IGameLogic gameLogic;
		private IConnect connect;
		private bool isSingle;
		private bool isRunning;
		private IFrameResolver frameResolver;
		private Queue<IFrameResolver> SyncToLogicQueue = new Queue<IFrameResolver>();

		public SimpleStateSync (){
		}
		
		public void Init (IConnect connect,IFrameResolverFactory frameResolverFactory,IGameLogic gameLogic = null)
		{
			this.gameLogic = gameLogic;
			this.frameResolverFactory = frameResolverFactory;
			this.connect = connect;
			frameResolver = frameResolverFactory.Create ();
		}	
		
		public void StartSync()
		{
			isRunning = true;
		}
		
		
		public void AddOperation(IOperation op)
		{
			frameResolver.AddOperation (op);
		}
		
		public void RevDataInSyncToLogicQueue(ByteBuffer buffer)
		{
			IFrameResolver frameResolver = frameResolverFactory.Create ();
			frameResolver.SetData (buffer);
			SyncToLogicQueue.Enqueue (frameResolver);
		}

		public void AddDataInSyncToLogicQueue(IFrameResolver frameResolver)
		{
			SyncToLogicQueue.Enqueue (frameResolver);
		}
		public void SetIsSingle(bool isSingle = false)
		{
			this.isSingle = isSingle;
		}

		public void UpdateSynce ()
		{ 
			if (isSingle) {
				UpdateSingleFrame ();			
			} else if (isRunning) {
				UpdateMultiFrame ();
				SyncToServer ();
			}
		}
		public void UpdateMultiFrame()
		{
			// Without game logic, nothing is dequeued or sent for execution here.
			if (gameLogic == null) {
				return;
			}
			
			gameLogic.UpdateTail ();

            while (SyncToLogicQueue.Count > 0)
            {
                IFrameResolver frameResolver = SyncToLogicQueue.Dequeue();
                frameResolver.ExecCommand();
                frameResolverFactory.Delete(frameResolver);
            }
			// Unclamped, unlike single mode, so a long frame gives one large step.
			gameLogic.UpdateLogic(Time.deltaTime);
		}
		
		public void SyncToServer ()
		{
			byte[] data = frameResolver.GetOperationData ();
			
			// Null means no pending operations.
			if (data == null) {
				return;
			}
			
			connect.SendMessage(frameResolver.MessageType,data);
		}
		
		
		public void UpdateSingleFrame(){
			// No null check here, so single mode needs gameLogic set in Init.
			gameLogic.UpdateTail ();
			long nCostMs = (long)(Time.deltaTime * 1000);
			// For example, a 250 ms frame becomes a 100 ms step.
			nCostMs = Mathf.Clamp((int)nCostMs, 0, 100);
			
			while (SyncToLogicQueue.Count > 0) {
				IFrameResolver frameResolver = SyncToLogicQueue.Dequeue ();
				frameResolver.ExecCommand ();
				frameResolverFactory.Delete(frameResolver);
			}
			
			if (nCostMs > 0) {
				gameLogic.UpdateLogic (nCostMs / 1000f);
			}		
		}

		
	}
}
