/*
 * Controller that is wired to a model and a view, then executes messages.
 */
namespace BrilaRex
{
    public interface IController
    {
        void InitRegister(IModel model, IView view);
        void Execute(IMessage message);
    }
}
