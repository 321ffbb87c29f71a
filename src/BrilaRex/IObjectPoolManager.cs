/*
 * Empty; PoolManager.ObjectPool hands out ObjectPool through this type.
 */
namespace BrilaRex
{
    public interface IObjectPoolManager
    {
    }
}
