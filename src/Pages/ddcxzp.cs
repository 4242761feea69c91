/*
 * Looks up a revision order by code and either opens the revision page or explains why it cannot.
 * ccfind cleans the entered code and asks getxgprogress for a progress number, which it gets by
 * posting the code to the server's get-task-result endpoint and mapping the reply text to a
 * number; ccfind then acts on that number.
 */
using DSkin.DirectUI;
using DSkin.Forms;
using RestSharp;
using System;

namespace Dashi.Pages
{
    /// <summary>
    /// 订单修改论文
    /// </summary>
    public class ddcxzp : MiniBlinkPage
    {
        [JSFunction]
        public void ccfind(String bill)
        {
            WaitForm wf = new WaitForm();
            wf.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            wf.Show();

            // Removes every newline, space, tab and carriage return, e.g. " AB 12\n" becomes
            // "AB12"; codes of 2 characters or fewer are rejected.
            bill = bill.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
            System.Console.WriteLine("单号：" + bill);
            if (bill.Length > 2)//输入正常
            {
                //获取修改进度
                int bi = getxgprogress(bill);
                // Only 100 opens the revision page. 0 means the order is unknown, 1 means it is
                // unpaid, -1 means no progress came back, and any value from 5 to 99 is shown as a
                // percentage.
                if (bi == 100)
                {
                    // The code is saved globally before tozpxg() runs, and on this branch the wait
                    // form stays open until the final Close.
                    Global.settrade_code(bill);
                    InvokeJS("tozpxg()");
                }
                else
                {
                    wf.Close();
                    if (bi == 0)//订单不存在
                    {
                        System.Windows.Forms.MessageBox.Show("此订单不存在！", "提示：");
                    }
                    else if (bi == 1)
                    {
                        System.Windows.Forms.MessageBox.Show("此订单尚未付款！", "提示：");
                    }
                    else if (bi < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("查询修改进度失败！", "提示：");
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("论文修改已完成 " + bi + "% 请稍后重试！", "提示：");
                    }
                }

            }
            else//输入异常
            {
                wf.Close();
                System.Windows.Forms.MessageBox.Show("论文文字内容过短，请重新输入后提交！", "提示：");
            }
            wf.Close();
        }
        //获得修改进度
        private int getxgprogress(string trade_code)
        {
            RestClient client = new RestClient(Global.getzxurl);
            RestRequest req = new RestRequest("get-task-result", Method.POST);
            req.AddParameter("jiqima", Global.getjiqima);
            req.AddParameter("trade_code", trade_code);
            req.AddParameter("end", "yes");
            IRestResponse res = client.Execute(req);
            string result = res.Content;
            System.Console.WriteLine("返回get-task-progress：" + result);
            // "nocode" maps to 0, "nopay" to 1, and anything that is not an integer, including an
            // empty body, to -1. Integers are clamped to 5..100, e.g. "3" gives 5, "150" gives 100
            // and "42" stays 42, so 0 and 1 can only come from the two text replies.
            int bi = 0;
            if (result.Equals("nocode"))
            {
                bi = 0;
            }
            else if (result.Equals("nopay"))
            {
                bi = 1;
            }
            else if (!Int32.TryParse(result, out bi))//网络异常或返回异常
            {
                bi = -1;
            }
            else
            {
                if (bi >= 100)//结果大于100修正为100
                {
                    bi = 100;
                }
                else if (bi <= 5)//结果小于5修正为5
                {
                    bi = 5;
                }
            }

            return bi;
        }
    }
}
