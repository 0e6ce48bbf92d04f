// Replacement for the Id3Tag library, which no package registry serves: only the members that
// src/Media/Musik/Mp3.cs calls. It reads and writes real ID3v1 and ID3v2 tags by handing on to TagLibSharp.
using System;
using System.Collections.Generic;
using System.Text;
using Id3Tag.HighLevel;
using Id3Tag.HighLevel.Id3Frame;

namespace Id3Tag
{
    /// <summary>
    /// Only text-information and comment frames are carried across in this stub, by ReadV2Tag and
    /// by WriteV2Tag; other frames such as attached pictures or URL links are dropped and are lost
    /// when the tag is rewritten. The Id3Tag library also reads other frame types into its
    /// container.
    /// </summary>
    public class FileState
    {
        public bool Id3V1TagFound { get; set; }
        public bool Id3V2TagFound { get; set; }
    }

    public class Id3TagManager
    {
        public FileState GetTagsStatus(string filePath)
        {
            using (TagLib.File file = TagLib.File.Create(filePath))
            {
                return new FileState
                {
                    Id3V1TagFound = (file.TagTypesOnDisk & TagLib.TagTypes.Id3v1) != 0,
                    Id3V2TagFound = (file.TagTypesOnDisk & TagLib.TagTypes.Id3v2) != 0
                };
            }
        }

        public Id3V1Tag ReadV1Tag(string filePath)
        {
            using (TagLib.File file = TagLib.File.Create(filePath))
            {
                TagLib.Tag tag = file.GetTag(TagLib.TagTypes.Id3v1);
                return new Id3V1Tag
                {
                    Title = tag.Title ?? "",
                    Artist = tag.FirstPerformer ?? "",
                    Album = tag.Album ?? "",
                    Comment = tag.Comment ?? "",
                    Genre = tag.FirstGenre ?? "",
                    Year = tag.Year == 0 ? "" : tag.Year.ToString(),
                    TrackNumber = tag.Track == 0 ? "" : tag.Track.ToString()
                };
            }
        }

        public TagContainer ReadV2Tag(string filePath)
        {
            using (TagLib.File file = TagLib.File.Create(filePath))
            {
                TagContainer container = new TagContainer();
                TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2);
                foreach (TagLib.Id3v2.Frame frame in tag.GetFrames())
                {
                    if (frame is TagLib.Id3v2.TextInformationFrame)
                    {
                        // TagLib keeps frames in ID3v2.4 form ("(17)" becomes "17", TYER becomes TDRC); rendered
                        // in the tag's own version, a frame gives back its id and text as they stand in the file.
                        TagLib.ByteVector raw = frame.Render(Math.Max(tag.Version, (byte)3));
                        string content = raw.ToString((TagLib.StringType)raw[10], 11, raw.Count - 11).TrimEnd('\0');
                        container.Add(new TextFrame(raw.Mid(0, 4).ToString(TagLib.StringType.Latin1), content, Encoding.Unicode));
                    }
                    else if (frame is TagLib.Id3v2.CommentsFrame comment)
                        container.Add(new CommentFrame { Text = comment.Text });
                }
                return container;
            }
        }

        public void WriteV1Tag(string filePath, Id3V1Tag tagV1)
        {
            using (TagLib.File file = TagLib.File.Create(filePath))
            {
                TagLib.Tag tag = file.GetTag(TagLib.TagTypes.Id3v1, true);
                uint number;
                tag.Title = tagV1.Title;
                tag.Performers = new[] { tagV1.Artist };
                tag.Album = tagV1.Album;
                tag.Comment = tagV1.Comment;
                tag.Genres = new[] { tagV1.Genre ?? "" };
                tag.Year = uint.TryParse(tagV1.Year, out number) ? number : 0;
                tag.Track = uint.TryParse(tagV1.TrackNumber, out number) ? number : 0;
                file.Save();
            }
        }

        public void WriteV2Tag(string filePath, TagContainer tagV2)
        {
            using (TagLib.File file = TagLib.File.Create(filePath))
            {
                // The container replaces the file's ID3v2 tag as a whole.
                file.RemoveTags(TagLib.TagTypes.Id3v2);
                TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2, true);
                tag.Version = tagV2 is TagContainerV4 ? (byte)4 : (byte)3;
                foreach (IFrame frame in tagV2)
                {
                    if (frame is TextFrame text)
                        tag.SetTextFrame(text.Descriptor.Id, text.Content);
                    else if (frame is CommentFrame comment)
                        tag.Comment = comment.Text;
                }
                file.Save();
            }
        }
    }
}

namespace Id3Tag.HighLevel
{
    public enum FrameType
    {
        TextFrame,
        CommentFrame
    }

    public interface IFrame
    {
        FrameType Type { get; }
    }

    public class FrameDescriptor
    {
        public string Id { get; set; }
    }

    public class Id3V1Tag
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Comment { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public string TrackNumber { get; set; }
    }

    public class TagContainer : List<IFrame>
    {
    }

    public class TagContainerV4 : TagContainer
    {
    }

    public class Genre
    {
        public static readonly Genre Instance = new Genre();

        public string[] AllGenres => TagLib.Genres.Audio;

        public bool ContainsGenre(int id) => id >= 0 && id < AllGenres.Length;
    }
}

namespace Id3Tag.HighLevel.Id3Frame
{
    public class TextFrame : IFrame
    {
        public TextFrame(string id, string content, Encoding encoding)
        {
            Descriptor.Id = id;
            Content = content;
        }

        public FrameType Type => FrameType.TextFrame;
        public FrameDescriptor Descriptor { get; } = new FrameDescriptor();
        public string Content { get; set; }
    }

    public class CommentFrame : IFrame
    {
        public FrameType Type => FrameType.CommentFrame;
        public string Text { get; set; }
    }
}
