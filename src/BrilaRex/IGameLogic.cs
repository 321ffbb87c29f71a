/*
 * Game logic ticked by UpdateLogic with a float delta, plus a separate UpdateTail step.
 */
namespace BrilaRex
{
    public interface IGameLogic
    {
        void UpdateTail();

        void UpdateLogic(float delta);
    }
}
