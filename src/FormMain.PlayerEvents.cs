using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Nova.Control.Assist;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Control;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Nova.Picture;
using Nova.Players;
using Nova.Resource.Language;
using Nova.Studio.UI;

namespace PlutoManager
{
	public partial class FormMain: global::Nova.Pluto.PlutoManager.Control.ModifyFontOffice2007Form
	{
		/// <summary>
		/// Setting this also copies the value into the static field of the playlist publish form,
		/// so both always check authorization against the same object.
		/// </summary>
		public global::Nova.Pluto.PlutoManager.Common.AuthorizeInfo CurAuthorizeInfo
		{
			get
			{
				return this._curAuthorizeInfo;
			}
			set
			{
				this._curAuthorizeInfo = value;
				// Without this line the publish form would keep checking against the previous
				// authorization info.
				global::Nova.Pluto.PlutoManager.UI.Frm_PlayListPublish.CurAuthorizeInfo = value;
			}
		}
		
		private string _connectInfoSaveFolder = "";
		
		/// <summary>
		/// Signalled when the player in _curConnectInfo reports a connection or returns its system
		/// info, releasing whatever thread waits on it.
		/// </summary>
		private global::System.Threading.ManualResetEvent _connectResetEvent = new global::System.Threading.ManualResetEvent(false);
		
		private global::System.Collections.Generic.List<global::System.Diagnostics.Process> _myStartProcessList = new global::System.Collections.Generic.List<global::System.Diagnostics.Process>();
		
		private string _curLangKey = "";
		
		private string _curLangName = "";
		
		private string _addOneClientGroupName = "";
		
		private string _addAllClientGroupName = "";
		
		private string _configFilePath = "";
		
		/// <summary>
		/// Signalled when a connection event comes from a player that GetAddClientInfo marks as
		/// being added.
		/// </summary>
		private global::System.Threading.ManualResetEvent _addClientEvent = new global::System.Threading.ManualResetEvent(false);
		
		private string _curAddClientIP = "";
		
		private string _setClientNewName = "";
		
		private string _setClientNameMac = "";
		
		private string _windowsName = string.Empty;
		
		private string _softwareName = string.Empty;
		
		private string _productCompany = "TalreRex Tech";
		
		private string _productCopyRight = "CopyRight (C) TalreRex 2012";
		
		private string _companyURLAddress = "www.led-vendor.example";
		
		private string _playListSaveFolder = "NovaPluto";
		
		private string _softCompatibilityInfo = "";
		
		private bool _isUpdateSoftware = true;
		
		public FormMain()
		{
			this.InitializeComponent();
			// Static values are shared by every FormMain instance, so each new form overwrites
			// them.
			global::PlutoManager.FormMain.DebugConstValue = global::System.AppDomain.CurrentDomain.FriendlyName + "--PlutoManager-FormMain";
			// Connection logs go under the desktop folder by default; GetClientInfoFileName builds
			// a subfolder from it.
			this._connectInfoSaveFolder = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Desktop);
			global::PlutoManager.FormMain.LanFileName = global::Nova.Pluto.PlutoManager.Common.LanguageFile.PlutoManagerLangFile;
			this.HELP_FILE_PATH = global::System.Windows.Forms.Application.StartupPath + "\\Help\\";
			this._configFilePath = global::Nova.Pluto.PlutoManager.Common.ConfigFile.PLUTOMANAGER_CONFIGFILE;
			this._curAllIPList = new global::System.Collections.Generic.List<string>();
			this._menuToolStripClicker = new global::Nova.Control.Assist.MenuToolStripClicker(this);
			this._menuToolStripClicker.AddToolStrip(this.toolStrip_Main);
			this._isClosePM = false;
			this._isFirsInitServer = true;
			this._frmIsLoaded = false;
			this._isSaveConnectInfo = false;
			this._srcIsDisposeFinished = false;
			this._curConnectSerInf = new global::PlutoManager.FormMain.ConnectServerInfo();
			this._allLangKeyNameDic = new global::System.Collections.Generic.Dictionary<string, string>();
			global::PlutoManager.FormMain.FormTitle = ((global::System.Windows.Forms.Control)this).Text;
			global::PlutoManager.FormMain.OnLineImage = global::PlutoManager.Properties.Resources.Online;
			global::PlutoManager.FormMain.OffLineImage = global::PlutoManager.Properties.Resources.OffLine;
			global::PlutoManager.FormMain.NotAuthorizeImage = global::PlutoManager.Properties.Resources.NotAuthorize;
			global::PlutoManager.FormMain.UDPSearchedImage = global::PlutoManager.Properties.Resources.UDPSearched;
			global::PlutoManager.FormMain.SearchImage = global::PlutoManager.Properties.Resources.Search;
			this.ToolStripMenuItem_Compatibility.Visible = false;
			// A single static event is shared by every command-reply handler below. Each handler
			// stores its result first and then sets this event, so a waiting thread can read
			// _netResult once it is released.
			global::PlutoManager.FormMain.ControlResetEvent = new global::System.Threading.ManualResetEvent(false);
		}
		
		/// <summary>
		/// Starts the server with the given player list. It returns true only when the list is
		/// non-null and non-empty, GetServerConnectInfo succeeds, and Initalize returns 0. Every
		/// failure path clears IsInitSucceed and disables the controls, so the UI never stays
		/// enabled after a failed start.
		/// </summary>
		private bool InitServerInfo(global::System.Collections.Generic.List<global::Nova.Pluto.SDK.ServerParameter> curServerInfoList)
		{
			bool result;
			if (curServerInfoList != null)
			{
				if (0 < curServerInfoList.Count)
				{
					// GetServerConnectInfo takes the list by ref and may replace it. The list
					// passed to Initalize and stored below is the one it hands back.
					if (this.GetServerConnectInfo(ref curServerInfoList))
					{
						// The value 255 and the receive folder go straight to the SDK. Any
						// non-zero return counts as failure.
						int initResult = this._plutoSystemManager.Initalize(curServerInfoList, this._plutoSystemManager.UdpPort, 255, global::Nova.Pluto.PlutoManager.Common.ConstInfo.PLUTOMANAGER_RECV_FOLDER);
						if (initResult != 0)
						{
							this.SetControlEnableAndVisible(false);
							this._curConnectSerInf.IsInitSucceed = false;
							result = false;
						}
						else
						{
							// The list is stored only after Initalize succeeds, so
							// ConnectIPInfoList always describes a server that started.
							this._curConnectSerInf.ConnectIPInfoList = curServerInfoList;
							// These limits are set only after a successful Initalize, so a failed
							// start leaves the SDK at its own defaults.
							this._plutoPlayManager.GetFileTimeOutPerM = 60000;
							this._plutoSystemManager.WaitReplyTimeOut = 60000;
							this._plutoSystemManager.MaxClinetCount = 300;
							this.SetControlEnableAndVisible(true);
							this._curConnectSerInf.IsInitSucceed = true;
							result = true;
						}
					}
					else
					{
						this._curConnectSerInf.IsInitSucceed = false;
						this.SetControlEnableAndVisible(false);
						result = false;
					}
					return result;
				}
			}
			this._curConnectSerInf.IsInitSucceed = false;
			this.SetControlEnableAndVisible(false);
			result = false;
			return result;
		}
		
		/// <summary>
		/// This does nothing while _plutoSystemManager is null, and IsInitSucceed stays as it was
		/// in that case.
		/// </summary>
		private void TerminateServer()
		{
			if (this._plutoSystemManager != null)
			{
				this._plutoSystemManager.Terminate();
				this._curConnectSerInf.IsInitSucceed = false;
			}
		}
		
		/// <summary>
		/// Handles a player connecting or disconnecting. SDK threads raise this event, so it
		/// re-enters itself on the UI thread through Invoke, which blocks the caller until the
		/// handler has run. Players are keyed by MAC, and events with an empty MAC are dropped
		/// after the optional log write.
		/// </summary>
		private void SystemConnectInfoIsChanged(object sender, global::Nova.Pluto.SDK.SystemConnectChangedArgs e)
		{
			if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						// The log is written before the MAC check, so events without a MAC are
						// still logged.
						if (this._isSaveConnectInfo)
						{
							this.SaveClientConnectInfoChanged(e.SystemInfo, e.IsConnect, e.Tag);
						}
						if (!string.IsNullOrEmpty(e.SystemInfo.MAC))
						{
							// A connected player is OnLine only if it passes the authorization
							// check; otherwise it is NotAuthorize. Any disconnect maps to OffLine.
							global::Nova.Pluto.PlutoManager.Common.ClientStatusType statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.OffLine;
							if (e.IsConnect)
							{
								if (global::Nova.Pluto.PlutoManager.UI.ClientAuthorize.DetectClientIsAuthorize(e.SystemInfo, this._curAuthorizeInfo))
								{
									statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.OnLine;
								}
								else
								{
									statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.NotAuthorize;
								}
							}
							if (this._clientStatusDic == null)
							{
								this._clientStatusDic = new global::System.Collections.Generic.Dictionary<string, global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo>();
							}
							string groupName = "";
							bool hasGroup = false;
							bool isAddedClient = false;
							// This updates _connectedClientCnt by ref as a side effect and reports
							// whether the IP belongs to a player being added.
							this.GetAddClientInfo(e.SystemInfo.IP, statusType, out hasGroup, out groupName, out isAddedClient, ref this._connectedClientCnt);
							bool displayInfo = false;
							// Details are shown only during an add operation and only for the
							// player being added.
							if (this._isAddClient)
							{
								if (isAddedClient)
								{
									displayInfo = true;
								}
							}
							if (!this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
							{
								// A disconnect from a MAC that was never recorded is ignored.
								// Nothing is added, saved, or signalled.
								if (!e.IsConnect)
								{
									return;
								}
								global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo clientStatusInfo = new global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo();
								clientStatusInfo.ClientInfo = new global::Nova.Pluto.PlutoManager.Common.ClientCommonInfo();
								// The event data is cloned so that later changes by the SDK do not
								// alter the stored entry.
								clientStatusInfo.ClientInfo.SystemInfo = (global::Nova.Pluto.SDK.PlutoSystemInfo)e.SystemInfo.Clone();
								clientStatusInfo.ClientInfo.GroupNameList = new global::System.Collections.Generic.List<string>();
								if (hasGroup)
								{
									clientStatusInfo.ClientInfo.GroupNameList.Add(groupName);
								}
								else
								{
									// An empty group name keeps GroupNameList at one entry even
									// for players with no group.
									clientStatusInfo.ClientInfo.GroupNameList.Add("");
								}
								clientStatusInfo.StatusType = statusType;
								this._clientStatusDic.Add(e.SystemInfo.MAC, clientStatusInfo);
								// The UI gets a clone, so edits made by the UI do not reach the
								// dictionary entry.
								this.AddOneClientInfo(true, (global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo)clientStatusInfo.Clone(), displayInfo);
							}
							else
							{
								this._clientStatusDic[e.SystemInfo.MAC].StatusType = statusType;
								// A group name is added only if it is not already in the list, so
								// repeated events never create duplicates.
								if (hasGroup && !this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Contains(groupName))
								{
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Add(groupName);
								}
								// On disconnect the stored system info is kept and only the status
								// changes, so the last known name and IP stay visible.
								if (e.IsConnect)
								{
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = (global::Nova.Pluto.SDK.PlutoSystemInfo)e.SystemInfo.Clone();
								}
								this.UpdateOneClientStatus(true, (global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), hasGroup, displayInfo);
							}
							// The whole config is saved on every handled event, including
							// disconnects of known players.
							StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							if (this._connectClientInfoList != null)
							{
								if (0 < this._connectClientInfoList.Count)
								{
									if (e.IsConnect)
									{
										// This releases a thread waiting on a connection only when
										// the event is for the player in _curConnectInfo.
										if (e.SystemInfo.MAC == this._curConnectInfo.ClientInfo.SystemInfo.MAC)
										{
											this._connectResetEvent.Set();
										}
									}
								}
							}
							if (isAddedClient)
							{
								this._addClientEvent.Set();
								return;
							}
						}
					}
				}
			}
			else
			{
				object[] args = new object[]
				{
					sender,
					e
				};
				((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.SystemConnectChangedEventHandler(this.SystemConnectInfoIsChanged), args);
			}
		}
		
		/// <summary>
		/// Stores refreshed system info for a player that is already known. Info for an unknown MAC
		/// is not added, but it can still release the connection wait.
		/// </summary>
		private void GetClientInfoComplete(object sender, global::Nova.Pluto.SDK.GetSystemInfoArgs e)
		{
			if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						if (this._clientStatusDic != null && this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
						{
							this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = (global::Nova.Pluto.SDK.PlutoSystemInfo)e.SystemInfo.Clone();
							this.UpdateOneClientStatus(true, (global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), false, false);
						}
						if (this._connectClientInfoList != null)
						{
							if (0 < this._connectClientInfoList.Count)
							{
								if (e.SystemInfo.MAC == this._curConnectInfo.ClientInfo.SystemInfo.MAC)
								{
									this._connectResetEvent.Set();
								}
							}
						}
					}
				}
			}
			else
			{
				object[] args = new object[]
				{
					sender,
					e
				};
				((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.GetSystemInfoEventHandler(this.GetClientInfoComplete), args);
			}
		}
		
		/// <summary>
		/// Runs when a rename finishes. Replies that arrive while _isSendCmd is false are dropped
		/// before the thread check, so no wait is released for them.
		/// </summary>
		private void SetClientNameComplete(object sender, global::Nova.Pluto.SDK.OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (this._clientStatusDic != null)
					{
						// If the MAC is no longer in the dictionary, ControlResetEvent is never
						// set and the progress form stays open.
						if (this._clientStatusDic.ContainsKey(this._setClientNameMac))
						{
							global::Nova.Pluto.PlutoManager.UI.NoticePercentProcess.ProcessFormEnable(this, false, "");
							if (!e.Result)
							{
								this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
							}
							else
							{
								// The new name is stored locally only after the player confirms
								// success. _setClientNewName and _setClientNameMac must be set
								// before the command is sent.
								this._clientStatusDic[this._setClientNameMac].ClientInfo.SystemInfo.Name = this._setClientNewName;
								this.UpdateOneClientStatus(true, this._clientStatusDic[this._setClientNameMac], false, true);
								StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							}
							global::PlutoManager.FormMain.ControlResetEvent.Set();
						}
					}
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.OperateResultEventHandler(this.SetClientNameComplete), args);
				}
			}
		}
		
		/// <summary>
		/// Handles players found by UDP search. Players with an empty MAC or IP are ignored. An
		/// authorized player found this way is marked UDPSearched rather than OnLine, because it
		/// has not connected yet.
		/// </summary>
		private void UDPSearchClientInfoChanged(object sender, global::Nova.Pluto.SDK.UDPSearchClientInfoChangedArgs e)
		{
			if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						if (!string.IsNullOrEmpty(e.SystemInfo.MAC))
						{
							if (!string.IsNullOrEmpty(e.SystemInfo.IP))
							{
								global::Nova.Pluto.PlutoManager.Common.ClientStatusType statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.OffLine;
								// Here only the ConnectKey is checked, while the connection
								// handler passes the whole system info.
								if (global::Nova.Pluto.PlutoManager.UI.ClientAuthorize.DetectClientIsAuthorize(e.SystemInfo.ConnectKey, this._curAuthorizeInfo))
								{
									statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.UDPSearched;
								}
								else
								{
									statusType = global::Nova.Pluto.PlutoManager.Common.ClientStatusType.NotAuthorize;
								}
								if (this._clientStatusDic == null)
								{
									this._clientStatusDic = new global::System.Collections.Generic.Dictionary<string, global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo>();
								}
								string groupName = "";
								bool hasGroup = false;
								bool isAddedClient = false;
								// The search uses its own counter, _searchedClientCnt, separate
								// from _connectedClientCnt.
								this.GetAddClientInfo(e.SystemInfo.IP, statusType, out hasGroup, out groupName, out isAddedClient, ref this._searchedClientCnt);
								bool displayInfo = false;
								if (this._isAddClient)
								{
									if (isAddedClient)
									{
										displayInfo = true;
									}
								}
								// A field-by-field copy is made from the event data instead of a
								// Clone call, so the stored entry does not share the SDK object.
								global::Nova.Pluto.SDK.PlutoSystemInfo copySystemInfo = new global::Nova.Pluto.SDK.PlutoSystemInfo(e.SystemInfo.IP, e.SystemInfo.Name, e.SystemInfo.MAC, e.SystemInfo.ScreenWidth, e.SystemInfo.ScreenHeight, e.SystemInfo.ConnectKey, e.SystemInfo.Reserved1, e.SystemInfo.Reserved2, e.SystemInfo.Reserved3);
								if (!this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
								{
									global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo clientStatusInfo = new global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo();
									clientStatusInfo.ClientInfo = new global::Nova.Pluto.PlutoManager.Common.ClientCommonInfo();
									clientStatusInfo.ClientInfo.SystemInfo = copySystemInfo;
									clientStatusInfo.ClientInfo.GroupNameList = new global::System.Collections.Generic.List<string>();
									if (hasGroup)
									{
										clientStatusInfo.ClientInfo.GroupNameList.Add(groupName);
									}
									else
									{
										clientStatusInfo.ClientInfo.GroupNameList.Add("");
									}
									clientStatusInfo.StatusType = statusType;
									this._clientStatusDic.Add(e.SystemInfo.MAC, clientStatusInfo);
									this.AddOneClientInfo(true, (global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo)clientStatusInfo.Clone(), displayInfo);
								}
								else
								{
									// A search result never downgrades a player that is already
									// OnLine or NotAuthorize. The method returns before saving or
									// updating the UI.
									if (this._clientStatusDic[e.SystemInfo.MAC].StatusType == global::Nova.Pluto.PlutoManager.Common.ClientStatusType.OnLine || this._clientStatusDic[e.SystemInfo.MAC].StatusType == global::Nova.Pluto.PlutoManager.Common.ClientStatusType.NotAuthorize)
									{
										return;
									}
									this._clientStatusDic[e.SystemInfo.MAC].StatusType = statusType;
									if (hasGroup && !this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Contains(groupName))
									{
										this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Add(groupName);
									}
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = copySystemInfo;
									this.UpdateOneClientStatus(true, (global::Nova.Pluto.PlutoManager.Common.ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), hasGroup, displayInfo);
								}
								StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							}
						}
					}
				}
			}
			else
			{
				object[] args = new object[]
				{
					sender,
					e
				};
				((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.UDPSearchClientInfoChangedEventHandler(this.UDPSearchClientInfoChanged), args);
			}
		}
		
		/// <summary>
		/// The handlers from here through UDPReadClientIPEvent follow one pattern. Each acts only
		/// while _isSendCmd is true, runs on the UI thread, records the failure cause in
		/// _netResult, and then always sets ControlResetEvent.
		/// </summary>
		private void SetSystemIPConfingEvent(object sender, global::Nova.Pluto.SDK.OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.OperateResultEventHandler(this.SetSystemIPConfingEvent), args);
				}
			}
		}
		
		private void GetSystemIPConfigEvent(object sender, global::Nova.Pluto.SDK.GetSystemIPConfigInfoArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					else
					{
						// The IP settings read back are stored for _operateSystemInf, which must
						// point at the target player before the read command is sent.
						this.SaveClientIPInfo(this._operateSystemInf, e.EnbaleDHCP, e.IpAddress, e.SubnetMask, e.DefaultGateway, e.DnsAddr);
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.GetSystemIPConfigInfoEventHandler(this.GetSystemIPConfigEvent), args);
				}
			}
		}
		
		private void RestartPlutoClientSystemEvent(object sender, global::Nova.Pluto.SDK.OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.OperateResultEventHandler(this.RestartPlutoClientSystemEvent), args);
				}
			}
		}
		
		private void UDPRestartClientEvent(object sender, global::Nova.Pluto.SDK.UDPOperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.UDPOperateResultArgsEventHandler(this.UDPRestartClientEvent), args);
				}
			}
		}
		
		private void UDPSetClientIPEvent(object sender, global::Nova.Pluto.SDK.UDPOperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.UDPOperateResultArgsEventHandler(this.UDPSetClientIPEvent), args);
				}
			}
		}
		
		private void UDPReadClientIPEvent(object sender, global::Nova.Pluto.SDK.UDPReadClientIPEventArgs e)
		{
			if (this._isSendCmd)
			{
				if (!((global::System.Windows.Forms.Control)this).InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = global::Nova.Pluto.PlutoManager.UI.NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					else
					{
						// A successful reply with null IPParam still releases the wait, but it
						// stores nothing.
						if (e.IPParam != null)
						{
							this.SaveClientIPInfo(this._operateSystemInf, e.IPParam.EnableDHCP, e.IPParam.IP, e.IPParam.SubnetMask, e.IPParam.Gateway, e.IPParam.DNS);
						}
					}
					global::PlutoManager.FormMain.ControlResetEvent.Set();
				}
				else
				{
					object[] args = new object[]
					{
						sender,
						e
					};
					((global::System.Windows.Forms.Control)this).Invoke(new global::Nova.Pluto.SDK.UDPReadClientIPEventHandler(this.UDPReadClientIPEvent), args);
				}
			}
		}
		
		/// <summary>
		/// Appends one line per connection change to a file that is dated per player. The listener
		/// is opened and closed on each call, so the file is not held open between events.
		/// </summary>
		private void SaveClientConnectInfoChanged(global::Nova.Pluto.SDK.PlutoSystemInfo systemInfo, bool isConnect, object tag)
		{
			string clientInfoFileName = this.GetClientInfoFileName(systemInfo);
			global::System.Diagnostics.TextWriterTraceListener textWriterTraceListener = new global::System.Diagnostics.TextWriterTraceListener(clientInfoFileName, "ClientConncectLog");
			string logText = string.Concat(new object[]
			{
				systemInfo.Name,
				" -- ",
				global::System.DateTime.Now.ToLongTimeString(),
				" -- "
			});
			// The line reads name, time, MAC, IP, status, and tag. The Chinese label means status,
			// followed by the words for connect or disconnect. The marker runs of @ or X make the
			// two kinds easy to tell apart in the file.
			string prefix = logText;
			logText = prefix + "MAC:" + systemInfo.MAC;
			logText = logText + ", IP:" + systemInfo.IP;
			logText += ", 状态:";
			if (isConnect)
			{
				logText = string.Concat(new object[]
				{
					logText,
					" 连接, Tag:",
					tag,
					", @@@@@@@@@@@@@@@@@"
				});
			}
			else
			{
				logText = string.Concat(new object[]
				{
					logText,
					" 断开, Tag:",
					tag,
					", XXXXXXXXXXXXXXXX "
				});
			}
			textWriterTraceListener.WriteLine(logText);
			textWriterTraceListener.Flush();
			textWriterTraceListener.Close();
		}
		
		/// <summary>
		/// Builds the log path as folder\PlutoConncectInfo\Name (IP-MAC)\Y-M-D.cci and creates the
		/// folders when missing. The date parts are not zero-padded, so month 3 and day 7 give
		/// "-3-7.cci". A new file starts each calendar day.
		/// </summary>
		private string GetClientInfoFileName(global::Nova.Pluto.SDK.PlutoSystemInfo systemInfo)
		{
			string folderPath = "";
			if (this._connectInfoSaveFolder.EndsWith("\\"))
			{
				folderPath = this._connectInfoSaveFolder + "PlutoConncectInfo";
			}
			else
			{
				folderPath = this._connectInfoSaveFolder + "\\PlutoConncectInfo";
			}
			// With null info the file goes directly into PlutoConncectInfo, with no per-player
			// subfolder.
			if (systemInfo != null)
			{
				string clientFolderName = string.Concat(new string[]
				{
					systemInfo.Name,
					" (",
					systemInfo.IP,
					"-",
					systemInfo.MAC,
					")"
				});
				// Player names and MACs can contain characters that are not valid in file names,
				// so they are replaced first.
				folderPath = folderPath + "\\" + this.ToFolderNamePart(clientFolderName);
			}
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			string fileName = string.Concat(new string[]
			{
				DateTime.Now.Year.ToString(),
				"-",
				DateTime.Now.Month.ToString(),
				"-",
				DateTime.Now.Day.ToString(),
				".cci"
			});
			return folderPath + "\\" + fileName;
		}
		
		/// <summary>
		/// Replaces every character that Path.GetInvalidFileNameChars lists with '_', one for one.
		/// For example, "A:B" becomes "A_B". The length never changes, and an empty name stays
		/// empty.
		/// </summary>
		private string ToFolderNamePart(string name)
		{
			char[] invalidChars = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (global::System.Array.IndexOf(invalidChars, chars[i]) >= 0)
				{
					chars[i] = '_';
				}
			}
			return new string(chars);
		}
		
		/// <summary>
		/// Rebuilds the shared effect list. The order of the Add calls decides the order in
		/// UsedEffect, and UsedEffectName and RandomEffectSelectList are filled by the same index,
		/// so the three lists stay parallel.
		/// </summary>
		private void InitEffectInfo()
		{
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Clear();
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.NoEffect);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlowLeft);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlowDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlowRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.Rising);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CoverLeft);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CoverLeftUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CoverDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CoverRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CoverRightUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.Horizontal);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.Vertical);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.WindowUpToDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.WindowLeftToRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BandOut);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BandIn);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ZoomOut);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ZoomOutLeftUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ZoomOutLeftDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ZoomOutRightUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ZoomOutRightDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.DropDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RowDownRightLeft);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RowUpLeftRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.Mosaic);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsUpDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsLeftRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsLeftUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsLeftDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsRightUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BlindsRightDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.TwinkleDisable);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.TwinkleAble);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RowDownNDD);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RowUpNDD);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ClockWipWork);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.DifferentCornerDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.DifferentCornerUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RowUpNEU);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CornerDiffItemMarquee);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.ScrollingEmersion);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.HorizontalComb);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.VerticalComb);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingUpDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingLeftRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingLeftUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingLeftDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingRightUp);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.OilPaintingRightDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CenterOutDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CornerExtendHorizontalClose);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.HandWritingFontSync);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.HandWritingFontASync);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BigSmallSync);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.BigSmallAsyn);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.SoundSpectrumLeft);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.SoundSpectrumRight);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.SoundSpectrumLeftDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.SoundSpectrumRightDown);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.DiagonalBlockExpand);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.DiagonalBlockCollapse);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RotateExpand);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RotateCollpase);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RotateSquareExpand);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RotateSquareCollapse);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.RandomLines);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CornerSandGlassOpen);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CornerSandGlassClose);
			global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Add(global::Nova.Picture.EffectName.CircularShutters);
			// The name list and random list are cleared before refilling, so calling this more
			// than once does not duplicate entries.
			global::Nova.Studio.UI.UseEffectCollection.UsedEffectName.Clear();
			global::Nova.Players.MediaItemPlayer.RandomEffectSelectList.Clear();
			System.Collections.Hashtable hashtable = null;
			global::Nova.Resource.Language.MultiLanguageUtils.ReadLanguageResource(global::Nova.Pluto.PlutoManager.Common.LanguageFile.MediaInfoPropertyLangFile, "PictureEffect", ref hashtable);
			string str = "";
			for (int i = 0; i < global::Nova.Studio.UI.UseEffectCollection.UsedEffect.Count; i++)
			{
				// The enum text is used both as the lookup key and as the fallback argument.
				str = global::Nova.Pluto.PlutoManager.UI.UpdateLanguageInfo.GetLangControlText(hashtable, ((object)global::Nova.Studio.UI.UseEffectCollection.UsedEffect[i]).ToString(), ((object)global::Nova.Studio.UI.UseEffectCollection.UsedEffect[i]).ToString());
				global::Nova.Studio.UI.UseEffectCollection.UsedEffectName.Add(str);
				global::Nova.Players.MediaItemPlayer.RandomEffectSelectList.Add(global::Nova.Studio.UI.UseEffectCollection.UsedEffect[i]);
			}
			// These assign the same list objects, not copies, so the Studio.Common collection sees
			// every later change to the Studio.UI lists.
			global::Nova.Studio.Common.UseEffectCollection.UsedEffect = global::Nova.Studio.UI.UseEffectCollection.UsedEffect;
			global::Nova.Studio.Common.UseEffectCollection.UsedEffectName = global::Nova.Studio.UI.UseEffectCollection.UsedEffectName;
		}
		
		/// <summary>
		/// Installs five speed levels for MediaItemPlayer as pairs of two values. Their index in
		/// the array is the level number, so the order of the entries matters.
		/// </summary>
		private void InitMerryGoRound()
		{
			global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever[] array = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever[5];
			array[0] = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever(1, 100);
			array[1] = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever(1, 40);
			array[2] = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever(1, 32);
			array[3] = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever(2, 32);
			array[4] = new global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLever(2, 16);
			global::Nova.Players.MediaItemPlayer.MerryGoRoundSpeedLevelArray = array;
		}
	}
}
