/*
 * A table of text cells: one header row plus a list of value rows, both starting empty.
 */
using System.Collections.Generic;

namespace DorteTec.Models.Excel
{
    public class ExcelStructure
    {
        public List<string> Headers { get; set; } = new List<string>();
        public List<List<string>> Values { get; set; } = new List<List<string>>();
    }
}
