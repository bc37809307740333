/*
 * Converts between DateTime and millisecond Unix timestamps. FromTimetag can return local time or
 * UTC, and ToTimetag converts its input to UTC first.
 */
using System;

namespace SmartCampusTool
{
    /// <summary>
    /// 时间与毫秒时间戳（云信消息的 timetag）互转
    /// </summary>
    public static class DateTimeConvert
    {
        public static DateTime FromTimetag(long timetag, bool toLocalTime = true)
        {
            DateTime time = DateTimeOffset.FromUnixTimeMilliseconds(timetag).UtcDateTime;
            return toLocalTime ? time.ToLocalTime() : time;
        }

        public static long ToTimetag(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}
