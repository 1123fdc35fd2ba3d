/*
 * These tests run the main window's private handlers by name through TestSupport and check the
 * results in the window's own state: the client dictionary, `_netResult`, `_isSendCmd`, the saved
 * config file, and the command lines the players echo to the console. The constructor writes four
 * players to the players file, captures console output and starts the window. It then sets the
 * authorization password, connects over broadcast and waits until every player has settled.
 * Message boxes are answered by a polling timer. Dispose removes the players from the saved
 * config, stops the window and restores the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// Players connecting and disconnecting, refresh, rename, IP settings, restart and the periodic
    /// time correction, through FormMain's own handlers and the player stand-in.
    /// </summary>
    public class PlayerTests : IDisposable
    {
        /// <summary>
        /// The last two characters of each MAC equal the last octet of that player's IP in the
        /// players file. Received and the IP tests rebuild addresses from them, e.g. Lobby "...-21"
        /// gives 127.0.0.21.
        /// </summary>
        private const string Lobby = "00-11-22-33-44-21";
        private const string Hall = "00-11-22-33-44-22";
        private const string Door = "00-11-22-33-44-23";
        private const string Stage = "00-11-22-33-44-24";

        /// <summary>
        /// This field is not readonly because the restart test replaces it with a second window,
        /// and Dispose then cleans up and stops that newer window.
        /// </summary>
        private FormMain _form;
        /// <summary>
        /// This collects everything written to the console during the test, including player
        /// output; Received searches it.
        /// </summary>
        private readonly StringWriter _stdout = new StringWriter();
        /// <summary>
        /// The original console writer is captured when the object is built, so Dispose can put it
        /// back.
        /// </summary>
        private readonly TextWriter _oldStdout = Console.Out;

        /// <summary>
        /// Starts the main window with two authorized TCP players (KEY1), one unauthorized TCP
        /// player and one UDP-only player, all connected through the broadcast.
        /// </summary>
        public PlayerTests()
        {
            // Hall's key OTHER differs from the KEY1 password set below, so Hall is expected as
            // NotAuthorize. Door is UDP, so it is expected as UDPSearched rather than online.
            TestSupport.WritePlayers(
                "# test players",
                "127.0.0.21," + Lobby + ",Lobby,1920,1080,KEY1,TCP",
                "127.0.0.22," + Hall + ",Hall,1280,720,OTHER,TCP",
                "127.0.0.23," + Door + ",Door,800,600,KEY1,UDP",
                "127.0.0.24," + Stage + ",Stage,1920,1080,KEY1,TCP");
            // The writer is wrapped with Synchronized because players and handlers write from
            // several threads, and a bare StringWriter is not thread-safe.
            Console.SetOut(TextWriter.Synchronized(_stdout));
            _form = TestSupport.StartMainWindow();
            try
            {
                // The password is set before connecting, so the players keyed KEY1 come online as
                // soon as they connect.
                TestSupport.Set(_form, "_curAuthorizeInfo", new AuthorizeInfo { IsGetInfoSucceed = true, Password = "KEY1" });
                // Connecting to the broadcast address reaches all four players at once.
                Assert.True(Manager.ConnectSystemByIP(PlutoSystemManager.BroadcastAddress, "test"));
                // Every test starts only after all four players have reached their expected
                // states, so no test races the initial connection.
                TestSupport.WaitUntil(() => Status(Lobby) == ClientStatusType.OnLine && Status(Stage) == ClientStatusType.OnLine
                                            && Status(Hall) == ClientStatusType.NotAuthorize && Status(Door) == ClientStatusType.UDPSearched);
            }
            catch
            {
                // xUnit never calls Dispose on an object whose constructor threw, so a failed
                // setup cleans up here and then rethrows.
                Dispose();
                throw;
            }
        }

        /// <summary>Stops the window; the test players leave the saved config, so other tests do not see them.</summary>
        public void Dispose()
        {
            // The config cleanup is skipped when no client dictionary can be read from the window.
            Dictionary<string, ClientStatusInfo> clients = Clients;
            if (clients != null)
            {
                foreach (string mac in new[] { Lobby, Hall, Door, Stage })
                {
                    // Dictionary.Remove ignores absent keys, so players that are already gone
                    // cause no error.
                    clients.Remove(mac);
                }
                // The trimmed dictionary is saved with the window's current config, so a window
                // started later from the same file does not load these four players.
                StaticFunction.SaveSystemConfigFile(TestSupport.Get<string>(_form, "_configFilePath"),
                    TestSupport.Get<PlutoManagerConfigInfo>(_form, "_curConfigInfo"), clients);
            }
            // The console is restored only after the window stops, so output written while
            // stopping still lands in the captured buffer.
            TestSupport.StopMainWindow(_form);
            Console.SetOut(_oldStdout);
        }

        /// <summary>
        /// This reads the private field on every access, so after a window restart it follows the
        /// new window.
        /// </summary>
        private PlutoSystemManager Manager
        {
            get { return TestSupport.Get<PlutoSystemManager>(_form, "_plutoSystemManager"); }
        }

        private Dictionary<string, ClientStatusInfo> Clients
        {
            get { return TestSupport.Get<Dictionary<string, ClientStatusInfo>>(_form, "_clientStatusDic"); }
        }

        private ClientStatusType Status(string mac)
        {
            // A player with no entry counts as OffLine, so waits for OffLine also succeed when the
            // entry has been removed.
            return Clients.ContainsKey(mac) ? Clients[mac].StatusType : ClientStatusType.OffLine;
        }

        private bool Received(string mac, string command)
        {
            return _stdout.ToString().Contains(mac + " (127.0.0." + mac.Substring(15) + ") received: " + command);
        }

        /// <summary>A copy of a player's entry, as a selection in the list hands it over.</summary>
        private ClientStatusInfo Entry(string mac, ClientStatusType status)
        {
            // The entry is cloned, so changing the status does not touch the window's own entry.
            // Tests use this to present a player over a channel it does not have.
            ClientStatusInfo entry = (ClientStatusInfo)Clients[mac].Clone();
            entry.StatusType = status;
            return entry;
        }

        /// <summary>
        /// Answers the message boxes that open next, in turn, with the given answers (OK when none
        /// is given); the list gets the texts of each one answered.
        /// </summary>
        private static List<string> AnswerMessages(params DialogResult[] answers)
        {
            // Calling with no answers means one message box, answered OK.
            if (answers.Length == 0)
            {
                answers = new[] { DialogResult.OK };
            }
            List<string> texts = new List<string>();
            // `last` keeps a box that is still closing from being counted and answered a second
            // time on the next tick.
            Form last = null;
            // Every 50 ms the timer scans the open forms for a newly shown message box.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Message boxes are recognized by their type name alone.
                foreach (Form f in Application.OpenForms)
                {
                    if (f != last && f.Visible && f.GetType().Name == "CustomMessageBoxForm")
                    {
                        last = f;
                        string text = "";
                        // The recorded text is every top-level control's Text, each followed by a
                        // newline, so button captions are included.
                        foreach (Control c in f.Controls)
                        {
                            text += c.Text + "\n";
                        }
                        texts.Add(text);
                        // The n-th box shown gets the n-th answer. For example,
                        // AnswerMessages(Yes, OK) answers a confirmation with Yes and the result
                        // box after it with OK.
                        f.DialogResult = answers[texts.Count - 1];
                        if (texts.Count == answers.Length)
                        {
                            // After the last answer the timer is disposed, so later boxes stay
                            // open. If fewer boxes appear than answers given, the timer keeps
                            // polling.
                            timer.Dispose();
                        }
                        break;
                    }
                }
            };
            timer.Start();
            // The list is returned empty and filled by the timer later, so callers wait on its
            // Count.
            return texts;
        }

        private NetWorkResult NetResult
        {
            get { return TestSupport.Get<NetWorkResult>(_form, "_netResult"); }
        }

        [Fact]
        public void PlayersConnectAndDisconnectWithTheirStatusAndTheConfigIsSaved()
        {
            string config = TestSupport.Get<string>(_form, "_configFilePath");
            // The broadcast connection has already saved the UDP player into the config file.
            Assert.Contains(Door, File.ReadAllText(config));
            // The write time is backdated one hour, so any save during the test shows as a later
            // time even on a coarse file-system clock.
            File.SetLastWriteTime(config, DateTime.Now.AddHours(-1));
            DateTime before = File.GetLastWriteTime(config);

            // The server stops: every player disconnects and is OffLine.
            TestSupport.Call(_form, "TerminateServer");
            TestSupport.WaitUntil(() => Status(Lobby) == ClientStatusType.OffLine && Status(Hall) == ClientStatusType.OffLine);
            // Disconnecting the players rewrites the config.
            Assert.True(File.GetLastWriteTime(config) > before);

            // The server starts again: the TCP players reconnect by themselves, the UDP one does not.
            TestSupport.Call(_form, "CompleteTerminateServer", IPHelper.GetIPParameterList(), true);
            TestSupport.WaitUntil(() => Status(Lobby) == ClientStatusType.OnLine && Status(Hall) == ClientStatusType.NotAuthorize);
            // Door is only reached by broadcast, and nothing reconnects it after the restart.
            Assert.Equal(ClientStatusType.OffLine, Status(Door));
        }

        [Fact]
        public void RefreshAsksConnectedPlayersForTheirInfoAndOthersToConnect()
        {
            // The name changes only on the player's side, so the window can learn it only by
            // asking the player again.
            Manager.SetSystemName(Lobby, "Lobby renamed on the device");
            // Lobby is online and Hall is not authorized, so one refresh covers both branches: an
            // info request for Lobby and a connect request for Hall.
            TestSupport.Call(_form, "ClientListView_UC_RefreshSelectedClientEvent", null,
                new OperateSelectedClientEventArgs(new List<ClientStatusInfo> { Clients[Lobby], Clients[Hall] }));
            // The pending connect list empties once the requested connections have finished.
            TestSupport.WaitUntil(() => TestSupport.Get<List<ClientStatusInfo>>(_form, "_connectClientInfoList").Count == 0);
            Assert.Equal("Lobby renamed on the device", Clients[Lobby].ClientInfo.SystemInfo.Name);
            Assert.True(Received(Lobby, "GetSystemInfomation"));
            Assert.True(Received(Hall, "ConnectSystemByIP 127.0.0.22"));
        }

        [Fact]
        public void RenameGoesThroughTheDialogAndIsRefusedOverTheWrongChannel()
        {
            // These are filled inside the dialog callback and checked after the handler returns.
            string emptyError = null, duplicateError = null;
            TestSupport.WhenShown(f => f is Frm_ClientInfo, f =>
            {
                Control name = TestSupport.Find<Control>(f, "textBox_NewName");
                Button ok = TestSupport.Find<Button>(f, "button_OK");
                // A whitespace-only name must be refused with an error text.
                name.Text = " ";
                ok.PerformClick();
                emptyError = ((Frm_ClientInfo)f).ErrorText;
                // Reusing another player's name must also be refused.
                name.Text = "Hall";
                ok.PerformClick();
                duplicateError = ((Frm_ClientInfo)f).ErrorText;
                // This name is accepted and closes the dialog.
                name.Text = "Lobby Two";
                ok.PerformClick();
            });
            // One OK answers the result message shown after the rename.
            List<string> messages = AnswerMessages();
            TestSupport.Call(_form, "ClientListView_UC_RenameClientEvent", null, new RenameClientEventArgs(Lobby));
            TestSupport.WaitUntil(() => messages.Count == 1);
            Assert.NotEmpty(emptyError);
            Assert.NotEmpty(duplicateError);
            Assert.Equal("Lobby Two", Clients[Lobby].ClientInfo.SystemInfo.Name);
            // The new name is also written to the saved config.
            Assert.Contains("Lobby Two", File.ReadAllText(TestSupport.Get<string>(_form, "_configFilePath")));
            Assert.Equal(NetWorkResult.Successful, NetResult);

            // The UDP-only player cannot be renamed (the name goes over TCP).
            messages = AnswerMessages();
            // RenameClient is run on a pool thread while this thread waits for the message box
            // count.
            System.Threading.ThreadPool.QueueUserWorkItem(s => TestSupport.Call(_form, "RenameClient", Door, "Door Two"));
            TestSupport.WaitUntil(() => messages.Count == 1);
            // Door is UDPSearched, so the TCP rename fails and its name stays unchanged.
            Assert.Equal(NetWorkResult.SystemNotReachable, NetResult);
            Assert.Equal("Door", Clients[Door].ClientInfo.SystemInfo.Name);
        }

        [Fact]
        public void PlayersKeepTheirNameAndConnectAgainWhenTheProgramStartsAgain()
        {
            // The rename finishes, and its message box is answered, before the window is replaced.
            List<string> messages = AnswerMessages();
            System.Threading.ThreadPool.QueueUserWorkItem(s => TestSupport.Call(_form, "RenameClient", Lobby, "Lobby Two"));
            TestSupport.WaitUntil(() => messages.Count == 1);

            // A new window reads the players' state: the TCP players connect by themselves (online or
            // not authorized, by the saved authorization), the renamed one by its new name.
            TestSupport.StopMainWindow(_form);
            _form = TestSupport.StartMainWindow();
            // Either OnLine or NotAuthorize is accepted here, because the new window applies its
            // saved authorization.
            TestSupport.WaitUntil(() => Status(Lobby) != ClientStatusType.OffLine && Status(Stage) != ClientStatusType.OffLine);
            Assert.Equal("Lobby Two", Clients[Lobby].ClientInfo.SystemInfo.Name);
            // The UDP player is not reconnected at start, so it stays OffLine.
            Assert.Equal(ClientStatusType.OffLine, Status(Door));
        }

        [Fact]
        public void IPSettingsAreSetAndReadBackOverTcpAndUdp()
        {
            // The loop covers one TCP player and one UDP-only player, so both channels are checked
            // for set and read.
            foreach (string mac in new[] { Lobby, Door })
            {
                ClientStatusInfo entry = Clients[mac];
                // The new address keeps the last octet, e.g. Lobby becomes 127.0.1.21.
                string newIP = "127.0.1." + mac.Substring(15);
                List<string> messages = AnswerMessages();
                TestSupport.Call(_form, "ConfigIPFrm_ApplySetIPParameterEvent", null,
                    new SetIPParameterEventArgs(entry, false, newIP, "255.0.0.0", "127.0.0.1", "127.0.0.53"));
                // `_isSendCmd` turns false once the command has finished.
                TestSupport.WaitUntil(() => messages.Count == 1 && !TestSupport.Get<bool>(_form, "_isSendCmd"));
                Assert.Equal(NetWorkResult.NoError, NetResult);

                // The read answer is what is saved for the player: the value set before.
                string ipFile = ConstInfo.GETCLIENTIPINFO_TEMP_FOLDER.ToString() + mac + "\\" + ConstInfo.IPINFO_FILENAME;
                // The saved IP file is deleted, so the following check can only pass if the read
                // rewrites the file.
                File.Delete(ipFile);
                TestSupport.Call(_form, "ConfigIPFrm_ReadIPParameterEvent", null, new ReadIPParameterEventArgs(entry));
                // The read command depends on the player's channel: TCP for Lobby, UDP for Door.
                string read = mac == Lobby ? "GetPlutoSystemIPConfig" : "UDPReadClientIPParameter";
                TestSupport.WaitUntil(() => Received(mac, read) && !TestSupport.Get<bool>(_form, "_isSendCmd"));
                Assert.Equal(NetWorkResult.NoError, NetResult);
                Assert.Contains(newIP, File.ReadAllText(ipFile));
            }

            // A UDP read of a TCP player fails with its cause and a message.
            List<string> failure = AnswerMessages();
            // Lobby is presented with a UDP status, so the read goes over UDP to a player that
            // only answers TCP.
            TestSupport.Call(_form, "ConfigIPFrm_ReadIPParameterEvent", null,
                new ReadIPParameterEventArgs(Entry(Lobby, ClientStatusType.UdpConnectStatus)));
            TestSupport.WaitUntil(() => failure.Count == 1 && !TestSupport.Get<bool>(_form, "_isSendCmd"));
            Assert.Equal(NetWorkResult.SystemNotReachable, NetResult);
        }

        [Fact]
        public void RestartReconnectsTcpPlayersAndReportsAnUnreachableOne()
        {
            // The event is raised from other threads, so the list is locked while adding.
            List<string> changes = new List<string>();
            Manager.SystemConnectChangedEvent += (s, e) => { lock (changes) changes.Add(e.SystemInfo.MAC + " " + e.IsConnect); };
            // Yes confirms the restart, and OK dismisses the result message.
            List<string> messages = AnswerMessages(DialogResult.Yes, DialogResult.OK);
            TestSupport.Call(_form, "ClientListView_UC_RestartSelectedClientEvent", null,
                new OperateSelectedClientEventArgs(new List<ClientStatusInfo> { Clients[Lobby], Clients[Door] }));
            // The wait covers both boxes, Lobby back online, and its two connection changes.
            TestSupport.WaitUntil(() => messages.Count == 2 && Status(Lobby) == ClientStatusType.OnLine && changes.Count == 2);
            Assert.Equal(NetWorkResult.NoError, NetResult);
            Assert.True(Received(Lobby, "RestartPlutoSystem"));
            Assert.True(Received(Door, "UDPRestartClient"));
            // Only Lobby reports connection changes, disconnecting and then reconnecting in that
            // order; the UDP restart of Door raises none.
            Assert.Equal(new[] { Lobby + " False", Lobby + " True" }, changes);

            // The UDP-only player cannot be restarted over TCP: the message gives the reason.
            messages = AnswerMessages(DialogResult.Yes, DialogResult.OK);
            TestSupport.Call(_form, "ClientListView_UC_RestartSelectedClientEvent", null,
                new OperateSelectedClientEventArgs(new List<ClientStatusInfo> { Entry(Door, ClientStatusType.TcpConnectStatus) }));
            TestSupport.WaitUntil(() => messages.Count == 2);
            Assert.Equal(NetWorkResult.SystemNotReachable, NetResult);
            // The second box, the result, contains the standard text for SystemNotReachable.
            Assert.Contains(NetWorkResultConvert.GetNetWorkResultString(NetWorkResult.SystemNotReachable, ""), messages[1]);
        }

        [Fact]
        public void TimeCorrectionSetsTheClockOfConnectedPlayersThatNeedIt()
        {
            // Stage is marked as not needing a sync, and Hall needs one but is only NotAuthorize,
            // so Lobby alone qualifies.
            TestSupport.Call(_form, "CorrectTimeFrm_CorrectTimeModeChanged", null, new CorrectTimeModeChangedEventArgs(
                new Dictionary<string, SynTimeType> { { Lobby, SynTimeType.UnSync }, { Stage, SynTimeType.NotNeedSync }, { Hall, SynTimeType.UnSync } }));
            TestSupport.Call(_form, "CorrectTimeFrm_CorrectTimeInfoChanged", null, new CorrectTimeInfoChangedEventArgs(
                new CorrectTimeInfo { CorrectTimeInterval = 200, CorrectTimeSource = TimeSourceType.Net, TimeAreaName = "UTC" }));
            // The negative checks after this only show that nothing reached Stage or Hall by the
            // time Lobby's command arrived.
            TestSupport.WaitUntil(() => Received(Lobby, "SetSystemTimeByPeriod"));
            Assert.False(Received(Stage, "SetSystemTimeByPeriod"));
            Assert.False(Received(Hall, "SetSystemTimeByPeriod"));
        }
    }
}
