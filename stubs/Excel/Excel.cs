// Stand-in for the Excel object model that the board (002_App, App/Import) drives. Excel itself is a
// host program this machine lacks; these interfaces carry only the members the board calls, shaped
// as it calls them, and those that reach them from a board file (Workbooks.Open, Worksheets,
// Windows, Cells, the window's size). The classes in this folder implement them over an in-memory
// workbook read from the file with NPOI (ApplicationClass.cs, WorksheetClass.cs).
namespace Excel {
    public interface _Application {
        Application Application { get; }
        Workbooks Workbooks { get; }
        bool ScreenUpdating { get; set; }
        bool Visible { get; set; }
        bool DisplayFormulaBar { get; set; }
        void Quit();
    }

    public interface Application : _Application {
    }

    public interface Workbooks {
        int Count { get; }
        Workbook Open(string Filename);
    }

    public interface _Workbook {
        Sheets Worksheets { get; }
        Windows Windows { get; }
        bool Saved { get; set; }
        void Save();
    }

    public interface Workbook : _Workbook {
    }

    public interface Sheets {
        /// <summary>By sheet name or 1-based position.</summary>
        object this[object Index] { get; }
    }

    public interface Windows {
        Window this[object Index] { get; }
    }

    public interface Window {
        bool DisplayWorkbookTabs { get; set; }
        bool DisplayHeadings { get; set; }
        bool DisplayHorizontalScrollBar { get; set; }
        bool DisplayVerticalScrollBar { get; set; }
        /// <summary>Percent, as a boxed double.</summary>
        object Zoom { get; set; }
        /// <summary>Size of the window in points; VisibleRange is what fits in it.</summary>
        double Width { get; set; }
        double Height { get; set; }
        int SplitRow { get; }
        int SplitColumn { get; }
        Range VisibleRange { get; }
        void SmallScroll(object Down, object Up, object ToRight, object ToLeft);
    }

    public interface _Worksheet {
        Range Cells { get; }
        void Unprotect(object Password);
        Range get_Range(object Cell1, object Cell2);
    }

    public interface Worksheet : _Worksheet {
    }

    public interface Range {
        /// <summary>The cell at a 1-based row and column relative to this range.</summary>
        object this[object RowIndex, object ColumnIndex] { get; }
        /// <summary>One cell's value, or a 1-based object[,] for several cells.</summary>
        object Value { get; set; }
        object Text { get; }
        Interior Interior { get; }
        /// <summary>Distance in points from the sheet's top (left) edge, as a boxed double.</summary>
        object Top { get; }
        object Left { get; }
        int Row { get; }
        int Column { get; }
        Range Rows { get; }
        Range Columns { get; }
        int Count { get; }
        Range get_Range(object Cell1, object Cell2);
    }

    public interface Interior {
        object ColorIndex { get; set; }
    }
}
