// Stand-in for the remote control of the player SDK (Nova.Pluto.SDK): TCP commands to connected
// players (IP settings, restart, clock, upgrade, font library, time zone, language), answered by the
// simulated players of PlutoSystemManager through events on the manager's event thread.
using System;

namespace Nova.Pluto.SDK
{
    /// <summary>
    /// Sends control commands over TCP to the players connected to a system manager.
    /// </summary>
    public class PlutoRemoteControl
    {
        /// <summary>
        /// Remote control over the players of <paramref name="systemManager"/>.
        /// </summary>
        public PlutoRemoteControl(PlutoSystemManager systemManager)
        {
            _manager = systemManager;
        }

        /// <summary>Answer to GetPlutoSystemIPConfig.</summary>
        public event GetSystemIPConfigInfoEventHandler GetSystemIPConfigEvent;
        /// <summary>Answer to SetPlutoSystemIPConfig.</summary>
        public event OperateResultEventHandler SetSystemIPConfingEvent;
        /// <summary>Answer to RestartPlutoSystem.</summary>
        public event OperateResultEventHandler RestartPlutoSystemEvent;
        /// <summary>Answer to a restart of the player software.</summary>
        public event OperateResultEventHandler RestartPlutoClientSoftwareEvent;
        /// <summary>Answer to SetSystemTimeByPeriod.</summary>
        public event OperateResultEventHandler PeriodSetSysTimeEvent;
        /// <summary>Answer to UpgradePlutoSystem.</summary>
        public event OperateResultEventHandler UpgradePlutoSystemEvent;
        /// <summary>Answer to UpdateFontLibrary.</summary>
        public event OperateResultEventHandler UpdateFontLibraryEvent;
        /// <summary>Answer to SetPlutoSystemTimeArea.</summary>
        public event OperateResultEventHandler SetSystemTimeAreaEvent;
        /// <summary>Answer to SetPlutoSystemLanguage.</summary>
        public event OperateResultEventHandler SetSystemLanguageEvent;

        /// <summary>
        /// Reads the IP settings of a connected player (GetSystemIPConfigEvent). False when the
        /// server is not started.
        /// </summary>
        public bool GetPlutoSystemIPConfig(string mac)
        {
            return _manager.Send(mac, true, "GetPlutoSystemIPConfig", (player, cause) =>
            {
                IPParameter ipParam = player == null ? null : PlutoSystemManager.CopyIP(player.IPParam);
                _manager.Post(() => GetSystemIPConfigEvent?.Invoke(this, new GetSystemIPConfigInfoArgs(player != null, cause, ipParam)));
            });
        }

        /// <summary>
        /// Sets the IP settings of a connected player (SetSystemIPConfingEvent); a later read
        /// returns them.
        /// </summary>
        public bool SetPlutoSystemIPConfig(string mac, bool enableDHCP, string ip, string subnetMask, string gateway, string dns)
        {
            IPParameter ipParam = new IPParameter { EnableDHCP = enableDHCP, IP = ip, SubnetMask = subnetMask, Gateway = gateway, DNS = dns };
            return _manager.Send(mac, true, "SetPlutoSystemIPConfig " + PlutoSystemManager.DescribeIP(ipParam), (player, cause) =>
            {
                if (player != null)
                {
                    player.IPParam = ipParam;
                    _manager.SaveState();
                }
                _manager.Post(() => SetSystemIPConfingEvent?.Invoke(this, new OperateResultArgs(player != null, cause)));
            });
        }

        /// <summary>
        /// Restarts a connected player (RestartPlutoSystemEvent): it answers, disconnects, and
        /// connects again.
        /// </summary>
        public bool RestartPlutoSystem(string mac)
        {
            return _manager.Send(mac, true, "RestartPlutoSystem", (player, cause) =>
            {
                _manager.Post(() => RestartPlutoSystemEvent?.Invoke(this, new OperateResultArgs(player != null, cause)));
                if (player != null)
                {
                    _manager.Disconnect(player);
                    _manager.Connect(player, "");
                }
            });
        }

        /// <summary>
        /// Sets the clock of a connected player (PeriodSetSysTimeEvent).
        /// </summary>
        public bool SetSystemTimeByPeriod(string mac, DateTime time, bool isPeriod)
        {
            return _manager.Send(mac, true, "SetSystemTimeByPeriod " + time.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + isPeriod, (player, cause) =>
            {
                if (player != null)
                {
                    player.Clock = time;
                }
                _manager.Post(() => PeriodSetSysTimeEvent?.Invoke(this, new OperateResultArgs(player != null, cause)));
            });
        }

        /// <summary>
        /// Sends a connected player an upgrade file of its software, or of its operating system
        /// (UpgradePlutoSystemEvent); the player keeps the file it was sent.
        /// </summary>
        public bool UpgradePlutoSystem(string mac, bool isOSUpgrade, string upgradeFile)
        {
            return _manager.SendModuleCommand(this, mac, "UpgradePlutoSystem " + (isOSUpgrade ? "OS " : "Software ") + upgradeFile, player =>
            {
                if (isOSUpgrade)
                {
                    player.OSFile = upgradeFile;
                }
                else
                {
                    player.SoftwareFile = upgradeFile;
                }
            }, () => UpgradePlutoSystemEvent);
        }

        /// <summary>
        /// Sends a connected player a font library file, which becomes its font library
        /// (UpdateFontLibraryEvent).
        /// </summary>
        public bool UpdateFontLibrary(string mac, string fontFile)
        {
            return _manager.SendModuleCommand(this, mac, "UpdateFontLibrary " + fontFile,
                player => player.FontFile = fontFile, () => UpdateFontLibraryEvent);
        }

        /// <summary>
        /// Sets the time zone and time source of a connected player (SetSystemTimeAreaEvent).
        /// </summary>
        public bool SetPlutoSystemTimeArea(string mac, TimeSourceType timeSource, PlutoTimeZoneInfo timeZone)
        {
            return _manager.SendModuleCommand(this, mac, "SetPlutoSystemTimeArea " + timeZone.Id + " " + timeSource, player =>
            {
                player.TimeZone = timeZone.Id;
                player.TimeSource = timeSource;
            }, () => SetSystemTimeAreaEvent);
        }

        /// <summary>
        /// Sets the language (culture key) of a connected player (SetSystemLanguageEvent).
        /// </summary>
        public bool SetPlutoSystemLanguage(string mac, string langKey)
        {
            return _manager.SendModuleCommand(this, mac, "SetPlutoSystemLanguage " + langKey,
                player => player.Language = langKey, () => SetSystemLanguageEvent);
        }

        private readonly PlutoSystemManager _manager;
    }
}
