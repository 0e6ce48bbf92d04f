/*
 * Builds a fixed XSPF playlist with VLC extension elements in an XmlDocument and saves it from the
 * constructor. All content is literal, including the single track's location, duration and option
 * text, so every instance produces the same tree and writes it to the same fixed path.
 */
using System.Linq;
using System.Text;
using System.Xml;

namespace GalveVel.Media.Video
{
    public class XspfPlaylist
    {
        /// <summary>
        /// Holds the whole tree. Creating an instance is the only thing that fills and saves it.
        /// </summary>
        XmlDocument myDocument = new XmlDocument();
        public XspfPlaylist()
        {
            string vlcNamespace = "http://www.videolan.org/vlc/playlist/ns/0/";
            //create root-element
            XmlElement root = myDocument.CreateElement("playlist");
            // The root gets a version attribute, a default namespace declaration and a declaration
            // that binds the vlc prefix.
            XmlAttribute attribute = myDocument.CreateAttribute("version");
            attribute.Value = "1";
            root.Attributes.Append(attribute);
            attribute = myDocument.CreateAttribute("xmlns");
            attribute.Value = "http://xspf.org/ns/0/";
            root.Attributes.Append(attribute);
            attribute = myDocument.CreateAttribute("xmlns:vlc");
            attribute.Value = vlcNamespace;
            root.Attributes.Append(attribute);
            //create elements
            XmlElement title = myDocument.CreateElement("title");
            // Text is added as separate text nodes, created here and attached to their elements
            // further down.
            XmlNode titleText = myDocument.CreateNode(XmlNodeType.Text, "", "");
            titleText.InnerText = "Wiedergabeliste";

            XmlElement trackList = myDocument.CreateElement("trackList");
            XmlElement track = myDocument.CreateElement("track");
            XmlElement location = myDocument.CreateElement("location");
            XmlNode locationText = myDocument.CreateNode(XmlNodeType.Text, "", "");
            locationText.InnerText = "file:///G:/Serie/ALF/ALF%20Staffel%201/Alf.-.002.-.Die.Nacht%2C.in.der.die.Pizza.kam.%28vcd%29.mpg";
            XmlElement duration = myDocument.CreateElement("duration");
            XmlNode durationText = myDocument.CreateNode(XmlNodeType.Text, "", "");
            durationText.InnerText = "23445";
            XmlElement extension1 = myDocument.CreateElement("extension");
            attribute = myDocument.CreateAttribute("application");
            attribute.Value = "http://www.videolan.org/vlc/playlist/0";
            extension1.Attributes.Append(attribute);
            // Passing the namespace URI together with the "vlc:" prefix puts these elements in the
            // namespace declared on the root.
            XmlElement vlcid = myDocument.CreateElement("vlc:id", vlcNamespace);
            XmlNode vlcidText = myDocument.CreateNode(XmlNodeType.Text, "", "");
            vlcidText.InnerText = "0";
            XmlElement vlcoption = myDocument.CreateElement("vlc:option", vlcNamespace);
            XmlNode vlcoptionText = myDocument.CreateNode(XmlNodeType.Text, "", "");
            vlcoptionText.InnerText = "sout=#transcode{vcodec=mp2v,vb=2000,fps=30,width=640,acodec=mp3,ab=128,channels=2,samplerate=48000}:std{access=http,mux=ts,dst=0.0.0.0:8080}";

            //create node
            XmlElement extension2 = myDocument.CreateElement("extension");
            attribute = myDocument.CreateAttribute("application");
            attribute.Value = "http://www.videolan.org/vlc/playlist/0";
            extension2.Attributes.Append(attribute);
            // Its tid value matches the vlc:id text given to the track, both "0".
            XmlElement vlcitem = myDocument.CreateElement("vlc:item", vlcNamespace);
            attribute = myDocument.CreateAttribute("tid");
            attribute.Value = "0";
            vlcitem.Attributes.Append(attribute);

            //append elements
            title.AppendChild(titleText);

            vlcoption.AppendChild(vlcoptionText);
            vlcid.AppendChild(vlcidText);


            extension1.AppendChild(vlcid);
            extension1.AppendChild(vlcoption);


            duration.AppendChild(durationText);


            location.AppendChild(locationText);


            // Children are attached in this order, so location, duration and the extension appear
            // in that order inside the track.
            track.AppendChild(location);
            track.AppendChild(duration);
            track.AppendChild(extension1);
            trackList.AppendChild(track);
            extension2.AppendChild(vlcitem);

            //append nodes
            title.AppendChild(titleText);

            root.AppendChild(title);
            root.AppendChild(trackList);
            root.AppendChild(extension2);
            // The root is attached last, after the whole subtree is built.
            myDocument.AppendChild(root);

            // Indented formatting with UTF-8 encoding. Closing the writer flushes the output and
            // releases the file.
            XmlTextWriter writer = new XmlTextWriter(@"C:\output.xspf", Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            //write document into xmlwriter
            myDocument.Save(writer);

            //close xml writer
            writer.Close();

            
        }



    }
}
