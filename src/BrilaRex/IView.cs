/*
 * An empty interface: it asks nothing of a type that takes it.
 */
namespace BrilaRex
{
    public interface IView
    {
    }
}
