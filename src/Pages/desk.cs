/*
 * Maps a type string from the page to a local HTML view under the executable folder and asks the
 * page's tourl script to open it as a file URL.
 */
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
            // Pages are resolved against the executable folder. An unknown type leaves url as the
            // bare directory.
            string url = Global.getdir;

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
            

            // Single quotes are escaped so the URL stays inside the quoted JavaScript argument;
            // backslashes were already turned into slashes above.
            InvokeJS("tourl('"+ url.Replace("'", "\\'") + "')");

            
        }
    }
}
