/*
 * Tests the playlist editors, the publish window and playlist conversion against the real config
 * file path: the constructor keeps that file's bytes and deletes it, and Dispose writes them back
 * or deletes the new one. Lobby is connected for real, while Hall is only put into the status
 * dictionary as offline, so each send reports one player that received and one that did not.
 * Message boxes and dialogs are answered by callbacks registered with WhenShown or Answer before
 * the action that shows them. What a player received is read from the main window's play manager,
 * and all playlists and media go to a temp folder made for each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.Pluto.Files;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// The playlist editors (program and sign mode), sending and exporting their
    /// playlists, the publish window and the conversion of old playlist files, all through the
    /// main window's own handlers.
    /// </summary>
    public class PlayListTests : IDisposable
    {
        private const string Lobby = "00-11-22-33-44-31";
        private const string Hall = "00-11-22-33-44-32";

        /// <summary>
        /// A fixed path shared with the application, hence the save and restore around each test.
        /// </summary>
        private readonly string _configFile = ConfigFile.PLUTOMANAGER_CONFIGFILE;
        private readonly byte[] _savedConfig;
        private readonly FormMain _form;
        /// <summary>
        /// A unique folder per test instance, deleted with all its contents in Dispose.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pl-" + Guid.NewGuid().ToString("N"));
        private readonly string _media;

        /// <summary>
        /// Starts the main window with Lobby connected and authorized, and Hall known but offline
        /// (as a player saved in the config); playlists go to a fresh folder.
        /// </summary>
        public PlayListTests()
        {
            // The real config file is used: start from none and put it back afterwards.
            _savedConfig = File.Exists(_configFile) ? File.ReadAllBytes(_configFile) : null;
            // File.Delete does nothing when the file is absent, so a first run needs no check.
            File.Delete(_configFile);
            TestSupport.WritePlayers("127.0.0.31," + Lobby + ",Lobby,1920,1080,KEY1,TCP",
                                     "127.0.0.32," + Hall + ",Hall,1920,1080,KEY1,TCP");
            _form = TestSupport.StartMainWindow();
            TestSupport.Set(_form, "_curAuthorizeInfo", new AuthorizeInfo { IsGetInfoSucceed = true, Password = "KEY1" });
            // Only Lobby's IP is connected; Hall never answers.
            TestSupport.Get<PlutoSystemManager>(_form, "_plutoSystemManager").ConnectSystemByIP("127.0.0.31", "False+False");
            TestSupport.WaitUntil(() => Clients.ContainsKey(Lobby) && Clients[Lobby].StatusType == ClientStatusType.OnLine);
            // Hall is added straight into the dictionary as offline, the way a player loaded from
            // the config would appear.
            Clients[Hall] = new ClientStatusInfo
            {
                ClientInfo = new ClientCommonInfo { SystemInfo = new PlutoSystemInfo("127.0.0.32", "Hall", Hall, 1920, 1080, "KEY1", "", "", "") },
                StatusType = ClientStatusType.OffLine
            };
            Directory.CreateDirectory(_dir);
            _media = Path.Combine(_dir, "clip.mp4");
            File.WriteAllText(_media, "video");
            // The editors save playlists into this folder of the in-memory config.
            Config.PlayListSaveDirectory = _dir;
        }

        public void Dispose()
        {
            TestSupport.StopMainWindow(_form);
            // Puts back the config found at start, or removes the one the test made when there was
            // none.
            if (_savedConfig != null)
                File.WriteAllBytes(_configFile, _savedConfig);
            else
                File.Delete(_configFile);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ProgramPlaylistIsSavedAndSentToTheOnlinePlayer()
        {
            Frm_MakePlayList editor = OpenEditor<Frm_MakePlayList>(PlayFileEditMode.ProgramEdit, "_playListFrm");
            editor.AddMediaFiles(_media);
            TestSupport.Get<TextBox>(editor, "textBox_Name").Text = "Morning";
            // Registered before sending, because the message box appears during the send.
            AnswerMessage(DialogResult.OK);
            editor.SendPlayList();
            TestSupport.WaitUntil(() => Manager.GetReceivedPlayFile(Lobby) != null);

            // The editor saves the playlist under its name plus ".playlist" in the save folder.
            string saved = Path.Combine(_dir, "Morning.playlist");
            // The player must receive exactly the saved contents.
            Assert.Equal(File.ReadAllText(saved), File.ReadAllText(Manager.GetReceivedPlayFile(Lobby)));
            Assert.Contains("Item=" + _media, File.ReadAllLines(saved));
            // Lobby's line appears only once it answers, so it is awaited; Hall's offline line is
            // in the same message text.
            TestSupport.WaitUntil(() => Message.Contains("Lobby (127.0.0.31): 已接收"));
            Assert.Contains("Hall (127.0.0.32): 离线,未发送", Message);
            Assert.Null(Manager.GetReceivedPlayFile(Hall));
            // The hidden window that sent it goes, so the publish button opens a window again.
            TestSupport.WaitUntil(() => TestSupport.Get<Frm_PlayListPublish>(_form, "_publishFrm") == null);
        }

        [Fact]
        public void SignPlaylistSavesItsTextSettingsAndIsSent()
        {
            // Set before the editor opens, since the editor takes its defaults when it opens.
            Config.MediaDefaultProp = new MediaDefaultProperty { FontName = "Serif", FontSize = 30 };
            Frm_MakeSignPlayList editor = OpenEditor<Frm_MakeSignPlayList>(PlayFileEditMode.SignProgramEdit, "_signPlayListFrm");
            Assert.Equal("Serif", editor.MediaDefaultProp.FontName);
            // A change of the defaults is written to the config file at once.
            editor.ChangeMediaDefaultProp(new MediaDefaultProperty { FontName = "Mono", FontSize = 20, TextColor = -16776961 });
            Assert.Equal("Mono", SavedConfig().MediaDefaultProp.FontName);

            // The empty line between the two texts must not become an item.
            TestSupport.Get<TextBox>(editor, "textBox_Text").Text = "Welcome\r\n\r\nOpen 9-17";
            AnswerMessage(DialogResult.OK);
            editor.SendPlayList();
            TestSupport.WaitUntil(() => Manager.GetReceivedPlayFile(Lobby) != null);
            string[] lines = File.ReadAllLines(Manager.GetReceivedPlayFile(Lobby));
            // The received file holds the header, the type, the text property of the chosen font
            // and one Item for each line of text that is not empty.
            Assert.Equal(new[] { "#PlutoPlayList 2", "Type=Sign", "TextProperty=Mono,20,#FF0000FF", "Item=Welcome", "Item=Open 9-17" }, lines);
        }

        [Fact]
        public void ExportCopiesThePlaylistAndItsMediaIntoTheChosenFolder()
        {
            Frm_MakePlayList editor = OpenEditor<Frm_MakePlayList>(PlayFileEditMode.ProgramEdit, "_playListFrm");
            editor.AddMediaFiles(_media);
            string target = Path.Combine(_dir, "usb");
            // A static folder is used in place of the folder dialog.
            Frm_PlayListPublish.ExportFolder = target;
            TestSupport.Answer("DialogForm", DialogResult.OK);
            AnswerMessage(DialogResult.OK);
            editor.ExportPlayList();
            TestSupport.WaitUntil(() => File.Exists(Path.Combine(target, "clip.mp4")));
            // With no name given, the export writes the playlist as PlayList.playlist next to its
            // media.
            Assert.True(File.Exists(Path.Combine(target, "PlayList.playlist")));
            TestSupport.WaitUntil(() => TestSupport.Get<Frm_PlayListPublish>(_form, "_publishFrm") == null);
        }

        [Fact]
        public void PublishFromTheToolbarNamesWhichPlayerReceivedThePlaylist()
        {
            string file = Path.Combine(_dir, "Noon.playlist");
            string error = "";
            // The collection initializer adds the media to the Items list PlayFileInfo already
            // holds.
            PlayFileOperate.SavePlayFile(file, new PlayFileInfo { Items = { _media } }, ref error);
            TestSupport.Call(_form, "toolStripButton_PublishList_Click", null, EventArgs.Empty);
            Frm_PlayListPublish publish = TestSupport.Get<Frm_PlayListPublish>(_form, "_publishFrm");
            Assert.True(publish.Visible);
            ListBox lists = TestSupport.Get<ListBox>(publish, "listBox_PlayList");
            // The list shows playlist names without their extension.
            lists.SelectedIndex = lists.Items.IndexOf("Noon");
            TestSupport.Find<Button>(publish, "button_Publish").PerformClick();

            Assert.Contains("Lobby (127.0.0.31): 已接收", publish.LastPublishResult);
            Assert.Contains("Hall (127.0.0.32): 离线,未发送", publish.LastPublishResult);
            Assert.NotNull(Manager.GetReceivedPlayFile(Lobby));
            Assert.Null(Manager.GetReceivedPlayFile(Hall));

            // A second click keeps the window and its one handler, so the add window opens once.
            TestSupport.Call(_form, "toolStripButton_PublishList_Click", null, EventArgs.Empty);
            // A second handler would open the add window twice for one request.
            Assert.Single(TestSupport.Get<Delegate>(publish, "ClickToAddClientEvent").GetInvocationList());

            // With no chosen player online, it offers to add one: the add window opens over it.
            TestSupport.Get<ListView>(publish, "listView_Client").Items.Cast<ListViewItem>().First(i => (string)i.Tag == Lobby).Checked = false;
            AnswerMessage(DialogResult.Yes);
            bool addShown = false;
            TestSupport.WhenShown(f => f.GetType().Name == "Frm_AddClient", f =>
            {
                addShown = true;
                f.DialogResult = DialogResult.Cancel;
            });
            // Called directly with the file, so nothing is sent and only the offer to add a player
            // appears.
            publish.PublishPlayFile(publish, file);
            TestSupport.WaitUntil(() => addShown);
        }

        [Fact]
        public void OldPlaylistsAreConvertedAtStartAndAfterTheFolderChanges()
        {
            string old = Path.Combine(_dir, "old.playlist");
            string broken = Path.Combine(_dir, "broken.playlist");
            string current = Path.Combine(_dir, "current.playlist");
            // The old format is one bare media path per line, with no header.
            File.WriteAllText(old, _media + "\n");
            File.WriteAllText(broken, "not a playlist\n");
            File.WriteAllText(current, "#PlutoPlayList 2\nType=Program\nItem=" + _media + "\n");
            // Taken before start, to show that a file already in the current format is not
            // rewritten.
            DateTime currentTime = File.GetLastWriteTimeUtc(current);

            // InitAllInfo converts the old files in the save folder; the result is awaited because
            // the conversion is not finished when the call returns.
            TestSupport.Call(_form, "InitAllInfo");
            TestSupport.WaitUntil(() => File.ReadAllText(old).StartsWith("#PlutoPlayList 2"));
            Assert.Equal(new[] { "#PlutoPlayList 2", "Type=Program", "Item=" + _media }, File.ReadAllLines(old));
            Assert.Equal("not a playlist\n", File.ReadAllText(broken));
            Assert.Equal(currentTime, File.GetLastWriteTimeUtc(current));
            string errorMsg = "";
            // Called directly, a failed conversion names the file in errorMsg while leaving it
            // unchanged.
            PlayFileOperate.ConvertOldFileToNewFile(broken, _dir, ref errorMsg);
            Assert.Contains("broken.playlist", errorMsg);

            string other = Path.Combine(_dir, "other");
            Directory.CreateDirectory(other);
            File.WriteAllText(Path.Combine(other, "second.playlist"), _media + "\n");
            // The path dialog is filled in and confirmed as soon as it is shown.
            TestSupport.WhenShown(f => f is Frm_PlayListPathConfig, f =>
            {
                TestSupport.Find<Control>(f, "textBox_Path").Text = other;
                TestSupport.Find<Button>(f, "button_OK").PerformClick();
            });
            TestSupport.Call(_form, "ToolStripMenuItem_PlayListSaveFolder_Click", null, EventArgs.Empty);
            Assert.Equal(other, SavedConfig().PlayListSaveDirectory);
            TestSupport.WaitUntil(() => File.ReadAllText(Path.Combine(other, "second.playlist")).StartsWith("#PlutoPlayList 2"));
        }

        [Fact]
        public void EditorAsksBeforeClosingUnsavedChangesAndReopensWhereItWasLeft()
        {
            Frm_MakePlayList editor = OpenEditor<Frm_MakePlayList>(PlayFileEditMode.ProgramEdit, "_playListFrm");
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(40, 50, 500, 380);
            int pumps = 0;
            // The counter starts at 0, so the condition is false for 0, 1 and 2 and true on its
            // fourth check, letting the message loop run a few times.
            TestSupport.WaitUntil(() => pumps++ > 2); // lets the editor finish being placed
            editor.Bounds = rect;
            // Moving or resizing the editor saves its bounds in the config.
            Assert.Equal(rect, SavedConfig().LastProgramRect);

            // Cancel keeps the editor (and the publish window does not open); No closes it.
            editor.AddMediaFiles(_media);
            AnswerMessage(DialogResult.Cancel);
            TestSupport.Call(_form, "toolStripButton_PublishList_Click", null, EventArgs.Empty);
            // Cancel leaves the editor unable to close, so it stays open.
            Assert.False(editor.IsCanCloseFrm);
            Assert.False(editor.IsDisposed);
            AnswerMessage(DialogResult.No);
            TestSupport.Call(_form, "toolStripButton_PublishList_Click", null, EventArgs.Empty);
            Assert.True(editor.IsDisposed);
            // No closes without saving, so no playlist file is written.
            Assert.False(File.Exists(Path.Combine(_dir, "PlayList.playlist")));

            Frm_MakePlayList again = OpenEditor<Frm_MakePlayList>(PlayFileEditMode.ProgramEdit, "_playListFrm");
            // The new editor is placed at the bounds saved earlier.
            TestSupport.WaitUntil(() => again.Bounds == rect);
        }

        private T OpenEditor<T>(PlayFileEditMode mode, string field) where T : Form
        {
            // The edit mode decides which editor the edit button opens.
            Config.CurPlayEditModeInfo.CurPlayEditMode = mode;
            TestSupport.Call(_form, "toolStripButton_EditList_Click", null, EventArgs.Empty);
            T editor = TestSupport.Get<T>(_form, field);
            Assert.True(editor.Visible);
            Assert.Equal("Lobby", TestSupport.Get<ListView>(editor, "listView_Client").Items.Cast<ListViewItem>().First(i => (string)i.Tag == Lobby).Text);
            return editor;
        }

        /// <summary>The text of the last message box answered by AnswerMessage.</summary>
        private string Message = "";

        /// <summary>Answers the next message box, keeping its text.</summary>
        private void AnswerMessage(DialogResult answer)
        {
            // Message boxes are matched by form name, and their text is read from the label before
            // the answer closes them.
            TestSupport.WhenShown(f => f.Name == "CustomMessageBox", f =>
            {
                Message = f.Controls["label_Message"].Text;
                f.DialogResult = answer;
            });
        }

        private PlutoPlayManager Manager
        {
            // Read on each access, so it always gives the window's current play manager.
            get { return TestSupport.Get<PlutoPlayManager>(_form, "_plutoPlayManager"); }
        }

        private Dictionary<string, ClientStatusInfo> Clients
        {
            get { return TestSupport.Get<Dictionary<string, ClientStatusInfo>>(_form, "_clientStatusDic"); }
        }

        private PlutoManagerConfigInfo Config
        {
            get { return TestSupport.Get<PlutoManagerConfigInfo>(_form, "_curConfigInfo"); }
        }

        private PlutoManagerConfigInfo SavedConfig()
        {
            // Rereads the file, so the checks see only what was actually saved.
            StaticFunction.LoadSystemConfigFile(TestSupport.Get<string>(_form, "_configFilePath"), out PlutoManagerConfigInfo config, out _);
            return config;
        }
    }
}
