// Stand-in for the system manager of the player SDK (Nova.Pluto.SDK): the server that the players
// (screens) connect to. The players are simulated in this process. They come from a players file named
// by the environment variable PLUTO_PLAYERS, else "players.txt" beside the executable; one player a
// line, '#' starts a comment line:  IP,MAC,Name,ScreenWidth,ScreenHeight,ConnectKey,TCP|UDP
// A TCP player really connects (TCP) to the server's command port when asked; a UDP player only
// reports itself. A player keeps its changed state (name, IP settings, having connected, what the
// module windows set) in a state file beside the players file (players.state.xml for players.txt),
// written when it changes and read with the players; the players file is their factory state. Every
// answer is raised as an event on the manager's own event thread, in the order the players gave
// them; each command a player receives is written as one line to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Nova.Pluto.SDK
{
    /// <summary>
    /// Server side of the player network: listens for the players, connects them and sends them
    /// the system commands (TCP) and the UDP commands.
    /// </summary>
    public class PlutoSystemManager
    {
        /// <summary>
        /// Address that asks every player to answer (PlutoManager's ConstInfo.ConnectAllIpAddress).
        /// </summary>
        public const string BroadcastAddress = "255.255.255.255";

        /// <summary>
        /// Loads the players file and their state file, and starts the event thread.
        /// </summary>
        public PlutoSystemManager()
        {
            _players = LoadPlayers();
            LoadState();
            Thread eventThread = new Thread(EventProc);
            eventThread.IsBackground = true;
            eventThread.Start();
        }

        /// <summary>A player connected or disconnected.</summary>
        public event SystemConnectChangedEventHandler SystemConnectChangedEvent;
        /// <summary>Answer to GetSystemInfomation.</summary>
        public event GetSystemInfoEventHandler GetSystemInfoEvent;
        /// <summary>A UDP-only player reported itself.</summary>
        public event UDPSearchClientInfoChangedEventHandler UDPSearchClientInfoChangedEvent;
        /// <summary>Answer to UDPRestartClient.</summary>
        public event UDPOperateResultArgsEventHandler UDPRestartClientEvent;
        /// <summary>Answer to UDPSetClientIPParameter.</summary>
        public event UDPOperateResultArgsEventHandler UDPSetClientIPEvent;
        /// <summary>Answer to UDPReadClientIPParameter.</summary>
        public event UDPReadClientIPEventHandler UDPReadClientIPEvent;
        /// <summary>Answer to SetSystemName.</summary>
        public event OperateResultEventHandler SetSystemNameEvent;

        /// <summary>UDP port of the server (given again to Initalize).</summary>
        public int UdpPort { get; private set; } = 7001;

        /// <summary>How long the server waits for a reply, in ms.</summary>
        public int WaitReplyTimeOut { get; set; }

        /// <summary>Most players connected at once; more are refused.</summary>
        public int MaxClinetCount { get; set; }

        /// <summary>
        /// Starts the server: listens (TCP) on each server IP at its command port. Returns 0, or 1
        /// when a listener cannot start (the ones started are stopped again). Players that were
        /// connected before connect again by themselves.
        /// </summary>
        public int Initalize(List<ServerParameter> serverList, int udpPort, int maxClientCount, string recvFolder)
        {
            lock (_sync)
            {
                UdpPort = udpPort;
                MaxClinetCount = maxClientCount;
                try
                {
                    foreach (ServerParameter server in serverList)
                    {
                        TcpListener listener = new TcpListener(IPAddress.Parse(server.ServerIP), server.ServerCmdPort);
                        _listeners.Add(listener);
                        listener.Start();
                    }
                }
                catch (SocketException)
                {
                    StopListeners();
                    return 1;
                }
                if (_listeners.Count == 0)
                {
                    return 1;
                }

                _started = true;
                foreach (TcpListener listener in _listeners)
                {
                    Thread acceptThread = new Thread(AcceptProc);
                    acceptThread.IsBackground = true;
                    acceptThread.Start(listener);
                }
                foreach (Player player in _players)
                {
                    if (player.IsTcp && player.WasConnected)
                    {
                        Connect(player, "");
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Stops listening and disconnects every player.
        /// </summary>
        public void Terminate()
        {
            lock (_sync)
            {
                _started = false;
                StopListeners();
                foreach (Player player in _players)
                {
                    Disconnect(player);
                }
            }
        }

        /// <summary>
        /// Asks the player at <paramref name="ip"/>, or every player for the broadcast address, to
        /// answer: a TCP player connects (SystemConnectChangedEvent, with the tag), a UDP-only
        /// player reports itself (UDPSearchClientInfoChangedEvent). False when the server is not
        /// started.
        /// </summary>
        public bool ConnectSystemByIP(string ip, string tag)
        {
            lock (_sync)
            {
                if (!_started)
                {
                    return false;
                }
                foreach (Player player in _players)
                {
                    if (ip != BroadcastAddress && player.Info.IP != ip)
                    {
                        continue;
                    }
                    Log(player, "ConnectSystemByIP " + ip + " " + tag);
                    if (player.IsTcp)
                    {
                        Connect(player, tag);
                    }
                    else
                    {
                        PlutoSystemInfo info = (PlutoSystemInfo)player.Info.Clone();
                        Post(() => UDPSearchClientInfoChangedEvent?.Invoke(this, new UDPSearchClientInfoChangedArgs(info)));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks a connected player for its info (GetSystemInfoEvent).
        /// </summary>
        public bool GetSystemInfomation(string mac)
        {
            return Send(mac, true, "GetSystemInfomation", (player, cause) =>
            {
                PlutoSystemInfo info = player == null ? null : (PlutoSystemInfo)player.Info.Clone();
                Post(() => GetSystemInfoEvent?.Invoke(this, new GetSystemInfoArgs(player != null, cause, info)));
            });
        }

        /// <summary>
        /// Renames a connected player (SetSystemNameEvent).
        /// </summary>
        public bool SetSystemName(string mac, string name)
        {
            return Send(mac, true, "SetSystemName " + name, (player, cause) =>
            {
                if (player != null)
                {
                    player.Info.Name = name;
                    SaveState();
                }
                Post(() => SetSystemNameEvent?.Invoke(this, new OperateResultArgs(player != null, cause)));
            });
        }

        /// <summary>
        /// Reads the IP settings of a UDP player (UDPReadClientIPEvent).
        /// </summary>
        public bool UDPReadClientIPParameter(string mac)
        {
            return Send(mac, false, "UDPReadClientIPParameter", (player, cause) =>
            {
                IPParameter ipParam = player == null ? null : CopyIP(player.IPParam);
                Post(() => UDPReadClientIPEvent?.Invoke(this, new UDPReadClientIPEventArgs(player != null, cause, ipParam)));
            });
        }

        /// <summary>
        /// Sets the IP settings of a UDP player (UDPSetClientIPEvent).
        /// </summary>
        public bool UDPSetClientIPParameter(string mac, IPParameter ipParam)
        {
            return Send(mac, false, "UDPSetClientIPParameter " + DescribeIP(ipParam), (player, cause) =>
            {
                if (player != null)
                {
                    player.IPParam = CopyIP(ipParam);
                    SaveState();
                }
                Post(() => UDPSetClientIPEvent?.Invoke(this, new UDPOperateResultArgs(player != null, cause)));
            });
        }

        /// <summary>
        /// Restarts a UDP player (UDPRestartClientEvent).
        /// </summary>
        public bool UDPRestartClient(string mac)
        {
            return Send(mac, false, "UDPRestartClient", (player, cause) =>
                Post(() => UDPRestartClientEvent?.Invoke(this, new UDPOperateResultArgs(player != null, cause))));
        }

        #region Players

        /// <summary>
        /// Delivers a command: finds the player by MAC (or IP), checks that it can be reached over
        /// the channel, writes the command to stdout and lets <paramref name="answer"/> act on it
        /// (player null and the cause set on failure). False when the server is not started.
        /// </summary>
        internal bool Send(string key, bool overTcp, string command, Action<Player, OperateFailureCause> answer)
        {
            lock (_sync)
            {
                if (!_started)
                {
                    return false;
                }
                Player player = Find(key);
                OperateFailureCause cause = OperateFailureCause.None;
                if (player == null)
                {
                    cause = OperateFailureCause.SystemNotExist;
                }
                else if (player.IsTcp != overTcp || (overTcp && !player.Connected))
                {
                    cause = OperateFailureCause.SystemNotReachable;
                    player = null;
                }
                else
                {
                    Log(player, command);
                }
                answer(player, cause);
            }
            return true;
        }

        /// <summary>
        /// Delivers a module window's command over TCP: the player carries it out (apply) and its
        /// answer, naming the MAC, is raised through the handler that <paramref name="handler"/>
        /// reads then. False when the server is not started.
        /// </summary>
        internal bool SendModuleCommand(object sender, string mac, string command, Action<Player> apply, Func<OperateResultEventHandler> handler)
        {
            return Send(mac, true, command, (player, cause) =>
            {
                if (player != null)
                {
                    apply(player);
                    SaveState();
                }
                Post(() => handler()?.Invoke(sender, new OperateResultArgs(player != null, cause, mac)));
            });
        }

        /// <summary>
        /// Queues an event to be raised on the event thread.
        /// </summary>
        internal void Post(Action raise)
        {
            _events.Add(raise);
        }

        /// <summary>
        /// A TCP player connects to the first listener; the accept thread completes the connection.
        /// A player already connected answers again at once. Call under the lock.
        /// </summary>
        internal void Connect(Player player, string tag)
        {
            if (player.Connected)
            {
                PlutoSystemInfo info = (PlutoSystemInfo)player.Info.Clone();
                Post(() => SystemConnectChangedEvent?.Invoke(this, new SystemConnectChangedArgs(info, true, tag)));
                return;
            }
            if (player.Connecting || !_started)
            {
                return;
            }
            player.Connecting = true;
            player.Tag = tag;
            TcpClient client = new TcpClient();
            player.Client = client;
            IPEndPoint server = (IPEndPoint)_listeners[0].LocalEndpoint;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    client.Connect(server);
                    byte[] hello = Encoding.UTF8.GetBytes(player.Info.MAC + "\n");
                    client.GetStream().Write(hello, 0, hello.Length);
                }
                catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException)
                {
                    lock (_sync)
                    {
                        if (player.Client == client)
                        {
                            player.Client = null;
                            player.Connecting = false;
                        }
                    }
                    client.Close();
                }
            });
        }

        /// <summary>
        /// Closes a player's connection and reports the disconnect if it was connected. Call under
        /// the lock.
        /// </summary>
        internal void Disconnect(Player player)
        {
            bool wasConnected = player.Connected;
            if (player.Client != null)
            {
                player.Client.Close();
            }
            if (player.Server != null)
            {
                player.Server.Close();
            }
            player.Client = null;
            player.Server = null;
            player.Connected = false;
            player.Connecting = false;
            if (wasConnected)
            {
                PlutoSystemInfo info = (PlutoSystemInfo)player.Info.Clone();
                Post(() => SystemConnectChangedEvent?.Invoke(this, new SystemConnectChangedArgs(info, false, "")));
            }
        }

        /// <summary>
        /// The player with this MAC or IP, or null.
        /// </summary>
        internal Player Find(string key)
        {
            foreach (Player player in _players)
            {
                if (string.Equals(player.Info.MAC, key, StringComparison.OrdinalIgnoreCase) || player.Info.IP == key)
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes one command a player received to standard output.
        /// </summary>
        internal static void Log(Player player, string command)
        {
            Console.WriteLine("Player " + player.Info.MAC + " (" + player.Info.IP + ") received: " + command);
        }

        /// <summary>
        /// Copy of IP settings.
        /// </summary>
        internal static IPParameter CopyIP(IPParameter ipParam)
        {
            return new IPParameter { EnableDHCP = ipParam.EnableDHCP, IP = ipParam.IP, SubnetMask = ipParam.SubnetMask, Gateway = ipParam.Gateway, DNS = ipParam.DNS };
        }

        /// <summary>
        /// IP settings as text for the command line.
        /// </summary>
        internal static string DescribeIP(IPParameter ipParam)
        {
            return "DHCP=" + ipParam.EnableDHCP + " IP=" + ipParam.IP + " Mask=" + ipParam.SubnetMask + " Gateway=" + ipParam.Gateway + " DNS=" + ipParam.DNS;
        }

        /// <summary>
        /// Writes the state of every player to the state file. Call under the lock.
        /// </summary>
        internal void SaveState()
        {
            XElement root = new XElement("Players");
            foreach (Player player in _players)
            {
                root.Add(new XElement("Player",
                    new XAttribute("MAC", player.Info.MAC),
                    new XAttribute("Name", player.Info.Name),
                    new XAttribute("WasConnected", player.WasConnected),
                    new XAttribute("EnableDHCP", player.IPParam.EnableDHCP),
                    new XAttribute("IP", player.IPParam.IP),
                    new XAttribute("SubnetMask", player.IPParam.SubnetMask),
                    new XAttribute("Gateway", player.IPParam.Gateway),
                    new XAttribute("DNS", player.IPParam.DNS),
                    StateAttribute("SoftwareFile", player.SoftwareFile),
                    StateAttribute("OSFile", player.OSFile),
                    StateAttribute("FontFile", player.FontFile),
                    StateAttribute("TimeZone", player.TimeZone),
                    new XAttribute("TimeSource", (int)player.TimeSource),
                    new XAttribute("IsSyncPlay", player.IsSyncPlay),
                    StateAttribute("Language", player.Language)));
            }
            root.Save(_stateFile);
        }

        /// <summary>
        /// An attribute of the state file for a state that a player may not have been given yet
        /// (none when the value is null).
        /// </summary>
        private static XAttribute StateAttribute(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        /// <summary>
        /// Gives the players the state kept in the state file, if there is one; a field the file
        /// does not hold keeps its value from the players file.
        /// </summary>
        private void LoadState()
        {
            if (!File.Exists(_stateFile))
            {
                return;
            }
            foreach (XElement element in XElement.Load(_stateFile).Elements("Player"))
            {
                Player player = Find((string)element.Attribute("MAC"));
                if (player == null)
                {
                    continue;
                }
                player.Info.Name = (string)element.Attribute("Name") ?? player.Info.Name;
                player.WasConnected = (bool?)element.Attribute("WasConnected") ?? player.WasConnected;
                player.IPParam.EnableDHCP = (bool?)element.Attribute("EnableDHCP") ?? player.IPParam.EnableDHCP;
                player.IPParam.IP = (string)element.Attribute("IP") ?? player.IPParam.IP;
                player.IPParam.SubnetMask = (string)element.Attribute("SubnetMask") ?? player.IPParam.SubnetMask;
                player.IPParam.Gateway = (string)element.Attribute("Gateway") ?? player.IPParam.Gateway;
                player.IPParam.DNS = (string)element.Attribute("DNS") ?? player.IPParam.DNS;
                player.SoftwareFile = (string)element.Attribute("SoftwareFile") ?? player.SoftwareFile;
                player.OSFile = (string)element.Attribute("OSFile") ?? player.OSFile;
                player.FontFile = (string)element.Attribute("FontFile") ?? player.FontFile;
                player.TimeZone = (string)element.Attribute("TimeZone") ?? player.TimeZone;
                player.TimeSource = (TimeSourceType)((int?)element.Attribute("TimeSource") ?? (int)player.TimeSource);
                player.IsSyncPlay = (bool?)element.Attribute("IsSyncPlay") ?? player.IsSyncPlay;
                player.Language = (string)element.Attribute("Language") ?? player.Language;
            }
        }

        /// <summary>
        /// Reads the players file; the state file is named after it.
        /// </summary>
        private List<Player> LoadPlayers()
        {
            List<Player> players = new List<Player>();
            string file = Environment.GetEnvironmentVariable("PLUTO_PLAYERS");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "players.txt");
            }
            _stateFile = Path.ChangeExtension(file, ".state.xml");
            if (!File.Exists(file))
            {
                return players;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(',');
                if (line.TrimStart().StartsWith("#") || fields.Length < 7)
                {
                    continue;
                }
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = fields[i].Trim();
                }
                Player player = new Player();
                player.Info = new PlutoSystemInfo(fields[0], fields[2], fields[1], int.Parse(fields[3]), int.Parse(fields[4]), fields[5], "", "", "");
                player.IsTcp = string.Equals(fields[6], "TCP", StringComparison.OrdinalIgnoreCase);
                player.IPParam = new IPParameter { IP = fields[0], SubnetMask = "255.255.255.0", Gateway = "", DNS = "" };
                players.Add(player);
            }
            return players;
        }

        /// <summary>
        /// Accepts the players' connections on one listener until it stops. A player first sends
        /// its MAC as one line.
        /// </summary>
        private void AcceptProc(object state)
        {
            TcpListener listener = (TcpListener)state;
            while (true)
            {
                TcpClient server;
                try
                {
                    server = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                string mac = null;
                try
                {
                    mac = new StreamReader(server.GetStream()).ReadLine();
                }
                catch (IOException)
                {
                }
                lock (_sync)
                {
                    Player player = Find(mac);
                    if (player == null || !player.Connecting)
                    {
                        server.Close();
                        continue;
                    }
                    if (!_started || _players.FindAll(p => p.Connected).Count >= MaxClinetCount)
                    {
                        server.Close();
                        Disconnect(player);
                        continue;
                    }
                    player.Server = server;
                    player.Connecting = false;
                    player.Connected = true;
                    player.WasConnected = true;
                    SaveState();
                    PlutoSystemInfo info = (PlutoSystemInfo)player.Info.Clone();
                    string tag = player.Tag;
                    Post(() => SystemConnectChangedEvent?.Invoke(this, new SystemConnectChangedArgs(info, true, tag)));
                }
            }
        }

        /// <summary>
        /// Raises the queued events one after another.
        /// </summary>
        private void EventProc()
        {
            foreach (Action raise in _events.GetConsumingEnumerable())
            {
                try
                {
                    raise();
                }
                catch (Exception ex) when (!(ex is ThreadAbortException))
                {
                    // A failing handler must not stop the players' answers.
                    Console.Error.WriteLine("Player event handler failed: " + ex);
                }
            }
        }

        private void StopListeners()
        {
            foreach (TcpListener listener in _listeners)
            {
                listener.Stop();
            }
            _listeners.Clear();
        }

        /// <summary>
        /// State of one simulated player.
        /// </summary>
        internal class Player
        {
            public PlutoSystemInfo Info;
            public bool IsTcp;
            public IPParameter IPParam;
            public TcpClient Client;
            public TcpClient Server;
            public bool Connecting;
            public bool Connected;
            public bool WasConnected;
            public string Tag;
            public DateTime Clock;
            public string PlayFile;
            public string SoftwareFile;
            public string OSFile;
            public string FontFile;
            public string TimeZone;
            public TimeSourceType TimeSource;
            public bool IsSyncPlay;
            public string Language;
        }

        #endregion

        private readonly object _sync = new object();
        private readonly List<Player> _players;
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        private bool _started;
        private string _stateFile;
    }
}
