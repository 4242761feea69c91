/*
 * Order-flow tests against the in-memory server from PageTests: each builds a one-run .docx, runs
 * ccupload.check through Check, and asserts on Global's static values, the server's bucket and
 * orders, and the messages and scripts recorded.
 */
using Dashi.Pages;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Dashi.Tests
{
    public partial class PageTests
    {
        /// <summary>A .docx whose one text run is text.</summary>
        private static string Paper(string text)
        {
            string path = Path.GetTempFileName() + ".docx";
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            using (StreamWriter xml = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
            {
                xml.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">"
                    + "<w:body><w:p><w:r><w:t>" + text + "</w:t></w:r></w:p></w:body></w:document>");
            }
            return path;
        }

        private User Check(string paper)
        {
            ccupload page = Bind(new ccupload());
            // check runs synchronously, and the User's timer closes each box inside the modal
            // loops it opens; after disposal the recorded Messages stay readable.
            using (User user = new User())
            {
                page.check("My paper", "Zhang San", paper);
                return user;
            }
        }

        [Fact]
        public void CheckUploadsThePaperAndGetsTheFee()
        {
            string paper = Paper("论文 正文 abc");
            User user = Check(paper);

            string trade = Global.trade_code;
            Assert.StartsWith("10001-", trade);
            Assert.Equal(File.ReadAllBytes(paper), server.Bucket[trade + ".docx"]);
            Assert.Equal("My paper", server.Orders[trade].Title);
            Assert.Contains(Directory.GetFiles(orders), file => File.ReadAllText(file).Trim() == trade);
            // Seven non-blank characters make one started thousand: (7 + 999) / 1000 = 1, times 3
            // gives fee 3, shown as 3.00元.
            Assert.Equal(new[] { "3", "7", "3.00元", "cc-pay" }, new[] { Global.fee, Global.wordnum, Global.showfee, Global.pay_from });
            Assert.Equal(new[] { "论文上传成功\n\r\n\r请支付修改费用后开始检测" }, user.Messages);
            Assert.Contains("WaitForm", user.FormsSeen);
            Assert.Equal(new[] { "gotopay()" }, browser.Scripts);
        }

        [Fact]
        public void CheckShowsWhyNoFeeCameBack()
        {
            Assert.Equal(new[] { "论文中没有可统计的文字！" }, Check(Paper("  ")).Messages);
            Assert.Empty(browser.Scripts);

            // A PUT outside oss/ gets a 404, so check stops at the OSS step.
            Tools.ossurl = Global.getzxurl + "nobucket/";
            Assert.Equal(new[] { "OSS上传论文失败！" }, Check(Paper("abc")).Messages);

            // Order codes count seconds: another uid keeps this paper's name apart from the first one's.
            Global.getuid = "10002";
            // The second server takes the upload, so the main server's upload-cc-ok finds no such
            // file.
            string url;
            OrderServer.Server bucket = Start(out url);
            Tools.ossurl = url + "oss/";
            string message = Check(Paper("abc")).Messages.Single();
            bucket.Stop();
            Assert.StartsWith("上传论文信息失败！ --论文文件不在存储中：", message);
            Assert.Single(server.Orders);
        }

        [Fact]
        public void CcfindShowsTheRevisionProgress()
        {
            Check(Paper("abc"));
            string trade = Global.trade_code;
            ddcxzp page = Bind(new ddcxzp());
            User user = new User();
            page.ccfind(" a\r\n\t ");
            page.ccfind("nosuchorder");
            // Surrounding whitespace is expected to be trimmed, since this gives nopay and not
            // nocode.
            page.ccfind(" " + trade + "\n");
            server.MarkPaid(trade, 3);
            page.ccfind(trade);
            Global.settrade_code("");
            // With the code cleared, ccfind is expected to set it again and invoke tozpxg()
            // instead of showing a message.
            server.MarkPaid(trade, 120);
            page.ccfind(trade);
            // A POST to an unknown path gets a 404, expected as the query failure.
            Global.getzxurl += "nosuch/";
            page.ccfind(trade);
            user.Dispose();

            Assert.Equal(new[] { "论文文字内容过短，请重新输入后提交！", "此订单不存在！", "此订单尚未付款！", "论文修改已完成 5% 请稍后重试！", "查询修改进度失败！" }, user.Messages);
            Assert.Equal(trade, Global.trade_code);
            Assert.Equal(new[] { "gotopay()", "tozpxg()" }, browser.Scripts);
        }
    }
}
