/*
 * A module window for time correction built on Frm_ModuleBase. It adds a mode column to the
 * inherited player list and, in panel_Operate, a mode picker with a set button followed by the
 * interval, time-zone and time-source pickers with an apply button. Setting a mode changes the
 * selected players' ClientInfo in place and raises CorrectTimeModeChangedEvent keyed by MAC. Apply
 * builds a new CorrectTimeInfo and raises CorrectTimeInfoChangedEvent. The window sends nothing
 * itself; it only raises these events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Time sync window: the interval, time zone and time source of the periodic time correction,
    /// and the correction mode of each player.
    /// </summary>
    public class Frm_SyncCorrectTime : Frm_ModuleBase
    {
        /// <summary>Raised with the correction settings the user applies.</summary>
        public event CorrectTimeInfoChangedEventHandler CorrectTimeInfoChangedEvent;
        /// <summary>Raised with the mode the user sets on the selected players, by MAC.</summary>
        public event CorrectTimeModeChangedEventHandler CorrectTimeModeChangedEvent;

        /// <summary>
        /// A mode's position in this array is its index in comboBox_Mode and in _modeTexts, so all
        /// three must keep the same order.
        /// </summary>
        private static readonly SynTimeType[] Modes = { SynTimeType.NoSyn, SynTimeType.UnSync, SynTimeType.SpecialCorrect };
        /// <summary>
        /// The interval is stored in milliseconds and shown in minutes.
        /// </summary>
        private const int MinuteMs = 60000;

        private NumericUpDown numericUpDown_Interval;
        private ComboBox comboBox_TimeZone;
        private ComboBox comboBox_TimeSource;
        private ComboBox comboBox_Mode;
        private string[] _modeTexts;

        /// <summary>Builds the window showing the given correction settings.</summary>
        public Frm_SyncCorrectTime(PlutoRemoteControl remoteControl, CorrectTimeInfo correctTimeInfo)
            : base("Frm_SyncCorrectTime", "同步校时")
        {
            CorrectTimeInfo info = correctTimeInfo ?? new CorrectTimeInfo();
            listView_Client.Columns.Add("校时方式", 120);
            numericUpDown_Interval = new NumericUpDown { Name = "numericUpDown_Interval", Minimum = 1, Maximum = 10080, Width = 70 };
            // Integer division drops part-minutes, and the result is clamped to the control's
            // range of 1 to 10080 so the Value setter cannot throw; 90000 ms shows as 1, and 0
            // also shows as 1.
            numericUpDown_Interval.Value = Math.Min(10080, Math.Max(1, info.CorrectTimeInterval / MinuteMs));
            // An empty zone name falls back to the local zone's Id.
            comboBox_TimeZone = MakeTimeZonePicker(info.TimeAreaName == "" ? TimeZoneInfo.Local.Id : info.TimeAreaName);
            comboBox_TimeSource = new ComboBox { Name = "comboBox_TimeSource", DropDownStyle = ComboBoxStyle.DropDownList, Width = 100, ItemHeight = 18 };
            comboBox_Mode = new ComboBox { Name = "comboBox_Mode", DropDownStyle = ComboBoxStyle.DropDownList, Width = 100, ItemHeight = 18 };
            // Must run before the SelectedIndex assignments below because it fills the items. The
            // mode index it saves is still -1 here, and it restores that value.
            UpdateItemTexts();
            // Index 1 is network time and index 0 is local time; any source other than Net shows
            // as local.
            comboBox_TimeSource.SelectedIndex = info.CorrectTimeSource == TimeSourceType.Net ? 1 : 0;
            // Periodic correction, index 1 in Modes, is the mode offered first.
            comboBox_Mode.SelectedIndex = 1;

            panel_Operate.Controls.Add(comboBox_Mode);
            panel_Operate.Controls.Add(MakeButton("button_SetMode", "设置校时方式", (s, e) => SetSelectedClientsMode()));
            // A flow break after the set-mode button starts the correction settings on a new row.
            panel_Operate.SetFlowBreak(panel_Operate.Controls[panel_Operate.Controls.Count - 1], true);
            panel_Operate.Controls.Add(MakeLabel("label_Interval", "校时周期(分钟):"));
            panel_Operate.Controls.Add(numericUpDown_Interval);
            panel_Operate.Controls.Add(MakeLabel("label_TimeZone", "时区:"));
            panel_Operate.Controls.Add(comboBox_TimeZone);
            panel_Operate.Controls.Add(MakeLabel("label_TimeSource", "时间源:"));
            panel_Operate.Controls.Add(comboBox_TimeSource);
            panel_Operate.Controls.Add(MakeButton("button_Apply", "应用", (s, e) => ApplyCorrectTimeInfo()));
        }

        /// <summary>Whether the window may close: it keeps nothing unapplied, so always.</summary>
        public bool IsCanCloseForm
        {
            get { return true; }
        }

        /// <summary>The texts of the pickers and of the mode column.</summary>
        protected override void UpdateItemTexts()
        {
            listView_Client.Columns[2].Text = GetText("ColumnMode", "校时方式");
            SetTimeSourceTexts(comboBox_TimeSource, GetText("TimeSourceLocal", "本机时间"), GetText("TimeSourceNet", "网络时间"));
            _modeTexts = new string[] { GetText("ModeNoSyn", "不校时"), GetText("ModeUnSync", "周期校时"), GetText("ModeSpecial", "特殊校时") };
            // Clearing the items resets the selection, so the index is saved first and restored
            // after the new texts are added.
            int index = comboBox_Mode.SelectedIndex;
            comboBox_Mode.Items.Clear();
            comboBox_Mode.Items.AddRange(_modeTexts);
            comboBox_Mode.SelectedIndex = index;
            // Refilling the list makes the mode column use the new texts.
            FillClientList();
        }

        /// <summary>Shows the player's correction mode.</summary>
        protected override void FillClientItem(ListViewItem item, ClientStatusInfo info)
        {
            // The player's type is turned into text through its position in Modes.
            item.SubItems.Add(_modeTexts[Array.IndexOf(Modes, info.ClientInfo.ClientCorrectTimeType)]);
        }

        private void SetSelectedClientsMode()
        {
            SynTimeType mode = Modes[comboBox_Mode.SelectedIndex];
            Dictionary<string, SynTimeType> modeDic = new Dictionary<string, SynTimeType>();
            foreach (ClientStatusInfo info in GetSelectedClients())
            {
                // This changes the shared ClientStatusInfo objects in place, so the FillClientList
                // call below already shows the new mode. IsCorrectTime is false only for NoSyn.
                info.ClientInfo.ClientCorrectTimeType = mode;
                info.ClientInfo.IsCorrectTime = mode != SynTimeType.NoSyn;
                // Keyed by MAC, so a player selected more than once is stored once. An empty
                // selection still raises the event, with an empty dictionary.
                modeDic[info.ClientInfo.SystemInfo.MAC] = mode;
            }
            FillClientList();
            if (CorrectTimeModeChangedEvent != null)
            {
                CorrectTimeModeChangedEvent(this, new CorrectTimeModeChangedEventArgs(modeDic));
            }
        }

        private void ApplyCorrectTimeInfo()
        {
            TimeZoneInfo zone = comboBox_TimeZone.SelectedItem as TimeZoneInfo;
            CorrectTimeInfo info = new CorrectTimeInfo();
            // Converts minutes to milliseconds, so 15 becomes 900000. The maximum, 10080 × 60000 =
            // 604800000, fits in an int.
            info.CorrectTimeInterval = (int)numericUpDown_Interval.Value * MinuteMs;
            info.CorrectTimeSource = comboBox_TimeSource.SelectedIndex == 1 ? TimeSourceType.Net : TimeSourceType.Local;
            // With no zone selected the name is "", which the constructor reads back as the local
            // zone.
            info.TimeAreaName = zone == null ? "" : zone.Id;
            if (CorrectTimeInfoChangedEvent != null)
            {
                CorrectTimeInfoChangedEvent(this, new CorrectTimeInfoChangedEventArgs(info));
            }
        }
    }
}
