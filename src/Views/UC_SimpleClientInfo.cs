using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;
using Nova.Resource.Language;
using Nova.Windows.Forms;

namespace PlutoManager
{
    /// <summary>
    /// The main window's simple view: how many players are known, online, offline, not
    /// authorized and found by search, the server IPs, and links to the detail view, to adding
    /// players and to the server settings.
    /// </summary>
    public class UC_SimpleClientInfo : UC_ClientViewBase
    {
        private Label _knownLabel;
        private Label _onlineLabel;
        private Label _offlineLabel;
        private Label _notAuthorizeLabel;
        private Label _searchedLabel;
        private Label _serverIPLabel;

        /// <summary>
        /// 点击查看详细事件
        /// </summary>
        public event EventHandler ViewClientDetailEvent;

        /// <summary>
        /// 点击添加终端事件
        /// </summary>
        public event EventHandler ClickToAddClientEvent;

        /// <summary>
        /// 点击配置服务器事件
        /// </summary>
        public event EventHandler ConfigServerEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_SimpleClientInfo()
        {
            Name = "UC_SimpleClientInfo";
            Label[] valueLabels;
            TableLayoutPanel table = MakeTable(new string[]
            {
                "Label_KnownCount", "终端总数:", "Label_OnlineCount", "在线:", "Label_OfflineCount", "离线:",
                "Label_NotAuthorizeCount", "未授权:", "Label_SearchedCount", "发现:", "Label_ServerIP", "服务器IP:"
            }, out valueLabels);
            _knownLabel = valueLabels[0];
            _onlineLabel = valueLabels[1];
            _offlineLabel = valueLabels[2];
            _notAuthorizeLabel = valueLabels[3];
            _searchedLabel = valueLabels[4];
            _serverIPLabel = valueLabels[5];
            _serverIPLabel.Text = "";

            FlowLayoutPanel links = new FlowLayoutPanel();
            links.Name = "FlowLayoutPanel_Links";
            links.AutoSize = true;
            links.WrapContents = false;
            links.Controls.Add(MakeLink("LinkLabel_ViewDetail", "查看详细信息", delegate { Raise(ViewClientDetailEvent); }));
            links.Controls.Add(MakeLink("LinkLabel_AddClient", "添加终端", delegate { Raise(ClickToAddClientEvent); }));
            links.Controls.Add(MakeLink("LinkLabel_ConfigServer", "配置服务器", delegate { Raise(ConfigServerEvent); }));
            AddColumn(table, links);
        }

        /// <summary>
        /// Replaces the held players and recounts them.
        /// </summary>
        public void UpdateAllClientInfo(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            SetAllClient(clientStatusDic);
        }

        /// <summary>
        /// Shows the IPs the server listens on.
        /// </summary>
        public void UpdateCurIPInfo(List<ServerParameter> serverInfoList)
        {
            _serverIPLabel.Text = JoinServerIP(serverInfoList);
        }

        /// <summary>
        /// Sets the texts from the section of the language file named after this control.
        /// </summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
        }

        /// <summary>
        /// Gives the view and everything on it the font.
        /// </summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <inheritdoc/>
        protected override void RefreshView()
        {
            _knownLabel.Text = _clientDic.Count.ToString();
            _onlineLabel.Text = CountStatus(ClientStatusType.OnLine).ToString();
            _offlineLabel.Text = CountStatus(ClientStatusType.OffLine).ToString();
            _notAuthorizeLabel.Text = CountStatus(ClientStatusType.NotAuthorize).ToString();
            _searchedLabel.Text = CountStatus(ClientStatusType.UDPSearched).ToString();
        }
    }
}
