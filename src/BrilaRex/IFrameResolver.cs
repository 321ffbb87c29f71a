/*
 * Per-frame container that gathers operations or buffer data under a frame id and message type,
 * and executes or serializes them to bytes.
 */
namespace BrilaRex
{
    public interface IFrameResolver
    {
        uint FrameId { get; set; }
        short MessageType { get; set; }

        void AddOperation(IOperation operation);
        void SetData(ByteBuffer buffer);

        void ExecCommand();
        byte[] GetOperationData();
    }
}
