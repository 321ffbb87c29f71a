/*
 * Receives a message through UpdateData and reports a boolean result.
 */
namespace BrilaRex
{
    public interface IObserver
    {
        bool UpdateData(IMessage msg);
    }
}
