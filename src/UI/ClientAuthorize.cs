using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Decides whether a player may be used with this manager.
    /// </summary>
    public static class ClientAuthorize
    {
        /// <summary>
        /// True when the player's connect key matches the authorization password.
        /// </summary>
        public static bool DetectClientIsAuthorize(PlutoSystemInfo systemInfo, AuthorizeInfo authorizeInfo)
        {
            return systemInfo != null && DetectClientIsAuthorize(systemInfo.ConnectKey, authorizeInfo);
        }

        /// <summary>
        /// True when connectKey equals the password of authorizeInfo (a missing key or password
        /// counts as empty); false when no authorization info was read.
        /// </summary>
        public static bool DetectClientIsAuthorize(string connectKey, AuthorizeInfo authorizeInfo)
        {
            if (authorizeInfo == null || !authorizeInfo.IsGetInfoSucceed)
            {
                return false;
            }
            return string.Equals(connectKey ?? "", authorizeInfo.Password ?? "", System.StringComparison.Ordinal);
        }
    }
}
