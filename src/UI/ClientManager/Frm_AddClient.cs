/*
 * Builds the add-player dialog in code, fills it from an earlier SearchClientsInfo, and turns the
 * inputs into a new one when OK is pressed. The radio buttons choose the search type, and
 * UpdateInputState enables only the inputs that type uses. Confirm asks MakeSearchInfo to validate
 * the IPs through ParseIP. On failure it shows a warning and keeps the dialog open; otherwise it
 * stores SearchInfo and closes with OK. _groupKeys keeps each combo index matched to its group
 * key, with "" at index 0 standing for the default group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using PlutoManager;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Add-player dialog: search by a single IP, an IP range or the whole segment, into a group.
    /// On OK, SearchInfo holds the search; an invalid IP or a range whose end is before its start
    /// (or in another segment) is refused.
    /// </summary>
    public class Frm_AddClient : Form
    {
        /// <summary>
        /// Entry i is the key of item i in comboBox_Group. The leading "" is the default group and
        /// is also the fallback key whenever no valid group is found.
        /// </summary>
        private readonly List<string> _groupKeys = new List<string> { "" };
        /// <summary>
        /// Read by Confirm for the warning texts. UpdateLanguage replaces it with a fresh table
        /// each time it runs.
        /// </summary>
        private Hashtable _langTable = new Hashtable();

        private RadioButton radioButton_SingleIP;
        private RadioButton radioButton_IPRange;
        private RadioButton radioButton_Segment;
        private TextBox textBox_BeginIP;
        private TextBox textBox_EndIP;
        private ComboBox comboBox_Group;
        private CheckBox checkBox_AutoModifyIP;

        /// <summary>
        /// The search chosen, set when the dialog ends with OK.
        /// </summary>
        public SearchClientsInfo SearchInfo { get; private set; }

        /// <summary>
        /// Builds the dialog with the groups to choose from, filled from the last search.
        /// </summary>
        public Frm_AddClient(List<string> groupNameList, SearchClientsInfo lastInfo)
        {
            Name = "Frm_AddClient";
            Text = "添加终端";
            ClientSize = new Size(340, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // The chained assignment sets all three properties to false.
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            radioButton_SingleIP = new RadioButton { Name = "radioButton_SingleIP", Text = "单个IP", Location = new Point(12, 10), AutoSize = true };
            radioButton_IPRange = new RadioButton { Name = "radioButton_IPRange", Text = "IP段", Location = new Point(120, 10), AutoSize = true };
            radioButton_Segment = new RadioButton { Name = "radioButton_Segment", Text = "整个网段", Location = new Point(220, 10), AutoSize = true };
            textBox_BeginIP = new TextBox { Name = "textBox_BeginIP", Location = new Point(120, 42), Width = 200 };
            textBox_EndIP = new TextBox { Name = "textBox_EndIP", Location = new Point(120, 72), Width = 200 };
            comboBox_Group = new ComboBox { Name = "comboBox_Group", Location = new Point(120, 102), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList, ItemHeight = 18 };
            checkBox_AutoModifyIP = new CheckBox { Name = "checkBox_AutoModifyIP", Text = "终端自动修改IP", Location = new Point(12, 136), AutoSize = true };
            // OK has no DialogResult of its own, so it does not close the dialog by itself; only a
            // successful Confirm does. Cancel closes the dialog directly with DialogResult.Cancel.
            Button okButton = new Button { Name = "button_OK", Text = "确定", Location = new Point(160, 190), Size = new Size(80, 25) };
            Button cancelButton = new Button { Name = "button_Cancel", Text = "取消", Location = new Point(245, 190), Size = new Size(80, 25), DialogResult = DialogResult.Cancel };
            okButton.Click += (s, e) => Confirm();
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // One handler serves all three radios. It runs both for the button being unchecked and
            // for the one being checked, which does no harm because UpdateInputState reads only
            // the current state.
            EventHandler typeChanged = (s, e) => UpdateInputState();
            radioButton_SingleIP.CheckedChanged += typeChanged;
            radioButton_IPRange.CheckedChanged += typeChanged;
            radioButton_Segment.CheckedChanged += typeChanged;
            Controls.AddRange(new System.Windows.Forms.Control[] { radioButton_SingleIP, radioButton_IPRange, radioButton_Segment,
                new Label { Name = "label_BeginIP", Text = "IP/起始IP:", Location = new Point(12, 45), AutoSize = true }, textBox_BeginIP,
                new Label { Name = "label_EndIP", Text = "结束IP:", Location = new Point(12, 75), AutoSize = true }, textBox_EndIP,
                new Label { Name = "label_Group", Text = "分组:", Location = new Point(12, 105), AutoSize = true }, comboBox_Group,
                checkBox_AutoModifyIP, okButton, cancelButton });

            if (groupNameList != null)
            {
                // Duplicate names, and a "" entry that is already present, are skipped, so each
                // key appears once. A null list leaves only the default group.
                foreach (string group in groupNameList)
                {
                    if (!_groupKeys.Contains(group))
                    {
                        _groupKeys.Add(group);
                    }
                }
            }
            foreach (string group in _groupKeys)
            {
                // Only the displayed text is changed here; the key itself stays "" in _groupKeys.
                comboBox_Group.Items.Add(group == "" ? StaticString.DefaultGroupName : group);
            }

            // A null lastInfo is replaced by a new SearchClientsInfo, so the form starts from that
            // type's default values.
            SearchClientsInfo info = lastInfo ?? new SearchClientsInfo();
            textBox_BeginIP.Text = info.BeginIP;
            textBox_EndIP.Text = info.EndIP;
            checkBox_AutoModifyIP.Checked = info.ClientAutoModifyIP;
            // A null key counts as the default group. IndexOf returns -1 for a group that is no
            // longer listed, and Math.Max turns that into 0, the default group.
            comboBox_Group.SelectedIndex = Math.Max(0, _groupKeys.IndexOf(info.AddClientGroupKey ?? ""));
            // Radios in one container exclude each other, so the last one set to true wins. Single
            // IP is checked when neither of the other two is, which means any other search type
            // falls back to single IP.
            radioButton_IPRange.Checked = info.CurSearchType == SearchClientsType.ByIPSection;
            radioButton_Segment.Checked = info.CurSearchType == SearchClientsType.ByEntireNetSegment;
            radioButton_SingleIP.Checked = !radioButton_IPRange.Checked && !radioButton_Segment.Checked;
            // Called directly so the enabled states match the radios even if a CheckedChanged
            // event did not fire during setup.
            UpdateInputState();
        }

        /// <summary>
        /// Sets the texts from the client management language file.
        /// </summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            _langTable = new Hashtable();
            // Fills the table with the language section named after the form's Name.
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
        }

        /// <summary>
        /// Sets the font of the dialog and its controls.
        /// </summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        private void UpdateInputState()
        {
            // Single IP enables only the begin box, range enables both boxes, and segment disables
            // both and enables only the auto-modify option.
            textBox_BeginIP.Enabled = !radioButton_Segment.Checked;
            textBox_EndIP.Enabled = radioButton_IPRange.Checked;
            checkBox_AutoModifyIP.Enabled = radioButton_Segment.Checked;
        }

        private void Confirm()
        {
            string errorKey;
            SearchClientsInfo info = MakeSearchInfo(out errorKey);
            if (info == null)
            {
                // Only two error keys exist, and any key other than "InvalidIPRange" is shown with
                // the invalid-IP text.
                string message = errorKey == "InvalidIPRange"
                    ? UpdateLanguageInfo.GetLangControlText(_langTable, errorKey, "结束IP须与起始IP在同一网段且不小于起始IP!")
                    : UpdateLanguageInfo.GetLangControlText(_langTable, errorKey, "IP地址无效!");
                CustomMessageBox.ShowTopMostCustomMessageBox(this, message, "", MessageBoxButtons.OK, MessageBoxIconType.Warning);
                // Returning here keeps the dialog open with the user's input unchanged.
                return;
            }
            SearchInfo = info;
            // Setting DialogResult on a modal form closes it, and the caller then reads
            // SearchInfo.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The search made from the inputs, or null with the language key of the reason.
        /// </summary>
        private SearchClientsInfo MakeSearchInfo(out string errorKey)
        {
            errorKey = null;
            SearchClientsInfo info = new SearchClientsInfo();
            info.BeginIP = textBox_BeginIP.Text.Trim();
            info.EndIP = textBox_EndIP.Text.Trim();
            // A SelectedIndex of -1, meaning nothing is selected, falls back to index 0, the
            // default group.
            info.AddClientGroupKey = _groupKeys[Math.Max(0, comboBox_Group.SelectedIndex)];
            info.ClientAutoModifyIP = checkBox_AutoModifyIP.Checked;
            info.CurSearchType = radioButton_Segment.Checked ? SearchClientsType.ByEntireNetSegment
                : radioButton_IPRange.Checked ? SearchClientsType.ByIPSection : SearchClientsType.BySingleIP;
            // A whole-segment search needs no IP, so the texts are kept as typed and are not
            // validated.
            if (info.CurSearchType == SearchClientsType.ByEntireNetSegment)
            {
                return info;
            }

            byte[] begin = ParseIP(info.BeginIP);
            // For a single IP, end is the same array as begin, so the range check below always
            // passes.
            byte[] end = info.CurSearchType == SearchClientsType.ByIPSection ? ParseIP(info.EndIP) : begin;
            if (begin == null || end == null)
            {
                errorKey = "InvalidIP";
                return null;
            }
            // The first three parts must match and the last must not go down. For example,
            // a.b.c.20 to a.b.c.5 is refused, a.b.c.20 to a.b.d.1 is refused, and a.b.c.20 to
            // a.b.c.20 is accepted as a one-address range.
            if (begin[0] != end[0] || begin[1] != end[1] || begin[2] != end[2] || end[3] < begin[3])
            {
                errorKey = "InvalidIPRange";
                return null;
            }
            return info;
        }

        /// <summary>
        /// The four parts of a dotted IPv4 address, or null when the text is not one.
        /// </summary>
        private static byte[] ParseIP(string ip)
        {
            // ip is never null here because it comes from Trim. An empty string splits into one
            // part and is refused.
            string[] parts = ip.Split('.');
            byte[] values = new byte[4];
            if (parts.Length != 4)
            {
                return null;
            }
            for (int i = 0; i < 4; i++)
            {
                // byte.TryParse writes straight into values. It refuses an empty part or any value
                // above 255, and it reads "010" as 10.
                if (!byte.TryParse(parts[i], out values[i]))
                {
                    return null;
                }
            }
            return values;
        }
    }
}
