/*
 * Places a chart panel over a rectangular block of cells on the Excel board shown in the first
 * splitter panel. The constructor turns the grid slot (rData, iData) into sheet rows and columns,
 * reads the block's corners in points from Excel and keeps them in two PixelMapper objects. Pixel
 * bounds are always recomputed from those stored points with the current zoom and a screen-DPI
 * factor, so repeated zooming does not pile up rounding. SetZoom and UpdateBounds resize after a
 * zoom change, while the two Slide methods follow scrolling or park the panel out of view. A
 * caption label is created alongside and exposed through IndexLabel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using App.Charts;
using App.Core;
using App.Data;


namespace App.Import
{
    internal partial class CellOverlay : ChartCanvas
    {
        /// <summary>
        /// 88 is the GetDeviceCaps index for logical pixels per inch across the screen
        /// (LOGPIXELSX), not a size; 72 is the number of points in one inch.
        /// </summary>
        private const double LogPixelsX = 88d;
        private const double PointsPerInch = 72d;

        /// <summary>
        /// Sheet bounds set in the constructor; BottomRow and RightColumn lie one cell past the
        /// block, as explained there.
        /// </summary>
        public int TopRow;
        public int LeftColumn;
        public int BottomRow;
        public int RightColumn;

        private Point mStartPoint;
        private Point mEndPoint;
        private PixelMapper mStartMapper;
        private PixelMapper mEndMapper;
        /// <summary>
        /// Set at construction and by the Slide methods; SetZoom and UpdateBounds leave them as
        /// they are, and this class only ever sets IsAnchored to false.
        /// </summary>
        public Point AnchorPoint;
        public Size AnchorSize;
        public bool IsAnchored;
        /// <summary>
        /// Excel zoom in percent, used by the Slide methods; SetZoom updates it, UpdateBounds does
        /// not.
        /// </summary>
        private double mZoom;
        private Label mIndexLabel;
        private BarRecord mHist;
        private BarRecord mHist2;
        /// <summary>
        /// Points-to-pixels divisor from CalcScale, fixed at construction.
        /// </summary>
        private double mScale;

        [DllImport("GDI32.dll")]

        private static extern int GetDeviceCaps(int p0, int p1);

        [DllImport("user32.dll")]

        private static extern IntPtr GetDC(IntPtr p0);

        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr p0, IntPtr p1);

        /// <summary>
        /// rData and iData are the zero-based row and column of the panel in the board's grid, as
        /// the one-based numbering in the label shows.
        /// </summary>
        public CellOverlay(int rData, int iData)
        {
            // 作成が始まる前は見えない状態とする。

            this.Visible = false;

            // 画面の解像度から調整値を計算する。
            mScale = CalcScale();

            // Each grid step advances HeaderRowCount - PanelRowCount sheet rows past the first
            // PanelRowCount rows: with 20 and 2, rData 0 gives row 2 and rData 1 gives row 20.
            // Columns follow the same rule.
            int topVal = (BoardPlayer.HeaderRowCount - BoardPlayer.PanelRowCount) * rData + BoardPlayer.PanelRowCount;
            int leftVal = (BoardPlayer.HeaderColCount - BoardPlayer.PanelColCount) * iData + BoardPlayer.PanelColCount;

            int top = topVal + BoardPlayer.VolumeStore.RowOffset;
            int left = leftVal + BoardPlayer.VolumeStore.ColumnOffset;
            // The +1 picks the cell just past the block, because Range.Top and Range.Left give a
            // cell's upper-left corner in points; that cell's corner is the block's bottom-right
            // edge.
            int bottom = topVal + BoardPlayer.VolumeStore.PWideRow + 1;
            int right = leftVal + BoardPlayer.VolumeStore.PIndentCol + 1;

            TopRow = top;
            LeftColumn = left;
            BottomRow = bottom;
            RightColumn = right;

            // 左上座標
            double topY = (double)((Excel.Range)BoardPlayer.CellRange[top, left]).Top;
            double leftX = (double)((Excel.Range)BoardPlayer.CellRange[top, left]).Left;

            // 右下座標
            double bottomY = (double)((Excel.Range)BoardPlayer.CellRange[bottom, right]).Top;
            double rightX = (double)((Excel.Range)BoardPlayer.CellRange[bottom, right]).Left;

            // 座標をクラスに格納する。
            mStartMapper = new PixelMapper(leftX, topY, mScale);
            // Only point positions are kept; pixel values are derived from them again on each zoom
            // or scroll.
            mEndMapper = new PixelMapper(rightX, bottomY, mScale);

            // Excelのウィンドウのズームを取得する
            mZoom = (double)BoardPlayer.ExcelWindowView.Zoom;

            // mZoom must be read first because ToPoint converts with it: 150 points at zoom 100
            // and scale 75 become 200 pixels.
            mStartPoint = mStartMapper.ToPoint(mZoom, mScale);
            mEndPoint = mEndMapper.ToPoint(mZoom, mScale);

            AnchorPoint = new Point(mStartPoint.X, mStartPoint.Y);

            // Added to the panel before BringToFront, which orders the control among its parent's
            // children and so needs the parent in place.
            SplitterHelper.FirstPanel.Controls.Add(this);

            // 手前にもってくる。
            this.BringToFront();
            // autosizeを解除しないと、変な値を取得してのちのちへんな状態を引き起こす。
            this.AutoSize = false;
            // enableはtrueにする
            this.Enabled = true;

            // A block not yet placed on the sheet is parked at (-100,-100) with size 50x50 and its
            // anchor set to match, and it stays hidden.
            if (BoardPlayer.VolumeStore.IsPlaced)
            {
                this.Location = mStartPoint;
                this.Size = new Size(mEndPoint.X - mStartPoint.X, mEndPoint.Y - mStartPoint.Y);
                // サイズを格納する。
                AnchorSize = new Size(mEndPoint.X - mStartPoint.X, mEndPoint.Y - mStartPoint.Y);
            }
            else
            {
                this.Location = new Point(-100, -100);
                this.Size = new Size(50, 50);
                AnchorSize = new Size(50, 50);
                AnchorPoint = new Point(-100, -100);
            }

            // The label is created hidden and given no location here. With GridColCount 4, rData 1
            // and iData 2 its text is No.7(2行3列): 1*4+2+1 = 7, and the row and column are shown
            // one-based.
            mIndexLabel = new Label();
            mIndexLabel.Visible = false;

            mIndexLabel.ForeColor = Color.WhiteSmoke;

            // no.の文字列を取得する。
            mIndexLabel.Text = "No." + ((rData * BoardPlayer.GridColCount + iData + 1)).ToString() + "(" + (rData + 1).ToString() + "行" + (iData + 1).ToString() + "列) ";
            mIndexLabel.TextAlign = ContentAlignment.BottomLeft;
            mIndexLabel.AutoSize = true;
            mIndexLabel.Font = new System.Drawing.Font(mIndexLabel.Font.FontFamily, 9f);
            mIndexLabel.BackColor = Color.Transparent;
            SplitterHelper.FirstPanel.Controls.Add(mIndexLabel);
            // Wheel events also reach the handler below, which only marks them handled.
            this.MouseWheel += new MouseEventHandler(CellOverlay_MouseWheel);

            // Shown only after sizing and only when placed, so an unplaced panel never appears at
            // its parking spot.
            if (BoardPlayer.VolumeStore.IsPlaced)
            {
                this.Visible = true;
            }
        }
        /// <summary>
        /// The wheel scrolls this panel's bars (ChartCanvas.HandleMouseWheel); marking it handled
        /// keeps it from also scrolling the board behind the panel. (Mono passes a plain
        /// MouseEventArgs, which has nothing to mark.)
        /// </summary>
        private void CellOverlay_MouseWheel(object sender, MouseEventArgs e)
        {
            HandledMouseEventArgs handled = e as HandledMouseEventArgs;
            if (handled != null)
            {
                handled.Handled = true;
            }
        }
        public Label IndexLabel
        {
            get
            {
                return this.mIndexLabel;
            }
        }
        /// <summary>
        /// Two BarRecord slots held for outside code; nothing in this class reads them.
        /// </summary>
        public BarRecord PreviousItem
        {
            get
            {
                return this.mHist;
            }
            set
            {
                this.mHist = value;
            }
        }

        public BarRecord NextItem
        {
            get
            {
                return this.mHist2;
            }
            set
            {
                this.mHist2 = value;
            }
        }
        /// <summary>
        /// Returns the base class's Brand under another name.
        /// </summary>
        public Instrument Config
        {
            get
            {
                return this.Brand;
            }
        }

        #region ズームおよびスクロール関連の処理
        /// <summary>
        /// 倍率に合わせて配置しなおします
        /// </summary>
        /// <param name="zoomLevel">倍率</param>
        public void SetZoom(double zoomLevel)
        {
            // ズーム値を格納する。
            mZoom = zoomLevel;

            // Recomputed from the stored points, not from the current pixel position, so going
            // from zoom 100 to 50 and back gives exactly the original bounds. mZoom is stored
            // first for the Slide methods; AnchorPoint and AnchorSize are not updated.
            this.mStartPoint = this.mStartMapper.ToPoint(zoomLevel, this.mScale);
            this.mEndPoint = this.mEndMapper.ToPoint(zoomLevel, this.mScale);

            this.Location = this.mStartPoint;
            this.Size = new Size(this.mEndPoint.X - this.mStartPoint.X, this.mEndPoint.Y - this.mStartPoint.Y);
        }
        /// <summary>
        /// 位置とサイズを再計算します
        /// </summary>
        /// <param name="IL">表示・非表示の状態</param>
        /// <param name="doubleVal">倍率</param>
        public void UpdateBounds(bool IL, double doubleVal)
        {
            // サイズ再度取得
            Point tmpStart = mStartMapper.ToPoint(doubleVal, this.mScale);
            Point tmpEnd = mEndMapper.ToPoint(doubleVal, this.mScale);

            // Resizes from the stored corners at doubleVal. The test reads the location from
            // before this call: a panel already left of or above the origin is moved to (-Width,
            // -Height) with its new size, fully out of view; otherwise it goes to the recomputed
            // start. mZoom is not changed here.
            this.Size = new Size(tmpEnd.X - tmpStart.X, tmpEnd.Y - tmpStart.Y);
            if (this.Left < 0 || this.Top < 0)
            {
                this.Location = new Point(-this.Width, -this.Height);
                return;
            }
            this.Location = tmpStart;
        }
        /// <summary>
        /// 縦のスクロールをします
        /// </summary>
        /// <param name="IL">表示・非表示の状態(true→表示状態の場合に移動)</param>
        /// <param name="doubleVal">縦のスクロール位置</param>
        public void SlideVertically(bool IL, double doubleVal)
        {
            // With IL false the panel is hidden and parked just above the area when doubleVal is
            // 0, otherwise at the browser's height just below it; IsAnchored is cleared and the
            // parked spot becomes AnchorPoint. With IL true the panel is shown and only its top
            // moves.
            if (!IL)
            {
                this.Visible = false;
                if (doubleVal == 0)
                {
                    this.Location = new Point(this.Left, -this.Height);
                }
                else
                {
                    this.Location = new Point(this.Left, SplitterHelper.WebBrowser.Height);
                }
                this.IsAnchored = false;
                this.AnchorPoint = new Point(this.Location.X, this.Location.Y);
                return;
            }
            this.Visible = true;
            // New top is the stored top in points minus the scroll offset plus SplitTop, scaled
            // with mZoom, which SetZoom must have updated after any zoom change. For example, top
            // 300, scroll 150, SplitTop 0, zoom 100 and scale 75 give (int)(100*150*4) = 60000,
            // then 60000/300 = 200 pixels.
            int tmpTop = PixelMapper.ScaleCoordinate(mZoom, mStartMapper.YOrigin - doubleVal + BoardPlayer.SplitTop, this.mScale);
            this.Location = new Point(this.Left, tmpTop);
            this.AnchorPoint = new Point(this.Left, tmpTop);
        }
        /// <summary>
        /// 横のスクロールをします
        /// </summary>
        /// <param name="IL">表示・非表示の状態(true→表示状態の場合に移動)</param>
        /// <param name="doubleVal">横のスクロール位置</param>
        public void SlideHorizontally(bool IL, double doubleVal)
        {
            // Mirror of SlideVertically for the horizontal axis: with IL false the panel is hidden
            // and parked left of the area at offset 0, otherwise at the browser's width; with IL
            // true only its left edge moves.
            if (!IL)
            {
                this.Visible = false;
                if (doubleVal == 0)
                {
                    this.Location = new Point(-this.Width, this.Top);
                }
                else
                {
                    this.Location = new Point(SplitterHelper.WebBrowser.Width, this.Top);
                }
                this.IsAnchored = false;

                this.AnchorPoint = new Point(this.Location.X, this.Location.Y);
                return;
            }
            this.Visible = true;
            // Stored left in points minus the horizontal scroll plus SplitLeft, converted the same
            // way as the vertical case.
            int tmpLeft = PixelMapper.ScaleCoordinate(mZoom, mStartMapper.XOrigin - doubleVal + BoardPlayer.SplitLeft, this.mScale);
            this.Location = new Point(tmpLeft, this.Top);
            this.AnchorPoint = new Point(tmpLeft, this.Top);

        }

        #endregion
        /// <summary>
        /// 画面の解像度から調整値を取得する。
        /// </summary>
        /// <returns>調整値</returns>
        private static double CalcScale()
        {
            // Reads the screen DPI from the desktop device context, which must be released after
            // use.
            IntPtr tmpHwnd = GetDC(IntPtr.Zero);
            double tmpDpi = (double)GetDeviceCaps((int)tmpHwnd, (int)LogPixelsX);
            ReleaseDC(IntPtr.Zero, tmpHwnd);
            double mSecondaryPage = PointsPerInch * 100d;

            // Returns 7200 divided by DPI: 75 at 96 DPI, 60 at 120 DPI. Dividing zoom times points
            // by this equals points * DPI / 72 scaled by the zoom percentage, which gives pixels.
            return (double)(mSecondaryPage / tmpDpi);
        }
        internal class PixelMapper
        {
            public double XOrigin;
            public double YOrigin;
            public PixelMapper(double d,double e,double r)
            {
                this.XOrigin=d;
                this.YOrigin=e;
            }
            /// <summary>
            /// Converts both stored point values with the same zoom and scale into one screen
            /// point.
            /// </summary>
            public Point ToPoint(double zoom,double secondarypage)
            {
                int magni = ScaleCoordinate(zoom, XOrigin, secondarypage);
                int y = ScaleCoordinate(zoom, YOrigin, secondarypage);
                return new Point(magni, y);
            }
            /// <summary>
            /// 倍率と調整値から画面上の座標を計算する。
            /// </summary>
            /// <param name="MagniCell"></param>
            /// <param name="UsingCell"></param>
            /// <param name="secondarypage"></param>
            /// <returns></returns>
            public static int ScaleCoordinate(double MagniCell, double UsingCell, double secondarypage)
            {
                // Zoom 75, 100 points and scale 75 give (int)(75*100*4) = 30000, then 30000/300 =
                // 100 pixels. The first cast truncates to quarter units of zoom times points; the
                // last truncates the pixel value toward zero, so negative positions round toward
                // zero as well.
                int regPoint = (int)(MagniCell * UsingCell * 4d);
                double tmpVal = regPoint / (4d * secondarypage);

                return (int)tmpVal;
            }
        }
    }
}
