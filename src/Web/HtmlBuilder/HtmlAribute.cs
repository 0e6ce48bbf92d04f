namespace GalveVel.Web.HtmlBuilder
{
    /// <summary>
    /// Represents an HTML attribute of HtmlElement
    /// </summary>
    public class HtmlAribute
    {

        /// <summary>
        /// Gets or sets the name of the HTML attribute.
        /// </summary>
        public string AtName { get; set; }

        /// <summary>
        /// Gets or sets the value of the HTML attribute.
        /// </summary>
        public string AtValue { get; set; }


        /// <summary>
        /// Initializes an instance of HTML attribute.
        /// </summary>
        /// <param name="atName">Name of the attribute</param>
        /// <param name="atValue">Value of the attribute</param>
        public HtmlAribute(string atName, string atValue)
        {
            // TagAndText renders this pair as name="value", in the order the attributes were
            // added.
            this.AtName = atName;
            this.AtValue = atValue;
        }
    }
}
