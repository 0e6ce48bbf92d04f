/*
 * Starts VLC as an external process for one file or a list of files, using settings held in public
 * static fields: the executable path, the file name or names, and the extra streaming argument
 * text. Each open call first kills any VLC process it started before and keeps the new one in
 * VlcProcess, so only one stream runs at a time.
 */
using System;
using GalveVel.Media.Video;
using System.Diagnostics;
using System.Windows.Forms;

namespace GalveVel.Media.VLC_Streaming
{
    public static class VlcStreaming
    {
        public static string PathToVLC= String.Empty;
        public static string Filename = String.Empty;
        public static string[] Filenames = new string[1];
        public static string StreamingString = String.Empty;
        public static Process VlcProcess = null;

        public static void CloseVlc()
        {
            // Errors from Kill, such as those for a process that has already exited, are ignored.
            // VlcProcess keeps its old reference.
            if (VlcProcess != null) try { VlcProcess.Kill(); }
                catch (Exception) { };
        }
        
        public static void Open_Stream(String streamingParameter)
        {
            StreamingString = streamingParameter;
            Open_Stream();
        }

        public static void Open_Stream()
        {
            if (VlcProcess != null) try { VlcProcess.Kill(); }
                catch (Exception) { };
            // All three settings must be non-empty or an exception is thrown. With Filename "a
            // b.mkv", the arguments become ` "a b.mkv" ` followed by StreamingString, and the
            // quotes keep the spaces in the name.
            if (StreamingString != "" && Filename != "" && PathToVLC != "")
            { VlcProcess = Process.Start(PathToVLC, " \"" + Filename + "\" " + StreamingString); 
            } else { throw new Exception("parameter missing"); };
        }

        public static void OpenPlaylist_Stream(String streamingParameter)
        {
            StreamingString = streamingParameter;
            OpenPlaylist_Stream();
        }

        public static void OpenPlaylist_Stream()
        {
            if (VlcProcess != null) try { VlcProcess.Kill(); }
                catch (Exception) { };
            // Filenames starts as a one-element array holding null, so IsNullOrEmpty is needed
            // here. The list is written as an ASX file in the application folder, and VLC is
            // pointed at that file.
            if (StreamingString != "" && !String.IsNullOrEmpty(Filenames[0]) && PathToVLC != "")
            {
                VideoPlaylist.GenerateASXPL(Filenames, Application.StartupPath, Application.StartupPath + "\\" + "streaminplaylist.asx");
                VlcProcess = Process.Start(PathToVLC, "\"" + Application.StartupPath + "\\" + "streaminplaylist.asx" + "\" " + StreamingString);
            }
            else { throw new Exception("parameter missing"); };
        }
    }
}
