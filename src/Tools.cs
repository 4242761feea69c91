/*
 * Small helpers: cutting a value out of reply text by its surrounding markers, putting a local
 * file into the OSS bucket with one HTTP PUT, the current Unix time in seconds, and a wait that
 * keeps the window responsive.
 */
using RestSharp;
using System;
using System.Configuration;
using System.IO;

namespace Dashi
{
    public static class Tools
    {
        public static string ossurl = ConfigurationManager.AppSettings["ossurl"];

        /// <summary>
        /// 取 start 与其后第一个 end 之间的文字，缺少任一则为空
        /// </summary>
        public static string GetStr(string text, string start, string end)
        {
            // Example: GetStr("<a>1</a>", "<a>", "</a>") finds from 0, moves it to 3, finds to at
            // 4 and gives "1"; an end lying before the start is never matched.
            int from = text.IndexOf(start);
            if (from < 0) return "";
            from += start.Length;
            int to = text.IndexOf(end, from);
            return to < 0 ? "" : text.Substring(from, to - from);
        }

        /// <summary>
        /// 上传文件至OSS
        /// </summary>
        public static bool ossUpload(string filename, string localPath)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(localPath);
            }
            catch (Exception)
            {
                return false;
            }
            // The file name is the request path under ossurl; an unreadable file gives false
            // before any request, otherwise only the HTTP status decides.
            RestRequest req = new RestRequest(filename, Method.PUT);
            req.AddParameter("application/octet-stream", data, ParameterType.RequestBody);
            return new RestClient(ossurl).Execute(req).IsSuccessful;
        }
    }

    public static class DateHelper
    {
        public static long UnixTimeStampUTC()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }

    public static class MyDelay
    {
        public static void delay(int ms)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until)
            {
                // DoEvents lets clicks and repaints run during the wait, so the window stays
                // responsive.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
