/*
 * Update states numbered 0 to 3, from choice through to complete.
 */
namespace BrilaRex
{
	public enum UpdateState
	{
		choice = 0,
		start = 1,
		error = 2,
		complete = 3
	}
}
