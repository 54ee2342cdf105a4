/*
 * Builds a workbook in memory as named sheets whose rows are cells keyed by column name.
 * WorkbookWriter.Save then writes the sheets through MiniExcel, one worksheet per sheet, replacing
 * any existing file.
 */
using System.Collections.Generic;
using System.Linq;
using MiniExcelLibs;

namespace AltaRio.Core.FileBuilder
{
    /// <summary>One worksheet: its columns in order and its rows as cells by column name.</summary>
    internal class Sheet
    {
        public Sheet(string name, IEnumerable<string> columns)
        {
            Name = name;
            Columns = columns.ToList();
        }

        public string Name { get; }

        public List<string> Columns { get; }

        public List<Dictionary<string, object>> Rows { get; } = new List<Dictionary<string, object>>();
    }

    internal static class WorkbookWriter
    {
        public static void Save(string path, params Sheet[] sheets)
        {
            var workbook = new Dictionary<string, object>();
            foreach (var sheet in sheets)
            {
                // Each row is rebuilt in Columns order, so cells under names not in Columns are
                // dropped and missing ones become null; e.g. columns [A, B] and row {B:1, C:2}
                // give {A:null, B:1}. A later sheet with the same name replaces an earlier one.
                workbook[sheet.Name] = sheet.Rows
                    .Select(row => (IDictionary<string, object>)sheet.Columns.ToDictionary(column => column, column => row.TryGetValue(column, out var value) ? value : null))
                    .ToList();
            }
            MiniExcel.SaveAs(path, workbook, overwriteFile: true);
        }
    }
}
