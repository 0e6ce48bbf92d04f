/*
 * Writes playlist files for a list of media paths in two text formats, MPC playlist and ASX. Each
 * generator has an overload without a save path that writes a fixed file name into the given
 * folder. Each call replaces the file's content and returns the path it wrote.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.DirectX.AudioVideoPlayback;
using System.IO;

namespace GalveVel.Media.Video
{
    public static class VideoPlaylist
    {

        public static String GenerateMPCPL(List<String> filesPar, String folderPar)
        {
            return GenerateMPCPL(filesPar, folderPar, "");
        }
        public static String GenerateMPCPL(List<String> filesPar, String folderPar, String savePath)
        {

            String playlistPath = "";
            FileStream fs;
            // An empty savePath selects the default name in folderPar. Otherwise folderPar is
            // ignored.
            if (savePath == "")
                playlistPath = folderPar + "\\" + "playlist.mpcpl";
            else playlistPath = savePath;
            if (!File.Exists(playlistPath))
            {
                fs = File.Create(playlistPath);
                fs.Close();
            }

            // Entries are numbered from 1 with two lines each. The files "a" and "b" give
            // MPCPLAYLIST, 1,type,0, 1,filename,a, 2,type,0 and 2,filename,b, each line ending in
            // CRLF.
            String piece = "MPCPLAYLIST\r\n";
            StreamWriter sw;
            int cnt=0;
            foreach (String file in filesPar)
            {
                cnt++;
                piece += cnt.ToString() + ",type,0\r\n";
                piece += cnt.ToString() + ",filename," + file + "\r\n";
            }
            // With append set to false, earlier content is overwritten. The text is saved as
            // UTF-16 (Encoding.Unicode).
            sw = new StreamWriter(playlistPath, false, System.Text.Encoding.Unicode);
            sw.Write(piece);
            sw.Close();
            return playlistPath;
        }


        public static String GenerateASXPL(IEnumerable<String> filesPar, String folderPar)
        {
            return GenerateASXPL(filesPar, folderPar, "");
        }
        public static String GenerateASXPL(IEnumerable<String> filesPar, String folderPar, String savePath)
        {

            /*
            <ASX version = "3.0">  
             <Entry>
              <Ref href = 
              "file:///G:/Serie/ALF/ALF%20Staffel%201/Alf.-.002.-.Die.Nacht%2C.in.der.die.Pizza.kam.%28vcd%29.mpg"/> 
             </Entry>
            </ASX>
            */

            String playlistPath = "";
            FileStream fs;
            if (savePath == "")
                playlistPath = folderPar + "\\" + "playlist.asx";
            else playlistPath = savePath;
            if (!File.Exists(playlistPath))
            {
                fs = File.Create(playlistPath);
                fs.Close();
            }

            String piece = "<ASX version = \"3.0\">\r\n";
            StreamWriter sw;
            int cnt = 0;
            foreach (String file in filesPar)
            {
                cnt++;
                // SecurityElement.Escape turns characters such as &, <, > and quotes into XML
                // entities, so a path containing them cannot break the href attribute.
                piece += "<Entry><Ref href = \"" + System.Security.SecurityElement.Escape(file) + "\"/></Entry>\r\n";
            }
            piece += "</ASX>\r\n";
            // Saved as UTF-8 through a StreamWriter, which replaces any existing content.
            sw = new StreamWriter(playlistPath, false, System.Text.Encoding.UTF8);
            sw.Write(piece);
            sw.Close();
            return playlistPath;
        }

    }
}
