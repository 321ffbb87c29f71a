/*
 * Sync contract that queues operations, passes received buffers or frame resolvers to a logic
 * queue, and ticks updates.
 */
namespace BrilaRex
{
	public interface ISync
    {
        void StartSync();
        void AddOperation(IOperation op);

        void RevDataInSyncToLogicQueue(ByteBuffer buffer);

        void AddDataInSyncToLogicQueue(IFrameResolver frameResolver);

        void UpdateSynce();

        void SetIsSingle(bool isSingle = false);
    }
}
