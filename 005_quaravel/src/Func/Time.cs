/*
 * Time arithmetic on DateTime ticks, a Unix-epoch timestamp in milliseconds, a server-time lookup
 * and a polling sleep. TimestampStr supplies the changing query value for GetServerTime, and Sleep
 * measures elapsed time with Timestamp.
 */
using System;

namespace quaravel.Func
{
    /// <summary>
    /// 包含与时间相关的函数类
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// 计算时间差(以秒返回)
        /// </summary>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回时间差,单位：秒</returns>
        public static Int64 TimeDiff(DateTime StartTime, DateTime EndTime)
        {
            // Integer division truncates toward zero: 1999 ms gives 1 second and -1500 ms gives
            // -1.
            return TimeDiffMilli(StartTime, EndTime) / 1000L;
        }

        /// <summary>
        /// 计算时间差(以秒返回)
        /// </summary>
        /// <param name="StartTime">开始时间</param>
        /// <returns>返回时间差,单位：秒</returns>
        public static Int64 TimeDiff(DateTime StartTime)
        {
            return TimeDiffMilli(StartTime, DateTime.Now) / 1000L;
        }

        /// <summary>
        /// 计算时间差(以毫秒返回)
        /// </summary>
        /// <param name="StartTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>返回时间差,单位：毫秒</returns>
        public static Int64 TimeDiffMilli(DateTime StartTime, DateTime EndTime)
        {
            // A start later than the end gives a negative result.
            TimeSpan ts = new TimeSpan(EndTime.Ticks - StartTime.Ticks);
            // The cast drops fractions of a millisecond.
            return (Int64)ts.TotalMilliseconds;
        }

        /// <summary>
        /// 计算时间差(以毫秒返回)
        /// </summary>
        /// <param name="StartTime">开始时间</param>
        /// <returns>返回时间差,单位：毫秒</returns>
        public static Int64 TimeDiffMilli(DateTime StartTime)
        {
            return TimeDiffMilli(StartTime, DateTime.Now);
        }

        /// <summary>
        /// 获取系统时间戳
        /// </summary>
        /// <returns>时间戳</returns>
        public static long Timestamp()
        {
            DateTime Stamptime = new DateTime(1970, 1, 1);
            // A tick is 100 ns, so dividing by TicksPerMillisecond (10000) gives milliseconds
            // since the Unix epoch, measured from UtcNow.
            return (DateTime.UtcNow.Ticks - Stamptime.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// 获取系统时间戳(文本)
        /// </summary>
        /// <returns>时间戳</returns>
        public static string TimestampStr()
        {
            return Timestamp().ToString();
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns>网络时间</returns>
        public static DateTime GetServerTime()
        {
            string TmpVal = NetWork.GetUrlText(@"http://www.softhost.example/validate/servertime.asp?time=" + Time.TimestampStr());
            // An empty or failed reply gives DateTime.MinValue. Text that is not a date makes
            // Convert.ToDateTime throw a FormatException to the caller.
            if (string.IsNullOrEmpty(TmpVal)) return DateTime.MinValue;
            return Convert.ToDateTime(TmpVal);
        }

        /// <summary>
        /// 替代Thread.Sleep()
        /// </summary>
        /// <param name="LongTime">毫秒</param>
        public static void Sleep(int LongTime, bool IsThread)
        {
            Int64 StartTimestamp = Timestamp();
            // Elapsed time is checked about every 20 ms, so the wait can run roughly 20 ms past
            // LongTime. A LongTime of zero or less returns at once.
            while (Timestamp() - StartTimestamp < LongTime)
            {
                // With IsThread false, DoEvents processes pending window messages on each pass so
                // a UI thread keeps responding; with true the loop only sleeps.
                if(!IsThread)
                    System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
