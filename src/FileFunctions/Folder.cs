/*
 * Offers folder helpers on top of System.IO and the Visual Basic FileSystem class: total size,
 * name, creation time, free drive space, a guess of the media type from the files inside, moving
 * or copying a folder, and deleting .rar files. Every method is static and keeps no state, so they
 * can be called in any order.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;

namespace GalveVel.FileFunctions
{
    public static class Folder
    {
        /// <summary>
        /// Adds up the Length of every file in the folder and all its subfolders. An empty tree
        /// gives 0, and an unreadable subfolder makes GetFiles throw before any total is returned.
        /// </summary>
        public static long GetFolderSize(String folderPathPar)
        {
            long folderSize = 0;
            DirectoryInfo di = new DirectoryInfo(folderPathPar);
            foreach (var fi in di.GetFiles("*", System.IO.SearchOption.AllDirectories))
            {
                folderSize += fi.Length;
            }
            return folderSize;
        }
        public static String GetFolderName(String path)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            return di.Name;
        }

        public static DateTime GetFolderCreationTime(String path)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            return di.CreationTime;
        }

        public static long GetFreeSpaceFromFolder(String folderPar)
        {
            // Only the first character is used as the drive letter, so "D:\Movies" asks about
            // drive D. The path must therefore start with a drive letter.
            DriveInfo dinfo = new DriveInfo(folderPar.Substring(0, 1));
            return dinfo.AvailableFreeSpace;
        }

        public static String GetFilmTypeByFolder(String folderPathPar)
        {
            // The patterns are tried in this order and the first one with any match wins, so a
            // folder holding both .mkv and .avi files reports "mkv".
            String[] words = { "*.mpls", "*.mkv", "*.avi", "*.divx", "*.mpg", "*.ogm", "*.mpeg", "*.ts", "*.m2ts", 
                             "video_ts.ifo", "*.nrg", "*.iso", "*.img", "*.wmv", "*.mp4" };
            String[] files = Directory.GetFiles(folderPathPar, words[0], System.IO.SearchOption.AllDirectories);
            int ind = 0;
            do
            {
                files = Directory.GetFiles(folderPathPar, words[ind], System.IO.SearchOption.AllDirectories);
                ind++;
            } while ((files.Count() == 0) & (ind < words.Count()));
            // The loop leaves ind one past the last pattern it tried. With only .avi files,
            // patterns 0 and 1 find nothing, pattern 2 matches, ind becomes 3 and is stepped back
            // to 2.
            ind--;

            if (files.Count() > 0)
            {
                // Returns the text after the last dot of the winning pattern, such as "avi", or
                // "ifo" for the video_ts.ifo entry. If nothing matched, files is empty and
                // "unknown" is returned.
                return words[ind].Substring(words[ind].LastIndexOf(Convert.ToChar(".")) + 1);
            }
            else
                return "unknown";
        }

        public static void CopyOrMoveFilesFromFolderToNewFolder(String oldFolderPar, String newFolderPar)
        {
            if (!Directory.Exists(newFolderPar))
            {
                Directory.CreateDirectory(newFolderPar);
            }

            DirectoryInfo oldDirectory = new DirectoryInfo(oldFolderPar);
            DirectoryInfo newDirectory = new DirectoryInfo(newFolderPar);
            // Both paths on the same root, such as "C:\", lead to a move. Different roots lead to
            // a copy that shows the Visual Basic progress and error dialogs and leaves the source
            // folder in place.
            if (oldDirectory.Root.ToString() == newDirectory.Root.ToString())
            {
                FileSystem.MoveDirectory(oldFolderPar, newFolderPar);

            }
            else
                FileSystem.CopyDirectory(oldFolderPar, newFolderPar,
                                          UIOption.AllDialogs);
        }

        public static void DeleteAllRarFilesInFolder(String folder)
        {
            // The search includes subfolders, so every matching file below the folder is deleted.
            String[] arrayrar = Directory.GetFiles(folder, "*.rar", System.IO.SearchOption.AllDirectories);
            foreach (String delrar in arrayrar)
            {
                File.Delete(delrar);
            }
        }
    }
}
