using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AltaRio.Core.FileBuilder
{
    /// <summary>Merges a CSV file's columns (a Screaming Frog export or any other) into the URL rows by URL.</summary>
    internal static class CsvMerger
    {
        private static readonly string[] UrlHeaders = { "Address", "URL", "Url", "Link" };

        public static void Merge(string csvFile, Sheet sheet, string urlColumn)
        {
            string[][] rows;
            using (var reader = new StreamReader(csvFile))
            {
                rows = Parse(reader);
            }
            if (rows.Length == 0)
            {
                return;
            }

            var header = rows[0];
            int urlIndex = Array.FindIndex(header, name => UrlHeaders.Any(known => string.Equals(known, name?.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (urlIndex < 0)
            {
                urlIndex = Math.Max(0, Array.FindIndex(rows.Length > 1 ? rows[1] : header, cell => cell != null && cell.StartsWith("http", StringComparison.OrdinalIgnoreCase)));
            }

            var columns = new Dictionary<int, string>();
            for (int i = 0; i < header.Length; i++)
            {
                if (i == urlIndex)
                {
                    continue;
                }
                var name = string.IsNullOrWhiteSpace(header[i]) ? "Column " + (i + 1) : header[i].Trim();
                while (sheet.Columns.Contains(name))
                {
                    name += " (CSV)";
                }
                sheet.Columns.Add(name);
                columns[i] = name;
            }

            var byUrl = new Dictionary<string, string[]>();
            foreach (var row in rows.Skip(1).Where(row => row.Length > urlIndex))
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
            return (url ?? string.Empty).Trim().TrimEnd('/').ToLowerInvariant();
        }

        private static string[][] Parse(TextReader reader)
        {
            var rows = new List<string[]>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    rows.Add(line.Split(line.Contains('\t') ? '\t' : ',').Select(cell => cell.Trim('"')).ToArray());
                }
            }
            return rows.ToArray();
        }
    }
}
