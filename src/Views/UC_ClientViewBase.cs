using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace PlutoManager
{
    /// <summary>
    /// Common part of the main window's player views: holds the players the main window hands
    /// over, keyed by MAC in the order given, and redraws the view whenever they change.
    /// </summary>
    public abstract class UC_ClientViewBase : UserControl
    {
        /// <summary>
        /// 当前终端信息(MAC为键)
        /// </summary>
        protected Dictionary<string, ClientStatusInfo> _clientDic = new Dictionary<string, ClientStatusInfo>();

        /// <summary>
        /// Redraws the view from the held players.
        /// </summary>
        protected abstract void RefreshView();

        /// <summary>
        /// Replaces the held players with copies of the given ones, keeping their order.
        /// </summary>
        protected void SetAllClient(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            _clientDic = new Dictionary<string, ClientStatusInfo>();
            if (clientStatusDic != null)
            {
                foreach (KeyValuePair<string, ClientStatusInfo> pair in clientStatusDic)
                {
                    _clientDic[pair.Key] = (ClientStatusInfo)pair.Value.Clone();
                }
            }
            RefreshView();
        }

        /// <summary>
        /// Adds a newly found player (or replaces the one with the same MAC).
        /// </summary>
        public void AddOneClient(ClientStatusInfo clientInfo)
        {
            UpdateOneClientInfo(clientInfo);
        }

        /// <summary>
        /// Replaces the player with the same MAC, adding it when it is not held yet.
        /// </summary>
        public void UpdateOneClientInfo(ClientStatusInfo clientInfo)
        {
            _clientDic[clientInfo.ClientInfo.SystemInfo.MAC] = clientInfo;
            RefreshView();
        }

        /// <summary>
        /// Marks every held player offline.
        /// </summary>
        public void DisconnectAllClient()
        {
            ClientStatusInfo.SetOffLine(_clientDic.Values);
            RefreshView();
        }

        /// <summary>
        /// Turns players found by search back into available (offline) ones.
        /// </summary>
        public void ResetSearchedClientStatus()
        {
            ClientStatusInfo.ResetSearched(_clientDic.Values);
            RefreshView();
        }

        /// <summary>
        /// Number of held players in the given state.
        /// </summary>
        protected int CountStatus(ClientStatusType statusType)
        {
            int count = 0;
            foreach (ClientStatusInfo clientInfo in _clientDic.Values)
            {
                if (clientInfo.StatusType == statusType)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Raises an event that carries no data.
        /// </summary>
        protected void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The server IPs, comma separated.
        /// </summary>
        protected static string JoinServerIP(List<ServerParameter> serverInfoList)
        {
            List<string> ipList = new List<string>();
            if (serverInfoList != null)
            {
                foreach (ServerParameter serverInfo in serverInfoList)
                {
                    ipList.Add(serverInfo.ServerIP);
                }
            }
            return string.Join(", ", ipList.ToArray());
        }

        /// <summary>
        /// Puts the given controls one under the other at the top left of the view.
        /// </summary>
        protected void AddColumn(params Control[] controls)
        {
            FlowLayoutPanel column = new FlowLayoutPanel();
            column.Name = "FlowLayoutPanel_Column";
            column.FlowDirection = FlowDirection.TopDown;
            column.WrapContents = false;
            column.AutoSize = true;
            column.Location = new Point(20, 10);
            column.Controls.AddRange(controls);
            Controls.Add(column);
        }

        /// <summary>
        /// Makes a two-column table with a row "title  value" for each name/title pair; the title
        /// labels are named by the names (so the language file sets them), the value labels by
        /// name + "Value".
        /// </summary>
        protected static TableLayoutPanel MakeTable(string[] nameTitles, out Label[] valueLabels)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            table.Name = "TableLayoutPanel_Count";
            table.ColumnCount = 2;
            table.AutoSize = true;
            valueLabels = new Label[nameTitles.Length / 2];
            for (int i = 0; i < valueLabels.Length; i++)
            {
                table.Controls.Add(MakeLabel(nameTitles[2 * i], nameTitles[2 * i + 1]), 0, i);
                valueLabels[i] = MakeLabel(nameTitles[2 * i] + "Value", "0");
                table.Controls.Add(valueLabels[i], 1, i);
            }
            return table;
        }

        /// <summary>
        /// Makes a label that sizes itself to its text.
        /// </summary>
        protected static Label MakeLabel(string name, string text)
        {
            Label label = new Label();
            label.Name = name;
            label.Text = text;
            label.AutoSize = true;
            label.Margin = new Padding(3, 5, 3, 3);
            return label;
        }

        /// <summary>
        /// Makes a link label that runs <paramref name="onClick"/> when clicked.
        /// </summary>
        protected static LinkLabel MakeLink(string name, string text, LinkLabelLinkClickedEventHandler onClick)
        {
            LinkLabel link = new LinkLabel();
            link.Name = name;
            link.Text = text;
            link.AutoSize = true;
            link.Margin = new Padding(3, 8, 20, 3);
            link.LinkClicked += onClick;
            return link;
        }
    }
}
