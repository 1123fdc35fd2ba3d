using System.Collections;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Outcome of a command sent to a player.
    /// </summary>
    public enum NetWorkResult
    {
        /// <summary>The command succeeded.</summary>
        Successful = 0,
        /// <summary>Same as <see cref="Successful"/>.</summary>
        NoError = Successful,
        /// <summary>The command could not be sent or had no usable channel.</summary>
        ProcessException,
        /// <summary>No player with that MAC is known.</summary>
        SystemNotExist,
        /// <summary>The player cannot be reached over the channel used.</summary>
        SystemNotReachable
    }

    /// <summary>
    /// Turns players' failure causes into results and results into texts of the current language.
    /// </summary>
    public static class NetWorkResultConvert
    {
        /// <summary>Milliseconds to wait for a player's answer over TCP.</summary>
        public static int TCPTimeOut = 5000;

        /// <summary>Milliseconds to wait for a player's answer over UDP.</summary>
        public static int UDPTimeOut = 3000;

        /// <summary>Texts by result name (section "NetWorkResult" of the language file).</summary>
        public static Hashtable LangHashTable { get; set; }

        /// <summary>The result that a failure cause stands for.</summary>
        public static NetWorkResult GetNetWorkResult(OperateFailureCause cause)
        {
            switch (cause)
            {
                case OperateFailureCause.None:
                    return NetWorkResult.Successful;
                case OperateFailureCause.SystemNotExist:
                    return NetWorkResult.SystemNotExist;
                case OperateFailureCause.SystemNotReachable:
                    return NetWorkResult.SystemNotReachable;
                default:
                    return NetWorkResult.ProcessException;
            }
        }

        /// <summary>The text of a result, followed by detail.</summary>
        public static string GetNetWorkResultString(NetWorkResult result, string detail = "")
        {
            string text;
            switch (result)
            {
                case NetWorkResult.Successful:
                    text = "成功";
                    break;
                case NetWorkResult.SystemNotExist:
                    text = "终端不存在";
                    break;
                case NetWorkResult.SystemNotReachable:
                    text = "终端无法连接";
                    break;
                default:
                    text = "命令无法发送";
                    break;
            }
            return UpdateLanguageInfo.GetLangControlText(LangHashTable, result.ToString(), text) + detail;
        }
    }

    /// <summary>
    /// Texts of play results in the current language.
    /// </summary>
    public static class PlayResultConvert
    {
        /// <summary>Texts by result name (section "PlayStatus" of the language file).</summary>
        public static Hashtable LangHashTable { get; set; }
    }
}
