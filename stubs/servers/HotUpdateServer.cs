// Stand-in for the game's hot-update server and its CDN (not part of this repository): a small HTTP/1.1
// server on 127.0.0.1 only (TcpListener). A POST (AssetUpdateManager's game-info request, a CTSGameInfo
// JSON) is answered with an AssetGameRoot whose cdnUrl points at this server: one AssetGameInfo per game
// of the folder's version list, updateType RESNONE for the main game when the posted resVersion equals
// the folder's version, otherwise RESFORCE. A GET serves the file under the folder (the remote version
// list assetVersion.json, the file list assetFileList.json, the game files, an app package).
// The code's fixed phpUrl host is reached by HTTP_PROXY=http://127.0.0.1:PORT: HttpClient then sends the
// absolute URL, and the path is taken from the request's raw target.
// Started by the tests and by examples/Host: new HotUpdateServer(folder).Start(), Url, Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace StandInServers
{
    public class HotUpdateServer
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        private readonly string m_folder;
        private readonly int m_requestedPort;
        private TcpListener m_listener;
        private volatile bool m_running;

        /// <summary>Lets the host or a test change the answer (updateType, title, content, ...) before it is sent.</summary>
        public Action<AssetGameRoot> OnGameInfo;
        /// <summary>This many game-info requests are answered 503 (server unreachable) before answers resume.</summary>
        public int FailGameInfo;
        /// <summary>The name of the main game (AssetGameRoot.mainGameName).</summary>
        public string MainGameName = "game";
        /// <summary>Every request: "POST /sys/hotUpdate 200", "GET /game/lua/Main.lua 200", ...</summary>
        public readonly List<string> Log = new List<string>();
        /// <summary>The body of the last game-info request.</summary>
        public string LastGameInfoRequest;

        public HotUpdateServer(string folder, int port = 0)
        {
            m_folder = Path.GetFullPath(folder);
            m_requestedPort = port;
        }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, m_requestedPort);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "HotUpdateServer" }.Start();
        }

        public void Stop()
        {
            m_running = false;
            if (m_listener != null) m_listener.Stop();
        }

        public string[] GetLog()
        {
            lock (Log) return Log.ToArray();
        }

        void AcceptLoop()
        {
            while (m_running)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string head = ReadHead(stream);
                    if (head == null) return;
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] requestLine = lines[0].Split(' ');
                    int length = 0;
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) break;
                        read += n;
                    }
                    string path = GetPath(requestLine[1]);
                    int status;
                    byte[] answer = requestLine[0] == "POST" ? AnswerGameInfo(Encoding.UTF8.GetString(body), out status) : ReadFile(path, out status);
                    lock (Log) Log.Add(requestLine[0] + " " + path + " " + status);
                    string reply = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Error") + "\r\nContent-Length: " + answer.Length
                        + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n";
                    byte[] replyHead = Encoding.ASCII.GetBytes(reply);
                    stream.Write(replyHead, 0, replyHead.Length);
                    stream.Write(answer, 0, answer.Length);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    // A broken request must not end the process (an exception on this thread would).
                    Console.WriteLine("[HotUpdateServer] " + e.Message);
                }
            }
        }

        static string ReadHead(NetworkStream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                bytes.Add((byte)b);
                int n = bytes.Count;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                    return Encoding.ASCII.GetString(bytes.ToArray(), 0, n - 4);
            }
        }

        /// <summary>"/a/b?v=1" or, through the proxy setting, "http://host:port/a/b?v=1" -> "/a/b".</summary>
        static string GetPath(string target)
        {
            if (!target.StartsWith("/")) target = new Uri(target).PathAndQuery;
            int query = target.IndexOf('?');
            if (query >= 0) target = target.Substring(0, query);
            return Uri.UnescapeDataString(target);
        }

        byte[] ReadFile(string path, out int status)
        {
            string file = Path.GetFullPath(Path.Combine(m_folder, path.TrimStart('/')));
            if (!file.StartsWith(m_folder + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                status = 404;
                return new byte[0];
            }
            status = 200;
            return File.ReadAllBytes(file);
        }

        byte[] AnswerGameInfo(string request, out int status)
        {
            LastGameInfoRequest = request;
            if (FailGameInfo > 0)
            {
                FailGameInfo--;
                status = 503;
                return new byte[0];
            }
            CTSGameInfo client = JsonSerializer.Deserialize<CTSGameInfo>(request, JsonOptions);
            AssetGameVersions versions = JsonSerializer.Deserialize<AssetGameVersions>(File.ReadAllText(Path.Combine(m_folder, "assetVersion.json")), JsonOptions);
            var root = new AssetGameRoot();
            root.result = 0;
            root.cdnUrl = Url;
            root.appUrl = Url + "game.apk";
            root.mainGameName = MainGameName;
            root.upSizeScaling = 1f;
            var games = new List<AssetGameInfo>();
            foreach (AssetGameVersion v in versions.assetGameVersions)
            {
                var game = new AssetGameInfo();
                game.gameName = v.gameName;
                game.dependVersion = v.version;
                game.updateType = v.gameName == MainGameName && client != null && v.version == client.resVersion ? (int)AssetUpdater.UpdateType.RESNONE : (int)AssetUpdater.UpdateType.RESFORCE;
                games.Add(game);
            }
            root.assetGames = games.ToArray();
            if (OnGameInfo != null) OnGameInfo(root);
            status = 200;
            return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(root, JsonOptions));
        }

        /// <summary>
        /// Writes folder/assetFileList.json: one node per sub-folder (game), each file with its path
        /// relative to folder, MD5 and size.
        /// </summary>
        public static void WriteFileList(string folder)
        {
            var nodes = new List<AssetFileNode>();
            foreach (string dir in Directory.GetDirectories(folder))
            {
                var node = new AssetFileNode();
                node.gameName = Path.GetFileName(dir);
                var files = new List<AssetFileInfo>();
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    var info = new AssetFileInfo();
                    info.fileName = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    using (var md5 = MD5.Create())
                        info.md5 = Convert.ToHexString(md5.ComputeHash(File.ReadAllBytes(file))).ToLowerInvariant();
                    info.size = (ulong)new FileInfo(file).Length;
                    files.Add(info);
                }
                files.Sort((a, b) => string.CompareOrdinal(a.fileName, b.fileName));
                node.assetFiles = files.ToArray();
                nodes.Add(node);
            }
            var root = new AssetFileRoot();
            root.assetNodes = nodes.ToArray();
            File.WriteAllText(Path.Combine(folder, "assetFileList.json"), JsonSerializer.Serialize(root, JsonOptions));
        }
    }
}
