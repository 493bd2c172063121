/*
 * Collects messages and socket status events added from other threads and delivers them when Route
 * is called, to handlers registered per command id. Messages sit in a reusable list of
 * UnroutedMessage slots tracked by m_msgSize and m_msgIndex, and one lock guards both lists.
 * Status events pass through AnalyzeStatus, which counts successful connects to tell a first
 * connect from a reconnect. It reports the result to the NetWorkStatusChecker before statusNotice
 * is invoked.
 */
using System.Collections.Generic;
using UnityEngine;
using synevan;

public class UnroutedMessage
{
    public uint cmdId;
    public object message;
}

public class MessageRouter
{
    /// <summary>
    /// Static, so every MessageRouter instance shares this one lock: routing on one router blocks
    /// AddMessage and AddStatus on all the others.
    /// </summary>
    private static readonly object m_syncobj = new object();

    protected int m_msgSize;

    /// <summary>
    /// m_msgSize counts queued slots and m_msgIndex is the next slot Route executes; both drop back
    /// to zero after each batch.
    /// </summary>
    protected int m_msgIndex;

    private int m_id;

    public System.Action<string, int, string> statusNotice;

    private int m_connectCount = 0;

    private NetWorkStatusChecker m_netStatusChecker;

    protected Dictionary<uint, NetworkManager.NetworkMessageHandle> m_dicMsgHandle = new Dictionary<uint, NetworkManager.NetworkMessageHandle>();

    /// <summary>
    /// 收到的消息列表
    /// </summary>
    protected List<UnroutedMessage> m_listMsg = new List<UnroutedMessage>();

    /// <summary>
    /// 状态列表
    /// </summary>
    protected List<TcpStatus> m_statusList = new List<TcpStatus>();

    public int id
    {
        get { return m_id; }
        set { m_id = value; }
    }

    public NetWorkStatusChecker NetWorkStatusChecker
    {
        set { m_netStatusChecker = value; }
    }

    /// <summary>
    /// 注册消息处理函数
    /// </summary>
    /// <param name="cmdId">消息命令ID</param>
    /// <param name="handle">消息处理回调</param>
    public void AddMessageCallBack(uint cmdId, NetworkManager.NetworkMessageHandle handle)
    {
        var dic = m_dicMsgHandle;
        NetworkManager.NetworkMessageHandle h;
        if (!dic.TryGetValue(cmdId, out h))
        {
            // The first handler is stored as a clone, and later ones are combined into the
            // multicast delegate, so registering the same handler twice makes it run twice.
            dic.Add(cmdId, handle.Clone() as NetworkManager.NetworkMessageHandle);
        }
        else
        {
            dic[cmdId] += handle;
        }
    }

    /// <summary>
    /// 注销消息处理回调
    /// </summary>
    /// <param name="cmdId">消息命令ID</param>
    /// <param name="handle">消息处理回调</param>
    public void RemoveMessageCallback(uint cmdId, NetworkManager.NetworkMessageHandle handle)
    {
        var dic = m_dicMsgHandle;
        NetworkManager.NetworkMessageHandle _handle;
        if (dic.TryGetValue(cmdId, out _handle))
        {
            // Delegate subtraction removes the last matching occurrence, and the key is dropped
            // once no handler remains, so Execute then finds nothing for it.
            dic[cmdId] -= handle;
            if (dic[cmdId] == null)
            {
                dic.Remove(cmdId);
            }
        }
    }

    /// <summary>
    /// 注册消息处理函数
    /// </summary>
    /// <param name="cmdId">消息命令ID</param>
    /// <param name="message">消息对象</param>
    public void AddMessage(uint cmdId, object message)
    {
        lock (m_syncobj)
        {
            m_msgSize++;
            UnroutedMessage msgUnsed = null;
            // Slots are reused, so the list grows only when more messages are pending than ever
            // before; after a batch of five is routed, the next AddMessage refills slot 0.
            if (m_listMsg.Count < m_msgSize)
            {
                m_listMsg.Add(msgUnsed = new UnroutedMessage());
            }
            else
            {
                int index = m_msgSize - 1;
                msgUnsed = m_listMsg[index];
            }

            msgUnsed.cmdId = cmdId;
            msgUnsed.message = message;
        }
    }

    /// <summary>
    /// 执行消息
    /// </summary>
    public void Route()
    {
        if (m_msgSize > m_msgIndex)
        {
            lock (m_syncobj)
            {
                while (m_msgSize > m_msgIndex)
                {
                    UnroutedMessage msg = m_listMsg[m_msgIndex++];
                    try
                    {
                        // Handlers run while the lock is held, so AddMessage callers wait until
                        // the whole batch finishes; an exception from one handler is logged and
                        // the rest still run.
                        Execute(msg.cmdId, msg.message);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                        Debug.LogError(string.Format("Route Execute error cmdid:{0:X} ", msg.cmdId));
                    }
                    // Clears the reference so a reused slot does not keep an old message alive.
                    msg.message = null;
                }
                m_msgSize = 0;
                m_msgIndex = 0;
            }
        }
        // The lock covers the whole if block below; AnalyzeStatus runs inside the try, so an
        // unassigned checker or statusNotice gets logged rather than propagated.
        lock (m_syncobj) // 状态由 socket 线程加入
        if (m_statusList.Count > 0)
        {
            for (int i = 0; i < m_statusList.Count; i++)
            {
                TcpStatus status = m_statusList[i];
                try
                {
                    statusNotice(AnalyzeStatus(status.type), status.id, status.info);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            m_statusList.Clear();
        }
    }

    /// <summary>
    /// 执行消息
    /// </summary>
    /// <param name="cmdId"></param>
    /// <param name="message"></param>
    protected void Execute(uint cmdId, object message)
    {
        NetworkManager.NetworkMessageHandle h = null;
        m_dicMsgHandle.TryGetValue(cmdId, out h);
        if (h != null)
        {
            if (message is MessageData)
            {
                var body = ((MessageData)message).body;
                // Each handler gets the same body with Position reset to 0, so it reads from the
                // start whatever earlier handlers consumed.
                foreach (NetworkManager.NetworkMessageHandle handle in h.GetInvocationList())
                {
                    body.Position = 0;
                    handle(body);
                }
            }
            else
            {
                h(message);
            }
        }
    }

    public void AddStatus(string type, int id, string info)
    {
        TcpStatus status = new TcpStatus();
        status.id = id;
        status.type = type;
        status.info = info;
        lock (m_syncobj)
        m_statusList.Add(status);
    }

    /// <summary>
    /// Clears the connect count, pending statuses and handlers, but leaves queued messages and
    /// their counters as they are.
    /// </summary>
    public void Reset()
    {
        m_connectCount = 0;
        m_statusList.Clear();
        m_dicMsgHandle.Clear();
    }

    /// <summary>
    /// The first EVENT_OK reports OnConnectSuccess; a second or later one reports a successful
    /// reconnect and is renamed "TcpSocketEvent.ReConnectOk" for statusNotice. Fail, timeout or
    /// error after at least one success reports a failed reconnect.
    /// </summary>
    private string AnalyzeStatus(string type)
    {
        if (type == TcpSocket.EVENT_OK)
        {
            m_connectCount++;
            if (m_connectCount > 1)
            {
                m_netStatusChecker.OnReconnectResult(true);
                type = "TcpSocketEvent.ReConnectOk";
            }
            else
            {
                m_netStatusChecker.OnConnectSuccess();
            }
        }
        if (type == TcpSocket.EVENT_CONNECTED_FAIL && m_connectCount > 0)
        {
            m_netStatusChecker.OnReconnectResult(false);
        }
        if (type == TcpSocket.EVENT_CONNECTED_TIMEOUT && m_connectCount > 0)
        {
            m_netStatusChecker.OnReconnectResult(false);
        }
        if (type == TcpSocket.EVENT_ERROR && m_connectCount > 0)
        {
            m_netStatusChecker.OnReconnectResult(false);
        }
        Debug.Log(string.Format("MessageRouter AnalyzeStatus type:{0}", type));
        return type;
    }
}
