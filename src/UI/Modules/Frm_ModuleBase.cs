using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Common part of the module windows: the players list (see Frm_ClientListBase) filling the
    /// window, with a row of operations under it that starts with Refresh; and the sending of a
    /// window's command to the selected players, each one's result shown between list and row.
    /// </summary>
    public class Frm_ModuleBase : Frm_ClientListBase
    {
        /// <summary>Raised with the selected players to refresh (connect again).</summary>
        public event OperateSelectedClientEventHandler RefreshSelectClientEvent;

        /// <summary>The row of operations under the list.</summary>
        protected FlowLayoutPanel panel_Operate;

        /// <summary>The results of the last command, one line a player (hidden until the first).</summary>
        private TextBox textBox_Result;
        /// <summary>The players the last command was for, in the list's order.</summary>
        private List<ClientStatusInfo> _sendClientList = new List<ClientStatusInfo>();
        /// <summary>The result text of each of those players, by MAC.</summary>
        private Dictionary<string, string> _sendResultDic = new Dictionary<string, string>();

        /// <summary>Builds an empty module window with the given Name (its language section) and title.</summary>
        protected Frm_ModuleBase(string name, string text) : base("名称", 200, 140)
        {
            Name = name;
            Text = text;
            ClientSize = new Size(660, 420);
            StartPosition = FormStartPosition.Manual;
            listView_Client.Dock = DockStyle.Fill;
            panel_Operate = new FlowLayoutPanel { Name = "panel_Operate", Dock = DockStyle.Bottom, AutoSize = true };
            panel_Operate.Controls.Add(MakeButton("button_Refresh", "刷新", (s, e) => RefreshSelectedClients()));
            textBox_Result = new TextBox
            {
                Name = "textBox_Result", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Bottom, Height = 80, Visible = false
            };
            Controls.Add(listView_Client);
            Controls.Add(textBox_Result);
            Controls.Add(panel_Operate);
        }

        /// <summary>Sets a player's own cells and check box after name and IP.</summary>
        protected virtual void FillClientItem(ListViewItem item, ClientStatusInfo info)
        {
        }

        /// <summary>Redraws the players list, keeping the selection.</summary>
        protected override void FillClientList()
        {
            List<string> selected = new List<string>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                selected.Add((string)item.Tag);
            }
            _isFilling = true;
            listView_Client.BeginUpdate();
            listView_Client.Items.Clear();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                ListViewItem item = MakeClientItem(listView_Client, info);
                FillClientItem(item, info);
                listView_Client.Items.Add(item);
                item.Selected = selected.Contains(info.ClientInfo.SystemInfo.MAC);
            }
            listView_Client.EndUpdate();
            _isFilling = false;
        }

        /// <summary>The players selected in the list.</summary>
        protected List<ClientStatusInfo> GetSelectedClients()
        {
            List<ClientStatusInfo> list = new List<ClientStatusInfo>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                list.Add(_clientDic[(string)item.Tag]);
            }
            return list;
        }

        /// <summary>Asks the main window to connect the selected players again.</summary>
        protected void RefreshSelectedClients()
        {
            if (RefreshSelectClientEvent != null)
            {
                RefreshSelectClientEvent(this, new OperateSelectedClientEventArgs(GetSelectedClients()));
            }
        }

        /// <summary>
        /// Sends the window's command to each selected player that is online and authorized
        /// (send: to one MAC, false when it could not be sent); the others are sent nothing. Shows
        /// each selected player's result; the answers come through CommandAnswered.
        /// </summary>
        protected void SendToSelectedClients(Func<string, bool> send)
        {
            _sendClientList = GetSelectedClients();
            _sendResultDic.Clear();
            foreach (ClientStatusInfo info in _sendClientList)
            {
                string result = GetNotSentText(info);
                if (result == null)
                {
                    result = send(info.ClientInfo.SystemInfo.MAC) ? GetText("WaitAnswer", "已发送,等待应答")
                        : GetText("SendFailed", "失败:") + NetWorkResultConvert.GetNetWorkResultString(NetWorkResult.ProcessException);
                }
                _sendResultDic[info.ClientInfo.SystemInfo.MAC] = result;
            }
            ShowSendResults();
        }

        /// <summary>Shows a player's answer to the window's command (raised on the players' event thread).</summary>
        protected void CommandAnswered(object sender, OperateResultArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new OperateResultEventHandler(CommandAnswered), sender, e);
            }
            else if (_sendResultDic.ContainsKey(e.MAC))
            {
                _sendResultDic[e.MAC] = e.Result ? GetText("SendSucceed", "成功")
                    : GetText("SendFailed", "失败:") + NetWorkResultConvert.GetNetWorkResultString(NetWorkResultConvert.GetNetWorkResult(e.FailureCause));
                ShowSendResults();
            }
        }

        /// <summary>One line a player of the last command: name, IP and result.</summary>
        private void ShowSendResults()
        {
            StringBuilder text = new StringBuilder();
            foreach (ClientStatusInfo info in _sendClientList)
            {
                text.AppendLine(DescribeClient(info) + _sendResultDic[info.ClientInfo.SystemInfo.MAC]);
            }
            ShowResult(_sendClientList.Count == 0 ? GetText("NoClientSelected", "请先选中终端") : text.ToString());
        }

        /// <summary>Shows a text in the result box.</summary>
        protected void ShowResult(string text)
        {
            textBox_Result.Text = text;
            textBox_Result.Visible = true;
        }

        /// <summary>A picker of this machine's time zones with the zone of the given id chosen.</summary>
        protected static ComboBox MakeTimeZonePicker(string zoneId)
        {
            ComboBox comboBox = new ComboBox { Name = "comboBox_TimeZone", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
            {
                comboBox.Items.Add(zone);
                if (zone.Id == zoneId)
                {
                    comboBox.SelectedItem = zone;
                }
            }
            return comboBox;
        }

        /// <summary>Sets the two items of a time source picker, keeping the choice.</summary>
        protected static void SetTimeSourceTexts(ComboBox comboBox, string localText, string netText)
        {
            int index = comboBox.SelectedIndex;
            comboBox.Items.Clear();
            comboBox.Items.Add(localText);
            comboBox.Items.Add(netText);
            comboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Adds a row of a label, a read-only file path, a browse button and a button that sends
        /// the file to the selected players (send: to one MAC, the file) under the others; returns
        /// the path box.
        /// </summary>
        protected TextBox AddFileRow(string labelName, string labelText, string path, string buttonName, EventHandler browse,
            string sendName, string sendText, Func<string, string, bool> send)
        {
            panel_Operate.SetFlowBreak(panel_Operate.Controls[panel_Operate.Controls.Count - 1], true);
            TextBox textBox = new TextBox { Name = labelName.Replace("label_", "textBox_"), Text = path, ReadOnly = true, Width = 300 };
            panel_Operate.Controls.Add(MakeLabel(labelName, labelText));
            panel_Operate.Controls.Add(textBox);
            panel_Operate.Controls.Add(MakeButton(buttonName, "...", browse));
            panel_Operate.Controls.Add(MakeButton(sendName, sendText, (s, e) =>
            {
                if (File.Exists(textBox.Text))
                    SendToSelectedClients(mac => send(mac, textBox.Text));
                else
                    ShowResult(GetText("FileNotExist", "请先选择存在的文件"));
            }));
            return textBox;
        }

        /// <summary>The file the user picks, or null when the user cancels.</summary>
        protected string BrowseFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>Makes a label with a stable name, aligned with the buttons of the row.</summary>
        protected static Label MakeLabel(string name, string text)
        {
            return new Label { Name = name, Text = text, AutoSize = true, Margin = new Padding(6, 8, 0, 0) };
        }
    }
}
