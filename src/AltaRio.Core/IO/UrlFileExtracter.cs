using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AltaRio.Core.IO
{
    /// <summary>
    /// Finds the URLs in CSV, TSV and TXT files. The URL column is the first column of the first row
    /// with a known header (url, links, urlfrom, address, source url, referring page url), else the
    /// first cell starting with "http" in the first row that has one; that column then holds for
    /// the rest of the file. TSV files are split on tabs, the others on commas.
    /// </summary>
    public static class UrlFileExtracter
    {
        private static readonly string[] _headers = { "url", "links", "urlfrom", "address", "source url", "referring page url" };

        /// <summary>The URLs found in the files, each once, less those that dataUrls already holds.</summary>
        public static List<string> Extract(List<string> filePaths, List<string> dataUrls)
        {
            var found = new List<string>();
            foreach (var filePath in filePaths)
            {
                string[][] rows;
                try
                {
                    var separator = string.Equals(Path.GetExtension(filePath), ".tsv", StringComparison.OrdinalIgnoreCase) ? '\t' : ',';
                    using (var reader = new StreamReader(filePath))
                    {
                        rows = new CsvParser(separator).Parse(reader);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    continue;
                }

                found.AddRange(FromRows(rows));
            }

            return found.Except(dataUrls).ToList();
        }

        private static List<string> FromRows(string[][] rows)
        {
            var urls = new List<string>();
            var index = -1;

            for (int i = 0; i < rows.Length; i++)
            {
                var row = rows[i];
                if (index == -1 && i == 0)
                {
                    index = Array.FindIndex(row, cell => Array.IndexOf(_headers, cell.ToLowerInvariant()) > -1);
                    if (index > -1)
                    {
                        continue;
                    }
                }

                if (index == -1)
                {
                    index = Array.FindIndex(row, cell => cell.StartsWith("http", StringComparison.OrdinalIgnoreCase));
                    if (index == -1)
                    {
                        break;
                    }
                }

                if (row.Length > index && !string.IsNullOrEmpty(row[index]))
                {
                    urls.Add(row[index]);
                }
            }

            return urls;
        }
    }
}
