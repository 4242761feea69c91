using DSkin.DirectUI;
using DSkin.Forms;
using RestSharp;
using System;

namespace Dashi.Pages
{
    public class desk : MiniBlinkPage
    {
        [JSFunction]
        public void hometodo(String type)
        {
            // Pages are resolved against the process working directory, not the executable folder,
            // so launching from elsewhere breaks these links. An unknown type leaves url as the
            // bare directory.
            string url = System.Environment.CurrentDirectory;

            if (type.Equals("senxg"))
            {
                url += "\\Views\\senxg.html";
            }
            else if (type.Equals("zpxg")) {
                url += "\\Views\\zppost.html";
            }
            else if (type.Equals("check"))
            {
                url += "\\Views\\check.html";
            }
                System.Console.WriteLine(url);
            url = "file:///" + url.Replace("\\", "/");
            System.Console.WriteLine(url);
            

            InvokeJS("tourl('"+ url + "')");

            
        }
    }
}
