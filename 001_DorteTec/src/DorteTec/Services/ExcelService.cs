/*
 * Builds an xlsx workbook in two steps. GenerateExcel creates an empty workbook with an empty
 * Sheets list in local application data and returns its path. Each InsertDataIntoSheet call then
 * reopens that path for editing and appends one worksheet: a header row followed by one row per
 * value list. Calls must follow this order, because InsertDataIntoSheet relies on the workbook
 * part and its Sheets element already existing.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DorteTec.Models.Excel;

namespace DorteTec.Services
{
    /// <summary>
    /// Writes the administrator's analytics as an Excel workbook in the app's data folder.
    /// </summary>
    public class ExcelService
    {
        static readonly string AppFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public string GenerateExcel(string fileName)
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(AppFolder);
            string filePath = Path.Combine(AppFolder, fileName);
            using (var document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                // The empty Sheets element is needed later, when InsertDataIntoSheet finds it with
                // GetFirstChild to append sheet entries.
                workbookPart.Workbook = new Workbook(new Sheets());
                workbookPart.Workbook.Save();
            }
            return filePath;
        }

        public void InsertDataIntoSheet(string filePath, string sheetName, ExcelStructure data)
        {
            using (var document = SpreadsheetDocument.Open(filePath, true))
            {
                var workbookPart = document.WorkbookPart;
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet(sheetData);

                // The headers always become the first row, and each entry of Values follows in
                // order.
                sheetData.AppendChild(ToRow(data.Headers.ToArray()));
                foreach (var values in data.Values)
                {
                    sheetData.AppendChild(ToRow(values.ToArray()));
                }

                var sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
                // The new sheet id is one above the largest existing id. DefaultIfEmpty(0u) makes
                // the first sheet get 1, and existing ids 1 and 2 give 3.
                uint sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).DefaultIfEmpty(0u).Max() + 1;
                // The Sheet entry points to the new worksheet part through its relationship id,
                // which is what ties the sheet's name to its data.
                sheets.AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId, Name = sheetName });
                workbookPart.Workbook.Save();
            }
        }

        static Row ToRow(string[] values)
        {
            var row = new Row();
            foreach (var value in values)
            {
                // Every cell is written with the string data type, numbers included, and a null
                // value becomes empty text.
                row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(value ?? "") });
            }
            return row;
        }
    }
}
