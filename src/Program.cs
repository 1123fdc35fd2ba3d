/*
 * Starts the WinForms application after checking whether the firewall still needs settings for
 * this executable. If it does and the user is not an administrator, the program starts itself
 * again with the "runas" verb and ends this instance. If that start throws, as when elevation is
 * declined, it runs the main form without elevation. In every other case, including an exception
 * during the check, FormMain runs directly.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using Nova.Diagnostics;
using Nova.Systems.Firewall;

namespace PlutoManager
{
    /// <summary>
    /// 主程序
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread()]
        static void Main()
        {
            //error catched
            ExceptionHandle.InitializeUIThreadExceptionHandler();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (IsNeedAdminPrivilege())
            {
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = Application.ExecutablePath;
                    info.Verb = "runas";
                    Process.Start(info);
                    // Run has not been called yet, so Main simply returns and only the elevated
                    // copy keeps running.
                    Application.Exit();
                }
                catch (Exception)
                {
                    Application.Run(new FormMain());
                }
            }
            else
            {
                Application.Run(new FormMain());
            }
        }

        /// <summary>
        /// Returns true only when the firewall needs changes and the current user is not in the
        /// Administrators role; any exception gives false.
        /// </summary>
        static bool IsNeedAdminPrivilege()
        {
            try
            {

                if (IsNeedModifyFirewall())
                {
                    var identity = WindowsIdentity.GetCurrent();
                    var principal = new WindowsPrincipal(identity);

                    //如果是管理员，则返回
                    if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                        return false;

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 是否需要修改防火墙
        /// </summary>
        /// <returns></returns>
        static bool IsNeedModifyFirewall()
        {
            WindowsOSType osType = WindowsOSVersionGetter.GetCurrentOSVertion();
            IWindowsFirewall firewall = WindowsFirewallFactory.GetWindowsFirewallByOSType(osType);

            // With the firewall disabled nothing needs changing.
            if (firewall.IsFirewallEnabled())
            {
                string appDispNam = AppDomain.CurrentDomain.FriendlyName;
                string appBaseDir = AppDomain.CurrentDomain.BaseDirectory;
                string appFullPath = Path.Combine(appBaseDir, appDispNam);
                // All three must hold: an exception for this executable, inbound ICMP echo
                // allowed, and the exception list enabled. If any is missing, the firewall needs
                // changes.
                if (firewall.SpecificAppHasAdd2FirewallException(appDispNam, appFullPath) &&
                    firewall.IsICMPInboundEchoRequestEnabled() &&
                    firewall.IsFirewallExceptionListEnabled())

                    return false;
                else
                    return true;
            }
            return false;
        }
    }

}
