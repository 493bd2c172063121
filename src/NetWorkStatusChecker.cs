/*
 * Monitors the health of one socket connection in a Unity client. The caller drives Update(dt)
 * each frame: it polls device reachability every m_intervalTime seconds and, once connected,
 * alternates between sending a heartbeat through the registered SendHeart handlers and checking
 * that a reply came back. Replies feed a weighted lag estimate. Enough consecutive misses close
 * the current session in a history, and that history decides between broadcasting netUnusable and
 * starting a silent reconnect through the registered SilenceReconnect handlers. OnReconnectResult
 * retries failed silent reconnects with growing delays, and nothing runs until StartCheck.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

public sealed class NetWorkStatusChecker
{
    /// <summary>
    /// Passed with every Messenger broadcast so listeners can tell which connection an event
    /// belongs to.
    /// </summary>
    int m_socketID = 0;
    /// <summary>
    /// One connected session measured on the internal clock; GetWorkedTime is meaningful only after
    /// OnLostConnection has stamped m_disConnectedTime.
    /// </summary>
    public class NetworkWorkTime
    {
        public float m_connectedTime;
        public float m_disConnectedTime;

        public float GetWorkedTime()
        {
            return this.m_disConnectedTime - this.m_connectedTime;
        }
    }

    /// <summary>
    /// Session history with one entry per successful reconnect; judgeNetWorkTime reads the newest
    /// three.
    /// </summary>
    private List<NetworkWorkTime> m_netWorkTimeList;

    private enum CheckStatus
    {
        Start,
        Pause,
        Stop
    }
    private CheckStatus m_checkStatus = CheckStatus.Stop;
    private string id;
    private NetWorkStatusCheckerConfigs m_configs;
    private float m_currentReconnectInterval = 0;
    NetworkReachability lastNetwrokType;
    private int m_continueMissCount = 0;
    private int m_totalSendHeartCount = 0;
    private int m_totalReceiveHeartCount = 0;
    private int m_totalMissCount = 0;
    private float m_lastSendHeartTime = 0;
    private float m_lastReciveHeartTime = 0;
    /// <summary>
    /// Seconds summed from the dt given to Update, advancing only while checking is started;
    /// heartbeat stamps, lag and session lengths are all measured on it.
    /// </summary>
    private float m_currentTime = 0;
    private Timer m_updateTimer = null;
    private Timer m_heartBeatTimer = null;
    /// <summary>
    /// Accumulators for the status poll and the heartbeat tick; Update subtracts the interval
    /// instead of zeroing them, so leftover time carries into the next tick.
    /// </summary>
    private float m_currentUpdateTime = 0;
    private float m_currentHeartBeatTime = 0;

    private Timer m_reconnectTimer = null;

    private int m_repeatSilenceConnectFailTime = 0;
    private bool m_heartBeatStarted = false;

    /// <summary>
    /// Timing values are seconds on the m_currentTime clock; m_heartBeatMissThreshold and
    /// m_silenceReconnectTime are counts.
    /// </summary>
    public class NetWorkStatusCheckerConfigs
    {
        public float m_heartBeatInterval = 5; //心跳间隔时间

        public int m_heartBeatMissThreshold = 2; //心跳丢失几次以为断线
        public float m_intervalTime = 1;    //检测心跳时间

        public float m_reconnectInvervalMin = 3; //最小重连时间
        public float m_reconnectIntervalMax = 20;    //最大重连时间
        public float m_reconnectIntervalAddPerTime = 5; //连接失败后每次重连时间叠加的值

        public uint m_silenceReconnectTime = 3;    //静默重连次数

        public float m_networkUnusableThreshold = 60;    //网络不可用，如果满三次断线间隔小于此时间为网络不可用
        public float m_networkUnstableThreshold = 300; //网络不稳定，如果满三次断线间隔小于此时间为网络不稳定(暂不用)
        public float m_networkBackToNormalThreshold = 300; //网络恢复正常，接下来此时间内不再掉线，退出从零开始记断线时间(暂不用)
    }

    public NetWorkStatusChecker(int socketID, NetWorkStatusCheckerConfigs configs)
    {
        this.m_socketID = socketID;
        this.m_configs = configs;
        m_netWorkTimeList = new List<NetworkWorkTime>();
    }

    /// <summary>
    /// Settings are read at the point of use, so a swap applies from the next Update without
    /// resetting history or counters.
    /// </summary>
    public void Init(NetWorkStatusCheckerConfigs configs)
    {
        this.m_configs = configs;
    }

    /// <summary>
    /// These read Unity's reachability on every access and cache nothing.
    /// </summary>
    public static bool NotReachable
    {
        get { return Application.internetReachability == NetworkReachability.NotReachable; }
    }

    public static bool CarrierDataNet
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; }
    }

    public static bool WifiNet
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    /// <summary>
    /// Stays 0.033 until the first heartbeat reply, then holds the weighted value from UpdateLag.
    /// </summary>
    public float GetCurrentNetLag()
    {
        return m_currentNetlag;
    }

    /// <summary>
    /// Linear backoff clamped to [min, max]: with defaults, attempt 1 gives 3, attempt 2 gives 8,
    /// attempt 3 gives 13, and attempt 5 would give 23 but is capped at 20; a count of 0 or less
    /// yields the minimum.
    /// </summary>
    private float CalcReConnectInverval(int reconnectionCount)
    {
        float interval = m_configs.m_reconnectInvervalMin + (reconnectionCount - 1) * m_configs.m_reconnectIntervalAddPerTime;
        interval = Mathf.Max(interval, m_configs.m_reconnectInvervalMin);
        interval = Mathf.Min(interval, m_configs.m_reconnectIntervalMax);
        return interval;
    }

    /// <summary>
    /// 发送广播指定socketID
    /// </summary>
    private void UpdateNetStatus()
    {
        // Each branch refreshes the cached type before broadcasting, so a transition is reported
        // once. On non-mobile platforms a switch between two reachable types leaves the cache
        // unchanged and sends nothing.
        if (lastNetwrokType == NetworkReachability.NotReachable && !NotReachable)
        {
            UpdateLastNetType();
            UnityEngine.Debug.Log("UpdateNetStatus()" + "NetworkEvents.reachableNet");
            Messenger.Broadcast(NetworkEvents.reachableNet, m_socketID);
        }
        else if (lastNetwrokType != NetworkReachability.NotReachable && NotReachable)
        {
            UpdateLastNetType();
            UnityEngine.Debug.Log("UpdateNetStatus()" + "NetworkEvents.notReachableNet");
            Messenger.Broadcast(NetworkEvents.notReachableNet, m_socketID);
        }
        else if (NotReachable == false && lastNetwrokType != Application.internetReachability && Application.isMobilePlatform)
        {
            UpdateLastNetType();
            UnityEngine.Debug.Log("UpdateNetStatus()" + "NetworkEvents.netTypeChange" + Application.internetReachability.ToString());
            Messenger.Broadcast(NetworkEvents.netTypeChange, Application.internetReachability, m_socketID);
        }
    }

    private float m_currentNetlag = 0.033f;
    private List<float> m_lagList = new List<float>(5);
    private void UpdateLag()
    {
        int len = m_lagList.Count;
        if (len >= 3)
        {
            // Newest delays weigh most: 0.1, 0.2, 0.3 give 0.01 + 0.06 + 0.18 = 0.25.
            m_currentNetlag = m_lagList[len - 3] * 0.1f + m_lagList[len - 2] * 0.3f + m_lagList[len - 1] * 0.6f;
        }
        else if (len >= 2)
        {
            m_currentNetlag = m_lagList[len - 2] * 0.3f + m_lagList[len - 1] * 0.7f;
        }
        else if (len >= 1)
        {
            m_currentNetlag = m_lagList[0];
        }
    }

    /// <summary>
    /// Shaped as a System.Timers Elapsed handler; unlike Update(float) it polls whatever the check
    /// status is.
    /// </summary>
    public void Update(object source, System.Timers.ElapsedEventArgs e)
    {
        UpdateNetStatus();
    }

    public void Update(float dt)
    {
        // Neither the clock nor any tick advances before StartCheck.
        if (m_checkStatus != CheckStatus.Start)
        {
            return;
        }
        m_currentTime += dt;
        m_currentUpdateTime += dt;
        if (m_currentUpdateTime >= m_configs.m_intervalTime)
        {
            UpdateNetStatus();
            m_currentUpdateTime -= m_configs.m_intervalTime;
        }
        if (m_heartBeatStarted)
        {
            m_currentHeartBeatTime += dt;
            if (m_currentHeartBeatTime >= m_configs.m_heartBeatInterval)
            {
                // Only one heartbeat is outstanding at a time. Right after a reset the two stamps
                // are equal, so the first tick sends. After that, each tick without a reply counts
                // a miss instead of sending again. With defaults, a heartbeat sent at t is missed
                // at t+5 and at t+10, which reaches the threshold of 2.
                if (m_lastReciveHeartTime < m_lastSendHeartTime)
                {
                    UpdateNetStatus();
                    OnMissHeart();
                }
                else
                {
                    DoSendHeartProto();
                }
                m_currentHeartBeatTime -= m_configs.m_heartBeatInterval;
            }
        }
    }

    /// <summary>
    /// A one-off poll for callers that don't drive Update, ignored unless checking is started.
    /// </summary>
    public void UpdateChecker()
    {
        if (m_checkStatus != CheckStatus.Start)
        {
            return;
        }
        UpdateNetStatus();
    }

    /// <summary>
    /// Closes the newest session. A session of 300 seconds or more wipes the whole history, so only
    /// a run of short sessions can reach the unusable verdict.
    /// </summary>
    private void OnLostConnection()
    {
        m_continueMissCount = 0;
        if (m_netWorkTimeList != null && m_netWorkTimeList.Count > 0)
        {
            m_netWorkTimeList[m_netWorkTimeList.Count - 1].m_disConnectedTime = m_currentTime;
            if (m_netWorkTimeList[m_netWorkTimeList.Count - 1].GetWorkedTime() >= 300)
            {
                m_netWorkTimeList.Clear();
            }
        }
    }

    /// <summary>
    /// Starts heartbeats only; unlike a successful reconnect, it adds no session entry.
    /// </summary>
    public void OnConnectSuccess()
    {
        StartSendHeart();
    }

    /// <summary>
    /// Failures count only during a silent reconnect. Each one schedules DoSilenceReconnect after
    /// 3, 8, then 13 seconds with defaults. The failure after m_silenceReconnectTime retries resets
    /// the state and broadcasts slienceConnectFail.
    /// </summary>
    public void OnReconnectResult(bool success)
    {
        if (success)
        {
            OnConnectSuccess();
            // Opens a session; its end is stamped by the next OnLostConnection.
            NetworkWorkTime time = new NetworkWorkTime();
            time.m_connectedTime = m_currentTime;
            m_netWorkTimeList.Add(time);
            m_repeatSilenceConnectFailTime = 0;
            m_isSlienceReconnect = false;
        }
        else
        {
            if (m_isSlienceReconnect == true)
            {
                m_repeatSilenceConnectFailTime++;
                if (m_repeatSilenceConnectFailTime <= m_configs.m_silenceReconnectTime)
                {
                    m_currentReconnectInterval = CalcReConnectInverval(m_repeatSilenceConnectFailTime);
                    Debug.Log(string.Format("start to reconect time:{0}", m_currentReconnectInterval));
                    m_reconnectTimer = new Timer(m_currentReconnectInterval);
                    m_reconnectTimer.OnCallBack += DoSilenceReconnect;
                    m_reconnectTimer.Start();
                }
                else
                {
                    m_isSlienceReconnect = false;
                    m_repeatSilenceConnectFailTime = 0;
                    Messenger.Broadcast(NetworkEvents.slienceConnectFail, m_socketID);
                }
            }
        }
    }

    Action SendHeart;

    void StartSendHeart()
    {
        // The reset must run first, because ResetHeartBeatData clears m_heartBeatStarted.
        ResetHeartBeatData();
        m_heartBeatStarted = true;
    }

    public void AddSendHeartAction(System.Action sendHeart)
    {
        SendHeart += sendHeart;
    }

    public void RemoveSendHeartAction(System.Action sendHeart)
    {
        SendHeart -= sendHeart;
    }

    void DoSendHeartProto()
    {
        // With no handler nothing is stamped, so the next tick tries to send again rather than
        // counting a miss.
        if (SendHeart != null)
        {
            m_lastSendHeartTime = m_currentTime;
            SendHeart();
        }
    }

    public void OnReceiveHeartProto(float delay)
    {
        // The list keeps the five newest delays. Any reply clears the miss streak, and making the
        // receive stamp current lets the next tick send.
        m_lastReciveHeartTime = m_currentTime;
        if (m_lagList.Count >= 5)
        {
            m_lagList.RemoveAt(0);
        }
        m_lagList.Add(delay);
        UpdateLag();
        m_continueMissCount = 0;
        ++m_totalReceiveHeartCount;
    }

    public void OnReceiveHeartProto()
    {
        // Delay is the time since the last send on the internal clock, so it is only as fine as
        // the dt steps.
        float delay = m_currentTime - m_lastSendHeartTime;
        m_lastReciveHeartTime = m_currentTime;
        if (m_lagList.Count >= 5)
        {
            m_lagList.RemoveAt(0);
        }
        m_lagList.Add(delay);
        UpdateLag();
        m_continueMissCount = 0;
        ++m_totalReceiveHeartCount;
    }

    void OnMissHeart()
    {
        ++m_continueMissCount;
        ++m_totalMissCount;
        // The miss is judged first, which may start a reconnect, and only then is NetworkManager
        // notified.
        JudgeMissCount();
        NetworkManager.Instance.MissHeart();
    }

    float GetConnectionTimeSum()
    {
        int count = m_netWorkTimeList.Count;
        // Sums up to the three newest sessions, the newest of which OnLostConnection has just
        // closed.
        int start = System.Math.Max(count - 3, 0);
        float connectionTimeSum = 0;
        for (int i = count - 1; i >= start; i--)
        {
            connectionTimeSum += m_netWorkTimeList[i].GetWorkedTime();
        }
        return connectionTimeSum;
    }

    void JudgeMissCount()
    {
        // With the default threshold of 2, the second consecutive miss counts as a lost
        // connection.
        if (m_continueMissCount >= m_configs.m_heartBeatMissThreshold)
        {
            OnLostConnection();
            judgeNetWorkTime();
        }
    }

    void judgeNetWorkTime()
    {
        // At least four sessions are needed, so early losses, or losses right after the history
        // was wiped, go straight to TrySilenceReconnect.
        if (m_netWorkTimeList.Count > 3)
        {
            // Three short sessions totalling at most the unusable threshold (60s by default) mean
            // no automatic retry, only a netUnusable broadcast. A sum above the unstable threshold
            // is a normal loss and gets a silent reconnect.
            if (GetConnectionTimeSum() <= m_configs.m_networkUnusableThreshold)
            {
                Messenger.Broadcast(NetworkEvents.netUnusable, m_socketID);
            }
            else if (GetConnectionTimeSum() <= m_configs.m_networkUnstableThreshold)
            {
                TrySilenceReconnect();
                Messenger.Broadcast(NetworkEvents.netUnstable, m_socketID);
            }
            else
            {
                TrySilenceReconnect();
            }
        }
        else
        {
            TrySilenceReconnect();
        }
    }

    /// <summary>
    /// Same path as exceeding the miss threshold, for a socket that closed outright.
    /// </summary>
    public void OnSocketClose()
    {
        OnLostConnection();
        judgeNetWorkTime();
    }

    Action SilenceReconnect;

    public void AddSilenceReconenct(System.Action silenceReconenct)
    {
        SilenceReconnect += silenceReconenct;
    }

    void TrySilenceReconnect()
    {
        // With no network it only broadcasts notReachableNet and schedules no retry.
        if (NotReachable)
        {
            Messenger.Broadcast(NetworkEvents.notReachableNet, m_socketID);
        }
        else
        {
            DoSilenceReconnect();
        }
    }

    bool m_isSlienceReconnect = false;
    void DoSilenceReconnect()
    {
        // Heartbeats stop so that no misses pile up while reconnecting. The silent flag is set
        // only if a handler ran, and OnReconnectResult ignores failures without it.
        StopHeartBeat();
        if (SilenceReconnect != null)
        {
            SilenceReconnect();
            m_isSlienceReconnect = true;
        }
    }

    void JudgeReConnection()
    {
    }

    private void Reset()
    {

    }

    void ResetHeartBeatData()
    {
        m_totalReceiveHeartCount = 0;
        m_totalMissCount = 0;
        m_continueMissCount = 0;
        m_currentHeartBeatTime = 0;
        m_heartBeatStarted = false;

        m_lastSendHeartTime = m_lastSendHeartTime = 0;
    }
    public void StartCheck()
    {
        // Caching first makes the first poll compare against the current state rather than the
        // enum's default NotReachable, which would report a spurious reachableNet.
        UpdateLastNetType();
        m_checkStatus = CheckStatus.Start;
    }

    public void StopCheck()
    {
        // The clock and heartbeat state are frozen, not cleared; after a restart the next poll
        // waits a full interval.
        m_checkStatus = CheckStatus.Stop;
        m_currentUpdateTime = 0;
    }

    public void StopHeartBeat()
    {
        m_heartBeatStarted = false;
        m_currentHeartBeatTime = 0;
        ResetHeartBeatData();
    }

    void UpdateLastNetType()
    {
        lastNetwrokType = Application.internetReachability;
    }

    public void Dispose()
    {
        StopCheck();
        StopHeartBeat();
        // Cancelling the pending timer keeps a scheduled DoSilenceReconnect from running after
        // disposal.
        if (m_reconnectTimer != null)
        {
            m_reconnectTimer.Cancel();
        }
    }
}

/// <summary>
/// Message keys for Messenger; senders and listeners must use the same strings.
/// </summary>
public sealed class NetworkEvents
{
    public const string notReachableNet = "network.notReachable";
    public const string reachableNet = "network.reachable";
    public const string netTypeChange = "network.change";
    public const string netnotWifi = "network.netnotWifi";
    public const string showLostConnection = "network.showLostConnection";
    public const string netUnusable = "network.netUnusable";
    public const string netUnstable = "network.netUnstable";
    public const string slienceConnectFail = "network.slienceConnectFail";
}
