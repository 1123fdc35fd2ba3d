/*
 * Keeps the main form's client list, server connection and display language in step with the
 * loaded configuration. Sorting reorders _curConfigInfo.ClientInfoList and then rebuilds
 * _clientStatusDic from cloned entries keyed by MAC, so status entries follow the listed clients.
 * A server change runs TerminateServer and then CompleteTerminateServer, which moves to the UI
 * thread, marks every client offline, can reinitialise the server and restarts the IP detection
 * timer. Language handling turns folder names that parse as cultures into menu items; a chosen key
 * flows through UpdateLanguage and UpdateFont, which push text and fonts into shared static
 * holders and into every open child form. CloseProgram detaches events, saves the configuration,
 * asks started help-document processes to close, disposes the status images and ends the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using ColorButton;

using Nova.Control.Clock;
using Nova.Diagnostics;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Common.ClientManagement;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Nova.Players;
using Nova.Resource.Language;
using Nova.Studio.UI;
using Nova.Windows.Forms;


namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        /// <summary>
        /// Sorts the configured client list in place with the comparer for the chosen order. It
        /// then rebuilds the status dictionary so that it holds one cloned entry for each listed
        /// client that already had a status. An unknown sort type returns before anything changes.
        /// </summary>
        private void SortClient(ClientSortType sortType)
        {
            switch (sortType)
            {
            case ClientSortType.ByNameOrder:
                _curConfigInfo.ClientInfoList.Sort(ClientSort.ByNameOrderSort);
                break;
            case ClientSortType.ByNameDesc:
                _curConfigInfo.ClientInfoList.Sort(ClientSort.ByNameDescSort);
                break;
            case ClientSortType.ByIPOrder:
                _curConfigInfo.ClientInfoList.Sort(ClientSort.ByIPOrderSort);
                break;
            case ClientSortType.ByIPDesc:
                _curConfigInfo.ClientInfoList.Sort(ClientSort.ByIPDescSort);
                break;
            default:
                return;
            }

            // The old dictionary is kept so statuses can be copied out of it while a fresh one is
            // filled.
            Dictionary<string, ClientStatusInfo> srcClientStatusDic = _clientStatusDic;
            _clientStatusDic = new Dictionary<string, ClientStatusInfo>();

            if (_curConfigInfo.ClientInfoList != null)
            {
                string mac = "";
                for (int i = 0; i < _curConfigInfo.ClientInfoList.Count; ++i)
                {
                    // Entries with no client or no SystemInfo are skipped, because the MAC is the
                    // only key that links a client to its status.
                    if (_curConfigInfo.ClientInfoList[i] != null && _curConfigInfo.ClientInfoList[i].SystemInfo != null)
                    {
                        mac = _curConfigInfo.ClientInfoList[i].SystemInfo.MAC;
                        // Clients whose MAC had no status get no entry; Dictionary.Add throws on a
                        // repeated key, so each MAC must appear only once in the list.
                        if (srcClientStatusDic.ContainsKey(mac))
                        {
                            // Cloning means the new dictionary shares no status objects with the
                            // old one, which is cleared right after.
                            _clientStatusDic.Add(mac,(ClientStatusInfo)srcClientStatusDic[mac].Clone());
                        }
                    }
                }
            }
            
            // Clearing the old dictionary drops the statuses of clients no longer in the list; any
            // other holder of that dictionary instance now sees it empty.
            srcClientStatusDic.Clear();
        }

        /// <summary>
        /// Any previous correction helper is disposed first, so only one CycleCorrectTime, built
        /// from the current remote manager and sync settings, is live.
        /// </summary>
        private void InitCycleCorrectTime()
        {
            DisposeCycleCorrectTime();

            _cycleCorrectTime = new CycleCorrectTime(_remoteManager, _curConfigInfo.SyncCorrectTimeInfo);
            _cycleCorrectTime.InitAllInfo();
        }

        private void DisposeCycleCorrectTime()
        {
            // Can be called when no helper exists; the field is set to null, so a second call does
            // nothing.
            if (_cycleCorrectTime != null)
            {
                _cycleCorrectTime.DisposeAllInfo();
                _cycleCorrectTime = null;
            }
        }

        /// <summary>
        /// Counts running processes whose name equals this process's name, including this one, so a
        /// result above 1 means more than one process with that name is running.
        /// </summary>
        private int GetCurrentProcessCount()
        {
            System.Diagnostics.Process curProcess = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            // Returns 0 instead of counting when no process array comes back.
            if (processes == null) return 0;

            int count = 0;
            foreach (System.Diagnostics.Process process in processes)
            {
                try
                {
                    if (process.ProcessName == curProcess.ProcessName)
                    {
                        ++count;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process ended during the scan: its name can no longer be read and it is not counted.
                }
            }
            return count;
        }

        /// <summary>
        /// Writes the configured command and file ports into every server entry in place,
        /// overwriting the ports they carried. Returns false and changes nothing when the
        /// configuration is missing or the list is null or empty; the ref parameter itself is never
        /// reassigned.
        /// </summary>
        private bool GetServerConnectInfo(ref List<ServerParameter> curServerInfoList)
        {
            if (_curConfigInfo == null) return false;

            if (curServerInfoList == null || curServerInfoList.Count <= 0) return false;

            for (int i = 0; i < curServerInfoList.Count; ++i)
            {
                curServerInfoList[i].ServerCmdPort = _curConfigInfo.CmdPort;
                curServerInfoList[i].ServerFilePort = _curConfigInfo.FilePort;
            }
            return true;
        }

        /// <summary>
        /// Returns true when any non-null entry has a ServerIP equal to the configured one. The
        /// test is exact string equality, so two differently written forms of the same address do
        /// not match. A missing configuration or an empty list gives false.
        /// </summary>
        private bool DetectConfigIpIsExist(List<ServerParameter> serverInfoList)
        {
            if (_curConfigInfo == null) return false;

            if (serverInfoList == null || serverInfoList.Count <= 0) return false;

            for (int i = 0; i < serverInfoList.Count; ++i)
            {
                if (serverInfoList[i] != null && serverInfoList[i].ServerIP == _curConfigInfo.ServerIP)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The error panel is shown only when the server is invalid; then a running software
        /// download is cancelled and both client views are hidden. When the server is valid exactly
        /// one view is shown: the detail list for DetailInfo, the simple view for any other frame
        /// type.
        /// </summary>
        private void SetControlEnableAndVisible(bool serverIsValid)
        {
            ServerInfoError_UC.Visible = !serverIsValid;
            if (!serverIsValid && _softwareUpdateFrm != null)
            {
                _softwareUpdateFrm.CancelDownload();
            }

            if (serverIsValid)
            {
                if (_curInfoFrmType == ClientInfoFrmType.DetailInfo)
                {
                    ClientListView_UC.Visible = true;
                    SimpleClientInfo_UC.Visible = false;
                }
                else
                {
                    ClientListView_UC.Visible = false;
                    SimpleClientInfo_UC.Visible = true;
                }
            }
            else
            {
                ClientListView_UC.Visible = false;
                SimpleClientInfo_UC.Visible = false;
            }
        }

        private void CloseProgram()
        {
            // Manager teardown, event detaching and the config save happen only once the form has
            // loaded; process closing, timer stop and image disposal below run in either case.
            if (_frmIsLoaded)
            {
                _plutoPlayManager = null;

                if (_remoteManager != null)
                {
                    // Removing a freshly created delegate works because delegate removal matches
                    // on target and method, not on the instance.
                    _remoteManager.RestartPlutoSystemEvent -= new OperateResultEventHandler(RestartPlutoClientSystemEvent);
                    _remoteManager.SetSystemIPConfingEvent -= new OperateResultEventHandler(SetSystemIPConfingEvent);
                    _remoteManager.GetSystemIPConfigEvent -= new GetSystemIPConfigInfoEventHandler(GetSystemIPConfigEvent);
                }
                _remoteManager = null;
                if (_plutoSystemManager != null)
                {
                    _plutoSystemManager.SystemConnectChangedEvent -= new SystemConnectChangedEventHandler(SystemConnectInfoIsChanged);
                    _plutoSystemManager.GetSystemInfoEvent -= new GetSystemInfoEventHandler(GetClientInfoComplete);
                    _plutoSystemManager.UDPSearchClientInfoChangedEvent -= new UDPSearchClientInfoChangedEventHandler(UDPSearchClientInfoChanged);
                    _plutoSystemManager.UDPRestartClientEvent -= new UDPOperateResultArgsEventHandler(UDPRestartClientEvent);
                    _plutoSystemManager.UDPSetClientIPEvent -= new UDPOperateResultArgsEventHandler(UDPSetClientIPEvent);
                    _plutoSystemManager.UDPReadClientIPEvent -= new UDPReadClientIPEventHandler(UDPReadClientIPEvent);
                    _plutoSystemManager.SetSystemNameEvent -= new OperateResultEventHandler(SetClientNameComplete);

                    // Terminate is called only after all handlers of this form are detached, and
                    // the reference is dropped afterwards.
                    _plutoSystemManager.Terminate();
                    _plutoSystemManager = null;
                }

                ExceptionHandle.UIExceptionEvent -= new ExceptionHandle.ExceptionEventHandler(OnExceptionProcess);
                ExceptionHandle.NonUIExceptionEvent -= new ExceptionHandle.ExceptionEventHandler(OnExceptionProcessNonUI);
                // Saves the configuration together with the current client statuses to
                // _configFilePath, taking whatever _clientStatusDic holds at this point.
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
            }

            // Help documents opened from the menu are asked to close through CloseMainWindow,
            // which only posts a close request and neither waits nor kills the process.
            for (int i = 0; i < _myStartProcessList.Count; ++i)
            {
                if (!_myStartProcessList[i].HasExited)
                {
                    _myStartProcessList[i].CloseMainWindow();
                }
            }
            // The IP detection timer is stopped before the form is closed.
            timer_DetectIP.Enabled = false;
            // Sets _srcIsDisposeFinished and closes the form on the UI thread.
            CompleteCloseProgram();

            // Each status image is disposed and set to null; the null checks let this run when an
            // image was never loaded or was already released.
            if (OnLineImage != null)
            {
                OnLineImage.Dispose();
                OnLineImage = null;
            }
            if (OffLineImage != null)
            {
                OffLineImage.Dispose();
                OffLineImage = null;
            }
            if (NotAuthorizeImage != null)
            {
                NotAuthorizeImage.Dispose();
                NotAuthorizeImage = null;
            }
            if (UDPSearchedImage != null)
            {
                UDPSearchedImage.Dispose();
                UDPSearchedImage = null;
            }
            if (SearchImage != null)
            {
                SearchImage.Dispose();
                SearchImage = null;
            }
            // Environment.Exit ends the process with exit code 0 even after the form has closed,
            // so nothing after this line runs.
            Environment.Exit(0);
        }

        /// <summary>
        /// When called from another thread it re-enters itself through Invoke, which blocks the
        /// caller until the UI thread has finished. On the UI thread it sets the finished flag,
        /// calls ProcessFormEnable with true and an empty message, then closes the form.
        /// </summary>
        private void CompleteCloseProgram()
        {
            if (!InvokeRequired)
            {
                _srcIsDisposeFinished = true;
                NoticePercentProcess.ProcessFormEnable(this, true, "");
                this.Close();
            }
            else
            {
                CompleteCloseProgramDele invoker = new CompleteCloseProgramDele(CompleteCloseProgram);
                this.Invoke(invoker);
            }
        }

        /// <summary>
        /// The old server is fully released before the completion step, so clients are marked
        /// offline and the server is rebuilt only after the previous resources are gone.
        /// </summary>
        private void ChangPortAndIP(List<ServerParameter> curServerInfoList, bool isInit)
        {
            TerminateServer(); //释放原来的所有资源
            CompleteTerminateServer(curServerInfoList, isInit);
        }

        /// <summary>
        /// On the UI thread every known client status is set to OffLine and all clients are
        /// disconnected. When isInit is set the server is initialised from the list and, on
        /// success, all client views are refreshed with the connected IP information. The form is
        /// then passed to ProcessFormEnable with false and the IP detection timer is started.
        /// </summary>
        private void CompleteTerminateServer(List<ServerParameter> curServerInfoList, bool isInit)
        {
            if (!InvokeRequired)
            {
                if (_clientStatusDic != null)
                {
                    foreach (string key in _clientStatusDic.Keys)
                    {
                        // Changing StatusType while iterating Keys is allowed, because only a
                        // property of the stored object changes and the dictionary itself is not
                        // modified.
                        _clientStatusDic[key].StatusType = ClientStatusType.OffLine;
                    }
                    DisconnectAllClientInfo();
                }

                if (isInit)
                {
                    if (InitServerInfo(curServerInfoList))
                    {
                        UpdateAllFrmClientInfo(true, true);
                        // _curConnectSerInf is read only after InitServerInfo has reported
                        // success.
                        ClientListView_UC.UpdateCurIPInfo(_curConnectSerInf.ConnectIPInfoList);
                        SimpleClientInfo_UC.UpdateCurIPInfo(_curConnectSerInf.ConnectIPInfoList);
                        _isInitServer = false; //初始化成功
                    }
                    else
                    {
                        _isInitServer = false; //初始化没有成功
                    }
                }
                // Runs whether or not isInit was set and whether initialisation succeeded, so the
                // timer always resumes after a server change.
                NoticePercentProcess.ProcessFormEnable(this, false, "");
                timer_DetectIP.Enabled = true;
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has run this method with
                // the same two arguments.
                CompleteTerminateServerDele invoker = new CompleteTerminateServerDele(CompleteTerminateServer);
                this.Invoke(invoker, new object[] 
                { 
                    curServerInfoList,
                    isInit
                });
            }
        }

        /// <summary>
        /// Rebuilds the language menu from the subfolders of the language folder. A folder name
        /// becomes an item only if it parses as a CultureInfo; for example a folder "en" yields the
        /// item text "English(en)" from NativeName, with Tag "en" used as the language key.
        /// </summary>
        private void AddLanguageItem()
        {
            _allLangKeyNameDic.Clear();
            ToolStripMenuItem_Lang.DropDownItems.Clear();

            if (!Directory.Exists(LanguageFile.LanguageFolderDir))
            {
                // The folder is created first because Directory.GetDirectories throws on a missing
                // directory.
                Directory.CreateDirectory(LanguageFile.LanguageFolderDir);
            }
            string[] languageDirectorys = Directory.GetDirectories(LanguageFile.LanguageFolderDir);
            string langName;
            CultureInfo langInfo;

            foreach(string langDir in languageDirectorys)
            {
                langName = Path.GetFileName(langDir);

                //根据是否能够解析出语言，来判断是否真的是语言了
                //否则很可能只是建立的个空的目录而已
                langInfo = null;
                try
                {
                    langInfo = new CultureInfo(langName);
                }
                catch (Exception)
                {
                    // Folder names that do not parse as a culture are skipped without adding an
                    // item.
                    continue;
                }

                // The dictionary keeps the same key from being added twice, which Dictionary.Add
                // would reject.
                if (!_allLangKeyNameDic.ContainsKey(langName))
                {
                    string langShowName = langInfo.NativeName + "(" + langName + ")";
                    ToolStripMenuItem langMenuItem = new ToolStripMenuItem(langShowName);
                    langMenuItem.Tag = langName;
                    langMenuItem.Click += OnLanguageItemClick;
                    ToolStripMenuItem_Lang.DropDownItems.Add(langMenuItem);

                    _allLangKeyNameDic.Add(langName, langShowName);
                }
            }

            if (ToolStripMenuItem_Lang.DropDownItems.Count == 0)
            {
                // The placeholder item has no Tag and no click handler, so choosing it changes
                // nothing.
                ToolStripMenuItem langMenuItem = new ToolStripMenuItem("No Language File");
                ToolStripMenuItem_Lang.DropDownItems.Add(langMenuItem);
            }
        }

        /// <summary>
        /// Applies a language key: it points LanguageFile at that language folder, reloads this
        /// form's text and its lookup tables, then fills shared static text holders, clock and
        /// countdown labels, the display format and the effect names. It finishes with both client
        /// views, every open child form and the help menu. It always returns true.
        /// </summary>
        private bool UpdateLanguage(string langTypeKey)
        {
            // The folder is set before any LanguageFile path is read in this method.
            LanguageFile.LanguageTypeFolder = langTypeKey;
            LanFileName = LanguageFile.PlutoManagerLangFile;
            MultiLanguageUtils.UpdateLanguage(LanFileName, this);

            MultiLanguageUtils.ReadLanguageResource(LanFileName, "PlutoManager_Info", ref LangHashTable);
            MultiLanguageUtils.ReadLanguageResource(LanFileName, "Form_ErrorNotice", ref errorHashTable);
            CustomMessageBox.LangFileName = LanFileName;
            Frm_AlarmInfo.LangFileName = LanguageFile.CommunicationInfoLangFile;

            // The converter classes keep these tables statically, so they hold the tables of the
            // last language applied.
            Hashtable netWorkResultLangHashTable = null;
            MultiLanguageUtils.ReadLanguageResource(LanFileName, "NetWorkResult", ref netWorkResultLangHashTable);
            NetWorkResultConvert.LangHashTable = netWorkResultLangHashTable;

            Hashtable playStatusLangHashTable = null;
            MultiLanguageUtils.ReadLanguageResource(LanFileName, "PlayStatus", ref playStatusLangHashTable);
            PlayResultConvert.LangHashTable = playStatusLangHashTable;

            StaticString.DefaultGroupName = UpdateLanguageInfo.GetLangControlText(LangHashTable, "DefaultGroupName", StaticString.DefaultGroupName);
            StaticString.OnLineStrName = UpdateLanguageInfo.GetLangControlText(LangHashTable, "OnLineStrName", StaticString.OnLineStrName);
            StaticString.OffLineStrName = UpdateLanguageInfo.GetLangControlText(LangHashTable, "OffLineStrName", StaticString.OffLineStrName);
            StaticString.UDPSearchedStrName = UpdateLanguageInfo.GetLangControlText(LangHashTable, "UDPSearchedStrName", StaticString.UDPSearchedStrName);
            // The compatibility notice is built from two translated pieces placed around a fixed
            // version text.
            _softCompatibilityInfo = UpdateLanguageInfo.GetLangControlText(LangHashTable, "ThisSWSupportClientVersion", "此版本 PlutoManager 仅支持的终端程序版本:")
                + "  V3.4.0 " + UpdateLanguageInfo.GetLangControlText(LangHashTable, "AndNewVersionProgram", "及更新版本!");

            Hashtable mediaInfoPropertyLangHashTable = null;
            MultiLanguageUtils.ReadLanguageResource(LanguageFile.MediaInfoPropertyLangFile, "MediaPropertyUC_Info", ref mediaInfoPropertyLangHashTable);
            // These static arrays are shared by every clock control; the weekday entries run from
            // index 0 for Sunday to 6 for Saturday.
            Nova.Control.Clock.DigAngClock.HalfDay[0] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "AM", "上午");
            Nova.Control.Clock.DigAngClock.HalfDay[1] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "PM", "下午");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[0] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Sunday", "星期日");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[1] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Monday", "星期一");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[2] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Tuesday", "星期二");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[3] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Wednesday", "星期三");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[4] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Thursday", "星期四");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[5] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Friday", "星期五");
            Nova.Control.Clock.DigAngClock.StrDayOfWeek[6] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Saturday", "星期六");

            //根据"中文"和"英文"来设置显示格式
            if (langTypeKey == ConstInfo.CHINESE_TAG)
            {
                // Any key other than the Chinese tag takes the else branch; for example "fr" gets
                // the colon separator and Fahrenheit temperatures.
                DigAngClock.GSeperateChar = SeperateCharType.Dot; //Dot = 0
                MediaItemPlayer.IsFahrenheitTemperature = false;
            }
            else
            {
                DigAngClock.GSeperateChar = SeperateCharType.Colon; //Colon = 2
                MediaItemPlayer.IsFahrenheitTemperature = true;
            }

            //时间显示时 是否需要将月份的个位数前面加0
            if (langTypeKey == "en")
            {
                // Only the exact, case-sensitive key "en" hides the leading zero; "en-US" or "fr"
                // still show it.
                DigAngClock.IsShowMonthHourFirstZero = false;
            }
            else
            {
                DigAngClock.IsShowMonthHourFirstZero = true;
            }
            // CountDownUnit holds the singular unit names and ComplexCountDownUnit the plural
            // ones, each indexed 0 day, 1 hour, 2 minute, 3 second.
            Nova.Control.Clock.CountDownTimer.CountDownUnit[0] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Day", "天");
            Nova.Control.Clock.CountDownTimer.CountDownUnit[1] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Hour", "时");
            Nova.Control.Clock.CountDownTimer.CountDownUnit[2] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Minute", "分");
            Nova.Control.Clock.CountDownTimer.CountDownUnit[3] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Second", "秒");

            Nova.Control.Clock.CountDownTimer.ComplexCountDownUnit[0] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Days", "天");
            Nova.Control.Clock.CountDownTimer.ComplexCountDownUnit[1] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Hours", "小时");
            Nova.Control.Clock.CountDownTimer.ComplexCountDownUnit[2] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Minutes", "分");
            Nova.Control.Clock.CountDownTimer.ComplexCountDownUnit[3] = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "Seconds", "秒");

            ColorButton.ColorButton.MoreColors = UpdateLanguageInfo.GetLangControlText(mediaInfoPropertyLangHashTable, "MoreColor", "更多...");

            // 初始化已经使用的图片特效多语言名称
            UseEffectCollection.UsedEffectName.Clear();
            // The name list is cleared and refilled in UsedEffect order, so UsedEffectName[i]
            // names UsedEffect[i]; the effect's ToString text is passed both as the lookup key and
            // as the default text.
            Hashtable lanHashTable = null;
            MultiLanguageUtils.ReadLanguageResource(LanguageFile.MediaInfoPropertyLangFile, "PictureEffect", ref lanHashTable);

            string curInitName = "";
            for (int i = 0; i < UseEffectCollection.UsedEffect.Count; ++i)
            {
                curInitName = UpdateLanguageInfo.GetLangControlText(lanHashTable, UseEffectCollection.UsedEffect[i].ToString(), UseEffectCollection.UsedEffect[i].ToString());
                UseEffectCollection.UsedEffectName.Add(curInitName);
            }

            // Child forms are updated only while they exist and are not disposed; each gets its
            // own language file.
            ClientListView_UC.UpdateLanguage(LanFileName);
            SimpleClientInfo_UC.UpdateLanguage(LanFileName);

            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                _clientManager.UpdateLanguage(LanguageFile.ClientManagementLangFile);
            }
            if (_playListFrm != null && !_playListFrm.IsDisposed)
            {
                _playListFrm.UpdateLanguage(LanguageFile.PlayListEditLangFile);
            }
            if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
            {
                _signPlayListFrm.UpdateLanguage(LanguageFile.PlayListEditLangFile);
            }
            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.UpdateLanguage(LanguageFile.PlayListPublishLangFile);
            }
            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.UpdateLanguage(LanguageFile.PlayManagementLangFile);
            }
            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.UpdateLanguage(LanguageFile.UpgradeClientSoftWareLangFile);
            }
            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.UpdateLanguage(LanguageFile.SyncCorrectTimeFile);
            }
            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.UpdateLanguage(LanguageFile.FontManagementLangFile);
            }
            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.UpdateLanguage(LanguageFile.LangManagementLangFile);
            }
            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.UpdateLanguage(LanguageFile.ClientControlLangFile);
            }
            
            // The help menu is rebuilt for the new key because help files are kept in one folder
            // per language.
            AddHelpDoctumentItem(langTypeKey);
            return true;
        }

        /// <summary>
        /// Picks the font by language: the Chinese tag gets the 9-point font named here, every
        /// other key 8-point Arial. It applies the font with AutoScaleMode.None to this form, then
        /// hands it to message boxes, alarm and processing windows, both client views and every
        /// open child form. It always returns true.
        /// </summary>
        private bool UpdateFont(string langTypeKey)
        {
            if (langTypeKey == ConstInfo.CHINESE_TAG)
            {
                CurFont = new Font("宋体", 9f);
            }
            else
            {
                CurFont = new Font("Arial", 8f);
            }
            FontAdjuster.UpdateCtrlFont(this, CurFont, AutoScaleMode.None);
            CustomMessageBox.WindowFont = CurFont;
            CustomMessageBox.WindowAutoScaleMode = AutoScaleMode.None;
            Frm_AlarmInfo.CurFont = CurFont;

            Frm_Processing.CurFont = CurFont;

            ClientListView_UC.UpdateFont(CurFont);
            SimpleClientInfo_UC.UpdateFont(CurFont);

            if (_clientManager != null && !_clientManager.IsDisposed)
            {
                _clientManager.UpdateFont(CurFont);
            }
            if (_playListFrm != null && !_playListFrm.IsDisposed)
            {
                _playListFrm.UpdateFont(CurFont);
            }
            if (_signPlayListFrm != null && !_signPlayListFrm.IsDisposed)
            {
                _signPlayListFrm.UpdateFont(CurFont);
            }
            if (_publishFrm != null && !_publishFrm.IsDisposed)
            {
                _publishFrm.UpdateFont(CurFont);
            }
            if (_playManagement != null && !_playManagement.IsDisposed)
            {
                _playManagement.UpdateFont(CurFont);
            }
            if (_upgradeClient != null && !_upgradeClient.IsDisposed)
            {
                _upgradeClient.UpdateFont(CurFont);
            }
            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.UpdateFont(CurFont);
            }
            if (_fontManagementFrm != null && !_fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm.UpdateFont(CurFont);
            }
            if (_langManagementFrm != null && !_langManagementFrm.IsDisposed)
            {
                _langManagementFrm.UpdateFont(CurFont);
            }
            if (_clientControlFrm != null && !_clientControlFrm.IsDisposed)
            {
                _clientControlFrm.UpdateFont(CurFont);
            }

            return true;
        }

        /// <summary>
        /// Handles a language menu click: unchecks every item, checks the clicked one, creates a
        /// configuration if none exists, stores the key and display name, then applies language and
        /// font. The cast assumes each drop-down item is a ToolStripMenuItem, which AddLanguageItem
        /// ensures.
        /// </summary>
        private void OnLanguageItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem langMenuItem = (ToolStripMenuItem)sender;
            string langTag = (string)langMenuItem.Tag;
            for (int i = 0; i < ToolStripMenuItem_Lang.DropDownItems.Count; ++i)
            {
                ((ToolStripMenuItem)ToolStripMenuItem_Lang.DropDownItems[i]).Checked = false;
            }
            langMenuItem.Checked = true;

            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }
            _curConfigInfo.LangTypeKey = langTag;
            _curLangName = langMenuItem.Text;
            _curLangKey = langTag;
            UpdateLanguage(langTag);
            UpdateFont(langTag);
            // The choice is written through SaveConfigFile as soon as it is applied.
            SaveConfigFile();
        }

        /// <summary>
        /// Checks the saved language by comparing keys case-insensitively; the placeholder item
        /// without a Tag matches nothing. If the saved key is not in the menu, it falls back to the
        /// current language folder and checks that item when it exists.
        /// </summary>
        private void UpdateLanguageItem()
        {
            // Starts from the current language folder, which becomes the fallback key when the
            // saved key matches no item.
            string curLanguageFolder = LanguageFile.LanguageTypeFolder;
            int defaultItemIndex = -1;
            bool curLangIsExist = false;

            for (int i = 0; i < ToolStripMenuItem_Lang.DropDownItems.Count; ++i)
            {
                ToolStripMenuItem langItem = ((ToolStripMenuItem)ToolStripMenuItem_Lang.DropDownItems[i]);
                if (string.Equals((string)langItem.Tag, _curConfigInfo.LangTypeKey, StringComparison.OrdinalIgnoreCase))
                {
                    langItem.Checked = true;
                    curLanguageFolder = (string)langItem.Tag;
                    curLangIsExist = true;
                    _curLangName = langItem.Text;
                }
                else
                {
                    langItem.Checked = false;
                }

                // Remembers the item for the current folder; if several match, the last one wins.
                if (string.Equals((string)langItem.Tag, LanguageFile.LanguageTypeFolder, StringComparison.OrdinalIgnoreCase))
                {
                    defaultItemIndex = i;
                }
            }

            if (!curLangIsExist)
            {
                // The configuration takes the current folder name even when no item exists for it.
                // For example, with folders "en" and "zh-CN", a saved "de" and current folder
                // "en", the key becomes "en" and the "en" item is checked.
                _curConfigInfo.LangTypeKey = curLanguageFolder;

                if (defaultItemIndex != -1)
                {
                    ToolStripMenuItem langItem = ((ToolStripMenuItem)ToolStripMenuItem_Lang.DropDownItems[defaultItemIndex]);

                    langItem.Checked = true;
                    curLanguageFolder = (string)langItem.Tag;
                    _curLangName = langItem.Text;
                }
            }
            // Language and font are applied for the resolved key in every case, even when no menu
            // item matched it.
            _curLangKey = _curConfigInfo.LangTypeKey;
            UpdateLanguage(_curConfigInfo.LangTypeKey);
            UpdateFont(_curConfigInfo.LangTypeKey);
        }

        /// <summary>
        /// Lists the top-level files of HELP_FILE_PATH followed directly by the key, with no
        /// separator added, so the constant must end with a path separator. Each item shows the
        /// file name, and its tooltip and Tag hold the full path. The help menu is hidden when no
        /// file was found.
        /// </summary>
        private void AddHelpDoctumentItem(string langTypeKey)
        {
            ToolStripMenuItem_Doctument.DropDownItems.Clear();
            string helpFileDirectory = HELP_FILE_PATH + langTypeKey;
            if (Directory.Exists(helpFileDirectory))
            {
                //说明：参考的是 PlayList 中 Menu_DropDownOpening 函数
                DirectoryInfo dir = new DirectoryInfo(helpFileDirectory);
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string showFileName = Path.GetFileName(file.FullName);
                    ToolStripMenuItem menuItem = new ToolStripMenuItem(showFileName);
                    menuItem.AutoToolTip = true;
                    menuItem.ToolTipText = file.FullName;
                    menuItem.Tag = file.FullName;
                    menuItem.Click += OnHelpDoctumentItemClick;
                    ToolStripMenuItem_Doctument.DropDownItems.Add(menuItem);
                }
            }

            if (ToolStripMenuItem_Doctument.DropDownItems.Count == 0)
            {
                ToolStripMenuItem_Doctument.Visible = false;
            }
            else
            {
                ToolStripMenuItem_Doctument.Visible = true;
            }
        }

        /// <summary>
        /// Files removed since the menu was built are ignored. Process.Start opens the file with
        /// its associated program and can return null, so only returned processes are recorded for
        /// closing in CloseProgram.
        /// </summary>
        private void OnHelpDoctumentItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem helpDoctumentMenuItem = (ToolStripMenuItem)sender;
            string helpDocumentFileName = (string)helpDoctumentMenuItem.Tag;
            if (!File.Exists(helpDocumentFileName))
            {
                return;
            }

            Process myProcess = Process.Start(helpDocumentFileName);
            if (myProcess != null)
            {
                _myStartProcessList.Add(myProcess);
            }
        }

        /// <summary>
        /// BeginInvoke runs the conversion on a thread-pool thread and returns at once; the save
        /// directory is read when this call is made.
        /// </summary>
        private void InitAllInfo()
        {
            ConvertOldPlayFileToNewDele convertor = new ConvertOldPlayFileToNewDele(ConvertOldPlayFileToNew);
            convertor.BeginInvoke(_curConfigInfo.PlayListSaveDirectory, ConvertOldFileReason.InitAllInfo, null, null);
        }

        /// <summary>
        /// Starts the same background conversion with the ModifyPlayFileSavePath reason, using the
        /// save directory as it stands at this call; it runs alongside the UI thread.
        /// </summary>
        private void CompleteModifyPlayFileSavePath()
        {
            ConvertOldPlayFileToNewDele convertor = new ConvertOldPlayFileToNewDele(ConvertOldPlayFileToNew);
            convertor.BeginInvoke(_curConfigInfo.PlayListSaveDirectory, ConvertOldFileReason.ModifyPlayFileSavePath, null, null);
        }
    }
}
