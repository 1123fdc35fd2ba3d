/*
 * Connects the main form to its child windows: the sign play-list editor, the publish dialog, the
 * IP configuration dialog, the play management window and the client control window. Most child
 * windows are built by an Init method only when the field is null or the form is disposed; the
 * Init method subscribes this form's handlers and pushes language, font and client status into the
 * window. The matching Dispose method unsubscribes the handlers, releases the window and clears
 * the field. Child events either write settings into _curConfigInfo and save them with
 * StaticFunction.SaveSystemConfigFile, or start work on a thread-pool thread with delegate
 * BeginInvoke. Handlers that may run off the UI thread call themselves again through Invoke when
 * InvokeRequired. Sending and exporting share the publish dialog and the _stripBtLockState flag.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Nova.Pluto.SDK;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;

namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        #region 构造函数和析构函数

        /// <summary>
        /// 初始化简易字幕编辑框
        /// </summary>
        private void InitSignPlayListEdit()
        {
            // A new editor is built only when none exists or the last one was disposed, so
            // repeated calls reuse the open window and never subscribe its handlers twice.
            if ((_signPlayListFrm == null) || (_signPlayListFrm.IsDisposed))
            {
                // The editor opens with the configured play-list folder and the last stored window
                // rectangle, which SignPlayListRectChanged keeps current.
                _signPlayListFrm = new Frm_MakeSignPlayList(_curConfigInfo.PlayListSaveDirectory, _curConfigInfo.LastSignListRect);
                // These four subscriptions send geometry, send, export and default-property
                // changes back to this form; DisposeSignPlayListEdit removes exactly the same
                // four.
                _signPlayListFrm.SignPlayListRectChanged += SignPlayListRectChanged;
                _signPlayListFrm.SendPlayFileEvent += SignPlayListFrm_SendPlayFileEvent;
                _signPlayListFrm.ExportPlayFileEvent += SignPlayListFrm_ExportPlayFileEvent;
                _signPlayListFrm.MediaDefaultPropChangedEvent += SignPlayListFrm_MediaDefaultPropChangedEvent;
                if (_curConfigInfo != null)
                {
                    _signPlayListFrm.MediaDefaultProp = _curConfigInfo.MediaDefaultProp;
                }

                // Language, font and the shared client status dictionary are pushed only once,
                // right after construction, not on each call.
                _signPlayListFrm.UpdateLanguage(LanguageFile.PlayListEditLangFile);
                _signPlayListFrm.UpdateFont(CurFont);
                _signPlayListFrm.UpdateAllClientInfo(_clientStatusDic);
            }
        }

        /// <summary>
        /// 释放简易字幕编辑框
        /// </summary>
        private void DisposeSignPlayListEdit()
        {
            // The handlers are detached before the editor is closed and disposed, mirroring
            // InitSignPlayListEdit.
            if (_signPlayListFrm != null)
            {
                _signPlayListFrm.SignPlayListRectChanged -= SignPlayListRectChanged;
                _signPlayListFrm.SendPlayFileEvent -= SignPlayListFrm_SendPlayFileEvent;
                _signPlayListFrm.ExportPlayFileEvent -= SignPlayListFrm_ExportPlayFileEvent;
                _signPlayListFrm.MediaDefaultPropChangedEvent -= SignPlayListFrm_MediaDefaultPropChangedEvent;

                _signPlayListFrm.Close();
                _signPlayListFrm.DisposeFrmInfo();
                _signPlayListFrm.Dispose();
            }
            // The field is cleared in every case, so the next InitSignPlayListEdit builds a fresh
            // editor.
            _signPlayListFrm = null;
        }

        /// <summary>
        /// Creates a default config if none is loaded, copies the editor's default media properties
        /// into it, and saves the whole config together with the client status dictionary.
        /// </summary>
        private void SignPlayListFrm_MediaDefaultPropChangedEvent(object sender, EventArgs e)
        {
            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }
            _curConfigInfo.MediaDefaultProp = _signPlayListFrm.MediaDefaultProp;

            //保存配置信息
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 简易字幕编辑框位置改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignPlayListRectChanged(object sender, PlayFileScreenRectChangedEventArgs e)
        {
            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }
            // The rectangle stored here as LastSignListRect is passed to the constructor the next
            // time the editor is created.
            _curConfigInfo.LastSignListRect = e.PlayFileScreenRect;

            //保存配置信息
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 发送节目文件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignPlayListFrm_SendPlayFileEvent(object sender, SendPlayFileEventArgs e)
        {
            // DealWithSendPlayFile runs on a thread-pool thread, so the editor's event returns at
            // once; no callback is given and EndInvoke is not called. The stored editor is passed
            // as parent, not the sender.
            DealWithSendPlayFileDelegate method = DealWithSendPlayFile;
            method.BeginInvoke(_signPlayListFrm, e.FileName, null, null);
        }

        /// <summary>
        /// 导出节目文件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignPlayListFrm_ExportPlayFileEvent(object sender, ExportPlayFileEventArgs e)
        {
            DealWithExportPlayFileDelegate method = DealWithExportPlayFile;
            method.BeginInvoke(_signPlayListFrm, e.FileName, null, null);
        }

        /// <summary>
        /// 处理发送节目文件
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="fileName"></param>
        private void DealWithSendPlayFile(Form parentForm, string fileName)
        {
            // This runs on the worker started by the send event, so it re-enters itself on the UI
            // thread with Invoke, which blocks the worker until the UI-thread run ends.
            if (InvokeRequired)
            {
                DealWithSendPlayFileDelegate method = DealWithSendPlayFile;
                this.Invoke(method, new object[] { parentForm, fileName });
            }
            else
            {
                // Interlocked.Exchange writes 1 and returns the old value, so only a caller that
                // found 0 prepares the dialog; the flag goes back to 0 at the end of the block. If
                // the flag was already 1, setup is skipped but the send below still uses whatever
                // _publishFrm exists.
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    InitPublishFrm();
                    // The dialog gets zero size and a centred start position, is placed over the
                    // parent, then hidden; the send itself is done by OnLineSendPlayFile.
                    _publishFrm.Size = new Size(0, 0);
                    _publishFrm.StartPosition = FormStartPosition.CenterScreen;
                    //窗口可能被重用，先移除已有的订阅，保证每个事件只处理一次
                    _publishFrm.ExportPublishCompleteEvent -= PublishFrm_ExportPublishCompleteEvent;
                    _publishFrm.ClickToAddClientEvent -= PublishFrm_ClickToAddClientEvent;
                    _publishFrm.ExportPublishCompleteEvent += PublishFrm_ExportPublishCompleteEvent;
                    _publishFrm.ClickToAddClientEvent += PublishFrm_ClickToAddClientEvent;
                    SetChildFrmShowCenter(parentForm, _publishFrm);
                    _publishFrm.Hide();
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                // Guards the case where setup was skipped and no dialog exists, or
                // DisposePublishFrm has already cleared it.
                if (_publishFrm != null)
                {
                    _publishFrm.OnLineSendPlayFile(parentForm, fileName);
                }
            }
        }

        /// <summary>
        /// 处理导出节目文件
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="fileName"></param>
        private void DealWithExportPlayFile(Form parentForm, string fileName)
        {
            if (InvokeRequired)
            {
                DealWithExportPlayFileDelegate method = DealWithExportPlayFile;
                this.Invoke(method, new object[] { parentForm, fileName });
            }
            else
            {
                // Same locking as the send path, but the dialog is also made fully transparent and
                // only the export-complete event is subscribed, not the add-client event.
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    InitPublishFrm();
                    _publishFrm.Opacity = 0d;
                    _publishFrm.Size = new Size(0, 0);
                    _publishFrm.StartPosition = FormStartPosition.CenterScreen;
                    _publishFrm.ExportPublishCompleteEvent -= PublishFrm_ExportPublishCompleteEvent;
                    _publishFrm.ExportPublishCompleteEvent += PublishFrm_ExportPublishCompleteEvent;
                    SetChildFrmShowCenter(parentForm, _publishFrm);
                    _publishFrm.Hide();
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                if (_publishFrm != null)
                {
                    // When the dialog raises ExportPublishCompleteEvent,
                    // PublishFrm_ExportPublishCompleteEvent disposes it and saves the config.
                    _publishFrm.OffLineExportPlayFile(parentForm, fileName);
                }
            }
        }
        #endregion

        #region  事件

        #region SimpleClientInfo_UC用户控件

        /// <summary>
        /// 点击添加终端图标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleClientInfo_UC_ClickToAddClientEvent(object sender, EventArgs e)
        {
            // Re-raises itself on the UI thread with Invoke when called from another thread.
            if (InvokeRequired)
            {
                EventHandler method = new EventHandler(SimpleClientInfo_UC_ClickToAddClientEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                InitClientManagerFrm();
                // Opens the add-client dialog owned by the main form, with the configured group
                // names and the last client search results.
                _clientManager.OpenAddClientFrm(this, _curConfigInfo.GroupNameList, _curConfigInfo.CurSearchClientsInfo);
            }
        }

        /// <summary>
        /// 配置服务器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleClientInfo_UC_ConfigServerEvent(object sender, EventArgs e)
        {
            // Forwards to the server-error handler, which opens the server configuration through
            // its menu item handler.
            ServerInfoError_UC_ClickConfigServerEvent(sender, e);
        }


        /// <summary>
        /// 点击查看详细事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleClientInfo_UC_ViewClientDetailEvent(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                EventHandler method = new EventHandler(SimpleClientInfo_UC_ViewClientDetailEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Switches to the detail view: the window grows to 600 pixels high, the simple
                // panel is hidden and the list shown; ClientListView_UC_ExitViewDetailEvent
                // reverses this with a height of 385.
                this.Height = 600;
                SimpleClientInfo_UC.Visible = false;
                ClientListView_UC.Visible = true;
                _curInfoFrmType = ClientInfoFrmType.DetailInfo;
            }
        }

        #endregion

        #region ClientListView_UC用户控件

        #region 客户端管理

        /// <summary>
        /// 点击添加终端事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_ClickToAddClientEvent(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                EventHandler method = new EventHandler(ClientListView_UC_ClickToAddClientEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Same path as the simple panel's add-client handler, so both controls open the
                // same dialog with the same data.
                InitClientManagerFrm();
                _clientManager.OpenAddClientFrm(this, _curConfigInfo.GroupNameList, _curConfigInfo.CurSearchClientsInfo);
            }
        }

        /// <summary>
        /// Forwards to the same server configuration handler as the simple panel.
        /// </summary>
        private void ClientListView_UC_ConfigServerEvent(object sender, EventArgs e)
        {
            ServerInfoError_UC_ClickConfigServerEvent(sender, e);
        }

        #endregion

        #region 分组管理
        /// <summary>
        /// 刷新选中终端事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_RefreshSelectedClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (InvokeRequired)
            {
                OperateSelectedClientEventHandler method = new OperateSelectedClientEventHandler(ClientListView_UC_RefreshSelectedClientEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Refreshing means reconnecting the selected clients, with the main form as
                // parent.
                DoWithClickConnect(e.ClientInfoList, this);
            }
        }

        /// <summary>
        /// 终端排序通知事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_AllClientSortNotifyEvent(object sender, ClientSortNotifyEventArgs e)
        {
            if (InvokeRequired)
            {
                AllClientSortNotifyEventHandler method = new AllClientSortNotifyEventHandler(ClientListView_UC_AllClientSortNotifyEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {

                // The sort type is stored before sorting so the config saved below matches the
                // order shown.
                _curConfigInfo.AllClientSortType = e.SortType; //保存当前排序类型

                SortClient(e.SortType);
                //修改在线终端信息
                UpdateAllFrmClientInfo(false, false);

                SaveConfigFile();//保存配置信息
            }
        }
        #endregion

        /// <summary>
        /// 退出查看详情事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_ExitViewDetailEvent(object sender, EventArgs e)
        {
            // Restores the compact view and records the simple mode, the reverse of the
            // view-detail handler.
            this.Height = 385;
            SimpleClientInfo_UC.Visible = true;
            ClientListView_UC.Visible = false;
            _curInfoFrmType = ClientInfoFrmType.SimpleInfo;
        }

        /// <summary>
        /// 立即启动选中的终端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_RestartSelectedClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            // A null or empty selection does nothing and shows no prompt.
            if ((e.ClientInfoList != null) && (e.ClientInfoList.Count > 0))
            {
                // The key is looked up in LangHashTable; the third argument is the default text
                // passed with it.
                string message = UpdateLanguageInfo.GetLangControlText(LangHashTable, "AreYouSureToRestartNow", "确认需要立即启动选中终端?");
                if (CustomMessageBox.ShowTopMostCustomMessageBox(this, message, "", MessageBoxButtons.YesNo, MessageBoxIconType.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    // After Yes, RestartClient runs on a thread-pool thread with the whole
                    // selection.
                    RestartClientDelegate method = RestartClient;
                    method.BeginInvoke(e.ClientInfoList, null, null);
                }
            }
        }

        private void ClientListView_UC_ModifyIPSelectedClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (InvokeRequired)
            {
                OperateSelectedClientEventHandler method = new OperateSelectedClientEventHandler(ClientListView_UC_ModifyIPSelectedClientEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // An empty selection returns; only the first selected client is configured even
                // when more are selected.
                if ((e.ClientInfoList == null) || (e.ClientInfoList.Count <= 0))
                {
                    return;
                }
                
                ClientStatusInfo clientInfo = e.ClientInfoList[0];

                // The client's system info supplies the MAC used to find its cached IP info file.
                PlutoSystemInfo systemInfo = clientInfo.ClientInfo.SystemInfo;
                //初始化并弹出配置客户端ip的界面
                if (_configIPFrm == null)
                {
                    // The dialog is built once and then reused; unlike the other child windows it
                    // is not checked for IsDisposed.
                    _configIPFrm = new Frm_ConfigIP();
                }

                //更新配置ip客户端的语言和字体
                _configIPFrm.UpdateLanguage(LanguageFile.CommunicationInfoLangFile);
                _configIPFrm.UpdateFont(CurFont);
                // Both handlers are added before ShowDialog and removed after it returns, so they
                // are attached only while the modal dialog is open. Removing with a new delegate
                // instance works because delegates compare equal on target and method.
                _configIPFrm.ApplySetIPParameterEvent += new SetIPParameterEventHandler(ConfigIPFrm_ApplySetIPParameterEvent);//应用Ip
                _configIPFrm.ReadIPParameterEvent += new ReadIPParameterEventHandler(ConfigIPFrm_ReadIPParameterEvent);//读取Ip

                // Fills the dialog's fields from the cached file for this client before it is
                // shown.
                UpdateConfigIPFrmInfo(systemInfo);

                _configIPFrm.ClientInfo = clientInfo;
                // Modal: this line blocks until the user closes the dialog.
                _configIPFrm.ShowDialog();

                _configIPFrm.ApplySetIPParameterEvent -= new SetIPParameterEventHandler(ConfigIPFrm_ApplySetIPParameterEvent);//应用Ip
                _configIPFrm.ReadIPParameterEvent -= new ReadIPParameterEventHandler(ConfigIPFrm_ReadIPParameterEvent);//读取Ip
            }
        }

        /// <summary>
        /// 修改客户端分组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_ModifyClientGroupEvent(object sender, EventArgs e)
        {
            OpenClientManagerFrm();
        }

        /// <summary>
        /// 重命名事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientListView_UC_RenameClientEvent(object sender, RenameClientEventArgs e)
        {
            ClientManager_RenameClientEvent(sender, e);
        }

        #endregion

        #region 增加网络配置读取和传送的事件

        /// <summary>
        /// Reading the client's network settings runs on a thread-pool thread through
        /// ReadClientIPInfo.
        /// </summary>
        private void ConfigIPFrm_ReadIPParameterEvent(object sender, ReadIPParameterEventArgs e)
        {
            ReadClientIPInfoDelegate method = ReadClientIPInfo;
            method.BeginInvoke(e.ClientInfo, null, null);
        }

        /// <summary>
        /// The DHCP flag and address strings from the dialog are passed unchanged to
        /// SetClientIPInfo on a thread-pool thread.
        /// </summary>
        private void ConfigIPFrm_ApplySetIPParameterEvent(object sender, SetIPParameterEventArgs e)
        {
            SetClientIPInfoDelegate method = SetClientIPInfo;
            method.BeginInvoke(e.ClientInfo, e.IsEnableDHCP, e.IP, e.SubnetMask, e.Gateway, e.DefaultDNS, null, null);      
        }
        #endregion

        /// <summary>
        /// 保存客户端ip配置信息
        /// </summary>
        private void SaveClientIPInfo(PlutoSystemInfo systemInfo, bool isDHCPip, string ipAddr, string subnetMask, string gateway, string dns)
        {
            // Without system info there is no MAC for the path, so nothing is written.
            if (systemInfo == null)
            {
                return;
            }

            // One file per client: temp folder + MAC + "\" + file name. UpdateConfigIPFrmInfo
            // builds the same path to read it back.
            string filePath = ConstInfo.GETCLIENTIPINFO_TEMP_FOLDER.ToString() + systemInfo.MAC+"\\" + ConstInfo.IPINFO_FILENAME;

            ClientIPInfo ipInfo = new ClientIPInfo();
            // The timestamp records when these values were captured.
            ipInfo.GetTimeOfIPInfo = DateTime.Now;
            ipInfo.IsDHCPIP = isDHCPip;
            ipInfo.ClientIP = ipAddr;
            ipInfo.DefaultGateway = gateway;
            ipInfo.SubnetMask = subnetMask;
            ipInfo.DNS = dns;

            //保存
            ClientIPInfoFile.SaveInfo(filePath, ipInfo);
        }

        /// <summary>
        /// 更新配置ip窗口信息
        /// </summary>
        /// <param name="systemInfo"></param>
        private void UpdateConfigIPFrmInfo(PlutoSystemInfo systemInfo)
        {
            // Both checks run before marshalling, so a missing system info or dialog returns
            // silently on any thread.
            if (systemInfo == null)
            {
                return;
            }
            if(_configIPFrm ==null)
            {
                return;
            }

            if (InvokeRequired)
            {
                UpdateConfigIPFrmInfoDelegate method = UpdateConfigIPFrmInfo;
                Invoke(method, new object[] { systemInfo });
            }
            else
            {
                // Same per-MAC path that SaveClientIPInfo writes.
                string filePath = ConstInfo.GETCLIENTIPINFO_TEMP_FOLDER.ToString() + systemInfo.MAC + "\\" + ConstInfo.IPINFO_FILENAME;
                ClientIPInfo ipInfo = null;
                // When LoadInfo reports failure, every field is cleared and DHCP switched off, so
                // the dialog never keeps values from a client shown earlier.
                if (ClientIPInfoFile.LoadInfo(filePath, ref ipInfo))
                {
                    _configIPFrm.IsEnableDHCP = ipInfo.IsDHCPIP;
                    _configIPFrm.IP = ipInfo.ClientIP;
                    _configIPFrm.SubnetMask = ipInfo.SubnetMask;
                    _configIPFrm.Gateway = ipInfo.DefaultGateway;
                    _configIPFrm.DefaultDNS = ipInfo.DNS;
                }
                else
                {
                    _configIPFrm.IsEnableDHCP = false;
                    _configIPFrm.IP = "";
                    _configIPFrm.SubnetMask = "";
                    _configIPFrm.Gateway = "";
                    _configIPFrm.DefaultDNS = "";
                }
            }
        }
        #endregion

        #region 其他事件

        /// <summary>
        /// 服务器信息提示用户控件点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServerInfoError_UC_ClickConfigServerEvent(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                EventHandler method = new EventHandler(ServerInfoError_UC_ClickConfigServerEvent);
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Calls the menu item's click handler directly with null sender and arguments, on
                // the UI thread.
                ToolStripMenuItem_ServerConfig_Click(null, null);
            }
        }

        #endregion

        #region 连接客户端

        /// <summary>
        /// 处理点击连接按钮
        /// </summary>
        /// <param name="clientInfoList"></param>
        /// <param name="parentForm"></param>
        private void DoWithClickConnect(List<ClientStatusInfo> clientInfoList, Form parentForm)
        {
            // The counter is reset on each call and stays 0 for a null list.
            _curConnectTotalCnt = 0;

            if (clientInfoList == null)
            {
                // A null list clears the stored list, so the check below starts no connection.
                _connectClientInfoList = null;
            }
            else
            {
                _connectClientInfoList = new List<ClientStatusInfo>();
                for (int i = 0; i < clientInfoList.Count; i++)
                {
                    // Clones are stored rather than the caller's objects; the Contains test
                    // compares the original item against the clones already added.
                    if (!_connectClientInfoList.Contains(clientInfoList[i]))
                    {
                        _connectClientInfoList.Add((ClientStatusInfo)clientInfoList[i].Clone());
                    }
                }
                // The total counts the input items, not the stored ones; e.g. three items of which
                // one is skipped give a total of 3 and a list of 2.
                _curConnectTotalCnt = clientInfoList.Count;
            }
            if ((_connectClientInfoList != null) && (_connectClientInfoList.Count > 0)) //需要链接时
            {
                // BeginConnect runs on a thread-pool thread and receives only the parent form; the
                // list stays in the _connectClientInfoList field.
                BeginConnectDelegate method = BeginConnect;
                method.BeginInvoke(parentForm, null, null);
            }
        }
        #endregion

        #region 方法


        /// <summary>
        /// 初始化并启动发布节目文件的对话框
        /// </summary>
        private void InitPublishFrm()
        {
            // These static properties of Frm_PlayListPublish are set on every call, even when the
            // dialog is reused; DisposePublishFrm reads CurMediaConvertPara back into the config.
            Frm_PlayListPublish.CurMediaConvertPara = _curConfigInfo.CurMediaConvertPara;
            Frm_PlayListPublish.CurAuthorizeInfo = _curAuthorizeInfo;

            //初始化并弹出节目文件发布的界面
            if ((_publishFrm == null) || (_publishFrm.IsDisposed))
            {
                // A new dialog is given the play-list folder and the play and remote managers.
                _publishFrm = new Frm_PlayListPublish(_curConfigInfo.PlayListSaveDirectory, _plutoPlayManager, _remoteManager);
            }

            //更新节目文件发布窗口界面语言和当前字体
            _publishFrm.UpdateLanguage(LanguageFile.PlayListPublishLangFile);//更新节目文件发布窗口界面语言和当前字体
            // Unlike the other Init methods, language, font and client status are refreshed on
            // every call, not only on creation.
            _publishFrm.UpdateFont(CurFont);//更新字体
            _publishFrm.UpdateAllClientInfo(_clientStatusDic);
        }

        /// <summary>
        /// 释放文件发布对话框
        /// </summary>
        private void DisposePublishFrm()
        {
            // Marshals onto the UI thread when called from a worker.
            if (InvokeRequired)
            {
                ClosePublishFrmDelegate method = DisposePublishFrm;
                this.Invoke(method, new object[] { });
            }
            else
            {
                //保存当前媒体转换参数作为最后一次参数
                _curConfigInfo.CurMediaConvertPara = Frm_PlayListPublish.CurMediaConvertPara;
                SaveConfigFile();//保存配置信息

                if (_publishFrm != null)
                {
                    // Detaching the handlers matches the subscriptions made in the send and export
                    // paths before the dialog is released.
                    _publishFrm.ClickToAddClientEvent -= PublishFrm_ClickToAddClientEvent;
                    _publishFrm.ExportPublishCompleteEvent -= PublishFrm_ExportPublishCompleteEvent;
                    _publishFrm.DisposeFrmInfo();

                    _publishFrm.Dispose();
                    _publishFrm.Close();
                }
                // Clearing the field makes the next send or export build a new dialog through
                // InitPublishFrm.
                _publishFrm = null;
            }
        }

        #region 添加节目文件发布事件

        /// <summary>
        /// Opens the add-client dialog owned by the parent form named in the event, not by the main
        /// form.
        /// </summary>
        private void PublishFrm_ClickToAddClientEvent(object sender, ClickToAddClientEventArgs e)
        {
            if (InvokeRequired)
            {
                ClickToAddClientEventHandler method = PublishFrm_ClickToAddClientEvent;
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                InitClientManagerFrm();
                _clientManager.OpenAddClientFrm(e.ParentFrm, _curConfigInfo.GroupNameList, _curConfigInfo.CurSearchClientsInfo);
            }
        }

        /// <summary>
        /// The null check skips disposal when the dialog has already been cleared.
        /// </summary>
        private void PublishFrm_ExportPublishCompleteEvent(object sender, EventArgs e)
        {
            if (_publishFrm != null)
            {
                DisposePublishFrm();
            }
        }
        #endregion


        /// <summary>
        /// 初始化并启动播放管理
        /// </summary>
        private void InitPlayManagerFrm()
        {
            // Makes sure the time-correction settings exist before any window is built;
            // InitClientControlFrm does the same.
            if (_curConfigInfo.SyncCorrectTimeInfo == null)
            {
                _curConfigInfo.SyncCorrectTimeInfo = new CorrectTimeInfo();
            }

            if ((_playManagement == null) || (_playManagement.IsDisposed))
            {
                // Built only when missing or disposed; language, font and client data are set only
                // at creation. It receives the sort type, group names, sort-type list and status
                // dictionary.
                _playManagement = new Frm_PlayManagement(_plutoPlayManager);
                _playManagement.SyncPlayInfoChangedEvent += PlayManagement_SyncPlayInfoChangedEvent;
                _playManagement.RefreshSelectClientEvent += PlayManagement_RefreshSelectClientEvent;

                _playManagement.UpdateLanguage(LanguageFile.PlayManagementLangFile);
                _playManagement.UpdateFont(CurFont);
                _playManagement.UpdateAllClientInfo(_curConfigInfo.AllClientSortType, _curConfigInfo.GroupNameList, _curConfigInfo.ClientSortTypeList, _clientStatusDic); 

            }
        }


        /// <summary>
        /// 释放播放管理界面
        /// </summary>
        private void DisposePlayManagerFrm()
        {
            // Detaches both handlers, closes the window and releases its info, then clears the
            // field even when it was already null.
            if (_playManagement != null)
            {
                _playManagement.SyncPlayInfoChangedEvent -= PlayManagement_SyncPlayInfoChangedEvent;
                _playManagement.RefreshSelectClientEvent -= PlayManagement_RefreshSelectClientEvent;
                _playManagement.Close();
                _playManagement.DisposeFrmInfo();
            }
            _playManagement = null;
        }


        #region 播放管理

        private void PlayManagement_SyncPlayInfoChangedEvent(object sender, SysncPlayInfoChangedEventArgs e)
        {
            // A null or empty dictionary returns at once, so nothing is saved.
            if ((e.SyncPlayDic == null) || (e.SyncPlayDic.Count <= 0))
            {
                return;
            }

            //更新同步播放信息
            if (e.SyncPlayDic != null)
            {
                // Each MAC key found in _clientStatusDic gets its IsSyncPlay flag set from the
                // dictionary; unknown MACs are ignored.
                List<string> macList = new List<string>(e.SyncPlayDic.Keys);

                foreach (string mac in macList)
                {
                    if (_clientStatusDic.ContainsKey(mac))
                    {
                        if (_clientStatusDic[mac] == null)
                        {
                            // A null entry ends the handler at once: later MACs are not updated
                            // and the config is not saved.
                            return;
                        }
                        _clientStatusDic[mac].ClientInfo.IsSyncPlay = e.SyncPlayDic[mac];
                    }
                }
            }

            //保存连接信息
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);//保存配置信息
        }

        private void PlayManagement_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (InvokeRequired)
            {
                OperateSelectedClientEventHandler method = PlayManagement_RefreshSelectClientEvent;
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Reconnects the selected clients with the play management window as parent.
                DoWithClickConnect(e.ClientInfoList, _playManagement);
            }
        }

        #endregion

        /// <summary>
        /// 初始化并启动客户终端管理
        /// </summary>
        private void InitClientControlFrm()
        {
            if (_curConfigInfo.SyncCorrectTimeInfo == null)
            {
                _curConfigInfo.SyncCorrectTimeInfo = new CorrectTimeInfo();
            }

            if ((_clientControlFrm == null) || (_clientControlFrm.IsDisposed))
            {
                // The window starts with the saved time source and time zone;
                // TimeAreaTypeChangedEvent writes changes back into the config.
                _clientControlFrm = new Frm_ClientControl(_plutoSystemManager, _remoteManager, _curConfigInfo.ClientTimeSource, _curConfigInfo.ClientTimeZone);
                _clientControlFrm.TimeAreaTypeChangedEvent += ClientControl_TimeAreaTypeChangedEvent;
                _clientControlFrm.RefreshSelectClientEvent += ClientControlFrm_RefreshSelectClientEvent;

                _clientControlFrm.UpdateLanguage(LanguageFile.ClientControlLangFile);
                _clientControlFrm.UpdateFont(CurFont);
                _clientControlFrm.UpdateAllClientInfo(_curConfigInfo.AllClientSortType, _curConfigInfo.GroupNameList, _curConfigInfo.ClientSortTypeList, _clientStatusDic);
            }
        }


        /// <summary>
        /// 释放客户终端管理界面
        /// </summary>
        private void DisposeClientControlFrm()
        {
            if (_clientControlFrm != null)
            {
                _clientControlFrm.TimeAreaTypeChangedEvent -= ClientControl_TimeAreaTypeChangedEvent;
                _clientControlFrm.RefreshSelectClientEvent -= ClientControlFrm_RefreshSelectClientEvent;
                _clientControlFrm.Close();
                _clientControlFrm.DisposeFrmInfo();
            }
            _clientControlFrm = null;
        }
        #region 客户终端管理

        /// <summary>
        /// Creates a default config if none is loaded, stores the new time zone and source, and
        /// saves the config.
        /// </summary>
        private void ClientControl_TimeAreaTypeChangedEvent(object sender, TimeAreaTypeChangedEventArgs e)
        {
            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }

            _curConfigInfo.ClientTimeZone = e.NewTimeZoneInfo;
            _curConfigInfo.ClientTimeSource = e.CurTimeSourceType;
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        private void ClientControlFrm_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            if (InvokeRequired)
            {
                OperateSelectedClientEventHandler method = ClientControlFrm_RefreshSelectClientEvent;
                this.Invoke(method, new object[] { sender, e });
            }
            else
            {
                // Reconnects the selected clients with the client control window as parent.
                DoWithClickConnect(e.ClientInfoList, _clientControlFrm);
            }
        }

        #endregion
        #endregion
    }
}
