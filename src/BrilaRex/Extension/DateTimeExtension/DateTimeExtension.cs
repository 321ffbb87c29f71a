/*
 * Extension that turns a DateTime into whole seconds elapsed since the start of 1970, converting
 * to UTC first.
 */
using System;

namespace BrilaRex.Extension.DateTimeExtension
{
    internal static class DateTimeExtension
    {
        static DateTime _1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static int ToTimeStamp(this DateTime dt)
        {
            return Convert.ToInt32((dt.ToUniversalTime() - _1970).TotalSeconds);
        }
    }
}
