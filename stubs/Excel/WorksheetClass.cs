// Excel stand-in (see Excel.cs): a worksheet, its ranges and their fill, over the NPOI sheet of
// the in-memory workbook. Rows and columns are 1-based as in Excel.
using System;
using System.Collections.Generic;
using System.Globalization;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.Crypt;
using NPOI.SS.UserModel;

namespace Excel {
    public class WorksheetClass : ComObject, Worksheet {
        // The size of an .xls sheet.
        internal const int MaxRows = 65536;
        internal const int MaxColumns = 256;
        internal const double PointsPerPixel = 0.75;

        internal readonly WorkbookClass Book;
        internal readonly ISheet Sheet;

        internal WorksheetClass(WorkbookClass book, ISheet sheet) : base(0) {
            Book = book;
            Sheet = sheet;
        }

        public Range Cells {
            get { return new RangeClass(this, 1, 1, MaxRows, MaxColumns); }
        }

        /// <summary>Removes the sheet's protection; a wrong password is refused as Excel does.</summary>
        public void Unprotect(object Password) {
            lock (Book.Sync) {
                if (!Sheet.Protect) {
                    return;
                }
                short hash = ((HSSFSheet)Sheet).Password;
                if (hash != 0 && (short)CryptoFunctions.CreateXorVerifier1(Password as string ?? "") != hash) {
                    throw new System.Runtime.InteropServices.COMException("The password you supplied is not correct.", unchecked((int)0x800A03EC));
                }
                Sheet.ProtectSheet(null);
            }
            Book.Changed();
        }

        /// <summary>The rectangle that spans two ranges of this sheet.</summary>
        public Range get_Range(object Cell1, object Cell2) {
            // Cell1 must be a range object here, so an address string such as "A1" throws
            // InvalidCastException; Excel also accepts address strings.
            RangeClass first = (RangeClass)Cell1;
            RangeClass second = Cell2 as RangeClass ?? first;
            return new RangeClass(this, Math.Min(first.FirstRow, second.FirstRow), Math.Min(first.FirstColumn, second.FirstColumn),
                Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
        }

        internal ICell Cell(int row, int column, bool create) {
            IRow line = Sheet.GetRow(row - 1);
            if (line == null) {
                if (!create) {
                    return null;
                }
                line = Sheet.CreateRow(row - 1);
            }
            ICell cell = line.GetCell(column - 1);
            if (cell == null && create) {
                cell = line.CreateCell(column - 1);
            }
            return cell;
        }

        internal double RowHeight(int row) {
            IRow line = Sheet.GetRow(row - 1);
            if (line == null) {
                return Sheet.DefaultRowHeightInPoints;
            }
            return line.ZeroHeight ? 0d : line.HeightInPoints;
        }

        /// <summary>Excel gives a column whole pixels.</summary>
        internal double ColumnWidth(int column) {
            return Sheet.IsColumnHidden(column - 1) ? 0d : Math.Round(Sheet.GetColumnWidthInPixels(column - 1)) * PointsPerPixel;
        }

        internal double RowTop(int row) {
            double top = 0d;
            for (int i = 1; i < row; i++) {
                top += RowHeight(i);
            }
            return top;
        }

        internal double ColumnLeft(int column) {
            double left = 0d;
            for (int i = 1; i < column; i++) {
                left += ColumnWidth(i);
            }
            return left;
        }
    }

    public class RangeClass : ComObject, Range {
        private enum Counting { Cells, Rows, Columns }

        private readonly WorksheetClass sheet;
        private readonly Counting counting;
        // Corners, 1-based and inclusive.
        internal readonly int FirstRow;
        internal readonly int FirstColumn;
        internal readonly int LastRow;
        internal readonly int LastColumn;

        internal RangeClass(WorksheetClass sheet, int top, int left, int bottom, int right) : this(sheet, top, left, bottom, right, Counting.Cells) {
        }

        private RangeClass(WorksheetClass sheet, int top, int left, int bottom, int right, Counting counting) {
            this.sheet = sheet;
            this.counting = counting;
            FirstRow = top;
            FirstColumn = left;
            LastRow = bottom;
            LastColumn = right;
        }

        public object this[object RowIndex, object ColumnIndex] {
            get {
                int row = FirstRow + Convert.ToInt32(RowIndex) - 1;
                // Both indexes go through Convert.ToInt32, so a column letter such as "B" throws a
                // FormatException; Excel accepts a column letter as ColumnIndex.
                int column = FirstColumn + Convert.ToInt32(ColumnIndex) - 1;
                return new RangeClass(sheet, row, column, row, column);
            }
        }

        public object Value {
            get {
                lock (sheet.Book.Sync) {
                    if (FirstRow == LastRow && FirstColumn == LastColumn) {
                        return ValueOf(sheet.Cell(FirstRow, FirstColumn, false));
                    }
                    object[,] values = (object[,])Array.CreateInstance(typeof(object), new int[] { LastRow - FirstRow + 1, LastColumn - FirstColumn + 1 }, new int[] { 1, 1 });
                    for (int row = FirstRow; row <= LastRow; row++) {
                        for (int column = FirstColumn; column <= LastColumn; column++) {
                            values[row - FirstRow + 1, column - FirstColumn + 1] = ValueOf(sheet.Cell(row, column, false));
                        }
                    }
                    return values;
                }
            }
            set {
                lock (sheet.Book.Sync) {
                    Array values = value as Array;
                    if (values != null && values.Rank == 2) {
                        // An array fills the range from its first element, whatever its lower bounds.
                        int rows = Math.Min(LastRow - FirstRow + 1, values.GetLength(0));
                        int columns = Math.Min(LastColumn - FirstColumn + 1, values.GetLength(1));
                        for (int row = 0; row < rows; row++) {
                            for (int column = 0; column < columns; column++) {
                                Store(sheet.Cell(FirstRow + row, FirstColumn + column, true), values.GetValue(values.GetLowerBound(0) + row, values.GetLowerBound(1) + column));
                            }
                        }
                    } else {
                        foreach (ICell cell in EachCell(true)) {
                            Store(cell, value);
                        }
                    }
                }
                sheet.Book.Changed();
            }
        }

        /// <summary>The text shown in the cells, as their number format gives it; null when they differ.</summary>
        public object Text {
            // The text comes from the number format alone and ignores column width, so a number
            // too wide for its column never reads "####" as Excel shows it.
            get {
                lock (sheet.Book.Sync) {
                    string text = null;
                    bool first = true;
                    foreach (ICell cell in EachCell(false)) {
                        string shown = TextOf(cell);
                        if (first) {
                            text = shown;
                            first = false;
                        } else if (shown != text) {
                            return null;
                        }
                    }
                    return text;
                }
            }
        }

        public Interior Interior {
            get { return new InteriorClass(this); }
        }

        public object Top {
            get {
                lock (sheet.Book.Sync) {
                    return sheet.RowTop(FirstRow);
                }
            }
        }

        public object Left {
            get {
                lock (sheet.Book.Sync) {
                    return sheet.ColumnLeft(FirstColumn);
                }
            }
        }

        public int Row {
            get { return FirstRow; }
        }

        public int Column {
            get { return FirstColumn; }
        }

        public Range Rows {
            get { return new RangeClass(sheet, FirstRow, FirstColumn, LastRow, LastColumn, Counting.Rows); }
        }

        public Range Columns {
            get { return new RangeClass(sheet, FirstRow, FirstColumn, LastRow, LastColumn, Counting.Columns); }
        }

        public int Count {
            get {
                int rows = LastRow - FirstRow + 1;
                int columns = LastColumn - FirstColumn + 1;
                return counting == Counting.Rows ? rows : counting == Counting.Columns ? columns : rows * columns;
            }
        }

        public Range get_Range(object Cell1, object Cell2) {
            return sheet.get_Range(Cell1, Cell2);
        }

        /// <summary>The range's cells row by row; without create, a cell never written is null.</summary>
        internal IEnumerable<ICell> EachCell(bool create) {
            for (int row = FirstRow; row <= LastRow; row++) {
                for (int column = FirstColumn; column <= LastColumn; column++) {
                    yield return sheet.Cell(row, column, create);
                }
            }
        }

        internal WorkbookClass Book {
            get { return sheet.Book; }
        }

        private static object ValueOf(ICell cell) {
            if (cell == null) {
                return null;
            }
            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType) {
            // A date-formatted cell comes back as its serial number, a double, where Excel's Value
            // gives a DateTime for it.
            case CellType.Numeric:
                return cell.NumericCellValue;
            case CellType.String:
                return cell.StringCellValue;
            case CellType.Boolean:
                return cell.BooleanCellValue;
            case CellType.Error:
                // Excel hands an error value over as its CVErr code, 2000 + the .xls error code.
                return unchecked((int)0x800A07D0) + cell.ErrorCellValue;
            default:
                return null;
            }
        }

        /// <summary>As typing into the cell does, text that reads as a number is stored as a number.</summary>
        private static void Store(ICell cell, object value) {
            string text = value as string;
            double number;
            if (value == null) {
                cell.SetCellType(CellType.Blank);
            } else if (value is bool) {
                cell.SetCellValue((bool)value);
            } else if (text == null) {
                cell.SetCellValue(Convert.ToDouble(value));
            } else if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number)) {
                cell.SetCellValue(number);
            } else {
                cell.SetCellValue(text);
            }
        }

        private string TextOf(ICell cell) {
            if (cell == null) {
                return "";
            }
            if (cell.CellType != CellType.Formula) {
                return sheet.Book.Formatter.FormatCellValue(cell);
            }
            // A formula shows its last result.
            object value = ValueOf(cell);
            if (value is double) {
                return sheet.Book.Formatter.FormatRawCellContents((double)value, cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString());
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public class InteriorClass : ComObject, Interior {
        private readonly RangeClass range;

        internal InteriorClass(RangeClass range) {
            this.range = range;
        }

        /// <summary>Excel's colour index of the fill (-4142 for none); null when the cells differ.</summary>
        public object ColorIndex {
            get {
                lock (range.Book.Sync) {
                    object index = null;
                    bool first = true;
                    foreach (ICell cell in range.EachCell(false)) {
                        int color = WorkbookClass.ColorIndexOf(cell);
                        if (first) {
                            index = color;
                            first = false;
                        } else if (!color.Equals(index)) {
                            return null;
                        }
                    }
                    return index;
                }
            }
            set {
                int color = Convert.ToInt32(value);
                lock (range.Book.Sync) {
                    foreach (ICell cell in range.EachCell(true)) {
                        range.Book.SetFill(cell, color);
                    }
                }
                range.Book.Changed();
            }
        }
    }
}
