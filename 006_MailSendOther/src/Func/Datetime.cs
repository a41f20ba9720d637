/*
 * Time helpers: whole-second differences, a millisecond count since 1970 read from the UTC clock,
 * conversion of a seconds count back to a DateTime, a polling wait built on that millisecond
 * count, and setting the machine's local clock through the Win32 SetLocalTime call. Sleep measures
 * elapsed time with Timestamp, so both work in milliseconds.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace MailSend.Other.Func
{
    public static class Datetime
    {
        /// <summary>
        ///     计算时间差(秒)
        /// </summary>
        /// <param name="StartTime">起始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns></returns>
        public static long DateTimeDiff(DateTime StartTime, DateTime EndTime)
        {
            // The cast truncates toward zero: 1.9 s gives 1, and an EndTime 1.9 s before StartTime
            // gives -1.
            var Span = new TimeSpan(EndTime.Ticks - StartTime.Ticks);
            return (long) Span.TotalSeconds;
        }

        /// <summary>
        ///     取得时间戳
        /// </summary>
        /// <returns></returns>
        public static long Timestamp()
        {
            var Dt = new DateTime(1970, 1, 1);
            // Milliseconds, not seconds: one second after the epoch yields 1000.
            return ((DateTime.UtcNow.Ticks - Dt.Ticks)/TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        ///     取得时间戳
        /// </summary>
        /// <returns></returns>
        public static string TimestampStr()
        {
            return Timestamp().ToString();
        }

        public static DateTime Timestamp2DateTime(double d)
        {
            // The base is 08:00 on 1970-01-01 and d counts seconds, so 0 gives 08:00 that day and
            // 3600 gives 09:00; a millisecond value from Timestamp has to be divided by 1000
            // first.
            var startTime = new DateTime(1970, 1, 1, 8, 0, 0);
            return startTime.AddSeconds(d);
        }

        /// <summary>
        ///     挂起程序运算
        ///     注意：挂起程序可能引发某些运算模块推迟
        /// </summary>
        /// <param name="LongTime">时间(毫秒)</param>
        /// <param name="IsThread">是否为线程</param>
        public static void Sleep(int LongTime, bool IsThread)
        {
            var Time = Datetime.Timestamp();
            // Elapsed time is checked every 50 ms, so the wait ends at the first check past
            // LongTime: 120 gives about 150 ms, and zero or a negative value returns at once.
            while ((Datetime.Timestamp() - Time) < LongTime)
            {
                if (!IsThread)
                {
                    // On the UI thread this keeps pending window messages processed during the
                    // wait; worker threads pass true and only sleep.
                    Application.DoEvents();
                }
                //递延CPU调用
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Sequential layout keeps the eight 16-bit fields in the order of the Win32 SYSTEMTIME
        /// structure that SetLocalTime reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public short year;
            public short month;
            public short dayOfWeek;
            public short day;
            public short hour;
            public short minute;
            public short second;
            public short milliseconds;
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        /// <summary>
        ///     设置时间
        /// </summary>
        /// <param name="dt">时间</param>
        public static void SetDate(DateTime dt)
        {
            // DayOfWeek counts Sunday as 0, as SYSTEMTIME does, and every component fits in a
            // short.
            var st = new SYSTEMTIME
                {
                    year = (short) dt.Year,
                    month = (short) dt.Month,
                    dayOfWeek = (short) dt.DayOfWeek,
                    day = (short) dt.Day,
                    hour = (short) dt.Hour,
                    minute = (short) dt.Minute,
                    second = (short) dt.Second,
                    milliseconds = (short) dt.Millisecond
                };
            SetLocalTime(ref st);
        }
    }
}
