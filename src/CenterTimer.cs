/*
 * Keeps one static list of Timer objects and ticks each of them every frame from a persistent
 * Unity component.
 */
using System.Collections.Generic;
using UnityEngine;

public class CenterTimer : MonoBehaviour
{
    //计时器列表
    static List<Timer> timers = new List<Timer>();

    void Awake()
    {
        // Survives scene loads so registered timers keep ticking.
        DontDestroyOnLoad(this);
    }

    //添加计时器
    public static void AddTimer(Timer timer)
    {
        timers.Add(timer);
    }

    //移除计时器
    public static void RemoveTimer(Timer timer)
    {
        timers.Remove(timer);
    }

    void Update()
    {
        for (int i = 0; i < timers.Count; ++i)
        {
            timers[i].Update();
        }
    }
}
