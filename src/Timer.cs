using System;
using UnityEngine;

/// <summary>
/// 倒计时器：Start 后登记到 CenterTimer，由它每帧调用 Update；计时到了调用 OnCallBack。
/// isLoop 为 false（new Timer(t) 也是）时只回调一次，之后停止并从 CenterTimer 移除，
/// 可以再次 Start（UILoadingCircle 重复使用同一个）；为 true 时每隔 time 秒回调一次，直到 Cancel。
/// Start 对正在计时的计时器重新从头计时。
/// </summary>
public class Timer
{
    public Action OnCallBack;

    private float m_time;
    private bool m_isLoop;
    private float m_endTime;
    private bool m_isRunning;

    public Timer(float time) : this(time, false)
    {
    }

    public Timer(float time, bool isLoop)
    {
        m_time = time;
        m_isLoop = isLoop;
    }

    public void Start()
    {
        // 按到期时刻计算，某帧少调用一次 Update 也不会把时间拖长
        m_endTime = Time.time + m_time;
        if (!m_isRunning)
        {
            m_isRunning = true;
            CenterTimer.AddTimer(this);
        }
    }

    public void Cancel()
    {
        if (m_isRunning)
        {
            m_isRunning = false;
            CenterTimer.RemoveTimer(this);
        }
    }

    public void Update()
    {
        if (!m_isRunning || Time.time < m_endTime)
        {
            return;
        }

        if (m_isLoop)
        {
            m_endTime += m_time;
        }
        else
        {
            Cancel();
        }

        if (OnCallBack != null)
        {
            OnCallBack();
        }
    }
}
