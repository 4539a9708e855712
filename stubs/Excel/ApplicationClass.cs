// Excel stand-in (see Excel.cs): the application, its open workbooks and a workbook's window. A
// workbook is read whole from its .xls file with NPOI and kept in memory; Save writes it back.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Excel {
    public class ApplicationClass : ComObject, Application {
        private readonly WorkbooksClass workbooks;

        public ApplicationClass() {
            workbooks = new WorkbooksClass();
            ScreenUpdating = true;
            DisplayFormulaBar = true;
        }

        public Application Application {
            get { return AddRef<Application>(); }
        }

        public Workbooks Workbooks {
            get { return workbooks.AddRef<Workbooks>(); }
        }

        /// <summary>
        /// These flags are only stored; in Excel they switch screen redrawing, the application
        /// window and the formula bar.
        /// </summary>
        public bool ScreenUpdating { get; set; }
        public bool Visible { get; set; }
        public bool DisplayFormulaBar { get; set; }

        /// <summary>Closes every workbook without saving.</summary>
        public void Quit() {
            // Excel asks whether to save changed workbooks unless alerts are off; this stub never
            // asks.
            workbooks.Books.Clear();
        }
    }

    public class WorkbooksClass : ComObject, Workbooks {
        internal readonly List<WorkbookClass> Books = new List<WorkbookClass>();

        internal WorkbooksClass() : base(0) {
        }

        public int Count {
            get { return Books.Count; }
        }

        public Workbook Open(string Filename) {
            // Only .xls files can be read through HSSFWorkbook, whereas Excel also opens .xlsx and
            // other formats.
            WorkbookClass book = new WorkbookClass(Filename);
            Books.Add(book);
            return book;
        }
    }

    public class WorkbookClass : ComObject, Workbook {
        // Excel's colour indexes 1-56 are the .xls palette entries 8-63.
        internal const int PaletteOffset = 7;
        internal const int ColorIndexNone = -4142;
        internal const int ColorIndexAutomatic = -4105;

        internal readonly HSSFWorkbook Book;
        /// <summary>Held around every use of Book: the feed writes cells from other threads.</summary>
        internal readonly object Sync = new object();
        internal readonly DataFormatter Formatter = new DataFormatter();
        internal readonly List<WorksheetClass> Sheets = new List<WorksheetClass>();
        private readonly string path;
        private readonly SheetsClass worksheets;
        private readonly WindowsClass windows;
        // Fill styles made by SetFill, by (original style, colour index), and the original of each.
        private readonly Dictionary<long, ICellStyle> fills = new Dictionary<long, ICellStyle>();
        private readonly Dictionary<short, ICellStyle> origins = new Dictionary<short, ICellStyle>();
        private volatile bool saved = true;

        internal WorkbookClass(string path) {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                Book = new HSSFWorkbook(stream);
            }
            this.path = path;
            for (int i = 0; i < Book.NumberOfSheets; i++) {
                Sheets.Add(new WorksheetClass(this, Book.GetSheetAt(i)));
            }
            worksheets = new SheetsClass(this);
            windows = new WindowsClass(new WindowClass(this));
        }

        public Sheets Worksheets {
            get { return worksheets.AddRef<Sheets>(); }
        }

        public Windows Windows {
            get { return windows.AddRef<Windows>(); }
        }

        public bool Saved {
            get { return saved; }
            set { saved = value; }
        }

        public void Save() {
            lock (Sync) {
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                    Book.Write(stream);
                }
            }
            saved = true;
        }

        internal void Changed() {
            saved = false;
        }

        /// <summary>
        /// Gives the cell the style it has with the fill of an Excel colour index. Each (original
        /// style, colour) pair gets one style, so a blinking cell does not use up the file's styles.
        /// </summary>
        internal void SetFill(ICell cell, int colorIndex) {
            ICellStyle origin;
            if (!origins.TryGetValue(cell.CellStyle.Index, out origin)) {
                origin = cell.CellStyle;
            }
            long key = ((long)origin.Index << 32) | (uint)colorIndex;
            ICellStyle fill;
            if (!fills.TryGetValue(key, out fill)) {
                fill = Book.CreateCellStyle();
                fill.CloneStyleFrom(origin);
                if (colorIndex == ColorIndexNone) {
                    fill.FillPattern = FillPattern.NoFill;
                } else {
                    fill.FillForegroundColor = (short)(colorIndex + PaletteOffset);
                    fill.FillPattern = FillPattern.SolidForeground;
                }
                fills[key] = fill;
                origins[fill.Index] = origin;
            }
            cell.CellStyle = fill;
        }

        internal static int ColorIndexOf(ICell cell) {
            if (cell == null || cell.CellStyle.FillPattern == FillPattern.NoFill) {
                return ColorIndexNone;
            }
            short color = cell.CellStyle.FillForegroundColor;
            return color == NPOI.HSSF.Util.HSSFColor.Automatic.Index ? ColorIndexAutomatic : color - PaletteOffset;
        }
    }

    public class SheetsClass : ComObject, Sheets {
        private readonly WorkbookClass book;

        internal SheetsClass(WorkbookClass book) : base(0) {
            this.book = book;
        }

        public object this[object Index] {
            get {
                string name = Index as string;
                if (name == null) {
                    // A number out of range throws ArgumentOutOfRangeException from the list here;
                    // Excel throws COMException with the same invalid-index code as for an unknown
                    // name.
                    return book.Sheets[Convert.ToInt32(Index) - 1].AddRef<Worksheet>();
                }
                foreach (WorksheetClass sheet in book.Sheets) {
                    if (string.Equals(sheet.Sheet.SheetName, name, StringComparison.OrdinalIgnoreCase)) {
                        return sheet.AddRef<Worksheet>();
                    }
                }
                throw new System.Runtime.InteropServices.COMException("Invalid index.", unchecked((int)0x8002000B));
            }
        }
    }

    public class WindowsClass : ComObject, Windows {
        private readonly List<WindowClass> list = new List<WindowClass>();

        internal WindowsClass(WindowClass window) : base(0) {
            list.Add(window);
        }

        public Window this[object Index] {
            get { return list[Convert.ToInt32(Index) - 1].AddRef<Window>(); }
        }
    }

    /// <summary>
    /// The window shows the workbook's active sheet. Frozen rows and columns stay in view; the rest
    /// scrolls from ScrollRow and ScrollColumn, and VisibleRange is what of it fits in Width and
    /// Height at Zoom.
    /// </summary>
    public class WindowClass : ComObject, Window {
        private readonly WorkbookClass book;
        private int scrollRow;
        private int scrollColumn;

        internal WindowClass(WorkbookClass book) : base(0) {
            this.book = book;
            ISheet sheet = Sheet.Sheet;
            SCLRecord scale = ((HSSFSheet)sheet).Sheet.FindFirstRecordBySid(SCLRecord.sid) as SCLRecord;
            Zoom = scale == null ? 100d : 100d * scale.Numerator / scale.Denominator;
            DisplayHeadings = sheet.DisplayRowColHeadings;
            DisplayWorkbookTabs = true;
            DisplayHorizontalScrollBar = true;
            DisplayVerticalScrollBar = true;
            // An Excel window opens maximised.
            System.Drawing.Rectangle area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            Width = area.Width * WorksheetClass.PointsPerPixel;
            Height = area.Height * WorksheetClass.PointsPerPixel;
            PaneInformation pane = sheet.PaneInformation;
            bool frozen = pane != null && pane.IsFreezePane();
            scrollRow = (frozen ? pane.HorizontalSplitTopRow : sheet.TopRow) + 1;
            scrollColumn = (frozen ? pane.VerticalSplitLeftColumn : sheet.LeftCol) + 1;
        }

        private WorksheetClass Sheet {
            get { return book.Sheets[book.Book.ActiveSheetIndex]; }
        }

        /// <summary>
        /// Setting these changes nothing on screen or in the workbook file, unlike Excel, where
        /// they show or hide window parts and set the zoom.
        /// </summary>
        public bool DisplayWorkbookTabs { get; set; }
        public bool DisplayHeadings { get; set; }
        public bool DisplayHorizontalScrollBar { get; set; }
        public bool DisplayVerticalScrollBar { get; set; }
        public object Zoom { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>Rows frozen at the top (0 when none).</summary>
        public int SplitRow {
            // A split that is not frozen also gives 0 here, while Excel reports the row of that
            // split.
            get {
                PaneInformation pane = Sheet.Sheet.PaneInformation;
                return pane != null && pane.IsFreezePane() ? pane.HorizontalSplitPosition : 0;
            }
        }

        public int SplitColumn {
            get {
                PaneInformation pane = Sheet.Sheet.PaneInformation;
                return pane != null && pane.IsFreezePane() ? pane.VerticalSplitPosition : 0;
            }
        }

        public Range VisibleRange {
            get {
                WorksheetClass sheet = Sheet;
                double scale = Convert.ToDouble(Zoom) / 100d;
                lock (book.Sync) {
                    int firstRow = Math.Max(scrollRow, SplitRow + 1);
                    int firstColumn = Math.Max(scrollColumn, SplitColumn + 1);
                    double height = Height / scale - sheet.RowTop(SplitRow + 1);
                    double width = Width / scale - sheet.ColumnLeft(SplitColumn + 1);
                    int lastRow = firstRow;
                    for (double top = sheet.RowHeight(firstRow); top < height && lastRow < WorksheetClass.MaxRows; top += sheet.RowHeight(lastRow)) {
                        lastRow++;
                    }
                    int lastColumn = firstColumn;
                    for (double left = sheet.ColumnWidth(firstColumn); left < width && lastColumn < WorksheetClass.MaxColumns; left += sheet.ColumnWidth(lastColumn)) {
                        lastColumn++;
                    }
                    return new RangeClass(sheet, firstRow, firstColumn, lastRow, lastColumn);
                }
            }
        }

        /// <summary>Scrolls by rows down or up and by columns right or left; an omitted one is 0.</summary>
        public void SmallScroll(object Down, object Up, object ToRight, object ToLeft) {
            scrollRow = Math.Min(WorksheetClass.MaxRows, Math.Max(SplitRow + 1, scrollRow + Steps(Down) - Steps(Up)));
            scrollColumn = Math.Min(WorksheetClass.MaxColumns, Math.Max(SplitColumn + 1, scrollColumn + Steps(ToRight) - Steps(ToLeft)));
        }

        private static int Steps(object count) {
            return count == null || count is System.Reflection.Missing ? 0 : Convert.ToInt32(count);
        }
    }
}
