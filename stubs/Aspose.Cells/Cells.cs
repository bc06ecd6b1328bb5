// Stand-in for Aspose.Cells' Cells, RowCollection, Row, ColumnCollection, Range and ExportTableOptions:
// 0-based rows and columns over an EPPlus worksheet (whose rows and columns start at 1).
using System;
using System.Data;
using System.Globalization;
using OfficeOpenXml;

namespace Aspose.Cells
{
    public class ExportTableOptions
    {
        /// <summary>The table to fill; its columns take the sheet's columns by position.</summary>
        public DataTable DataTable { get; set; }

        /// <summary>Leave a cell empty when it holds an error or a value its column's type can't take.</summary>
        public bool SkipErrorValue { get; set; }

        /// <summary>The first exported row is the header row, not data.</summary>
        public bool ExportColumnName { get; set; }
    }

    public class Cells
    {
        private readonly ExcelWorksheet _sheet;

        internal Cells(ExcelWorksheet sheet)
        {
            _sheet = sheet;
            Rows = new RowCollection(sheet);
            Columns = new ColumnCollection(sheet);
        }

        public RowCollection Rows { get; }

        public ColumnCollection Columns { get; }

        /// <summary>0-based index of the last used row, -1 for an empty sheet.</summary>
        public int MaxRow => _sheet.Dimension == null ? -1 : _sheet.Dimension.End.Row - 1;

        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(_sheet.Cells[firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns]);
        }

        /// <summary>Writes the table from (firstRow, firstColumn), with a header row of column names when isFieldNameShown.</summary>
        public void ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn)
        {
            _sheet.Cells[firstRow + 1, firstColumn + 1].LoadFromDataTable(dataTable, isFieldNameShown);
        }

        /// <summary>
        /// Reads totalRows rows of totalColumns columns from (firstRow, firstColumn) into options.DataTable (a new
        /// table when none is given), column by column position, converting each value to its column's type.
        /// </summary>
        public DataTable ExportDataTable(int firstRow, int firstColumn, int totalRows, int totalColumns, ExportTableOptions options)
        {
            DataTable table = options.DataTable ?? new DataTable();
            while (table.Columns.Count < totalColumns)
                table.Columns.Add();

            int row = options.ExportColumnName ? firstRow + 1 : firstRow;
            for (; row < firstRow + totalRows; row++)
            {
                DataRow dataRow = table.NewRow();
                for (int column = 0; column < totalColumns; column++)
                {
                    object value = _sheet.GetValue(row + 1, firstColumn + column + 1);
                    dataRow[column] = ToColumnType(value, table.Columns[column].DataType, options.SkipErrorValue);
                }
                table.Rows.Add(dataRow);
            }

            return table;
        }

        private static object ToColumnType(object value, Type type, bool skipErrorValue)
        {
            if (value == null)
                return DBNull.Value;
            if (value is ExcelErrorValue)
                return skipErrorValue ? DBNull.Value : (object)value.ToString();
            if (type == typeof(object))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            try
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (skipErrorValue && (e is FormatException || e is InvalidCastException || e is OverflowException))
            {
                return DBNull.Value;
            }
        }
    }

    public class RowCollection
    {
        private readonly ExcelWorksheet _sheet;

        internal RowCollection(ExcelWorksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Number of rows up to the last used one.</summary>
        public int Count => _sheet.Dimension == null ? 0 : _sheet.Dimension.End.Row;

        public Row this[int index] => new Row(_sheet.Row(index + 1));
    }

    public class Row
    {
        private readonly ExcelRow _row;

        internal Row(ExcelRow row)
        {
            _row = row;
        }

        /// <summary>Applies to the whole row the parts of style that flag selects.</summary>
        public void ApplyStyle(Style style, StyleFlag flag)
        {
            if (flag.Font)
                style.ApplyFont(_row.Style);
            // Style holds no alignment of its own, so the default one (general, bottom) is applied.
            if (flag.HorizontalAlignment)
                _row.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.General;
            if (flag.VerticalAlignment)
                _row.Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Bottom;
        }
    }

    public class ColumnCollection
    {
        private readonly ExcelWorksheet _sheet;

        internal ColumnCollection(ExcelWorksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Number of columns up to the last used one.</summary>
        public int Count => _sheet.Dimension == null ? 0 : _sheet.Dimension.End.Column;
    }

    public class Range
    {
        private readonly ExcelRange _range;

        internal Range(ExcelRange range)
        {
            _range = range;
        }

        public void Merge()
        {
            _range.Merge = true;
        }

        /// <summary>
        /// Puts stringValue in the range's top-left cell; with isConverted a number-like string is stored as a
        /// number (in the General format, so setStyle needs no format change).
        /// </summary>
        public void PutValue(string stringValue, bool isConverted, bool setStyle)
        {
            object value = stringValue;
            if (isConverted && double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                value = number;
            _range.Worksheet.Cells[_range.Start.Row, _range.Start.Column].Value = value;
        }

        public void SetStyle(Style style)
        {
            style.ApplyTo(_range.Style);
        }
    }
}
