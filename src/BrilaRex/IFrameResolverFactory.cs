/*
 * Creates frame resolvers and takes them back through Delete.
 */
namespace BrilaRex
{
    public interface IFrameResolverFactory
    {
        IFrameResolver Create();
        void Delete(IFrameResolver frameResolver);
    }
}
