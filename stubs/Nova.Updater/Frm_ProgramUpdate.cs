// Stand-in for the updater library's update dialog (Frm_ProgramUpdate). Written from
// PlutoManager's calls.
//
// Protocol (plain HTTP GET; <server> is the serverAddr setting without a trailing '/'):
//   <server>/<productCode>/version.txt  first line: the newest version (e.g. 1.2.0.0);
//                                        second line: the file name of that version
//   <server>/<productCode>/<file name>  the file itself, saved as DownLoadSaveFolder\<file name>
// The program's version is the one given, else Application.ProductVersion (without a "+build" or
// "-tag" suffix). Missing version parts count as 0 on both sides (1.0.0 is 1.0.0.0).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Nova.Resource.Language;
using Nova.Windows.Forms;

namespace Nova.Updater
{
    /// <summary>
    /// Asks the update server for the newest version of a product, says whether it is newer than
    /// this program, and downloads it on request.
    /// </summary>
    public class Frm_ProgramUpdate : Form
    {
        /// <summary>Folder the downloaded file is saved in.</summary>
        public static string DownLoadSaveFolder;

        private readonly string _productAddress;
        private readonly Version _curVersion;
        private readonly bool _checkOnShow;
        private readonly WebClient _client = new WebClient();
        private readonly Label _status = new Label { Name = "label_Status", Location = new Point(12, 12), Size = new Size(396, 60) };
        private readonly ProgressBar _progress = new ProgressBar { Name = "progressBar_Download", Location = new Point(12, 78), Size = new Size(396, 18) };
        private readonly Button _check = new Button { Name = "button_Check", Text = "Check", Location = new Point(156, 108), Size = new Size(80, 26) };
        private readonly Button _download = new Button { Name = "button_Download", Text = "Download", Location = new Point(242, 108), Size = new Size(80, 26), Enabled = false };
        private readonly Button _close = new Button { Name = "button_Close", Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(328, 108), Size = new Size(80, 26) };
        private Hashtable _texts = new Hashtable();
        private string _fileName;
        private string _savePath;

        /// <summary>
        /// The dialog for <paramref name="productCode"/> at <paramref name="serverAddress"/>;
        /// <paramref name="currentVersion"/> null means the program's product version; with
        /// <paramref name="checkOnShow"/> the check starts when the dialog opens.
        /// </summary>
        public Frm_ProgramUpdate(string serverAddress, string productCode, string productName, Version currentVersion, bool checkOnShow)
        {
            _productAddress = serverAddress.TrimEnd('/') + "/" + productCode + "/";
            _curVersion = currentVersion ?? ProgramVersion();
            _checkOnShow = checkOnShow;
            Name = "Frm_ProgramUpdate";
            Text = "Update " + productName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 146);
            Controls.AddRange(new System.Windows.Forms.Control[] { _status, _progress, _check, _download, _close });
            CancelButton = _close;
            _check.Click += (s, e) => CheckVersion();
            _download.Click += (s, e) => StartDownload();
            _client.DownloadStringCompleted += OnVersionInfoReceived;
            _client.DownloadProgressChanged += OnProgress;
            _client.DownloadFileCompleted += OnFileReceived;
        }

        /// <summary>Takes the texts of the window's section (also its messages) from a language file.</summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _texts);
        }

        /// <summary>Gives the window and its controls a font.</summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <summary>Stops a check or download under way; a partly downloaded file is removed.</summary>
        public void CancelDownload()
        {
            if (_client.IsBusy)
            {
                _client.CancelAsync();
            }
        }

        /// <summary>Starts the check when asked to.</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_checkOnShow)
            {
                CheckVersion();
            }
        }

        /// <summary>Stops any transfer when the dialog closes.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            CancelDownload();
            base.OnFormClosing(e);
        }

        /// <summary>Releases the web client with the dialog.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _client.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Version ProgramVersion()
        {
            Version version;
            return Version.TryParse(Application.ProductVersion.Split('+', '-')[0], out version) ? version : new Version(0, 0);
        }

        private static Version FourParts(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        private void CheckVersion()
        {
            if (_client.IsBusy)
            {
                return;
            }
            _check.Enabled = false;
            _download.Enabled = false;
            SetStatus("Checking", "Asking the update server for the newest version...");
            _client.DownloadStringAsync(new Uri(_productAddress + "version.txt"));
        }

        // The web client reports on the context it was started from; without a Windows Forms
        // context (e.g. under a test runner) that is a pool thread, so each report moves to the UI.
        private void OnProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadProgressChangedEventHandler(OnProgress), sender, e);
                return;
            }
            _progress.Value = e.ProgressPercentage;
        }

        private void OnVersionInfoReceived(object sender, DownloadStringCompletedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadStringCompletedEventHandler(OnVersionInfoReceived), sender, e);
                return;
            }
            _check.Enabled = true;
            if (e.Cancelled)
            {
                SetStatus("CheckCancelled", "The check was cancelled.");
                return;
            }
            if (e.Error != null)
            {
                SetStatus("ServerError", "The update server could not be asked: {0}", e.Error.Message);
                return;
            }
            string[] lines = e.Result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Version newest;
            if (lines.Length < 2 || !Version.TryParse(lines[0].Trim(), out newest) || Path.GetFileName(lines[1].Trim()).Length == 0)
            {
                SetStatus("BadVersionInfo", "The update server sent no valid version information.");
                return;
            }
            _fileName = Path.GetFileName(lines[1].Trim());
            if (FourParts(newest) > FourParts(_curVersion))
            {
                SetStatus("NewVersionFound", "A newer version {0} is available (this is version {1}).", newest, _curVersion);
                _download.Enabled = true;
            }
            else
            {
                SetStatus("IsNewestVersion", "This program is current (version {0}; the server has {1}).", _curVersion, newest);
            }
        }

        private void StartDownload()
        {
            _download.Enabled = false;
            _check.Enabled = false;
            Directory.CreateDirectory(DownLoadSaveFolder);
            _savePath = Path.Combine(DownLoadSaveFolder, _fileName);
            _progress.Value = 0;
            SetStatus("Downloading", "Downloading {0}...", _fileName);
            _client.DownloadFileAsync(new Uri(_productAddress + Uri.EscapeDataString(_fileName)), _savePath);
        }

        private void OnFileReceived(object sender, AsyncCompletedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCompletedEventHandler(OnFileReceived), sender, e);
                return;
            }
            _check.Enabled = true;
            if (e.Cancelled || e.Error != null)
            {
                if (File.Exists(_savePath))
                {
                    File.Delete(_savePath);
                }
                _download.Enabled = true;
                if (e.Cancelled)
                {
                    SetStatus("DownloadCancelled", "The download was cancelled.");
                }
                else
                {
                    SetStatus("DownloadFailed", "The download failed: {0}", e.Error.Message);
                }
                return;
            }
            _progress.Value = 100;
            SetStatus("DownloadCompleted", "The new version was saved as {0}.", _savePath);
        }

        private void SetStatus(string key, string defaultText, params object[] args)
        {
            string format = _texts.ContainsKey(key) ? (string)_texts[key] : defaultText;
            _status.Text = string.Format(format, args);
        }
    }
}
