/*
 * Drives each module window of the main window through its private menu handlers and controls by
 * reflection via TestSupport, then checks three places: the config file as reloaded from disk, the
 * per-player state returned by the system manager's Find, and the main window's own fields. The
 * constructor connects three players by broadcast and waits until two are online and one is not
 * authorized. xUnit builds a fresh instance for each test, so every test gets its own window,
 * which Dispose stops. Each test opens its module with Open, moves values away from the current
 * ones, selects rows by the MAC kept in each item's Tag, clicks, and ends with
 * RefreshReachesConnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// The module windows (client control, time sync, play management, online upgrade, fonts,
    /// languages) opened from the main window's menu, each listing the players, saving its change
    /// through FormMain's handler and handing its refresh to the connect run; each but the time
    /// sync sends its command to the selected online, authorized players.
    /// </summary>
    public class ModuleTests : IDisposable
    {
        /// <summary>
        /// These MACs are the ones written by WritePlayers, and they key the list items' Tag, the
        /// status dictionary and Sent.
        /// </summary>
        private const string Lobby = "00-11-22-33-44-21";
        private const string Hall = "00-11-22-33-44-22";
        private const string Guest = "00-11-22-33-44-23";

        private readonly FormMain _form;

        /// <summary>Starts the main window with two authorized TCP players and one not authorized, all connected.</summary>
        public ModuleTests()
        {
            // Guest carries KEY9 while the password set below is KEY1, and the wait that follows
            // expects exactly that player to end as NotAuthorize.
            TestSupport.WritePlayers(
                "127.0.0.21," + Lobby + ",Lobby,1920,1080,KEY1,TCP",
                "127.0.0.22," + Hall + ",Hall,1920,1080,KEY1,TCP",
                "127.0.0.23," + Guest + ",Guest,1920,1080,KEY9,TCP");
            _form = TestSupport.StartMainWindow();
            // Set before connecting, so every player found is already judged against this
            // password.
            TestSupport.Set(_form, "_curAuthorizeInfo", new AuthorizeInfo { IsGetInfoSucceed = true, Password = "KEY1" });
            TestSupport.Get<PlutoSystemManager>(_form, "_plutoSystemManager").ConnectSystemByIP(PlutoSystemManager.BroadcastAddress, "test");
            // Guest must be present too, as NotAuthorize, because the client control test selects
            // it and Item would find no row otherwise.
            TestSupport.WaitUntil(() => new[] { Lobby, Hall }.All(mac => Clients.ContainsKey(mac) && Clients[mac].StatusType == ClientStatusType.OnLine)
                && Clients.ContainsKey(Guest) && Clients[Guest].StatusType == ClientStatusType.NotAuthorize);
        }

        public void Dispose()
        {
            TestSupport.StopMainWindow(_form);
        }

        [Fact]
        public void ClientControlSavesTimeZoneAndSourceAndSetsThemOnTheSelectedAuthorizedPlayers()
        {
            Frm_ClientControl frm = Open<Frm_ClientControl>("ToolStripMenuItem_ClientControl_Click", "_clientControlFrm");
            // Values other than the saved ones, so that a saved config of an earlier run cannot pass.
            ComboBox zones = TestSupport.Get<ComboBox>(frm, "comboBox_TimeZone");
            // The modulo wraps the last zone round to the first, so a different zone is chosen
            // whenever there are at least two.
            zones.SelectedIndex = (zones.SelectedIndex + 1) % zones.Items.Count;
            ComboBox source = TestSupport.Get<ComboBox>(frm, "comboBox_TimeSource");
            // Flips between index 0 and 1 (0 becomes 1, 1 becomes 0), which holds only while the
            // list has those two sources.
            source.SelectedIndex = 1 - source.SelectedIndex;
            // Guest is selected on purpose, to check that a player that is not authorized is
            // skipped rather than sent to.
            Select(frm, Lobby, Hall, Guest);
            Click(frm, "button_Apply");

            PlutoManagerConfigInfo saved = SavedConfig();
            // The combo index is cast straight to TimeSourceType, so the items are taken to be in
            // enum order.
            Assert.Equal((TimeSourceType)source.SelectedIndex, saved.ClientTimeSource);
            Assert.Equal(((TimeZoneInfo)zones.SelectedItem).Id, saved.ClientTimeZone.Id);
            // Hall is checked for the zone and Lobby for the source, each read from that player's
            // state.
            Assert.Equal(saved.ClientTimeZone.Id, Sent<string>(Hall, "TimeZone"));
            Assert.Equal(saved.ClientTimeSource, Sent<TimeSourceType>(Lobby, "TimeSource"));
            // The player that is not authorized is sent nothing and reported so; the others answer.
            Assert.Null(Sent<string>(Guest, "TimeZone"));
            // GetText takes a key and a fallback text; building the expected line from it keeps
            // the check valid in any interface language.
            string ok = (string)TestSupport.Call(frm, "GetText", "SendSucceed", "成功");
            // The players answer asynchronously, so the lines are awaited; each reads "name (IP):
            // text".
            TestSupport.WaitUntil(() => ResultLines(frm).Contains("Lobby (127.0.0.21): " + ok) && ResultLines(frm).Contains("Hall (127.0.0.22): " + ok));
            Assert.Contains("Guest (127.0.0.23): " + TestSupport.Call(frm, "GetText", "NotAuthorizeNotSent", "未授权,未发送"), ResultLines(frm));
            RefreshReachesConnect(frm);
        }

        [Fact]
        public void SyncCorrectTimeSettingsAndModesReachTheCorrectionAndAreSaved()
        {
            Frm_SyncCorrectTime frm = Open<Frm_SyncCorrectTime>("ToolStripMenuItem_SyncCorrectTime_Click", "_correctTimeFrm");
            NumericUpDown minutes = TestSupport.Get<NumericUpDown>(frm, "numericUpDown_Interval");
            // Keeps the value within 1 to 100 and always changes it: 5 becomes 6, and 100 becomes
            // 0 + 1 = 1.
            minutes.Value = minutes.Value % 100 + 1;
            // The interval is kept in milliseconds, so 6 minutes gives 360000.
            int interval = (int)minutes.Value * 60000;
            ComboBox source = TestSupport.Get<ComboBox>(frm, "comboBox_TimeSource");
            source.SelectedIndex = 1 - source.SelectedIndex;
            Click(frm, "button_Apply");
            // Apply must update the live correction object held by the main window, not only the
            // saved config.
            CycleCorrectTime cycle = TestSupport.Get<CycleCorrectTime>(_form, "_cycleCorrectTime");
            Assert.Equal(interval, cycle.SyncTimeConfigInfo.CorrectTimeInterval);
            Assert.Equal((TimeSourceType)source.SelectedIndex, cycle.SyncTimeConfigInfo.CorrectTimeSource);
            Assert.Equal(interval, SavedConfig().SyncCorrectTimeInfo.CorrectTimeInterval);

            // The mode is set on the selected player only (a mode other than its saved one).
            SynTimeType hallMode = Clients[Hall].ClientInfo.ClientCorrectTimeType;
            // Chooses a mode that differs from Lobby's current one: SpecialCorrect turns into
            // UnSync, and any other mode into SpecialCorrect.
            SynTimeType mode = Clients[Lobby].ClientInfo.ClientCorrectTimeType == SynTimeType.SpecialCorrect ? SynTimeType.UnSync : SynTimeType.SpecialCorrect;
            Select(frm, Lobby);
            // The mode is cast to an index, so the combo items are taken to follow the enum order.
            TestSupport.Get<ComboBox>(frm, "comboBox_Mode").SelectedIndex = (int)mode;
            Click(frm, "button_SetMode");
            Dictionary<string, ClientStatusInfo> saved = SavedClients();
            Assert.Equal(mode, saved[Lobby].ClientInfo.ClientCorrectTimeType);
            // Setting a mode also marks the player for correction.
            Assert.True(saved[Lobby].ClientInfo.IsCorrectTime);
            // Hall was not selected, so its saved mode must be left as it was.
            Assert.Equal(hallMode, saved[Hall].ClientInfo.ClientCorrectTimeType);
            List<ClientStatusInfo> cycleClients = TestSupport.Get<List<ClientStatusInfo>>(cycle, "_clientStatusList");
            Assert.Equal(mode, cycleClients.First(c => c.ClientInfo.SystemInfo.MAC == Lobby).ClientInfo.ClientCorrectTimeType);
            // A status refresh that carries another mode does not undo it in the correction.
            ClientStatusInfo refresh = (ClientStatusInfo)Clients[Lobby].Clone();
            refresh.ClientInfo.ClientCorrectTimeType = SynTimeType.NoSyn;
            TestSupport.Call(_form, "UpdateOneClientStatus", false, refresh, false, false);
            // Read again after the refresh in case the list was replaced.
            cycleClients = TestSupport.Get<List<ClientStatusInfo>>(cycle, "_clientStatusList");
            Assert.Equal(mode, cycleClients.First(c => c.ClientInfo.SystemInfo.MAC == Lobby).ClientInfo.ClientCorrectTimeType);
            RefreshReachesConnect(frm);

            // As the class's usage note has it, the settings may be given before InitAllInfo.
            CycleCorrectTime unstarted = new CycleCorrectTime(null, new CorrectTimeInfo());
            unstarted.SyncTimeConfigInfo = cycle.SyncTimeConfigInfo;
            Assert.Equal(interval, unstarted.SyncTimeConfigInfo.CorrectTimeInterval);
        }

        [Fact]
        public void PlayManagementSavesAndTellsWhichPlayersPlayInSync()
        {
            Frm_PlayManagement frm = Open<Frm_PlayManagement>("ToolStripMenuItem_PlayManagement_Click", "_playManagement");
            // Hall is given the opposite of its current state and Lobby the opposite of Hall, so
            // the two players end with different values.
            bool hall = !Item(frm, Hall).Checked;
            Item(frm, Hall).Checked = hall;
            Item(frm, Lobby).Checked = !hall;
            Select(frm, Lobby, Hall);
            Click(frm, "button_ApplySyncPlay");
            Assert.Equal(hall, SavedClients()[Hall].ClientInfo.IsSyncPlay);
            Assert.Equal(!hall, SavedClients()[Lobby].ClientInfo.IsSyncPlay);
            // Each player receives its own checkbox state, not a single shared value.
            Assert.Equal(hall, Sent<bool>(Hall, "IsSyncPlay"));
            Assert.Equal(!hall, Sent<bool>(Lobby, "IsSyncPlay"));
            RefreshReachesConnect(frm);
        }

        [Fact]
        public void OnlineUpgradeSavesAndSendsEachUpgradeFile()
        {
            Frm_OnlineUpgrade frm = Open<Frm_OnlineUpgrade>("ToolStripMenuItem_Upgrade_Click", "_upgradeClient");
            // Random names keep runs apart; the files are empty because only their paths are
            // checked.
            string software = "/tmp/" + Guid.NewGuid().ToString("N") + ".pkg", os = "/tmp/" + Guid.NewGuid().ToString("N") + ".img";
            File.WriteAllText(software, "");
            File.WriteAllText(os, "");
            // Called directly in place of the file dialog; the path is written to the config at
            // once.
            TestSupport.Call(frm, "SetUpgradeFile", UpgradeType.UpgradeSoftware, software);
            TestSupport.Call(frm, "SetUpgradeFile", UpgradeType.UpgradeOSProduct, os);
            Assert.Equal(software, SavedConfig().UpgradeClientSoftwarePath);
            Assert.Equal(os, SavedConfig().UpgradeClientOSPath);
            // A cancelled file choice changes nothing.
            TestSupport.Call(frm, "SetUpgradeFile", UpgradeType.UpgradeOSProduct, null);
            Assert.Equal(os, SavedConfig().UpgradeClientOSPath);
            Select(frm, Lobby, Hall);
            // Each button sends its own kind of file, checked below on one player each.
            Click(frm, "button_UpgradeSoftware");
            Click(frm, "button_UpgradeOS");
            Assert.Equal(software, Sent<string>(Hall, "SoftwareFile"));
            Assert.Equal(os, Sent<string>(Lobby, "OSFile"));
            RefreshReachesConnect(frm);
        }

        [Fact]
        public void FontManagementSavesAndSendsTheFontFileAndClosesWhenAnotherModuleOpens()
        {
            Frm_FontManagement frm = Open<Frm_FontManagement>("ToolStripMenuItem_FontManagement_Click", "_fontManagementFrm");
            string fonts = "/tmp/" + Guid.NewGuid().ToString("N") + ".zip";
            File.WriteAllText(fonts, "");
            TestSupport.Call(frm, "SetFontFile", fonts);
            Assert.Equal(fonts, SavedConfig().UpdateFontLibFilePath);
            Select(frm, Lobby, Hall);
            Click(frm, "button_UpdateFont");
            Assert.Equal(fonts, Sent<string>(Lobby, "FontFile"));
            Assert.Equal(fonts, Sent<string>(Hall, "FontFile"));
            RefreshReachesConnect(frm);

            // Opening another module must dispose the open one and clear its field in the main
            // window.
            Open<Frm_LangManagement>("ToolStripMenuItem_LangManagement_Click", "_langManagementFrm");
            Assert.True(frm.IsDisposed);
            Assert.Null(TestSupport.Get<Frm_FontManagement>(_form, "_fontManagementFrm"));
        }

        [Fact]
        public void LangManagementShowsTheLanguagesWithTheCurrentOneAndSetsTheChosenOneOnThePlayers()
        {
            Frm_LangManagement frm = Open<Frm_LangManagement>("ToolStripMenuItem_LangManagement_Click", "_langManagementFrm");
            ListBox langs = TestSupport.Get<ListBox>(frm, "listBox_Lang");
            // The list has one entry per language known to the main window.
            Assert.Equal(TestSupport.Get<Dictionary<string, string>>(_form, "_allLangKeyNameDic").Count, langs.Items.Count);
            Assert.Equal(TestSupport.Get<string>(_form, "_curLangName"), langs.SelectedItem);
            // Flips between the first two languages, so at least two are needed.
            langs.SelectedIndex = 1 - langs.SelectedIndex;
            Select(frm, Lobby, Hall);
            Click(frm, "button_SetLang");
            // The list shows names, but the players receive the key; the key is found by matching
            // the selected name against the dictionary's values.
            string key = TestSupport.Get<Dictionary<string, string>>(_form, "_allLangKeyNameDic").First(l => l.Value == (string)langs.SelectedItem).Key;
            Assert.Equal(key, Sent<string>(Lobby, "Language"));
            Assert.Equal(key, Sent<string>(Hall, "Language"));
            RefreshReachesConnect(frm);
        }

        /// <summary>Opens a module through its menu handler; checks it is shown and lists both players.</summary>
        private T Open<T>(string menuHandler, string field) where T : Form
        {
            // Menu handlers are called with a null sender and empty EventArgs.
            TestSupport.Call(_form, menuHandler, null, EventArgs.Empty);
            T frm = TestSupport.Get<T>(_form, field);
            Assert.True(frm.Visible);
            // Each row holds the name as Text, the IP in SubItems[1] and the status name as
            // ImageKey.
            Assert.Equal("Lobby", Item(frm, Lobby).Text);
            Assert.Equal("127.0.0.22", Item(frm, Hall).SubItems[1].Text);
            Assert.Equal(ClientStatusType.OnLine.ToString(), Item(frm, Hall).ImageKey);
            return frm;
        }

        /// <summary>Refresh of the selected player hands it to the main window's connect run.</summary>
        private void RefreshReachesConnect(Form frm)
        {
            Select(frm, Hall);
            Click(frm, "button_Refresh");
            // Only Hall is selected, so the connect run counts exactly one player.
            Assert.Equal(1, TestSupport.Get<int>(_form, "_curConnectTotalCnt"));
            // The run is over once the connect list has drained; the longer limit given allows for
            // a slow connect.
            TestSupport.WaitUntil(() => TestSupport.Get<List<ClientStatusInfo>>(_form, "_connectClientInfoList").Count == 0, 30000);
        }

        private static ListViewItem Item(Form frm, string mac)
        {
            // First throws when no row has the MAC as its Tag, which fails the test.
            return TestSupport.Get<ListView>(frm, "listView_Client").Items.Cast<ListViewItem>().First(i => (string)i.Tag == mac);
        }

        private static void Select(Form frm, params string[] macs)
        {
            foreach (ListViewItem item in TestSupport.Get<ListView>(frm, "listView_Client").Items)
            {
                // Every row is set, so rows not named are deselected and earlier selections do not
                // carry over.
                item.Selected = macs.Contains((string)item.Tag);
            }
        }

        private static string[] ResultLines(Form frm)
        {
            // Dropping carriage returns before splitting on newlines handles both CRLF and LF
            // endings.
            return TestSupport.Find<TextBox>(frm, "textBox_Result").Text.Replace("\r", "").Split('\n');
        }

        /// <summary>A field of the player stand-in's state of a player: what the commands set.</summary>
        private T Sent<T>(string mac, string field)
        {
            // Find looks up the player by MAC on the main window's system manager, and the named
            // field is read from what it returns.
            return TestSupport.Get<T>(TestSupport.Call(TestSupport.Get<PlutoSystemManager>(_form, "_plutoSystemManager"), "Find", mac), field);
        }

        private static void Click(Form frm, string button)
        {
            // PerformClick raises Click only while the button is enabled and visible.
            TestSupport.Find<Button>(frm, button).PerformClick();
        }

        private Dictionary<string, ClientStatusInfo> Clients
        {
            // The live dictionary is returned, so changes made through it reach the main window.
            get { return TestSupport.Get<Dictionary<string, ClientStatusInfo>>(_form, "_clientStatusDic"); }
        }

        private PlutoManagerConfigInfo SavedConfig()
        {
            // The file is read again on every call, so the result shows what was written to disk
            // rather than the in-memory config.
            StaticFunction.LoadSystemConfigFile(TestSupport.Get<string>(_form, "_configFilePath"), out PlutoManagerConfigInfo config, out _);
            return config;
        }

        private Dictionary<string, ClientStatusInfo> SavedClients()
        {
            StaticFunction.LoadSystemConfigFile(TestSupport.Get<string>(_form, "_configFilePath"), out _, out Dictionary<string, ClientStatusInfo> clients);
            return clients;
        }
    }
}
