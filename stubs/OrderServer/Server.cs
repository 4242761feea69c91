// Stand-in for the order server and the OSS bucket that the pages talk to, which can't be had
// here. It keeps the bucket and the orders in memory and answers only the calls the pages make.
// Payment is a billing service and is not rebuilt: an order stays unpaid until a test's own call
// to MarkPaid.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace OrderServer
{
    public class Order
    {
        public string File, CcType, Title, Author;
        public bool Polled, Paid;
        public int Progress;
    }

    public class Server
    {
        // Fee per started 1,000 characters.
        private const int Rate = 3;

        public readonly Dictionary<string, byte[]> Bucket = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, Order> Orders = new Dictionary<string, Order>();
        private readonly HttpListener listener = new HttpListener();

        public Server(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            new Server(prefix).Start();
            Console.WriteLine("listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        public void MarkPaid(string tradeCode, int progress)
        {
            Orders[tradeCode].Paid = true;
            Orders[tradeCode].Progress = progress;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                HttpListenerRequest request = context.Request;
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
                byte[] body;
                using (MemoryStream stream = new MemoryStream())
                {
                    request.InputStream.CopyTo(stream);
                    body = stream.ToArray();
                }
                int status = 200;
                string answer;
                try
                {
                    answer = Answer(request.HttpMethod, path, body);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = e.Message;
                }
                if (answer == null)
                {
                    status = 404;
                    answer = "not found";
                }
                Console.WriteLine(request.HttpMethod + " " + path + " " + (path.StartsWith("oss/") ? body.Length + " bytes"
                    : Encoding.UTF8.GetString(body)) + " -> " + status + " " + answer);
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string method, string path, byte[] body)
        {
            if (method == "PUT" && path.StartsWith("oss/"))
            {
                Bucket[path.Substring(4)] = body;
                return "ok";
            }
            if (method != "POST")
            {
                return null;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            Order order;
            Orders.TryGetValue(form["trade_code"] ?? "", out order);
            if (path == "upload-cc-ok")
            {
                if (!Bucket.ContainsKey(form["filename"] ?? ""))
                {
                    return "论文文件不在存储中：" + form["filename"];
                }
                Orders[form["trade-code"]] = new Order { File = form["filename"], CcType = form["cctype"], Title = form["title"], Author = form["author"] };
                return "true";
            }
            if (path == "get-cc-fee-2")
            {
                if (order == null)
                {
                    return "<status>error</status><error>此订单不存在！</error>";
                }
                int words = Count(order.File, Bucket[order.File]);
                if (words == 0)
                {
                    return "<status>error</status><error>论文中没有可统计的文字！</error>";
                }
                if (!order.Polled)
                {
                    order.Polled = true;
                    return "<status>no</status>";
                }
                int fee = (words + 999) / 1000 * Rate;
                return "<status>ok</status><wordsum>" + words + "</wordsum><ccfee>" + fee + "</ccfee><showfee>" + fee + ".00元</showfee>";
            }
            if (path == "get-task-result")
            {
                return order == null ? "nocode" : order.Paid ? order.Progress.ToString() : "nopay";
            }
            return null;
        }

        // Non-blank characters of the paper's text: a .docx's text runs, any other file read as UTF-8.
        private static int Count(string name, byte[] data)
        {
            if (!name.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
            {
                return Encoding.UTF8.GetString(data).Count(c => !char.IsWhiteSpace(c));
            }
            string text;
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data)))
            using (Stream xml = zip.GetEntry("word/document.xml").Open())
            {
                XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                text = string.Concat(XDocument.Load(xml).Descendants(w + "t").Select(t => t.Value));
            }
            return text.Count(c => !char.IsWhiteSpace(c));
        }
    }
}
