using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Common part of the module windows: the players list (see Frm_ClientListBase) filling the
    /// window, with a row of operations under it that starts with Refresh.
    /// </summary>
    public class Frm_ModuleBase : Frm_ClientListBase
    {
        /// <summary>Raised with the selected players to refresh (connect again).</summary>
        public event OperateSelectedClientEventHandler RefreshSelectClientEvent;

        /// <summary>The row of operations under the list.</summary>
        protected FlowLayoutPanel panel_Operate;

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
            Controls.Add(listView_Client);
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
        /// Adds a row of a label, a read-only file path and a browse button under the others;
        /// returns the path box.
        /// </summary>
        protected TextBox AddFileRow(string labelName, string labelText, string path, string buttonName, EventHandler browse)
        {
            panel_Operate.SetFlowBreak(panel_Operate.Controls[panel_Operate.Controls.Count - 1], true);
            TextBox textBox = new TextBox { Name = labelName.Replace("label_", "textBox_"), Text = path, ReadOnly = true, Width = 300 };
            panel_Operate.Controls.Add(MakeLabel(labelName, labelText));
            panel_Operate.Controls.Add(textBox);
            panel_Operate.Controls.Add(MakeButton(buttonName, "...", browse));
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
