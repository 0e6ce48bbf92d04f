/*
 * Reads and writes extended M3U playlists as a bindable list of entries, each holding a display
 * name, a file path and a length in seconds. Loading replaces the list contents by pairing each
 * #EXTINF line with the path line after it. Saving writes the same header-plus-pair layout back,
 * and both directions use ISO-8859-1.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.IO;

namespace GalveVel.Media.Musik
{
    public class M3U : BindingList<M3UItem>
    {

        public M3U()
        {

        }

        public void LoadM3UFile(string fileName)
        {
            // Loading replaces the current entries rather than merging with them.
            this.Clear();
            FileStream fs = new FileStream(fileName, FileMode.Open);
            StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("ISO-8859-1"));

            // True between an #EXTINF line and the path line it describes, so that path completes
            // the item built from the #EXTINF data instead of starting a new one.
            bool nextLineNameOrLength = false;
            M3UItem m3uItem = new M3UItem();
            using (fs)
            while (!sr.EndOfStream)
            {
                string Line = sr.ReadLine();

                // Skips the header and every comment line except #EXTINF.
                if (Line.Contains("#EXTM3U") || (Line.StartsWith("#") && !Line.Contains("#EXTINF")))
                {
                    continue;
                }

                if (Line.Contains("#EXTINF"))
                {
                    //separate information
                    m3uItem = new M3UItem();
                    nextLineNameOrLength = true;
                    // For "#EXTINF:215,Artist - Title" the text after the first colon is
                    // "215,Artist - Title"; the part before its first comma, 215, becomes the
                    // length and must parse as an integer.
                    m3uItem.LengthInSec = Convert.ToInt32(Line.Split((":").ToCharArray())[1].Split((",").ToCharArray())[0]);
                    // Splitting at only the first colon and the first comma keeps later colons and
                    // commas in the name, giving "Artist - Title" here.
                    m3uItem.MediaName = Line.Split((":").ToCharArray(), 2)[1].Split((",").ToCharArray(), 2)[1];
                }
                else
                {
                    if (nextLineNameOrLength == false)
                    {
                        // A path without a preceding #EXTINF gets the file-name part of the path
                        // as its name; if FileInfo rejects the path, the name stays null.
                        m3uItem = new M3UItem();

                        try
                        {
                            //Get a name for the Music
                            FileInfo fileInfo = new FileInfo(Line);

                            m3uItem.MediaName = fileInfo.Name;
                        }
                        catch (Exception)
                        {
                            //nothing to do here.
                        }
                    }

                    //set filepath
                    m3uItem.FilePath = Line;
                    this.Add(m3uItem);
                    nextLineNameOrLength = false;
                }
            }

        }

        public void SaveM3UFile(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("ISO-8859-1"));
            sw.WriteLine("#EXTM3U");

            foreach (M3UItem m3Uitem in this)
            {
                // Items loaded without an #EXTINF line are written with length 0, the property's
                // default.
                sw.WriteLine("#EXTINF:{0},{1}", m3Uitem.LengthInSec, m3Uitem.MediaName);
                sw.WriteLine(m3Uitem.FilePath);
            }

            sw.Close();
        }

    }

    public class M3UItem
    {
        public string MediaName { get; set; }

        public string FilePath { get; set; }

        public int LengthInSec { get; set; }

        public M3UItem()
        {

        }

        public M3UItem(string mediaName, string filePath, int lengthInSec)
        {
            MediaName = mediaName;
            FilePath = filePath;
            LengthInSec = lengthInSec;
        }



    }
}
