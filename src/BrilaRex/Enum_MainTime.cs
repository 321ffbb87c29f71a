namespace BrilaRex
{
    /// <summary>
    /// Start-up time points sent with LuaHelper.SendTimeInfoByHttp. They fall between the ones
    /// sent as literals: 1 at start, 5 when the download starts, 6 when the update completes.
    /// </summary>
    public class Enum_MainTime
    {
        public const int startCopyToPersistentDataPath = 2;
        public const int finishCopyToPersistentDataPath = 3;
        public const int startUpdateResourceHaveStat = 4;
    }
}
