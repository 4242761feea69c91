/*
 * Creates the order folder under the program directory, fills a 900×600 window with the browser
 * control, binds the three page objects so their script-callable methods can be reached, loads the
 * desk view and runs the message loop.
 */
using DSkin.Forms;
using System;
using System.IO;
using System.Windows.Forms;

namespace Dashi
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Directory.CreateDirectory(Path.Combine(Global.getdir, "论文查重订单"));
            Form main = new Form { Text = "Dashi", ClientSize = new System.Drawing.Size(900, 600) };
            MiniBlinkBrowser browser = new MiniBlinkBrowser { Dock = DockStyle.Fill };
            main.Controls.Add(browser);
            browser.Bind(new Pages.desk());
            browser.Bind(new Pages.ccupload());
            browser.Bind(new Pages.ddcxzp());
            browser.LoadUrl("file:///" + (Global.getdir + "\\Views\\desk.html").Replace("\\", "/"));
            Application.Run(main);
        }
    }
}
