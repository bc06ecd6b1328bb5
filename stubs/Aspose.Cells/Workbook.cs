// Stand-in for Aspose.Cells' Workbook, WorksheetCollection and Worksheet: an .xlsx workbook held by an
// EPPlus ExcelPackage. No licence is ever made for it, so IsLicensed is false.
using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace Aspose.Cells
{
    public class Workbook : IDisposable
    {
        private readonly ExcelPackage _package;

        /// <summary>A new workbook with one empty sheet, "Sheet1".</summary>
        public Workbook()
        {
            _package = new ExcelPackage();
            Worksheets = new WorksheetCollection(_package);
            Worksheets.Add("Sheet1");
        }

        /// <summary>Loads an .xlsx workbook; the stream can be closed afterwards.</summary>
        public Workbook(Stream stream)
        {
            _package = new ExcelPackage(stream);
            Worksheets = new WorksheetCollection(_package);
        }

        public bool IsLicensed => false;

        public WorksheetCollection Worksheets { get; }

        public Style CreateStyle()
        {
            return new Style();
        }

        /// <summary>Saves the workbook as .xlsx to fileName.</summary>
        public void Save(string fileName)
        {
            _package.SaveAs(new FileInfo(fileName));
        }

        public void Dispose()
        {
            _package.Dispose();
        }
    }

    public class WorksheetCollection
    {
        private readonly ExcelPackage _package;

        internal WorksheetCollection(ExcelPackage package)
        {
            _package = package;
        }

        /// <summary>The sheet at the 0-based index, or null when there is none.</summary>
        public Worksheet this[int index]
        {
            get
            {
                var sheet = _package.Workbook.Worksheets.ElementAtOrDefault(index);
                return sheet == null ? null : new Worksheet(sheet);
            }
        }

        public Worksheet Add(string sheetName)
        {
            return new Worksheet(_package.Workbook.Worksheets.Add(sheetName));
        }

        public void Clear()
        {
            foreach (var sheet in _package.Workbook.Worksheets.ToList())
                _package.Workbook.Worksheets.Delete(sheet);
        }
    }

    public class Worksheet : IDisposable
    {
        private readonly ExcelWorksheet _sheet;

        internal Worksheet(ExcelWorksheet sheet)
        {
            _sheet = sheet;
            Cells = new Cells(sheet);
        }

        public Cells Cells { get; }

        /// <summary>Widens each used column to fit its content.</summary>
        public void AutoFitColumns()
        {
            if (_sheet.Dimension != null)
                _sheet.Cells[_sheet.Dimension.Address].AutoFitColumns();
        }

        /// <summary>Lets each used row take the height of its content (no fixed row height).</summary>
        public void AutoFitRows()
        {
            if (_sheet.Dimension == null)
                return;
            for (int row = _sheet.Dimension.Start.Row; row <= _sheet.Dimension.End.Row; row++)
                _sheet.Row(row).CustomHeight = false;
        }

        /// <summary>Releases the sheet's cell data.</summary>
        public void Dispose()
        {
            _sheet.Dispose();
        }
    }
}
