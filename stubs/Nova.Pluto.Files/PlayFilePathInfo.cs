// Stand-in for the playlist library's path helper (where playlist files are kept and which files
// of a folder are playlists). Written from PlutoManager's calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Nova.Pluto.Files
{
    /// <summary>
    /// Where playlists live: the playlist directory chosen by the user; a playlist is a file of
    /// that folder ending in <see cref="PlayListExtension"/>.
    /// </summary>
    public static class PlayFilePathInfo
    {
        /// <summary>Extension of a playlist file.</summary>
        public const string PlayListExtension = ".playlist";

        /// <summary>
        /// The full path of the folder that holds the playlists of a playlist directory setting;
        /// an empty setting means the user's documents folder.
        /// </summary>
        public static string GetPlayListSaveFolder(string playListDirectory)
        {
            if (string.IsNullOrEmpty(playListDirectory))
            {
                playListDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            return Path.GetFullPath(playListDirectory);
        }

        /// <summary>The playlist files of a folder, sorted by name; empty when the folder is missing.</summary>
        public static List<string> GetPlayListPathList(string playListFolder)
        {
            List<string> files = new List<string>();
            if (Directory.Exists(playListFolder))
            {
                files.AddRange(Directory.GetFiles(playListFolder, "*" + PlayListExtension));
                files.Sort(StringComparer.OrdinalIgnoreCase);
            }
            return files;
        }
    }
}
