/*
 * Draws one instrument's bars in a double-buffered WinForms panel through a ChartSeriesRenderer,
 * and turns mouse input into crosshair moves, scrolling and right-drag lines. LoadBrand must come
 * first. It stores the instrument, creates the one-minute series, attaches it to the renderer and
 * calls SetPeriod, which swaps in the series for the chosen span and rebuilds the BarLayout. Most
 * handlers return early while Brand is null. Layout sizes come from SettingsWriter.MainConfig
 * through RecalculateLayout or RefreshLayout. The scroll offset is kept in two places, ScrollState
 * and Painter.ScrollPosition, and SetScroll and ScrollOneBar move both together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using App.Charting;
using App.Core;

namespace App.Charts
{
    using App.Data;

    /// <summary>
    /// ユーザーのグラフ表示を担当するパネルの基底クラスです
    /// </summary>
    partial class ChartCanvas : UserControl
    {
        /// <summary>
        /// 銘柄情報
        /// 銘柄が変更されればここも変更される
        /// </summary>
        protected Instrument Brand = null;

        /// <summary>
        /// グラフを描くクラス
        /// </summary>
        protected ChartSeriesRenderer Painter = null;

        /// <summary>
        /// グラフの表示位置を記録するクラス
        /// </summary>
        protected new ScrollState Scroll = null;

        /// <summary>
        /// 右クリックで引いている途中のライン
        /// </summary>
        private ConnectorLine pendingLine = null;

        /// <summary>
        /// 銘柄の1分足データ(各足種のもと)
        /// </summary>
        private ScheduleBuilder activeSeries = null;

        /// <summary>
        /// 表示しているバーの本数
        /// </summary>
        protected int VisibleBars = 0;

        /// <summary>
        /// 価格チャート部分の縦のサイズ
        /// </summary>
        protected int TopPadding;

        /// <summary>
        /// 追加指標部分の縦のサイズ
        /// </summary>
        protected int[] SeriesHeights;

        /// <summary>
        /// 追加指標部分の全体の縦のサイズ
        /// </summary>
        protected int SeriesHeightSum;

        /// <summary>
        /// グラフ横の空き部分
        /// </summary>
        private int leftMargin;

        /// <summary>
        /// グラフ右の空き部分
        /// </summary>
        private int rightMargin;

        /// <summary>
        /// 期間表示部分の縦幅
        /// </summary>
        private int labelHeight;

        /// <summary>
        /// バーの横幅などの表示情報
        /// </summary>
        protected new BarLayout Layout;
        

        private System.ComponentModel.Container components = null;

        public ChartCanvas()
        {
            // 必須のコンポーネント初期化
            InitializeComponent();

            // Scrolling starts enabled with these values. LoadBrand and SetPeriod later overwrite
            // MaxScroll from the loaded series' NodeLimit, so 4 only applies before a series is
            // loaded.
            Scroll = new ScrollState();
            Scroll.CanScroll = true;
            Scroll.ScrollSpeed = 2;
            Scroll.MaxScroll = 4; // これはデフォ。

            //デフォルト設定だとちょっと技が重いのでダブルバッファリングをオンにしとく 
            this.BackColor = System.Drawing.Color.Black;
            // AllPaintingInWmPaint together with DoubleBuffer draws each frame off-screen, so the
            // many partial Invalidate calls made while the mouse moves do not flicker.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // Every BarLayout constructor writes itself into Painter.SeriesSetup through the
            // Renderer property, so Painter must exist before any BarLayout is built.
            Painter = new ChartSeriesRenderer(this);

            // MouseUp is wired in InitializeComponent; mouse move and mouse down are handled
            // through overrides instead of events.
            this.MouseDoubleClick += new MouseEventHandler(HandleMouseDoubleClick);
            this.MouseLeave += new EventHandler(ClearHover);
            this.MouseWheel += new MouseEventHandler(HandleMouseWheel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        // デザイナwで編集するとこのメソッドの中身が書き換わる
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChartCanvas
            // 
            this.MouseUp += new MouseEventHandler(HandleMouseUp);
            this.Name = "ChartCanvas";
            this.Size = new System.Drawing.Size(100, 100);
            this.ResumeLayout(false);
        }


        /// <summary>
        /// 各描画パラメータ(価格チャート基準の上とか下とかO表示するとか、描く本数とか）を初期化します
        /// </summary>
        public void RecalculateLayout()
        {
            ChartStyle gridAppearance = SettingsWriter.MainConfig;

            // The volume area takes 15% of Height-1 and each enabled oscillator row takes 20%,
            // both truncated; with Height 401 these are 60 and 80 pixels.
            int pricechart = (int)((this.Height-1) * 0.15);
            int ochl = (int)((this.Height-1) * 0.20);

            // Without settings the volume area is always reserved, there are no oscillator rows,
            // and a 132-bar layout with span 5 is used.
            if (gridAppearance == null) // プロジェクト作成時だと読み込んでない
            {
                TopPadding = pricechart;
                SeriesHeightSum = 0;
                SeriesHeights = null;
                Layout = new BarLayout(132, 5, this);
                VisibleBars = 132;
            }
            else
            {
                //価格チャート
                if (gridAppearance.ShowVolume)
                {
                    TopPadding = pricechart; //可視
                }
                else
                {
                    TopPadding = 0; // 不可視
                }

                //追加指標
                SeriesHeightSum = 0;
                // Exactly two oscillator slots are checked, so Oscillators must hold at least two
                // entries; a disabled slot keeps height 0, giving SeriesHeightSum 0, 80 or 160 in
                // the 401-pixel example.
                SeriesHeights = new int[2];
                for (int n = 0; n < SeriesHeights.Length; n++)
                {
                    if (gridAppearance.Oscillators[n].Enabled) // 可視
                    {
                        SeriesHeights[n] = ochl;
                        SeriesHeightSum += ochl;
                    }
                }

                // Building the layout here also registers it on Painter, and VisibleBars follows
                // the configured candle count.
                Layout = new BarLayout(
                    SettingsWriter.MainConfig.CandleCount,
                    SettingsWriter.MainConfig.CandleSpan,
                    this
                );
                VisibleBars = SettingsWriter.MainConfig.CandleCount;

                BackColor = SettingsWriter.MainConfig.BackColorSetting.Color;
            }

            // The left and right margins are both 5% of the width, truncated: an 800-pixel control
            // gives 40.
            leftMargin = (int)(this.Width * 0.05);

            Font labelFont = (gridAppearance != null) ? gridAppearance.Font : this.Font;
            // The label strip is the measured height of two characters in the settings font (or
            // the control font when settings are missing), plus 2 pixels.
            Size ReqSize = TextRenderer.MeasureText("XX", labelFont);
            labelHeight = ReqSize.Height + 2;
            rightMargin = leftMargin;
        }    

        /// <summary>
        /// データバーの横幅から、列を何本表示するのか決めます
        /// </summary>
        public void ApplyLayout(int barCount, int span)
        {

            // RecalculateLayout runs first because it overwrites Layout and VisibleBars from
            // settings; the caller's count and span are then applied on top of that result.
            RecalculateLayout(); // グラフ設定の設定。描画部分の表示を初期化する。

            VisibleBars = barCount;
            Layout = new BarLayout(barCount, span, this);
        }

        /// <summary>
        /// 縦幅の大きさが変更されていたら、表示幅を再計算します
        /// </summary>
        public void RefreshLayout()
        {

            // Without a layout there is no count or span to keep, so this falls back to a full
            // recalculation from settings.
            if (Layout == null)
            {
                RecalculateLayout();
                return;
            }

            // Unlike RecalculateLayout, this path dereferences MainConfig directly. It leaves
            // VisibleBars, labelHeight, rightMargin and BackColor as they were.
            ChartStyle gridAppearance = SettingsWriter.MainConfig;

            int pricechart = (int)((this.Height-1) * 0.15);
            int ochl = (int)((this.Height-1) * 0.2);

            //価格チャート

            if (gridAppearance.ShowVolume)
            {
                TopPadding = pricechart; //可視
            }
            else
            {
                TopPadding = 0; // 不可視
            }

            //追加指標

            SeriesHeightSum = 0;
            SeriesHeights = new int[2];
            for (int n = 0; n < SeriesHeights.Length; n++)
            {
                if (gridAppearance.Oscillators[n].Enabled) // 可視
                {
                    SeriesHeights[n] = ochl;
                    SeriesHeightSum += ochl;
                }
            }
          
            // Rebuilding with the same count and span recomputes bar width for the new control
            // width.
            Layout = new BarLayout(Layout.BarCount, Layout.Minutes, this);

            // Only leftMargin is recomputed here; rightMargin keeps the value from the last
            // RecalculateLayout.
            leftMargin = (int)(this.Width * 0.05);
        }


        /// <summary>
        ///     追加指標部分の全体の縦幅を返却します
        /// </summary>
        public int TotalSeriesHeight
        {
            get { return SeriesHeightSum; }
        }

        /// <summary>
        ///     ロウソク足の価格チャート部分の縦幅を返却します
        /// </summary>
        public int TopMargin
        {
            get { return TopPadding; }
        }

        /// <summary>
        ///     追加されたG指標部分の１行あたりのこの高さを返却します
        /// </summary>
        public int[] SeriesHeightList
        {
            get { return SeriesHeights; }
        }

        /// <summary>
        ///     横の空き部分の横幅を返却します
        /// </summary>
        public int LeftMargin
        {
            get { return leftMargin; }
        }

        /// <summary>
        ///     縦の期間情報部分の縦幅を返却します
        /// </summary>
        public int LabelHeight
        {
            get { return labelHeight; }
        }

        /// <summary>
        ///     右の空き部分の横幅を返却します
        /// </summary>
        public int RightMargin
        {
            get { return rightMargin; }
        }

        /// <summary>
        ///     クライアント部分の矩形を返却します
        /// </summary>
        public Rectangle ClientBounds
        {
            get { return new Rectangle(0, 0, this.Width, this.Height); }
        }

        /// <summary>
        ///     クライアント部分の縦幅－１を返却します
        /// </summary>
        public int BottomEdge
        {
            get { return this.Height - 1; }
        }

        /// <summary>
        ///     クライアントの横の横幅を返却します
        /// </summary>
        public int ClientWidth
        {
            get { return this.Width; }
        }

        /// <summary>
        ///     クライアント部分の縦幅－１を返却します
        /// </summary>
        public int MaxY
        {
            // Same value as BottomEdge, the last pixel row of the control.
            get { return this.Height - 1; }
        }

        /// <summary>
        ///     バーの本数・横幅・描画開始位置などの表示情報を返却します
        /// </summary>
        public BarLayout CurrentLayout
        {
            get { return Layout; }
        }

        /// <summary>
        /// バーの番号からX座標を算出するメソッド
        /// 足の一番左のx座標
        /// </summary>
        public int BarToPixel(int bar)
        {
            // Truncated left edge of a bar slot: with BarWidth 6.25, bar 3 gives (int)18.75 = 18.
            return (int)(bar * Layout.BarWidth);
        }

        /// <summary>
        /// バーの番号からX座標を算出するメソッド
        /// 足の中央のx座標
        /// </summary>
        public int BarToPixelCentered(int bar)
        {
            // Adds BarOffset, half the truncated bar width: with BarWidth 6.25 the offset is 3, so
            // bar 3 is centred at 18 + 3 = 21.
            return (int)(bar * Layout.BarWidth) + Layout.BarOffset;
        }

        /// <summary>
        /// 表示データをクリアします
        /// </summary>
        public void ResetSeries()
        {
            // Clears both the one-minute source and the series being drawn; Brand is left set.
            activeSeries = null;
            Painter.DataSet = null;
        }

        // プロパティ互換

        public IndicatorBase ActiveSeries
        {
            // The one-minute builder created by LoadBrand, exposed as its base type.
            get { return activeSeries; }
        }

        public IndicatorBase DisplaySeries
        {
            // The span-specific series currently drawn, as chosen by SetPeriod.
            get { return Painter.DataSet; }
        }

        public ChartSeriesRenderer Renderer
        {
            get { return Painter; }
        }

        /// <summary>
        ///     銘柄情報、銘柄固有となる大まかな設定を設定し
        ///          グラフの表示用の計算を行う
        /// </summary>
        public void LoadBrand(Instrument brand)
        {
            // A null instrument throws before any state changes.
            if (brand == null)
            {
                throw (new System.Exception("unknown brand!"));
            }
            Brand = brand;

            // RefreshLayout falls through to RecalculateLayout when Layout is null, so a first
            // load gets a layout from settings, or the 132-bar default when settings are missing.
            if (Layout == null) 
            {
                RefreshLayout();
            }

            // 分足日足週足 全部同じ初期化処理にこする
            activeSeries = (ScheduleBuilder)brand.CreateIndicator();

            // 破棄済みなら何もしない
            if (activeSeries.IsDisposed) 
                return;

            // The renderer is first attached to the one-minute series; SetPeriod below then
            // replaces Painter.DataSet with the series for the current span.
            Painter.Attach(brand, Layout, activeSeries);
            Scroll.CanScroll = true;
            VisibleBars = Layout.BarCount;
            // The span of the current layout picks the initial period. For example, a layout built
            // by ApplyLayout(120, 10) loads the ten-minute series.
            Interval kslc = Interval.B5;

            // Any span other than 1, 3, 5, 10 or 30 selects B360.
            if (Layout.Minutes == 1)
                kslc = Interval.B1;
            else if (Layout.Minutes == 3)
                kslc = Interval.B3;
            else if (Layout.Minutes == 5)
                kslc = Interval.B5;
            else if (Layout.Minutes == 10)
                kslc = Interval.B10;
            else if (Layout.Minutes == 30)
                kslc = Interval.B30;
            else
                kslc = Interval.B360;

            // SetPeriod rebuilds Layout for the period and clamps the scroll offset.
            SetPeriod(kslc);
        }

        /// <summary>
        /// Chooses how many bars the next layout shows. It returns 144 without a layout, and keeps
        /// the layout's count when VisibleBars is 0. Otherwise, if every NodeLimit bar at the
        /// current width fits inside the control, it returns NodeLimit so a short series fills the
        /// view; if not, it keeps VisibleBars. Example: BarWidth 6 and NodeLimit 50 give 300
        /// pixels, which is less than an 800-pixel control, so the result is 50.
        /// </summary>
        private int CalculateBarCount()
        {
            if (Layout == null)
            {
                return 144;
            }

            if (VisibleBars == 0)
            {
                return Layout.BarCount;
            }
            else
            { 
                // Painter.DataSet must already be the new series, which is why SetPeriod assigns
                // DataSet before it builds each layout.
                int width = (int)(Layout.BarWidth * Painter.DataSet.NodeLimit);

                if (this.Width > width)
                {
                    return Painter.DataSet.NodeLimit;
                }
                else
                {
                    return VisibleBars;
                }
            }
        }

        public int FirstVisibleIndex
        {
            get { return Painter.ScrollPosition; }
        }

        /// <summary>
        /// Swaps the drawn series for the given interval and rebuilds the layout with the matching
        /// span and the CalculateBarCount rules. It then sets MaxScroll to the last index of the
        /// new series and clamps the scroll. An interval outside the six handled ones keeps the
        /// current series and layout.
        /// </summary>
        public void SetPeriod(Interval interval)
        {
            Interval kslc = interval;

            if (kslc == Interval.B1)
            {
                Painter.DataSet = activeSeries;
                Layout = new BarLayout(CalculateBarCount(), 1, this);
                Scroll.MaxScroll = Painter.DataSet.NodeLimit - 1;
            }
            else if (kslc == Interval.B3)
            {
                Painter.DataSet = activeSeries.Series3;
                Layout = new BarLayout(CalculateBarCount(), 3, this);
            }
            else if (kslc == Interval.B5)
            {
                Painter.DataSet = activeSeries.Series5;
                Layout = new BarLayout(CalculateBarCount(), 5, this);
            }
            else if (kslc == Interval.B10)
            {
                Painter.DataSet = activeSeries.Series10;
                Layout = new BarLayout(CalculateBarCount(), 10, this);
            }
            else if (kslc == Interval.B30)
            {
                Painter.DataSet = activeSeries.Series30;
                Layout = new BarLayout(CalculateBarCount(), 30, this);
            }
            else if (kslc == Interval.B360)
            {
                Painter.DataSet = activeSeries.SeriesDefault;
                Layout = new BarLayout(CalculateBarCount(), Constants.CurrentIndex, this);
            }

            // MaxScroll is the last bar index of the current series: NodeLimit 500 gives 499.
            Scroll.MaxScroll = Painter.DataSet.NodeLimit - 1;
            ClampScroll();
        }

        /// <summary>
        ///     色情報を更新します
        /// </summary>
        public void ApplyColors()
        {
            // Colors are read from MainConfig on each call, so the settings must already be
            // loaded.
            ChartStyle gridAppearance = SettingsWriter.MainConfig;
            System.Drawing.Color color = gridAppearance.BackColorSetting.Color;
            System.Drawing.Color color2 = gridAppearance.FontColor;

            this.BackColor = color;
            this.ForeColor = color2;

            Painter.ResetBounds(); // 内部データの更新処理
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ChartStyle style = SettingsWriter.MainConfig;
        }

        /// <summary>
        /// 画像再描画
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Until LoadBrand has set an instrument, only the background is drawn.
            if (Brand == null)
            {
                return;
            }

            Painter.Paint(e.Graphics, e.ClipRectangle);

            // The rubber-band line is drawn only once the mouse is away from its start point. It
            // is drawn through the raw device context, which must be released before the Graphics
            // object is used again.
            if (pendingLine != null && pendingLine.IsAwayFromStart(this.PointToClient(Control.MousePosition)))
            {
                IntPtr dc = e.Graphics.GetHdc();
                pendingLine.Draw(ClientBounds, dc);
                e.Graphics.ReleaseHdc(dc);
            }
        }

        /// <summary>
        /// チャート表示部分のサイズが変更されたら
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The guards skip layout work in the designer, before the renderer exists, before an
            // instrument is loaded, and while the control is hidden.
            if (!this.DesignMode && Painter != null && Brand != null && this.Visible)
            {
                // 描画パラメータの表示を初期化しなおし
                RefreshLayout();

                this.Painter.ResetBounds();

                this.SuspendLayout();
                this.Invalidate(false);
                this.ResumeLayout();
            }
        }

        public void SetRedraw(bool indicatorChanged)
        {
            // A changed indicator can change the oscillator rows, so heights are recomputed before
            // the renderer rebuilds with true; other redraws only rebuild with false.
            if (indicatorChanged) //指標を変えたら
            {
                RefreshLayout();
                Painter.ResetBounds(true);
            }
            else //バーを進めたり指標の位置が変わったとか？
            {
                Painter.ResetBounds(false);
            }

            // A hidden control skips the repaint; its renderer state is still rebuilt.
            if (this.Visible)
            {
                this.SuspendLayout();
                this.Invalidate(false);
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// チャート部分からマウスがいなくなったら、十字線を非表示にする
        /// </summary>
        protected void ClearHover(Object sender, EventArgs e)
        {
            // Setting HoverCursor.High and Cursor.Low to -1 and clearing the cursor bar hides the
            // crosshair; the whole control is then repainted.
            Painter.HoverCursor.High = -1;
            Painter.Cursor.Low = -1;
            
            this.Painter.SetCursor(-1);

            this.Invalidate(false);
        }

        /// <summary>
        /// 十字線を表示する
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            //まだ描画の準備ができてなかったら何もしない
            if (Painter == null)
            {
                return;
            }

            if (Brand == null)
            {
                return;
            }

            ChartStyle gridAppearance = SettingsWriter.MainConfig;

            //チャート部分の座標を求める
            Point point = new Point(e.X, e.Y);

            //バーの番号を求める
            int verticalLineNo = -1;

            // The event point is already in client coordinates, so this test only accepts points
            // inside the control.
            if (point.X >= 00 &&
                point.X < this.Width &&
                point.Y >= 00 &&
                point.Y < this.Height
              )
            {
                //コントロールにフォーカス
                if (this.Focused == false)
                {
                    // Focus is taken on hover, so the control receives wheel events without
                    // needing a click first.
                    this.Focus();
                }

                // 描画オカスが通常のグラフのとき
                if (SettingsWriter.MainConfig.ChartType == Switch.On)
                {
                    // 縦線を描く場所を求める
                    verticalLineNo = (int)((point.X - Layout.BarOffset) / Layout.BarWidth);

                    // The bar under the mouse is (X - BarOffset) / BarWidth, truncated: X 100,
                    // offset 3 and width 6.25 give 15. The Y value is passed through SnapPixel
                    // before it is compared with the stored hover row.
                    int cursorY = Painter.SnapPixel(e.Y);
                    int cursorBar = Painter.Cursor.Low;
                    // Repainting happens only when the hover row or the absolute bar index
                    // changes, so small moves inside one bar and row do no work.
                    if (cursorY != Painter.HoverCursor.Low || Painter.ScrollPosition + verticalLineNo != cursorBar)
                    {
                        int y = LabelHeight; //価格の時間の表記

                        // Strips around the old and the new cursor rows, reaching LabelHeight plus
                        // 2 pixels from each row, are invalidated so the horizontal line and its
                        // label are erased and redrawn.
                        Rectangle rcRemove = new Rectangle(
                            0, ((int)Painter.HoverCursor.Low) - y - 2,
                            this.Width, ((int)Painter.HoverCursor.Low) + y + 2
                        );
                        this.Invalidate(rcRemove, false);

                        rcRemove = new Rectangle(
                            0, ((int)cursorY) - y - 2,
                            this.Width, ((int)cursorY) + y + 2
                        );
                        this.Invalidate(rcRemove, false);
                        Painter.HoverCursor.High = cursorY;

                        // The area around the old vertical line, one bar before to one bar after,
                        // is invalidated only when a cursor bar was set; -1 means none.
                        if (cursorBar != -1)
                        {
                            // Converts the stored absolute index back to a position on screen by
                            // removing the scroll offset.
                            int offset = cursorBar - Painter.ScrollPosition;
                            Rectangle res = new Rectangle(
                                (int)((offset - 1) * Layout.BarWidth + 1),
                                0,
                                (int)(Layout.BarWidth * 2 + 1),
                                this.Height
                            );
                            this.Invalidate(res, false);
                        }

                        Rectangle r = new Rectangle(
                          (int)((verticalLineNo - 1) * Layout.BarWidth + 1),
                          0,
                          (int)(Layout.BarWidth * 2 + 1),
                          this.Height
                        );
                        this.Invalidate(r, false);

                        // The cursor is stored as an absolute data index: ScrollPosition plus the
                        // bar on screen.
                        Painter.SetCursor(Painter.ScrollPosition + verticalLineNo);
                    }
                }
            }

            // While a right-drag line is pending, its old bounds are invalidated before the end
            // point moves. Every existing annotation is restyled by distance from the mouse, and
            // the hand cursor shows when any annotation is highlighted.
            if (pendingLine != null)
            {
                this.Invalidate(pendingLine.GetBounds(this.ClientRectangle), false);
                pendingLine.EndPoint = point;

                bool hover = false;

                foreach (ConnectorLine m in Painter.Annotations)
                {

                    //座標間の距離を求める
                    double dx = m.DistanceTo(point);
                    //3未満ならカーソルが掴めるラインと判断する
                    var ls = (dx < 3) ? ConnectorLine.EndStyle.Highlighted : ConnectorLine.EndStyle.Normal;
                    //低減したフラグと現在のものをくらべて異なるなら上書き表示
                    if (m.Style != ls)
                    {
                        m.Style = ls;
                        this.Invalidate(m.GetBounds(this.ClientRectangle), false);
                    }

                    if (hover == false)
                    {
                        hover = (ls == ConnectorLine.EndStyle.Highlighted);
                    }
                }

                this.Cursor = (hover) ? Cursors.Hand : Cursors.Default;
            }
        }

        /// <summary>
        /// マウスホイールを上に回すとバーが戻ります
        /// </summary>
        protected void HandleMouseWheel(Object sender, MouseEventArgs e)
        {

            if (Scroll.CanScroll == false || Layout == null)
            {
                return;
            }

            // The step is 10 divided by the span, with a minimum of 1: span 1 gives 10 bars, span
            // 3 gives 3, and span 30 gives 1. Positive Delta gives a positive step and negative
            // Delta a negative one.
            int ix = Math.Max(1, 10 / Layout.Minutes);
            ix = (e.Delta > 0) ? ix : -ix;

            // Only Control alone or Alt alone counts; combined modifiers leave the step unchanged.
            if (Control.ModifierKeys == Keys.Control)
            {
                ix = ix * 6;
            }
            else if (Control.ModifierKeys == Keys.Alt)
            {
                ix = ix * 12;
            }

            ScrollBy(ix);
        }

        /// <summary>
        /// Adds delta to the current offset and clamps the result. Below 0 it becomes 0; once the
        /// offset plus the visible count passes MaxScroll, it becomes GetMaxScroll. Example:
        /// MaxScroll 499, BarCount 100, offset 395 and delta 10 give 405, and 505 &gt; 499, so the
        /// offset becomes 400.
        /// </summary>
        protected void ScrollBy(int delta)
        {
            int v = delta + Scroll.ScrollOffset;

            if (v < 0)
            {
                v = 0;
            }
            else if (v + Layout.BarCount > Scroll.MaxScroll)
            {
                v = GetMaxScroll();
            }

            // SetScroll, which triggers a full repaint, runs only when the offset actually
            // changes.
            if (v != Scroll.ScrollOffset)
            {
                SetScroll(v);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (Brand == null)
            {
                return;
            }

            // A right press starts a rubber-band line at the press point, unless the one-minute
            // series has been disposed.
            if (e.Button == MouseButtons.Right)
            {
                if (activeSeries.IsDisposed)
                {
                    return;
                }

                pendingLine = new ConnectorLine(new Point(e.X, e.Y), this);
            }
            else
            {

                if (Scroll.CanScroll == false)
                {
                    return;
                }

                Point point = new Point(e.X, e.Y);
                // Any other button scrolls toward the clicked side by twice the number of bars
                // between the click and the centre. Width 800, BarWidth 8 and a click at X 480
                // give (80 / 8) * 2 = 20 bars.
                int ix = (int)((point.X - this.Width / 2) / Layout.BarWidth) * 2;

                ScrollBy(ix);
            }
        }

        /// <summary>
        /// 内部使用のイベント処理
        /// </summary>
        private void HandleMouseUp(Object sender, MouseEventArgs e)
        {
            if (Brand == null)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                //引いている途中のラインを確定する
                if (pendingLine != null)
                {
                    // At 100 annotations the pending line is discarded and a full repaint erases
                    // it. Otherwise it is kept only if its end point moved away from the start.
                    if (Painter.AnnotationCount == 100) //上限に達していたら追加しない
                    {
                        this.Invalidate();
                    }
                    else if (pendingLine.IsAwayFromStart(pendingLine.EndPoint))
                    {
                        Painter.AddAnnotation(pendingLine);
                    }

                    // The pending line is cleared in every case, so the next right press starts a
                    // new one.
                    pendingLine = null;
                }

                if (Painter.RemoveHiddenAnnotations())
                {
                    this.Invalidate();
                }
            }
        }

        private void HandleMouseDoubleClick(Object sender, MouseEventArgs e)
        {
            if (Brand == null)
            {
                return;
            }

            // A right double-click rebuilds the renderer and removes all annotations; any other
            // button re-clamps the scroll through ClampScroll.
            if (e.Button == MouseButtons.Right)
            {
                this.SuspendLayout();

                Painter.ResetBounds();
                Painter.ClearAnnotations();

                this.Invalidate(false);
                this.Invalidate(new Rectangle());
                this.ResumeLayout();
            }
            else
            {
                ClampScroll();
            }
        }

        public void ClampScroll()
        {
            // Targets an offset that places DataSet.Offset two thirds of the way across the view,
            // bounded to 0..GetMaxScroll. Example: Offset 450 and BarCount 90 give 450 - 60 = 390;
            // with GetMaxScroll 410 the result stays 390.
            int i = Math.Max(0, Math.Min(
                GetMaxScroll(),
                Math.Max(Painter.DataSet.Offset - (Layout.BarCount * 2 / 3), 0)
              ));

            if (i != this.Scroll.ScrollOffset)
            {
                SetScroll(i);
            }
        }

        /// <summary>
        /// 一番右まで移動した時の位置を返します
        /// </summary>
        private int GetMaxScroll()
        {
            // The offset whose view ends exactly on MaxScroll: MaxScroll 499 with BarCount 100
            // gives 400, and a series shorter than the view gives 0.
            int res = Scroll.MaxScroll - Layout.BarCount + 1;
            if (res < 0)
            {
                res = 0;
            }

            return res;
        }

        /// <summary>
        /// 文字入力として扱わない
        /// </summary>
        protected override bool IsInputChar(char charCode)
        {
            // Returning false means WinForms never treats a typed character as input for this
            // control.
            return false;
        }

        /// <summary>
        /// ハイライトの位置、滑ったバー数を記録して、グラフを再描画する
        /// </summary>
        protected void SetScroll(int offset)
        {
            // Both copies of the offset are updated before the renderer rebuilds, because other
            // members read one or the other.
            Scroll.ScrollOffset = offset;
            Painter.ScrollPosition = offset;
            this.Painter.ResetBounds();
            this.Invalidate();
        }

        /// <summary>
        /// ハイライトをひとつ横に動かす
        /// </summary>
        public void ScrollOneBar()
        {
            // シフトする
            Scroll.ScrollOffset += 1;

            // Both offsets advance by one; no clamping against MaxScroll is done here.
            Painter.ScrollPosition += 1;

            // グラフ描画用のデータ更新
            this.Painter.ResetBounds();

            this.Invalidate();
        }

        /// <summary>
        /// 付箋を非表示にする
        /// </summary>
        public void CancelAnnotation()
        {
            if (pendingLine != null)
            {
                this.Invalidate(pendingLine.GetBounds(ClientBounds), false);
                pendingLine = null;
            }
        }


        // 以下サブクラス

        internal class BarLayout
        {
            private double barWidth; // 1バーの横幅
            private int bodyWidth;
            private int barOffset; //　バーがどれだけずれて描画するか？
            private int barCount; // 縦線が何本あるか
            private int minutes; // 足の分数

            /// <summary>
            /// Bar width is the control width divided by the count, and the offset is half of the
            /// truncated width: width 800 and count 128 give 6.25 and 3. Below one pixel per bar,
            /// the width is forced to 1 and the count to the pixel width, so width 300 with count
            /// 500 becomes 300 one-pixel bars with offset 0.
            /// </summary>
            public BarLayout(int count, int span, ChartCanvas canvas)
            {
                this.barCount = count;
                this.barWidth = (double)(canvas.Width) / (double)(this.barCount);

                this.barOffset = (int)(this.barWidth) / 2;

                if (this.barWidth < 1)
                {
                    this.barWidth = 1;
                    this.barCount = canvas.Width;
                    this.barOffset = 0;
                }

                // The body width is the bar width divided by 2.5, truncated: 6.25 gives 2, and a
                // 1-pixel bar gives 0.
                this.bodyWidth = (int)(this.barWidth / 2.5);

                // The span is kept as given: LoadBrand picks the 30-minute and half-day periods
                // from it, and the wheel step (10 / span, at least 1) takes any span.
                this.minutes = span;

                // Each new layout registers itself with the canvas renderer, so constructing one
                // changes the layout the renderer uses.
                canvas.Renderer.SeriesSetup = this;
            }

            public int BarCount
            {
                get { return this.barCount; }
            }

            public double BarWidth
            {
                get { return this.barWidth; }
            }

            public int BodyWidth
            {
                get { return this.bodyWidth; }
            }

            public int BarOffset
            {
                get { return this.barOffset; }
            }

            public int Minutes
            {
                get { return this.minutes; }
            }

            public int PaddingLeft
            {
                get { return 0; }
            }

            public int PaddingRight
            {
                get { return 0; }
            }

        }

        /// <summary>
        /// Holds the scroll limits. ScrollOffset is a property over the public ScrollValue field,
        /// so both names read and write the same value.
        /// </summary>
        internal class ScrollState
        {
            public int MaxScroll;
            public int ScrollValue;
            public bool CanScroll;
            public int ScrollSpeed;

            public ScrollState()
            {
            }

            public int ScrollOffset
            {
                get { return this.ScrollValue; }
                set { this.ScrollValue = value; }
            }
        }

    }

}
