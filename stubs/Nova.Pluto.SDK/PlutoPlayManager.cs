// Stand-in for the play manager of the player SDK (Nova.Pluto.SDK): sends playlist files to the
// simulated players of PlutoSystemManager, and tells them whether to play in sync.
//
// Use (for the playlist windows):
//   OperateFailureCause cause;
//   bool sent = playManager.SendPlayFile(macOrIp, playFilePath, out cause);
// SendPlayFile is synchronous. It returns true when the player (found by MAC or IP, connected over
// TCP) has received the file; it then keeps it as its last playlist (GetReceivedPlayFile gives the
// player's copy). Otherwise it returns false with the cause: SystemNotExist (no such player) or
// SystemNotReachable (UDP-only or not connected), or None when the server is not started.
using System.IO;

namespace Nova.Pluto.SDK
{
    /// <summary>
    /// Sends playlists to the players of a system manager.
    /// </summary>
    public class PlutoPlayManager
    {
        /// <summary>
        /// Play manager over the players of <paramref name="systemManager"/>.
        /// </summary>
        public PlutoPlayManager(PlutoSystemManager systemManager)
        {
            _manager = systemManager;
        }

        /// <summary>Time allowed per MB of a file transfer, in ms.</summary>
        public int GetFileTimeOutPerM { get; set; }

        /// <summary>
        /// Sends a playlist file to the player with this MAC or IP. True when the player received
        /// it and keeps it as its last playlist; false with the failure cause otherwise.
        /// </summary>
        public bool SendPlayFile(string macOrIp, string filePath, out OperateFailureCause failureCause)
        {
            bool received = false;
            OperateFailureCause result = OperateFailureCause.None;
            _manager.Send(macOrIp, true, "SendPlayFile " + filePath, (player, cause) =>
            {
                result = cause;
                if (player == null)
                {
                    return;
                }
                string folder = Path.Combine(Path.GetTempPath(), "PlutoPlayers", player.Info.MAC.Replace(':', '-'));
                Directory.CreateDirectory(folder);
                string copy = Path.Combine(folder, filePath.Substring(filePath.LastIndexOfAny(new[] { '/', '\\' }) + 1));
                File.Copy(filePath, copy, true);
                if (player.PlayFile != null && player.PlayFile != copy)
                {
                    File.Delete(player.PlayFile);
                }
                player.PlayFile = copy;
                received = true;
            });
            failureCause = result;
            return received;
        }

        /// <summary>Answer to SetSyncPlay.</summary>
        public event OperateResultEventHandler SetSyncPlayEvent;

        /// <summary>
        /// Tells a connected player whether to play in sync with the others (SetSyncPlayEvent).
        /// False when the server is not started.
        /// </summary>
        public bool SetSyncPlay(string mac, bool isSyncPlay)
        {
            return _manager.SendModuleCommand(this, mac, "SetSyncPlay " + isSyncPlay,
                player => player.IsSyncPlay = isSyncPlay, () => SetSyncPlayEvent);
        }

        /// <summary>
        /// The player's copy of the last playlist it received, or null.
        /// </summary>
        public string GetReceivedPlayFile(string macOrIp)
        {
            PlutoSystemManager.Player player = _manager.Find(macOrIp);
            return player == null ? null : player.PlayFile;
        }

        private readonly PlutoSystemManager _manager;
    }
}
