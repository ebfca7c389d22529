/*
 * Whole-day difference between two times.
 */
using System;

namespace welmetix.Utils
{
    /// <summary>
    /// 时间计算
    /// </summary>
    public class DateTimeDiff
    {
        //计算两个时间相差几天（AIPPT会员时间计算
        public static int DiffDays(DateTime startTime, DateTime endTime)
        {
            // ts.Days truncates toward zero: 1 day 23 hours gives 1, and an end before the start
            // gives a negative count.
            TimeSpan ts = new TimeSpan((endTime.Ticks - startTime.Ticks));
            return ts.Days;
        }
    }

    
}
