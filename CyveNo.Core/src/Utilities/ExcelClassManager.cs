/*
 * Loads the first worksheet of a spreadsheet file into a DataTable shaped after a DTO type, then
 * maps each row by column position into annual or monthly return DTOs whose fields are all
 * strings. The file path comes only from the constructor, so both Transform methods need it, while
 * ImportDataTable ignores it. ImportDataTable goes the other way: it writes a DataTable into a new
 * styled .xlsx workbook under the application's upload folder and returns the saved path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Transactions;
using GalriNo;
using GalriNo.Extensions;
using System.Net.Http;
using System.Net.Http.Headers;
using Aspose.Cells;
using GalriNo.IO.Extensions;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;

namespace CyveNo.Core.Utilities
{
    public class ExcelClassManager : DisposableObject
    {
        /// <summary>
        /// Path of the workbook to read. Only GetTableFromExcel uses it.
        /// </summary>
        private readonly string _excelFilename;

        public ExcelClassManager(string excelFilename = null)
        {
            _excelFilename = excelFilename;
        }

        /// <summary>
        /// Fills the given table with the first worksheet, and the table's columns act as the
        /// schema. columnCount limits how many sheet columns are exported; 0 means use the table's
        /// own column count.
        /// </summary>
        private DataTable GetTableFromExcel(DataTable dataTable, int columnCount = 0)
        {
            Workbook workbook;
            // The file stream stays open only while the workbook loads. The sheet is read from
            // memory afterwards.
            using (FileStream fstream = new FileStream(_excelFilename, FileMode.Open))
            {
                workbook = new Workbook(fstream);
            }

            //optional - for logging 

            CyveNoLog.Log.InfoFormat("Aspose Licensed :: {IsLicensed}", workbook.IsLicensed);

            Worksheet worksheet = workbook.Worksheets[0];

            if (worksheet == null)
            {
                throw new NullReferenceException("Error loading first worksheet");
            }
            // Clearing first means the result holds only this sheet's rows.
            dataTable.Clear();
            // A sheet with no rows or no columns returns the cleared, empty table.
            if (worksheet.Cells.Rows.Count > 0 && worksheet.Cells.Columns.Count > 0)
            {
                var exportTableOptions = new ExportTableOptions
                {
                    DataTable = dataTable,
                    SkipErrorValue = true,
                    ExportColumnName = true
                };
                // Because ExportColumnName is set, row 0 is read as the header. The row count
                // covers rows 0 through MaxRow, so MaxRow 10 exports 11 rows: the header plus 10
                // data rows.
                const int firstRow = 0;
                if (columnCount == 0)
                    columnCount = dataTable.Columns.Count;
                worksheet.Cells
                    .ExportDataTable(firstRow, 0, worksheet.Cells.MaxRow + (firstRow == 1 ? 0 : 1), columnCount,
                        exportTableOptions);
            }

            worksheet.Dispose();
            return dataTable;
        }

        public List<AnnualReturnsTempDto> TransformImportAnnualReturnsTemp<T>()
        {
            IList<T> tList = new List<T>();
            // The empty List<T> is converted only to obtain T's columns. Twelve sheet columns are
            // then read, and each row is mapped by position (0 StaffId through 11 TaxDeducted),
            // whatever the column headers say. Every cell is passed through To<string>.
            var result = GetTableFromExcel(tList.ToDataTable(), 12).AsEnumerable().Select(a =>
                 new AnnualReturnsTempDto
                 {
                     StaffId = a.ItemArray[0].To<string>(),
                     Utin = a.ItemArray[1].To<string>(),
                     Surname = a.ItemArray[2].To<string>(),
                     Othernames = a.ItemArray[3].To<string>(),
                     Months = a.ItemArray[4].To<string>(),
                     Income = a.ItemArray[5].To<string>(),
                     BenefitInKind = a.ItemArray[6].To<string>(),
                     Pension = a.ItemArray[7].To<string>(),
                     HealthInsurance = a.ItemArray[8].To<string>(),
                     HousingFund = a.ItemArray[9].To<string>(),
                     LifeAssurance = a.ItemArray[10].To<string>(),
                     TaxDeducted = a.ItemArray[11].To<string>()
                 }).ToList();
            return result;
        }

        /// <summary>
        /// Writes dataTable into a new workbook whose single sheet is named worksheetName, saves
        /// it, and returns the full saved path.
        /// </summary>
        public string ImportDataTable(DataTable dataTable, string worksheetName, string agentName, string title = null)
        {
            string filenameToSave;

            using (Workbook workbook = new Workbook())
            {
                // Removing any default sheets leaves the named sheet as the workbook's only sheet.
                workbook.Worksheets.Clear();
                Worksheet worksheet = workbook.Worksheets.Add(worksheetName);

                if (!title.IsNullOrWhiteSpace())
                {
                    // The title is merged across the first eight columns of row 0, upper-cased and
                    // set in bold 16-point type.
                    var titleRange = worksheet.Cells.CreateRange(0, 0, 1, 8);
                    titleRange.Merge();
                    titleRange.PutValue(title.ToUpper(), false, true);
                    Style titleStyle = workbook.CreateStyle();
                    titleStyle.Font.IsBold = true;
                    titleStyle.Font.Name = "Arial Black";
                    titleStyle.Font.Size = 16;
                    titleRange.SetStyle(titleStyle);
                }

                // With a title, row 1 is left blank and the header goes on row 2. Without one, the
                // header goes on row 0.
                var rowPosition = title.IsNullOrWhiteSpace() ? 0 : 2;
                worksheet.Cells.ImportDataTable(dataTable, isFieldNameShown: true, firstRow: rowPosition, firstColumn: 0);

                Style firstRowStyle = workbook.CreateStyle();
                firstRowStyle.Font.IsBold = true;
                StyleFlag firstRowStyleFlag = new StyleFlag()
                {
                    HorizontalAlignment = true,
                    VerticalAlignment = true,
                    Font = true
                };
                // Only the header row is made bold.
                worksheet.Cells.Rows[rowPosition].ApplyStyle(firstRowStyle, firstRowStyleFlag);

                // This range starts on the first data row below the header, at column index 5. It
                // spans every data row and five columns (indexes 5 to 9), and built-in number
                // format 2 is applied to it.
                Range range4 = worksheet.Cells.CreateRange(rowPosition + 1, 5, dataTable.Rows.Count, 5);

                Style style4 = workbook.CreateStyle();

                style4.Number = 2;

                range4.SetStyle(style4);
                var filename = agentName + ".xlsx";
                var dataDir = $"{CyveNoCoreHelper.GetAppBaseDirectory}App_Data/CyveNoUploads/AnnualReturns/ServiceResult";
                // The current local time, in yy-MM-dd HH-mm-ss form, prefixes agentName.xlsx. Two
                // exports for the same agent get distinct files unless both happen within the same
                // second.
                filenameToSave = $"{dataDir.EnsureEndsWith('/')}{DateTime.Now:yy-MM-dd HH-mm-ss}_{filename}";
                //Save the Excel file
                filenameToSave.EnsureDirectoryExists();
                // Autofit runs after the data and styles are in place, so column widths and row
                // heights match the final content.
                worksheet.AutoFitColumns();
                worksheet.AutoFitRows();
                workbook.Save(filenameToSave);
            }

            return filenameToSave;
        }

        public List<MonthlyReturnsTempDto> TransformImportMonthlyReturnsTemp()
        {
            var monthlyReturnsTempDtos = new List<MonthlyReturnsTempDto>();

            // The monthly layout is the annual one without Months. Eleven columns are read, mapped
            // by position from 0 StaffId to 10 TaxDeducted.
            var result = GetTableFromExcel(monthlyReturnsTempDtos.ToDataTable(), 11).AsEnumerable().Select(a =>
                new MonthlyReturnsTempDto
                {
                    StaffId = a.ItemArray[0].To<string>(),
                    Utin = a.ItemArray[1].To<string>(),
                    Surname = a.ItemArray[2].To<string>(),
                    Othernames = a.ItemArray[3].To<string>(),
                    Income = a.ItemArray[4].To<string>(),
                    BenefitInKind = a.ItemArray[5].To<string>(),
                    Pension = a.ItemArray[6].To<string>(),
                    HealthInsurance = a.ItemArray[7].To<string>(),
                    HousingFund = a.ItemArray[8].To<string>(),
                    LifeAssurance = a.ItemArray[9].To<string>(),
                    TaxDeducted = a.ItemArray[10].To<string>()
                }).ToList();

            return result;
        }

        /// <summary>
        /// Nothing is held beyond the filename string, so only the base cleanup runs.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // dispose managed resources here
            base.DisposeManagedResources();
        }
    }
}
