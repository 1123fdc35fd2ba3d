/*
 * Tracks the main form's connection state and handles events raised by the Pluto system manager.
 * Each handler re-runs itself on the UI thread through Invoke, then updates the MAC-keyed
 * _clientStatusDic, refreshes the client list and saves the config file. Handlers for command
 * results run only while _isSendCmd is true. They store any failure in _netResult and then set
 * ControlResetEvent, so the thread that sent the command can read the outcome. Connect events also
 * release _connectResetEvent and _addClientEvent for code waiting on a reconnect or on an added
 * client. The file also starts the server connection, writes a daily connect log for each client,
 * and fills the shared effect list and carousel speed levels.
 */
using System;
using System.Collections;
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
	public partial class FormMain: ModifyFontOffice2007Form
	{
		/// <summary>
		/// The setter also passes the value to Frm_PlayListPublish, so the publish window uses the
		/// same authorization data. The connect and UDP handlers check clients against the backing
		/// field.
		/// </summary>
		public AuthorizeInfo CurAuthorizeInfo
		{
			get
			{
				return this._curAuthorizeInfo;
			}
			set
			{
				this._curAuthorizeInfo = value;
				Frm_PlayListPublish.CurAuthorizeInfo = value;
			}
		}
		
		/// <summary>
		/// Root folder for the per-client connect logs. The constructor sets it to the desktop, and
		/// GetClientInfoFileName works whether or not the path ends in a backslash.
		/// </summary>
		private string _connectInfoSaveFolder = "";
		
		/// <summary>
		/// Starts unsignaled. It is set when the connect or get-info handler sees the MAC of
		/// _curConnectInfo while _connectClientInfoList is non-empty.
		/// </summary>
		private ManualResetEvent _connectResetEvent = new ManualResetEvent(false);
		
		private List<Process> _myStartProcessList = new List<Process>();
		
		private string _curLangKey = "";
		
		private string _curLangName = "";
		
		private string _addOneClientGroupName = "";
		
		private string _addAllClientGroupName = "";
		
		private string _configFilePath = "";
		
		/// <summary>
		/// Starts unsignaled. The connect handler sets it when GetAddClientInfo reports that the
		/// event's IP belongs to a client being added.
		/// </summary>
		private ManualResetEvent _addClientEvent = new ManualResetEvent(false);
		
		private string _curAddClientIP = "";
		
		/// <summary>
		/// SetClientNameComplete reads this together with _setClientNameMac, so both must be
		/// assigned before the rename command is sent.
		/// </summary>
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
		
		/// <summary>
		/// InitializeComponent must run first. The later steps use toolStrip_Main,
		/// ToolStripMenuItem_Compatibility and the designer-set Text, which it creates.
		/// </summary>
		public FormMain()
		{
			this.InitializeComponent();
			DebugConstValue = AppDomain.CurrentDomain.FriendlyName + "--PlutoManager-FormMain";
			this._connectInfoSaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			LanFileName = LanguageFile.PlutoManagerLangFile;
			this.HELP_FILE_PATH = Application.StartupPath + "\\Help\\";
			this._configFilePath = ConfigFile.PLUTOMANAGER_CONFIGFILE;
			this._curAllIPList = new List<string>();
			this._menuToolStripClicker = new MenuToolStripClicker(this);
			this._menuToolStripClicker.AddToolStrip(this.toolStrip_Main);
			// Sets the lifecycle flags to a known starting state: form not loaded, not closing,
			// first server init still pending, and connect logging off.
			this._isClosePM = false;
			this._isFirsInitServer = true;
			this._frmIsLoaded = false;
			this._isSaveConnectInfo = false;
			this._srcIsDisposeFinished = false;
			this._curConnectSerInf = new ConnectServerInfo();
			this._allLangKeyNameDic = new Dictionary<string, string>();
			// Keeps the title the designer set, taken before any other code changes Text.
			FormTitle = this.Text;
			OnLineImage = Properties.Resources.Online;
			OffLineImage = Properties.Resources.OffLine;
			NotAuthorizeImage = Properties.Resources.NotAuthorize;
			UDPSearchedImage = Properties.Resources.UDPSearched;
			SearchImage = Properties.Resources.Search;
			this.ToolStripMenuItem_Compatibility.Visible = false;
			// One shared unsignaled event that every command-result handler below sets when a
			// reply arrives.
			ControlResetEvent = new ManualResetEvent(false);
		}
		
		/// <summary>
		/// Returns true only when the list is non-null and non-empty, GetServerConnectInfo
		/// succeeds, and Initalize returns 0. Every other path clears IsInitSucceed and disables
		/// the connection-dependent controls. The list is passed by ref, so later steps use
		/// whatever GetServerConnectInfo left in it.
		/// </summary>
		private bool InitServerInfo(List<ServerParameter> curServerInfoList)
		{
			if (curServerInfoList != null)
			{
				if (0 < curServerInfoList.Count)
				{
					if (this.GetServerConnectInfo(ref curServerInfoList))
					{
						// Reuses the manager's current UDP port. Any non-zero result counts as
						// failure.
						int initResult = this._plutoSystemManager.Initalize(curServerInfoList, this._plutoSystemManager.UdpPort, 255, ConstInfo.PLUTOMANAGER_RECV_FOLDER);
						if (initResult != 0)
						{
							this.SetControlEnableAndVisible(false);
							this._curConnectSerInf.IsInitSucceed = false;
							return false;
						}
						else
						{
							// The connected list, the two 60000 timeouts and the 300-client cap
							// are applied only after a successful Initalize. A failed init leaves
							// them unchanged.
							this._curConnectSerInf.ConnectIPInfoList = curServerInfoList;
							this._plutoPlayManager.GetFileTimeOutPerM = 60000;
							this._plutoSystemManager.WaitReplyTimeOut = 60000;
							this._plutoSystemManager.MaxClinetCount = 300;
							this.SetControlEnableAndVisible(true);
							this._curConnectSerInf.IsInitSucceed = true;
							return true;
						}
					}
					else
					{
						this._curConnectSerInf.IsInitSucceed = false;
						this.SetControlEnableAndVisible(false);
						return false;
					}
				}
			}
			// Reached when the list is null or empty.
			this._curConnectSerInf.IsInitSucceed = false;
			this.SetControlEnableAndVisible(false);
			return false;
		}
		
		/// <summary>
		/// Does nothing if the manager was never created. Otherwise it clears IsInitSucceed so that
		/// later code treats the connection as down.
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
		/// On a worker thread the handler invokes itself on the UI thread with the same arguments,
		/// so the body only ever runs on the UI thread. The status is OffLine for a disconnect,
		/// OnLine for a connect that passes DetectClientIsAuthorize, and NotAuthorize for any other
		/// connect.
		/// </summary>
		private void SystemConnectInfoIsChanged(object sender, SystemConnectChangedArgs e)
		{
			if (!this.InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						// Logging happens before the MAC check, so events with an empty MAC are
						// still written to the log.
						if (this._isSaveConnectInfo)
						{
							this.SaveClientConnectInfoChanged(e.SystemInfo, e.IsConnect, e.Tag);
						}
						if (!string.IsNullOrEmpty(e.SystemInfo.MAC))
						{
							ClientStatusType statusType = ClientStatusType.OffLine;
							if (e.IsConnect)
							{
								if (ClientAuthorize.DetectClientIsAuthorize(e.SystemInfo, this._curAuthorizeInfo))
								{
									statusType = ClientStatusType.OnLine;
								}
								else
								{
									statusType = ClientStatusType.NotAuthorize;
								}
							}
							if (this._clientStatusDic == null)
							{
								this._clientStatusDic = new Dictionary<string, ClientStatusInfo>();
							}
							string groupName = "";
							bool hasGroup = false;
							bool isAddedClient = false;
							// GetAddClientInfo looks the client up by IP and updates
							// _connectedClientCnt by ref. The UDP handler passes
							// _searchedClientCnt instead.
							this.GetAddClientInfo(e.SystemInfo.IP, statusType, out hasGroup, out groupName, out isAddedClient, ref this._connectedClientCnt);
							bool displayInfo = false;
							// The added client is shown only when add mode is on and this event is
							// for a client being added.
							if (this._isAddClient)
							{
								if (isAddedClient)
								{
									displayInfo = true;
								}
							}
							if (!this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
							{
								// A disconnect for an unknown MAC ends here: no entry is created,
								// no config is saved and no wait handle is set.
								if (!e.IsConnect)
								{
									return;
								}
								ClientStatusInfo clientStatusInfo = new ClientStatusInfo();
								clientStatusInfo.ClientInfo = new ClientCommonInfo();
								// The dictionary holds the result of Clone rather than the event's
								// own object.
								clientStatusInfo.ClientInfo.SystemInfo = (PlutoSystemInfo)e.SystemInfo.Clone();
								clientStatusInfo.ClientInfo.GroupNameList = new List<string>();
								if (hasGroup)
								{
									clientStatusInfo.ClientInfo.GroupNameList.Add(groupName);
								}
								else
								{
									// An empty string stands in for the missing group, so a new
									// entry's GroupNameList always has one item.
									clientStatusInfo.ClientInfo.GroupNameList.Add("");
								}
								clientStatusInfo.StatusType = statusType;
								this._clientStatusDic.Add(e.SystemInfo.MAC, clientStatusInfo);
								// The display receives a clone rather than the stored entry.
								this.AddOneClientInfo(true, (ClientStatusInfo)clientStatusInfo.Clone(), displayInfo);
							}
							else
							{
								// For a known MAC the status is always replaced, even on
								// disconnect. A group is added only if it is not already listed.
								// SystemInfo is refreshed only on connect, so a client that went
								// offline keeps its last name and IP.
								this._clientStatusDic[e.SystemInfo.MAC].StatusType = statusType;
								if (hasGroup && !this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Contains(groupName))
								{
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Add(groupName);
								}
								if (e.IsConnect)
								{
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = (PlutoSystemInfo)e.SystemInfo.Clone();
								}
								this.UpdateOneClientStatus(true, (ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), hasGroup, displayInfo);
							}
							// The config file is rewritten after every add or update made by this
							// event.
							StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							if (this._connectClientInfoList != null)
							{
								if (0 < this._connectClientInfoList.Count)
								{
									if (e.IsConnect)
									{
										// Releases a thread waiting in a connect sequence once the
										// awaited client reports a connection.
										if (e.SystemInfo.MAC == this._curConnectInfo.ClientInfo.SystemInfo.MAC)
										{
											this._connectResetEvent.Set();
										}
									}
								}
							}
							// Releases the thread waiting for an added client. It runs after the
							// dictionary, display and config are already updated.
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
				this.Invoke(new SystemConnectChangedEventHandler(this.SystemConnectInfoIsChanged), new object[] { sender, e });
			}
		}
		
		/// <summary>
		/// Refreshes the stored SystemInfo for a known MAC without changing its groups or showing
		/// it. An unknown MAC is not added. Unlike the connect handler, this one releases
		/// _connectResetEvent without checking a connect flag.
		/// </summary>
		private void GetClientInfoComplete(object sender, GetSystemInfoArgs e)
		{
			if (!this.InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						if (this._clientStatusDic != null && this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
						{
							this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = (PlutoSystemInfo)e.SystemInfo.Clone();
							this.UpdateOneClientStatus(true, (ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), false, false);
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
				this.Invoke(new GetSystemInfoEventHandler(this.GetClientInfoComplete), new object[] { sender, e });
			}
		}
		
		/// <summary>
		/// The _isSendCmd check runs on the caller's thread, before any marshalling. The same order
		/// applies to every command handler below.
		/// </summary>
		private void SetClientNameComplete(object sender, OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (this._clientStatusDic != null)
					{
						if (this._clientStatusDic.ContainsKey(this._setClientNameMac))
						{
							// Closes the progress state before the result is handled.
							NoticePercentProcess.ProcessFormEnable(this, false, "");
							if (!e.Result)
							{
								// On failure the reason is converted into _netResult for the
								// waiting thread. On success the stored name changes, the row is
								// refreshed and the config is saved.
								this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
							}
							else
							{
								this._clientStatusDic[this._setClientNameMac].ClientInfo.SystemInfo.Name = this._setClientNewName;
								this.UpdateOneClientStatus(true, this._clientStatusDic[this._setClientNameMac], false, true);
								StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							}
							ControlResetEvent.Set();
						}
					}
				}
				else
				{
					this.Invoke(new OperateResultEventHandler(this.SetClientNameComplete), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// Needs both a MAC and an IP. A client whose ConnectKey passes authorization is marked
		/// UDPSearched, and any other client NotAuthorize. The OffLine starting value is always
		/// overwritten.
		/// </summary>
		private void UDPSearchClientInfoChanged(object sender, UDPSearchClientInfoChangedArgs e)
		{
			if (!this.InvokeRequired)
			{
				if (e != null)
				{
					if (e.SystemInfo != null)
					{
						if (!string.IsNullOrEmpty(e.SystemInfo.MAC))
						{
							if (!string.IsNullOrEmpty(e.SystemInfo.IP))
							{
								ClientStatusType statusType = ClientStatusType.OffLine;
								if (ClientAuthorize.DetectClientIsAuthorize(e.SystemInfo.ConnectKey, this._curAuthorizeInfo))
								{
									statusType = ClientStatusType.UDPSearched;
								}
								else
								{
									statusType = ClientStatusType.NotAuthorize;
								}
								if (this._clientStatusDic == null)
								{
									this._clientStatusDic = new Dictionary<string, ClientStatusInfo>();
								}
								string groupName = "";
								bool hasGroup = false;
								bool isAddedClient = false;
								// Search results are counted in _searchedClientCnt, separately
								// from the TCP connect count.
								this.GetAddClientInfo(e.SystemInfo.IP, statusType, out hasGroup, out groupName, out isAddedClient, ref this._searchedClientCnt);
								bool displayInfo = false;
								if (this._isAddClient)
								{
									if (isAddedClient)
									{
										displayInfo = true;
									}
								}
								// Builds a new PlutoSystemInfo field by field instead of calling
								// Clone.
								PlutoSystemInfo copySystemInfo = new PlutoSystemInfo(e.SystemInfo.IP, e.SystemInfo.Name, e.SystemInfo.MAC, e.SystemInfo.ScreenWidth, e.SystemInfo.ScreenHeight, e.SystemInfo.ConnectKey, e.SystemInfo.Reserved1, e.SystemInfo.Reserved2, e.SystemInfo.Reserved3);
								if (!this._clientStatusDic.ContainsKey(e.SystemInfo.MAC))
								{
									ClientStatusInfo clientStatusInfo = new ClientStatusInfo();
									clientStatusInfo.ClientInfo = new ClientCommonInfo();
									clientStatusInfo.ClientInfo.SystemInfo = copySystemInfo;
									clientStatusInfo.ClientInfo.GroupNameList = new List<string>();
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
									this.AddOneClientInfo(true, (ClientStatusInfo)clientStatusInfo.Clone(), displayInfo);
								}
								else
								{
									// A search result never overrides OnLine or NotAuthorize, and
									// nothing is saved in that case. For example, a client that is
									// online over TCP and then answers a UDP broadcast stays
									// OnLine. A client marked NotAuthorize by an earlier search is
									// also left as it is.
									if (this._clientStatusDic[e.SystemInfo.MAC].StatusType == ClientStatusType.OnLine || this._clientStatusDic[e.SystemInfo.MAC].StatusType == ClientStatusType.NotAuthorize)
									{
										return;
									}
									this._clientStatusDic[e.SystemInfo.MAC].StatusType = statusType;
									if (hasGroup && !this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Contains(groupName))
									{
										this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.GroupNameList.Add(groupName);
									}
									// Unlike the connect handler, a search replaces the stored
									// SystemInfo every time it changes the entry.
									this._clientStatusDic[e.SystemInfo.MAC].ClientInfo.SystemInfo = copySystemInfo;
									this.UpdateOneClientStatus(true, (ClientStatusInfo)this._clientStatusDic[e.SystemInfo.MAC].Clone(), hasGroup, displayInfo);
								}
								// Saves only after a new or changed entry; entries left alone by
								// the early return are not saved.
								StaticFunction.SaveSystemConfigFile(this._configFilePath, this._curConfigInfo, this._clientStatusDic);
							}
						}
					}
				}
			}
			else
			{
				this.Invoke(new UDPSearchClientInfoChangedEventHandler(this.UDPSearchClientInfoChanged), new object[] { sender, e });
			}
		}
		
		/// <summary>
		/// Only a failure needs recording; a success just signals the waiting thread.
		/// </summary>
		private void SetSystemIPConfingEvent(object sender, OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new OperateResultEventHandler(this.SetSystemIPConfingEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// On success the IP settings are saved against _operateSystemInf, which must name the
		/// target client before the request is sent.
		/// </summary>
		private void GetSystemIPConfigEvent(object sender, GetSystemIPConfigInfoArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					else
					{
						this.SaveClientIPInfo(this._operateSystemInf, e.EnbaleDHCP, e.IpAddress, e.SubnetMask, e.DefaultGateway, e.DnsAddr);
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new GetSystemIPConfigInfoEventHandler(this.GetSystemIPConfigEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// Same pattern as the IP-set handler: record a failure, then always signal.
		/// </summary>
		private void RestartPlutoClientSystemEvent(object sender, OperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new OperateResultEventHandler(this.RestartPlutoClientSystemEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// Result handler for a restart sent over UDP; it follows the same record-and-signal
		/// pattern.
		/// </summary>
		private void UDPRestartClientEvent(object sender, UDPOperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new UDPOperateResultArgsEventHandler(this.UDPRestartClientEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// Result handler for an IP change sent over UDP; only a failure reason is stored.
		/// </summary>
		private void UDPSetClientIPEvent(object sender, UDPOperateResultArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new UDPOperateResultArgsEventHandler(this.UDPSetClientIPEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// A successful reply with a null IPParam saves nothing but still signals the waiting
		/// thread.
		/// </summary>
		private void UDPReadClientIPEvent(object sender, UDPReadClientIPEventArgs e)
		{
			if (this._isSendCmd)
			{
				if (!this.InvokeRequired)
				{
					if (!e.Result)
					{
						this._netResult = NetWorkResultConvert.GetNetWorkResult(e.FailureCause);
					}
					else
					{
						if (e.IPParam != null)
						{
							this.SaveClientIPInfo(this._operateSystemInf, e.IPParam.EnableDHCP, e.IPParam.IP, e.IPParam.SubnetMask, e.IPParam.Gateway, e.IPParam.DNS);
						}
					}
					ControlResetEvent.Set();
				}
				else
				{
					this.Invoke(new UDPReadClientIPEventHandler(this.UDPReadClientIPEvent), new object[] { sender, e });
				}
			}
		}
		
		/// <summary>
		/// Writes one line per connect event to the client's daily log. The listener is opened,
		/// flushed and closed on each call, so the file is not held open between events. Each line
		/// has the name, the long-format time, the MAC and IP, a connect or disconnect label, the
		/// Tag and a marker string.
		/// </summary>
		private void SaveClientConnectInfoChanged(PlutoSystemInfo systemInfo, bool isConnect, object tag)
		{
			string clientInfoFileName = this.GetClientInfoFileName(systemInfo);
			TextWriterTraceListener textWriterTraceListener = new TextWriterTraceListener(clientInfoFileName, "ClientConncectLog");
			string logText = systemInfo.Name + " -- " + DateTime.Now.ToLongTimeString() + " -- ";
			logText = logText + "MAC:" + systemInfo.MAC;
			logText = logText + ", IP:" + systemInfo.IP;
			logText += ", 状态:";
			if (isConnect)
			{
				logText = logText + " 连接, Tag:" + tag + ", @@@@@@@@@@@@@@@@@";
			}
			else
			{
				logText = logText + " 断开, Tag:" + tag + ", XXXXXXXXXXXXXXXX ";
			}
			textWriterTraceListener.WriteLine(logText);
			textWriterTraceListener.Flush();
			textWriterTraceListener.Close();
		}
		
		/// <summary>
		/// Builds the log path root\PlutoConncectInfo\&lt;Name (IP-MAC)&gt;\year-month-day.cci and
		/// creates the folder if it is missing. When systemInfo is null, the file goes directly
		/// under PlutoConncectInfo. Month and day are not zero-padded, so month 3 and day 7 give
		/// "-3-7.cci".
		/// </summary>
		private string GetClientInfoFileName(PlutoSystemInfo systemInfo)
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
			if (systemInfo != null)
			{
				string clientFolderName = systemInfo.Name + " (" + systemInfo.IP + "-" + systemInfo.MAC + ")";
				// The client part is cleaned first, so characters such as ':' in a MAC cannot
				// break the path.
				folderPath = folderPath + "\\" + this.ToFolderNamePart(clientFolderName);
			}
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			string fileName = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".cci";
			return folderPath + "\\" + fileName;
		}
		
		private string ToFolderNamePart(string name)
		{
			char[] invalidChars = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalidChars, chars[i]) >= 0)
				{
					chars[i] = '_';
				}
			}
			return new string(chars);
		}
		
		/// <summary>
		/// Rebuilds the effect list in a fixed order, then fills the localized names and the
		/// random-selection list in the same loop. Index i therefore means the same effect in
		/// UsedEffect, UsedEffectName and RandomEffectSelectList.
		/// </summary>
		private void InitEffectInfo()
		{
			UseEffectCollection.UsedEffect.Clear();
			UseEffectCollection.UsedEffect.Add(EffectName.NoEffect);
			UseEffectCollection.UsedEffect.Add(EffectName.BlowLeft);
			UseEffectCollection.UsedEffect.Add(EffectName.BlowDown);
			UseEffectCollection.UsedEffect.Add(EffectName.BlowRight);
			UseEffectCollection.UsedEffect.Add(EffectName.Rising);
			UseEffectCollection.UsedEffect.Add(EffectName.CoverLeft);
			UseEffectCollection.UsedEffect.Add(EffectName.CoverLeftUp);
			UseEffectCollection.UsedEffect.Add(EffectName.CoverDown);
			UseEffectCollection.UsedEffect.Add(EffectName.CoverRight);
			UseEffectCollection.UsedEffect.Add(EffectName.CoverRightUp);
			UseEffectCollection.UsedEffect.Add(EffectName.Horizontal);
			UseEffectCollection.UsedEffect.Add(EffectName.Vertical);
			UseEffectCollection.UsedEffect.Add(EffectName.WindowUpToDown);
			UseEffectCollection.UsedEffect.Add(EffectName.WindowLeftToRight);
			UseEffectCollection.UsedEffect.Add(EffectName.BandOut);
			UseEffectCollection.UsedEffect.Add(EffectName.BandIn);
			UseEffectCollection.UsedEffect.Add(EffectName.ZoomOut);
			UseEffectCollection.UsedEffect.Add(EffectName.ZoomOutLeftUp);
			UseEffectCollection.UsedEffect.Add(EffectName.ZoomOutLeftDown);
			UseEffectCollection.UsedEffect.Add(EffectName.ZoomOutRightUp);
			UseEffectCollection.UsedEffect.Add(EffectName.ZoomOutRightDown);
			UseEffectCollection.UsedEffect.Add(EffectName.DropDown);
			UseEffectCollection.UsedEffect.Add(EffectName.RowDownRightLeft);
			UseEffectCollection.UsedEffect.Add(EffectName.RowUpLeftRight);
			UseEffectCollection.UsedEffect.Add(EffectName.Mosaic);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsUpDown);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsLeftRight);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsLeftUp);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsLeftDown);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsRightUp);
			UseEffectCollection.UsedEffect.Add(EffectName.BlindsRightDown);
			UseEffectCollection.UsedEffect.Add(EffectName.TwinkleDisable);
			UseEffectCollection.UsedEffect.Add(EffectName.TwinkleAble);
			UseEffectCollection.UsedEffect.Add(EffectName.RowDownNDD);
			UseEffectCollection.UsedEffect.Add(EffectName.RowUpNDD);
			UseEffectCollection.UsedEffect.Add(EffectName.ClockWipWork);
			UseEffectCollection.UsedEffect.Add(EffectName.DifferentCornerDown);
			UseEffectCollection.UsedEffect.Add(EffectName.DifferentCornerUp);
			UseEffectCollection.UsedEffect.Add(EffectName.RowUpNEU);
			UseEffectCollection.UsedEffect.Add(EffectName.CornerDiffItemMarquee);
			UseEffectCollection.UsedEffect.Add(EffectName.ScrollingEmersion);
			UseEffectCollection.UsedEffect.Add(EffectName.HorizontalComb);
			UseEffectCollection.UsedEffect.Add(EffectName.VerticalComb);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingUpDown);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingLeftRight);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingLeftUp);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingLeftDown);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingRightUp);
			UseEffectCollection.UsedEffect.Add(EffectName.OilPaintingRightDown);
			UseEffectCollection.UsedEffect.Add(EffectName.CenterOutDown);
			UseEffectCollection.UsedEffect.Add(EffectName.CornerExtendHorizontalClose);
			UseEffectCollection.UsedEffect.Add(EffectName.HandWritingFontSync);
			UseEffectCollection.UsedEffect.Add(EffectName.HandWritingFontASync);
			UseEffectCollection.UsedEffect.Add(EffectName.BigSmallSync);
			UseEffectCollection.UsedEffect.Add(EffectName.BigSmallAsyn);
			UseEffectCollection.UsedEffect.Add(EffectName.SoundSpectrumLeft);
			UseEffectCollection.UsedEffect.Add(EffectName.SoundSpectrumRight);
			UseEffectCollection.UsedEffect.Add(EffectName.SoundSpectrumLeftDown);
			UseEffectCollection.UsedEffect.Add(EffectName.SoundSpectrumRightDown);
			UseEffectCollection.UsedEffect.Add(EffectName.DiagonalBlockExpand);
			UseEffectCollection.UsedEffect.Add(EffectName.DiagonalBlockCollapse);
			UseEffectCollection.UsedEffect.Add(EffectName.RotateExpand);
			UseEffectCollection.UsedEffect.Add(EffectName.RotateCollpase);
			UseEffectCollection.UsedEffect.Add(EffectName.RotateSquareExpand);
			UseEffectCollection.UsedEffect.Add(EffectName.RotateSquareCollapse);
			UseEffectCollection.UsedEffect.Add(EffectName.RandomLines);
			UseEffectCollection.UsedEffect.Add(EffectName.CornerSandGlassOpen);
			UseEffectCollection.UsedEffect.Add(EffectName.CornerSandGlassClose);
			UseEffectCollection.UsedEffect.Add(EffectName.CircularShutters);
			// Both lists are cleared before the loop, so repeated calls do not add duplicates.
			UseEffectCollection.UsedEffectName.Clear();
			MediaItemPlayer.RandomEffectSelectList.Clear();
			Hashtable hashtable = null;
			// Reads the "PictureEffect" section of the media property language file into the
			// hashtable.
			MultiLanguageUtils.ReadLanguageResource(LanguageFile.MediaInfoPropertyLangFile, "PictureEffect", ref hashtable);
			string effectName = "";
			for (int i = 0; i < UseEffectCollection.UsedEffect.Count; i++)
			{
				// The effect's enum name is passed as both the lookup key and the other text
				// argument.
				effectName = UpdateLanguageInfo.GetLangControlText(hashtable, UseEffectCollection.UsedEffect[i].ToString(), UseEffectCollection.UsedEffect[i].ToString());
				UseEffectCollection.UsedEffectName.Add(effectName);
				MediaItemPlayer.RandomEffectSelectList.Add(UseEffectCollection.UsedEffect[i]);
			}
			// The Studio UseEffectCollection is given the same collections, so it sees the same
			// effects and names in the same order.
			Nova.Studio.Common.UseEffectCollection.UsedEffect = UseEffectCollection.UsedEffect;
			Nova.Studio.Common.UseEffectCollection.UsedEffectName = UseEffectCollection.UsedEffectName;
		}
		
		/// <summary>
		/// Replaces the carousel speed table with five levels, index 0 to 4, each built from a pair
		/// of integers.
		/// </summary>
		private void InitMerryGoRound()
		{
			MediaItemPlayer.MerryGoRoundSpeedLever[] speedLevels = new MediaItemPlayer.MerryGoRoundSpeedLever[5];
			speedLevels[0] = new MediaItemPlayer.MerryGoRoundSpeedLever(1, 100);
			speedLevels[1] = new MediaItemPlayer.MerryGoRoundSpeedLever(1, 40);
			speedLevels[2] = new MediaItemPlayer.MerryGoRoundSpeedLever(1, 32);
			speedLevels[3] = new MediaItemPlayer.MerryGoRoundSpeedLever(2, 32);
			speedLevels[4] = new MediaItemPlayer.MerryGoRoundSpeedLever(2, 16);
			MediaItemPlayer.MerryGoRoundSpeedLevelArray = speedLevels;
		}
	}
}
