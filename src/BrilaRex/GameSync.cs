/*
 * Singleton front end for game synchronization. Create builds a lock-step or simple-state ISync
 * and initializes it, and every other method forwards to that instance. Create must therefore run
 * before StartSync, AddOperation, RevDataInSyncToLogicQueue or UpdateSynce.
 */
using UnityEngine;

namespace BrilaRex
{
	public class GameSync : Singleton<GameSync>
	{
		public GameSync ()
		{
		}
		 private GameSyncType type;
		 private ISync m_ISync;

		public void Create(GameSyncType type,IConnect connect,IFrameResolverFactory frameResolverFactory,IGameLogic gameLogic = null,uint SvrFrameDelta = 66, uint FrameDelta = 66)
		{ 
		
			switch (type) {
			case GameSyncType.LockStep:
				m_ISync = new LockStepSync ();
				GetISync<LockStepSync>().Init (connect, frameResolverFactory, gameLogic, SvrFrameDelta, FrameDelta);
				break;
			case GameSyncType.SimpleState:
				m_ISync = new SimpleStateSync ();
				GetISync<SimpleStateSync>().Init (connect, frameResolverFactory, gameLogic);
				break;
			}

			// For a type the switch does not match, m_ISync keeps whatever it held before, but the
			// stored type still changes.
			this.type = type;
		}
		public void StartSync()
		{
			m_ISync.StartSync ();
		}


		
		public void AddOperation(IOperation op)
		{
			m_ISync.AddOperation (op);
		}
		
	
		public void RevDataInSyncToLogicQueue(ByteBuffer buffer)
		{
			m_ISync.RevDataInSyncToLogicQueue (buffer);
		}
		

		public void UpdateSynce()
		{
			m_ISync.UpdateSynce();
		}
		
		/// <summary>
		/// Casts the built instance, so T must match what Create chose; for example, asking for
		/// SimpleStateSync after a LockStep Create throws.
		/// </summary>
		public  T GetISync<T>()
		{
			return (T)m_ISync;
		}
	}
}
