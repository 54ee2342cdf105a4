using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiniExcelLibs;

namespace AltaRio.Tests
{
    /// <summary>Reads back the workbooks the runs write.</summary>
    public static class Workbook
    {
        /// <summary>
        /// With useHeaderRow each row comes back as a map from header text to cell value, so tests
        /// look columns up by name.
        /// </summary>
        public static List<IDictionary<string, object>> Read(string file, string sheet)
        {
            return MiniExcel.Query(file, useHeaderRow: true, sheetName: sheet).Cast<IDictionary<string, object>>().ToList();
        }

        public static string Cell(IDictionary<string, object> row, string column)
        {
            // A header missing from the sheet gives "(no column)" instead of an exception. Values
            // use the invariant culture, so 48210 reads "48210".
            return row.TryGetValue(column, out var value) ? Convert.ToString(value, CultureInfo.InvariantCulture) ?? "" : "(no column)";
        }
    }
}
