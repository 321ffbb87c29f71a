/*
 * Pool whose Get yields an instance of a class type and whose Remove takes one back.
 */
namespace BrilaRex
{
    public interface IObjectPool : IPool
    {
        T1 Get<T1>() where T1 : class;
        void Remove<T>(T obj);
    }
}
