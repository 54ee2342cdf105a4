/*
 * Parses character by character with three flags: quoted marks being inside quotes, fieldStart
 * whether a quote may still open the field, and lineEmpty whether the line has produced anything
 * yet. Characters gather in a StringBuilder, which is added to the row at each separator. EndRow
 * closes the row at each line break and at end of input.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AltaRio
{
    /// <summary>
    /// Reads delimited text into rows of fields. A field may be quoted ("..."), and then holds
    /// separators, line breaks and doubled quotes ("") as text. Empty lines give no row.
    /// </summary>
    public class CsvParser
    {
        private readonly char _separator;

        public CsvParser()
            : this(',')
        {
        }

        /// <param name="separator">The field separator, e.g. '\t' for tab-separated text.</param>
        public CsvParser(char separator)
        {
            _separator = separator;
        }

        public string[][] Parse(TextReader reader)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            bool fieldStart = true;
            bool lineEmpty = true;
            int c;

            while ((c = reader.Read()) != -1)
            {
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append((char)c);
                    }
                    else if (reader.Peek() == '"')
                    {
                        field.Append('"');
                        reader.Read();
                    }
                    else
                    {
                        quoted = false;
                    }
                    continue;
                }

                // A quote opens quoting only as a field's first character; elsewhere it is kept as
                // text, e.g. ab"c stays ab"c. Text after a closing quote joins the same field, so
                // "ab"x gives abx.
                if (c == '"' && fieldStart)
                {
                    quoted = true;
                    fieldStart = false;
                    lineEmpty = false;
                }
                else if (c == _separator)
                {
                    // A separator marks the line as not empty, so a line holding just "," gives a
                    // row of two empty fields.
                    row.Add(field.ToString());
                    field.Clear();
                    fieldStart = true;
                    lineEmpty = false;
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF is consumed as one break so it yields no extra line; a lone CR or LF
                    // also ends the row.
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    EndRow(rows, row, field, lineEmpty);
                    fieldStart = true;
                    lineEmpty = true;
                }
                else
                {
                    field.Append((char)c);
                    fieldStart = false;
                    lineEmpty = false;
                }
            }

            // Closes the last row when the input does not end with a line break; after a trailing
            // break lineEmpty is true and nothing is added. An unclosed quote puts the rest of the
            // input into the last field.
            EndRow(rows, row, field, lineEmpty);
            return rows.ToArray();
        }

        private static void EndRow(List<string[]> rows, List<string> row, StringBuilder field, bool lineEmpty)
        {
            // Only a line that held a character, quote or separator becomes a row, so a line of
            // just "" gives one empty field. Row and builder are cleared either way so the next
            // line starts fresh.
            if (!lineEmpty)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            row.Clear();
            field.Clear();
        }
    }
}
