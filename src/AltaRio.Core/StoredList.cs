using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AltaRio.Core
{
    /// <summary>
    /// A list stored as a plain text file in the AltaRio config folder, one item a line. Items are
    /// trimmed and blank lines are dropped on the way in.
    /// </summary>
    public static class StoredList
    {
        private static readonly string[] LineBreaks = { "\r\n", "\n", "\r" };

        public static string[] Read(string fileName)
        {
            string path = AppDataFolder.File(fileName);
            return File.Exists(path) ? Clean(File.ReadAllLines(path)) : new string[0];
        }

        public static void Write(string fileName, IEnumerable<string> items)
        {
            File.WriteAllLines(AppDataFolder.File(fileName), Clean(items ?? new string[0]));
        }

        /// <summary>Stores a text view's text, one item a line.</summary>
        public static void WriteText(string fileName, string text)
        {
            Write(fileName, (text ?? string.Empty).Split(LineBreaks, StringSplitOptions.None));
        }

        private static string[] Clean(IEnumerable<string> items)
        {
            return items.Where(item => item != null).Select(item => item.Trim()).Where(item => item.Length > 0).ToArray();
        }
    }
}
