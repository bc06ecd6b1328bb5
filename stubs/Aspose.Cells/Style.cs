// Stand-in for Aspose.Cells' Style, Font and StyleFlag: the font and built-in number format that CyveNo sets,
// applied to EPPlus cell styles.
using System;
using System.Collections.Generic;
using OfficeOpenXml.Style;

namespace Aspose.Cells
{
    public class Style
    {
        // Built-in number formats by id (ECMA-376 part 1, 18.8.30).
        private static readonly Dictionary<int, string> BuiltInNumberFormats = new Dictionary<int, string>
        {
            { 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" },
            { 9, "0%" }, { 10, "0.00%" }, { 14, "mm-dd-yy" }, { 49, "@" }
        };

        public Font Font { get; } = new Font();

        /// <summary>Built-in number format id (2 = "0.00").</summary>
        public int Number { get; set; }

        internal void ApplyTo(ExcelStyle target)
        {
            ApplyFont(target);
            if (!BuiltInNumberFormats.TryGetValue(Number, out string format))
                throw new ArgumentOutOfRangeException(nameof(Number), Number, "Unknown built-in number format.");
            target.Numberformat.Format = format;
        }

        internal void ApplyFont(ExcelStyle target)
        {
            target.Font.Bold = Font.IsBold;
            if (!string.IsNullOrEmpty(Font.Name))
                target.Font.Name = Font.Name;
            if (Font.Size > 0)
                target.Font.Size = Font.Size;
        }
    }

    public class Font
    {
        public bool IsBold { get; set; }

        /// <summary>Null keeps the cell's font.</summary>
        public string Name { get; set; }

        /// <summary>Points; 0 keeps the cell's size.</summary>
        public int Size { get; set; }
    }

    public class StyleFlag
    {
        public bool HorizontalAlignment { get; set; }

        public bool VerticalAlignment { get; set; }

        public bool Font { get; set; }
    }
}
