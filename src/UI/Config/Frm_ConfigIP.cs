using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// A player's IP settings: Read asks the player for them, Apply sends the ones entered.
    /// </summary>
    public class Frm_ConfigIP : Frm_DialogBase
    {
        private readonly CheckBox _dhcpBox;
        private readonly TextBox _ipBox;
        private readonly TextBox _maskBox;
        private readonly TextBox _gatewayBox;
        private readonly TextBox _dnsBox;

        /// <summary>Raised by Read, for <see cref="ClientInfo"/>.</summary>
        public event ReadIPParameterEventHandler ReadIPParameterEvent;

        /// <summary>Raised by Apply with the settings entered, for <see cref="ClientInfo"/>.</summary>
        public event SetIPParameterEventHandler ApplySetIPParameterEvent;

        /// <summary>Creates the dialog.</summary>
        public Frm_ConfigIP()
            : base("Frm_ConfigIP", "修改IP")
        {
            _dhcpBox = AddRow(null, null, new CheckBox { Name = "checkBox_DHCP", Text = "自动获得IP地址(DHCP)" });
            _ipBox = AddRow("label_IP", "IP地址:", new TextBox { Name = "textBox_IP" });
            _maskBox = AddRow("label_SubnetMask", "子网掩码:", new TextBox { Name = "textBox_SubnetMask" });
            _gatewayBox = AddRow("label_Gateway", "默认网关:", new TextBox { Name = "textBox_Gateway" });
            _dnsBox = AddRow("label_DNS", "DNS:", new TextBox { Name = "textBox_DNS" });
            AddSideButton("button_Read", "读取", (s, e) => ReadIPParameterEvent?.Invoke(this, new ReadIPParameterEventArgs(ClientInfo)));
            AddButtons("button_Apply", "应用", "关闭");
            _dhcpBox.CheckedChanged += (s, e) => UpdateEnabled();
        }

        /// <summary>The player whose settings are shown.</summary>
        public ClientStatusInfo ClientInfo { get; set; }

        /// <summary>Whether the player takes its address by DHCP.</summary>
        public bool IsEnableDHCP
        {
            get { return _dhcpBox.Checked; }
            set { _dhcpBox.Checked = value; UpdateEnabled(); }
        }

        /// <summary>The IP address.</summary>
        public string IP
        {
            get { return _ipBox.Text.Trim(); }
            set { _ipBox.Text = value; }
        }

        /// <summary>The subnet mask.</summary>
        public string SubnetMask
        {
            get { return _maskBox.Text.Trim(); }
            set { _maskBox.Text = value; }
        }

        /// <summary>The default gateway.</summary>
        public string Gateway
        {
            get { return _gatewayBox.Text.Trim(); }
            set { _gatewayBox.Text = value; }
        }

        /// <summary>The DNS server.</summary>
        public string DefaultDNS
        {
            get { return _dnsBox.Text.Trim(); }
            set { _dnsBox.Text = value; }
        }

        private void UpdateEnabled()
        {
            _ipBox.Enabled = _maskBox.Enabled = _gatewayBox.Enabled = _dnsBox.Enabled = !_dhcpBox.Checked;
        }

        /// <summary>
        /// Apply: without DHCP the IP and mask must be IPv4 addresses, and so must the gateway and
        /// DNS when given; then the settings are raised and the dialog stays open.
        /// </summary>
        protected override void OnOk()
        {
            ShowError("");
            if (!IsEnableDHCP && (!IsIPv4(IP) || !IsIPv4(SubnetMask)
                || (Gateway.Length > 0 && !IsIPv4(Gateway)) || (DefaultDNS.Length > 0 && !IsIPv4(DefaultDNS))))
            {
                ShowError(GetText("InvalidIP", "请输入有效的IPv4地址(如192.168.0.10)!"));
                return;
            }
            ApplySetIPParameterEvent?.Invoke(this, new SetIPParameterEventArgs(ClientInfo, IsEnableDHCP, IP, SubnetMask, Gateway, DefaultDNS));
        }

        /// <summary>True for four dot-separated numbers from 0 to 255.</summary>
        private static bool IsIPv4(string text)
        {
            string[] parts = text.Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            foreach (string part in parts)
            {
                int value;
                if (part.Length == 0 || part.Length > 3 || !int.TryParse(part, System.Globalization.NumberStyles.None, null, out value) || value > 255)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
