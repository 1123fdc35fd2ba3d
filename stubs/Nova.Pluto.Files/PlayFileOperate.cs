// Stand-in for the playlist library's file operations: the one plain playlist file format that
// PlutoManager's editors write and its publish window reads, and the conversion of old playlist
// files. Written from PlutoManager's calls.
//
// Format (UTF-8 text, one entry a line):
//   #PlutoPlayList 2
//   Type=Program            (media playlist) or Type=Sign (text playlist)
//   TextProperty=...        (sign playlist: its default text settings, optional)
//   Item=...                (a media file path, or a line of text for a sign playlist; in order)
// The old format is a file without that header: one full media file path a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nova.Pluto.Files
{
    /// <summary>The content of one playlist file.</summary>
    public class PlayFileInfo
    {
        /// <summary>True for a text (sign) playlist, false for a media playlist.</summary>
        public bool IsSignList;

        /// <summary>Default text settings of a sign playlist.</summary>
        public string TextProperty = "";

        /// <summary>Media file paths (media playlist) or text lines (sign playlist), in play order.</summary>
        public List<string> Items = new List<string>();
    }

    /// <summary>Reads, writes and converts playlist files.</summary>
    public static class PlayFileOperate
    {
        private const string Header = "#PlutoPlayList 2";

        /// <summary>
        /// Converts an old playlist file to the current format, written into newFolder under the
        /// same name. A file already in the current format is left as it is; when the file cannot
        /// be read, errorMsg is set to the reason and nothing is written.
        /// </summary>
        public static void ConvertOldFileToNewFile(string oldFile, string newFolder, ref string errorMsg)
        {
            bool isOld;
            string error = "";
            PlayFileInfo info = Read(oldFile, out isOld, ref error);
            if (info == null)
            {
                errorMsg = error;
                return;
            }
            if (!isOld)
            {
                return;
            }
            SavePlayFile(Path.Combine(newFolder, Path.GetFileName(oldFile)), info, ref errorMsg);
        }

        /// <summary>Writes a playlist file (creating its folder); false with errorMsg set on failure.</summary>
        public static bool SavePlayFile(string fileName, PlayFileInfo info, ref string errorMsg)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(Header);
            text.AppendLine("Type=" + (info.IsSignList ? "Sign" : "Program"));
            if (info.IsSignList)
            {
                text.AppendLine("TextProperty=" + info.TextProperty);
            }
            foreach (string item in info.Items)
            {
                text.AppendLine("Item=" + item.Replace("\r", " ").Replace("\n", " "));
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = fileName + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a playlist file in the current format (an old file is read too); null with
        /// errorMsg set when it cannot be read.
        /// </summary>
        public static PlayFileInfo ReadPlayFile(string fileName, ref string errorMsg)
        {
            bool isOld;
            return Read(fileName, out isOld, ref errorMsg);
        }

        private static PlayFileInfo Read(string fileName, out bool isOld, ref string errorMsg)
        {
            isOld = false;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                errorMsg = fileName + ": " + ex.Message;
                return null;
            }

            PlayFileInfo info = new PlayFileInfo();
            isOld = lines.Length == 0 || lines[0].Trim() != Header;
            for (int i = isOld ? 0 : 1; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.IndexOf('\0') >= 0)
                {
                    errorMsg = fileName + ": not a text file";
                    return null;
                }
                if (isOld)
                {
                    // Old format: each non-blank line is the full path of a media file.
                    line = line.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (line.IndexOfAny(Path.GetInvalidPathChars()) >= 0
                        || !(Path.IsPathRooted(line) || (line.Length > 2 && line[1] == ':')))
                    {
                        errorMsg = fileName + ": line " + (i + 1) + " is not a file path";
                        return null;
                    }
                    info.Items.Add(line);
                    continue;
                }

                int sep = line.IndexOf('=');
                string key = sep > 0 ? line.Substring(0, sep) : line.Trim();
                string value = sep > 0 ? line.Substring(sep + 1) : "";
                if (key.Length == 0)
                {
                    continue;
                }
                if (key == "Type" && (value == "Program" || value == "Sign"))
                {
                    info.IsSignList = value == "Sign";
                }
                else if (key == "TextProperty")
                {
                    info.TextProperty = value;
                }
                else if (key == "Item")
                {
                    info.Items.Add(value);
                }
                else
                {
                    errorMsg = fileName + ": line " + (i + 1) + " is not understood";
                    return null;
                }
            }
            if (isOld && info.Items.Count == 0)
            {
                errorMsg = fileName + ": not a playlist";
                return null;
            }
            return info;
        }
    }
}
