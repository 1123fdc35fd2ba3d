/*
 * Opens each settings dialog through the main window's menu handlers and checks what the choice
 * changes: the in-memory config, the saved config text and the running server. The dialogs are
 * modal and appear during the menu call, so FillAndOk arms a handler before that call; the handler
 * fills the fields and presses OK. Tests that restart the server wait for _isInitServer to fall
 * back to false before they assert. The last two tests check the authorization rule and the IP
 * settings dialog without the main window.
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
    /// The settings dialogs of the main window's menus (server, playlist folder, authorization,
    /// edit mode, compatibility, self test) and the authorization rule.
    /// </summary>
    public class DialogTests
    {
        /// <summary>Once a window of type T opens, runs fill on it and presses OK.</summary>
        private static void FillAndOk<T>(Action<T> fill) where T : Form
        {
            // The dialog is recognised by its type; the handler must be registered before the menu
            // handler runs.
            TestSupport.WhenShown(f => f is T, f =>
            {
                fill((T)f);
                TestSupport.Find<Button>(f, "button_OK").PerformClick();
            });
        }

        private static ClientStatusType StatusOf(FormMain form, string mac)
        {
            // The dictionary indexer throws KeyNotFoundException if the MAC is not in the table
            // yet.
            return TestSupport.Get<Dictionary<string, ClientStatusInfo>>(form, "_clientStatusDic")[mac].StatusType;
        }

        private static string ConfigText(FormMain form)
        {
            // Reads the raw file so asserts can search the saved text directly.
            return File.ReadAllText(TestSupport.Get<string>(form, "_configFilePath"));
        }

        [Fact]
        public void ServerConfigSavesIPAndPortsAndRestartsTheServerOnThem()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                FillAndOk<Frm_ConfigServerInfo>(f =>
                {
                    TestSupport.Find<NumericUpDown>(f, "numericUpDown_CmdPort").Value = 17321;
                    TestSupport.Find<NumericUpDown>(f, "numericUpDown_FilePort").Value = 17322;
                });
                TestSupport.Call(form, "ToolStripMenuItem_ServerConfig_Click", null, EventArgs.Empty);
                // The server restarts on the new ports; once _isInitServer clears, it is expected
                // to be listening for the connect below.
                TestSupport.WaitUntil(() => !TestSupport.Get<bool>(form, "_isInitServer"));

                PlutoManagerConfigInfo config = TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo");
                Assert.Equal(17321, config.CmdPort);
                Assert.Equal(17322, config.FilePort);
                Assert.Contains("17321", ConfigText(form));
                // A successful TCP connect on 17321 shows the restarted server listens on the new
                // command port.
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    client.Connect(config.ServerIP, 17321);
                }
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void PlayListFolderIsSavedAndItsOldPlayListsAreConverted()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pl-" + Guid.NewGuid().ToString("N"));
            string oldFile = Path.Combine(folder, "old.playlist");
            Directory.CreateDirectory(folder);
            // An old playlist file without the #PlutoPlayList header.
            File.WriteAllText(oldFile, "/tmp/a.mp4\n");
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                FillAndOk<Frm_PlayListPathConfig>(f => TestSupport.Find<TextBox>(f, "textBox_Path").Text = folder);
                TestSupport.Call(form, "ToolStripMenuItem_PlayListSaveFolder_Click", null, EventArgs.Empty);

                Assert.Equal(folder, TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").PlayListSaveDirectory);
                Assert.Contains(folder, ConfigText(form));
                // The conversion is awaited: the old file gains the header after the folder has
                // been set.
                TestSupport.WaitUntil(() => File.ReadAllText(oldFile).StartsWith("#PlutoPlayList"));
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        /// <summary>Sets the authorization through the menu's dialog and waits for the players' new status.</summary>
        private static void Authorize(FormMain form, bool byFile, string value, ClientStatusType first, ClientStatusType second)
        {
            FillAndOk<Frm_AuthorizeConfig>(f =>
            {
                TestSupport.Find<RadioButton>(f, byFile ? "radioButton_File" : "radioButton_Password").Checked = true;
                TestSupport.Find<TextBox>(f, byFile ? "textBox_File" : "textBox_Password").Text = value;
            });
            TestSupport.Call(form, "ToolStripMenuItem_AuthorizeConfig_Click", null, EventArgs.Empty);
            TestSupport.WaitUntil(() => !TestSupport.Get<bool>(form, "_isInitServer")
                                        && StatusOf(form, "00-11-22-33-44-71") == first
                                        && StatusOf(form, "00-11-22-33-44-72") == second);
        }

        [Fact]
        public void AuthorizationByPasswordAndByFileDecidesWhichPlayersAreOnLine()
        {
            TestSupport.WritePlayers("127.0.0.71,00-11-22-33-44-71,One,1920,1080,KEY1,TCP",
                                     "127.0.0.72,00-11-22-33-44-72,Two,1920,1080,KEY2,TCP");
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                PlutoSystemManager manager = TestSupport.Get<PlutoSystemManager>(form, "_plutoSystemManager");
                // Both players connect with the same option string; their keys, KEY1 and KEY2,
                // come from the written player lines.
                manager.ConnectSystemByIP("127.0.0.71", "False+False");
                manager.ConnectSystemByIP("127.0.0.72", "False+False");

                // Password KEY1 authorizes only the first player.
                Authorize(form, false, "KEY1", ClientStatusType.OnLine, ClientStatusType.NotAuthorize);
                string keyFile = Path.GetTempFileName();
                // At this point the authorization file reflects KEY1, so the copy taken now
                // authorizes the first player again later, after the password has changed to KEY2.
                File.Copy(ConfigFile.AUTHORIZE_CONFIGFile, keyFile, true);

                Authorize(form, false, "KEY2", ClientStatusType.NotAuthorize, ClientStatusType.OnLine);
                Authorize(form, true, keyFile, ClientStatusType.OnLine, ClientStatusType.NotAuthorize);
                Assert.Equal(keyFile, TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").AuthorizeFilePath);
                bool reopensOnFile = false;
                // Reopening the dialog must start on the file option, the source the config now
                // records.
                FillAndOk<Frm_AuthorizeConfig>(f => reopensOnFile = TestSupport.Find<RadioButton>(f, "radioButton_File").Checked);
                TestSupport.Call(form, "ToolStripMenuItem_AuthorizeConfig_Click", null, EventArgs.Empty);
                Assert.True(reopensOnFile);
                Assert.Contains("<AuthorizeInfoSrc>AuthorizeInfoFile<", ConfigText(form));
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void EditModeIsSavedAndOpensItsEditor()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                FillAndOk<Frm_EditModeConfig>(f => TestSupport.Find<RadioButton>(f, "radioButton_SignProgramEdit").Checked = true);
                TestSupport.Call(form, "ToolStripMenuItem_ConfigEditMode_Click", null, EventArgs.Empty);

                var mode = TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").CurPlayEditModeInfo;
                Assert.Equal(PlayFileEditMode.SignProgramEdit, mode.CurPlayEditMode);
                // Choosing a mode also marks the mode as configured.
                Assert.True(mode.EditModeIsConfig);
                // The editor that matches the mode opens right away.
                Assert.True(TestSupport.Get<Form>(form, "_signPlayListFrm").Visible);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void CompatibilityAndSelfTestWindowsShowTheirInfoAndLogConnections()
        {
            string folder = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            // This player's key field is empty.
            TestSupport.WritePlayers("127.0.0.73,00-11-22-33-44-73,Log,1920,1080,,TCP");
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                string shown = null;
                TestSupport.WhenShown(f => f is Frm_SWCompatibility, f =>
                {
                    shown = TestSupport.Find<TextBox>(f, "textBox_Info").Text;
                    // The compatibility window is closed from its handler once its text has been
                    // read.
                    f.Close();
                });
                TestSupport.Call(form, "ToolStripMenuItem_Compatibility_Click", null, EventArgs.Empty);
                Assert.Equal(TestSupport.Get<string>(form, "_softCompatibilityInfo"), shown);

                TestSupport.Call(form, "toolStripButton_SelfTest_Click", null, EventArgs.Empty);
                Form test = TestSupport.Get<Form>(form, "_testFrm");
                // Typing the folder and ticking the box update the main window's fields at once,
                // with no OK press.
                TestSupport.Find<TextBox>(test, "textBox_LogFolder").Text = folder;
                TestSupport.Find<CheckBox>(test, "checkBox_SaveConnectLog").Checked = true;
                Assert.True(TestSupport.Get<bool>(form, "_isSaveConnectInfo"));
                Assert.Equal(folder, TestSupport.Get<string>(form, "_connectInfoSaveFolder"));

                TestSupport.Get<PlutoSystemManager>(form, "_plutoSystemManager").ConnectSystemByIP("127.0.0.73", "False+False");
                // One connection produces exactly one .cci file somewhere under the
                // PlutoConncectInfo subfolder.
                TestSupport.WaitUntil(() => Directory.Exists(Path.Combine(folder, "PlutoConncectInfo"))
                                            && Directory.GetFiles(Path.Combine(folder, "PlutoConncectInfo"), "*.cci", SearchOption.AllDirectories).Length == 1);
                test.Close();
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void OnlyAPlayerWhoseKeyMatchesThePasswordIsAuthorized()
        {
            // Authorization needs a successful info read and an exact, case-sensitive key match.
            AuthorizeInfo info = new AuthorizeInfo { IsGetInfoSucceed = true, Password = "KEY1" };
            Assert.True(ClientAuthorize.DetectClientIsAuthorize("KEY1", info));
            Assert.False(ClientAuthorize.DetectClientIsAuthorize("key1", info));
            Assert.False(ClientAuthorize.DetectClientIsAuthorize("", info));
            Assert.False(ClientAuthorize.DetectClientIsAuthorize((string)null, info));
            Assert.True(ClientAuthorize.DetectClientIsAuthorize(new PlutoSystemInfo { ConnectKey = "KEY1" }, info));
            Assert.False(ClientAuthorize.DetectClientIsAuthorize(new PlutoSystemInfo { ConnectKey = "KEY2" }, info));
            // A null player or null info returns false rather than throwing.
            Assert.False(ClientAuthorize.DetectClientIsAuthorize((PlutoSystemInfo)null, info));
            Assert.False(ClientAuthorize.DetectClientIsAuthorize("KEY1", null));
            info.IsGetInfoSucceed = false;
            Assert.False(ClientAuthorize.DetectClientIsAuthorize("KEY1", info));
        }

        [Fact]
        public void IPSettingsDialogRefusesAddressesThatAreNotIPv4()
        {
            // The dialog is shown so its controls are live; a refused address must not raise
            // ApplySetIPParameterEvent.
            using (Frm_ConfigIP config = new Frm_ConfigIP())
            {
                config.Show();
                int applied = 0;
                config.ApplySetIPParameterEvent += (s, e) => applied++;
                config.IsEnableDHCP = false;
                config.SubnetMask = "255.255.255.0";
                // Empty, three-part, out-of-range, non-numeric and five-part strings are all
                // refused.
                foreach (string ip in new[] { "", "127.0.0", "127.0.0.256", "a.b.c.d", "1.2.3.4.5" })
                {
                    config.IP = ip;
                    TestSupport.Find<Button>(config, "button_Apply").PerformClick();
                }
                Assert.Equal(0, applied);
                config.IP = "127.0.0.80";
                TestSupport.Find<Button>(config, "button_Apply").PerformClick();
                // With DHCP on, the address is not checked, so "bad" is applied and the count
                // reaches 2.
                config.IsEnableDHCP = true;
                config.IP = "bad";
                TestSupport.Find<Button>(config, "button_Apply").PerformClick();
                Assert.Equal(2, applied);
            }
        }
    }
}
