/*
 * Local version choices with explicit values 0, 1 and 2.
 */
namespace BrilaRex
{
    public enum LocalVersionsType
        {
            dev = 0,
            jp = 1,
            EN = 2
        }
}
