/*
 * Checks PlutoManager's persistence and ordering rules, partly through the running main window and
 * partly through the static helpers called directly. The constructor keeps the real config file's
 * bytes, and Dispose, which xUnit calls after each test, restores them or deletes the file. This
 * is needed because the tests run the real program, which saves there; temp files made by TempFile
 * are deleted at the same point. Player builds a minimal PlutoSystemInfo, and Connect feeds it to
 * the main window as a connection event, so tests can fill the player table without a network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Common.ClientManagement;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// PlutoManager's data model: the config and player list surviving a restart, sorting the list,
    /// switching the UI language, and the rules under them (sort order, the player list converted
    /// both ways, a missing or broken config file).
    /// </summary>
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// Path of the real config file that the main window reads and writes.
        /// </summary>
        private readonly string _configFile = ConfigFile.PLUTOMANAGER_CONFIGFILE;
        /// <summary>
        /// Contents before the test, or null when no file existed; Dispose uses the null to choose
        /// between restoring the file and deleting it.
        /// </summary>
        private readonly byte[] _savedConfig;
        private readonly List<string> _tempFiles = new List<string>();

        public CommonTests()
        {
            // The jobs run the real program, which saves to the real config file: keep it as it was.
            _savedConfig = File.Exists(_configFile) ? File.ReadAllBytes(_configFile) : null;
            // No extra players are written, so each test starts with only the players it connects
            // itself.
            TestSupport.WritePlayers();
        }

        public void Dispose()
        {
            if (_savedConfig != null)
                File.WriteAllBytes(_configFile, _savedConfig);
            else if (File.Exists(_configFile))
                File.Delete(_configFile);
            foreach (string file in _tempFiles)
                File.Delete(file);
        }

        private string TempFile(string text = null)
        {
            // A fresh GUID name per call keeps paths distinct; the path is tracked even when no
            // text is written.
            string path = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".xml");
            _tempFiles.Add(path);
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        private static PlutoSystemInfo Player(string ip, string name, string mac)
        {
            // Only IP, name and MAC vary between players; the resolution is fixed at 1920x1080 and
            // the key is "KEY".
            return new PlutoSystemInfo(ip, name, mac, 1920, 1080, "KEY", "", "", "");
        }

        private static void Connect(FormMain form, PlutoSystemInfo info)
        {
            // Calls the main window's connection-changed handler directly with a null sender,
            // which puts the player into _clientStatusDic.
            TestSupport.Call(form, "SystemConnectInfoIsChanged", null, new SystemConnectChangedArgs(info, true, ""));
        }

        [Fact]
        public void PlayersAndSettingsSurviveARestart()
        {
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                Connect(form, Player("127.0.0.41", "Hall", "0A-0B-0C-0D-0E-41"));
                // The setting is changed in memory and then saved explicitly before the window
                // stops.
                TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").UpgradeClientOSPath = "/tmp/os.img";
                TestSupport.Call(form, "SaveConfigFile");
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }

            form = TestSupport.StartMainWindow();
            try
            {
                // After the restart, the player comes from the file: its name survives, but its
                // status comes back as OffLine.
                ClientStatusInfo player = TestSupport.Get<Dictionary<string, ClientStatusInfo>>(form, "_clientStatusDic")["0A-0B-0C-0D-0E-41"];
                Assert.Equal(ClientStatusType.OffLine, player.StatusType);
                Assert.Equal("Hall", player.ClientInfo.SystemInfo.Name);
                Assert.Equal("/tmp/os.img", TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").UpgradeClientOSPath);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void SortingTheListOrdersThePlayersAndSavesTheChoice()
        {
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                // IPs .10, .9 and .100 with names b, a and C make text order differ from numeric
                // order: as text, .10 < .100 < .9, while numerically .9 < .10 < .100.
                Connect(form, Player("127.0.0.10", "b", "0A-0B-0C-0D-0E-10"));
                Connect(form, Player("127.0.0.9", "a", "0A-0B-0C-0D-0E-09"));
                Connect(form, Player("127.0.0.100", "C", "0A-0B-0C-0D-0E-64"));
                // The dictionary's key order is read as the list order, so sorting must reorder
                // the table itself; the prefix filter drops players this test did not add.
                Func<string[]> order = () => TestSupport.Get<Dictionary<string, ClientStatusInfo>>(form, "_clientStatusDic")
                    .Keys.Where(mac => mac.StartsWith("0A-0B-0C-0D-0E-")).ToArray();

                TestSupport.Call(form, "ClientListView_UC_AllClientSortNotifyEvent", null, new ClientSortNotifyEventArgs(ClientSortType.ByIPOrder));
                Assert.Equal(new[] { "0A-0B-0C-0D-0E-09", "0A-0B-0C-0D-0E-10", "0A-0B-0C-0D-0E-64" }, order());

                TestSupport.Call(form, "ClientListView_UC_AllClientSortNotifyEvent", null, new ClientSortNotifyEventArgs(ClientSortType.ByNameDesc));
                // Name descending gives C, b, a, so the comparison ignores case; a case-sensitive
                // ordinal order would put C last.
                Assert.Equal(new[] { "0A-0B-0C-0D-0E-64", "0A-0B-0C-0D-0E-10", "0A-0B-0C-0D-0E-09" }, order());

                PlutoManagerConfigInfo saved = null;
                // The chosen sort is read back from the real config file, which proves the handler
                // saved it.
                Assert.True(PlutoManagerConfigFile.LoadAllClientInfo(_configFile, ref saved));
                Assert.Equal(ClientSortType.ByNameDesc, saved.AllClientSortType);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void TheLanguageMenuSwitchesTheWindowAndTheChoiceSurvivesARestart()
        {
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                ToolStripMenuItem langMenu = TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Lang");
                ToolStripItem[] items = langMenu.DropDownItems.Cast<ToolStripItem>().ToArray();
                // Each language item carries its culture tag in Tag.
                Assert.Contains(items, i => (string)i.Tag == "zh-CN");
                TestSupport.Call(form, "ToolStripMenuItem_ClientControl_Click", null, EventArgs.Empty);
                Form module = TestSupport.Get<Form>(form, "_clientControlFrm");
                // Before the switch, the client-control window shows its Chinese caption.
                Assert.Equal("终端控制", module.Text);
                // The menu item is passed as the sender, so the handler reads the culture from its
                // Tag.
                TestSupport.Call(form, "OnLanguageItemClick", items.First(i => (string)i.Tag == "en"), EventArgs.Empty);
                Assert.Equal("Settings", TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Config").Text);
                // Every open window follows, the server-error panel too; a dialog opened now speaks English, messages included.
                Assert.Equal("Client Control", module.Text);
                Assert.Equal("Refresh", TestSupport.Find<Button>(module, "button_Refresh").Text);
                Assert.StartsWith("The server settings", TestSupport.Find<Label>(form, "Label_ServerInvalid").Text);
                string[] dialog = null;
                // The dialog gets a file path that does not exist; pressing OK leaves the dialog
                // open with an error, so its texts can be read before it is cancelled.
                TestSupport.WhenShown(f => f is Frm_AuthorizeConfig, f =>
                {
                    TestSupport.Find<RadioButton>(f, "radioButton_File").Checked = true;
                    TestSupport.Find<TextBox>(f, "textBox_File").Text = "/no/such/file";
                    TestSupport.Find<Button>(f, "button_OK").PerformClick();
                    dialog = new[] { f.Text, TestSupport.Find<Button>(f, "button_Cancel").Text, ((Frm_AuthorizeConfig)f).ErrorText };
                    f.DialogResult = DialogResult.Cancel;
                });
                TestSupport.Call(form, "ToolStripMenuItem_AuthorizeConfig_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "Authorization", "Cancel", "Choose an existing authorization file." }, dialog);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }

            // The second start reads the saved language, so the menu comes up in English without a
            // switch; switching to zh-CN then brings the Chinese caption back.
            form = TestSupport.StartMainWindow();
            try
            {
                Assert.Equal("Settings", TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Config").Text);
                ToolStripMenuItem langMenu = TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Lang");
                TestSupport.Call(form, "OnLanguageItemClick", langMenu.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == "zh-CN"), EventArgs.Empty);
                Assert.Equal("配置", TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Config").Text);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void WithoutLanguageFilesTheWindowStartsInChineseWithAPlaceholderItem()
        {
            string folder = LanguageFile.LanguageFolderDir;
            // The language folder is moved aside so the window starts with no language files;
            // finally removes the folder at the original path and then moves the original back.
            Directory.Move(folder, folder + ".off");
            FormMain form = null;
            try
            {
                form = TestSupport.StartMainWindow();
                ToolStripMenuItem langMenu = TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Lang");
                // With no languages found, the menu holds exactly one item, and that item has no
                // Tag.
                Assert.Null(Assert.Single(langMenu.DropDownItems.Cast<ToolStripItem>()).Tag);
                Assert.Equal("配置", TestSupport.Get<ToolStripMenuItem>(form, "ToolStripMenuItem_Config").Text);
            }
            finally
            {
                if (form != null)
                    TestSupport.StopMainWindow(form);
                Directory.Delete(folder, true);
                Directory.Move(folder + ".off", folder);
            }
        }

        [Fact]
        public void ComparersSortByNameAndByIPAsNumbers()
        {
            // Mixes numeric IPs, one string that is not an IP and, added below, an entry with no
            // SystemInfo at all.
            string[] ips = { "127.0.0.10", "127.0.1.1", "not an ip", "127.0.0.9", "127.0.0.100" };
            string[] names = { "b", "E", "a", "D", "c" };
            List<ClientCommonInfo> list = ips.Select((ip, i) => new ClientCommonInfo { SystemInfo = Player(ip, names[i], "m" + i) }).ToList();
            list.Add(new ClientCommonInfo());

            // Ascending IP order puts the entry with no SystemInfo first, then the non-IP, then
            // the addresses by value: .0.9 < .0.10 < .0.100 < .1.1, where text order would put
            // .0.10 before .0.9.
            list.Sort(ClientSort.ByIPOrderSort);
            Assert.Equal(new[] { null, "not an ip", "127.0.0.9", "127.0.0.10", "127.0.0.100", "127.0.1.1" }, list.Select(c => c.SystemInfo?.IP));
            // Descending is the exact reverse, so missing and unparsable entries go last.
            list.Sort(ClientSort.ByIPDescSort);
            Assert.Equal(new[] { "127.0.1.1", "127.0.0.100", "127.0.0.10", "127.0.0.9", "not an ip", null }, list.Select(c => c.SystemInfo?.IP));
            // Name sorting ignores case: a, b, c, D, E, where ordinal order would put D and E
            // before the lower-case names.
            list.Sort(ClientSort.ByNameOrderSort);
            Assert.Equal(new[] { null, "a", "b", "c", "D", "E" }, list.Select(c => c.SystemInfo?.Name));
            list.Sort(ClientSort.ByNameDescSort);
            Assert.Equal(new[] { "E", "D", "c", "b", "a", null }, list.Select(c => c.SystemInfo?.Name));
        }

        [Fact]
        public void ThePlayerListIsSavedAndComesBackOfflineInItsGroups()
        {
            string file = TempFile();
            // The collection initializer adds "g1" to the existing GroupNameList instead of
            // replacing the list.
            PlutoManagerConfigInfo config = new PlutoManagerConfigInfo { LangTypeKey = "en", GroupNameList = { "g1" } };
            config.ClientSortTypeList["g1"] = ClientSortType.ByIPDesc;
            Dictionary<string, ClientStatusInfo> players = new Dictionary<string, ClientStatusInfo>();
            players["m2"] = new ClientStatusInfo
            {
                StatusType = ClientStatusType.OnLine,
                ClientInfo = new ClientCommonInfo
                {
                    SystemInfo = Player("127.0.0.2", "second", "m2"), GroupNameList = new List<string> { "g1" },
                    IsCorrectTime = true, ClientCorrectTimeType = SynTimeType.UnSync
                }
            };
            // m1 has an empty string as its only group name; after loading, only m2's groups are
            // checked.
            players["m1"] = new ClientStatusInfo
            {
                StatusType = ClientStatusType.UDPSearched,
                ClientInfo = new ClientCommonInfo { SystemInfo = Player("127.0.0.1", "first", "m1"), GroupNameList = new List<string> { "" } }
            };
            // A player with no SystemInfo is saved as well, but it does not come back from the
            // file.
            players["bad"] = new ClientStatusInfo { ClientInfo = new ClientCommonInfo() };

            Assert.True(StaticFunction.SaveSystemConfigFile(file, config, players));
            PlutoManagerConfigInfo loaded;
            Dictionary<string, ClientStatusInfo> loadedPlayers;
            Assert.True(StaticFunction.LoadSystemConfigFile(file, out loaded, out loadedPlayers));

            // Only m2 and m1 return, in insertion order; the entry without SystemInfo is dropped.
            Assert.Equal(new[] { "m2", "m1" }, loadedPlayers.Keys);
            // Every saved status, OnLine and UDPSearched alike, loads as OffLine.
            Assert.All(loadedPlayers.Values, p => Assert.Equal(ClientStatusType.OffLine, p.StatusType));
            ClientCommonInfo second = loadedPlayers["m2"].ClientInfo;
            Assert.Equal(new[] { "g1" }, second.GroupNameList);
            Assert.Equal("second", second.SystemInfo.Name);
            Assert.True(second.IsCorrectTime);
            Assert.Equal(SynTimeType.UnSync, second.ClientCorrectTimeType);
            Assert.Equal("en", loaded.LangTypeKey);
            Assert.Equal(ClientSortType.ByIPDesc, loaded.ClientSortTypeList["g1"]);
        }

        [Fact]
        public void AMissingOrBrokenConfigFileGivesTheDefaults()
        {
            // Three cases: a path with no file (TempFile without text creates nothing), truncated
            // XML, and an empty file.
            foreach (string file in new[] { TempFile(), TempFile("<PlutoManagerConfigInfo><CmdPort>x"), TempFile("") })
            {
                PlutoManagerConfigInfo config;
                Dictionary<string, ClientStatusInfo> players;
                // Each load returns false, yet both out values are still filled: an empty player
                // table and a default config.
                Assert.False(StaticFunction.LoadSystemConfigFile(file, out config, out players));
                Assert.Empty(players);
                Assert.Equal(ConstInfo.CHINESE_TAG, config.LangTypeKey);
                Assert.NotNull(config.CurPlayEditModeInfo);
                Assert.NotNull(config.SyncCorrectTimeInfo);
                // Only a positive command port is required, not any particular value.
                Assert.True(config.CmdPort > 0);
            }
        }
    }
}
