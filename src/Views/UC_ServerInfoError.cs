using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace PlutoManager
{
    /// <summary>
    /// Shown in the main window when the server cannot start: says that the server settings are
    /// not valid, counts the known players and offers a link to the server settings. Its texts
    /// come from the main window's section of the language file, by the names of its labels.
    /// </summary>
    public class UC_ServerInfoError : UC_ClientViewBase
    {
        private Label _clientCountLabel;

        /// <summary>
        /// 点击配置服务器事件
        /// </summary>
        public event EventHandler ClickConfigServerEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_ServerInfoError()
        {
            Name = "UC_ServerInfoError";
            Label message = MakeLabel("Label_ServerInvalid", "服务器设置无效，服务未能启动，请重新配置服务器。");
            message.ForeColor = Color.Red;
            Label[] valueLabels;
            TableLayoutPanel table = MakeTable(new string[] { "Label_ClientCount", "终端数:" }, out valueLabels);
            _clientCountLabel = valueLabels[0];
            LinkLabel link = MakeLink("LinkLabel_ConfigServer", "配置服务器", delegate { Raise(ClickConfigServerEvent); });
            AddColumn(message, table, link);
        }

        /// <summary>
        /// Replaces the held players.
        /// </summary>
        public void UpdateAllClientInfo(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            SetAllClient(clientStatusDic);
        }

        /// <inheritdoc/>
        protected override void RefreshView()
        {
            _clientCountLabel.Text = _clientDic.Count.ToString();
        }
    }
}
