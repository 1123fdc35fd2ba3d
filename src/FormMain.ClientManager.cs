/*
 * Manages the client-manager window and the play-list editor window, answers the events those
 * windows raise, and runs client searches. Every client-manager handler first re-invokes itself on
 * the UI thread, so shared state such as _clientStatusDic, _curConfigInfo and _allAddClientInfoDic
 * is changed there, and most handlers save the config afterwards. ClientManager_AddClientEvent
 * fills _allAddClientInfoDic, which maps each candidate IP to a group key, and builds an IP list.
 * It then starts BeginSearchClient on a thread-pool thread. That method connects to one IP at a
 * time and waits on _addClientEvent. GetAddClientInfo maps a responding system's IP back to its
 * stored group and removes that IP from the pending map.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Channel;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Windows.Forms;
using Nova.Xml.Serialization;
using Timer = System.Windows.Forms.Timer;

namespace PlutoManager
{
    public partial class FormMain : ModifyFontOffice2007Form
    {
        #region 管理下级窗口
        
        /// <summary>
        /// Detaches all seven handlers before closing, so the closed window can no longer call back
        /// into this form. The field is set to null even when it was already null, so calling this
        /// twice does no harm.
        /// </summary>
        private void DisposeClientManagerFrm()
        {
            if (_clientManager != null)
            {
                _clientManager.AllClientInfoIsChanged -= ClientManager_AllClientInfoIsChanged;
                _clientManager.OneClientInfoIsChanged -= clientManager_OneClientInfoIsChanged;
                _clientManager.AddOneEmptyGroup -= ClientManager_AddOneGroup;
                _clientManager.AddNetClientNotify -= ClientManager_AddNetClientNotify;
                _clientManager.OneGroupSortTypeChanged -= ClientManager_OneGroupSortTypeChanged;
                _clientManager.RefreshSelectClientEvent -= ClientManager_RefreshSelectClientEvent;
                _clientManager.AddClientEvent -= ClientManager_AddClientEvent;
                _clientManager.Close();
                _clientManager.DisposeFrmInfo();
            }
            _clientManager = null;
        }

        /// <summary>
        /// Interlocked.Exchange stores 1 and returns the previous value. Only a caller that saw 0
        /// goes on, so a second open request made while one is running is ignored instead of
        /// building the window twice.
        /// </summary>
        private void OpenClientManagerFrm()
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                InitClientManagerFrm();
                // The window gets the current sort types, group names and status dictionary before
                // it is shown, so it opens already filled.
                _clientManager.UpdateAllClientInfo(_curConfigInfo.AllClientSortType, _curConfigInfo.GroupNameList, _curConfigInfo.ClientSortTypeList, _clientStatusDic);
                _clientManager.UpdateLanguage(LanguageFile.ClientManagementLangFile);
                _clientManager.UpdateFont(CurFont);
                // The window is centred only when HideOtherModules reports success.
                bool result = HideOtherModules(CurDisplayModule.ClientManager);
                if (result)
                {
                    //调整下级窗口位置
                    SetChildFrmShowCenter(this, _clientManager);
                }

                // Sets the flag back to 0 so that later open requests are accepted again.
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }
        #endregion 管理下级窗口

        #region 终端管理事件
        
        /// <summary>
        /// Records which group the next added clients go into. IsAllClient chooses whether the
        /// whole-segment field or the single-client field is written, and the other field keeps its
        /// old value.
        /// </summary>
        void ClientManager_AddNetClientNotify(object sender, AddNetClientNotifyEventArgs e)
        {

            // Calls itself again on the UI thread and returns, so the body below only ever runs on
            // the UI thread.
            if (InvokeRequired)
            {
                Invoke(new AddNetClientNotifyEventHandler(ClientManager_AddNetClientNotify), sender, e);
                return;
            }

            if (e.IsAllClient)
            {
                _addAllClientGroupName = e.GroupNameOfClient;
                return;
            }
            _addOneClientGroupName = e.GroupNameOfClient;
        }

        
        /// <summary>
        /// Creates the group list if it is missing. A name already in the list is not added twice,
        /// but it is still passed to ClientListView_UC and the config is still saved.
        /// </summary>
        void ClientManager_AddOneGroup(object sender, AddOneEmptyGroupEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new AddOneEmptyGroupEventHandler(ClientManager_AddOneGroup), sender, e);
                return;
            }

            if (_curConfigInfo.GroupNameList == null)
            {
                _curConfigInfo.GroupNameList = new List<string>();
            }

            if (!_curConfigInfo.GroupNameList.Contains(e.GroupName))
            {
                _curConfigInfo.GroupNameList.Add(e.GroupName);

            }

            // This runs even when the group name was already in the config list.
            ClientListView_UC.AddOneGroup(e.GroupName);

            //保存配置文件
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 客户端管理所有终端信息发生变化
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">所有终端信息</param>
        void ClientManager_AllClientInfoIsChanged(object sender, AllClientInfoIsChangedEventArgs e)
        {
            // Marshals to the UI thread before both collections are replaced.
            if (InvokeRequired)
            {
                Invoke(new AllClientIsChangedEventHandler(ClientManager_AllClientInfoIsChanged), sender, e);
                return;
            }

            //清除终端列表
            _clientStatusDic = new Dictionary<string, ClientStatusInfo>();
            // The status dictionary and the group list are replaced, not merged, so anything
            // missing from the event args is dropped. A null NewClientStatusDic leaves no clients
            // at all.
            _curConfigInfo.GroupNameList = new List<string>();

            if (e.NewClientStatusDic != null)
            {
                ClientStatusInfo statusInfo = null;
                foreach (string systemMac in e.NewClientStatusDic.Keys)
                {
                    if (e.NewClientStatusDic[systemMac] != null)
                    {
                        // Stores the object returned by Clone rather than the instance carried by
                        // the event.
                        statusInfo = (ClientStatusInfo)e.NewClientStatusDic[systemMac].Clone();
                        if (statusInfo.ClientInfo != null && statusInfo.ClientInfo.SystemInfo != null)
                        {
                            // Entries are re-keyed by the MAC inside the info, not by the incoming
                            // key. Entries with no ClientInfo or SystemInfo are skipped.
                            // Dictionary.Add throws if two entries carry the same MAC.
                            _clientStatusDic.Add(statusInfo.ClientInfo.SystemInfo.MAC, statusInfo);
                        }
                        
                    }
                }
            }

            if (e.GroupNameList != null)
            {
                for (int i = 0; i < e.GroupNameList.Count; i++)
                {
                    _curConfigInfo.GroupNameList.Add(e.GroupNameList[i]);
                }
            }
            OutputDebugInfo("ClientManager_AllClientInfoIsChanged - 终端所有信息变更");
            // The other windows are refreshed from the rebuilt collections before the config is
            // saved.
            UpdateAllFrmClientInfo(true, false);

            //保存配置文件
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 客户端管理单个终端信息发生变化
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">单个终端信息</param>
        void clientManager_OneClientInfoIsChanged(object sender, OneClientInfoIsChangedEventArgs e)
        {
            // Marshals to the UI thread before the dictionary is touched.
            if (InvokeRequired)
            {
                Invoke(new OneClientInfoIsChangedEventHandler(clientManager_OneClientInfoIsChanged), sender, e);
                return;
            }

            // Invalid info returns at once, so nothing changes and nothing is saved.
            if (!ClientStatusInfo.DetectClientInfoIsValid(e.ClientInfo))
            {
                return;
            }

            // The MAC is the key. A new MAC is added and inserted into the views; a known MAC has
            // its entry replaced by the event's object and its status updated.
            if (!_clientStatusDic.ContainsKey(e.ClientInfo.ClientInfo.SystemInfo.MAC))
            {
                _clientStatusDic.Add(e.ClientInfo.ClientInfo.SystemInfo.MAC, e.ClientInfo);

                AddOneClientInfo(false, e.ClientInfo, false);

            }
            else
            {
                //终端状态信息
                _clientStatusDic[e.ClientInfo.ClientInfo.SystemInfo.MAC] = e.ClientInfo;

                UpdateOneClientStatus(false, e.ClientInfo, false, false);
            }

            //保存配置文件
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// 客户端管理组排序方式发生改变
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">组排序方式</param>
        void ClientManager_OneGroupSortTypeChanged(object sender, OneGroupClientSortTypeChangedEventArgs e)
        {
            // Marshals to the UI thread before the config is touched.
            if (InvokeRequired)
            {
                Invoke(new OneGroupClientSortTypeChangedEventHandler(ClientManager_OneGroupSortTypeChanged), sender, e);
                return;
            }

            // Creates the config and the sort dictionary if either is missing, then inserts or
            // overwrites the sort type for this group key, so each group keeps exactly one entry.
            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }

            if (_curConfigInfo.ClientSortTypeList == null)
            {
                _curConfigInfo.ClientSortTypeList = new SerializableDictionary<string, ClientSortType>();
            }

            if (!_curConfigInfo.ClientSortTypeList.ContainsKey(e.GroupKey))
            {
                _curConfigInfo.ClientSortTypeList.Add(e.GroupKey, e.SortType);
            }
            else
            {
                _curConfigInfo.ClientSortTypeList[e.GroupKey] = e.SortType;
            }

            //保存配置文件
            SaveConfigFile();
        }

        /// <summary>
        /// 客户端管理响应选择终端事件
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">被选中的客户端信息集合</param>
        void ClientManager_RefreshSelectClientEvent(object sender, OperateSelectedClientEventArgs e)
        {
            // Marshals to the UI thread before forwarding.
            if (InvokeRequired)
            {
                Invoke(new OperateSelectedClientEventHandler(ClientManager_RefreshSelectClientEvent), sender, e);
                return;
            }

            // The selected clients are passed on with the manager window as the owner form.
            DoWithClickConnect(e.ClientInfoList, _clientManager);

        }

        /// <summary>
        /// 客户端管理添加终端
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">待添加终端信息</param>
        /// <remarks>如果包含该ＩＰ的终端，直接刷新状态；如果不包含该ＩＰ的终端，则添加终端，同时刷新状态</remarks>
        void ClientManager_AddClientEvent(object sender, AddClientEventArgs e)
        {
            // Marshals to the UI thread. This handler prepares the search, and the search itself
            // runs on a background thread.
            if (InvokeRequired)
            {
                Invoke(new AddClientEventHandler(ClientManager_AddClientEvent), sender, e);
                return;
            }

            SearchClientsInfo searchClientsInfo = e.CurSearchClientsInfo; 

            // The map from IP to group key is created once and reused. Its entries stay until
            // RemoveConnectIP removes them, so a later search overwrites the group of any IP that
            // is still waiting.
            if (_allAddClientInfoDic == null)
            {
                _allAddClientInfoDic = new Dictionary<string, string>();
            }

            string strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                "SearchConnectClient", "正在搜索并连接终端......");

            // Shows the progress form over the parent window. Each early return below hides it
            // again.
            NoticePercentProcess.ProcessFormEnable(e.ParentForm, true, strMsg);

            //存放需要解析的IP地址的链表
            List<string> ipListIP = new List<string>();

            string ipSegmentPrefix = "";
            string absoluteIp = "";

            //通过IP地址补足的方式搜索终端(将终端所属网段所有IP地址加入连接链表)
            if (searchClientsInfo.CurSearchType == SearchClientsType.ByEntireNetSegment)
            {
                //得到各搜索层次的IP地址
                byte[] ipChars = null;

                //获取服务器的IP所属网段的信息, IP地址获取前３个字段，主要用来搜索该网段所有可能ＩＰ
                for (int index = 0; index < _curConnectSerInf.ConnectIPInfoList.Count; index++)
                {
                    // Each connected server IP is parsed into bytes. If any one fails to parse,
                    // the whole search stops, and entries already added by earlier servers stay in
                    // the map.
                    if (!IpAddressInfo.GetIPValueArray(_curConnectSerInf.ConnectIPInfoList[index].ServerIP,
                            ref ipChars) ||
                        ipChars == null)
                    {
                        NoticePercentProcess.ProcessFormEnable(e.ParentForm, false, strMsg);
                        return;
                    }

                    //每个服务器IP重新获取自己的网段前缀
                    ipSegmentPrefix = "";
                    for (int i = 0; i < ipChars.Length - 1; i++)
                    {
                        ipSegmentPrefix += ipChars[i] + ".";
                    }

                    // In this mode the list only receives ConstInfo.ConnectAllIpAddress, once per
                    // server, and not the separate addresses, because BeginSearchClient sends a
                    // single broadcast for this mode.
                    ipListIP.Add(ConstInfo.ConnectAllIpAddress);

                    // i runs from 0 to 254, so 255 addresses from .0 to .254 are mapped to the
                    // group. The .255 address is not included.
                    for (int i = 0; i < 255; i++)
                    {
                        absoluteIp = ipSegmentPrefix + i;
                        if (!_allAddClientInfoDic.ContainsKey(absoluteIp))
                        {
                            _allAddClientInfoDic.Add(absoluteIp, searchClientsInfo.AddClientGroupKey);
                        }
                        else
                        {
                            _allAddClientInfoDic[absoluteIp] = searchClientsInfo.AddClientGroupKey;
                        }
                    }
                }
                ResetSearchedClientStatus();
            }
                //通过IP地址补足的方式搜索终端( 将单个IP地址加入连接链表)
            else if (searchClientsInfo.CurSearchType == SearchClientsType.BySingleIP)
            {   
                // BeginIP is used as given, without being parsed, and its group key is inserted or
                // overwritten.
                if (!_allAddClientInfoDic.ContainsKey(searchClientsInfo.BeginIP))
                {
                    _allAddClientInfoDic.Add(searchClientsInfo.BeginIP, searchClientsInfo.AddClientGroupKey);
                }
                else
                {
                    _allAddClientInfoDic[searchClientsInfo.BeginIP] = searchClientsInfo.AddClientGroupKey;
                }
                //单个IP地址搜索,不更新终端状态信息
                ipListIP.Add(searchClientsInfo.BeginIP);
            }
                //通过IP地址补足的方式搜索终端( 将用户设置的IP地址范围加入连接链表)
            else if (searchClientsInfo.CurSearchType == SearchClientsType.ByIPSection)
            {
                byte[] beginClientIps = null;
                byte[] endClientIps = null;

                //获取用户设置的搜索IP段(没在主界面设置搜索范围)
                if (!IpAddressInfo.GetIPValueArray(searchClientsInfo.BeginIP, ref beginClientIps) || beginClientIps == null ||
                    !IpAddressInfo.GetIPValueArray(searchClientsInfo.EndIP, ref endClientIps) || endClientIps == null)
                {
                    NoticePercentProcess.ProcessFormEnable(e.ParentForm, false, strMsg);
                    return;
                }

                //获取IP段结尾数
                int ipSectionLength = endClientIps[endClientIps.Length - 1] - beginClientIps[beginClientIps.Length - 1];

                for (int i = 0; i < beginClientIps.Length - 1; i++)
                {
                    ipSegmentPrefix += beginClientIps[i] + ".";
                }

                for (int i = 0; i <= ipSectionLength; i++)
                {
                    var strAbsIp = ipSegmentPrefix + (beginClientIps[beginClientIps.Length - 1] + i);
                    if (!_allAddClientInfoDic.ContainsKey(strAbsIp))
                    {
                        _allAddClientInfoDic.Add(strAbsIp, searchClientsInfo.AddClientGroupKey);
                    }
                    else
                    {
                        _allAddClientInfoDic[strAbsIp] = searchClientsInfo.AddClientGroupKey;
                    }

                    // Keeps the list free of duplicates, although the map entry is updated either
                    // way.
                    if (!ipListIP.Contains(strAbsIp))
                    {
                        ipListIP.Add(strAbsIp);
                    }
                }
            }

            // The counters and the search type are reset before the background search starts, and
            // BeginSearchClient and GetAddClientInfo read them from there.
            _searchedClientCnt = 0;
            _connectedClientCnt = 0;
            _addClientType = searchClientsInfo.CurSearchType;

            _clientManager.ClearSelectedClient();

            BeginSearchClientDelegate bsearchClientDgt = BeginSearchClient;
            // BeginInvoke runs BeginSearchClient on a thread-pool thread and returns at once, so
            // the config below is saved while the search is still running.
            bsearchClientDgt.BeginInvoke(e.ParentForm, ipListIP, searchClientsInfo, null, null);

            _curConfigInfo.CurSearchClientsInfo = searchClientsInfo;

            //保存配置文件
            SaveConfigFile();

            // Copies the search settings to the static property on Frm_ClientManager, so new
            // instances can read the last search.
            Frm_ClientManager.CurSearchClientsInfo = _curConfigInfo.CurSearchClientsInfo;
        }

        /// <summary>
        /// 重名终端
        /// </summary>
        /// <param name="sender">目标对象</param>
        /// <param name="e">传送重名终端事件参数</param>
        void ClientManager_RenameClientEvent(object sender, RenameClientEventArgs e)
        {
            
            // Collects the names of all other clients for the dialog and the current name of the
            // target. If the MAC is not in the dictionary, the old name stays empty.
            string oldClientName = "";

            List<string> otherClientNameList = new List<string>();
            foreach (string systemMac in _clientStatusDic.Keys)
            {
                if (e.ClientMac != systemMac)
                {
                    otherClientNameList.Add(_clientStatusDic[systemMac].ClientInfo.SystemInfo.Name);
                }
                else
                {
                    oldClientName = _clientStatusDic[systemMac].ClientInfo.SystemInfo.Name;
                }
            }

            Frm_ClientInfo renameClientFrm = new Frm_ClientInfo(oldClientName, otherClientNameList);
            renameClientFrm.UpdateLanguage(LanguageFile.ClientManagementLangFile);
            renameClientFrm.UpdateFont(CurFont);

            // The rename runs asynchronously, so waiting for the network reply does not block the
            // UI thread.
            if (renameClientFrm.ShowDialog(this) == DialogResult.OK)
            {
                RenameClientDelegate rename = RenameClient;
                rename.BeginInvoke(e.ClientMac, renameClientFrm.NewClientName, null, null);
            }
        }

        /// <summary>
        /// 重名终端幕前操作
        /// </summary>
        /// <param name="clientMac">目标终端MAC</param>
        /// <param name="clientNewName">目标终端新名</param>
        /// <remarks>解决重名时通讯冲突问题</remarks>
        private void RenameClient(string clientMac, string clientNewName)
        {
            // _netResult starts as Successful, so if the event is signalled without the result
            // being changed, the rename is reported as a success.
            _netResult = NetWorkResult.Successful;
            _isSendCmd = true;
            _setClientNewName = clientNewName;
            _setClientNameMac = clientMac;

            string strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                "IsSetClientName", "正在修改终端名称......");
            NoticePercentProcess.ProcessFormEnable(this, true, strMsg);

            // The event is reset before sending, so a signal left over from an earlier command
            // cannot end this wait.
            ControlResetEvent.Reset();

            // 发送请求命令
            if (!_plutoSystemManager.SetSystemName(_setClientNameMac, _setClientNewName) ||
                !ControlResetEvent.WaitOne(NetWorkResultConvert.TCPTimeOut, false))
            {
                // If the send fails or no signal arrives within TCPTimeOut, the same failure
                // message is shown with no reason.
                NoticePercentProcess.ProcessFormEnable(this, false, "");

                strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                    "SetClientNameFailed", "修改终端名称失败!");

                NoticeMessageBox.ShowMessageBox(this, strMsg, "", MessageBoxButtons.OK,
                    MessageBoxIconType.Error);
                return;
            }

            NoticePercentProcess.ProcessFormEnable(this, false, "");

            if (_netResult == NetWorkResult.Successful)
            {
                strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                    "SetClientNameSucceed", "修改终端名称成功!");

                NoticeMessageBox.ShowMessageBox(this, strMsg, "", MessageBoxButtons.OK,
                    MessageBoxIconType.Information);
            }
            else
            {
                // When a reply did arrive, the failure message has the text for _netResult added
                // to it.
                strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                    "SetClientNameFailed", "修改终端名称失败,原因:");

                string strResult = NetWorkResultConvert.GetNetWorkResultString(_netResult);
               
                NoticeMessageBox.ShowMessageBox(this, strMsg + strResult + "!", "", MessageBoxButtons.OK,
                    MessageBoxIconType.Error);
            }
        }
        #endregion 终端管理事件

        #region 搜索终端
        /// <summary>
        /// 开始搜索终端
        /// </summary>
        /// <param name="parentForm">使用者窗口</param>
        /// <param name="ipListIP">IP地址链表</param>
        /// <param name="searchClientsInfo">终端搜索参数</param>
        private void BeginSearchClient(Form parentForm, List<string> ipListIP, SearchClientsInfo searchClientsInfo)
        {
            // _isAddClient is true for the whole search and is set back to false before the final
            // message.
            _isAddClient = true;

            string strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                "SearchConnectClient", "正在搜索并连接终端......");

            NoticePercentProcess.ProcessFormEnable(parentForm, true, strMsg);

            string tagInfo;
            int ipCount;

            // Broadcast mode makes one connect to the all-address IP and waits at most once. The
            // IP list is not used in this mode.
            if (_addClientType == SearchClientsType.ByEntireNetSegment)
            {
                tagInfo = SerializeUDPSearchTag(true, searchClientsInfo.ClientAutoModifyIP);
                // Reset comes before the connect, so only a signal raised after this point can end
                // the wait.
                _addClientEvent.Reset();
                //根据UDP广播方式搜索终端
                if (_plutoSystemManager.ConnectSystemByIP(ConstInfo.ConnectAllIpAddress, tagInfo))
                {
                    _addClientEvent.WaitOne(CommunicateTimeout.WaitConnectTimeOut, false);
                }

                //提示搜索终端完成
                strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                    "SearchClientComplete", "搜索终端完成!");
            }
            else
            {
                // The tag becomes "False+False" for searches that go address by address.
                tagInfo = SerializeUDPSearchTag(false, false);

                Ping ping = new Ping();
                ipCount = 0;
                var strConnectDesc = "";
                var totalCon = ipListIP.Count;
                // The list is always worked from its head. Every branch removes the current IP
                // from both the list and the map, so the loop ends.
                while (ipListIP.Count > 0)
                {
                    _curAddClientIP = ipListIP[0];

                    if (_curAddClientIP == null || _curAddClientIP == "")
                    {
                        RemoveConnectIP(_curAddClientIP);
                        ipListIP.Remove(_curAddClientIP);
                        continue;
                    }

                    ipCount = ipListIP.Count;
                    // Progress counts up from 1. For example, with 4 IPs and 4 still left it shows
                    // "1/4".
                    strConnectDesc = strMsg + (totalCon - ipCount + 1) + "/" + totalCon + "  (IP: " +
                                     _curAddClientIP + ")";
                    NoticePercentProcess.ProcessFormEnable(parentForm, true, strConnectDesc);

                    if (_curAddClientIP == "0.0.0.0" ||
                        ping.Send(_curAddClientIP, CommunicateTimeout.PingIPTimeOut).Status != IPStatus.Success)
                    {
                        RemoveConnectIP(_curAddClientIP);
                        ipListIP.Remove(_curAddClientIP);
                    }
                    else
                    {
                        _addClientEvent.Reset();

                        //发送搜索请求(搜索当前IP地址的终端)
                        if (_plutoSystemManager.ConnectSystemByIP(_curAddClientIP, tagInfo))
                        {
                            // Waits until a reply signals _addClientEvent or WaitConnectTimeOut
                            // passes, then moves on either way.
                            _addClientEvent.WaitOne(CommunicateTimeout.WaitConnectTimeOut, false);
                        }
                        // GetAddClientInfo may already have removed this IP. Dictionary.Remove
                        // returns false for a missing key, so removing it again is harmless.
                        RemoveConnectIP(_curAddClientIP);
                        ipListIP.Remove(_curAddClientIP);
                    }
                }

                //提示搜索终端完成
                strMsg = UpdateLanguageInfo.GetLangControlText(LangHashTable,
                    "SearchClientCompleteAndAddCnt", "搜索终端完成,搜索到的终端个数:");
                // The reported count is capped at the number of IPs tried.
                strMsg += Math.Min(totalCon, _connectedClientCnt) + "!";
                ping.Dispose();
                ping = null;

            }

            _isAddClient = false;
            NoticePercentProcess.ProcessFormEnable(parentForm, false, "");
            ShowMessageBox(parentForm, strMsg, "", MessageBoxButtons.OK,
                MessageBoxIconType.Information);

        }

        /// <summary>
        /// 获取已连接的终端对应的ＭＡＣ及分组信息 
        /// </summary>
        /// <remarks>主要针对根据ＩＰ段搜索，需要地址ＩＰ相应的终端和该ＩＰ对应扫描到的MAC――由于UDP接受的原因对应的终端分组是错误的</remarks>
        private void GetAddClientInfo(string systemIP, ClientStatusType statusType, out bool isAddClient, out string addGroup, out bool isResetAddWait, ref int addClientCnt)
        {
            // Starts from "not added, no group, no wait reset", which are the results for a remote
            // status and for an IP that is not being waited on.
            isAddClient = false;
            addGroup = "";
            isResetAddWait = false;

            if (statusType != ClientStatusType.ByRemote)
            {
                // In broadcast mode any reply resets the wait. Otherwise only a reply from the IP
                // now being tried counts, and only that reply increments addClientCnt.
                if (_addClientType == SearchClientsType.ByEntireNetSegment)
                {
                    isResetAddWait = true;
                }
                else
                {
                    if (systemIP != _curAddClientIP)
                    {
                        return;
                    }

                    addClientCnt++;
                    isResetAddWait = true;
                }

                if (_allAddClientInfoDic != null && _allAddClientInfoDic.Count > 0 &&
                    _allAddClientInfoDic.ContainsKey(systemIP))
                {
                    isAddClient = true;
                    addGroup = _allAddClientInfoDic[systemIP];
                    RemoveConnectIP(systemIP);
                }
            }
        }

        /// <summary>
        /// 解析标签信息
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="bBroadcast">广播</param>
        /// <returns></returns>
        private bool DeserializeUDPSearchTag(string tag, out bool bBroadcast)
        {
            // Splits on '+' and parses only the first field. The second field is ignored. For
            // example, "False+True" gives bBroadcast false and returns true.
            bBroadcast = true;
            char[] separator = {'+'};
            string[] keys = tag.Split(separator);
            // Split always returns at least one element, so for a non-null tag this check passes.
            // A first field that is not a bool returns false and leaves bBroadcast true.
            if (keys.Length > 0)
            {
                try
                {
                    bBroadcast = bool.Parse(keys[0]);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 序列化标签信息
        /// </summary>
        /// <param name="bBroadcast">广播</param>
        /// <param name="clientAutoModifyIP">终端自动修改IP地址</param>
        /// <returns>标签信息</returns>
        private string SerializeUDPSearchTag(bool bBroadcast, bool clientAutoModifyIP)
        {
            string connector = "+";
            // bool turns into "True" or "False", so (true, false) gives "True+False", which
            // DeserializeUDPSearchTag reads back.
            string keys = bBroadcast + connector + clientAutoModifyIP;
            return keys;
        }

        /// <summary>
        /// 获取第一个终端的IP地址
        /// </summary>
        /// <returns>第一个终端的IP地址</returns>
        private string GetFirstOperateInfo()
        {
            // Reads the map on the UI thread and returns "" when the invoke returns null.
            if (InvokeRequired)
            {
                GetFirstOperateInfoDelegate getInfoDgt = GetFirstOperateInfo;
                object returnObj = Invoke(getInfoDgt);
                return returnObj != null ? returnObj.ToString() : "";
            }

            // Returns the first key in the dictionary's enumeration order, or "" if the map is
            // empty.
            foreach (string key in _allAddClientInfoDic.Keys)
            {
                return key;
            }

            return "";
        }

        /// <summary>
        /// 移除连接IP地址
        /// </summary>
        /// <param name="removeIP"></param>
        private void RemoveConnectIP(string removeIP)
        {
            // Removes on the UI thread, so changes made from the search thread are serialized with
            // the UI-thread writes in ClientManager_AddClientEvent.
            if (InvokeRequired)
            {
                RemoveConnectIPDelegate removeIPDgt = RemoveConnectIP;
                Invoke(removeIPDgt, removeIP);
                return;
            }

            _allAddClientInfoDic.Remove(removeIP);
        }

        /// <summary>
        /// 显示终端消息栏
        /// </summary>
        /// <param name="parentForm">使用者窗口</param>
        /// <param name="msg">消息</param>
        /// <param name="title">标题</param>
        /// <param name="btn">连接按钮</param>
        /// <param name="type">消息框图标类型</param>
        /// <remarks>无搜索到终端，以及锁屏状态,显示相应提示栏</remarks>
        private void ShowMessageBox(Form parentForm, string msg, string title, MessageBoxButtons btn,
                                    MessageBoxIconType
                                        type)
        {
            // Re-invokes on the UI thread, because BeginSearchClient calls this from a thread-pool
            // thread.
            if (InvokeRequired)
            {
                ShowMessageBoxDelegate msgBoxDgt = ShowMessageBox;
                Invoke(msgBoxDgt, parentForm, msg, title, btn, type);
                return;
            }

            CustomMessageBox.ShowTopMostCustomMessageBox(parentForm, msg, title, btn, type);
        }
        #endregion 搜索终端

        #region 节目单编辑
        /// <summary>
        /// 打开播放清单编辑窗体
        /// </summary>
        private void InitPlayProgramEdit()
        {
            //显示节目编辑窗口
            
            if (_playListFrm == null || _playListFrm.IsDisposed)
            {
                // A new editor is built only when none exists or the old one was disposed. An
                // existing editor is kept and does not get fresh client info here.
                _playListFrm = new Frm_MakePlayList(_curConfigInfo.PlayListSaveDirectory, _curConfigInfo.LastProgramRect, EditBackground_Path);
                _playListFrm.PlayProgramRectChanged += PlayListFrm_PlayProgramRectChanged;
                _playListFrm.SendPlayFileEvent += PlayListFrm_SendPlayFileEvent;
                _playListFrm.ExportPlayFileEvent += PlayListFrm_ExportPlayFileEvent;
                _playListFrm.UpdateLanguage(LanguageFile.PlayListEditLangFile);
                _playListFrm.UpdateFont(CurFont);
                _playListFrm.UpdateAllClientInfo(_clientStatusDic);
            }
            
        }

        /// <summary>
        /// Detaches the three handlers before Close, DisposeFrmInfo and Dispose, then clears the
        /// field even if it was already null.
        /// </summary>
        private void DisposePlayProgramEdit()
        {
            if (_playListFrm != null)
            {
                _playListFrm.PlayProgramRectChanged -= PlayListFrm_PlayProgramRectChanged;
                _playListFrm.SendPlayFileEvent -= PlayListFrm_SendPlayFileEvent;
                _playListFrm.ExportPlayFileEvent -= PlayListFrm_ExportPlayFileEvent;
                _playListFrm.Close();
                _playListFrm.DisposeFrmInfo();
                _playListFrm.Dispose();
            }
            
            _playListFrm = null;
        }

        /// <summary>
        /// Creates the config if it is missing and saves the last program area at once, so it is
        /// restored when the editor is built next time.
        /// </summary>
        private void PlayListFrm_PlayProgramRectChanged(object sender, PlayFileScreenRectChangedEventArgs e)
        {
            if (_curConfigInfo == null)
            {
                _curConfigInfo = new PlutoManagerConfigInfo();
            }
            _curConfigInfo.LastProgramRect = e.PlayFileScreenRect;

            //保存配置文件
            StaticFunction.SaveSystemConfigFile(_configFilePath, _curConfigInfo, _clientStatusDic);
        }

        /// <summary>
        /// Sending runs on a thread-pool thread and receives the editor instance the field holds
        /// when the event fires.
        /// </summary>
        private void PlayListFrm_SendPlayFileEvent(object sender, SendPlayFileEventArgs e)
        {
            DealWithSendPlayFileDelegate dealSendPlayFileDgt = DealWithSendPlayFile;
            dealSendPlayFileDgt.BeginInvoke(_playListFrm, e.FileName, null, null);
        }

        private void PlayListFrm_ExportPlayFileEvent(object sender, ExportPlayFileEventArgs e)
        {
            //生成发布命令
            DealWithExportPlayFileDelegate dealExportPlayFileDgt = DealWithExportPlayFile;
            // Exporting also runs on a thread-pool thread, so the editor's event returns without
            // waiting for it.
            dealExportPlayFileDgt.BeginInvoke(_playListFrm, e.FileName, null, null);
        }
        #endregion 清单编辑
    }
}
