using System.Collections.Generic;
using System.Text;
using System.IO;

namespace GalveVel.Web.HtmlBuilder
{
    /// <summary>
    /// Gets or sets an HTML document with a filename and (optional) Elements.
    /// </summary>
    public class HtmlDocument
    {
        /// <summary>
        /// Gets or sets the searched Filename of the HTML document.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// An empty string here means the page is rendered from Children, and any other value
        /// replaces that rendering.
        /// </summary>
        private string _InnerText = string.Empty;
        /// <summary>
        /// Gets or sets a innertext for the complete HTML document.
        /// </summary>
        public string InnerText
        {
            set
            {
                // Setting text also drops all children, so setting it back to empty afterwards
                // renders an empty page. A null value makes GetInnerText return null.
                this._InnerText = value;
                this.Children.Clear();
            }
        }



        /// <summary>
        /// Gets or sets the children of this HTML document.
        /// </summary>
        public List<HtmlElement> Children = new List<HtmlElement>();


        /// <summary>
        /// Initializes an new instance of HTML document.
        /// </summary>
        /// <param name="fileName"></param>
        public HtmlDocument(string fileName)
        {
            this.FileName = fileName;
        }


        /// <summary>
        /// Initializes an new instance of HTML document.
        /// </summary>
        public HtmlDocument()
        { }

        /// <summary>
        /// The element is not attached, and the caller must still pass it to AppendChild.
        /// </summary>
        public HtmlElement CreateElement(string p)
        {
            HtmlElement elem = new HtmlElement();
            elem.Tag = p;
            return elem;
        }

        public HtmlElement CreateElement(string p, bool singleTag)
        {
            HtmlElement elem = new HtmlElement();
            elem.Tag = p;
            elem.SingleTag = singleTag;
            return elem;
        }

        /// <summary>
        /// Append another HTML element.
        /// </summary>
        /// <param name="elem">HTML element to append.</param>
        public void AppendChild(HtmlElement elem)
        {
            this.Children.Add(elem);
        }

        /// <summary>
        /// Gets all Text needed to read.
        /// </summary>
        /// <returns>Text to read.</returns>
        public string GetInnerText()
        {
            if (_InnerText == string.Empty)
            {
                // Example: one child "<p>x</p>" gives "<HTML>\r\n<p>x</p>\r\n</HTML>".
                string text = "<HTML>\r\n";
                foreach (HtmlElement element in Children)
                {
                    text = text + element.TagAndText + "\r\n";
                }
                text = text + "</HTML>";
                return text;
            }
            else
            {
                return _InnerText;
            }
        }

        /// <summary>
        /// Saves an HTML document in a specific location.
        /// </summary>
        public void WriteInFolder(string folder)
        {
            // Nothing is written when the file name or the folder is empty.
            if (!string.IsNullOrEmpty(this.FileName) && folder != "")
            {
                //Name of the file
                string sFilePath = folder + "\\" + FileName;

                //if Subdirektory don't exists than create it.
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }

                //if file don't exists than create it.
                if (!File.Exists(sFilePath))
                {
                    FileStream fs = File.Create(sFilePath);
                    fs.Close();
                }

                //Write in File (not append but create)
                string Text = this.GetInnerText();
                // The file is overwritten as UTF-16 little-endian with a byte order mark.
                StreamWriter saveStr = new StreamWriter(sFilePath, false, Encoding.Unicode);
                saveStr.Write(Text);
                saveStr.Close();
            }
        }
    }
}
