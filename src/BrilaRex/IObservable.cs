/*
 * Subject that registers, removes, counts and notifies observers with a message.
 */
namespace BrilaRex
{
    public interface IObservable
    {
        void RegisterObserver(IObserver obs);
        void RemoveObserver(IObserver obs);
        void NotifyObserver(IMessage msg);
        int ObserverCount();
    }
}
