using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AltaRio.Core.FileBuilder
{
    /// <summary>Merges a CSV file's columns (a Screaming Frog export or any other) into the URL rows by URL.</summary>
    internal static class CsvMerger
    {
        /// <summary>The URL column's header names known to the URL import (UrlFileExtracter).</summary>
        private static readonly string[] UrlHeaders = { "url", "links", "urlfrom", "address", "source url", "referring page url" };

        public static void Merge(string csvFile, Sheet sheet, string urlColumn)
        {
            var text = File.ReadAllText(csvFile);
            var firstLine = new StringReader(text).ReadLine() ?? string.Empty;
            var rows = new CsvParser(firstLine.IndexOf('\t') >= 0 ? '\t' : ',').Parse(new StringReader(text));
            if (rows.Length == 0)
            {
                return;
            }

            // With no known header the file has no header row: the URL column is the first one
            // holding an address, and the other columns are numbered.
            int urlIndex = Array.FindIndex(rows[0], name => UrlHeaders.Contains((name ?? string.Empty).Trim().ToLowerInvariant()));
            bool hasHeader = urlIndex >= 0;
            if (!hasHeader)
            {
                urlIndex = Math.Max(0, Array.FindIndex(rows[0], cell => cell.StartsWith("http", StringComparison.OrdinalIgnoreCase)));
            }

            var columns = new Dictionary<int, string>();
            for (int i = 0; i < rows.Max(row => row.Length); i++)
            {
                if (i == urlIndex)
                {
                    continue;
                }
                var name = hasHeader && i < rows[0].Length && !string.IsNullOrWhiteSpace(rows[0][i]) ? rows[0][i].Trim() : "Column " + (i + 1);
                while (sheet.Columns.Contains(name))
                {
                    name += " (CSV)";
                }
                sheet.Columns.Add(name);
                columns[i] = name;
            }

            var byUrl = new Dictionary<string, string[]>();
            foreach (var row in rows.Skip(hasHeader ? 1 : 0).Where(row => row.Length > urlIndex))
            {
                var key = Key(row[urlIndex]);
                if (!byUrl.ContainsKey(key))
                {
                    byUrl.Add(key, row);
                }
            }

            foreach (var cells in sheet.Rows)
            {
                if (byUrl.TryGetValue(Key(cells[urlColumn] as string), out var row))
                {
                    foreach (var column in columns.Where(column => column.Key < row.Length))
                    {
                        cells[column.Value] = row[column.Key];
                    }
                }
            }
        }

        private static string Key(string url)
        {
            return (url ?? string.Empty).Trim().TrimEnd('/');
        }
    }
}
