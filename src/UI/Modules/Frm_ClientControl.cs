using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Client control window: the players, and the time zone and time source they are to use, set
    /// on the selected players when applied.
    /// </summary>
    public class Frm_ClientControl : Frm_ModuleBase
    {
        /// <summary>Raised with the time source and time zone the user applies.</summary>
        public event EventHandler<TimeAreaTypeChangedEventArgs> TimeAreaTypeChangedEvent;

        private ComboBox comboBox_TimeZone;
        private ComboBox comboBox_TimeSource;
        private readonly PlutoRemoteControl _remoteControl;

        /// <summary>
        /// Builds the window showing the saved time source and time zone (null zone: this machine's).
        /// </summary>
        public Frm_ClientControl(PlutoSystemManager systemManager, PlutoRemoteControl remoteControl,
            TimeSourceType timeSource, PlutoTimeZoneInfo timeZone)
            : base("Frm_ClientControl", "终端控制")
        {
            _remoteControl = remoteControl;
            remoteControl.SetSystemTimeAreaEvent += CommandAnswered;
            FormClosed += (s, e) => remoteControl.SetSystemTimeAreaEvent -= CommandAnswered;
            comboBox_TimeZone = MakeTimeZonePicker(timeZone == null ? TimeZoneInfo.Local.Id : timeZone.Id);
            comboBox_TimeSource = new ComboBox { Name = "comboBox_TimeSource", DropDownStyle = ComboBoxStyle.DropDownList, Width = 100, ItemHeight = 18 };
            UpdateItemTexts();
            comboBox_TimeSource.SelectedIndex = timeSource == TimeSourceType.Net ? 1 : 0;
            panel_Operate.Controls.Add(MakeLabel("label_TimeZone", "时区:"));
            panel_Operate.Controls.Add(comboBox_TimeZone);
            panel_Operate.Controls.Add(MakeLabel("label_TimeSource", "时间源:"));
            panel_Operate.Controls.Add(comboBox_TimeSource);
            panel_Operate.Controls.Add(MakeButton("button_Apply", "应用", (s, e) => ApplyTimeArea()));
        }

        /// <summary>Replaces the players shown (groups and sort orders are not used here).</summary>
        public void UpdateAllClientInfo(ClientSortType allSortType, List<string> groupNameList,
            IDictionary<string, ClientSortType> groupSortDic, Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            UpdateAllClientInfo(clientStatusDic);
        }

        /// <summary>The time source picker's texts (Local, Net in the order of TimeSourceType).</summary>
        protected override void UpdateItemTexts()
        {
            SetTimeSourceTexts(comboBox_TimeSource, GetText("TimeSourceLocal", "本机时间"), GetText("TimeSourceNet", "网络时间"));
        }

        /// <summary>Reports the chosen time source and zone and sets them on the selected players.</summary>
        private void ApplyTimeArea()
        {
            TimeZoneInfo zone = comboBox_TimeZone.SelectedItem as TimeZoneInfo;
            TimeSourceType source = comboBox_TimeSource.SelectedIndex == 1 ? TimeSourceType.Net : TimeSourceType.Local;
            PlutoTimeZoneInfo timeZone = zone == null ? null : new PlutoTimeZoneInfo { Id = zone.Id };
            if (TimeAreaTypeChangedEvent != null)
            {
                TimeAreaTypeChangedEvent(this, new TimeAreaTypeChangedEventArgs(source, timeZone));
            }
            if (timeZone == null)
                ShowResult(GetText("ChooseTimeZone", "请先选择时区"));
            else
                SendToSelectedClients(mac => _remoteControl.SetPlutoSystemTimeArea(mac, source, timeZone));
        }
    }
}
