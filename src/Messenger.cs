/*
 * Keeps, per event name, a list of handlers whose signatures may differ, guarded by one lock. Add
 * and Remove go through shared helpers, and Broadcast copies the list under the lock and then
 * calls the handlers outside it. A handler is called only when its exact Action shape matches the
 * Broadcast overload used, so each pairing of a name with arguments acts as its own channel.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 全局消息中心：按消息名登记监听，Broadcast 时依次调用。
/// 没有监听的消息广播后什么也不发生；移除未登记的监听也不出错。
/// 同一消息名会以不同参数广播（如 network.notReachable：NetworkMonitor 不带参数，
/// NetWorkStatusChecker 带 socketID），每个监听只收到与自己参数相同的广播。
/// 广播时先取监听的副本，监听在回调里增删监听不影响本次广播。
/// </summary>
public static class Messenger
{
    /// <summary>
    /// One list per name can hold Action and Action&lt;T, U&gt; handlers side by side.
    /// </summary>
    private static readonly Dictionary<string, List<Delegate>> m_eventTable = new Dictionary<string, List<Delegate>>();
    /// <summary>
    /// The lock covers only the table; callbacks run on the broadcasting thread with the lock
    /// released, so they may add or remove listeners.
    /// </summary>
    private static readonly object m_locker = new object();

    public static void AddListener(string eventType, Action handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T, U>(string eventType, Action<T, U> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        foreach (Delegate d in GetListeners(eventType))
        {
            // A handler with a different parameter list is skipped silently. Example: an
            // Action<int, int> handler on UPDATE_EXTRACT receives Broadcast<int, int> but not the
            // no-argument Broadcast.
            Action callback = d as Action;
            if (callback != null)
            {
                // An exception thrown here ends the rest of this broadcast, since nothing catches
                // it.
                callback();
            }
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        foreach (Delegate d in GetListeners(eventType))
        {
            Action<T> callback = d as Action<T>;
            if (callback != null)
            {
                callback(arg1);
            }
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        foreach (Delegate d in GetListeners(eventType))
        {
            Action<T, U> callback = d as Action<T, U>;
            if (callback != null)
            {
                callback(arg1, arg2);
            }
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        foreach (Delegate d in GetListeners(eventType))
        {
            Action<T, U, V> callback = d as Action<T, U, V>;
            if (callback != null)
            {
                callback(arg1, arg2, arg3);
            }
        }
    }

    private static void OnListenerAdding(string eventType, Delegate handler)
    {
        // A null name or handler is ignored without error.
        if (eventType == null || handler == null)
        {
            return;
        }
        lock (m_locker)
        {
            List<Delegate> list;
            if (!m_eventTable.TryGetValue(eventType, out list))
            {
                list = new List<Delegate>();
                m_eventTable.Add(eventType, list);
            }
            // Duplicates are kept, so a handler added twice runs twice per broadcast until it has
            // been removed twice.
            list.Add(handler);
        }
    }

    private static void OnListenerRemoving(string eventType, Delegate handler)
    {
        if (eventType == null || handler == null)
        {
            return;
        }
        lock (m_locker)
        {
            List<Delegate> list;
            if (m_eventTable.TryGetValue(eventType, out list))
            {
                //与委托的 -= 一样，移除最后登记的那一个
                int index = list.LastIndexOf(handler);
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }
                // Empty lists are dropped so that the table keeps no names without listeners.
                if (list.Count == 0)
                {
                    m_eventTable.Remove(eventType);
                }
            }
        }
    }

    private static Delegate[] GetListeners(string eventType)
    {
        lock (m_locker)
        {
            List<Delegate> list;
            if (eventType != null && m_eventTable.TryGetValue(eventType, out list))
            {
                // Returning a copy lets the caller iterate while handlers change the real list.
                return list.ToArray();
            }
            return new Delegate[0];
        }
    }
}
