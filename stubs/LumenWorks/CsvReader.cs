// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv.CsvReader): the members the
// dashboard uses, reading through AltaRio's CsvParser. Quote and escape are always '"' (what the
// dashboard passes), values are trimmed (quoted ones too), empty lines are always skipped, and the
// lenient parser raises no parse errors.
using System;
using System.IO;
using System.Linq;
using AltaRio;

namespace LumenWorks.Framework.IO.Csv
{
    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByEmpty,
    }

    public enum ParseErrorAction
    {
        AdvanceToNextLine,
    }

    public enum ValueTrimmingOptions
    {
        UnquotedOnly,
    }

    public class CsvReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly string[][] _records;
        private readonly string[] _headers;
        private int _current = -1;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
            : this(reader, hasHeaders, delimiter, '"', '"', '#', ValueTrimmingOptions.UnquotedOnly)
        {
        }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment, ValueTrimmingOptions trimmingOptions)
        {
            _reader = reader;
            var rows = new CsvParser(delimiter).Parse(reader)
                .Where(row => row[0].Length == 0 || row[0][0] != comment)
                .Select(row => row.Select(f => f.Trim()).ToArray());
            // All input is read and parsed here, when the reader is built, unlike LumenWorks,
            // which reads one record at a time as ReadNextRecord is called.
            _records = rows.ToArray();
            if (hasHeaders && _records.Length > 0)
            {
                _headers = _records[0];
                _records = _records.Skip(1).ToArray();
            }
        }

        public bool SkipEmptyLines { get; set; } = true;

        public MissingFieldAction MissingFieldAction { get; set; } = MissingFieldAction.ParseError;

        public ParseErrorAction DefaultParseErrorAction { get; set; }

        /// <summary>The number of fields of the first record (or of the headers).</summary>
        public int FieldCount => _headers?.Length ?? _records.FirstOrDefault()?.Length ?? 0;

        public string this[int field]
        {
            get
            {
                if (_current < 0 || _current >= _records.Length)
                {
                    throw new InvalidOperationException("No record has been read.");
                }
                var record = _records[_current];
                if (field < record.Length)
                {
                    return record[field];
                }
                if (field >= FieldCount || MissingFieldAction == MissingFieldAction.ParseError)
                {
                    throw new ArgumentOutOfRangeException(nameof(field));
                }
                return string.Empty;
            }
        }

        public string this[string field]
        {
            get
            {
                int index = _headers == null ? -1 : Array.IndexOf(_headers, field);
                if (index < 0)
                {
                    throw new ArgumentException("'" + field + "' field header not found.", nameof(field));
                }
                return this[index];
            }
        }

        public bool ReadNextRecord()
        {
            if (_current < _records.Length)
            {
                _current++;
            }
            return _current < _records.Length;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
