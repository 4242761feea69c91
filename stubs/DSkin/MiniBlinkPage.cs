// Stand-in for the DSkin UI library's page class, which can't be had here: a page reaches the
// stand-in browser it is bound to through JQuery(...).Html(...) and InvokeJS(...).
namespace DSkin.DirectUI
{
    public class MiniBlinkPage
    {
        public DSkin.Forms.MiniBlinkBrowser Browser { get; internal set; }

        protected JQueryElement JQuery(string selector)
        {
            return new JQueryElement(Browser, selector);
        }

        protected void InvokeJS(string script)
        {
            Browser.InvokeJS(script);
        }
    }

    public class JQueryElement
    {
        private readonly DSkin.Forms.MiniBlinkBrowser browser;
        private readonly string selector;

        internal JQueryElement(DSkin.Forms.MiniBlinkBrowser browser, string selector)
        {
            this.browser = browser;
            this.selector = selector;
        }

        public void Html(string html)
        {
            browser.SetHtml(selector, html);
        }
    }
}
