/*
 * Measures the time and the managed-memory change between BeginWatch and EndWatch calls that share
 * a key, and logs them. It is active only in debug builds while enable is set. Each key maps to
 * one reused Stopwatch, and a second map holds the GC total sampled at Begin, keyed by that
 * Stopwatch. The Enum overloads use the enum's name as the key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Profiling;

public class ProfilerTool
{
    public static bool enable = true;

    public static bool CanWatch
    {
        get
        {
            return UnityEngine.Debug.isDebugBuild && enable;
        }
    }

    static Dictionary<string, Stopwatch> dicWatch = null;
    static Dictionary<Stopwatch, long> dicWatchMems = null;

    public static void BeginWatch(Enum emKey)
    {
        if (!CanWatch) return;
        ProfilerTool.BeginWatch(emKey.ToString());
    }

    public static void EndWatch(Enum emKey)
    {
        if (!CanWatch) return;
        ProfilerTool.EndWatch(emKey.ToString(), null);
    }

    public static void BeginWatch(string key)
    {
        if (!CanWatch) return;
        if (dicWatch == null)
        {
            dicWatch = new Dictionary<string, Stopwatch>();
        }
        if (dicWatchMems == null)
        {
            dicWatchMems = new Dictionary<Stopwatch, long>();
        }
        Stopwatch sw;
        if (!dicWatch.TryGetValue(key, out sw))
        {
            Stopwatch newSw = new Stopwatch();
            dicWatch[key] = newSw;
            sw = newSw;
        }
        // Memory is sampled before Start, so the sampling call is not part of the timed span.
        dicWatchMems[sw] = GC.GetTotalMemory(false);
        // Reset clears time left over from an earlier use of the same key.
        sw.Reset();
        sw.Start();
    }

    public static void EndWatch(string key, string name = null)
    {
        if (!CanWatch) return;
        if (dicWatch == null)
        {
            dicWatch = new Dictionary<string, Stopwatch>();
        }
        if (dicWatchMems == null)
        {
            dicWatchMems = new Dictionary<Stopwatch, long>();
        }
        Stopwatch sw;
        if (!dicWatch.TryGetValue(key, out sw))
        {
            // EndWatch without an earlier BeginWatch for the key logs nothing.
            return;
        }
        long gcMem = 0;
        dicWatchMems.TryGetValue(sw, out gcMem);
        sw.Stop();
        double milliseconds = sw.Elapsed.TotalMilliseconds;
        // Example: 1234.5 ms logs as 1.2345s.
        decimal seconds = (decimal)milliseconds / 1000;
        string log = "[Watcher] {0}, Time: {1}s, MemDiff: {2}KB";
        // GetTotalMemory(false) forces no collection, so a collection between the two samples can
        // make the difference negative.
        long memDiff = GC.GetTotalMemory(false) - gcMem;
        // A non-empty name replaces the key in the log; integer division turns 1536000 bytes into
        // 1500KB.
        UnityEngine.Debug.Log(string.Format(log, string.IsNullOrEmpty(name) ? key : name, seconds, memDiff / 1024));
    }
}
