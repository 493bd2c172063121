// Stand-in for the game's TCP server (not part of this repository): listens on 127.0.0.1 only and
// speaks the client's framing - a 6-byte head (msgLength as a big-endian 16-bit total length, appid,
// cmdid, version, checkCode) then a body encoded with synevan.BufferEncrypt. Like the real server it
// decodes what it gets with recvMap and encodes what it sends with sendMap. It answers every frame
// with an echo (same cmdid and body); a frame whose cmdid is HeartCmd is answered with an empty
// frame of cmdid HeartReplyCmd (the heartbeat reply the client routes to its heart handler).
// A frame whose length is below the head length or whose check code does not match closes that
// connection. Started by the tests: Start(), Port, Stop().
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using synevan;

namespace StandInServers
{
    public class GameServer
    {
        const int HeadLength = 6;

        private readonly int m_requestedPort;
        private TcpListener m_listener;
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private volatile bool m_running;

        /// <summary>cmdid of the client's heartbeat (-1: none, every frame is echoed).</summary>
        public int HeartCmd = -1;
        /// <summary>cmdid of the heartbeat reply.</summary>
        public int HeartReplyCmd = -1;

        /// <summary>Frames received and answered so far (all connections).</summary>
        public int FrameCount;

        public GameServer(int port = 0)
        {
            m_requestedPort = port;
        }

        public int Port { get; private set; }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, m_requestedPort);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Name = "GameServer accept";
            accept.Start();
            Console.WriteLine("[GameServer] listening on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            m_running = false;
            if (m_listener != null)
            {
                m_listener.Stop();
            }
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                {
                    client.Close();
                }
                m_clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (m_running)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_clients)
                {
                    if (!m_running)
                    {
                        client.Close();
                        return;
                    }
                    m_clients.Add(client);
                }
                Thread reader = new Thread(() => Serve(client));
                reader.IsBackground = true;
                reader.Name = "GameServer client";
                reader.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[HeadLength];
                while (m_running)
                {
                    if (!ReadFully(stream, head, HeadLength))
                    {
                        break;
                    }
                    int msgLength = (short)((head[0] << 8) | head[1]);
                    if (msgLength < HeadLength)
                    {
                        Console.WriteLine("[GameServer] bad frame length " + msgLength + ", closing");
                        break;
                    }
                    byte appid = head[2], cmdid = head[3], version = head[4], checkCode = head[5];
                    byte[] body = new byte[msgLength - HeadLength];
                    if (!ReadFully(stream, body, body.Length))
                    {
                        break;
                    }
                    try
                    {
                        BufferEncrypt.CrevasseBuffer(body, 0, body.Length, checkCode, BufferEncrypt.recvMap);
                    }
                    catch (FormatException e)
                    {
                        Console.WriteLine("[GameServer] " + e.Message + ", closing");
                        break;
                    }
                    Interlocked.Increment(ref FrameCount);
                    if (HeartCmd >= 0 && cmdid == HeartCmd)
                    {
                        Reply(stream, appid, (byte)HeartReplyCmd, version, new byte[0]);
                    }
                    else
                    {
                        Reply(stream, appid, cmdid, version, body);
                    }
                }
            }
            catch (Exception)
            {
                // the connection went away (Stop, or the client closed)
            }
            finally
            {
                lock (m_clients)
                {
                    m_clients.Remove(client);
                }
                client.Close();
            }
        }

        private static void Reply(NetworkStream stream, byte appid, byte cmdid, byte version, byte[] body)
        {
            int total = HeadLength + body.Length;
            byte[] frame = new byte[total];
            Array.Copy(body, 0, frame, HeadLength, body.Length);
            byte checkCode = (byte)BufferEncrypt.EncryptBuffer(frame, HeadLength, body.Length, BufferEncrypt.sendMap);
            frame[0] = (byte)(total >> 8);
            frame[1] = (byte)total;
            frame[2] = appid;
            frame[3] = cmdid;
            frame[4] = version;
            frame[5] = checkCode;
            stream.Write(frame, 0, frame.Length);
        }

        private static bool ReadFully(NetworkStream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }
    }
}
