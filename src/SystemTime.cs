/*
 * Converts between integer seconds and DateTime, counted from 1970-01-01 shifted to local time.
 */
using System;

public static class SystemTime
{
    public static readonly DateTime UtcTime = new DateTime(1970, 1, 1);
    public static DateTime ToDateTime(int time)
    {
        DateTime start = UtcTime.ToLocalTime();//指格林威治时间
        // Appending seven zeros multiplies by 10^7 ticks per second, so 60 gives one minute.
        TimeSpan tt = new TimeSpan(long.Parse(time + "0000000"));//外加上你要转换的时间
        return start.Add(tt);//然后变为正常时间格式。
    }

    public static int Timestamp(this DateTime time)
    {
        DateTime start = UtcTime.ToLocalTime();
        return (int)(time - start).TotalSeconds;
    }

    public static string GetRandomNow()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmss");
    }

    public static DateTime GetLocalTime()
    {
        return DateTime.Now;
    }
}
