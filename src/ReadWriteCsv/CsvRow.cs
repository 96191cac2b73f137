/*
 * A list of field values plus the raw line text they were read from or written as.
 */
using System.Collections.Generic;

namespace ReadWriteCsv
{
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }
}
