/*
 * Process-wide state kept in static members: the server URL, check type and uid come from the
 * config file's appSettings, the machine name and program folder from the environment, and the
 * order values are written through the set methods and read as plain fields.
 */
using System.Configuration;

namespace Dashi
{
    /// <summary>
    /// 程序共享状态
    /// </summary>
    public static class Global
    {
        public static string getzxurl { get; set; } = ConfigurationManager.AppSettings["zxurl"];
        public static string getcctype { get; set; } = ConfigurationManager.AppSettings["cctype"];
        public static string getuid { get; set; } = ConfigurationManager.AppSettings["uid"];
        public static string getjiqima { get; set; } = System.Environment.MachineName;
        /// <summary>
        /// TrimEnd drops the trailing separator that BaseDirectory carries, so callers join with a
        /// leading backslash, as Program does with \Views\desk.html.
        /// </summary>
        public static string getdir { get; set; } = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public static string trade_code, fee, wordnum, showfee, pay_from;

        public static void settrade_code(string value) { trade_code = value; }
        public static void setfee(string value) { fee = value; }
        public static void setwordnum(string value) { wordnum = value; }
        public static void setshowfee(string value) { showfee = value; }
        public static void setpay_from(string value) { pay_from = value; }
    }
}
