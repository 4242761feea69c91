/*
 * Backs a MiniBlink page whose public methods can be called from its JavaScript to submit a
 * document for checking. homeselect lets the user pick a Word file and writes the path into
 * #editcontent. homegetname turns the type code in Global.getcctype into the heading shown in
 * #cctitle. check validates the form, builds an order code from Global.getuid and
 * DateHelper.UnixTimeStampUTC, uploads the file with Tools.ossUpload and saves the order code to a
 * local text file. It then tells the server about the upload and polls it for the word count and
 * fee, which it stores in Global before calling the page's gotopay() script.
 */
using DSkin.DirectUI;
using DSkin.Forms;
using RestSharp;
using System;
using System.IO;
using System.Windows.Forms;

namespace Dashi.Pages
{
    public class ccupload : MiniBlinkPage
    {
        /// <summary>
        /// If the dialog is cancelled, SelectPath returns an empty string, so #editcontent is set
        /// to empty content.
        /// </summary>
        [JSFunction]
        public void homeselect()
        {
            string path = SelectPath();

            JQuery("#editcontent").Html(path);
        }

        /// <summary>
        /// 选择论文
        /// </summary>
        /// <returns></returns>
        private string SelectPath()
        {
            // Stays empty unless the user confirms a file, so a cancelled dialog gives an empty
            // string (doubling backslashes on it changes nothing).
            string path = "";
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "选择需要检测的论文";
            openFileDialog.InitialDirectory = "c:\\";

            openFileDialog.Filter = "word文档(*.doc,*.docx)|*.doc;*.docx";//文件类型

            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing elsewhere does not change where later relative paths resolve.
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                path = System.IO.Path.GetFullPath(openFileDialog.FileName); //如果need 文件名 去GetFileName，不需要路径
            }
            // Every backslash is doubled, e.g. C:\d\a.docx becomes C:\\d\\a.docx; this escaped
            // form is what homeselect places in the page.
            path = path.Replace("\\", "\\\\");
            return path;
        }

        [JSFunction]
        public void homegetname()
        {
            string name = "";
            // Each comparison uses string.Equals, which is exact and case-sensitive, so
            // "CheckPass" would not match "checkpass"; a null type would throw at the first
            // Equals.
            string type = Global.getcctype;
            if (type.Equals("cnki-qk"))
            {
                name = "知网期刊";
            }
            else if (type.Equals("cnki-vip"))
            {
                name = "知网VIP/TMLC2";
            }
            else if (type.Equals("cnki-plmc"))
            {
                name = "知网PMLC";
            }
            else if (type.Equals("cnki-xfj"))
            {
                name = "知网分解";
            }
            else if (type.Equals("cnki-dfj"))
            {
                name = "知网大分解";
            }
            else if (type.Equals("paperpass"))
            {
                name = "PaperPass";
            }
            else if (type.Equals("vip"))
            {
                name = "维普";
            }
            else if (type.Equals("gocheck"))
            {
                name = "GoCheck";
            }
            else if (type.Equals("paperyy"))
            {
                name = "PperYY";
            }
            else if (type.Equals("paperright"))
            {
                name = "PaperRight-Vip";
            }
            else if (type.Equals("turnitin-gj"))
            {
                name = "Turnitin国际版";
            }
            else if (type.Equals("turnitin-uk"))
            {
                name = "TurnitinUK版";
            }
            else if (type.Equals("wanfang-benke"))
            {
                name = "万方数据2.0-本科版";
            }
            else if (type.Equals("wanfang-shuobo"))
            {
                name = "万方数据2.0-硕博版";
            }
            else if (type.Equals("checkpass"))
            {
                name = "CheckPass";
            }
            else if (type.Equals("paperaa"))
            {
                name = "PaperAA";
            }
            else if (type.Equals("papersee"))
            {
                name = "PaperSee";
            }
            else
            {
                name = "";
            }
            // The suffix is added in every case, so an unmatched type gives a heading of just "
            // 论文检测" with a leading space.
            name += " 论文检测";
            JQuery("#cctitle").Html(name);
        }

        [JSFunction]
        public void check(String title, String author, String content)
        {
            // The checks run in this order, and the first failure shows a message and returns
            // before the wait form appears or anything is uploaded; a title passes only with 2 to
            // 29 characters.
            if (title.Length < 2)
            {
                System.Windows.Forms.MessageBox.Show("论文标题不能为空！", "提示：");
                return;
            }
            if (title.Length > 29)
            {
                System.Windows.Forms.MessageBox.Show("论文标题不能超过30字！", "提示：");
                return;
            }
            if (author.Length < 2)
            {
                System.Windows.Forms.MessageBox.Show("论文作者不能为空！", "提示：");
                return;
            }
            // content is the file path the page passes in, so an empty value means no document was
            // chosen.
            if (content.Length < 1)
            {
                System.Windows.Forms.MessageBox.Show("请首先选择需要检测的论文文档！", "提示：");
                return;
            }

            WaitForm wf = new WaitForm();
            wf.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            wf.Show();


            System.Console.WriteLine("标题：" + title);
            String cccode = "";//订单号
            String ccfile = "";//上传文件路径


            //生成订单号
            cccode = Global.getuid + "-" + DateHelper.UnixTimeStampUTC().ToString();
            // The order code is stored globally before the upload, so it is already set even if
            // the upload later fails.
            Global.settrade_code(cccode);



            //上传OSS
            string extension = content.Substring(content.LastIndexOf(".") + 1, content.Length - content.LastIndexOf(".") - 1);//拓展名
            // For example, order code u7-1000 and extension docx give the uploaded name
            // "u7-1000.docx".
            string filename = cccode + "." + extension;//文件名
            System.Console.WriteLine(filename);
            ccfile = content;//待处理文件
            System.Console.WriteLine(ccfile);
            bool ok = Tools.ossUpload(filename, ccfile);
            // Hours, minutes and seconds are not zero-padded, and ToLongDateString follows the
            // current culture, so the file name's format depends on machine settings.
            string timestr = System.DateTime.Now.ToLongDateString() + System.DateTime.Now.Hour.ToString() + "时" + System.DateTime.Now.Minute.ToString() + "分" + System.DateTime.Now.Second.ToString() + "秒";
            string fname = Global.getcctype + "_" + timestr + ".txt";
            // The order file goes under Global.getdir in the 论文查重订单 folder; StreamWriter throws if
            // that folder does not exist.
            ccfile = Global.getdir + "\\论文查重订单\\" + fname;

            // Passing false overwrites any existing file of the same name, and this record is
            // written whether or not the upload succeeded.
            System.IO.StreamWriter orderwriter = new System.IO.StreamWriter(ccfile, false);//保存订单号至本地
            orderwriter.WriteLine(cccode);//写入订单号
            orderwriter.Close();//关闭
            //文件保存结束
            if (ok)//成功以后
            {
                String result = "false";
                RestClient client = new RestClient(Global.getzxurl);
                RestRequest request = new RestRequest("upload-cc-ok", Method.POST);
                // "type" is always sent as "cnki", whatever the check type is; the actual type
                // goes in "cctype".
                request.AddParameter("type", "cnki");
                request.AddParameter("cctype", Global.getcctype);
                request.AddParameter("jiqima", Global.getjiqima);
                request.AddParameter("trade-code", cccode);
                request.AddParameter("filename", filename);
                request.AddParameter("title", title);
                request.AddParameter("author", author);
                request.AddParameter("end", "yes");
                IRestResponse response = client.Execute(request);
                result = response.Content;
                System.Console.Write("返回内容_upload-cc-ok：" + result);
                // Only a body of exactly "true" counts as success; any other text, including an
                // empty body from a failed request, goes to the else branch and is shown in the
                // message.
                if (result.Equals("true"))//通知成功
                {
                    int tries = 0;
                    // Only the "no" status waits 2000 ms and loops again, so at most 1000 polls
                    // are made (about 33 minutes of delays); every other status breaks out, and
                    // running out of polls ends with no message.
                    for (int i = 1; i <= 1000; i++)//循环一千次
                    {

                        //获取论文字数 start
                        {
                            RestClient feeclient = new RestClient(Global.getzxurl);
                            RestRequest feerequest = new RestRequest("get-cc-fee-2", Method.POST);
                            feerequest.AddParameter("jiqima", Global.getjiqima);
                            feerequest.AddParameter("ccid", cccode);
                            feerequest.AddParameter("cctype", Global.getcctype);
                            feerequest.AddParameter("trade_code", cccode);
                            feerequest.AddParameter("end", "yes");

                            IRestResponse feeresponse = feeclient.Execute(feerequest);
                            result = feeresponse.Content;
                            System.Console.WriteLine("response_wordsum.Content：" + result);

                            // Status and error text are pulled from tag-delimited fields of the
                            // response with Tools.GetStr.
                            String status = Tools.GetStr(result, "<status>", "</status>");
                            String errorstr = Tools.GetStr(result, "<error>", "</error>");

                            // On "error" the wait form is left open here and is closed by the
                            // final Close after the loop.
                            if (status.Equals("error"))
                            {
                                System.Windows.Forms.MessageBox.Show(errorstr, "提示：");
                                break;
                            }
                            else if (status.Equals("no"))
                            {
                                //字数统计中
                                MyDelay.delay(2000);
                            }
                            else if (status.Equals("ok"))
                            {
                                String wordsum = Tools.GetStr(result, "<wordsum>", "</wordsum>");
                                string ccfee = Tools.GetStr(result, "<ccfee>", "</ccfee>");
                                string showfee = Tools.GetStr(result, "<showfee>", "</showfee>");

                                // The fee, word count, display fee and payment source are stored
                                // globally before gotopay() runs, so they are already set when the
                                // page switches to payment.
                                Global.setfee(ccfee);
                                Global.setwordnum(wordsum);
                                Global.setshowfee(showfee);
                                Global.setpay_from("cc-pay");
                                wf.Close();
                                System.Windows.Forms.MessageBox.Show("论文上传成功\n\r\n\r请支付修改费用后开始检测", "提示：");
                                //成功跳转支付界面
                                InvokeJS("gotopay()");
                                break;
                            }
                            else//未知结果退出
                            {
                                wf.Close();
                                // tries is never incremented here, so this message always ends
                                // with 0.
                                System.Windows.Forms.MessageBox.Show("获取论文字数失败！\n\r\n\r" + tries, "提示：");
                                break;
                            }

                        }
                        //获取论文字数 end
                    }
                }
                else//通知失败 
                {
                    wf.Close();
                    System.Windows.Forms.MessageBox.Show("上传论文信息失败！ --" + result);
                }

            }
            else
            {
                wf.Close();
                System.Windows.Forms.MessageBox.Show("OSS上传论文失败！");
            }
            // Runs on every path that reaches the end, including loop exits that did not close the
            // form themselves.
            wf.Close();
        }
    }
}
