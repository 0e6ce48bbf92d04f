/*
 * Reads and writes ID3 tags of one MP3 file through a set of static properties that act as a
 * shared buffer. ReadMp3Tag clears the buffer, fills it from the ID3v1 tag and then overwrites it
 * with any ID3v2 text and comment frames. WriteMp3Tag writes the buffer back as both tag versions
 * to the FilePath left by the last read. GetLength measures the playing time with DirectX and
 * stores it in Length. All callers share one buffer, so a read, edits and a write on different
 * files must not overlap.
 */
using System;
using System.Linq;
using System.Text;
using Id3Tag;
using Id3Tag.HighLevel;
using Id3Tag.HighLevel.Id3Frame;
using Microsoft.DirectX.AudioVideoPlayback;

namespace GalveVel.Media.Musik
{
    public static class Mp3
    {
        public static String Title { get; set; }
        public static String Album { get; set; }
        public static String Artist { get; set; }
        public static String Comment { get; set; }
        public static String Genre { get; set; }
        public static String TrackNumber { get; set; }
        public static String Year { get; set; }
        public static String Length { get; set; }

        public static String FilePath { get; set; }

        /// <summary>
        /// Resets every field to an empty string so that values from the previously read file never
        /// leak into the next one.
        /// </summary>
        static void Init()
        {
            Title = "";
            Album = "";
            Artist = "";
            Comment = "";
            Genre= "";
            TrackNumber = "";
            Year = "";
            Length = "";
            FilePath = "";
        }
        public static void ReadMp3Tag(String filePath)
        {
            Init();
            // FilePath is set before the status check, so it stays set even when that check fails
            // and the method returns early.
            FilePath = filePath;
            Id3TagManager id3TagManager = new Id3TagManager();

            Id3V1Tag tagV1 = new Id3V1Tag();
            TagContainer tagV2;

            FileState tagFileState = null;
            try
            {
                tagFileState = id3TagManager.GetTagsStatus(filePath);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                // The v1 values are loaded first so that any v2 frame found below overrides them.
                // Fields with no v2 frame keep their v1 value.
                if (tagFileState.Id3V1TagFound)
                {
                    tagV1 = id3TagManager.ReadV1Tag(filePath);
                    Album = tagV1.Album;
                    Artist = tagV1.Artist;
                    Comment= tagV1.Comment;
                    Genre= tagV1.Genre;
                    Title = tagV1.Title;
                    TrackNumber= tagV1.TrackNumber;
                    Year = tagV1.Year;
                }
            }
            catch (Exception) { };
            
            try
            {
                if (tagFileState.Id3V2TagFound)
                {
                    tagV2 = id3TagManager.ReadV2Tag(filePath);
                    foreach (IFrame iFrame in tagV2)
                    {
                        // Only text and comment frames are used. When several comment frames
                        // exist, the last one read wins.
                        if (iFrame.Type == FrameType.TextFrame | iFrame.Type == FrameType.CommentFrame)
                        {
                            TextFrame textFrame;
                            CommentFrame commentFrame;

                            if (iFrame.Type == FrameType.TextFrame)
                            {
                                textFrame = (TextFrame)iFrame;

                                switch (textFrame.Descriptor.Id)
                                {
                                    case "TIT2":
                                        Title = textFrame.Content;
                                        break;
                                    case "TALB":
                                        Album = textFrame.Content;
                                        break;
                                    case "TYER":
                                        Year= textFrame.Content;
                                        break;
                                    case "TRCK":
                                        TrackNumber= textFrame.Content;
                                        break;
                                    case "TPE1":
                                        Artist= textFrame.Content;
                                        break;
                                    case "TCON":
                                        if (textFrame.Content.StartsWith("(") && textFrame.Content.Contains(")"))
                                        {
                                            // For "(17)Rock", ")" is at index 3, so Substring(1,
                                            // 2) gives "17". That number is looked up in the
                                            // library's genre list, and a number the list lacks
                                            // leaves Genre unchanged.
                                            String genreStr = textFrame.Content.Substring(1, textFrame.Content.IndexOf(")") - 1);
                                            int genreInt = 0;
                                            if (Int32.TryParse(genreStr, out genreInt))
                                            {
                                                if (Id3Tag.HighLevel.Genre.Instance.ContainsGenre(genreInt))
                                                    Genre= Id3Tag.HighLevel.Genre.Instance.AllGenres[genreInt];
                                            }
                                            break;
                                        }                                      
                                       else
                                           Genre = textFrame.Content;
                                        break;
                                    case "TLEN":                                      
                                        Length = textFrame.Content;
                                        break;
                                }
                            }
                            else
                            {
                                commentFrame = (CommentFrame)iFrame;
                                Comment = commentFrame.Text;
                            }
                        }
                    }
                }
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Nothing is written while FilePath is empty, which is its state after Init. Any exception
        /// from the library reaches the caller.
        /// </summary>
        public static void WriteMp3Tag()
        {
            if (FilePath != "")
            {
                Id3TagManager id3TagManager = new Id3TagManager();

                // create the tag container
                TagContainerV4 tagV2 = new TagContainerV4();

                // create the id3v1.1 tag
                Id3V1Tag tagV1 = new Id3V1Tag();
                tagV1.Album = Album;
                tagV1.Artist = Artist;
                tagV1.Title = Title;
                tagV1.TrackNumber = TrackNumber;
                tagV1.Year = Year;
                tagV1.Comment = Comment;
                tagV1.Genre = Genre;

                // Both tag versions get the same values, written with Encoding.Default. Length
                // exists only in the v2 tag because the v1 tag has no field for it.
                tagV2.Add(new TextFrame("TIT2", Title, Encoding.Default));
                tagV2.Add(new TextFrame("TALB", Album, Encoding.Default));
                tagV2.Add(new TextFrame("TYER", Year, Encoding.Default));
                tagV2.Add(new TextFrame("TRCK", TrackNumber, Encoding.Default));
                tagV2.Add(new TextFrame("TPE1", Artist, Encoding.Default));
                tagV2.Add(new TextFrame("TCON", Genre, Encoding.Default));
                tagV2.Add(new TextFrame("TLEN", Length, Encoding.Default));
                tagV2.Add(new CommentFrame { Text = Comment });
            
                id3TagManager.WriteV1Tag(FilePath, tagV1);
                id3TagManager.WriteV2Tag(FilePath, tagV2);
            }
        }

        public static double GetLength(String filePath)
        {

            double length = 0;
            try
            {
                // Duration is given in seconds as a double, and the returned value is the same
                // seconds.
                Audio audioInfo = new Audio(filePath);
                length = audioInfo.Duration;
                // 245.5 seconds gives 2,455,000,000 ticks, which formats as "00:04:05". TimeOfDay
                // drops whole days, so a duration of 24 hours or more wraps around.
                Length = new DateTime(Convert.ToInt64(TimeSpan.TicksPerSecond * length)).TimeOfDay.ToString(@"hh\:mm\:ss");
                audioInfo.Dispose();
            }
            catch (Exception)
            {
            }
            // Returns 0, and leaves Length unchanged, when DirectX cannot open or measure the
            // file.
            return length;
        }
    }
}
