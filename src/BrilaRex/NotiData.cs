/*
 * Pairs a notification name with one untyped parameter, as the update callback receives them.
 */
namespace BrilaRex
{
    /// <summary>
    /// 通知数据
    /// </summary>
    public class NotiData
    {
        public NotiData(string name, object param)
        {
            evName = name;
            evParam = param;
        }

        public string evName;
        public object evParam;
    }
}
