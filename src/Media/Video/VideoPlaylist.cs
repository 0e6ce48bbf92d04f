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

            String p_before = "";
            FileStream fs;
            if (savePath == "")
                p_before = folderPar + "\\" + "playlist.mpcpl";
            else p_before = savePath;
            if (!File.Exists(p_before))
            {
                fs = File.Create(p_before);
                fs.Close();
            }

            String piece = "MPCPLAYLIST\r\n";
            StreamWriter sw;
            int cnt=0;
            foreach (String a in filesPar)
            {
                cnt++;
                piece += cnt.ToString() + ",type,0\r\n";
                piece += cnt.ToString() + ",filename," + a + "\r\n";
            }
            sw = new StreamWriter(p_before, false, System.Text.Encoding.Unicode);
            sw.Write(piece);
            sw.Close();
            return p_before;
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

            String p_before = "";
            FileStream fs;
            if (savePath == "")
                p_before = folderPar + "\\" + "playlist.asx";
            else p_before = savePath;
            if (!File.Exists(p_before))
            {
                fs = File.Create(p_before);
                fs.Close();
            }

            String piece = "<ASX version = \"3.0\">\r\n";
            StreamWriter sw;
            int cnt = 0;
            foreach (String a in filesPar)
            {
                cnt++;
                piece += "<Entry><Ref href = \"" + System.Security.SecurityElement.Escape(a) + "\"/></Entry>\r\n";
            }
            piece += "</ASX>\r\n";
            sw = new StreamWriter(p_before, false, System.Text.Encoding.UTF8);
            sw.Write(piece);
            sw.Close();
            return p_before;
        }

    }
}
