/*
 * ResType declares no members, so its only value is zero.
 */
namespace EL_Helper
{
    public enum ResType
    {
    }
}
