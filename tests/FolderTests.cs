/*
 * Tests the static Folder helpers on fresh temp folders built by NewFolder. Each file's content is
 * its own relative path, so expected sizes follow from path lengths.
 */
using System;
using System.IO;
using GalveVel.FileFunctions;
using Xunit;

namespace GalveVel.Tests
{
    public class FolderTests
    {
        static string NewFolder(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (string file in files)
            {
                string path = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Writing the relative path as content makes each file's size predictable, for
                // example 5 bytes for "a.txt".
                File.WriteAllText(path, file);
            }
            return folder;
        }

        [Fact]
        public void FolderInformation_SizeNameCreationTimeAndFreeSpace()
        {
            string folder = NewFolder("a.txt", Path.Combine("sub", "bb.txt"));

            // With a one-character separator this is 5 + 10 = 15 bytes, so the size must include
            // files in subfolders.
            Assert.Equal("a.txt".Length + Path.Combine("sub", "bb.txt").Length, Folder.GetFolderSize(folder));
            Assert.Equal(Path.GetFileName(folder), Folder.GetFolderName(folder));
            Assert.InRange(Folder.GetFolderCreationTime(folder), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // The drive is taken from the path's first character, so the free space must lie
            // between 1 byte and that drive's total size.
            Assert.InRange(Folder.GetFreeSpaceFromFolder(folder), 1, new DriveInfo(folder.Substring(0, 1)).TotalSize);
        }

        [Fact]
        public void GetFilmTypeByFolder_TakesFirstPatternOfListThatMatches()
        {
            // The .mkv in subfolder cd1 wins over the top-level .avi, and .ifo wins over .mp4, so
            // the pattern order decides, not where the file lies. No match gives "unknown".
            Assert.Equal("mkv", Folder.GetFilmTypeByFolder(NewFolder("b.avi", Path.Combine("cd1", "a.mkv"))));
            Assert.Equal("ifo", Folder.GetFilmTypeByFolder(NewFolder(Path.Combine("video_ts", "video_ts.ifo"), "menu.mp4")));
            Assert.Equal("unknown", Folder.GetFilmTypeByFolder(NewFolder("readme.txt")));
        }

        [Fact]
        public void CopyOrMoveFilesFromFolderToNewFolder_MovesIntoNewFolderOnSameRoot()
        {
            string oldFolder = NewFolder("a.txt", Path.Combine("sub", "b.txt"));
            string newFolder = NewFolder("kept.txt");

            // The target already exists and holds kept.txt, so the call must merge the files into
            // it and then remove the old folder.
            Folder.CopyOrMoveFilesFromFolderToNewFolder(oldFolder, newFolder);

            Assert.False(Directory.Exists(oldFolder));
            Assert.True(File.Exists(Path.Combine(newFolder, "a.txt")));
            Assert.True(File.Exists(Path.Combine(newFolder, "sub", "b.txt")));
            Assert.True(File.Exists(Path.Combine(newFolder, "kept.txt")));
        }

        [Fact]
        public void DeleteAllRarFilesInFolder_DeletesOnlyRarFiles()
        {
            // c.r00 must survive, so only the .rar extension counts, in subfolders too.
            string folder = NewFolder("a.rar", Path.Combine("sub", "b.rar"), "c.r00", "d.txt");

            Folder.DeleteAllRarFilesInFolder(folder);

            string[] left = Array.ConvertAll(Directory.GetFiles(folder, "*", SearchOption.AllDirectories), Path.GetFileName);
            Array.Sort(left);
            Assert.Equal(new[] { "c.r00", "d.txt" }, left);
        }
    }
}
