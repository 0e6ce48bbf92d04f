/*
 * Tests the static Mp3 class on temp files built byte by byte: MPEG audio frames, an ID3v2.3 tag
 * in front, or an ID3v1 tag at the end. Mp3 keeps tag values in static properties. ReadMp3Tag
 * fills them, and WriteMp3Tag writes them back to the file read last, so reads must come first.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GalveVel.Media.Musik;
using Xunit;

namespace GalveVel.Tests
{
    public class Mp3Tests
    {
        // N MPEG-1 layer III frames (128 kbit/s, 44100 Hz) of 417 bytes: N * 1152 / 44100 seconds.
        internal static byte[] MpegFrames(int count)
        {
            // By the MPEG frame-length rule, 144 × 128000 / 44100 = 417.96, so an unpadded frame
            // is 417 bytes. Only the 4 header bytes are set and the rest stays zero.
            byte[] audio = new byte[count * 417];
            for (int i = 0; i < count; i++)
                new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.CopyTo(audio, i * 417);
            return audio;
        }

        static byte[] Id3v2Frame(string id, byte[] body)
        {
            // ID3v2.3 frame sizes are plain 4-byte big-endian numbers, followed by two zero flag
            // bytes.
            byte[] size = BitConverter.GetBytes(body.Length).Reverse().ToArray();
            return Encoding.ASCII.GetBytes(id).Concat(size).Concat(new byte[2]).Concat(body).ToArray();
        }

        /// <summary>
        /// The leading 0 is the text-encoding byte that selects ISO-8859-1.
        /// </summary>
        static byte[] Text(string id, string text) => Id3v2Frame(id, new byte[] { 0 }.Concat(Encoding.GetEncoding("ISO-8859-1").GetBytes(text)).ToArray());

        static byte[] Id3v2Tag(params byte[][] frames)
        {
            byte[] body = frames.SelectMany(f => f).ToArray();
            int n = body.Length;
            // A version 3.0 header with no flags. The size is synchsafe, 7 bits per byte: n = 200
            // gives 0, 0, 1, 72, since 200 = 1 × 128 + 72.
            byte[] header = { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, (byte)(n >> 21 & 0x7F), (byte)(n >> 14 & 0x7F), (byte)(n >> 7 & 0x7F), (byte)(n & 0x7F) };
            return header.Concat(body).ToArray();
        }

        static byte[] Id3v1Tag(string title, string artist, string album, string year, string comment, byte track, byte genre)
        {
            // ID3v1 layout: 128 bytes starting with "TAG", title at 3, artist at 33, album at 63,
            // year at 93 and comment at 97. Byte 126 holds the track (with byte 125 left zero) and
            // byte 127 the genre index.
            byte[] tag = new byte[128];
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            latin1.GetBytes("TAG").CopyTo(tag, 0);
            latin1.GetBytes(title).CopyTo(tag, 3);
            latin1.GetBytes(artist).CopyTo(tag, 33);
            latin1.GetBytes(album).CopyTo(tag, 63);
            latin1.GetBytes(year).CopyTo(tag, 93);
            latin1.GetBytes(comment).CopyTo(tag, 97);
            tag[126] = track;
            tag[127] = genre;
            return tag;
        }

        static string TempFile(byte[] content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp3");
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void ReadMp3Tag_ReadsId3v2Frames()
        {
            string path = TempFile(Id3v2Tag(Text("TIT2", "Song"), Text("TALB", "Album"), Text("TPE1", "Artist"),
                Text("TYER", "1999"), Text("TRCK", "7"), Text("TCON", "(17)"),
                Id3v2Frame("COMM", new byte[] { 0, (byte)'e', (byte)'n', (byte)'g', 0 }.Concat(Encoding.ASCII.GetBytes("Nice")).ToArray()))
                .Concat(MpegFrames(20)).ToArray());

            Mp3.ReadMp3Tag(path);

            Assert.Equal(new[] { "Song", "Album", "Artist", "1999", "7", "Rock", "Nice" },
                new[] { Mp3.Title, Mp3.Album, Mp3.Artist, Mp3.Year, Mp3.TrackNumber, Mp3.Genre, Mp3.Comment });
        }

        [Fact]
        public void ReadMp3Tag_ReadsId3v1Tag()
        {
            string path = TempFile(MpegFrames(20).Concat(Id3v1Tag("Old", "Band", "Disc", "1985", "Hi", 3, 17)).ToArray());

            Mp3.ReadMp3Tag(path);

            Assert.Equal(new[] { "Old", "Band", "Disc", "1985", "3", "Rock", "Hi" },
                new[] { Mp3.Title, Mp3.Artist, Mp3.Album, Mp3.Year, Mp3.TrackNumber, Mp3.Genre, Mp3.Comment });
        }

        [Fact]
        public void ReadMp3Tag_MissingFile_LeavesPropertiesEmpty()
        {
            Mp3.Title = "stale";

            // A missing file must reset the properties to empty strings rather than throw or keep
            // the stale values.
            Mp3.ReadMp3Tag(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp3"));

            Assert.Equal("", Mp3.Title);
            Assert.Equal("", Mp3.Artist);
        }

        [Fact]
        public void WriteMp3Tag_WritesChangedValues()
        {
            // The file starts with no tag at all, so the write must create one.
            string path = TempFile(MpegFrames(20));
            Mp3.ReadMp3Tag(path);
            Mp3.Title = "New Title";
            Mp3.Artist = "New Artist";
            Mp3.Album = "New Album";
            Mp3.Year = "2001";
            Mp3.TrackNumber = "4";
            Mp3.Genre = "Jazz";
            Mp3.Comment = "New Comment";

            Mp3.WriteMp3Tag();
            Mp3.ReadMp3Tag(path);

            Assert.Equal(new[] { "New Title", "New Artist", "New Album", "2001", "4", "Jazz", "New Comment" },
                new[] { Mp3.Title, Mp3.Artist, Mp3.Album, Mp3.Year, Mp3.TrackNumber, Mp3.Genre, Mp3.Comment });
            // While this handle holds the file exclusively, the write must surface an IOException,
            // which shows it writes to the same path.
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Throws<IOException>(() => Mp3.WriteMp3Tag());
        }

        [Fact]
        public void GetLength_ReturnsSecondsAndSetsLength()
        {
            string path = TempFile(MpegFrames(3000));

            double seconds = Mp3.GetLength(path);

            // 3000 × 1152 / 44100 = 78.37 s, checked within ±1. Length drops the fraction: 78 s
            // gives "00:01:18".
            Assert.InRange(seconds, 3000 * 1152 / 44100.0 - 1, 3000 * 1152 / 44100.0 + 1);
            Assert.Equal("00:01:18", Mp3.Length);
        }
    }
}
