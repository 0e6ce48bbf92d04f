using System;
using System.IO;
using GalveVel.Web.HtmlBuilder;
using GalveVel.Web.WebServer;

namespace Example
{
    /// <summary>
    /// Builds a page with the HtmlBuilder, writes it into a web-root folder and serves that folder
    /// on the port given on the command line (default 8080) until Enter is pressed.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string webRoot = Path.GetFullPath("webroot");

            HtmlDocument page = new HtmlDocument("index.html");
            HtmlElement body = page.CreateElement("body");
            HtmlElement heading = page.CreateElement("h1");
            heading.InnerText = "Hello from GalveVel";
            body.AppendChild(heading);
            body.AddText("Served by GalveVel.Web.WebServer.");
            page.AppendChild(body);
            page.WriteInFolder(webRoot);

            Server server = new Server(port, 5, webRoot);
            server.Start();
            Console.WriteLine("Serving " + webRoot + " on http://localhost:" + port + "/ - press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
