/*
 * Drives NetworkManager, its TcpSocket connections, NetWorkStatusChecker, MessageRouter,
 * MessageCodec and NetBuffer against a local GameServer or raw sockets, with a Lua state whose
 * functions record status events and decoded bodies into the statuses and received tables. Each
 * test starts from a reset StandInPlayerLoop and a NetworkManager singleton cleared by reflection.
 * Dispose clears that singleton again, stops every started server, runs the queued cleanup actions
 * and restores TcpSocket.ConnectTimeout. Time moves only through Pump, which ticks the player loop
 * and NetworkManager.Update frame by frame. ServerFrame encodes frames as the server side would,
 * so framing and routing can be checked without a server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LuaInterface;
using StandInServers;
using synevan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 4: the server connection (J7), its health checks (J8), byte buffers for Lua (J9), and the
    /// wire rules they rest on (byte order, BufferEncrypt, ClientHead, MessageCodec framing).
    /// </summary>
    public class NetTests : IDisposable
    {
        /// <summary>
        /// onStatus stores each status as "type|id". onMessage reads a UTF-8 string and then an
        /// int, so every body sent to it must be written in that order, as makeBody does.
        /// </summary>
        const string LuaScript = @"
statuses = {}
received = {}
function onStatus(t, id, info) statuses[#statuses + 1] = t .. '|' .. id end
function onMessage(buf) received[#received + 1] = buf:ReadUTF8() .. '|' .. buf:ReadInt() end
function makeBody(text, n)
  local b = synevan.NetBuffer.New()
  b:WriteUTF8(text)
  b:WriteInt(n)
  return b
end
";
        readonly LuaState m_lua;
        readonly List<GameServer> m_servers = new List<GameServer>();
        /// <summary>
        /// Undo steps registered by tests and by ReconnectWatch, such as Messenger listeners,
        /// sockets and static settings. Dispose runs them after the servers stop.
        /// </summary>
        readonly List<Action> m_cleanup = new List<Action>();
        /// <summary>
        /// Captured before any test changes the static connect timeout, so Dispose can put back the
        /// value the test found.
        /// </summary>
        readonly int m_timeout = TcpSocket.ConnectTimeout;

        public NetTests()
        {
            // The player loop and singleton are reset before the Lua state is built.
            // LuaBinder.Bind must run before DoString, because makeBody uses synevan.NetBuffer.
            StandInPlayerLoop.Reset();
            ResetNetworkManager();
            m_lua = new LuaState();
            LuaBinder.Bind(m_lua);
            m_lua.DoString(LuaScript);
        }

        public void Dispose()
        {
            // Destory is called on the live instance first. The singleton field is then cleared so
            // the next test's Instance starts empty.
            NetworkManager.Instance.Destory();
            ResetNetworkManager();
            foreach (GameServer server in m_servers)
            {
                server.Stop();
            }
            foreach (Action action in m_cleanup)
            {
                action();
            }
            TcpSocket.ConnectTimeout = m_timeout;
            m_lua.Dispose();
            StandInPlayerLoop.Reset();
        }

        static void ResetNetworkManager()
        {
            // Sets the private static m_instance to null by reflection. If that field is renamed,
            // GetField returns null and this line throws NullReferenceException.
            typeof(NetworkManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        GameServer StartServer(int port = 0)
        {
            GameServer server = new GameServer(port);
            server.Start();
            // Recorded so Dispose stops it even when an assertion fails. J8 tests pass an earlier
            // server's Port to restart on the same address.
            m_servers.Add(server);
            return server;
        }

        LuaFunction Lua(string name)
        {
            return m_lua.GetFunction(name);
        }

        List<string> LuaList(string name)
        {
            LuaTable table = m_lua.GetTable(name);
            List<string> list = new List<string>();
            // Reads the Lua array from index 1 up to the first nil, so a hole cuts the list short.
            // The cast means only tables of strings can be read.
            for (int i = 1; table[i] != null; i++)
            {
                list.Add((string)table[i]);
            }
            return list;
        }

        List<string> Statuses
        {
            get { return LuaList("statuses"); }
        }

        /// <summary>
        /// One game frame after another, as the game's Lua drives NetworkManager.Update; a short real
        /// sleep lets the socket threads work.
        /// </summary>
        static bool Pump(Func<bool> done, float dt = 0.1f, int maxFrames = 600)
        {
            // done is checked before every frame and once more at the end, so a condition that is
            // already true costs no frame. The default of 600 frames at 0.1 s each allows 60 s of
            // game time before Pump gives up and returns false.
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                // The game clock advances before NetworkManager.Update, so whatever Update routes
                // sees the new Time.time. The 3 ms sleep gives the socket threads real time to
                // deliver.
                StandInPlayerLoop.Tick(dt);
                NetworkManager.Instance.Update(dt);
                Thread.Sleep(3);
            }
            return done();
        }

        static void Frames(int count, float dt = 0.1f)
        {
            int n = 0;
            // n++ >= count is false for the first count checks. With count 2, the checks see n=0
            // and n=1, each followed by a frame, and stop at n=2, so exactly 2 frames run.
            // maxFrames of count + 1 keeps the frame limit from ending the loop first.
            Pump(() => n++ >= count, dt, count + 1);
        }

        static NetWorkStatusChecker Checker(int id)
        {
            return NetworkManager.Instance.GetNetWorkStatusChecker(id);
        }

        /// <summary>A frame as the server sends it: head + body encoded with sendMap.</summary>
        static byte[] ServerFrame(byte cmdid, byte[] body, int checkDelta = 0)
        {
            byte[] frame = new byte[ClientHead.HeadLength + body.Length];
            // The body goes after HeadLength bytes of room. The head is copied over that room
            // last, once checkCode is known.
            Array.Copy(body, 0, frame, ClientHead.HeadLength, body.Length);
            ClientHead head = new ClientHead();
            // msgLength counts the head and the body together.
            head.msgLength = (short)frame.Length;
            head.cmdid = cmdid;
            head.version = 1;
            // EncryptBuffer runs over the body bytes inside frame with sendMap, and its return
            // value, plus checkDelta, becomes checkCode. A checkDelta of 1 gives a frame whose
            // check code does not match its body.
            head.checkCode = (byte)(BufferEncrypt.EncryptBuffer(frame, ClientHead.HeadLength, body.Length, BufferEncrypt.sendMap) + checkDelta);
            Array.Copy(head.ConvertToByte(), frame, ClientHead.HeadLength);
            return frame;
        }

        static string Hex(byte[] bytes)
        {
            return ByteTool.BytesToHexStr(bytes, 0, bytes.Length);
        }

        static int ClosedPort()
        {
            // Binds an ephemeral loopback port and releases it at once, leaving a port with no
            // listener so a connect to it is refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // ---- J7 server connection ----

        [Fact]
        public void J7_ConnectSendAndReceiveEchoRoutedToLua()
        {
            GameServer server = StartServer();
            NetworkManager net = NetworkManager.Instance;
            LuaFunction onMessage = Lua("onMessage");

            // The status callback receives id 5 with each event. Pump below waits for the first
            // one.
            net.CreateTcpSocket("127.0.0.1", server.Port, Lua("onStatus"), 5);
            // two handlers for one message: each reads the body from its start
            net.AddMessageCallBack(0x22, msg => onMessage.Call(msg), 5);
            net.AddMessageCallBack(0x22, msg => onMessage.Call(msg), 5);
            Assert.True(Pump(() => Statuses.Count > 0));
            Assert.Equal(new[] { "TcpSocketEvent.ok|5" }, Statuses);
            Assert.True(net.IsConnected(5));

            // LazyCall returns Lua's results as object[]; the first is the NetBuffer built by
            // makeBody.
            NetBuffer body = (NetBuffer)Lua("makeBody").LazyCall("你好 server", -7)[0];
            net.SendMessage(0x22, body, 5);
            // The wait is for more than one entry because both handlers receive the same echoed
            // frame.
            Assert.True(Pump(() => LuaList("received").Count > 1));
            Assert.Equal(new[] { "你好 server|-7", "你好 server|-7" }, LuaList("received"));
            // Send takes raw bytes instead of a NetBuffer. Entries 2 and 3 are the two handlers'
            // copies of this echo.
            net.Send(0x22, ((NetBuffer)Lua("makeBody").LazyCall("raw", 8)[0]).GetBytes(), 5);
            Assert.True(Pump(() => LuaList("received").Count > 3));
            Assert.Equal("raw|8", LuaList("received")[3]);

            // heartbeats echoed on 4; closed by Destory, its checker must not reconnect it
            net.CreateTcpSocket("127.0.0.1", server.Port, Lua("onStatus"), 4);
            Assert.True(Pump(() => net.IsConnected(4)));
            // The same command is used for the heartbeat and its reply here; the server echoes it
            // back.
            net.AddHeartHandle(0x12, 0x12, 4);
            // Deleting socket 5 produces no status, as the final Statuses check shows, and it
            // leaves socket 4 connected.
            net.DeleteTcpSocket(5);
            Assert.False(net.IsConnected(5));
            Assert.Null(net.GetTcpSocket(5));
            Assert.True(net.IsConnected(4));
            Assert.True(Pump(() => server.FrameCount >= 3, 0.25f));
            net.Destory();
            Assert.False(net.IsConnected(4));
            // After Destory, 100 frames of 0.5 s (50 s of game time) must bring neither a new
            // status nor another frame at the server, so no heartbeat and no reconnect happen.
            int frames = server.FrameCount;
            Frames(100, 0.5f);
            Assert.Equal(new[] { "TcpSocketEvent.ok|5", "TcpSocketEvent.ok|4" }, Statuses);
            Assert.Equal(frames, server.FrameCount);
        }

        [Fact]
        public void J7_HallHeartbeatMeasuresNetDelayAndLag()
        {
            GameServer server = StartServer();
            // The server is told which command is a heartbeat and which command to answer it with,
            // matching the AddHeartHandle call below.
            server.HeartCmd = 0x10;
            server.HeartReplyCmd = 0x11;
            NetworkManager net = NetworkManager.Instance;
            List<string> infos = new List<string>();
            Action<string> onInfo = msg => infos.Add(msg);
            Messenger.AddListener("NetWorkInfor", onInfo);
            // Removed in Dispose so the listener does not outlive this test in Messenger.
            m_cleanup.Add(() => Messenger.RemoveListener("NetWorkInfor", onInfo));

            net.CreateTcpSocket("127.0.0.1", server.Port, Lua("onStatus"), 1);
            Assert.True(Pump(() => net.IsConnected(1) && Statuses.Count > 0));
            net.AddHeartHandle(0x10, 0x11, 1);
            // heartbeats every 5 s of game time; each reply comes back within a frame or two
            Assert.True(Pump(() => infos.Count >= 3, 0.25f));

            Assert.True(server.FrameCount >= 3);
            // game-time round trip: at least one frame, well below the heartbeat interval (500 marks a miss)
            Assert.InRange(net.NetDelay, 0.2f, 4.9f);
            // The latest NetWorkInfor message is "2-" followed by the measured delay.
            Assert.Equal("2-" + net.NetDelay, infos[infos.Count - 1]);
            // the checker's clock moves after routing, so a reply in the next frame counts as lag 0
            Assert.InRange(Checker(1).GetCurrentNetLag(), 0f, 4.9f);
            Assert.Equal(-1, net.HallHeartSendTimes);

            // removed and added again: one hall handler per reply, so the count stays balanced
            net.RemoveHeartHandle(0x10, 0x11, 1);
            net.AddHeartHandle(0x10, 0x11, 1);
            // Snapshot taken so the wait below counts only replies that arrive after the handler
            // is added again.
            int seen = infos.Count;
            Assert.True(Pump(() => infos.Count >= seen + 2, 0.25f));
            Assert.Equal(-1, net.HallHeartSendTimes);
        }

        [Fact]
        public void J7_SimulateReciveDecodesHexFrame()
        {
            NetBuffer body = new NetBuffer(16);
            body.WriteUTF8("牌");
            body.WriteInt(42);
            // A single frame with command 0x30, turned to hex. SimulateRecive decodes it and calls
            // the Lua function directly, with no socket and no registered handler.
            string hex = Hex(ServerFrame(0x30, body.GetBytes()));

            NetworkManager.Instance.SimulateRecive(hex, Lua("onMessage"));

            Assert.Equal(new[] { "牌|42" }, LuaList("received"));
        }

        [Fact]
        public void J7_SimulateReConnectClosesAndReconnects()
        {
            GameServer server = StartServer();
            NetworkManager net = NetworkManager.Instance;
            net.CreateTcpSocket("127.0.0.1", server.Port, Lua("onStatus"), 6);
            Assert.True(Pump(() => Statuses.Count > 0));

            net.SimulateReConnect();
            // Two frames let the close be processed before connectivity is checked. The next
            // status must be ReConnectOk, not a second ok.
            Frames(2);
            Assert.False(net.IsConnected(6));
            Assert.True(Pump(() => Statuses.Count > 1, 0.25f));

            Assert.Equal(new[] { "TcpSocketEvent.ok|6", "TcpSocketEvent.ReConnectOk|6" }, Statuses);
            Assert.True(net.IsConnected(6));
        }

        [Fact]
        public void J7_ConnectFailuresReportedThroughStatusCallback()
        {
            NetworkManager net = NetworkManager.Instance;
            // A port with no listener reports ConnectedFail under the same id.
            net.CreateTcpSocket("127.0.0.1", ClosedPort(), Lua("onStatus"), 7);
            Assert.True(Pump(() => Statuses.Count > 0));
            Assert.Equal("TcpSocketEvent.ConnectedFail|7", Statuses[0]);
            Assert.False(net.IsConnected(7));

            // a listener whose backlog is full never answers the handshake
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_cleanup.Add(() => listener.Close());
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Listen(0);
            int port = ((IPEndPoint)listener.LocalEndPoint).Port;
            // With a backlog of 0, these three connects, each given 200 ms, fill the queue so that
            // the next handshake goes unanswered.
            for (int i = 0; i < 3; i++)
            {
                Socket filler = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_cleanup.Add(() => filler.Close());
                filler.ConnectAsync("127.0.0.1", port).Wait(200);
            }
            // A 300 ms timeout makes the attempt below end quickly. Dispose restores the captured
            // value.
            TcpSocket.ConnectTimeout = 300;
            net.CreateTcpSocket("127.0.0.1", port, Lua("onStatus"), 8);
            Assert.True(Pump(() => Statuses.Count > 1));
            Assert.Equal("TcpSocketEvent.ConnectedTimeout|8", Statuses[1]);
        }

        [Fact]
        public void J7_BadFramesRejected()
        {
            NetworkManager net = NetworkManager.Instance;
            // msgLength 3 is below the head length
            Assert.Throws<FormatException>(() => net.SimulateRecive("000300010100", Lua("onMessage")));
            // check code off by one
            string corrupt = Hex(ServerFrame(0x30, new byte[] { 0, 1, 65, 0, 0, 0, 1 }, 1));
            Assert.Throws<FormatException>(() => net.SimulateRecive(corrupt, Lua("onMessage")));
            Assert.Empty(LuaList("received"));

            // from a server: the bad frame is not routed and the connection reports an error
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            m_cleanup.Add(() => listener.Stop());
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            LuaFunction onMessage = Lua("onMessage");
            net.CreateTcpSocket("127.0.0.1", port, Lua("onStatus"), 9);
            // The handler is registered before any bytes are written, so a wrongly routed frame
            // would appear in received.
            net.AddMessageCallBack(0x30, msg => onMessage.Call(msg), 9);
            // Blocks until the connect started by CreateTcpSocket above reaches the listener.
            TcpClient client = listener.AcceptTcpClient();
            m_cleanup.Add(() => client.Close());
            byte[] bad = ServerFrame(0x30, new byte[] { 0, 1, 65, 0, 0, 0, 1 }, 1);
            client.GetStream().Write(bad, 0, bad.Length);
            // Waits for both ok and the error status; the Error status is what the bad frame leads
            // to.
            Assert.True(Pump(() => Statuses.Count > 1));

            Assert.Equal(new[] { "TcpSocketEvent.ok|9", "TcpSocketEvent.Error|9" }, Statuses);
            Assert.Empty(LuaList("received"));
            Assert.False(net.IsConnected(9));
        }

        // ---- J8 connection health ----

        /// <summary>
        /// Watches the silent reconnects: the game time of each ReConnect (it logs on the main thread),
        /// and frames that wait in real time, game clock stopped, until each attempt's result is routed,
        /// so a slow machine does not stretch the intervals.
        /// </summary>
        class ReconnectWatch
        {
            /// <summary>
            /// Time.time of each "TcpSocket ReConnect" log line, taken on the thread that logs it.
            /// </summary>
            public readonly List<float> Times = new List<float>();
            /// <summary>
            /// Ids carried by each slienceConnectFail event.
            /// </summary>
            public readonly List<int> Failed = new List<int>();
            /// <summary>
            /// The number of ConnectedFail and ReConnectOk statuses seen at the last check.
            /// </summary>
            public int Results;
            public Action<string, string, LogType> OnLog;
            public Action<int> OnFail;

            public ReconnectWatch(NetTests test)
            {
                OnLog = (condition, trace, type) =>
                {
                    if (condition.StartsWith("TcpSocket ReConnect"))
                    {
                        Times.Add(Time.time);
                    }
                };
                OnFail = id => Failed.Add(id);
                // Wrapped once so the very same delegate can be removed in cleanup.
                Application.LogCallback callback = new Application.LogCallback(OnLog);
                Application.logMessageReceived += callback;
                Messenger.AddListener(NetworkEvents.slienceConnectFail, OnFail);
                test.m_cleanup.Add(() =>
                {
                    Application.logMessageReceived -= callback;
                    Messenger.RemoveListener(NetworkEvents.slienceConnectFail, OnFail);
                });
            }

            public bool Pump(NetTests test, Func<bool> done, int maxFrames = 3000)
            {
                return NetTests.Pump(() =>
                {
                    int results = test.Statuses.FindAll(x => x.StartsWith("TcpSocketEvent.ConnectedFail") || x.StartsWith("TcpSocketEvent.ReConnectOk")).Count;
                    // While fewer results than attempts have been routed, this calls Update(0)
                    // with 2 ms sleeps, up to 2000 times (about 4 s real time). Game time does not
                    // advance during this wait.
                    for (int i = 0; i < 2000 && results < Times.Count; i++)
                    {
                        Thread.Sleep(2);
                        NetworkManager.Instance.Update(0);
                        results = test.Statuses.FindAll(x => x.StartsWith("TcpSocketEvent.ConnectedFail") || x.StartsWith("TcpSocketEvent.ReConnectOk")).Count;
                    }
                    Results = results;
                    return done();
                }, 0.1f, maxFrames);
            }
        }

        GameServer StartHeartServer(int port = 0)
        {
            GameServer server = StartServer(port);
            server.HeartCmd = 0x10;
            server.HeartReplyCmd = 0x11;
            return server;
        }

        [Fact]
        public void J8_MissedHeartbeatsLeadToSilentReconnectsThenFail()
        {
            GameServer server = StartHeartServer();
            // A CenterTimer component is added to the scene before the connection is made.
            new GameObject("CenterTimer").AddComponent<CenterTimer>();
            NetworkManager net = NetworkManager.Instance;
            ReconnectWatch watch = new ReconnectWatch(this);

            net.CreateTcpSocket("127.0.0.1", server.Port, Lua("onStatus"), 2);
            Assert.True(Pump(() => Statuses.Count > 0));
            net.AddHeartHandle(0x10, 0x11, 2);
            Assert.True(Pump(() => server.FrameCount >= 2, 0.25f));

            server.Stop();
            // Game time at the moment the server stops, used to measure when the first reconnect
            // attempt comes.
            float stopped = Time.time;
            Assert.True(watch.Pump(this, () => watch.Failed.Count > 0));

            Assert.Equal(new[] { 2 }, watch.Failed);
            Assert.Equal("TcpSocketEvent.Close|2", Statuses[1]);
            // two heartbeats unanswered (5 s apart) before the first attempt, then 3, 8 and 13 s
            // between attempts: m_silenceReconnectTime is 3
            Assert.Equal(4, watch.Times.Count);
            Assert.InRange(watch.Times[0] - stopped, 5f, 15.1f);
            Assert.InRange(watch.Times[1] - watch.Times[0], 2.95f, 3.15f);
            Assert.InRange(watch.Times[2] - watch.Times[1], 7.95f, 8.15f);
            Assert.InRange(watch.Times[3] - watch.Times[2], 12.95f, 13.15f);
            // Every one of the four attempts has a routed result, all of them failures while the
            // server stays down.
            Assert.Equal(4, watch.Results);

            // a fourth loss after sessions of 150 s each (last three 450 s, above the unstable
            // 300 s) is an ordinary loss: it reconnects silently too
            NetWorkStatusChecker checker = new NetWorkStatusChecker(3, new NetWorkStatusChecker.NetWorkStatusCheckerConfigs());
            int silent = 0;
            // Counts each silent reconnect the checker starts. All four losses must start one.
            checker.AddSilenceReconenct(() => silent++);
            checker.StartCheck();
            for (int i = 0; i < 4; i++)
            {
                checker.OnReconnectResult(true);
                checker.Update(150);
                checker.OnSocketClose();
            }
            Assert.Equal(4, silent);
        }

        [Fact]
        public void J8_SilentReconnectThatSucceeds_AndNoneOnceTheSocketIsDeleted()
        {
            GameServer server = StartHeartServer();
            // Kept so the server can be restarted on the same address the socket reconnects to.
            int port = server.Port;
            new GameObject("CenterTimer").AddComponent<CenterTimer>();
            NetworkManager net = NetworkManager.Instance;
            ReconnectWatch watch = new ReconnectWatch(this);
            net.CreateTcpSocket("127.0.0.1", port, Lua("onStatus"), 2);
            Assert.True(Pump(() => Statuses.Count > 0));
            net.AddHeartHandle(0x10, 0x11, 2);
            Assert.True(Pump(() => server.FrameCount >= 1, 0.25f));

            server.Stop();
            // Two results while the server is down are two failed attempts; the initial ok does
            // not count.
            Assert.True(watch.Pump(this, () => watch.Results == 2));
            GameServer again = StartHeartServer(port);
            // The third result, after the restart, is ReConnectOk.
            Assert.True(watch.Pump(this, () => watch.Results == 3));
            Assert.Equal("TcpSocketEvent.ReConnectOk|2", Statuses[Statuses.Count - 1]);
            Assert.True(net.IsConnected(2));
            Assert.True(Pump(() => again.FrameCount >= 1, 0.25f));

            // lost again; the game deletes the socket while the next attempt is waited for
            again.Stop();
            // One more failed attempt before the socket is deleted.
            Assert.True(watch.Pump(this, () => watch.Results == 4));
            net.DeleteTcpSocket(2);
            StartHeartServer(port);
            // Within 300 frames (30 s of game time), with a server listening again, no further
            // ReConnect log may appear, so Pump returns false.
            Assert.False(watch.Pump(this, () => watch.Times.Count > 4, 300));
            Assert.Equal(4, watch.Results);
            Assert.Null(net.GetTcpSocket(2));
        }

        // ---- J9 byte buffers for Lua ----

        [Fact]
        public void J9_LuaBuildsNetBufferAndReadsItBack()
        {
            m_lua.DoString(@"
function roundTrip()
  local b = synevan.NetBuffer.New()
  b:WriteByte(200)
  b:WriteShort(-1234)
  b:WriteUShort(65000)
  b:WriteInt(-123456789)
  b:WriteUInt(4000000000)
  b:WriteFloat(1.5)
  b:WriteDouble(-2.25)
  b:WriteUTF8('斗地主 ok')
  b:WriteBytes(synevan.NetBuffer.ReverseOrder('abc'))
  b.Position = 0
  return b:ReadByte(), b:ReadShort(), b:ReadUShort(), b:ReadInt(), b:ReadUInt(), b:ReadFloat(), b:ReadDouble(),
         b:ReadUTF8(), b:ReadBytes(3), b.BytesAvailable, b.Length
end");
            // The Lua function returns eleven values, in the order they are read back.
            object[] r = Lua("roundTrip").LazyCall();

            // Compared as doubles so the check does not depend on which numeric type Lua hands
            // back.
            Assert.Equal(200.0, Convert.ToDouble(r[0]));
            Assert.Equal(-1234.0, Convert.ToDouble(r[1]));
            Assert.Equal(65000.0, Convert.ToDouble(r[2]));
            Assert.Equal(-123456789.0, Convert.ToDouble(r[3]));
            Assert.Equal(4000000000.0, Convert.ToDouble(r[4]));
            Assert.Equal(1.5, Convert.ToDouble(r[5]));
            Assert.Equal(-2.25, Convert.ToDouble(r[6]));
            Assert.Equal("斗地主 ok", r[7]);
            Assert.Equal(new byte[] { (byte)'c', (byte)'b', (byte)'a' }, (byte[])r[8]);
            Assert.Equal(0.0, Convert.ToDouble(r[9]));
            // byte 1, short 2, ushort 2, int 4, uint 4, float 4, double 8, then UTF-8 with a
            // 2-byte length (2) plus 12 bytes for the text, and 3 raw bytes: 42 in total.
            Assert.Equal(1 + 2 + 2 + 4 + 4 + 4 + 8 + 2 + 12 + 3, Convert.ToInt32(r[10]));
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void NetBuffer_NumbersAreBigEndianAndRoundTrip()
        {
            // A null array gives an empty buffer that grows as it is written.
            NetBuffer b = new NetBuffer((byte[])null);
            b.WriteShort(0x0102);
            b.WriteInt(0x03040506);
            b.WriteLong(-2);
            b.WriteULong(ulong.MaxValue - 1);
            b.WriteFloat(-0.5f);
            b.WriteUTF8("é");

            // WriteLong(-2) and WriteULong(ulong.MaxValue - 1) produce the same eight bytes.
            Assert.Equal("0102" + "03040506" + "fffffffffffffffe" + "fffffffffffffffe" + "bf000000" + "0002c3a9", Hex(b.GetBytes()));
            // Reading starts at position 0 even after the writes, because writing does not move
            // the read position.
            Assert.Equal(0x0102, b.ReadShort());
            Assert.Equal(0x03040506, b.ReadInt());
            Assert.Equal(-2L, b.ReadLong());
            Assert.Equal(ulong.MaxValue - 1, b.ReadULong());
            Assert.Equal(-0.5f, b.ReadFloat());
            Assert.Equal("é", b.ReadUTF8());
            Assert.Equal(0, b.BytesAvailable);
            // Reading past the end throws instead of returning a default value.
            Assert.Throws<IndexOutOfRangeException>(() => b.ReadByte());
        }

        [Fact]
        public void NetBuffer_WritesAtPositionAndKeepsReadPosition()
        {
            // Starts with room for 2 bytes and grows once the string is written.
            NetBuffer b = new NetBuffer(2);
            b.WriteShort(0);                 // slot filled in later
            b.WriteUTF8("abc");
            // Overwrites the slot at index 0 with the total length: 2 for the slot, 2 for the
            // string's length and 3 for "abc", giving 7.
            b.WriteShort((short)b.Length, 0);
            Assert.Equal(0, b.Position);
            Assert.Equal(7, b.ReadShort());
            Assert.Equal("abc", b.ReadUTF8());

            // a buffer written with no rewind is sent whole (as NetworkManager.SendMessage reads it)
            NetBuffer msg = new NetBuffer((byte[])null);
            msg.WriteInt(9);
            byte[] body = new byte[msg.Length];
            // Reading Length bytes from position 0 gets back everything that was written.
            msg.ReadBytes(body, 0, body.Length);
            Assert.Equal(new byte[] { 0, 0, 0, 9 }, body);

            // Arrangement drops what was read
            b.Position = 2;
            // With 2 bytes read, Arrangement drops them: the length goes from 7 to 5 and reading
            // starts again at the string.
            b.Arrangement(-1);
            Assert.Equal(5, b.Length);
            Assert.Equal("abc", b.ReadUTF8());
        }

        [Fact]
        public void MessageRouter_StatusesFromSocketThreadDeliveredOnceEach()
        {
            // statuses come from the socket thread while the main thread routes; console writes
            // would slow Route enough to hide a lost or repeated status
            bool logEnabled = Debug.logger.logEnabled;
            Debug.logger.logEnabled = false;
            m_cleanup.Add(() => Debug.logger.logEnabled = logEnabled);
            // 20000 statuses in each of 20 rounds.
            const int count = 20000;
            for (int round = 0; round < 20; round++)
            {
                MessageRouter router = new MessageRouter();
                router.NetWorkStatusChecker = new NetWorkStatusChecker(3, new NetWorkStatusChecker.NetWorkStatusCheckerConfigs());
                int delivered = 0;
                router.statusNotice = (type, id, info) => delivered++;
                Thread socketThread = new Thread(() =>
                {
                    for (int i = 0; i < count; i++)
                    {
                        router.AddStatus("TcpSocketEvent.Close", 3, "");
                    }
                });
                socketThread.Start();
                while (socketThread.IsAlive)
                {
                    // Route runs on this thread while the other thread is still adding statuses.
                    router.Route();
                }
                // One more Route after the thread ends picks up statuses added after the last
                // pass. Exactly count deliveries means none was lost or repeated.
                router.Route();
                Assert.Equal(count, delivered);
            }
        }

        [Fact]
        public void MessageCodec_SplitsStreamArrivingInPieces()
        {
            NetBuffer one = new NetBuffer(8);
            one.WriteUTF8("first");
            NetBuffer two = new NetBuffer(8);
            two.WriteInt(77);
            byte[] a = ServerFrame(0x41, one.GetBytes());
            byte[] b = ServerFrame(0x42, two.GetBytes());
            byte[] stream = new byte[a.Length + b.Length];
            Array.Copy(a, stream, a.Length);
            Array.Copy(b, 0, stream, a.Length, b.Length);

            // two frames in one read
            MessageCodec codec = new MessageCodec();
            // Both frames arrive in a single AddBuffer call. The third GetMsg finds nothing left.
            codec.AddBuffer(stream, stream.Length);
            MessageData m1, m2, m3;
            Assert.True(codec.GetMsg(out m1));
            Assert.True(codec.GetMsg(out m2));
            Assert.False(codec.GetMsg(out m3));
            // cmdid is compared as an unsigned literal.
            Assert.Equal(0x41u, m1.cmdid);
            Assert.Equal("first", m1.body.ReadUTF8());
            Assert.Equal(0x42u, m2.cmdid);
            Assert.Equal(77, m2.body.ReadInt());

            // the same stream one byte at a time: each frame appears once it is complete
            codec = new MessageCodec();
            List<MessageData> got = new List<MessageData>();
            for (int i = 0; i < stream.Length; i++)
            {
                codec.AddBuffer(new[] { stream[i] }, 1);
                MessageData m;
                while (codec.GetMsg(out m))
                {
                    // A frame may come out only on the last byte of a frame: index a.Length - 1
                    // for the first and stream.Length - 1 for the second.
                    Assert.True(i == a.Length - 1 || i == stream.Length - 1);
                    got.Add(m);
                }
            }
            Assert.Equal(2, got.Count);
            Assert.Equal("first", got[0].body.ReadUTF8());
            Assert.Equal(77, got[1].body.ReadInt());
        }
    }
}
