/*
 * Parses comma-separated text one line at a time into a reusable CsvRow. Fields wrapped in double
 * quotes may contain commas, and a doubled quote inside them stands for one quote character, which
 * is the same format CsvFileWriter produces.
 */
using System.IO;

namespace ReadWriteCsv
{
    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream)
            : base(stream)
        {
        }

        public CsvFileReader(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Reads a row of data from a CSV file
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool ReadRow(CsvRow row)
        {
            // Fills the caller's row in place, overwriting old cells and trimming extra ones, so
            // one row object can be reused for every line. It returns false at the end of the
            // stream, where ReadLine gives null.
            do
                row.LineText = ReadLine();
            while (row.LineText == "");             // an empty line is skipped, not taken for the end
            if (string.IsNullOrEmpty(row.LineText))
                return false;

            int pos = 0;
            int columns = 0;

            while (pos < row.LineText.Length)
            {
                string value;

                // Special handling for quoted field
                if (row.LineText[pos] == '"')
                {
                    // Skip initial quote
                    pos++;

                    // Parse quoted value
                    int start = pos;
                    // An unterminated quote runs to the end of the line and keeps everything after
                    // the opening quote.
                    while (pos < row.LineText.Length)
                    {
                        // Test for quote character
                        if (row.LineText[pos] == '"')
                        {
                            // Found one
                            pos++;

                            // If two quotes together, keep one
                            // Otherwise, indicates end of value
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                // Steps back onto the closing quote so the substring below leaves
                                // it out, and the comma-skipping loop later steps past it. For
                                // "a""b",c the first field is a""b here and becomes a"b after the
                                // Replace.
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }
                    value = row.LineText.Substring(start, pos - start);
                    value = value.Replace("\"\"", "\"");
                }
                else
                {
                    // Parse unquoted value
                    int start = pos;
                    // An unquoted field ends at the next comma, so a quote inside it, or one that
                    // follows leading spaces, stays as ordinary text.
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                        pos++;
                    value = row.LineText.Substring(start, pos - start);
                }

                // Add field to list
                if (columns < row.Count)
                {
                    row[columns] = value;
                }
                else
                {
                    row.Add(value);
                }
                columns++;

                // Eat up to and including next comma
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                {
                    pos++;
                }
                // Skips the comma itself. A line ending in a comma therefore yields no trailing
                // empty field, because the outer loop stops right after.
                if (pos < row.LineText.Length)
                {
                    pos++;
                }
            }
            // Delete any unused items
            while (row.Count > columns)
            {
                row.RemoveAt(columns);
            }

            // Return true if any columns read
            return (row.Count > 0);
        }
    }
}
