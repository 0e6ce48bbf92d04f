using System.Collections.Generic;

namespace GalveVel.Web.HtmlBuilder
{
    /// <summary>
    /// Represents an element in an HTML content.
    /// </summary>
    public class HtmlElement
    {
        /// <summary>
        /// Gets or sets the tag of the HTML element.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets if it is a single HTML element (not beginning and ending tag!).
        /// </summary>
        public bool SingleTag { get; set; }

        private string _InnerText;

        /// <summary>
        /// Gets or sets the attributes of the HTML element.
        /// </summary>
        public List<HtmlAribute> HAttributes { get; set; }

        /// <summary>
        /// Gets or sets the inner text of the HTML element.
        /// </summary>
        public string InnerText
        {
            get
            {
                // When there are children, _InnerText is ignored and each child's markup follows a
                // CRLF.
                if (this.Children.Count > 0)
                {
                    string text = string.Empty;
                    foreach (HtmlElement element in this.Children)
                    {
                        text = text + "\r\n" + element.TagAndText;
                    }

                    return text;
                }
                else
                {
                    return _InnerText;
                }
            }
            set
            {
                // Setting the text removes all children, so text and child elements never render
                // together.
                if (this.Children.Count > 0)
                {
                    this.Children.Clear();
                }

                _InnerText = value;
            }
        }

        /// <summary>
        /// Get the Tag and the Text of this HtmlElement.
        /// </summary>
        public string TagAndText
        {
            get
            {
                string attributeList = string.Empty;
                if (Tag != null)
                {
                    if (this.HAttributes != null)
                    {
                        foreach (HtmlAribute attribute in this.HAttributes)
                        {
                            // AtValue is placed between double quotes as given.
                            attributeList = attributeList + " " + attribute.AtName + "=\"" + attribute.AtValue + "\"";
                        }
                    }

                    if (this.SingleTag)
                    {
                        // Single tags get no closing tag, but any inner text still follows the
                        // opening tag. For example, "br" gives "<br>".
                        return "<" + Tag + attributeList + ">" + InnerText;
                    }
                    else
                    {
                        return "<" + Tag + attributeList + ">" + InnerText + "</" + Tag + ">";
                    }
                }
                else
                {
                    // An element without a tag renders as bare text, which is how AddText mixes
                    // text with child elements.
                    return InnerText;

                }
            }
        }

        /// <summary>
        /// Children of this HtmlElement.
        /// </summary>
        public List<HtmlElement> Children = new List<HtmlElement>();

        /// <summary>
        /// Initializes an instance of HtmlElement
        /// </summary>
        public HtmlElement()
        {

        }


        /// <summary>
        /// Appends another HTML element as a child.
        /// </summary>
        /// <param name="element">HTML element to append.</param>
        public void AppendChild(HtmlElement element)
        {
            this.Children.Add(element);
        }

        /// <summary>
        /// Adds an attribute to the html element.
        /// </summary>
        /// <param name="atName">Name of the attribute</param>
        /// <param name="atValue">Value of the attribute</param>
        public void AddAtribute(string atName, string atValue)
        {
            // HAttributes stays null until the first attribute is added.
            if (this.HAttributes == null)
            {
                this.HAttributes = new List<HtmlAribute>();
            }
            this.HAttributes.Add(new HtmlAribute(atName, atValue));
        }

        /// <summary>
        /// Adds Text to this HTML element
        /// </summary>
        /// <param name="textToAdd"></param>
        public void AddText(string textToAdd)
        {
            // The child has no Tag, so it renders as plain text among its siblings.
            HtmlElement textElement = new HtmlElement();
            textElement.InnerText = textToAdd;
            this.Children.Add(textElement);

        }
    }
}
