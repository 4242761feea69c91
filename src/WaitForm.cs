/*
 * A fixed-border dialog holding one centered wait message; the tests detect it by its class name
 * while a check runs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dashi
{
    /// <summary>
    /// 请稍候
    /// </summary>
    public class WaitForm : Form
    {
        public WaitForm()
        {
            Text = "提示：";
            ClientSize = new Size(240, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.Add(new Label { Text = "正在处理，请稍候……", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
