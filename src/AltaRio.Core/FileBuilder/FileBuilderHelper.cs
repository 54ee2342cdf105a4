using System;
using System.IO;
using System.Linq;

namespace AltaRio.Core.FileBuilder
{
    public static class FileBuilderHelper
    {
        private static readonly char[] Unsafe = Path.GetInvalidFileNameChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|', '\\', '/' }).Distinct().ToArray();

        /// <summary>
        /// The save path with characters that a file name (or Excel) cannot hold replaced by '_', and
        /// ending in ".xlsx".
        /// </summary>
        public static string MakeFileSafe(string path)
        {
            var folder = Path.GetDirectoryName(path);
            var name = new string(Path.GetFileName(path).Select(c => Unsafe.Contains(c) ? '_' : c).ToArray());
            if (!name.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                name += ".xlsx";
            }
            return string.IsNullOrEmpty(folder) ? name : Path.Combine(folder, name);
        }
    }
}
