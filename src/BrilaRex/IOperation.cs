/*
 * Operation with an int type code that encodes itself as an object.
 */
namespace BrilaRex
{
    public interface IOperation
	{
        int OpType { get; }
		object Encode ();
	}
}
