/*
 * Tests HtmlDocument and HtmlElement rendering, InnerText overrides and file writing, plus the
 * MyHtml string helpers.
 */
using System;
using System.IO;
using System.Text;
using GalveVel.Web;
using GalveVel.Web.HtmlBuilder;
using Xunit;

namespace GalveVel.Tests
{
    public class HtmlTests
    {
        [Fact]
        public void HtmlDocument_RendersElementsAttributesAndText()
        {
            HtmlDocument document = new HtmlDocument("page.html");
            HtmlElement paragraph = document.CreateElement("p");
            paragraph.AddAtribute("class", "note");
            paragraph.AddText("Hello ");
            HtmlElement bold = document.CreateElement("b");
            bold.InnerText = "you";
            paragraph.AppendChild(bold);
            document.AppendChild(paragraph);
            // Passing true makes an element without a closing tag, rendered as a bare "<br>".
            document.AppendChild(document.CreateElement("br", true));

            // Traced: the document wraps its children in <HTML> lines. An element with children
            // opens with a line break and puts added text on its own line. An element with only
            // InnerText renders inline as "<b>you</b>".
            Assert.Equal("<HTML>\r\n<p class=\"note\">\r\nHello \r\n<b>you</b></p>\r\n<br>\r\n</HTML>", document.GetInnerText());
        }

        [Fact]
        public void InnerText_ReplacesRenderedContent()
        {
            HtmlDocument document = new HtmlDocument("page.html");
            HtmlElement element = document.CreateElement("div");
            element.AppendChild(document.CreateElement("span"));
            document.AppendChild(element);

            // InnerText drops the appended span, and the document's InnerText replaces even the
            // <HTML> wrapper and clears Children.
            element.InnerText = "plain";
            Assert.Equal("<div>plain</div>", element.TagAndText);

            document.InnerText = "<html>own</html>";
            Assert.Equal("<html>own</html>", document.GetInnerText());
            Assert.Empty(document.Children);
        }

        [Fact]
        public void WriteInFolder_CreatesFolderAndOverwritesFileAsUtf16()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "site");
            HtmlDocument document = new HtmlDocument("index.html");
            // The longer first text would leave a visible tail if the second write did not
            // truncate the file.
            document.InnerText = "a much longer first text";
            document.WriteInFolder(folder);

            document.InnerText = "second";
            document.WriteInFolder(folder);

            Assert.Equal("second", File.ReadAllText(Path.Combine(folder, "index.html"), Encoding.Unicode));
        }

        [Fact]
        public void WriteInFolder_WritesNothingWithoutFileName()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // An empty file name writes nothing and does not even create the folder.
            new HtmlDocument("").WriteInFolder(folder);

            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void MyHtml_DecodesEntitiesAndCodesUrlParts()
        {
            Assert.Equal("<b> &", MyHtml.TransferHtmlToString("&lt;b&gt; &amp;"));
            // Traced mapping: ? → -FrFr-, = → -GlGl-, & → -UnUn-, + → -PlPl-, ! → -AuAu-;
            // deCodeUrlPart reverses it exactly.
            Assert.Equal("-FrFr-a-GlGl-1-UnUn-b-PlPl-c-AuAu-", MyHtml.enCodeUrlPart("?a=1&b+c!"));
            Assert.Equal("?a=1&b+c!", MyHtml.deCodeUrlPart("-FrFr-a-GlGl-1-UnUn-b-PlPl-c-AuAu-"));
        }
    }
}
