/*
 * Runs one TCP connection. Connect swaps in a fresh Socket as the current one under m_lock, closes
 * the previous one and starts a background thread that connects with a timeout and then loops on
 * Receive. Received chunks are split by a per-connection MessageCodec, each message is queued on
 * the MessageRouter by cmdid, and status changes go through AddStatus. Each thread uses only the
 * socket it was started with and checks whether it is still current, so a replaced or closed
 * socket ends without reporting. Lost reports every dropped connection, at most once per socket.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using synevan.Interface;

namespace synevan
{
    /// <summary>
    /// 一条 TCP 连接。连接和收数据都在后台线程：收到的字节交给 MessageCodec 拆包，
    /// 每条消息用 router.AddMessage 排队，连接状态用 router.AddStatus 排队，
    /// 都由 NetworkManager.Update 里的 MessageRouter.Route 在主线程交给回调。
    /// 状态名：TcpSocketEvent.ok / ConnectedFail / ConnectedTimeout / Error / Close(对方断开)。
    /// </summary>
    public class TcpSocket : ITcpSocket
    {
        public const string EVENT_OK = "TcpSocketEvent.ok";
        public const string EVENT_CONNECTED_FAIL = "TcpSocketEvent.ConnectedFail";
        public const string EVENT_CONNECTED_TIMEOUT = "TcpSocketEvent.ConnectedTimeout";
        public const string EVENT_ERROR = "TcpSocketEvent.Error";
        public const string EVENT_CLOSE = "TcpSocketEvent.Close";

        /// <summary>
        /// 连接超时(毫秒)
        /// </summary>
        public static int ConnectTimeout = 10000;

        /// <summary>
        /// Size of the array each Receive fills; the codec gets each chunk with its actual length.
        /// </summary>
        private const int READ_SIZE = 1024 * 8;

        private MessageRouter m_router;
        private NetWorkStatusChecker m_checker;
        private int m_id;
        private string m_host;
        private int m_port;

        private readonly object m_lock = new object();
        private Socket m_socket;        //当前这次连接用的 socket，换掉或关闭后旧线程自行退出
        /// <summary>
        /// Volatile because Send, called from outside, reads what the connect thread sets.
        /// </summary>
        private volatile bool m_connected;

        public TcpSocket(MessageRouter router, NetWorkStatusChecker checker, Action<string, int, string> statusNotice, int id)
        {
            m_router = router;
            m_checker = checker;
            m_id = id;
            // Replaces the router's statusNotice with this socket's callback.
            m_router.statusNotice = statusNotice;
            //静默重连时连回同一个地址
            m_checker.AddSilenceReconenct(ReConnect);
        }

        public int Id
        {
            get { return m_id; }
        }

        public bool Connected
        {
            get { return m_connected; }
        }

        public void Connect(string host, int port)
        {
            m_host = host;
            m_port = port;
            // A new Socket for each attempt; the thread below captures this exact instance and
            // later compares it with m_socket.
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            Socket old;
            lock (m_lock)
            {
                old = m_socket;
                m_socket = socket;
                // Cleared together with the swap, so Send refuses until the new thread sets it.
                m_connected = false;
            }
            if (old != null)
            {
                // Closed outside the lock; the old thread's resulting errors reach Lost, which
                // ignores them because that socket is no longer current.
                old.Close();
            }
            Thread thread = new Thread(() => Run(socket));
            thread.IsBackground = true;
            thread.Name = "TcpSocket " + m_id;
            thread.Start();
        }

        public void ReConnect()
        {
            // No address is known before the first Connect.
            if (m_host == null)
            {
                return;
            }
            Debug.Log(string.Format("TcpSocket ReConnect {0}:{1} socketID:{2}", m_host, m_port, m_id));
            Connect(m_host, m_port);
        }

        public void HandleHeart(object msg)
        {
            m_checker.OnReceiveHeartProto();
        }

        public void ReciverHallHeart(object msg)
        {
            NetworkManager.Instance.HandHallHeart();
        }

        /// <summary>
        /// 发送一整帧，返回发出的字节数；没连上返回 -1
        /// </summary>
        public int Send(byte[] data)
        {
            // Read once into a local so the check and the send use the same instance, even if
            // Connect or Close swaps it meanwhile.
            Socket socket = m_socket;
            if (socket == null || !m_connected)
            {
                return -1;
            }
            try
            {
                return socket.Send(data);
            }
            catch (Exception e)
            {
                Lost(socket, EVENT_ERROR, e.Message);
                return -1;
            }
        }

        /// <summary>
        /// 主动关闭：不报状态
        /// </summary>
        public void Close()
        {
            Socket socket;
            lock (m_lock)
            {
                socket = m_socket;
                // Nulled before shutting down, so any errors this causes on the receive thread
                // find the socket no longer current and report nothing.
                m_socket = null;
                m_connected = false;
            }
            if (socket != null)
            {
                Shut(socket);
            }
        }

        private static void Shut(Socket socket)
        {
            try
            {
                // Shutdown is only attempted on a connected socket and its exceptions are ignored,
                // so Close still closes the socket in any case.
                if (socket.Connected)
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        private bool IsCurrent(Socket socket)
        {
            lock (m_lock)
            {
                return m_socket == socket;
            }
        }

        /// <summary>
        /// 当前连接断了：关掉它并报告状态(已被换掉或主动关闭的连接不再报告)
        /// </summary>
        private void Lost(Socket socket, string type, string info)
        {
            lock (m_lock)
            {
                // A socket already replaced by Connect or cleared by Close is not reported, which
                // limits reports to one per socket.
                if (m_socket != socket)
                {
                    return;
                }
                m_socket = null;
                m_connected = false;
            }
            Shut(socket);
            Debug.Log(string.Format("TcpSocket {0} socketID:{1} {2}", type, m_id, info));
            m_router.AddStatus(type, m_id, info);
        }

        private void Run(Socket socket)
        {
            string host = m_host;
            int port = m_port;
            string failType = null;
            string info = null;
            try
            {
                Task task = socket.ConnectAsync(host, port);
                // Wait returns false after ConnectTimeout milliseconds, which is 10000 unless
                // changed.
                if (!task.Wait(ConnectTimeout))
                {
                    failType = EVENT_CONNECTED_TIMEOUT;
                    info = string.Format("connect {0}:{1} timeout {2}ms", host, port, ConnectTimeout);
                }
            }
            catch (Exception e)
            {
                // Wait wraps a failure in AggregateException; the inner exception holds the
                // socket's own message.
                Exception inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
                failType = EVENT_CONNECTED_FAIL;
                info = string.Format("connect {0}:{1} failed: {2}", host, port, inner.Message);
            }
            if (failType != null)
            {
                Lost(socket, failType, info);
                return;
            }
            lock (m_lock)
            {
                // Replaced or closed while connecting, so it is closed quietly, as Lost would not
                // report it either.
                if (m_socket != socket)
                {
                    socket.Close();
                    return;
                }
                m_connected = true;
            }
            // Runs after m_connected is set, so Send is already enabled by the time the router
            // delivers EVENT_OK.
            m_checker.StartCheck();
            m_router.AddStatus(EVENT_OK, m_id, host + ":" + port);
            Receive(socket);
        }

        private void Receive(Socket socket)
        {
            // A fresh codec for each connection, so leftover bytes from an old stream never mix
            // into a new one.
            MessageCodec codec = new MessageCodec();
            codec.id = m_id;
            byte[] data = new byte[READ_SIZE];
            while (true)
            {
                int length;
                try
                {
                    length = socket.Receive(data);
                }
                catch (Exception e)
                {
                    Lost(socket, EVENT_ERROR, e.Message);
                    return;
                }
                // A zero-length Receive means the remote side closed the connection.
                if (length <= 0)
                {
                    Lost(socket, EVENT_CLOSE, "closed by remote");
                    return;
                }
                try
                {
                    codec.AddBuffer(data, length);
                    MessageData msg;
                    while (codec.GetMsg(out msg))
                    {
                        // Checked for each message so that nothing is queued for a connection that
                        // Connect or Close has already dropped.
                        if (!IsCurrent(socket))
                        {
                            return;
                        }
                        m_router.AddMessage(msg.cmdid, msg);
                    }
                }
                catch (Exception e)
                {
                    //坏包(长度不对、校验码不符)：这条流已经对不齐，断开
                    codec.Reset();
                    Debug.LogError(string.Format("TcpSocket decode error socketID:{0} {1}", m_id, e.Message));
                    Lost(socket, EVENT_ERROR, e.Message);
                    return;
                }
            }
        }
    }
}
