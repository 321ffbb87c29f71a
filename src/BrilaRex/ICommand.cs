/*
 * A unit of work run with a message, as StartFirstCommand does.
 */
namespace BrilaRex
{
    public interface ICommand
    {
        void Execute(IMessage message);
    }
}
