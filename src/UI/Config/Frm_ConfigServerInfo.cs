using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Picks the IP of this machine the server uses and its command and file ports.
    /// </summary>
    public class Frm_ConfigServerInfo : Frm_DialogBase
    {
        private readonly ComboBox _ipBox;
        private readonly NumericUpDown _cmdPortBox;
        private readonly NumericUpDown _filePortBox;

        /// <summary>Creates the dialog over the IPs of this machine, showing the current choice.</summary>
        public Frm_ConfigServerInfo(List<ServerParameter> ipParaList, string curIP, int cmdPort, int filePort)
            : base("Frm_ConfigServerInfo", "服务器配置")
        {
            _ipBox = AddRow("label_ServerIP", "服务器IP:", new ComboBox { Name = "comboBox_ServerIP", DropDownStyle = ComboBoxStyle.DropDownList });
            _cmdPortBox = AddRow("label_CmdPort", "命令端口:", NewPortBox("numericUpDown_CmdPort", cmdPort));
            _filePortBox = AddRow("label_FilePort", "文件端口:", NewPortBox("numericUpDown_FilePort", filePort));
            AddButtons("button_OK", "确定", "取消");
            if (ipParaList != null)
            {
                foreach (ServerParameter para in ipParaList)
                {
                    _ipBox.Items.Add(para.ServerIP);
                }
            }
            _ipBox.SelectedIndex = _ipBox.Items.IndexOf(curIP);
            if (_ipBox.SelectedIndex < 0 && _ipBox.Items.Count > 0)
            {
                _ipBox.SelectedIndex = 0;
            }
        }

        /// <summary>The chosen server IP.</summary>
        public string CurSeletedIP
        {
            get { return (string)_ipBox.SelectedItem; }
        }

        /// <summary>The chosen command port (1 to 65535).</summary>
        public int CurCmdPort
        {
            get { return (int)_cmdPortBox.Value; }
        }

        /// <summary>The chosen file port (1 to 65535).</summary>
        public int CurFilePort
        {
            get { return (int)_filePortBox.Value; }
        }

        private static NumericUpDown NewPortBox(string name, int port)
        {
            NumericUpDown box = new NumericUpDown { Name = name, Minimum = 1, Maximum = 65535, DecimalPlaces = 0 };
            box.Value = System.Math.Min(65535, System.Math.Max(1, port));
            return box;
        }

        /// <summary>Refuses to close without an IP.</summary>
        protected override bool Accept()
        {
            if (CurSeletedIP == null)
            {
                ShowError(GetText("ChooseServerIP", "请选择本机的一个IP!"));
                return false;
            }
            return true;
        }
    }
}
