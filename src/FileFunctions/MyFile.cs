using System;
using System.Diagnostics;
using System.IO;


namespace GalveVel.FileFunctions
{
    /// <summary>
    /// Sammlung näzlicher Funktionen im Dateisystem
    /// </summary>
    public static class MyFile
    {

        /// <summary>
        /// Gets a file with its default application. This is also possible with special clases
        /// like MP3, ISO, NRG... etc..
        /// </summary>
        /// <param name="filePathPar">Path to a file.</param>
        /// <param name="daemonToolsPath">Path to daemon.exe!</param>
        public static void StartFile(string filePathPar, string daemonToolsPath)
        {
            // This takes the text after the last dot, in lower case, so "Disc.ISO" gives "iso". A
            // path without a dot yields the whole path and goes to the default case.
            string extention = filePathPar.Substring(filePathPar.LastIndexOf(Convert.ToChar("."))+1).ToLower();

            switch (extention)
            {
                case "iso":
                case "nrg":
                case "img":
                    {
                        Process.Start(daemonToolsPath, "-mount 0," + "\"" + filePathPar + "\"");
                        break;
                    }

                default:
                    // Explorer opens the quoted path, so the program associated with the file type
                    // handles it.
                    Process.Start("explorer.exe", "\"" + filePathPar + "\"");
                    break;

            }


        }



    }
}
