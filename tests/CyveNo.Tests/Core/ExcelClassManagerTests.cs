/*
 * Writes a real workbook with Aspose.Cells to a temporary file, reads it back through
 * ExcelClassManager.TransformImportAnnualReturnsTemp and checks that each column lands in an
 * AnnualReturnsTempDto property by position, with every value kept as text.
 */
using System.Data;
using System.IO;
using Aspose.Cells;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Utilities;
using Xunit;

namespace CyveNo.Tests.Core
{
    public class ExcelClassManagerTests
    {
        [Fact]
        public void Annual_returns_sheet_is_read_into_dtos_by_column_position()
        {
            // Headers that differ from the DTO names: the rows are mapped by position.
            var table = new DataTable();
            // The assertions below fix the mapping: column 0 is StaffId, 1 Utin, 2 Surname, 3
            // Othernames, 4 Months, 5 Income, 10 LifeAssurance and 11 TaxDeducted.
            foreach (var header in new[] { "Staff No", "UTIN", "Last name", "Other names", "Months", "Gross", "BIK", "Pension", "NHIS", "NHF", "Life", "PAYE" })
                table.Columns.Add(header);
            table.Rows.Add("S001", "1000000001", "Okafor", "Ada Grace", "12", "3600000", "120000", "288000", "0", "90000", "0", "402500");
            table.Rows.Add("S002", "1000000002", "Bello", "Musa", "6", "1500000", "0", "120000", "15000", "0", "25000", "98000");

            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            using (var workbook = new Workbook())
            {
                // A new Workbook starts with a default sheet, so clearing it leaves the imported
                // sheet as the only one in the file.
                workbook.Worksheets.Clear();
                // Passing true writes the column names as row 0, so the data starts at row 1; the
                // reader returns 2 rows, so the header row is not read as data.
                workbook.Worksheets.Add("Returns").Cells.ImportDataTable(table, true, 0, 0);
                workbook.Save(path);
            }

            try
            {
                var rows = new ExcelClassManager(path).TransformImportAnnualReturnsTemp<AnnualReturnsTempDto>();

                Assert.Equal(2, rows.Count);
                Assert.Equal("S001", rows[0].StaffId);
                Assert.Equal("1000000001", rows[0].Utin);
                Assert.Equal("Ada Grace", rows[0].Othernames);
                Assert.Equal("3600000", rows[0].Income);
                Assert.Equal("402500", rows[0].TaxDeducted);
                Assert.Equal("Bello", rows[1].Surname);
                Assert.Equal("6", rows[1].Months);
                Assert.Equal("25000", rows[1].LifeAssurance);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
