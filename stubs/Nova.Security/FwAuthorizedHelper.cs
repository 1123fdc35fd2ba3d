// Stand-in for the security library's firewall helper (FwAuthorizedHelper). Written from
// PlutoManager's calls. It changes the in-memory firewall of the Nova.Systems.Firewall stand-in.
using Nova.Systems.Firewall;

namespace Nova.Security
{
    /// <summary>Lets a program through the firewall.</summary>
    public class FwAuthorizedHelper
    {
        /// <summary>Adds the program to the firewall's exception list.</summary>
        public void FwAuthorized(string appName, string appPath)
        {
            WindowsFirewallFactory.Local.AddApp2FirewallException(appName, appPath);
        }

        /// <summary>Allows or blocks inbound ping requests.</summary>
        public void AllowInboundEchoRequest(bool allow)
        {
            WindowsFirewallFactory.Local.IcmpEchoAllowed = allow;
        }

        /// <summary>Turns the exception list off (true) or on (false).</summary>
        public void ExceptionsNotAllowed(bool notAllowed)
        {
            WindowsFirewallFactory.Local.ExceptionListEnabled = !notAllowed;
        }
    }
}
