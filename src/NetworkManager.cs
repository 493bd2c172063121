/*
 * NetworkManager is a lazily created singleton that keeps, for each integer connectId, a socket, a
 * message router, a status checker and a heartbeat send action. CreateTcpSocket wires the router
 * and checker into a new TcpSocket. AddHeartHandle registers the reply handlers on the router and
 * a send action on the checker, whose Update(dt) fires it on its own schedule. Update must be
 * called every frame to route queued messages and advance the checkers. Channel 1 also tracks its
 * own heartbeat timing and broadcasts "NetWorkInfor" strings of the form type-delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using synevan.Interface;
using synevan;
using LuaInterface;

public class NetworkManager
{

    /// <summary>
    /// All four maps share the connectId key. GetRouter and GetNetWorkStatusChecker create routers
    /// and checkers on demand, so these can exist before a socket does.
    /// </summary>
    Dictionary<int, ITcpSocket> m_dicSocket;
    Dictionary<int, MessageRouter> m_dicRouter;
    Dictionary<int, NetWorkStatusChecker> m_dicNetCheker;
    Dictionary<int, Action> m_dicHeartHandle;

    static NetworkManager m_instance;
    
    private NetworkManager()
    {
        m_dicSocket = new Dictionary<int, ITcpSocket>();
        m_dicRouter = new Dictionary<int, MessageRouter>();
        m_dicNetCheker = new Dictionary<int, NetWorkStatusChecker>();
        m_dicHeartHandle = new Dictionary<int, System.Action>();
    }

    /// <summary>
    /// Built on first access; the private constructor keeps this the single instance.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new NetworkManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// The Lua callback receives every socket event as (type, id, info). If a connected socket
    /// already exists for connectId, nothing is replaced and only an error is logged.
    /// </summary>
    public void CreateTcpSocket(string host, int port, LuaFunction callback, int connectId)
    {
        ITcpSocket tcpSocket;
        // A socket that exists but is disconnected is torn down, checker included, so a new
        // connect starts with fresh state.
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        if (tcpSocket != null && !tcpSocket.Connected)
        {
            DeleteTcpSocket(connectId);
            tcpSocket = null;
        }
        if (tcpSocket == null)
        {
            NetWorkStatusChecker checker = GetNetWorkStatusChecker(connectId);
            MessageRouter router = GetRouter(connectId);
            // The router is reused per connectId, so queued messages from the previous socket are
            // cleared before it is bound to a new one.
            router.Reset();
            router.NetWorkStatusChecker = checker;
            tcpSocket = new TcpSocket(router, checker, (type, id, info) =>
            {
                callback.Call(type, id, info);
            }, connectId);
            tcpSocket.Connect(host, port);
            m_dicSocket[connectId] = tcpSocket;
        }
        else
        {
            Debug.LogError("tcpsocket is create type:" + connectId);
        }
    }

    /// <summary>
    /// Returns false for an unknown connectId as well as for a closed socket.
    /// </summary>
    public bool IsConnected(int connectId)
    {
        ITcpSocket tcpSocket;
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        return tcpSocket != null && tcpSocket.Connected;
    }

    public ITcpSocket GetTcpSocket(int connectId)
    {
        ITcpSocket tcpSocket;
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        return tcpSocket;
    }

    /// <summary>
    /// Disposing the checker stops its checks and heartbeats and cancels any pending
    /// silent-reconnect timer. The router and the stored heart action are left in place. The next
    /// GetNetWorkStatusChecker builds a fresh checker with default configs and no send action, so
    /// configs and heart handles must be applied again.
    /// </summary>
    public void DeleteTcpSocket(int connectId)
    {
        ITcpSocket tcpSocket;
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        if (tcpSocket != null)
        {
            tcpSocket.Close();
            m_dicSocket.Remove(connectId);
        }

        NetWorkStatusChecker checker;
        m_dicNetCheker.TryGetValue(connectId, out checker);
        if (checker != null)
        {
            checker.Dispose();
            m_dicNetCheker.Remove(connectId);
        }
    }


    public delegate void NetworkMessageHandle(object message);
    /// <summary>
    /// The router is created if it is missing, so callbacks can be registered before the socket
    /// exists.
    /// </summary>
    public void AddMessageCallBack(uint cmdId, NetworkMessageHandle handle, int connectId)
    {
        if (handle == null)
        {
            Debug.LogError(String.Format("cmdid:0x{0:x} connectedId:{1} AddMessageCallBack :NetworkMessageHandle is null", cmdId, connectId));
            return;
        }
        MessageRouter router = GetRouter(connectId);
        router.AddMessageCallBack(cmdId, handle);
    }



    public void RemoveMessageCallBack(uint cmdId, NetworkMessageHandle handle, int connectId)
    {
        if (handle == null)
        {
            Debug.LogError(String.Format("cmdid:0x{0:x} connectedId:{1} RemoveMessageCallBack :NetworkMessageHandle is null", cmdId, connectId));
            return;
        }
        MessageRouter router = GetRouter(connectId);
        router.RemoveMessageCallback(cmdId, handle);
    }

    /// <summary>
    /// If no socket exists yet, the reply handlers are skipped but the send action is still
    /// attached to the checker. Only the latest action per connectId is stored, and that is the one
    /// RemoveHeartHandle detaches.
    /// </summary>
    public void AddHeartHandle(int sendCmdId, uint reciveCmdId, int connectId)
    {
        ITcpSocket tcpSocket = GetTcpSocket(connectId);
        if (tcpSocket != null)
        {
            AddMessageCallBack(reciveCmdId, tcpSocket.HandleHeart, connectId);
        }
        // Channel 1 is the hall connection, which also feeds HandHallHeart lag reporting.
        if(connectId == 1 && tcpSocket != null)
        {
            AddMessageCallBack(reciveCmdId, tcpSocket.ReciverHallHeart, connectId);
        }
        NetWorkStatusChecker checker = GetNetWorkStatusChecker(connectId);
        // The action sends an empty body through Send(cmdId, connectId), so channel 1 heartbeats
        // also update the hall counters.
        Action action = () =>
        {
            this.Send(sendCmdId, connectId);
        };
        m_dicHeartHandle[connectId] = action;
        checker.AddSendHeartAction(action);
    }

    public void RemoveHeartHandle(int sendCmdId, uint reciveCmdId, int connectId)
    {
        ITcpSocket tcpSocket = GetTcpSocket(connectId); //至少应该要有socket
        if (tcpSocket != null)
        {
            RemoveMessageCallBack(reciveCmdId, tcpSocket.HandleHeart, connectId);
            if (connectId == 1)
            {
                RemoveMessageCallBack(reciveCmdId, tcpSocket.ReciverHallHeart, connectId);
            }
        }
        NetWorkStatusChecker checker = GetNetWorkStatusChecker(connectId);
        // Throws KeyNotFoundException if AddHeartHandle was never called for this connectId.
        Action action = m_dicHeartHandle[connectId];
        checker.RemoveSendHeartAction(action);
    }

    protected MessageRouter GetRouter(int connectId)
    {
        MessageRouter messageRouter;
        m_dicRouter.TryGetValue(connectId, out messageRouter);
        if (messageRouter == null)
        {
            messageRouter = new MessageRouter();
            messageRouter.id = connectId;
            m_dicRouter[connectId] = messageRouter;
        }
        return messageRouter;
    }

    public NetWorkStatusChecker GetNetWorkStatusChecker(int connectId)
    {
        NetWorkStatusChecker checker;
        m_dicNetCheker.TryGetValue(connectId, out checker);
        if (checker == null)
        {
            // Defaults are a 5s heartbeat interval, 2 consecutive misses to count as lost, and a
            // 1s reachability check.
            checker = new NetWorkStatusChecker(connectId, new NetWorkStatusChecker.NetWorkStatusCheckerConfigs());
            m_dicNetCheker[connectId] = checker;
        }
        return checker;
    }

    /// <summary>
    /// The whole config object is replaced. The checker is created with these configs if it does
    /// not exist yet.
    /// </summary>
    public void UpdataStatusCheckerConfigs(int connectId, NetWorkStatusChecker.NetWorkStatusCheckerConfigs configs)
    {
        NetWorkStatusChecker checker = GetNetWorkStatusChecker(connectId);
        checker.Init(configs);
    }

    public void Update(float dt)
    {
        // Messages are dispatched on the caller's thread during Update, before the checkers
        // advance their clocks.
        foreach (KeyValuePair<int, MessageRouter> pair in m_dicRouter)
        {
            pair.Value.Route();
        }
        foreach (var item in m_dicNetCheker)
        {
            // Checkers that are stopped or paused return at once, so their clocks and heartbeats
            // stay frozen.
            item.Value.Update(dt);
        }
    }

    /// <summary>
    /// Routers and heart actions stay registered, so message callbacks added earlier still apply to
    /// sockets created afterwards.
    /// </summary>
    public void Destory()
    {
        foreach (KeyValuePair<int, ITcpSocket> pair in m_dicSocket)
        {
            pair.Value.Close();
        }
        m_dicSocket.Clear();
        foreach (KeyValuePair<int, NetWorkStatusChecker> pair in m_dicNetCheker)
        {
            pair.Value.Dispose();
        }
        m_dicNetCheker.Clear();
    }

    /// <summary>
    /// A null message sends an empty body. Otherwise message.Length bytes are read out of the
    /// buffer first. Nothing is sent if the connectId has no socket.
    /// </summary>
    public void SendMessage(int cmdId, NetBuffer message, int connectId)
    {
        ITcpSocket tcpSocket;
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        if (tcpSocket != null)
        {
            byte[] body;
            if (message != null)
            {
                body = new byte[message.Length];
            }
            else
            {
                body = new byte[0];
            }
            if (message != null)
            {
                message.ReadBytes(body, 0, body.Length);
            }
            Send(cmdId, body, connectId);
        }
    }

    public void Send(int cmdId, byte[] body, int connectId)
    {
        ITcpSocket tcpSocket;
        m_dicSocket.TryGetValue(connectId, out tcpSocket);
        if (tcpSocket != null)
        {
            try
            {
                // The total length must fit in Int16; a longer body wraps and produces a wrong
                // header.
                Int16 sendMsgLength = (Int16)(body.Length + ClientHead.HeadLength);

                // The frame is the header followed directly by the body, sized to their combined
                // length.
                byte[] buffer = new byte[sendMsgLength];

                ClientHead clientHead = new ClientHead();
                clientHead.msgLength = sendMsgLength;
                // Only the low byte of cmdId goes on the wire.
                clientHead.cmdid = (byte)cmdId;
                // appid and version are fixed at 0 and 1 for every outgoing frame.
                clientHead.appid = 0;
                clientHead.version = 1;
                // The checksum is computed over the body only, never the header.
                clientHead.checkCode = (byte)BufferEncrypt.EncryptBuffer(body, 0, body.Length, BufferEncrypt.sendMap);

                Array.Copy(clientHead.ConvertToByte(), buffer, ClientHead.HeadLength);
                Array.Copy(body, 0, buffer, ClientHead.HeadLength, body.Length);
                if (Global.TCPLOGOPEN)
                {
                    Debug.Log(string.Format("c-------------------------------->s: cmdid:0x{0:X} Len:{1} socketID:{2}", clientHead.cmdid, sendMsgLength, tcpSocket.Id));
                }
                tcpSocket.Send(buffer);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Send error cmdid:{0:X} scketID:{1}", cmdId, connectId));
                Debug.LogException(e);
            }
            
        }
    }

    public float HallNetSendHeartTime = 0;
    /// <summary>
    /// This is the heartbeat path; the body is always empty.
    /// </summary>
    public void Send(int cmdId, int connectId)
    {
        if (connectId == 1)
        {
            HallNetSendHeartTime = Time.time;
            // Starts at -1, so the first send brings it to 0; a value above 1 means earlier
            // heartbeats have not been answered, and a lag of 500 is reported.
            HallHeartSendTimes ++;
            if (HallHeartSendTimes > 1)
            {
                string msg = new StringBuilder().Append(this.NetType).Append("-").Append(500).ToString();
                Messenger.Broadcast("NetWorkInfor", msg);
            }
        }
        Send(cmdId, new byte[0], connectId);
    }

    /// <summary>
    /// Trace for channel 1. A normal cycle goes from -1 to 0 on send and back to -1 on the reply.
    /// With two replies missing, the sends take it to 0, 1 and then 2, and the third send reports
    /// 500. A late reply then lowers it to 1, which is still above 0, so 500 is reported and the
    /// counter is set to 0.
    /// </summary>
    public int HallHeartSendTimes = -1;
    /// <summary>
    /// HandHallHeart sets this to 1 for carrier data and 2 for local area network. It starts at 1.
    /// </summary>
    public int NetType = 1;

    /// <summary>
    /// Called by any checker on a missed heartbeat, whatever its connectId. It reports 500 together
    /// with the current NetType.
    /// </summary>
    public void MissHeart()
    {
        string msg = new StringBuilder().Append(this.NetType).Append("-").Append(500).ToString();
        Messenger.Broadcast("NetWorkInfor", msg);
    }

    public float NetDelay = 0;
    public void HandHallHeart()
    {
        // If unanswered sends remain after this reply, the measured delay is not valid, so a fixed
        // 500 is reported and the counter is reset.
        HallHeartSendTimes --;
        if (HallHeartSendTimes > 0)
        {
            NetDelay = 500;
            HallHeartSendTimes = 0;
        }
        else
        {
            // Measured in Time.time seconds since the last channel 1 heartbeat send.
            NetDelay = Time.time - HallNetSendHeartTime;
        }
        // NetType keeps its previous value when the network is unreachable.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            NetType = 1;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            NetType = 2;
        }
        string msg = new StringBuilder().Append(this.NetType).Append("-").Append(NetDelay).ToString();
        Messenger.Broadcast("NetWorkInfor", msg);
    }

    /// <summary>
    /// Shows the loading circle with close blocked, then runs the reconnect sequence as a coroutine
    /// on ThreadManager.
    /// </summary>
    public void SimulateReConnect()
    {
        UITools.ShowLoading((int)UILoadType.LoadingCircle, "网络异常，重新链接中", true);
        ThreadManager.Instance.StartCoroutine(DoSimulateReconnet());    
    }

    /// <summary>
    /// Closes every socket, waits three seconds, calls ReConnect on each socket, then hides the
    /// loading circle one second later.
    /// </summary>
    IEnumerator DoSimulateReconnet()
    {
        foreach (KeyValuePair<int, ITcpSocket> pair in m_dicSocket)
        {
            pair.Value.Close();
        }
        yield return new WaitForSeconds(3);
        // Reconnects only sockets that are still in the dictionary after the three-second wait.
        foreach (KeyValuePair<int, ITcpSocket> pair in m_dicSocket)
        {
            pair.Value.ReConnect();
        }
        yield return new WaitForSeconds(1);
        UITools.HideLoading((int)UILoadType.LoadingCircle);
    }

    /// <summary>
    /// Decodes a hex string into raw bytes and feeds them to a fresh MessageCodec. It takes a
    /// single decoded message and passes its body to Lua when a callback is given.
    /// </summary>
    public void SimulateRecive(string buffstr, LuaFunction LuaCall)
    {
        MessageCodec codec = new MessageCodec();
        byte[] data = HexStrToBytes(buffstr);

        codec.AddBuffer(data, data.Length);

        MessageData msg;
        codec.GetMsg(out msg);
        if (LuaCall != null)
            LuaCall.Call(msg.body);
    }

    private byte[] HexStrToBytes(string hexstr)
    {
        // Reads two hex digits per byte; an odd trailing character is ignored.
        byte[] buffer = new byte[hexstr.Length / 2];
        for (int i = 0; i < buffer.Length; i++)
        {
            // Convert.ToInt32 with base 16 throws FormatException on a non-hex character. For
            // example, "0A1F" yields 0x0A and 0x1F.
            buffer[i] = (byte)Convert.ToInt32(hexstr.Substring(i * 2, 2), 16);

        }
        return buffer;
    }
}
