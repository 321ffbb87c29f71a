/*
 * Empty; PoolManager implements it, and PoolManager.GetInstance returns its instance as one.
 */
namespace BrilaRex
{
    public interface IPoolManager
    {
    }
}
