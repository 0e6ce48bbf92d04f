/*
 * Tests loading and saving M3U lists, the MPC and ASX playlist writers of VideoPlaylist, and the
 * XSPF file that XspfPlaylist's constructor writes. Each test works in a fresh temp folder from
 * TempPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GalveVel.Media.Musik;
using GalveVel.Media.Video;
using Xunit;

namespace GalveVel.Tests
{
    public class PlaylistTests
    {
        static string TempPath(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        [Fact]
        public void LoadM3UFile_ReadsExtinfAndPlainPaths()
        {
            string path = TempPath("list.m3u");
            // The name after the length holds commas and a colon, so everything after the first
            // comma must count as the name.
            File.WriteAllText(path, "#EXTM3U\n#EXTINF:215,Band, Song: Live\n/music/a.mp3\n/music/b.mp3\n", Encoding.GetEncoding("ISO-8859-1"));
            M3U list = new M3U();

            list.LoadM3UFile(path);
            // Loading twice still yields two items, so a load must not append to items already
            // loaded.
            list.LoadM3UFile(path);

            Assert.Equal(2, list.Count);
            Assert.Equal(new object[] { 215, "Band, Song: Live", "/music/a.mp3" }, new object[] { list[0].LengthInSec, list[0].MediaName, list[0].FilePath });
            // A bare path line gets length 0 and its file name as the name.
            Assert.Equal(new object[] { 0, "b.mp3", "/music/b.mp3" }, new object[] { list[1].LengthInSec, list[1].MediaName, list[1].FilePath });
        }

        [Fact]
        public void LoadM3UFile_LengthNotANumber_ThrowsFormatException()
        {
            string path = TempPath("bad.m3u");
            File.WriteAllText(path, "#EXTINF:long,Name\n/music/a.mp3\n");

            Assert.Throws<FormatException>(() => new M3U().LoadM3UFile(path));
            // Opening the file exclusively after the exception shows that the reader closed it
            // even though parsing failed.
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void SaveM3UFile_WritesExtinfLinesThatLoadBack()
        {
            string path = TempPath("saved.m3u");
            // "Café" checks that the non-ASCII name survives the ISO-8859-1 round trip.
            M3U list = new M3U { new M3UItem("Café, Live", "/music/c.mp3", 180), new M3UItem("d.mp3", "/music/d.mp3", 0) };

            list.SaveM3UFile(path);

            // A length of 0 still gets its own EXTINF line.
            Assert.Equal(new[] { "#EXTM3U", "#EXTINF:180,Café, Live", "/music/c.mp3", "#EXTINF:0,d.mp3", "/music/d.mp3" },
                File.ReadAllLines(path, Encoding.GetEncoding("ISO-8859-1")));
            M3U loaded = new M3U();
            loaded.LoadM3UFile(path);
            Assert.Equal(list.Select(i => i.MediaName + "|" + i.FilePath + "|" + i.LengthInSec), loaded.Select(i => i.MediaName + "|" + i.FilePath + "|" + i.LengthInSec));
        }

        [Fact]
        public void GenerateMPCPL_WritesPlaylistIntoFolderOrSavePath()
        {
            string folder = Path.GetDirectoryName(TempPath("x"));
            List<string> files = new List<string> { "/films/a.avi", "/films/b.mkv" };

            string written = VideoPlaylist.GenerateMPCPL(files, folder);
            // With a third argument the playlist goes to that path, and the call returns it.
            string savedTo = VideoPlaylist.GenerateMPCPL(files, folder, Path.Combine(folder, "other.mpcpl"));

            // The returned path is joined with a backslash.
            Assert.Equal(folder + "\\playlist.mpcpl", written);
            // A MPCPLAYLIST header, then two lines per file numbered from 1 (type 0, then
            // filename), read back as UTF-16.
            string expected = "MPCPLAYLIST\r\n1,type,0\r\n1,filename,/films/a.avi\r\n2,type,0\r\n2,filename,/films/b.mkv\r\n";
            Assert.Equal(expected, File.ReadAllText(Path.Combine(folder, "playlist.mpcpl"), Encoding.Unicode));
            Assert.Equal(expected, File.ReadAllText(savedTo, Encoding.Unicode));
        }

        [Fact]
        public void GenerateASXPL_WritesEntryForEachFile()
        {
            string folder = Path.GetDirectoryName(TempPath("x"));

            string written = VideoPlaylist.GenerateASXPL(new[] { "/films/a.avi", "/films/b.mkv" }, folder);

            Assert.Equal(folder + "\\playlist.asx", written);
            // Each file becomes one Entry line, and the file is read with the default encoding.
            Assert.Equal("<ASX version = \"3.0\">\r\n<Entry><Ref href = \"/films/a.avi\"/></Entry>\r\n<Entry><Ref href = \"/films/b.mkv\"/></Entry>\r\n</ASX>\r\n",
                File.ReadAllText(Path.Combine(folder, "playlist.asx")));
        }

        [Fact]
        public void XspfPlaylist_WritesPlaylistToDriveC()
        {
            // Under MONO_IOMAP=all, C:\output.xspf is output.xspf in a directory "C:" of the working directory.
            string workingDirectory = Environment.CurrentDirectory;
            // The current directory belongs to the whole process, so it moves to a temp folder for
            // the "C:" directory and is restored in finally.
            Environment.CurrentDirectory = Path.GetDirectoryName(TempPath("x"));
            try
            {
                Directory.CreateDirectory("C:");

                // The constructor alone writes the playlist file.
                new XspfPlaylist();

                XmlDocument playlist = new XmlDocument();
                playlist.Load(Path.Combine("C:", "output.xspf"));
                XmlElement root = playlist.DocumentElement;
                Assert.Equal("playlist", root.Name);
                Assert.Equal("Wiedergabeliste", root["title"].InnerText);
                XmlElement track = root["trackList"]["track"];
                Assert.StartsWith("file:///", track["location"].InnerText);
                // The single track carries a fixed duration of 23445.
                Assert.Equal("23445", track["duration"].InnerText);
                Assert.Contains("sout=#transcode", track["extension"].InnerText);
                // vlc:option must sit in VLC's playlist extension namespace.
                Assert.Equal("http://www.videolan.org/vlc/playlist/ns/0/", track["extension"]["vlc:option"].NamespaceURI);
            }
            finally { Environment.CurrentDirectory = workingDirectory; }
        }
    }
}
