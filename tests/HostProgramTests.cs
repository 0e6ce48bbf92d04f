using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GalveVel.FileFunctions;
using GalveVel.Media.VLC_Streaming;
using Xunit;

namespace GalveVel.Tests
{
    // Explorer, DAEMON Tools and VLC are the stand-in scripts of stubs/, which record their arguments in HOST_STUB_LOG.
    public class HostProgramTests
    {
        /// <summary>
        /// Four parent directories above the test assembly's folder lead to the project folder that
        /// holds stubs.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HostProgramTests).Assembly.Location), "..", "..", "..", "..", "stubs"));
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own log and sees
        /// only its own records.
        /// </summary>
        readonly string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

        public HostProgramTests()
        {
            Environment.SetEnvironmentVariable("HOST_STUB_LOG", log);
            // The environment belongs to the process, so the check keeps repeated constructors
            // from prepending the folder again for every test.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(Stubs))
                Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        // The lines the stand-ins have recorded once there are count of them, waiting at most five seconds.
        string[] Recorded(int count)
        {
            // After the timeout it returns whatever is there, so an assertion fails on a short
            // array instead of hanging; a log that never appears gives an empty array.
            for (int i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++)
                Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        [Fact]
        public void StartFile_MountsImagesWithDaemonToolsAndOpensOtherFilesWithExplorer()
        {
            MyFile.StartFile("/films/My Disc.ISO", Path.Combine(Stubs, "daemon.exe"));
            // Waiting for the first record before the second call keeps the two lines in call
            // order.
            Recorded(1);
            MyFile.StartFile("/films/notes.txt", Path.Combine(Stubs, "daemon.exe"));

            // The upper-case .ISO is still expected to be mounted, with the "0," mount prefix
            // before the path; any other file goes to Explorer.
            Assert.Equal(new[] { "daemon.exe -mount 0,/films/My Disc.ISO", "explorer.exe /films/notes.txt" }, Recorded(2));
        }

        [Fact]
        public void Open_Stream_StartsVlcWithFileAndParameterAndReplacesRunningOne()
        {
            VlcStreaming.PathToVLC = Path.Combine(Stubs, "vlc.exe");
            VlcStreaming.Filename = "/films/a b.mpg";
            try
            {
                VlcStreaming.Open_Stream(":sout=#std{access=http}");
                Assert.Equal(new[] { "vlc.exe /films/a b.mpg :sout=#std{access=http}" }, Recorded(1));
                var first = VlcStreaming.VlcProcess;

                // Opening a second stream must end the process started by the first call;
                // WaitForExit returns true once it has exited within 5 seconds.
                VlcStreaming.Open_Stream(":sout=#other");
                Assert.True(first.WaitForExit(5000));

                VlcStreaming.CloseVlc();
                Assert.True(VlcStreaming.VlcProcess.WaitForExit(5000));
            }
            finally { VlcStreaming.CloseVlc(); }
        }

        [Fact]
        public void Open_Stream_WithoutFilename_ThrowsParameterMissing()
        {
            VlcStreaming.PathToVLC = Path.Combine(Stubs, "vlc.exe");
            VlcStreaming.Filename = "";

            // An empty Filename counts as missing and is reported by an exception with this exact
            // message.
            Assert.Equal("parameter missing", Assert.Throws<Exception>(() => VlcStreaming.Open_Stream(":sout")).Message);
        }

        [Fact]
        public void OpenPlaylist_Stream_WritesPlaylistAndStartsVlcWithIt()
        {
            VlcStreaming.PathToVLC = Path.Combine(Stubs, "vlc.exe");
            VlcStreaming.Filenames = new[] { "/films/a.mpg", "/films/b.mpg" };
            try
            {
                VlcStreaming.OpenPlaylist_Stream(":sout=#std");

                string playlist = File.ReadAllText(Path.Combine(Application.StartupPath, "streaminplaylist.asx"));
                Assert.Contains("<Ref href = \"/films/a.mpg\"/>", playlist);
                Assert.Contains("<Ref href = \"/films/b.mpg\"/>", playlist);
                // The playlist path is joined with a backslash, so the expected line uses "\\" on
                // every platform.
                Assert.Equal("vlc.exe " + Application.StartupPath + "\\streaminplaylist.asx :sout=#std", Recorded(1).Single());
            }
            finally { VlcStreaming.CloseVlc(); }
        }
    }
}
