/*
 * Hosts an Excel workbook inside a WinForms browser as a quote board and drives a live or replayed
 * trading session over it. LoadWorkbook opens the book, hides Excel's chrome and reads layout,
 * schedule and display settings from fixed cells of the config sheet. BuildItems then creates one
 * CellOverlay chart panel per watch-list entry. StartSession (live, through MarketDataClient) or
 * StartFromSource (replay, through ReplaySession) places each panel's series at the current minute
 * offset and starts a Windows Forms timer whose tick handler moves every panel on by one bar. In
 * replay, session time comes from speed, realStartTicks and virtualStartTicks, which SetSpeed,
 * PauseSession, ResumeSession, SeekTo and RestartAt re-anchor; CloseBoard restores the window,
 * disposes panels, releases each held COM object and calls ResetState.
 */
using App.Charts;
using App.Core;
using App.Data;
using Modes;

namespace App.Import {
    internal static class BoardPlayer {
        /// <summary>
        /// Excel COM objects held from LoadWorkbook until CloseBoard. CloseBoard releases the
        /// derived ones (cell ranges, sheets, windows) before the workbook, the workbooks
        /// collection and finally the application.
        /// </summary>
        private static Excel.Application excelApp;
        private static Excel.Workbooks workbooks;
        private static Excel.Workbook workbook;
        private static Excel.Windows windows;
        private static Excel.Window window;
        private static Excel.Sheets sheets;
        private static Excel._Worksheet boardSheet;
        private static Excel._Worksheet settingsSheet;
        /// <summary>
        /// Cell collection of the board sheet. Overlay placement reads row Top and column Left from
        /// it, in points, when scrolling and when measuring the frozen split.
        /// </summary>
        private static Excel.Range boardCells;
        private static Excel.Range settingsCells;
        private static System.Windows.Forms.WebBrowser browser;
        /// <summary>
        /// These six counts come from one row of the config sheet in LoadSettings, and each must be
        /// at least 1. The scroll step is the header count minus the panel count.
        /// </summary>
        private static int panelRows;
        private static int panelCols;
        /// <summary>
        /// Panels are laid out row-major with gridCols panels per grid row: watch-list index i sits
        /// at row i / gridCols and column i % gridCols.
        /// </summary>
        private static int gridRows;
        private static int gridCols;
        private static int headerRows;
        private static int headerCols;
        /// <summary>
        /// Taken from the interior colour index of the seventh settings cell, not from the cell's
        /// value.
        /// </summary>
        private static int colorIndex;
        /// <summary>
        /// Counts live ticks that ran while not paused. OnLiveTick shuts the client down once this
        /// count reaches the board reader's TotalMinutes.
        /// </summary>
        private static int tickCount;
        /// <summary>
        /// Set when a session starts after the market is already closed. CloseBoard then skips the
        /// save prompt.
        /// </summary>
        private static bool finished;
        /// <summary>
        /// In a live session this is a MarketDataClient. In replay it holds the ReplaySession, so
        /// replay-only methods reach it with "as ReplaySession".
        /// </summary>
        private static MarketDataClient client;
        /// <summary>
        /// Index of the first panel shown by ArrangeItems in the single, paired, row and column
        /// layouts.
        /// </summary>
        public static int FirstVisibleIndex;
        private static CellOverlay[] items;
        /// <summary>
        /// mainTimer advances bars. Its Tick handler is swapped as the session moves from bar ticks
        /// to the closing phase and then to the close timer. phaseTimer runs only during the minute
        /// after a phase change.
        /// </summary>
        private static System.Windows.Forms.Timer mainTimer;
        private static System.Windows.Forms.Timer phaseTimer;
        /// <summary>
        /// Handlers are kept in fields so the same delegate instance can later be removed with -=.
        /// </summary>
        private static System.EventHandler liveTickHandler;
        private static System.EventHandler replayTickHandler;
        private static System.EventHandler phaseHandler;
        private static System.EventHandler closeHandler;
        private static int speedIndex;
        /// <summary>
        /// Wall-clock moment of the last pause or seek. ResumeSession turns it back into session
        /// time, so the time spent paused does not advance the replay.
        /// </summary>
        private static System.DateTime pauseTime;
        /// <summary>
        /// Set by SeekTo to ApplySeek. InvokeSeek hands it to Form.Invoke, so SeekTo must run
        /// before InvokeSeek.
        /// </summary>
        private static SeekCallback seekCallback;
        public static bool Paused {
            set {
                paused = value;
            }
        }
        /// <summary>
        /// Minute offset that ComputeNextPhase returned when the session started. It is -1 until a
        /// session has started.
        /// </summary>
        public static int CurrentOffset {
            get {
                return currentOffset;
            }
        }
        public static int PanelRowCount {
            get {
                return panelRows;
            }
        }
        public static int PanelColCount {
            get {
                return panelCols;
            }
        }
        public static int GridRowCount {
            get {
                return gridRows;
            }
        }
        public static int GridColCount {
            get {
                return gridCols;
            }
        }
        public static int HeaderRowCount {
            get {
                return headerRows;
            }
        }
        public static int HeaderColCount {
            get {
                return headerCols;
            }
        }
        public static int ColorIndex {
            get {
                return colorIndex;
            }
        }
        public static Excel.Application ExcelApp {
            get {
                return excelApp;
            }
        }
        public static Excel._Worksheet BoardSheet {
            get {
                return boardSheet;
            }
        }
        public static Excel.Range CellRange {
            get {
                return boardCells;
            }
        }
        public static Excel.Window ExcelWindowView {
            get {
                return window;
            }
        }
        /// <summary>
        /// TaggedPoint entries read from the schedule block of the config sheet.
        /// </summary>
        public static System.Collections.ArrayList Schedule {
            get {
                return schedule;
            }
        }
        public static DisplaySettings QuoteStore {
            get {
                return quoteStore;
            }
        }
        public static SheetSettings DepthStore {
            get {
                return depthStore;
            }
        }
        public static LayoutSettings VolumeStore {
            get {
                return volumeStore;
            }
        }
        /// <summary>
        /// Top, in points, of the first row below the frozen split. It stays 0 when the window has
        /// no split row.
        /// </summary>
        public static double SplitTop {
            get {
                return splitTop;
            }
        }
        public static double SplitLeft {
            get {
                return splitLeft;
            }
        }
        public static CellOverlay[] Items {
            get {
                return items;
            }
        }
        private static void OnWorkbookEvent(Excel.Workbook book) {
        }
        /// <summary>
        /// Opens the board workbook that the browser was sent to, keeps its Excel objects, unprotects
        /// the Main sheet, reads the Config sheet (LoadSettings) and lays the chart panels over the
        /// cells it names. Returns false when the book or its settings cannot be read; hasItems
        /// tells whether a stock list is loaded.
        /// </summary>
        public static bool LoadWorkbook(string path, out bool hasItems, System.Windows.Forms.WebBrowser webBrowser) {
            // hasItems starts false, so every early return reports that no stock list is loaded.
            hasItems = false;
            browser = webBrowser;
            try {
                // Any failure from here to the unprotect step is logged and returns false. Objects
                // created before the failure stay in their fields, and CloseBoard releases any
                // that are non-null.
                excelApp = new Excel.ApplicationClass();
                workbooks = ((Excel._Application)excelApp).Workbooks;
                workbook = workbooks.Open(path);
                bookName = System.IO.Path.GetFileName(path);
                sheets = ((Excel._Workbook)workbook).Worksheets;
                // Sheets are looked up by the names held in AppSettings; a missing name throws
                // into the catch below.
                boardSheet = (Excel._Worksheet)sheets[AppSettings.SheetMain];
                settingsSheet = (Excel._Worksheet)sheets[AppSettings.SheetConfig];
                boardCells = boardSheet.Cells;
                settingsCells = settingsSheet.Cells;
                windows = ((Excel._Workbook)workbook).Windows;
                // Excel collections are 1-based, so this is the workbook's first window.
                window = windows[1];
                // Removes the board sheet's protection before the board is used. CloseBoard
                // unprotects it again before releasing it.
                boardSheet.Unprotect("123");
            } catch (System.Exception ex) {
                Log2.LogException("Excelボードを開けませんでした : " + path, ex);
                return false;
            }
            // ボードの表示に合わせる（CloseBoard で元に戻す）
            displayFormulaBar = ((Excel._Application)excelApp).DisplayFormulaBar;
            displayWorkbookTabs = window.DisplayWorkbookTabs;
            displayHeadings = window.DisplayHeadings;
            ((Excel._Application)excelApp).DisplayFormulaBar = false;
            window.DisplayWorkbookTabs = false;
            window.DisplayHeadings = false;
            window.DisplayHorizontalScrollBar = false;
            window.DisplayVerticalScrollBar = false;
            using (System.Drawing.Graphics graphics = webBrowser.CreateGraphics()) {
                // Browser sizes are pixels and Excel window sizes are points, so pixels are scaled
                // by 72 / DPI. For example, 960 px at 96 DPI gives a window width of 720 points.
                window.Width = webBrowser.Width * 72d / graphics.DpiX;
                window.Height = webBrowser.Height * 72d / graphics.DpiY;
            }
            // A settings failure returns false with Excel still open. The caller is left to close
            // the board.
            if (!LoadSettings(out hasItems)) {
                return false;
            }
            // The stock book is refreshed before BuildItems so that GetInstrumentAt returns the
            // instruments for this board.
            if (hasItems) {
                AppContext.StockBook.Refresh();
                BuildItems();
            }
            return true;
        }
        public static void SaveAllData() {
            // The saved flag makes this run at most once per session; StartSession and
            // StartFromSource clear it again.
            if (!saved && items != null) {
                ScheduleBuilder builder;
                foreach (CellOverlay item in items) {
                    try {
                        // Each panel's series is saved on its own. A failure is logged, with the
                        // instrument code when one is reachable, and the loop goes on to the next
                        // panel.
                        builder = (ScheduleBuilder)(object)item.ActiveSeries;
                        builder.Save();
                    } catch (System.Exception ex) {
                        if (item != null && item.ActiveSeries != null && item.ActiveSeries.Source != null) {
                            Log2.LogException(string.Concat("データが保存液ませんでした : ", item.ActiveSeries.Source.CodeText), ex);
                        } else {
                            Log2.LogException("", ex);
                        }
                    }
                }
                // saved is set even when some panels failed, so a later call does not retry them.
                saved = true;
            }
        }
        public static void CloseBoard() {
            // The client is shut down first so that no more quote data arrives while the panels
            // are hidden and disposed.
            if (client != null) {
                client.Shutdown();
                client = null;
            }
            bool dataSaved = false;
            if (browser != null) {
                browser.Visible = false;
                // The prompt appears only for a live session that has not been saved and did not
                // start after the close, and only when panels exist.
                if (!saved && items != null && !finished && !isReplay) {
                    bool ready = false;
                    foreach (CellOverlay item in items) {
                        item.IndexLabel.Visible = false;
                        item.Visible = false;
                        // The non-short-circuit | keeps the loop hiding every panel while it
                        // collects whether any series has data ready to save.
                        ready = item.ActiveSeries.IsReady | ready;
                    }
                    if (ready && System.Windows.Forms.MessageBox.Show("取得した分足データを保存しますか？", "データの保存", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes) {
                        SaveAllData();
                        dataSaved = true;
                    }
                }
            }
            if (boardSheet != null) {
                boardSheet.Unprotect("123");
            }
            if (window != null) {
                window.DisplayWorkbookTabs = displayWorkbookTabs;
                window.DisplayHeadings = displayHeadings;
                window.DisplayHorizontalScrollBar = true;
                window.DisplayVerticalScrollBar = true;
                window.Zoom = zoom;
            }
            if (workbook != null) {
                // Overwriting the workbook is offered only when minute data was saved in this same
                // call and the board is marked as running.
                if (dataSaved && AppState.IsBoardRunning && System.Windows.Forms.MessageBox.Show("Excelブックを上書き保存しますか？", "データの保存", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes) {
                    ((Excel._Workbook)workbook).Save();
                }
                ((Excel._Workbook)workbook).Saved = true;
            }
            // Panels and their labels are taken off the host panel before their series and
            // controls are disposed. The stock book caches are then reset.
            if (items != null) {
                foreach (CellOverlay item in items) {
                    SplitterHelper.FirstPanel.Controls.Remove(item);
                    SplitterHelper.FirstPanel.Controls.Remove(item.IndexLabel);
                    item.ActiveSeries.Dispose();
                    item.Dispose();
                }
                items = null;
                AppContext.StockBook.ResetCaches();
            }
            if (excelApp != null) {
                // In practice mode, Excel is hidden and its formula bar restored only when this is
                // the only open workbook. Quit is called in every case.
                if (!AppState.IsPracticeMode || workbooks != null && workbooks.Count == 1) {
                    ((Excel._Application)excelApp).Visible = false;
                    ((Excel._Application)excelApp).DisplayFormulaBar = displayFormulaBar;
                }
                ((Excel._Application)excelApp).Quit();
            }
            // ReleaseComObject returns the wrapper's remaining reference count, so each
            // empty-bodied loop repeats until it reaches 0. A null field is skipped at once.
            do {
            } while (boardCells != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(boardCells) != 0);
            do {
            } while (settingsCells != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(settingsCells) != 0);
            do {
            } while (boardSheet != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(boardSheet) != 0);
            do {
            } while (settingsSheet != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(settingsSheet) != 0);
            do {
            } while (sheets != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets) != 0);
            do {
            } while (window != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(window) != 0);
            do {
            } while (windows != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(windows) != 0);
            do {
            } while (workbook != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook) != 0);
            do {
            } while (workbooks != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(workbooks) != 0);
            do {
            } while (excelApp != null && System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp) != 0);
            // With the COM references released, ResetState drops them and returns every layout and
            // replay field to its start value.
            ResetState();
        }
        /// <summary>
        /// Clears board state after CloseBoard. The display flags go back to true, zoom to 100 and
        /// the settings containers to new empty ones. It does not touch items, client, the timers
        /// or isReplay.
        /// </summary>
        private static void ResetState() {
            AppState.ResetBoard();
            boardCells = null;
            settingsCells = null;
            boardSheet = null;
            settingsSheet = null;
            sheets = null;
            window = null;
            windows = null;
            workbook = null;
            workbooks = null;
            excelApp = null;
            bookName = "";
            displayFormulaBar = true;
            displayWorkbookTabs = true;
            displayHeadings = true;
            panelRows = 0;
            panelCols = 0;
            gridRows = 0;
            gridCols = 0;
            headerRows = 0;
            headerCols = 0;
            // A fresh list is needed because LoadSettings only appends schedule rows.
            schedule = new System.Collections.ArrayList();
            quoteStore = new DisplaySettings();
            depthStore = new SheetSettings();
            volumeStore = new LayoutSettings();
            rowScrollCount = 0;
            colScrollCount = 0;
            tickCount = 0;
            zoom = 100d;
            splitRow = 0;
            splitColumn = 0;
            splitTop = 0d;
            splitLeft = 0d;
        }
        /// <summary>
        /// Fails when the workbook or the config sheet is missing, when any count is below 1, when
        /// a settings block does not load, or when any Excel call throws.
        /// </summary>
        private static bool LoadSettings(out bool hasItems) {
            hasItems = false;
            if (workbook == null) {
                return false;
            }
            if (settingsSheet == null) {
                return false;
            }
            try {
                // Cells are read one at a time across the settings row, from (4, 2) to (4, 8).
                // Each range wrapper is released right after its value is read.
                Excel.Range cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol];
                // Convert.ToInt32 returns 0 for an empty cell, whose Value is null, so the check
                // below rejects it. A numeric cell arrives as a double and is rounded to the
                // nearest integer, with halves going to the even value: 2.5 becomes 2.
                panelRows = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (panelRows < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 1];
                panelCols = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (panelCols < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 2];
                gridRows = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (gridRows < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 3];
                gridCols = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (gridCols < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 4];
                headerRows = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (headerRows < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 5];
                headerCols = System.Convert.ToInt32(cell.Value);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (headerCols < 1) {
                    return false;
                }
                cell = (Excel.Range)settingsCells[SettingsRow, SettingsCol + 6];
                colorIndex = System.Convert.ToInt32(cell.Interior.ColorIndex);
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (headerCols < 0) {
                    return false;
                }
                int rowCount = 30;
                // The schedule block spans rows 9 to 38 and columns 3 to 6. Its Value comes back
                // as a 1-based object[,], which is why the loop starts at 1; only the first three
                // columns are read.
                cell = settingsSheet.get_Range((Excel.Range)settingsCells[ScheduleRow, ScheduleCol], (Excel.Range)settingsCells[ScheduleRow + rowCount - 1, ScheduleCol + 3]);
                object[,] values = (object[,])cell.Value;
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                int first, second;
                string label;
                bool flag = false;
                string text = "";
                int row;
                TaggedPoint point;
                // A row is kept only when its first cell parses as an integer, both numbers are
                // non-negative and the label is non-blank. For example, a first cell holding 9.5
                // reads as "9.5", fails int.TryParse and skips the row. A second cell that does
                // not parse counts as 0.
                for (row = 1; row <= rowCount; row++) {
                    if (values[row, 1] != null) {
                        text = values[row, 1].ToString().Trim();
                        if (int.TryParse(text, out first)) {
                            // an empty cell reads as "": no second (0) or no label (the row is skipped)
                            text = System.Convert.ToString(values[row, 2]).Trim();
                            int.TryParse(text, out second);
                            label = System.Convert.ToString(values[row, 3]).Trim();
                            flag = false;
                            if (first >= 0 && second >= 0 && label.Length > 0) {
                                point = new TaggedPoint(first, second, label, flag);
                                schedule.Add(point);
                            }
                        }
                    }
                }
                // The quote, depth and volume blocks are single rows of 9, 5 and 8 cells at rows
                // 41, 44 and 47, all starting in column 2. Any TryLoad failure aborts the load.
                cell = settingsSheet.get_Range((Excel.Range)settingsCells[QuoteRow, QuoteCol], (Excel.Range)settingsCells[QuoteRow, QuoteCol + 8]);
                values = (object[,])cell.Value;
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (!quoteStore.TryLoad(values)) {
                    return false;
                }
                cell = settingsSheet.get_Range((Excel.Range)settingsCells[DepthRow, DepthCol], (Excel.Range)settingsCells[DepthRow, DepthCol + 4]);
                values = (object[,])cell.Value;
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (!depthStore.TryLoad(values)) {
                    return false;
                }
                cell = settingsSheet.get_Range((Excel.Range)settingsCells[VolumeRow, VolumeCol], (Excel.Range)settingsCells[VolumeRow, VolumeCol + 7]);
                values = (object[,])cell.Value;
                if (cell != null) {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                if (!volumeStore.TryLoad(values)) {
                    return false;
                }
                // Only whether the watch list is non-empty is checked here; panels are built later
                // from it.
                if (WatchList.Items.Count > 0) {
                    hasItems = true;
                }
            } catch (System.Exception) {
                return false;
            }
            return true;
        }
        public static bool StartSession() {
            // The replay, saved and closing flags are cleared before the empty-list check, so a
            // refused start still leaves them reset.
            isReplay = false;
            saved = false;
            closing = false;
            int count = WatchList.Items.Count;
            if (count == 0) {
                System.Windows.Forms.MessageBox.Show("銘柄リストがありません");
                return false;
            }
            finished = false;
            client = new MarketDataClient();
            // Each item advances the bar three times: once in BuildItems and twice in the
            // QuoteSheet loop. For example, 20 items fill a maximum of 60.
            StatusProgress.ProgressBar.Maximum = count * 3;
            StatusProgress.StatusText = "データの構築及びExcelボードへのアイテム配置を行います";
            SplitterHelper.MainForm.Refresh();
            SplitterHelper.MainForm.ResumeLayout(true);
            StatusProgress.ProgressBar.Value = 0;
            // If Connect fails, only the status text is cleared. The panels built by LoadWorkbook
            // are left in place and false is returned.
            if (client.Connect()) {
                // Screen updating is off while panels are rebuilt and groups added. It is turned
                // back on just before ResumeBoardLayout.
                excelApp.Application.ScreenUpdating = false;
                AppContext.StockBook.Refresh();
                BuildItems();
                // The previous session's timer is stopped so its handlers cannot keep firing
                // alongside the new timer.
                if (mainTimer != null) {
                    mainTimer.Stop();
                }
                mainTimer = new System.Windows.Forms.Timer();
                phaseTimer = null;
                int offset = 0;
                // ComputeNextPhase returns the milliseconds until the next bar and, through
                // offset, the current minute index. A value of -1 means no further bar is due, and
                // the else branch below treats the session as closed.
                int interval = AppContext.BoardReader.ComputeNextPhase(out offset, System.DateTime.Now);
                currentOffset = offset;
                int index;
                foreach (CellOverlay item in items) {
                    // Each series starts at its own first index plus the shared offset; with
                    // FirstIndex 0 and offset 35 it is 35. A negative result means no level is
                    // fetched yet.
                    item.ActiveSeries.Offset = item.ActiveSeries.FirstIndex + offset;
                    index = item.ActiveSeries.Offset;
                    if (index > -1) {
                        // When exactly 1 ms remains, the level after the offset becomes both
                        // PreviousItem and NextItem. Otherwise only NextItem is set, to the level
                        // at the offset.
                        if (interval == 1) {
                            item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(index + 1);
                            item.NextItem = item.PreviousItem;
                        } else {
                            item.NextItem = item.ActiveSeries.GetOrCreateLevel(index);
                        }
                    }
                    item.ClampScroll();
                }
                int i;
                WatchItem watchItem;
                QuoteSheet sheet;
                // The first tick comes after the computed interval, and OnLiveTick then sets each
                // following interval itself.
                if (interval > -1) {
                    mainTimer.Interval = interval;
                    liveTickHandler = new System.EventHandler(OnLiveTick);
                    mainTimer.Tick += liveTickHandler;
                    paused = false;
                    mainTimer.Start();
                    System.DateTime now = System.DateTime.Now;
                    StatusProgress.StatusText = now.ToString() + AppContext.BoardReader.CurrentPhaseName();
                } else {
                    foreach (CellOverlay item in items) {
                        // When the session is already closed, each series jumps to its last level
                        // (NodeLimit − 1). No timer starts, and finished stops CloseBoard's save
                        // prompt.
                        item.ActiveSeries.Offset = item.ActiveSeries.NodeLimit - 1;
                        item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(item.ActiveSeries.Offset);
                        item.NextItem = item.DisplaySeries.GetOrCreateLevel(item.DisplaySeries.Offset);
                    }
                    StatusProgress.StatusText = System.DateTime.Now.ToString() + AppContext.BoardReader.ClosedText;
                    finished = true;
                }
                client.AttachWindow(SplitterHelper.MainForm.Handle);
                ClockHelper.SetTimerResolution(ClockHelper.GetTimerResolution(), 1);
                // CloseBoard's workbook-overwrite prompt depends on this flag.
                AppState.IsBoardRunning = true;
                // One QuoteSheet per watch item, bound to the panel at the same index. items has
                // exactly one entry per watch item because BuildItems sizes it from the same list.
                for (i = 0; i < count; i++) {
                    StatusProgress.ProgressBar.Value += 2;
                    watchItem = WatchList.Items[i];
                    if (items != null) {
                        sheet = new QuoteSheet(i, watchItem, items[i]);
                    } else {
                        sheet = new QuoteSheet(i, watchItem);
                    }
                    client.AddGroup(sheet);
                }
                StatusProgress.ProgressBar.Value = 0;
                excelApp.Application.ScreenUpdating = true;
                ResumeBoardLayout();
                return true;
            }
            StatusProgress.StatusText = "";
            return false;
        }
        private static void OnLiveTick(object sender, System.EventArgs e) {
            // A paused tick skips the bar advance, but the total-minutes check at the end still
            // runs.
            if (!paused) {
                int interval = AppContext.BoardReader.AdvanceToTime(System.DateTime.Now);
                bool phaseChange = AppContext.BoardReader.IsPhaseChange;
                tickCount++;
                if (interval > -1) {
                    BarRecord previous;
                    double volume;
                    foreach (CellOverlay item in items) {
                        // If the bar just finished got no volume (NaN or −1) while the bar before
                        // it had a volume, it is filled as a flat bar at that earlier close. For
                        // example, an earlier close of 500 with volume 1200 appends (500, 500, 0).
                        // An earlier volume of −1 appends −1 instead of 0.
                        if (item.PreviousItem != null && item.PreviousItem.PreviousBar != null) {
                            if (double.IsNaN(item.PreviousItem.Volume) || item.PreviousItem.Volume == -1d) {
                                if (!double.IsNaN(item.PreviousItem.PreviousBar.Volume)) {
                                    previous = item.PreviousItem.PreviousBar;
                                    volume = previous.Volume > -1d ? 0 : -1;
                                    item.PreviousItem.Append(previous.Close, previous.Close, volume, true, previous.Extra);
                                }
                            }
                        }
                        // The finished bar is enabled. The series then moves one level on, and the
                        // new level, which is now forming, is fetched and disabled.
                        if (item.PreviousItem != null) {
                            item.PreviousItem.IsEnabled = true;
                        }
                        item.ActiveSeries.Offset += 1;
                        item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(item.ActiveSeries.Offset);
                        item.NextItem = item.DisplaySeries.GetOrCreateLevel(item.DisplaySeries.Offset);
                        item.PreviousItem.IsEnabled = false;
                        item.ClampScroll();
                    }
                    // Each tick sets the delay to the next bar from the board reader, so the timer
                    // stays aligned to bar boundaries rather than drifting by a fixed period.
                    mainTimer.Interval = interval;
                    // On a phase change the status shows the phase just ended. A separate
                    // 60-second phaseTimer then restores the current phase name through
                    // OnPhaseTimer.
                    if (phaseChange) {
                        System.DateTime now = System.DateTime.Now;
                        StatusProgress.StatusText = now.ToString() + AppContext.BoardReader.PreviousPhaseName();
                        phaseTimer = new System.Windows.Forms.Timer();
                        phaseTimer.Interval = 60000;
                        phaseHandler = new System.EventHandler(OnPhaseTimer);
                        phaseTimer.Tick += phaseHandler;
                        phaseTimer.Start();
                    } else {
                        System.DateTime now = System.DateTime.Now;
                        StatusProgress.StatusText = now.ToString() + AppContext.BoardReader.CurrentPhaseName();
                    }
                } else {
                    System.DateTime now = System.DateTime.Now;
                    StatusProgress.StatusText = now.ToString() + AppContext.BoardReader.FinalPhaseName();
                    mainTimer.Stop();
                    if (liveTickHandler != null) {
                        mainTimer.Tick -= liveTickHandler;
                    }
                    phaseHandler = new System.EventHandler(OnPhaseTimer);
                    mainTimer.Tick += phaseHandler;
                    mainTimer.Interval = 60000;
                    mainTimer.Start();
                    paused = true;
                    closing = true;
                }
            }
            // Runs on every tick, paused or not. With TotalMinutes 300, the 300th tick shuts the
            // client down and pauses the board.
            if (AppContext.BoardReader.TotalMinutes <= tickCount) {
                if (client != null) {
                    client.Shutdown();
                }
                paused = true;
                StatusProgress.StatusText = System.DateTime.Now.ToString() + AppContext.BoardReader.ClosedText;
            }
        }
        private static void OnReplayTick(object sender, System.EventArgs e) {
            if (!paused) {
                // Session time is speed × (wall ticks since realStartTicks) + virtualStartTicks.
                // At speed 2, 30 s of wall time moves the replay 60 s past the anchor.
                System.DateTime current = new System.DateTime((long)(speed * (System.DateTime.Now.Ticks - realStartTicks) + virtualStartTicks));
                int interval = AppContext.BoardReader.AdvanceToTime(current);
                bool phaseChange = AppContext.BoardReader.IsPhaseChange;
                BarRecord previous;
                double volume;
                if (interval > -1) {
                    // Same per-panel bar step as OnLiveTick: fill a missing-volume bar flat,
                    // enable it, then fetch and disable the next level.
                    foreach (CellOverlay item in items) {
                        if (item.PreviousItem != null && item.PreviousItem.PreviousBar != null) {
                            if (double.IsNaN(item.PreviousItem.Volume) || item.PreviousItem.Volume == -1d) {
                                if (!double.IsNaN(item.PreviousItem.PreviousBar.Volume)) {
                                    previous = item.PreviousItem.PreviousBar;
                                    volume = previous.Volume > -1d ? 0 : -1;
                                    item.PreviousItem.Append(previous.Close, previous.Close, volume, true, previous.Extra);
                                }
                            }
                        }
                        if (item.PreviousItem != null) {
                            item.PreviousItem.IsEnabled = true;
                        }
                        item.ActiveSeries.Offset += 1;
                        item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(item.ActiveSeries.Offset);
                        item.NextItem = item.DisplaySeries.GetOrCreateLevel(item.DisplaySeries.Offset);
                        item.PreviousItem.IsEnabled = false;
                        item.ClampScroll();
                    }
                    // The delay to the next bar is in session milliseconds, so it is divided by
                    // speed and rounded: 60000 at speed 4 becomes 15000.
                    mainTimer.Interval = (int)(interval / speed + 0.5);
                    if (phaseChange) {
                        StatusProgress.StatusText = current.ToString() + AppContext.BoardReader.PreviousPhaseName() + " (練習モード中)";
                        phaseTimer = new System.Windows.Forms.Timer();
                        phaseTimer.Interval = (int)(60000d / speed);
                        // The Tag records the session time at which the phase timer started.
                        // SetSpeed and ResumeSession use it to work out how much of its minute is
                        // left.
                        phaseTimer.Tag = current.Ticks;
                        phaseHandler = new System.EventHandler(OnPhaseTimer);
                        phaseTimer.Tick += phaseHandler;
                        phaseTimer.Start();
                    } else {
                        StatusProgress.StatusText = current.ToString() + AppContext.BoardReader.CurrentPhaseName() + " (練習モード中)";
                    }
                } else {
                    StatusProgress.StatusText = current.ToString() + AppContext.BoardReader.FinalPhaseName() + " (練習モード中)";
                    mainTimer.Stop();
                    if (replayTickHandler != null) {
                        mainTimer.Tick -= replayTickHandler;
                    }
                    phaseHandler = new System.EventHandler(OnPhaseTimer);
                    mainTimer.Tick += phaseHandler;
                    // The closing delay is one session minute scaled by speed. Unlike the live
                    // handler, closing is not set here; OnPhaseTimer sets it.
                    mainTimer.Interval = (int)(60000d / speed);
                    mainTimer.Start();
                    paused = true;
                }
                // The navigator's progress display is updated on every unpaused replay tick.
                SplitterHelper.NavigatorForm.SetPracticeSpeed((client as ReplaySession).GetProgress());
            }
        }
        private static void OnPhaseTimer(object sender, System.EventArgs e) {
            // A non-null phaseTimer means this is the end of the minute after a phase change: that
            // timer is torn down and the current phase name shown.
            if (phaseTimer != null) {
                phaseTimer.Stop();
                if (phaseHandler != null) {
                    phaseTimer.Tick -= phaseHandler;
                    phaseHandler = null;
                }
                phaseTimer = null;
                StatusProgress.StatusText = AppContext.BoardReader.CurrentPhaseName();
                return;
            }
            // Otherwise the call came from mainTimer after the last bar. The timer is switched to
            // OnCloseTimer, waiting 60 s in replay or 120 s live; neither delay is scaled by
            // speed.
            mainTimer.Stop();
            if (isReplay) {
                StatusProgress.StatusText = AppContext.BoardReader.ClosedText + "暫く経過した後に自動で終了します。";
                mainTimer.Interval = 60000;
            } else {
                StatusProgress.StatusText = AppContext.BoardReader.ClosedText + "データ及びログは暫く経過した後に自動セーブし、通信を終了します。";
                mainTimer.Interval = 120000;
            }
            if (phaseHandler != null) {
                mainTimer.Tick -= phaseHandler;
                phaseHandler = null;
            }
            closeHandler = new System.EventHandler(OnCloseTimer);
            mainTimer.Tick += closeHandler;
            mainTimer.Start();
            closing = true;
        }
        private static void OnCloseTimer(object sender, System.EventArgs e) {
            // Acts only once closing is set. Removing the handler first keeps later ticks of
            // mainTimer from running the close steps again.
            if (closing) {
                if (closeHandler != null) {
                    mainTimer.Tick -= closeHandler;
                }
                // Replay ends through the navigator's practice stop. Live sessions save minute
                // data before stopping communication.
                if (isReplay) {
                    SplitterHelper.NavigatorForm.StopPractice(sender, e);
                    return;
                }
                SplitterHelper.NavigatorForm.SaveMinuteData(sender, e);
                SplitterHelper.NavigatorForm.StopRssCommunication(sender, e);
            }
        }
        public static void SetSpeed(double newSpeed) {
            long now = System.DateTime.Now.Ticks;
            // The current session time is computed with the old speed before anything changes, so
            // the switch does not jump the replay clock.
            System.DateTime current = new System.DateTime((long)(speed * (now - realStartTicks) + virtualStartTicks));
            long currentTicks = current.Ticks;
            int interval = AppContext.BoardReader.AdvanceToTime(current);
            long tagTicks;
            int remaining;
            // The phase timer's remaining time is rescaled to the new speed. Its interval × old
            // speed gives session ms; the session ms since its Tag (ticks / 10000) are subtracted,
            // and the rest is divided by the new speed. For example, 30000 ms at ×2 is 60000;
            // minus 20000 elapsed leaves 40000; at ×4 that is 10000 ms.
            if (phaseTimer != null) {
                tagTicks = (long)phaseTimer.Tag;
                remaining = (int)(phaseTimer.Interval * speed);
                phaseTimer.Interval = (int)((remaining - (currentTicks - tagTicks) / 10000L) / newSpeed);
                phaseTimer.Tag = currentTicks;
            }
            speed = newSpeed;
            mainTimer.Interval = (int)(interval / speed + 0.5);
            // The anchors move to now, so later ticks compute session time from this point at the
            // new speed.
            realStartTicks = now;
            virtualStartTicks = currentTicks;
            (client as ReplaySession).SetClockState(newSpeed, now, currentTicks);
            SplitterHelper.NavigatorForm.SetPracticeDate(current);
        }
        public static void PauseSession() {
            // Both timers stop and the wall-clock time is kept, so ResumeSession can resume from
            // the same session moment.
            paused = true;
            (client as ReplaySession).SetPaused(true);
            SplitterHelper.NavigatorForm.SetPracticePaused(false);
            mainTimer.Stop();
            if (phaseTimer != null) {
                phaseTimer.Stop();
            }
            pauseTime = System.DateTime.Now;
            System.DateTime current = new System.DateTime((long)(speed * (pauseTime.Ticks - realStartTicks) + virtualStartTicks));
            pausedInterval = AppContext.BoardReader.AdvanceToTime(current);
            SplitterHelper.NavigatorForm.ResetPractice();
        }
        public static void ResumeSession() {
            long pausedTicks = pauseTime.Ticks;
            // Session time is taken at pauseTime, not now, so the wall time spent paused is
            // skipped. For example, a replay paused at 10:15:00 for five minutes resumes at
            // 10:15:00.
            System.DateTime current = new System.DateTime((long)(speed * (pausedTicks - realStartTicks) + virtualStartTicks));
            long currentTicks = current.Ticks;
            int interval = AppContext.BoardReader.AdvanceToTime(current);
            mainTimer.Interval = (int)(interval / speed + 0.5);
            // Same remaining-time rescale as in SetSpeed, at an unchanged speed.
            if (phaseTimer != null) {
                long tagTicks = (long)phaseTimer.Tag;
                int remaining = (int)(phaseTimer.Interval * speed);
                phaseTimer.Interval = (int)((remaining - (currentTicks - tagTicks) / 10000L) / speed);
                phaseTimer.Tag = currentTicks;
                phaseTimer.Start();
            }
            // Re-anchoring at the current wall time and the paused session time makes the next
            // tick continue from the pause point.
            realStartTicks = System.DateTime.Now.Ticks;
            virtualStartTicks = currentTicks;
            paused = false;
            mainTimer.Start();
            (client as ReplaySession).ResumeClock(realStartTicks, currentTicks);
            SplitterHelper.NavigatorForm.SetPracticePaused(true);
            SplitterHelper.NavigatorForm.SetPracticeDate(current);
        }
        public static void SeekTo(double position) {
            SeekTo(position, false);
        }
        public static void SeekTo(double position, bool restarting) {
            // RestartAt passes true because it has already reset the navigator and dropped the
            // phase timer.
            if (!restarting) {
                SplitterHelper.NavigatorForm.ResetPractice();
                SplitterHelper.NavigatorForm.SetPracticePaused(false);
                StatusProgress.SetBusy(true);
                if (phaseTimer != null) {
                    phaseTimer.Stop();
                    phaseTimer = null;
                }
            }
            paused = true;
            (client as ReplaySession).RequestSeek(true, position);
            mainTimer.Stop();
            pauseTime = System.DateTime.Now;
            System.DateTime current = new System.DateTime((long)(speed * (pauseTime.Ticks - realStartTicks) + virtualStartTicks));
            pausedInterval = AppContext.BoardReader.AdvanceToTime(current);
            StatusProgress.StatusText = current.ToString() + AppContext.BoardReader.CurrentPhaseName() + " (シーク中)";
            // Later seek results go to ApplySeek through this delegate.
            seekCallback = new SeekCallback(ApplySeek);
        }
        public static System.DateTime GetTimeAt(double position) {
            return (client as ReplaySession).GetTimeAtFraction(position);
        }
        public static void InvokeSeek(System.DateTime time) {
            System.Windows.Forms.Form form = SplitterHelper.MainForm;
            SeekCallback callback = seekCallback;
            object[] args = new object[1];
            args[0] = time;
            // Form.Invoke runs ApplySeek on the main form's UI thread and waits for it to finish,
            // so the timers and panels are changed only on that thread.
            form.Invoke(callback, args);
        }
        private static void ApplySeek(System.DateTime time) {
            // The seek target becomes the new session anchor at the current wall time. Bar timing
            // and status are then recomputed from it.
            virtualStartTicks = time.Ticks;
            realStartTicks = System.DateTime.Now.Ticks;
            int interval = AppContext.BoardReader.AdvanceToTime(time);
            mainTimer.Interval = (int)(interval / speed + 0.5);
            paused = false;
            foreach (CellOverlay item in items) {
                item.ClampScroll();
                item.SetRedraw(false);
            }
            mainTimer.Start();
            StatusProgress.StatusText = time.ToString() + AppContext.BoardReader.CurrentPhaseName() + " (練習モード中)";
            SplitterHelper.NavigatorForm.SetPracticePaused(true);
            SplitterHelper.NavigatorForm.SetPracticeDate(time);
        }
        public static void RestartAt(double position) {
            SplitterHelper.NavigatorForm.ResetPractice();
            SplitterHelper.NavigatorForm.SetPracticePaused(false);
            paused = true;
            ReplaySession session = client as ReplaySession;
            if (phaseTimer != null) {
                phaseTimer.Stop();
                phaseTimer = null;
            }
            // Every series is reset and the stock book reloaded for the session's date before the
            // session is rewound to its start.
            foreach (CellOverlay item in items) {
                item.ResetSeries();
            }
            AppContext.StockBook.RefreshAt(session.GetSessionDate());
            session.SetPaused(true);
            int index;
            System.DateTime start = session.RestartAndGetDate();
            System.DateTime now = System.DateTime.Now;
            realStartTicks = now.Ticks;
            sessionStartTicks = virtualStartTicks = start.Ticks;
            sessionEndTicks = session.GetSessionEnd().Ticks;
            SplitterHelper.NavigatorForm.ResetPractice();
            StatusProgress.SetBusy(true);
            StatusProgress.StatusText = " (データの再初期化中)";
            SplitterHelper.MainForm.Refresh();
            SplitterHelper.MainForm.ResumeLayout(true);
            int offset = 0;
            int interval = AppContext.BoardReader.ComputeNextPhase(out offset, start);
            currentOffset = offset;
            // The progress bar counts one step per panel while brands are reloaded.
            StatusProgress.ProgressBar.Maximum = items.Length;
            StatusProgress.ProgressBar.Value = 0;
            foreach (CellOverlay item in items) {
                item.LoadBrand(item.Config);
                // Offsets are recomputed from the session's start time, as in StartFromSource,
                // before the seek moves forward to the requested position.
                index = item.ActiveSeries.Offset = item.ActiveSeries.FirstIndex + offset;
                if (index > -1) {
                    if (interval == 1) {
                        item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(index + 1);
                        item.NextItem = item.PreviousItem;
                        // as StartFromSource's first tick moves it: the seek's timer waits for the next minute
                        item.ActiveSeries.Offset = index + 1;
                    } else {
                        item.NextItem = item.ActiveSeries.GetOrCreateLevel(index);
                    }
                }
                StatusProgress.ProgressBar.Value += 1;
            }
            session.ResumeClock(realStartTicks, virtualStartTicks);
            // With the clock re-anchored at the session start, the seek finishes through SeekTo's
            // restarting path.
            SeekTo(position, true);
        }
        public static void FlushAndStop() {
            // Replay ends the practice in the navigator before the client is shut down. The client
            // field itself is kept.
            if (isReplay) {
                SplitterHelper.NavigatorForm.FinishPractice();
            }
            if (client != null) {
                client.Shutdown();
            }
        }
        public static bool StartFromSource(string path) {
            ReplaySession session = new ReplaySession();
            // A recording that fails to load returns before any board state is changed.
            if (!session.LoadRecording(path)) {
                return false;
            }
            closing = false;
            isReplay = true;
            paused = false;
            // the practice bar starts a new practice at x1, as the new session's replay does
            speed = 1d;
            int count = WatchList.Items.Count;
            if (count == 0) {
                System.Windows.Forms.MessageBox.Show("銘柄リストがありません");
                return false;
            }
            finished = false;
            // The practice count is kept from the navigator before the panels are rebuilt.
            speedIndex = SplitterHelper.NavigatorForm.GetPracticeCount();
            StatusProgress.ProgressBar.Maximum = count * 3;
            StatusProgress.StatusText = "データの構築及びExcelボードへのアイテム配置を行います";
            SplitterHelper.MainForm.Refresh();
            SplitterHelper.MainForm.ResumeLayout(true);
            StatusProgress.ProgressBar.Value = 0;
            excelApp.Application.ScreenUpdating = false;
            // Instruments are loaded for the recorded session's date rather than today, then the
            // panels are rebuilt.
            AppContext.StockBook.RefreshAt(session.GetSessionDate());
            BuildItems();
            // The session becomes the client before groups are added, so AddGroup goes to the
            // replay source.
            client = session;
            ClockHelper.SetTimerResolution(ClockHelper.GetTimerResolution(), 1);
            AppState.IsBoardRunning = true;
            int i;
            WatchItem watchItem;
            QuoteSheet sheet;
            for (i = 0; i < count; i++) {
                StatusProgress.ProgressBar.Value += 2;
                watchItem = WatchList.Items[i];
                if (items != null) {
                    sheet = new QuoteSheet(i, watchItem, items[i]);
                } else {
                    sheet = new QuoteSheet(i, watchItem);
                }
                client.AddGroup(sheet);
            }
            // StartPlayback returns the session's start time. Both anchors are set from it, so
            // session time equals start at this instant.
            System.DateTime start = session.StartPlayback(SplitterHelper.MainForm.Handle);
            System.DateTime now = System.DateTime.Now;
            realStartTicks = now.Ticks;
            sessionStartTicks = virtualStartTicks = start.Ticks;
            sessionEndTicks = session.GetSessionEnd().Ticks;
            // the timer of an earlier session would tick into this one once paused is lowered
            if (mainTimer != null) {
                mainTimer.Stop();
            }
            mainTimer = new System.Windows.Forms.Timer();
            phaseTimer = null;
            int offset = 0;
            // The next bar and offset are computed from the replay's start time, not the wall
            // clock. The rest mirrors StartSession.
            int interval = AppContext.BoardReader.ComputeNextPhase(out offset, start);
            currentOffset = offset;
            int index;
            foreach (CellOverlay item in items) {
                item.ActiveSeries.Offset = item.ActiveSeries.FirstIndex + offset;
                index = item.ActiveSeries.Offset;
                if (index > -1) {
                    if (interval == 1) {
                        item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(index + 1);
                        item.NextItem = item.PreviousItem;
                    } else {
                        item.NextItem = item.ActiveSeries.GetOrCreateLevel(index);
                    }
                }
                item.ClampScroll();
            }
            // At speed 1 the interval needs no scaling for the first tick; OnReplayTick scales the
            // intervals that follow.
            if (interval > -1) {
                mainTimer.Interval = interval;
                replayTickHandler = new System.EventHandler(OnReplayTick);
                mainTimer.Tick += replayTickHandler;
                paused = false;
                mainTimer.Start();
                StatusProgress.StatusText = start.ToString() + AppContext.BoardReader.CurrentPhaseName() + " (練習モード中)";
            } else {
                foreach (CellOverlay item in items) {
                    item.ActiveSeries.Offset = item.ActiveSeries.NodeLimit - 1;
                    item.PreviousItem = item.ActiveSeries.GetOrCreateLevel(item.ActiveSeries.Offset);
                    item.NextItem = item.DisplaySeries.GetOrCreateLevel(item.DisplaySeries.Offset);
                }
                StatusProgress.StatusText = start.ToString() + AppContext.BoardReader.ClosedText + " (練習モード中)";
                finished = true;
            }
            client.AttachWindow(SplitterHelper.MainForm.Handle);
            StatusProgress.ProgressBar.Value = 0;
            excelApp.Application.ScreenUpdating = true;
            ResumeBoardLayout();
            return true;
        }
        public static void ScrollHorizontal(bool forward) {
            if (window == null) {
                return;
            }
            if (forward) {
                SuspendBoardLayout();
                // Window.SmallScroll takes (down, up, toRight, toLeft). This moves the rows down
                // by headerRows − panelRows; with 12 and 2 that is 10 rows.
                window.SmallScroll(headerRows - panelRows, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                rowScrollCount++;
            } else {
                // rowScrollCount counts forward steps, so a backward step at 0 does nothing and
                // the board cannot scroll above its starting row.
                if (rowScrollCount == 0) {
                    return;
                }
                SuspendBoardLayout();
                window.SmallScroll(System.Type.Missing, headerRows - panelRows, System.Type.Missing, System.Type.Missing);
                rowScrollCount--;
            }
            // After the rows scroll, the overlays are moved to follow the cells.
            SlideRows();
            ResumeBoardLayout();
        }
        public static void ScrollVertical(bool forward) {
            if (window == null) {
                return;
            }
            if (forward) {
                SuspendBoardLayout();
                // Same stepping as ScrollHorizontal, but across columns by headerCols − panelCols
                // using the toRight and toLeft arguments.
                window.SmallScroll(System.Type.Missing, System.Type.Missing, headerCols - panelCols, System.Type.Missing);
                colScrollCount++;
            } else {
                if (colScrollCount == 0) {
                    return;
                }
                SuspendBoardLayout();
                window.SmallScroll(System.Type.Missing, System.Type.Missing, System.Type.Missing, headerCols - panelCols);
                colScrollCount--;
            }
            SlideColumns();
            ResumeBoardLayout();
        }
        public static void OnLayoutChanged(bool value) {
        }
        private static void SlideRows() {
            // Overlays follow scrolling only when the volume layout settings are enabled and
            // panels exist.
            if (items == null || !volumeStore.IsEnabled) {
                return;
            }
            int firstRow = window.VisibleRange.Row;
            double top = (double)((Excel.Range)boardCells[firstRow, 1]).Top;
            int rowCount = window.VisibleRange.Rows.Count;
            int lastRow = ((Excel.Range)window.VisibleRange[rowCount, 1]).Row;
            int start = 0;
            // Each grid row is judged by its first panel. Rows at or above the frozen split are
            // left alone. Rows above the visible range slide with offset 0, visible rows are
            // placed from the top of the first visible row, and rows below slide with −1.
            for (int row = 0; row < gridRows; row++) {
                start = row * gridCols;
                if (start >= items.Length) {
                    return;
                }
                if (items[start].TopRow > splitRow) {
                    if (items[start].TopRow < firstRow) {
                        for (int col = 0; col < gridCols; col++) {
                            // The last grid row may be partial. With gridCols 4 and 10 panels, row
                            // 2 holds only items 8 and 9, and the loop stops at 10.
                            if (start + col >= items.Length) {
                                break;
                            }
                            items[start + col].SlideVertically(false, 0d);
                        }
                    } else if (items[start].TopRow <= lastRow) {
                        for (int col = 0; col < gridCols; col++) {
                            if (start + col >= items.Length) {
                                break;
                            }
                            items[start + col].SlideVertically(true, top);
                        }
                    } else {
                        for (int col = 0; col < gridCols; col++) {
                            if (start + col >= items.Length) {
                                break;
                            }
                            items[start + col].SlideVertically(false, -1d);
                        }
                    }
                }
            }
        }
        public static void SetFeedEnabled(bool enabled) {
            if (items == null) {
                return;
            }
            // Changes the shared main config, which every panel reads, then redraws all panels.
            if (enabled) {
                SettingsWriter.MainConfig.ShowVolume = true;
            } else {
                SettingsWriter.MainConfig.ShowVolume = false;
            }
            foreach (CellOverlay item in items) {
                item.SetRedraw(true);
            }
        }
        public static void SetFirstChannel(bool enabled) {
            if (items == null) {
                return;
            }
            if (enabled) {
                // The first oscillator entry of the shared config is switched, and every panel is
                // redrawn.
                SettingsWriter.MainConfig.Oscillators[0].Enabled = true;
            } else {
                SettingsWriter.MainConfig.Oscillators[0].Enabled = false;
            }
            foreach (CellOverlay item in items) {
                item.SetRedraw(true);
            }
        }
        public static void SetSecondChannel(bool enabled) {
            if (items == null) {
                return;
            }
            // Same as SetFirstChannel, but for the second oscillator entry.
            if (enabled) {
                SettingsWriter.MainConfig.Oscillators[1].Enabled = true;
            } else {
                SettingsWriter.MainConfig.Oscillators[1].Enabled = false;
            }
            foreach (CellOverlay item in items) {
                item.SetRedraw(true);
            }
        }
        public static void ArrangeItems() {
            // Grid layouts below Single return at once. In Single the defaults show one panel,
            // FirstVisibleIndex, in a 1 × 1 cell.
            if (LayoutMode < Status.Single) {
                return;
            }
            SplitterHelper.WebBrowser.Visible = false;
            SuspendBoardLayout();
            int first = FirstVisibleIndex;
            int last = FirstVisibleIndex;
            int rows = 1;
            int cols = 1;
            int cellWidth, cellHeight, index, labelHeight, col, row;
            // The layout sets the cell grid and how many panels follow FirstVisibleIndex.
            // Side-by-side and stacked show two panels; full row and full column show gridCols
            // panels across or down.
            switch (LayoutMode) {
            case Status.SideBySide:
                cols = 2;
                last++;
                break;
            case Status.FullRow:
                cols = GridColCount;
                last += gridCols - 1;
                break;
            case Status.Stacked:
                rows = 2;
                last++;
                break;
            case Status.FullColumn:
                rows = GridColCount;
                last += gridCols - 1;
                break;
            }
            // The host panel is divided evenly. For side-by-side on a 1000 × 600 panel, each cell
            // is 500 × 600, and the second panel's label sits at (500, 2) with its chart just
            // below it.
            cellWidth = SplitterHelper.FirstPanel.Width / cols;
            cellHeight = SplitterHelper.FirstPanel.Height / rows;
            index = 0;
            foreach (CellOverlay item in items) {
                if (index >= first && index <= last) {
                    labelHeight = item.IndexLabel.Height;
                    col = (index - first) % cols;
                    row = (index - first) / cols;
                    // Within each cell the label takes the top, and the chart fills the rest less
                    // a 2-pixel margin. Label and chart are brought to the front so they cover the
                    // hidden browser.
                    item.Location = new System.Drawing.Point(col * cellWidth, row * cellHeight + labelHeight + 2);
                    item.Size = new System.Drawing.Size(cellWidth - 2, cellHeight - labelHeight - 2);
                    item.IndexLabel.BringToFront();
                    item.BringToFront();
                    item.IndexLabel.Location = new System.Drawing.Point(col * cellWidth, row * cellHeight + 2);
                    item.IndexLabel.Visible = true;
                    item.SetRedraw(true);
                    item.Visible = true;
                } else {
                    // Panels outside the chosen range are hidden with their labels.
                    item.Visible = false;
                    item.IndexLabel.Visible = false;
                }
                index++;
            }
        }
        private static void SlideColumns() {
            if (items == null || !volumeStore.IsEnabled) {
                return;
            }
            int firstColumn = window.VisibleRange.Column;
            double left = (double)((Excel.Range)boardCells[1, firstColumn]).Left;
            int columnCount = window.VisibleRange.Columns.Count;
            int lastColumn = ((Excel.Range)window.VisibleRange[1, columnCount]).Column;
            for (int col = 0; col < gridCols; col++) {
                if (col >= items.Length) {
                    return;
                }
                if (items[col].LeftColumn > splitColumn) {
                    if (items[col].LeftColumn < firstColumn) {
                        for (int row = 0; row < gridRows; row++) {
                            if (col + row * gridCols >= items.Length) {
                                break;
                            }
                            items[col + row * gridCols].SlideHorizontally(false, 0d);
                        }
                    } else if (items[col].LeftColumn <= lastColumn) {
                        for (int row = 0; row < gridRows; row++) {
                            if (col + row * gridCols >= items.Length) {
                                break;
                            }
                            items[col + row * gridCols].SlideHorizontally(true, left);
                        }
                    } else {
                        for (int row = 0; row < gridRows; row++) {
                            if (col + row * gridCols >= items.Length) {
                                break;
                            }
                            items[col + row * gridCols].SlideHorizontally(false, -1d);
                        }
                    }
                }
            }
        }
        private static void UpdateAllBounds() {
            // Visits every grid slot row by row, passing the zoom read in BuildItems, so items
            // must fill gridRows × gridCols.
            for (int row = 0; row < gridRows; row++) {
                for (int col = 0; col < gridCols; col++) {
                    items[col + row * gridCols].UpdateBounds(true, zoom);
                }
            }
        }
        public static void UpdateLabels() {
            // Reloads each panel's instrument from the stock book and appends its name to the
            // panel's label. It expects one panel per watch item.
            for (int i = 0; i < WatchList.Items.Count; i++) {
                Instrument instrument = AppContext.StockBook.GetInstrumentAt(i);
                items[i].LoadBrand(instrument);
                System.Windows.Forms.Label label = items[i].IndexLabel;
                label.Text = label.Text + " " + instrument.Name;
            }
        }
        public static void BuildItems() {
            // Old panels and labels are removed from the host panel and disposed before new ones
            // are made.
            if (items != null) {
                // ボードを開いたときのパネルを作り直す
                foreach (CellOverlay item in items) {
                    SplitterHelper.FirstPanel.Controls.Remove(item);
                    SplitterHelper.FirstPanel.Controls.Remove(item.IndexLabel);
                    item.Dispose();
                }
            }
            // Zoom and the frozen split are read fresh from the window. splitTop and splitLeft
            // change only when a split exists; ResetState sets them to 0 otherwise.
            zoom = (double)ExcelWindowView.Zoom;
            splitRow = window.SplitRow;
            splitColumn = window.SplitColumn;
            if (splitRow > 0) {
                // The split offset is the Top of the first row below the split: with SplitRow 3 it
                // is row 4's Top in points.
                splitTop = (double)((Excel.Range)boardCells[splitRow + 1, 1]).Top;
            }
            if (splitColumn > 0) {
                splitLeft = (double)((Excel.Range)boardCells[1, splitColumn + 1]).Left;
            }
            // One panel per watch item, placed row-major. With gridCols 4, item 5 goes to row 1,
            // column 1.
            items = new CellOverlay[WatchList.Items.Count];
            for (int i = 0; i < WatchList.Items.Count; i++) {
                StatusProgress.ProgressBar.Value += 1;
                int row = i / gridCols;
                int col = i % gridCols;
                items[i] = new CellOverlay(row, col);
                Instrument instrument = AppContext.StockBook.GetInstrumentAt(i);
                items[i].LoadBrand(instrument);
                System.Windows.Forms.Label label = items[i].IndexLabel;
                label.Text = string.Concat(label.Text, " ", instrument.Name);
            }
        }
        public static void SuspendBoardLayout() {
            // Suspends the browser's layout while Excel moves. Used in pairs with
            // ResumeBoardLayout around scrolling.
            if (excelApp != null && SplitterHelper.WebBrowser != null) {
                SplitterHelper.WebBrowser.SuspendLayout();
                ((Excel._Application)excelApp).ScreenUpdating = true;
            }
        }
        public static void HideBoard() {
            if (excelApp != null && SplitterHelper.WebBrowser != null) {
                // Hides every panel together with the browser that shows the board.
                if (items != null) {
                    foreach (CellOverlay item in items) {
                        item.Visible = false;
                    }
                }
                SplitterHelper.WebBrowser.Visible = false;
                ((Excel._Application)excelApp).ScreenUpdating = true;
            }
        }
        public static void ShowBoard() {
            if (excelApp != null && SplitterHelper.WebBrowser != null) {
                // Shows every panel again together with the browser.
                if (items != null) {
                    foreach (CellOverlay item in items) {
                        item.Visible = true;
                    }
                }
                SplitterHelper.WebBrowser.Visible = true;
                ((Excel._Application)excelApp).ScreenUpdating = true;
            }
        }
        public static void ResumeBoardLayout() {
            // Only excelApp is checked before the browser's layout is resumed.
            if (excelApp != null) {
                SplitterHelper.WebBrowser.ResumeLayout();
                ((Excel._Application)excelApp).ScreenUpdating = true;
            }
        }
        public static void OnGridResized(int width, int height) {
        }
        private static string bookName = "";
        private static bool displayFormulaBar = true;
        private static bool displayWorkbookTabs = true;
        private static bool displayHeadings = true;
        private static System.Collections.ArrayList schedule = new System.Collections.ArrayList();
        private static DisplaySettings quoteStore = new DisplaySettings();
        private static SheetSettings depthStore = new SheetSettings();
        private static LayoutSettings volumeStore = new LayoutSettings();
        /// <summary>
        /// Fixed 1-based cell positions on the config sheet read by LoadSettings: the settings row,
        /// the schedule block and the quote, depth and volume rows.
        /// </summary>
        private static readonly int SettingsRow = 4;
        private static readonly int SettingsCol = 2;
        private static readonly int ScheduleRow = 9;
        private static readonly int ScheduleCol = 3;
        private static readonly int QuoteRow = 41;
        private static readonly int QuoteCol = 2;
        private static readonly int DepthRow = 44;
        private static readonly int DepthCol = 2;
        private static readonly int VolumeRow = 47;
        private static readonly int VolumeCol = 2;
        /// <summary>
        /// Forward scroll steps taken; the backward scroll methods never take these below 0.
        /// </summary>
        private static int colScrollCount = 0;
        private static int rowScrollCount = 0;
        /// <summary>
        /// Window zoom in percent, read in BuildItems and passed to panels when their bounds are
        /// updated.
        /// </summary>
        private static double zoom = 100d;
        /// <summary>
        /// Frozen-pane row and column counts from the window. Overlays at or before them are not
        /// slid when the board scrolls.
        /// </summary>
        private static int splitRow = 0;
        private static int splitColumn = 0;
        private static double splitTop = 0d;
        private static double splitLeft = 0d;
        /// <summary>
        /// ArrangeItems acts only on modes from Single upward; the grid default leaves the
        /// cell-bound layout alone.
        /// </summary>
        public static Status LayoutMode = Status.Grid;
        private static bool paused = false;
        private static bool closing = false;
        /// <summary>
        /// Replay clock anchors, in DateTime ticks: session time = speed × (now − realStartTicks) +
        /// virtualStartTicks.
        /// </summary>
        private static long virtualStartTicks = 0L;
        private static long realStartTicks = 0L;
        private static long sessionEndTicks = 0L;
        private static long sessionStartTicks = 0L;
        private static bool isReplay = false;
        /// <summary>
        /// Replay speed multiplier. Session-millisecond intervals are divided by it before they
        /// reach the timers.
        /// </summary>
        private static double speed = 1d;
        private static int pausedInterval = 1;
        private static bool saved = false;
        private static int currentOffset = -1;
        /// <summary>
        /// Signature used with Form.Invoke to pass a seek's target time to ApplySeek.
        /// </summary>
        private delegate void SeekCallback(System.DateTime time);
    }
}
