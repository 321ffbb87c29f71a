/*
 * Runs lock-step frame sync. Server packets come in through RevDataInSyncToLogicQueue, are decoded
 * into queued resolvers, and move the target frame EndFrameNum forward. Each UpdateSynce advances
 * local frames in fixed FrameDelta steps while real time (scaled by FrameSpeed, less an averaged
 * jitter) is ahead, never past EndFrameNum. On each step it runs queued commands whose delayed
 * frame has been reached, then steps game logic. Local operations collect in one resolver and are
 * sent after each multiplayer update. Single mode instead steps once per update by clamped
 * deltaTime and runs every queued command at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
	public class LockStepSync : ISync
	{
		public LockStepSync ()
		{}
		public const byte MIN_FRAME_SPEED = 1;
		public const byte MAX_FRAME_SPEED = 2;

		public uint CompleteFrameNum { get; private set; }	//客户端同步完成的帧数
		public uint CurFrameNum { get; private set; }		//客户端当前帧数

		public uint EndFrameNum { get; private set; }		//客户端要同步到的帧数

		private IFrameResolverFactory frameResolverFactory;
		
		private Queue<IFrameResolver> SyncToLogicQueue = new Queue<IFrameResolver>();

		private IGameLogic gameLogic = null;  //逻辑类

		public ulong LogicFrameTick { get; private set; }//逻辑帧累计运行时间(毫秒)

		private IConnect connect;

		private bool isSingle = false;			//是否是单机游戏
		
		private bool isRunning = false;

		/// <summary>
		/// Delay, in server frames, added to each packet's frame id; with SvrFrameLater 2 and
		/// KeyFrameRate 1, a packet for frame 10 runs at local frame 12.
		/// </summary>
		public uint SvrFrameLater = 0;
		/// <summary>
		/// Latest server frame id accepted; starts at 1 after ResetSynchr.
		/// </summary>
		private uint SvrFrameIndex = 1;
		private uint EndBlockWaitNum = 0;	//客户端因服务器帧数延迟而空等的帧数
		private IFrameResolver frameResolver;
		
		/// <summary>
		/// Realtime at which logic time zero would have begun at the current speed; elapsed time is
		/// measured from here.
		/// </summary>
		private float startFrameTime = 0f;

		private byte frameSpeed = MIN_FRAME_SPEED;
		/// <summary>
		/// Local frames per server frame; it is only ever set here, to 1.
		/// </summary>
		private uint KeyFrameRate = 1;
		/// <summary>
		/// Divides the frame backlog to bound how many catch-up steps one update may take.
		/// </summary>
		public int nDriftFactor = 4;
		public uint FrameDelta = 66;
		public uint SvrFrameDelta = 66;
		public byte FrameSpeed {
			get { 
				return frameSpeed; 
			}
			set { 
				// Clamped to 1..2, so 0 becomes 1 and 5 becomes 2.
				frameSpeed =	value > MAX_FRAME_SPEED		? MAX_FRAME_SPEED : 
								value < MIN_FRAME_SPEED		? MIN_FRAME_SPEED : value;
				// Re-anchors the start time so the speed change does not make logic time jump.
				ResetStartTime ();
			}
		}

		public int GameSvrPing = 0;			//实时的游戏服延迟，由主服务器推送
		public int RealSvrPing {
			// Pushed ping plus the delay measured in the last multiplayer update.
			get { return GameSvrPing + _CurPkgDelay; }
		}
		
		//自定义逻辑运行方法
		public void Init (IConnect connect,IFrameResolverFactory frameResolverFactory,IGameLogic gameLogic = null,uint SvrFrameDelta = 66,uint FrameDelta = 66)
		{
			this.gameLogic = gameLogic;
			this.frameResolverFactory = frameResolverFactory;
			this.connect = connect;
			// This resolver is kept for outgoing operations; incoming packets each get their own.
			frameResolver = frameResolverFactory.Create ();
			this.SvrFrameDelta = SvrFrameDelta;
			this.FrameDelta = FrameDelta;
			ResetSynchr ();
		}

		public void StartSync()
		{
			isRunning = true;
		}
		
		//重置帧同步状态
		public void ResetSynchr ()
		{
			// EndFrameNum and CurFrameNum are left as they are.
			SvrFrameIndex = 1;
			startFrameTime = 0f;
			CompleteFrameNum = 0;
		}
		//自定义逻辑运行重置启动时间
		public void ResetStartTime ()
		{
			// Solves (now - start) * speed = LogicFrameTick / 1000. For example, now 10 s,
			// LogicFrameTick 4000 ms and speed 2 give start 8, and (10 - 8) * 2 is 4 s.
			startFrameTime = (Time.realtimeSinceStartup * frameSpeed - LogicFrameTick * 0.001f) / frameSpeed;
		}

		public void AddOperation(IOperation op)
		{
			frameResolver.AddOperation (op);
		}
		
		//将替运行的逻辑存入缓存
		public void RevDataInSyncToLogicQueue(ByteBuffer buffer)
		{
			// The packet is queued even when its frame id is older; SetKeyFrameIndex then just
			// leaves the target unchanged.
			IFrameResolver frameResolver = frameResolverFactory.Create ();
			frameResolver.SetData (buffer);
			SyncToLogicQueue.Enqueue (frameResolver);
			SetKeyFrameIndex (frameResolver.FrameId);
		}

		public void AddDataInSyncToLogicQueue(IFrameResolver frameResolver)
		{
			// Unlike the packet path, this does not move EndFrameNum.
			SyncToLogicQueue.Enqueue (frameResolver);
		}
		//更新 逻辑
		public void UpdateSynce ()
		{
			// Single mode runs whether or not StartSync was called.
			if (isSingle) {
				UpdateSingleFrame ();
			} else if (isRunning) {
				UpdateMultiFrame ();
				SyncFrameToServer ();
			}
		}
		
		public void SyncFrameToServer ()
		{
			
			byte[] opData = frameResolver.GetOperationData ();
			
			// Null means no pending operations.
			if (opData == null) {
				return;
			}
			
			connect.SendMessage (frameResolver.MessageType, opData);
		}

		public bool SetKeyFrameIndex (uint svrNum)
		{
			// Older ids are rejected; an equal id is accepted.
			if (svrNum < SvrFrameIndex) {
				return false;
			}
			SvrFrameIndex = svrNum;
			// For example, server frame 5 with SvrFrameLater 2 and KeyFrameRate 1 gives
			// EndFrameNum 7.
			EndFrameNum = (SvrFrameIndex + SvrFrameLater) * KeyFrameRate;
			return true;
		}

		public void SyncCurFrame (uint curFrame)
		{
	
			// For example, curFrame 30 with FrameDelta 66 gives logic time 1980 ms, and
			// ResetStartTime then anchors real time to it.
			CurFrameNum = curFrame * KeyFrameRate;
			// Logic time is that of the frame synced to, whatever ran before.
			LogicFrameTick = (FrameDelta * CurFrameNum);
			SetKeyFrameIndex (curFrame);
			ResetStartTime ();
		}

		private void UpdateGameFrame(float delta)
		{
			if (gameLogic != null) {
				gameLogic.UpdateLogic (delta);
			}
		}

	    public int tryCount = 0;
		private void UpdateMultiFrame ()
		{
            // The game logic is optional, as in UpdateGameFrame.
            if (gameLogic != null) {
                gameLogic.UpdateTail();
            }

			int nMaxLoop = (int)(EndFrameNum - CurFrameNum);
			// A backlog of 40 frames allows 10 steps; any backlog under 4 is clamped up to 1 step,
			// and no update takes more than 100.
			nMaxLoop = nMaxLoop / nDriftFactor;
			tryCount = Mathf.Clamp(nMaxLoop, 1, 100);

            int nTryCount = tryCount;

            float t0 = Time.realtimeSinceStartup;
            long nAppRunTick = (long)((t0 - startFrameTime) * 1000);
            // How far real time runs past the latest server frame's nominal time; 2000 ms elapsed
            // with frame 28 at 66 ms gives 2000 - 1848 = 152.
            long nServerDelay = nAppRunTick - (SvrFrameIndex * SvrFrameDelta);
			int nFrameJitter = CalculateJitterDelay (nServerDelay);
            //服务器平滑
            nAppRunTick = (long)(nAppRunTick * frameSpeed);

            while (nTryCount > 0)
            {
                long nRealFrameTick = (long)CurFrameNum * (long)FrameDelta;

                //客户端步伐滞后就进行补间
                long tAppRunCost = nAppRunTick - nRealFrameTick;
				// The averaged delay is taken off, so steady packet lag slows local stepping.
				tAppRunCost = tAppRunCost - nFrameJitter;
				// Steps only when a full frame of time is owed.
				if (tAppRunCost >= FrameDelta)
                {
                    if (CurFrameNum >= EndFrameNum)//服务器步伐滞后客户端太多
                    {
                        // Counts updates spent blocked at the target and ends this update without
                        // advancing.
                        EndBlockWaitNum++;
                        nTryCount = 0;
                    }
                    else
                    {
                        EndBlockWaitNum = 0;
                        // CompleteFrameNum trails CurFrameNum by one after each step.
                        CompleteFrameNum = CurFrameNum;
                        CurFrameNum++;
                        LogicFrameTick += FrameDelta;

                        while (SyncToLogicQueue.Count > 0)
                        {
                            IFrameResolver frameResolver = SyncToLogicQueue.Peek();
                            // Commands are taken in queue order and stop at the first that is not
                            // yet due, so a later-queued lower frame waits behind it.
                            uint requestNum = (frameResolver.FrameId + SvrFrameLater) * KeyFrameRate;
                            //需要进行帧同步后并且执行时间匹配上
                            if (requestNum <= CurFrameNum)
                            {
                                // FrameId is overwritten with the local frame number before the
                                // command runs.
                                frameResolver.FrameId = requestNum;
                                frameResolver = SyncToLogicQueue.Dequeue();

                                frameResolver.ExecCommand();
                                frameResolverFactory.Delete(frameResolver);
                            }
                            else
                            {
                                break;
                            }
                        }

						// Each catch-up step is one fixed FrameDelta, in seconds.
						UpdateGameFrame(FrameDelta / 1000f);
                        nTryCount--;
                    }
                }
                else
                {
                    // Not yet a full frame behind, so the remaining tries are dropped.
                    nTryCount = 0;
                }
            }
		}
		
		public void UpdateSingleFrame ()
		{

            if (gameLogic != null) {
                gameLogic.UpdateTail();
            }
            long nCostMs = (long)(Time.deltaTime * 1000);
            // Caps one step at 100 ms, so a 250 ms hitch advances only 100 ms.
            nCostMs = Mathf.Clamp((int)nCostMs, 0, 100);

            CurFrameNum++;
			LogicFrameTick += (ulong)nCostMs;
            // Every queued command runs now, with no frame matching.
            while (SyncToLogicQueue.Count > 0)
            {
                IFrameResolver frameResolver = SyncToLogicQueue.Dequeue();
                frameResolver.ExecCommand();
                frameResolverFactory.Delete(frameResolver);
            }

            // A zero-length step skips game logic.
            if (nCostMs > 0)
            {
                UpdateGameFrame(nCostMs / 1000f);
            }
		}
		
		 public int CalculateJitterDelay(long nDelayMs)
         {
			 // Negative delays count as 0; the value is also kept for RealSvrPing.
			 _CurPkgDelay = nDelayMs > 0 ? (int)nDelayMs : 0;
			 if (AvgFrameDelay < 0) {
				 AvgFrameDelay = _CurPkgDelay;
			 } else {
				 // Moving average weighted 1/30 with integer division; average 30 and new delay 60
				 // give (29 * 30 + 60) / 30 = 31.
				 AvgFrameDelay = (StatDelayCnt - 1) * AvgFrameDelay + _CurPkgDelay;
				 AvgFrameDelay = AvgFrameDelay / StatDelayCnt;
			 }
			 return AvgFrameDelay;
		 }



		private int _CurPkgDelay = 0;

		private int AvgFrameDelay = 0;
		//统计延迟数量
		private const int StatDelayCnt = 30;


		public void SetIsSingle(bool isSingle = false)
		{
			this.isSingle = isSingle;
		}
	}
}
