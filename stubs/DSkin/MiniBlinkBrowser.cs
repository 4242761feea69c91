// Stand-in for the DSkin MiniBlink browser control, a Windows-only renderer that can't be had
// here. It renders nothing and runs no page script: it shows the loaded view's URL and source,
// keeps and shows every Html write and every invoked script, and dispatches a call typed into its
// input line, such as check('My paper','Zhang San','/tmp/paper.docx'), to the [JSFunction]
// method of that name on the bound pages.
using DSkin.DirectUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DSkin.Forms
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunctionAttribute : Attribute
    {
    }

    public class MiniBlinkBrowser : UserControl
    {
        public readonly Dictionary<string, string> Html = new Dictionary<string, string>();
        public readonly List<string> Scripts = new List<string>();
        private readonly List<MiniBlinkPage> pages = new List<MiniBlinkPage>();
        private readonly TextBox output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        private readonly TextBox input = new TextBox { Dock = DockStyle.Bottom };

        public MiniBlinkBrowser()
        {
            Controls.Add(output);
            Controls.Add(input);
            input.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter) return;
                e.SuppressKeyPress = true;
                string line = input.Text;
                input.Clear();
                Call(line);
            };
        }

        public void Bind(MiniBlinkPage page)
        {
            page.Browser = this;
            pages.Add(page);
        }

        public void LoadUrl(string url)
        {
            string path = url.StartsWith("file:///") ? url.Substring("file:///".Length) : url;
            Show("load " + url);
            Show(File.Exists(path) ? File.ReadAllText(path) : "error: view not found: " + path);
        }

        public void Call(string line)
        {
            Show("> " + line);
            Match m = Regex.Match(line.Trim(), @"^(\w+)\((.*)\)$");
            string name = m.Groups[1].Value;
            object[] args = Regex.Matches(m.Groups[2].Value, @"'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""").Cast<Match>()
                .Select(a => (object)Regex.Unescape(a.Groups[1].Success ? a.Groups[1].Value : a.Groups[2].Value)).ToArray();
            foreach (MiniBlinkPage page in pages)
            {
                MethodInfo method = page.GetType().GetMethods().FirstOrDefault(x => x.Name == name
                    && x.IsDefined(typeof(JSFunctionAttribute), false) && x.GetParameters().Length == args.Length);
                if (method != null)
                {
                    method.Invoke(page, args);
                    return;
                }
            }
            Show("unknown function: " + name);
        }

        internal void SetHtml(string selector, string html)
        {
            Html[selector] = html;
            Show("html " + selector + " = " + html);
        }

        internal void InvokeJS(string script)
        {
            Scripts.Add(script);
            Show("js " + script);
        }

        private void Show(string text)
        {
            output.AppendText(text + Environment.NewLine);
        }
    }
}
