/*
 * xUnit builds a new PageTests per test, so each gets a fresh browser stub and its own server on a
 * free port, with Global's URLs, check type and uid reset; parallel runs are off because these are
 * static.
 */
using Dashi.Pages;
using DSkin.Forms;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dashi.Tests
{
    public partial class PageTests : IDisposable
    {
        private readonly MiniBlinkBrowser browser = new MiniBlinkBrowser();
        /// <summary>
        /// The folder Program.Main creates; its file count shows whether an order file was written.
        /// </summary>
        private readonly string orders = Path.Combine(Global.getdir, "论文查重订单");
        private readonly OrderServer.Server server;

        public PageTests()
        {
            string url;
            server = Start(out url);
            Global.getzxurl = url;
            // oss/ is the only path the server accepts for PUT.
            Tools.ossurl = url + "oss/";
            Directory.CreateDirectory(orders);
            Global.getcctype = "cnki-qk";
            Global.getuid = "10001";
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>Starts a stand-in server on a free loopback port.</summary>
        private static OrderServer.Server Start(out string url)
        {
            // Port 0 lets the system pick a free loopback port, which is read and released for
            // HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            OrderServer.Server server = new OrderServer.Server(url);
            server.Start();
            return server;
        }

        private T Bind<T>(T page) where T : DSkin.DirectUI.MiniBlinkPage
        {
            browser.Bind(page);
            return page;
        }

        [Fact]
        public void HometodoGoesToTheViewOfItsType()
        {
            desk page = Bind(new desk());
            // With the current directory moved, a view found only by a relative path would not
            // give the expected URL.
            Environment.CurrentDirectory = Path.GetTempPath();
            page.hometodo("check");
            string url = "file:///" + (Global.getdir + "/Views/check.html").Replace("\\", "/");
            Assert.Equal("tourl('" + url + "')", browser.Scripts[0]);
            Assert.True(File.Exists(url.Substring("file:///".Length)));

            page.hometodo("nosuch");
            Assert.Equal("tourl('file:///" + Global.getdir.Replace("\\", "/") + "')", browser.Scripts[1]);
        }

        [Fact]
        public void HomegetnameNamesTheCheckType()
        {
            ccupload page = Bind(new ccupload());
            page.homegetname();
            Assert.Equal("知网期刊 论文检测", browser.Html["#cctitle"]);

            // An unknown type is expected to leave the name empty, giving just the space and 论文检测.
            Global.getcctype = "nosuch";
            page.homegetname();
            Assert.Equal(" 论文检测", browser.Html["#cctitle"]);
        }

        [Fact]
        public void HomeselectShowsTheChosenPaperAndClearsOnCancel()
        {
            ccupload page = Bind(new ccupload());
            string paper = Path.GetTempFileName() + ".docx";
            // The open dialog accepts only an existing file; the content does not matter.
            File.WriteAllText(paper, "");
            using (new User { Choose = form => User.ChooseFile(form, paper) })
            {
                page.homeselect();
            }
            Assert.Equal(paper, browser.Html["#editcontent"]);

            // The default User closes the dialog, cancelling it.
            using (new User())
            {
                page.homeselect();
            }
            Assert.Equal("", browser.Html["#editcontent"]);
        }

        [Theory]
        [InlineData("M", "Zhang San", "/tmp/paper.docx", "论文标题不能为空！")]
        [InlineData("123456789012345678901234567890", "Zhang San", "/tmp/paper.docx", "论文标题不能超过30字！")]
        [InlineData("My paper", "Z", "/tmp/paper.docx", "论文作者不能为空！")]
        [InlineData("My paper", "Zhang San", "", "请首先选择需要检测的论文文档！")]
        public void CheckRejectsInputBeforeAnyOrder(string title, string author, string content, string message)
        {
            ccupload page = Bind(new ccupload());
            // An unchanged count shows no order file is written for rejected input.
            int files = Directory.GetFiles(orders).Length;
            using (User user = new User())
            {
                page.check(title, author, content);
                Assert.Equal(new[] { message }, user.Messages);
                Assert.DoesNotContain("WaitForm", user.FormsSeen);
            }
            Assert.Equal(files, Directory.GetFiles(orders).Length);
        }
    }
}
