/*
 * Runs the main form's remote actions on terminals and hosts the helper windows that work on
 * selected terminals. Each remote action sets _isSendCmd, resets a shared wait handle, sends a TCP
 * or UDP request depending on the terminal's status, and waits with a timeout before reading
 * _netResult. The upgrade, time-correction, font and language windows are built once and reused
 * until disposed. Their path and mode changes are written back to the config file, and their
 * refresh requests are passed to the UI thread. Exceptions are written to a daily log and may be
 * shown in an error window.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using Nova.Pluto.SDK;
using Nova.Windows.Forms;
using Nova.Diagnostics;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.PlutoManager;
using System.Net.NetworkInformation;
namespace PlutoManager
{
    /// <summary>
    /// 系统主界面
    /// </summary>
    public partial class FormMain : ModifyFontOffice2007Form
    {
        #region //私有方法
        #region //远程操作

        /// <summary>
        /// 响应表格刷新事件,调用搜索算法,对表格中存在的所有/选中终端进行操作
        /// </summary>
        /// <param name="parentForm"></param>
        private void BeginConnect(Form parentForm)
        {
            string tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "IsConnectClient", "正在刷新终端......");
            NoticePercentProcess.ProcessFormEnable(parentForm, true, tmpPercentStr);
            System.Net.NetworkInformation.Ping tmpPingSender = new Ping();
            int tmpLeftCount = 0;
            string tmpPercentInfo = "";
            string tmpSearchTag = SerializeUDPSearchTag(false, false);
            // Works through the shared _connectClientInfoList from its head, so every branch must
            // remove the current entry or the loop never ends; _curConnectTotalCnt should hold the
            // starting count so the progress numbers line up.
            while (_connectClientInfoList.Count > 0)
            {
                _curConnectInfo = _connectClientInfoList[0];
                // Entries with no usable IP are dropped without being counted or shown in the
                // progress text.
                if (_curConnectInfo == null || _curConnectInfo.ClientInfo == null || _curConnectInfo.ClientInfo.SystemInfo == null || _curConnectInfo.ClientInfo.SystemInfo.IP == null || _curConnectInfo.ClientInfo.SystemInfo.IP == "")
                {
                    _connectClientInfoList.Remove(_curConnectInfo);
                    continue;
                }
                tmpLeftCount = _connectClientInfoList.Count;
                // The position is total minus remaining plus one; with a total of 5 and 5 entries
                // still listed, the text reads "1/5  (IP: ...)", and with 2 left it reads "4/5".
                tmpPercentInfo = (_curConnectTotalCnt - tmpLeftCount + 1).ToString() + "/" + _curConnectTotalCnt.ToString() + "  (IP: " + _curConnectInfo.ClientInfo.SystemInfo.IP + ")";
                tmpPercentInfo = tmpPercentStr + tmpPercentInfo;
                NoticePercentProcess.ProcessFormEnable(parentForm, true, tmpPercentInfo);
                if ((_curConnectInfo.ClientInfo.SystemInfo.IP == "0.0.0.0") || (tmpPingSender.Send(_curConnectInfo.ClientInfo.SystemInfo.IP, CommunicateTimeout.PingIPTimeOut).Status != IPStatus.Success))
                {
                    _connectClientInfoList.Remove(_curConnectInfo);
                    continue;
                }
                // The event is reset before each request so a signal left from the previous
                // terminal cannot end this terminal's wait early.
                _connectResetEvent.Reset();
                // Terminals not yet on TCP are connected by IP with the UDP search tag; terminals
                // already on TCP only have their system information requested by MAC.
                if (_curConnectInfo.StatusType != ClientStatusType.TcpConnectStatus)
                {
                    if (_plutoSystemManager.ConnectSystemByIP(_curConnectInfo.ClientInfo.SystemInfo.IP, tmpSearchTag))
                    {
                        // The wait ends on a signal or after WaitConnectTimeOut; its result is not
                        // checked and the entry is removed either way.
                        _connectResetEvent.WaitOne(CommunicateTimeout.WaitConnectTimeOut, false);
                        _connectClientInfoList.Remove(_curConnectInfo);
                        continue;
                    }
                    else
                    {
                        _connectClientInfoList.Remove(_curConnectInfo);
                        continue;
                    }
                }
                else if (_plutoSystemManager.GetSystemInfomation(_curConnectInfo.ClientInfo.SystemInfo.MAC))
                {
                    _connectResetEvent.WaitOne(CommunicateTimeout.WaitConnectTimeOut, false);
                    _connectClientInfoList.Remove(_curConnectInfo);
                    continue;
                }
                _connectClientInfoList.Remove(_curConnectInfo);
            }
            // The ping sender is disposed and the progress window hidden only once the list is
            // empty.
            tmpPingSender.Dispose();
            NoticePercentProcess.ProcessFormEnable(parentForm, false, "");
        }

        /// <summary>
        /// 获取指定终端网络参数
        /// </summary>
        /// <param name="clientInfo"></param>
        private void ReadClientIPInfo(ClientStatusInfo clientInfo)
        {
            // _netResult starts as NoError; the code here changes it only when a request cannot be
            // sent or the status is neither TCP nor UDP, so the check after the wait reads
            // whatever the field holds at that point.
            _netResult = NetWorkResult.NoError;
            _isSendCmd = true;
            string tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "IsGettingClientIPInfo", "正在获取终端IP信息......");
            NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentStr);
            // _operateSystemInf records which terminal the pending request is for while the wait
            // runs.
            _operateSystemInf = clientInfo.ClientInfo.SystemInfo;
            NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentStr);
            // TCP terminals are queried through _remoteManager with the TCP timeout, UDP terminals
            // through _plutoSystemManager with the UDP timeout; any other status counts as a
            // failure with nothing sent.
            if (clientInfo.StatusType == ClientStatusType.TcpConnectStatus)
            {
                ControlResetEvent.Reset();
                if (_remoteManager.GetPlutoSystemIPConfig(_operateSystemInf.MAC))
                {
                    ControlResetEvent.WaitOne(NetWorkResultConvert.TCPTimeOut, false);
                }
                else
                {
                    _netResult = NetWorkResult.ProcessException;
                }
            }
            else if (clientInfo.StatusType == ClientStatusType.UdpConnectStatus)
            {
                ControlResetEvent.Reset();
                if (_plutoSystemManager.UDPReadClientIPParameter(_operateSystemInf.MAC))
                {
                    ControlResetEvent.WaitOne(NetWorkResultConvert.UDPTimeOut, false);
                }
                else
                {
                    _netResult = NetWorkResult.ProcessException;
                }
            }
            else
            {
                _netResult = NetWorkResult.ProcessException;
            }
            // The IP configuration window is refreshed from _operateSystemInf even when the read
            // failed, before the error box is shown.
            UpdateConfigIPFrmInfo(_operateSystemInf);
            NoticePercentProcess.ProcessFormEnable(this, false, "");
            if (_netResult != NetWorkResult.NoError)
            {
                tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "GetClientIPInfoFailed", "获取终端IP信息失败!");
                NoticeMessageBox.ShowMessageBox(this, tmpPercentStr, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
            }
            _isSendCmd = false;
        }

        /// <summary>
        /// 设置指定终端网络参数
        /// </summary>
        /// <param name="clientInfo"></param>
        private void SetClientIPInfo(ClientStatusInfo clientInfo, bool isDHCPip, string ipAddr, string subnetMask, string gateway, string dns)
        {
            // Follows the same send-and-wait pattern as ReadClientIPInfo, but the new values are
            // saved locally only when _netResult is still NoError after the wait.
            _netResult = NetWorkResult.NoError;
            _isSendCmd = true;
            string tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "IsSettingClientIPInfo", "正在设置终端IP信息......");
            NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentStr);
            _operateSystemInf = clientInfo.ClientInfo.SystemInfo;

            NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentStr);
            if (clientInfo.StatusType == ClientStatusType.TcpConnectStatus)
            {
                ControlResetEvent.Reset();
                if (_remoteManager.SetPlutoSystemIPConfig(_operateSystemInf.MAC, isDHCPip, ipAddr, subnetMask, gateway, dns))
                {
                    ControlResetEvent.WaitOne(NetWorkResultConvert.TCPTimeOut, false);
                }
                else
                {
                    _netResult = NetWorkResult.ProcessException;
                }
            }
            else if (clientInfo.StatusType == ClientStatusType.UdpConnectStatus)
            {
                ControlResetEvent.Reset();
                // The UDP path takes the settings as one IPParameter object, while the TCP path
                // takes them as separate arguments.
                IPParameter tmpIPParameter = new IPParameter();
                tmpIPParameter.DNS = dns;
                tmpIPParameter.EnableDHCP = isDHCPip;
                tmpIPParameter.Gateway = gateway;
                tmpIPParameter.IP = ipAddr;
                tmpIPParameter.SubnetMask = subnetMask;
                if (_plutoSystemManager.UDPSetClientIPParameter(_operateSystemInf.MAC, tmpIPParameter))
                {
                    ControlResetEvent.WaitOne(NetWorkResultConvert.UDPTimeOut, false);
                }
                else
                {
                    _netResult = NetWorkResult.ProcessException;
                }
            }
            else
            {
                _netResult = NetWorkResult.ProcessException;
            }
            NoticePercentProcess.ProcessFormEnable(this, false, "");
            if (_netResult == NetWorkResult.NoError)
            {
                // The new settings are stored for the terminal before the success message, so they
                // are kept even if the dialog is closed at once.
                SaveClientIPInfo(_operateSystemInf, isDHCPip, ipAddr, subnetMask, gateway, dns);
                tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SetClientIPSucceed", "设置终端IP信息成功!");
                NoticeMessageBox.ShowMessageBox(this, tmpPercentStr, "", MessageBoxButtons.OK, MessageBoxIconType.Info);
            }
            else
            {
                tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SetClientIPFailed", "设置终端IP信息失败,原因:");
                // The failure text is the localized prefix followed by the reason string for the
                // current _netResult and "!".
                string tmpErrorStr = NetWorkResultConvert.GetNetWorkResultString(_netResult, "");
                NoticeMessageBox.ShowMessageBox(this, tmpPercentStr + tmpErrorStr + "!", "", MessageBoxButtons.OK, MessageBoxIconType.Error);
            }
            _isSendCmd = false;
        }

        /// <summary>
        /// 远程终端重启的操作方法
        /// </summary>
        /// <param name="clientList">需要远程重启的终端集合</param>
        private void RestartClient(List<ClientStatusInfo> clientList)
        {
            // Sends the restart command to each listed terminal in turn and reports one overall
            // result at the end.
            _isSendCmd = true;
            _netResult = NetWorkResult.NoError;

            string tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "IsSendRestartCmdToClient", "正在向终端发送重启命令......");
            NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentStr);
            ClientStatusInfo tmpClientInfo = null;
            string tmpPercentInfo = "";
            // An empty list sends nothing and reports success, since _netResult keeps its starting
            // NoError value.
            int tmpCount = clientList.Count;
            for (int index = 0; index < tmpCount; index++)
            {
                tmpClientInfo = clientList[index];
                _operateSystemInf = tmpClientInfo.ClientInfo.SystemInfo;
                tmpPercentInfo = NoticeMessageBox.GetClientOperatePercentInfo(tmpPercentStr, index, tmpCount, _operateSystemInf);
                NoticePercentProcess.ProcessFormEnable(this, true, tmpPercentInfo);
                if (tmpClientInfo.StatusType == ClientStatusType.TcpConnectStatus)
                {
                    ControlResetEvent.Reset();
                    if (_remoteManager.RestartPlutoSystem(_operateSystemInf.MAC))
                    {
                        ControlResetEvent.WaitOne(NetWorkResultConvert.TCPTimeOut, false);
                    }
                    else
                    {
                        // The code here only ever sets _netResult to ProcessException, so one
                        // failed terminal makes the final report a failure even when later
                        // terminals succeed.
                        _netResult = NetWorkResult.ProcessException;
                    }
                }
                else if (tmpClientInfo.StatusType == ClientStatusType.UdpConnectStatus)
                {
                    ControlResetEvent.Reset();
                    if (_plutoSystemManager.UDPRestartClient(_operateSystemInf.MAC))
                    {
                        ControlResetEvent.WaitOne(NetWorkResultConvert.UDPTimeOut, false);
                    }
                    else
                    {
                        _netResult = NetWorkResult.ProcessException;
                    }
                }
                else
                {
                    _netResult = NetWorkResult.ProcessException;
                }
            }
            NoticePercentProcess.ProcessFormEnable(this, false, "");
            if (_netResult == NetWorkResult.NoError)
            {
                tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SendRestartClientsCmdSucceed", "向选中终端发送重启命令成功!");
                NoticeMessageBox.ShowMessageBox(this, tmpPercentStr, "", MessageBoxButtons.OK, MessageBoxIconType.Info);
            }
            else
            {
                tmpPercentStr = UpdateLanguageInfo.GetLangControlText(LangHashTable, "SendRestartClientsCmdFailed", "向选中终端发送重启命令失败!");
                // The reason is added only for a single terminal; with 3 terminals where the
                // second fails, the message is the plain failure text with no reason.
                if (tmpCount == 1)
                {
                    string tmpErrorStr = NetWorkResultConvert.GetNetWorkResultString(_netResult, "");
                    tmpPercentStr = tmpPercentStr + UpdateLanguageInfo.GetLangControlText(LangHashTable, "Reason", "原因:") + tmpErrorStr + "!";
                }
                NoticeMessageBox.ShowMessageBox(this, tmpPercentStr, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
            }
            _isSendCmd = false;
        }
        #endregion

        #region //远程升级
        /// <summary>
        /// 初始化远程升级配置窗口
        /// </summary>
        private void InitUpgradeFrm()
        {
            // The card type table is copied to the static ClientCardTypeDic on every call, even
            // when an existing window is reused.
            Frm_OnlineUpgrade.ClientCardTypeDic = _curConfigInfo.ClientCardTypeDic;
            // A new window is built, wired to its events and given language, font and client data
            // only when none exists or the old one was disposed.
            if (_upgradeClient == null || _upgradeClient.IsDisposed)
            {                
                _upgradeClient = new Frm_OnlineUpgrade(_remoteManager, _curConfigInfo.UpgradeClientSoftwarePath, _curConfigInfo.UpgradeClientOSPath);
                _upgradeClient.UpgradeFilePathIsChangedEvent += new UpgradeFilePathIsChangedEventHandler(UpgradeClient_UpgradeFilePathIsChangedEvent);
                _upgradeClient.RefreshSelectClientEvent += new OperateSelectedClientEventHandler(UpgradeClient_RefreshSelectClientEvent);
                _upgradeClient.UpdateLanguage(LanguageFile.UpgradeClientSoftWareLangFile);
                _upgradeClient.UpdateFont(CurFont);
                _upgradeClient.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        /// <summary>
        /// 释放远程升级配置窗口
        /// </summary>
        private void DisposeUpgradeFrm()
        {
            if (_upgradeClient != null)
            {
                // Handlers are detached before Close so the closing window cannot raise events
                // back into this form.
                _upgradeClient.UpgradeFilePathIsChangedEvent -= new UpgradeFilePathIsChangedEventHandler(UpgradeClient_UpgradeFilePathIsChangedEvent);
                _upgradeClient.RefreshSelectClientEvent -= new OperateSelectedClientEventHandler(UpgradeClient_RefreshSelectClientEvent);
                _upgradeClient.Close();
                _upgradeClient.DisposeFrmInfo();
            }
            // The field is cleared in all cases, so the next InitUpgradeFrm always builds a new
            // window.
            _upgradeClient = null;
        }

        private void UpgradeClient_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            // The request can arrive off the UI thread, so the handler calls itself again through
            // Invoke and then runs DoWithClickConnect on the UI thread with the upgrade window as
            // the progress owner.
            if (!this.InvokeRequired)
                DoWithClickConnect(e.ClientInfoList, _upgradeClient);
            else
                this.Invoke(new OperateSelectedClientEventHandler(UpgradeClient_RefreshSelectClientEvent), new object[] { sender, e });
        }

        /// <summary>
        /// 远程升级时,升级文件路径已经改变
        /// </summary>
        private void UpgradeClient_UpgradeFilePathIsChangedEvent(object sender, UpgradeFilePathIsChangedEventArgs e)
        {
            // A missing config object is created before the path is stored, so the save below
            // always has an object to write.
            if (_curConfigInfo == null)
                _curConfigInfo = new PlutoManagerConfigInfo();
            // Only software and OS upgrade paths are stored; any other UpgradeType leaves the
            // config and file unchanged.
            if (e.ChangedPathType == UpgradeType.UpgradeSoftware)
            {
                _curConfigInfo.UpgradeClientSoftwarePath = e.NewPath;
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
            }
            else if (e.ChangedPathType == UpgradeType.UpgradeOSProduct)
            {
                _curConfigInfo.UpgradeClientOSPath = e.NewPath;
                StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
            }
        }
        #endregion

        #region //校准时间
        /// <summary>
        /// 初始化周期校准时间对象
        /// </summary>
        private void InitSyncCorrectConfigFrm()
        {
            // Same build-once pattern as InitUpgradeFrm, with the window seeded from the saved
            // SyncCorrectTimeInfo.
            if (_correctTimeFrm == null || _correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm = new Frm_SyncCorrectTime(_remoteManager, _curConfigInfo.SyncCorrectTimeInfo);
                _correctTimeFrm.CorrectTimeInfoChangedEvent += new CorrectTimeInfoChangedEventHandler(CorrectTimeFrm_CorrectTimeInfoChanged);
                _correctTimeFrm.CorrectTimeModeChangedEvent += new CorrectTimeModeChangedEventHandler(CorrectTimeFrm_CorrectTimeModeChanged);
                _correctTimeFrm.RefreshSelectClientEvent += new OperateSelectedClientEventHandler(CorrectTimeFrm_RefreshSelectClientEvent);
                _correctTimeFrm.UpdateLanguage(LanguageFile.SyncCorrectTimeFile);
                _correctTimeFrm.UpdateFont(CurFont);
                _correctTimeFrm.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        /// <summary>
        /// 释放周期校准时间对象
        /// </summary>
        private void DisposeSyncCorrectConfigFrm()
        {
            // Nothing happens if the window is already disposed, and in that case the field keeps
            // the old reference; InitSyncCorrectConfigFrm still replaces it because it checks
            // IsDisposed.
            if (_correctTimeFrm != null && !_correctTimeFrm.IsDisposed)
            {
                _correctTimeFrm.CorrectTimeInfoChangedEvent -= new CorrectTimeInfoChangedEventHandler(CorrectTimeFrm_CorrectTimeInfoChanged);
                _correctTimeFrm.CorrectTimeModeChangedEvent -= new CorrectTimeModeChangedEventHandler(CorrectTimeFrm_CorrectTimeModeChanged);
                _correctTimeFrm.RefreshSelectClientEvent -= new OperateSelectedClientEventHandler(CorrectTimeFrm_RefreshSelectClientEvent);
                _correctTimeFrm.Close();
                _correctTimeFrm.DisposeFrmInfo();
                _correctTimeFrm = null;
            }
        }

        /// <summary>
        /// 周期校正时间模式发生改变
        /// </summary>
        private void CorrectTimeFrm_CorrectTimeModeChanged(object sender, CorrectTimeModeChangedEventArgs e)
        {
            // A null or empty mode table returns before any client, _cycleCorrectTime or file
            // change.
            if (e.CorrectTimeModeDic == null || e.CorrectTimeModeDic.Count <= 0)
                return;
            if (_clientStatusDic == null)
                _clientStatusDic = new Dictionary<string, ClientStatusInfo>();
            if (e.CorrectTimeModeDic != null)
            {
                // Only MACs already in _clientStatusDic are updated; unknown MACs are skipped here
                // but still passed on in the whole table below.
                foreach (string tmpClientMac in e.CorrectTimeModeDic.Keys)
                {
                    if (_clientStatusDic.ContainsKey(tmpClientMac))
                    {
                        // NoSyn turns IsCorrectTime off and every other SynTimeType turns it on;
                        // the exact mode is stored in ClientCorrectTimeType in both cases.
                        if (_clientStatusDic[tmpClientMac] == null)
                            return;
                        else if (e.CorrectTimeModeDic[tmpClientMac] == SynTimeType.NoSyn)
                            _clientStatusDic[tmpClientMac].ClientInfo.IsCorrectTime = false;
                        else
                            _clientStatusDic[tmpClientMac].ClientInfo.IsCorrectTime = true;
                        _clientStatusDic[tmpClientMac].ClientInfo.ClientCorrectTimeType = e.CorrectTimeModeDic[tmpClientMac];
                    }
                }
            }
            // The periodic corrector gets the event's table itself, and the file save then writes
            // the updated client flags.
            _cycleCorrectTime.CorrectTimeModeDic = e.CorrectTimeModeDic;
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 周期校准时间已发生改变
        /// </summary>
        private void CorrectTimeFrm_CorrectTimeInfoChanged(object sender, CorrectTimeInfoChangedEventArgs e)
        {
            if (_curConfigInfo == null)
                _curConfigInfo = new PlutoManagerConfigInfo();
            // The config keeps the result of Clone, while _cycleCorrectTime gets e.CorrectInfo as
            // it was passed.
            _curConfigInfo.SyncCorrectTimeInfo = (CorrectTimeInfo)e.CorrectInfo.Clone();
            _cycleCorrectTime.SyncTimeConfigInfo = e.CorrectInfo;
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        private void CorrectTimeFrm_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            // Marshals to the UI thread like the upgrade window's handler, with the
            // time-correction window as the progress owner.
            if (!this.InvokeRequired)
                DoWithClickConnect(e.ClientInfoList, _correctTimeFrm);
            else
                this.Invoke(new OperateSelectedClientEventHandler(CorrectTimeFrm_RefreshSelectClientEvent), new object[] { sender, e });
        }
        #endregion

        #region //字体管理
        /// <summary>
        /// Builds the font management window only when none exists or the old one was disposed,
        /// seeded with the saved font library path.
        /// </summary>
        private void InitFontManagement()
        {
            if (_fontManagementFrm == null || _fontManagementFrm.IsDisposed)
            {
                _fontManagementFrm = new Frm_FontManagement(_remoteManager, _curConfigInfo.UpdateFontLibFilePath);
                _fontManagementFrm.FontFilePathIsChanged += new FontFilePathIsChangedEventHandler(FontManagementFrm_FontFilePathIsChanged);
                _fontManagementFrm.RefreshSelectClientEvent += new OperateSelectedClientEventHandler(FontManagementFrm_RefreshSelectClientEvent);
                _fontManagementFrm.UpdateLanguage(LanguageFile.FontManagementLangFile);
                _fontManagementFrm.UpdateFont(CurFont);
                _fontManagementFrm.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        /// <summary>
        /// Detaches both handlers, closes the window and always clears the field so the next init
        /// builds a new one.
        /// </summary>
        private void DisposeFontManagement()
        {
            if (_fontManagementFrm != null)
            {
                _fontManagementFrm.FontFilePathIsChanged -= new FontFilePathIsChangedEventHandler(FontManagementFrm_FontFilePathIsChanged);
                _fontManagementFrm.RefreshSelectClientEvent -= new OperateSelectedClientEventHandler(FontManagementFrm_RefreshSelectClientEvent);
                _fontManagementFrm.Close();
                _fontManagementFrm.DisposeFrmInfo();
            }
            _fontManagementFrm = null;
        }

        /// <summary>
        /// Marshals the refresh request to the UI thread, then runs it with the font window as the
        /// progress owner.
        /// </summary>
        private void FontManagementFrm_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (!this.InvokeRequired)
                DoWithClickConnect(e.ClientInfoList, _fontManagementFrm);
            else
                this.Invoke(new OperateSelectedClientEventHandler(FontManagementFrm_RefreshSelectClientEvent), new object[] { sender, e });
        }

        /// <summary>
        /// Stores the new font library path in the config, creating the config if missing, and
        /// writes the config file at once.
        /// </summary>
        private void FontManagementFrm_FontFilePathIsChanged(object sender, FontFilePathIsChangedEventArgs e)
        {
            if (_curConfigInfo == null)
                _curConfigInfo = new PlutoManagerConfigInfo();
            _curConfigInfo.UpdateFontLibFilePath = e.NewFilePath;
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        #endregion

        #region //语言管理
        /// <summary>
        /// Builds the language window from the known language table and the current language key
        /// and name; it raises no path events, so only the refresh handler is attached.
        /// </summary>
        private void InitLangManagement()
        {
            if (_langManagementFrm == null || _langManagementFrm.IsDisposed)
            {
                _langManagementFrm = new Frm_LangManagement(_allLangKeyNameDic, _curLangKey, _curLangName, _remoteManager);
                _langManagementFrm.RefreshSelectClientEvent += new OperateSelectedClientEventHandler(LangManagementFrm_RefreshSelectClientEvent);
                _langManagementFrm.UpdateLanguage(LanguageFile.LangManagementLangFile);
                _langManagementFrm.UpdateFont(CurFont);
                _langManagementFrm.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        /// <summary>
        /// Detaches the refresh handler, closes the window and always clears the field.
        /// </summary>
        private void DisposeLangManagement()
        {
            if (_langManagementFrm != null)
            {
                _langManagementFrm.RefreshSelectClientEvent -= new OperateSelectedClientEventHandler(LangManagementFrm_RefreshSelectClientEvent);
                _langManagementFrm.Close();
                _langManagementFrm.DisposeFrmInfo();
            }
            _langManagementFrm = null;
        }

        /// <summary>
        /// Marshals the refresh request to the UI thread, then runs it with the language window as
        /// the progress owner.
        /// </summary>
        private void LangManagementFrm_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (!this.InvokeRequired)
                DoWithClickConnect(e.ClientInfoList, _langManagementFrm);
            else
                this.Invoke(new OperateSelectedClientEventHandler(LangManagementFrm_RefreshSelectClientEvent), new object[] { sender, e });
        }
        #endregion

        #region //异常处理
        //异常处理
        private void OnExceptionProcess(object sender, Exception ex, string exText)
        {
            // The exception is logged before any filtering, so filtered errors still appear in the
            // log.
            SaveExceptionLog(ex);
            // All eight fragments must appear together; this matches an InvalidOperationException
            // thrown from Graphics.Restore during a WinForms paint message, which is logged but
            // not shown.
            if (exText.Contains("System.InvalidOperationException")
                && exText.Contains("System.Drawing.Graphics.Restore(GraphicsState gstate)")
                && exText.Contains("System.Windows.Forms.Control.WmPaint(Message& m)")
                && exText.Contains("System.Windows.Forms.Control.WndProc(Message& m)")
                && exText.Contains("System.Windows.Forms.ScrollableControl.WndProc(Message& m)")
                && exText.Contains("System.Windows.Forms.Control.ControlNativeWindow.OnMessage(Message& m)")
                && exText.Contains("System.Windows.Forms.Control.ControlNativeWindow.WndProc(Message& m)")
                && exText.Contains("System.Windows.Forms.NativeWindow.Callback(IntPtr hWnd, Int32 msg, IntPtr wparam, IntPtr lparam)"))
            {
                return;
            }

            Form_ErrorNotice tmpNotifyWnd;
            // UI-thread errors open the notice window in alert mode.
            InitErrorWindow(exText, true, out tmpNotifyWnd);

            // Choosing Abort shuts down the modules and then kills the process; any other result
            // returns and the application keeps running.
            if (tmpNotifyWnd.ShowDialog(this) == DialogResult.Abort)
            {
                CloseAllModules();
                Process.GetCurrentProcess().Kill();
            }
        }

        private void OnExceptionProcessNonUI(object sender, Exception ex, string exText)
        {
            // Non-UI errors are always shown in non-alert mode, and the dialog result is ignored.
            SaveExceptionLog(ex);
            Form_ErrorNotice tmpNotifyWnd;
            InitErrorWindow(exText, false, out tmpNotifyWnd);
            tmpNotifyWnd.ShowDialog(this);
        }

        /// <summary>
        /// Fills a new notice window with the message, window title, two fixed report recipients,
        /// the executing assembly's version and the error text table, and hands it back through the
        /// out parameter.
        /// </summary>
        private void InitErrorWindow(string ExceptionMsg, bool isAlert, out Form_ErrorNotice errorNotifyWnd)
        {
            Form_ErrorNotice tmpNotifyWnd = new Form_ErrorNotice();
            tmpNotifyWnd.bAlert = isAlert;
            tmpNotifyWnd.ExceptionMsg = ExceptionMsg;
            tmpNotifyWnd.SoftwareName = this.Text;
            tmpNotifyWnd.RecipientEmailList.Add("error.report1@example.com");
            tmpNotifyWnd.RecipientEmailList.Add("error.report2@example.com");
            tmpNotifyWnd.SoftVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();//得到版本号            
            tmpNotifyWnd.LoadLanguageResource(errorHashTable);
            errorNotifyWnd = tmpNotifyWnd;
        }

        private void SaveExceptionLog(Exception ex)
        {
            // Logs go to an ErrorLog subfolder under MYDOCUMENT_PATH, created on first use.
            string tmpFilePath = ConstInfo.MYDOCUMENT_PATH + @"\ErrorLog\PlutoManager";
            if (!Directory.Exists(tmpFilePath))
                Directory.CreateDirectory(tmpFilePath);

            // Each day gets its own file named with the "yy-MM-dd" pattern, so all exceptions of
            // one day are gathered in one file.
            string logpath = tmpFilePath + @"\" + System.DateTime.Now.ToString("yy-MM-dd") + ".log";
            FileStream fs = null;
            // OpenOrCreate with a seek to the end appends to an existing file; FileShare.None
            // makes any other open of the same file fail while this one is held.
            using (fs = new FileStream(logpath,
                                        FileMode.OpenOrCreate,
                                     FileAccess.ReadWrite,
                                 FileShare.None))
            {
                fs.Seek(0, SeekOrigin.End);

                // Closing the writer also closes the underlying stream, so the later dispose by
                // the using block has nothing left to release.
                TextWriter w = new StreamWriter(fs);

                string tmpnowtime = "--------------------------------------------------";
                // Each entry starts with a dashed line around the time, then the source, the full
                // exception text, a closing double dashed line and three blank lines as a
                // separator.
                string logmsg = tmpnowtime + System.DateTime.Now.ToString("yyyy-MM-dd(HH:mm:ss)") + tmpnowtime;
                w.WriteLine(logmsg);
                w.WriteLine("Source:" + ex.Source);
                w.WriteLine(ex.ToString());
                w.WriteLine(tmpnowtime + tmpnowtime);
                for (int i = 0; i < 3; i++)
                {
                    w.WriteLine("");
                }
                w.Flush();
                w.Close();
            }
        }
        #endregion


        #endregion
    }
}
