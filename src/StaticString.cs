/*
 * Default display texts for group and status names, kept in writable static fields.
 */
namespace PlutoManager
{
    /// <summary>
    /// 字符串常量
    /// </summary>
    public class StaticString
    {
        public StaticString()
        {
        }

        public static string DefaultGroupName = "<默认>";
        public static string OnLineStrName = "在线";
        public static string OffLineStrName = "离线";
        public static string UDPSearchedStrName = "发现";
    }
}
