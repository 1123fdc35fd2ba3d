// Stand-in for the system library's Windows firewall access (IWindowsFirewall,
// WindowsFirewallFactory, WindowsOSType, WindowsOSVersionGetter). Written from PlutoManager's
// calls. There is no Windows firewall here: the firewall reports itself off and keeps the
// settings it is given in memory, so Program.Main starts without asking for elevation.
using System;
using System.Collections.Generic;

namespace Nova.Systems.Firewall
{
    /// <summary>The Windows version a firewall belongs to.</summary>
    public enum WindowsOSType
    {
        /// <summary>Not Windows, or a version not known here.</summary>
        Unknown,
        WindowsXP,
        WindowsVista,
        Windows7,
        Windows8,
        Windows10
    }

    /// <summary>Tells which Windows this is.</summary>
    public static class WindowsOSVersionGetter
    {
        /// <summary>The version of the running Windows; Unknown on other systems.</summary>
        public static WindowsOSType GetCurrentOSVertion()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT)
            {
                return WindowsOSType.Unknown;
            }
            Version v = os.Version;
            if (v.Major >= 10) return WindowsOSType.Windows10;
            if (v.Major == 6 && v.Minor >= 2) return WindowsOSType.Windows8;
            if (v.Major == 6 && v.Minor == 1) return WindowsOSType.Windows7;
            if (v.Major == 6) return WindowsOSType.WindowsVista;
            return v.Major == 5 ? WindowsOSType.WindowsXP : WindowsOSType.Unknown;
        }
    }

    /// <summary>The settings of a firewall that PlutoManager reads and changes.</summary>
    public interface IWindowsFirewall
    {
        /// <summary>Whether the firewall is on.</summary>
        bool IsFirewallEnabled();
        /// <summary>Whether the program is in the exception list.</summary>
        bool SpecificAppHasAdd2FirewallException(string appName, string appPath);
        /// <summary>Adds the program to the exception list.</summary>
        void AddApp2FirewallException(string appName, string appPath);
        /// <summary>Whether inbound ping requests are allowed.</summary>
        bool IsICMPInboundEchoRequestEnabled();
        /// <summary>Allows inbound ping requests.</summary>
        void EnableICMPInboundEchoRequest();
        /// <summary>Whether the exception list is in use.</summary>
        bool IsFirewallExceptionListEnabled();
        /// <summary>Puts the exception list in use.</summary>
        void EnableFirewallExceptionList();
        /// <summary>Whether the firewall tells the user when it blocks a program.</summary>
        bool IsFirewallNotificationEnabled();
        /// <summary>Makes the firewall tell the user when it blocks a program.</summary>
        void EnableFirewallNotification();
    }

    /// <summary>Gives the firewall of a Windows version.</summary>
    public static class WindowsFirewallFactory
    {
        private static readonly LocalFirewall Firewall = new LocalFirewall();

        /// <summary>The firewall of this machine (one for every version here).</summary>
        public static IWindowsFirewall GetWindowsFirewallByOSType(WindowsOSType osType)
        {
            return Firewall;
        }

        internal static LocalFirewall Local
        {
            get { return Firewall; }
        }
    }

    /// <summary>A firewall that is off and holds its settings in memory.</summary>
    internal class LocalFirewall : IWindowsFirewall
    {
        private readonly HashSet<string> _exceptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal bool IcmpEchoAllowed;
        internal bool ExceptionListEnabled;
        private bool _notificationEnabled;

        public bool IsFirewallEnabled() { return false; }
        public bool SpecificAppHasAdd2FirewallException(string appName, string appPath) { return _exceptions.Contains(appPath); }
        public void AddApp2FirewallException(string appName, string appPath) { _exceptions.Add(appPath); }
        public bool IsICMPInboundEchoRequestEnabled() { return IcmpEchoAllowed; }
        public void EnableICMPInboundEchoRequest() { IcmpEchoAllowed = true; }
        public bool IsFirewallExceptionListEnabled() { return ExceptionListEnabled; }
        public void EnableFirewallExceptionList() { ExceptionListEnabled = true; }
        public bool IsFirewallNotificationEnabled() { return _notificationEnabled; }
        public void EnableFirewallNotification() { _notificationEnabled = true; }
    }
}
