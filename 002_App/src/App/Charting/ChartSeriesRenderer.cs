/*
 * Draws a candlestick price chart onto a ChartCanvas using raw GDI calls on the device context
 * taken from a Graphics object. The chart has a volume pane and up to two oscillator panes below
 * the candles. Attach binds an instrument, a bar layout and a data set; ResetBounds then runs
 * UpdateScales, which turns the visible bars' extremes into LinearMap scales for price, volume and
 * each oscillator slot. Paint reloads the style and hands off to DrawContent, which paints in this
 * order: grid, per-bar time lines and candles, indicator lines, axis labels, the tracking cursor
 * and finally connector annotations. Extremes are running values: after a reset the visible bars
 * are scanned in full, and later updates fold in only the latest bar. Annotations are kept both as
 * pixel-space ConnectorLines here and in the static FreeLines store, keyed by instrument.
 */
using System;
using System.Collections;
using System.Drawing;

using App.Core;
using App.Data;
using App.Charts;
using App.Filters;

namespace App.Charting
{
    /// <summary>
    /// Holds the scale state for one canvas: the price, volume and oscillator maps are written by
    /// UpdateScales and read by every Draw method, so drawing needs at least one UpdateScales call
    /// (through Attach and ResetBounds) before it, or priceMap is still null.
    /// </summary>
    class ChartSeriesRenderer
    {
        ChartCanvas canvas;
        /// <summary>
        /// Snapshot of SettingsWriter.MainConfig taken in Paint and UpdateScales; it stays null
        /// until one of those runs, which is why ResetBounds checks it.
        /// </summary>
        ChartStyle style = null;
        Instrument instrument = null;
        IndicatorBase dataSet = null;

        /// <summary>
        /// Index of the first visible bar; every bar-to-pixel conversion subtracts it, and the
        /// setter only stores it, so scales and annotation pixels change only at the next
        /// ResetBounds.
        /// </summary>
        int scrollPosition = 0;
        int firstTime = 0;
        int lastTime = 0;

        /// <summary>
        /// Low and High of -1 mean no tracked bar; High is the bar index chosen through SetCursor
        /// and Low is the index DrawTrackingCursor last painted.
        /// </summary>
        private IntRange cursor;
        /// <summary>
        /// DrawTrackingCursor reads High as the pointer's y pixel and writes Low with the y where
        /// it last drew the horizontal tracking line.
        /// </summary>
        private IntRange hoverCursor;

        /// <summary>
        /// Maps price to y with priceTop at pixel 0 and priceBottom at the bottom of the price
        /// area; XFromValue is used for the reverse, pixel to price.
        /// </summary>
        LinearMap priceMap = null;
        /// <summary>
        /// priceTop, priceBottom and priceStep are the padded range and grid spacing written by
        /// UpdateScales, partly through ComputePercentStep.
        /// </summary>
        double priceTop;
        double priceBottom;
        double priceStep;
        /// <summary>
        /// Caption drawn at the middle of the price area, written together with priceStep.
        /// </summary>
        string stepLabel = "";

        /// <summary>
        /// Maps volume to y with zero at VolumeAreaBottom and the largest volume just below the
        /// price area.
        /// </summary>
        LinearMap volumeMap;
        double volumeMax;

        /// <summary>
        /// Running extremes; their sentinel values tell UpdatePriceRange that a full scan of the
        /// visible bars is needed rather than folding in only the latest bar.
        /// </summary>
        private double maxHigh = double.MinValue;
        private double minLow = double.MaxValue;
        private double maxVolume = double.MinValue;

        /// <summary>
        /// Per-slot running extremes for the two oscillator panes, reset to the same sentinels by
        /// ResetBounds.
        /// </summary>
        double[] oscillatorMax = { double.MinValue, double.MinValue };
        double[] oscillatorMin = { double.MaxValue, double.MaxValue };
        /// <summary>
        /// Scratch values for the slot being scaled: [0] is the pane's top value, [1] the midpoint
        /// and [2] the bottom value; the slot's map is built from [0] and [2].
        /// </summary>
        double[] oscillatorScale = new double[3];

        /// <summary>
        /// One map per oscillator slot, built during UpdateScales only when the slot is enabled and
        /// has indicators.
        /// </summary>
        LinearMap[] oscillatorMaps = new LinearMap[2];

        /// <summary>
        /// Pixel gap between the price area and the top of the volume scale, set by UpdateScales.
        /// </summary>
        int volumeMargin;

        /// <summary>
        /// Per-slot pixel gap between a pane's top edge and the position of its top value.
        /// </summary>
        int[] oscillatorMargins = new int[2];
        int[] oscillatorOffsets = new int[2];

        /// <summary>
        /// Out target for the prior pen position returned by every MoveToEx call.
        /// </summary>
        NativeDrawing.NativePoint lastPoint;
        ChartCanvas.BarLayout barLayout;

        /// <summary>
        /// Reference price; above zero it makes UpdateScales build a percent-step scale around it
        /// and makes DrawHorizontalGrid draw a line at it.
        /// </summary>
        double baseline;

        /// <summary>
        /// ConnectorLine objects in pixel space for the current instrument; each is also stored as
        /// data in FreeLines.
        /// </summary>
        private ArrayList annotations;
        /// <summary>
        /// Starts with no tracked bar; nothing is drawn until Attach supplies the instrument,
        /// layout and data.
        /// </summary>
        public ChartSeriesRenderer(ChartCanvas target)
        {
            canvas = target;
            cursor = new IntRange();
            cursor.Low = (-1);
            cursor.High = (-1);
            hoverCursor = new IntRange();
            annotations = new ArrayList();
        }

        /// <summary>
        /// Static, so it applies to every renderer at once; while true Paint returns without
        /// drawing.
        /// </summary>
        private static bool suspended;
        /// <summary>
        /// Sets dataSet and barLayout before ResetBounds because UpdateScales reads both to find
        /// the visible range.
        /// </summary>
        public void Attach(Instrument source, ChartCanvas.BarLayout layout, IndicatorBase data)
        {
            instrument = source;
            dataSet = data;
            barLayout = layout;
            ResetBounds();
        }

        /// <summary>
        /// Full reset: clears annotations and extremes so UpdateScales rescans the visible bars,
        /// then rebuilds annotations. The rebuild must come after UpdateScales because each
        /// ConnectorLine is built from the new priceMap and scrollPosition.
        /// </summary>
        public void ResetBounds()
        {
            annotations.Clear();
            minLow = double.MaxValue;
            maxHigh = double.MinValue;
            maxVolume = 0.0;
            if (style != null)
            {
                // Before any style is loaded UpdateScales has never run, so the oscillator
                // extremes still hold their initial sentinels and need no reset.
                for (int i = 0; i < 2; i++)
                {
                    oscillatorMax[i] = double.MinValue;
                    oscillatorMin[i] = double.MaxValue;
                }

            }

            UpdateScales();
            // The pixel lines are rebuilt from the free lines at the new scroll and scale.
            foreach (FreeLine line in FreeLines.Find(instrument, Layout.Daily))
            {
                annotations.Add(new ConnectorLine(dataSet, scrollPosition, line, priceMap, canvas));
            }
        }

        /// <summary>
        /// Lighter reset that keeps annotations. Extremes are cleared only when forced or when the
        /// data set has no current bar (Offset below zero); otherwise UpdateScales folds only the
        /// bar at Offset into the old extremes, so the scale can widen but not shrink.
        /// </summary>
        public void ResetBounds(bool force)
        {
            if (force || dataSet.Offset < 0)
            {
                minLow = double.MaxValue;
                maxHigh = double.MinValue;
                maxVolume = 0.0;
                if (style != null)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        oscillatorMax[i] = double.MinValue;
                        oscillatorMin[i] = double.MaxValue;
                    }

                }
            }

            UpdateScales();
        }

        public int ScrollPosition
        {
            get
            {
                return scrollPosition;
            }

            set {
                scrollPosition = value;
            }
        }

        public IntRange Cursor
        {
            get
            {
                return cursor;
            }

        }

        public IntRange HoverCursor
        {
            get
            {
                return hoverCursor;
            }

            set {
                hoverCursor = value;
            }
        }

        /// <summary>
        /// Write-only; swaps the layout without recomputing scales.
        /// </summary>
        public ChartCanvas.BarLayout SeriesSetup
        {
            set
            {
                barLayout = value;
            }

        }

        public IndicatorBase DataSet
        {
            get
            {
                return dataSet;
            }

            set {
                dataSet = value;
            }
        }

        public double Baseline
        {
            get
            {
                return baseline;
            }

            set {
                baseline = value;
            }
        }

        /// <summary>
        /// Clamps only from above, to the last node; a smaller index is stored as given, and -1
        /// hides the tracking line. Example: NodeLimit 300 and index 320 store 299.
        /// </summary>
        public void SetCursor(int index)
        {
            if (index > dataSet.NodeLimit - 1)
            {
                index = dataSet.NodeLimit - 1;
            }

            cursor.High = index;
        }

        /// <summary>
        /// Time of the first visible bar.
        /// </summary>
        public int FirstX
        {
            get
            {
                return dataSet.GetOrCreateLevel(scrollPosition).Time;
            }

        }

        /// <summary>
        /// Time of the last visible bar, capped at the data end. Example: NodeLimit 300,
        /// scrollPosition 250 and BarCount 80 give Math.Min(300, 330) - 1 = 299.
        /// </summary>
        public int LastX
        {
            get
            {
                return dataSet.GetOrCreateLevel(Math.Min(dataSet.NodeLimit, scrollPosition + barLayout.BarCount) - 1).Time;
            }

        }

        public int AnnotationCount
        {
            get
            {
                return annotations.Count;
            }

        }

        /// <summary>
        /// Returns the live list; RemoveHiddenAnnotations replaces it with a new list, so an
        /// enumerable taken before that keeps the old one.
        /// </summary>
        public IEnumerable Annotations
        {
            get
            {
                return annotations;
            }

        }

        /// <summary>
        /// Returns early when not attached or suspended, reloads the style on every paint, and does
        /// all drawing between GetHdc and ReleaseHdc as GDI calls on that context.
        /// </summary>
        public void Paint(Graphics graphics, Rectangle clip)
        {
            if (instrument == null)
                return;
            if (suspended)
                return;
            style = SettingsWriter.MainConfig;
            IntPtr hdc = graphics.GetHdc();
            // Font and background colour are selected once here for all text the Draw methods
            // write.
            NativeDrawing.SelectObject(hdc, style.FontHandle);
            NativeDrawing.SetBkColor(hdc, style.BackColorSetting.ely);
            // When the invalidated region misses the client bounds nothing is drawn, but the
            // context is still released.
            if (clip.IntersectsWith(canvas.ClientBounds))
            {
                DrawContent(hdc, clip);
            }

            graphics.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Later layers cover earlier ones, so the annotations and tracking cursor always sit on
        /// top of candles and indicators.
        /// </summary>
        private void DrawContent(IntPtr hdc, Rectangle clip)
        {
            Indicator[] mainIndicators = (App.Charts.AppContext.IndicatorSet).GetSelectableColumns();
            // Exclusive end of the visible bars: scrollPosition + BarCount, capped at NodeLimit.
            int end = Math.Min(dataSet.NodeLimit, scrollPosition + barLayout.BarCount);
            // Bars after dataSet.Offset still get time lines but no candle, and indicators stop at
            // this index.
            int lastIndex = dataSet.Offset;
            firstTime = FirstX;
            lastTime = LastX;
            int index = scrollPosition;
            DrawHorizontalGrid(hdc);
            NativeDrawing.SetTextColor(hdc, style.FontColorValue);
            int left;
            int previousX = 0;
            int x = 0;
            BarRecord bar;
            BarRecord previous = null;
            // Becomes 1 when the last bar considered at or before lastIndex has Volume of -1 or
            // less, which makes the indicators stop one bar earlier.
            int skipLast = 0;
            for (; index < end; index++)
            {
                left = (int)((index - scrollPosition) * barLayout.BarWidth);
                // A bar is drawn when its column, widened by one BarWidth on each side, meets the
                // clip. Example: BarWidth 6, scrollPosition 100, index 105 gives left 30, drawn
                // when clip.Left <= 36 and clip.Right > 24.
                if (clip.Left <= left + barLayout.BarWidth && left - barLayout.BarWidth < clip.Right)
                {
                    bar = dataSet.GetOrCreateLevel(index);
                    x = (int)(left + barLayout.BarOffset);
                    DrawTimeLine(hdc, index, left, bar);
                    if (index <= lastIndex)
                    {
                        // Bars whose Volume is -1 or less get no candle.
                        if (bar.Volume > -1.0)
                        {
                            DrawBar(hdc, x, previousX, bar, previous, clip);
                            skipLast = 0;
                        }

                        else
                        {
                            skipLast = 1;
                        }
                    }

                    // previous follows every bar inside the clip, candle or not, so DrawCandle's
                    // connecting lines join adjacent bars.
                    previous = bar;
                    previousX = x;
                }

            }

            // Indicators are drawn only when OffsetAdjustment is not negative. Main indicators
            // pass slot 0, which matters only for indicators on the oscillator side.
            if (dataSet.OffsetAdjustment > -1)
            {
                foreach (Indicator indicator in mainIndicators)
                {
                    // DrawIndicator treats this end index as inclusive, unlike the bar loop above.
                    DrawIndicator(scrollPosition, lastIndex - skipLast, dataSet, hdc, 0, indicator, clip);
                }

                {
                    {
                        OscillatorSetting setting;
                        // Each enabled slot with indicators draws them through that slot's own
                        // map.
                        for (int slot = 0; slot < 2; slot++)
                        {
                            setting = style.Oscillators[slot];
                            if ((setting.Enabled) && (setting.HasIndicator))
                            {
                                foreach (Indicator indicator in setting.Indicator)
                                {
                                    DrawIndicator(scrollPosition, lastIndex - skipLast, dataSet, hdc, slot, indicator, clip);
                                }

                            }

                        }

                    }
                }

            }

            DrawAxisLabels(hdc);
            DrawTrackingCursor(hdc);
            // Each annotation is drawn only when its bounds meet the clip.
            foreach (ConnectorLine annotation in annotations)
            {
                if (annotation.GetBounds(canvas.ClientRectangle).IntersectsWith(clip))
                {
                    annotation.Draw(canvas.ClientBounds, hdc);
                }

            }

        }

        /// <summary>
        /// Position is the bar's place within a cycle of LastIndex bars, and period counts down
        /// from Step - 1 as cycles advance. Example: LastIndex 20, Step 5, index 45 gives position
        /// 5 and period 2; if upBuffer[1] is 5 the line is labelled "21". Buffer entries are
        /// checked pairwise in order, and the first match returns.
        /// </summary>
        private void DrawTimeLine(IntPtr hdc, int index, int x, BarRecord bar)
        {
            int[] upBuffer = dataSet.UpBuffer;
            int[] downBuffer = dataSet.DownBuffer;
            int count = upBuffer.Length;
            int position = index % dataSet.LastIndex;
            int period = (dataSet.Step - (index / dataSet.LastIndex) - 1);
            for (int i = 0; i < count; i++)
            {
                if (position == upBuffer[i])
                {
                    NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisXTickLine)).Handle);
                    NativeDrawing.MoveToEx(hdc, x, 0, out lastPoint);
                    NativeDrawing.LineTo(hdc, x, canvas.MaxY);
                    ScaleHelper.DrawTextAt(hdc, x, 1, string.Format("{0}{1}", period, i));
                    return;
                }

                else if (position == 0 || position == downBuffer[i])
                {
                    // Position 0 meets this test at i = 0, so a bar at position 0 gets a label
                    // only when upBuffer[0] is 0; otherwise it gets a plain tick line.
                    NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisXTickLine)).Handle);
                    NativeDrawing.MoveToEx(hdc, x, 0, out lastPoint);
                    NativeDrawing.LineTo(hdc, x, canvas.MaxY);
                    return;
                }

            }

            // Bars without a tick line fall back to the sub line when highlighted, then to the
            // plain line when IsVisible, and otherwise get no line.
            if (bar.IsHighlighted)
            {
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisXSubLine)).Handle);
                NativeDrawing.MoveToEx(hdc, x, 0, out lastPoint);
                NativeDrawing.LineTo(hdc, x, canvas.MaxY);
                return;
            }

            if (bar.IsVisible)
            {
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisXLine)).Handle);
                NativeDrawing.MoveToEx(hdc, x, 0, out lastPoint);
                NativeDrawing.LineTo(hdc, x, canvas.MaxY);
            }

        }

        /// <summary>
        /// All lines run across the full client width; the pen changes per group: price steps,
        /// baseline, volume pane edges and middle, and the top, middle and bottom of each enabled
        /// oscillator pane.
        /// </summary>
        private void DrawHorizontalGrid(IntPtr hdc)
        {
            int right = canvas.ClientBounds.Right;
            NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYLine)).Handle);
            int y;
            double value = priceTop;
            // Lines fall on priceTop and every step below it down to priceBottom. Example:
            // priceTop 1020, priceStep 20, priceBottom 940 gives lines at 1020, 1000, 980, 960 and
            // 940.
            while (value >= priceBottom)
            {
                y = (int)(priceMap.ValueAt(value));
                NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                NativeDrawing.LineTo(hdc, right, y);
                value -= (priceStep);
            }

            NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisY2Line)).Handle);
            if (baseline > 0.0)
            {
                y = (int)(priceMap.ValueAt(baseline));
                NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                NativeDrawing.LineTo(hdc, right, y);
            }

            int margin;
            if (style.ShowVolume)
            {
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYGridLine)).Handle);
                margin = volumeMargin;
                // Volume pane: the first line sits volumeMargin below the price area, the second
                // halfway between it and VolumeAreaBottom, and the third at VolumeAreaBottom.
                y = PriceAreaHeight() + margin;
                NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                NativeDrawing.LineTo(hdc, right, y);
                y = y + ((canvas.TopMargin - margin) / 2);
                NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                NativeDrawing.LineTo(hdc, right, y);
                y = VolumeAreaBottom();
                NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                NativeDrawing.LineTo(hdc, right, y);
            }

            int top;
            int slot;
            OscillatorSetting setting;
            int oscillatorMargin;
            // Panes stack downward from VolumeAreaBottom; y moves only through enabled slots, with
            // each pane's bottom becoming the start of the next.
            if (canvas.TotalSeriesHeight != 0)
            {
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYSubLine)).Handle);
                y = VolumeAreaBottom();
                for (slot = 0; slot < 2; slot++)
                {
                    setting = style.Oscillators[slot];
                    if (setting.Enabled)
                    {
                        oscillatorMargin = oscillatorMargins[slot];
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYSubLine)).Handle);
                        top = y + oscillatorMargin;
                        y = top;
                        NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                        NativeDrawing.LineTo(hdc, right, y);
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYLine)).Handle);
                        y = top + ((canvas.SeriesHeightList[slot] - oscillatorMargin) / 2);
                        NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                        NativeDrawing.LineTo(hdc, right, y);
                        y = top + canvas.SeriesHeightList[slot];
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYSubLine)).Handle);
                        NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                        NativeDrawing.LineTo(hdc, right, y);
                    }

                }

            }

        }

        /// <summary>
        /// Writes the captions: the step label at the middle of the price area, the top of the
        /// volume scale, and each oscillator slot's recorded maximum.
        /// </summary>
        private void DrawAxisLabels(IntPtr hdc)
        {
            double labelY;
            double value = priceTop;
            labelY = PriceAreaHeight() / 2;
            ScaleHelper.DrawTextAt(hdc, 1, (int)(labelY), stepLabel);
            NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisY2Line)).Handle);
            if (style.ShowVolume)
            {
                // Reads the volume at pixel PriceAreaHeight, the top edge of the volume pane, and
                // truncates it. The label divides by instrument.Multiplier, uses group separators,
                // and sits just above the pane's bottom.
                value = (int)volumeMap.XFromValue(PriceAreaHeight());
                labelY = VolumeAreaBottom();
                ScaleHelper.DrawTextAt(hdc, 1, (int)(labelY) - canvas.LabelHeight - 2, string.Format("{0:0,###}", (value / instrument.Multiplier)));
            }

            int top;
            int slot;
            OscillatorSetting setting;
            int margin;
            int labelTop;
            if (canvas.TotalSeriesHeight != 0)
            {
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYSubLine)).Handle);
                top = VolumeAreaBottom();
                for (slot = 0; slot < 2; slot++)
                {
                    setting = style.Oscillators[slot];
                    if ((setting.Enabled) && (setting.HasIndicator))
                    {
                        margin = Math.Max(2, ((int)((canvas.SeriesHeightList[slot]) * 0.05)));
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.AxisYSubLine)).Handle);
                        labelTop = top + margin;
                        // For Unit and SignedUnit slots UpdateScales fixes this maximum at 1.0;
                        // for the other kinds it is the largest value seen.
                        ScaleHelper.DrawTextAt(hdc, 1, labelTop, (oscillatorMax[slot]).ToString());
                    }

                    // Each pane's label sits below the panes above it, as UpdateScales places them.
                    top += canvas.SeriesHeightList[slot];
                }

            }

        }

        /// <summary>
        /// Every bar is drawn as a candle.
        /// </summary>
        private void DrawBar(IntPtr hdc, int x, int previousX, BarRecord bar, BarRecord previous, Rectangle clip)
        {
            DrawCandle(hdc, x, previousX, bar, previous, clip);
        }

        /// <summary>
        /// BodyWidth is used as a half-width: bodies and volume bars span x - halfWidth to x +
        /// halfWidth, and below 1 they shrink to a one-pixel line.
        /// </summary>
        private void DrawCandle(IntPtr hdc, int x, int previousX, BarRecord bar, BarRecord previous, Rectangle clip)
        {
            int halfWidth = barLayout.BodyWidth;
            int top;
            int bottom;
            double volume;
            int volumeBottom;
            NativeDrawing.DrawTextParams rect;
            // The volume part needs volume shown, the instrument's UsesTickSize flag, a positive
            // maxVolume and a positive volume on this bar.
            if (style.ShowVolume && (instrument.UsesTickSize) && maxVolume > 0.0 && !double.IsNaN(bar.Volume) && bar.Volume > 0.0)
            {
                volume = bar.Volume;
                if (volume < 0.0)
                {
                    volume = 0.0;
                }

                volumeBottom = VolumeAreaBottom();
                bottom = volumeBottom;
                top = ((int)(volumeMap.ValueAt(volume)));
                // A volume bar whose span misses the clip vertically is skipped, but the rate
                // lines below are still considered.
                if (ScaleHelper.IntersectsVertically(clip, top, bottom))
                {
                    if (halfWidth < 1)
                    {
                        NativeDrawing.SelectObject(hdc, style.VolumeColorSetting.elw);
                        NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, bottom);
                    }

                    else
                    {
                        rect = new NativeDrawing.DrawTextParams();
                        rect.Left = x - halfWidth;
                        rect.Top = top;
                        rect.Right = x + halfWidth;
                        rect.Bottom = bottom;
                        NativeDrawing.FillRect(hdc, ref rect, ((GdiObject)(style.VolumeColorSetting)).Handle);
                    }

                }

                if (previous != null)
                {
                    // Plots Band1's share of Band1 + Band2 as a height within TopMargin above the
                    // volume pane's bottom, joined from the previous bar. Example: TopMargin 80,
                    // Band1 30, Band2 10 gives 80 * 30 / 40 = 60 pixels above volumeBottom.
                    if ((style.ShowCountRate) && !double.IsNaN(previous.Band1) && !double.IsNaN(previous.Band2) && (previous.Band1 + bar.Band2 > 0))
                    {
                        top = volumeBottom - (int)((canvas.TopMargin) * bar.Band1 / (bar.Band2 + bar.Band1));
                        bottom = volumeBottom - (int)((canvas.TopMargin) * previous.Band1 / (previous.Band2 + previous.Band1));
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.VolumeRateLine)).Handle);
                        NativeDrawing.MoveToEx(hdc, previousX, bottom, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, top);
                    }

                    // Same construction with Band3's share of Band3 + Band4.
                    if (style.ShowVwap && !double.IsNaN(previous.Band3) && !double.IsNaN(previous.Band4) && (bar.Band4 + bar.Band3 > 0))
                    {
                        top = volumeBottom - (int)((canvas.TopMargin) * bar.Band3 / (bar.Band4 + bar.Band3));
                        bottom = volumeBottom - (int)((canvas.TopMargin) * previous.Band3 / (previous.Band3 + previous.Band4));
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.CountRateLine)).Handle);
                        NativeDrawing.MoveToEx(hdc, previousX, bottom, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, top);
                    }

                }

            }

            double open = bar.Open;
            double high = bar.High;
            double low = bar.Low;
            double close = bar.Close;
            // The candle is skipped when its high-to-low span misses the clip vertically; the
            // volume part above has already run, so volume can still appear.
            if (!(ScaleHelper.IntersectsVertically(clip, ((int)(priceMap.ValueAt(high))), ((int)(priceMap.ValueAt(low))))))
            {
                return;
            }

            top = (int)(priceMap.ValueAt(high));
            bottom = (int)(priceMap.ValueAt(low));
            // Rising bar: the wick runs from high to low, and the body from close (upper) to open.
            // The body is a line when narrow, a horizontal stroke when open and close land on the
            // same pixel, and otherwise a filled rectangle.
            if (open < close)
            {
                NativeDrawing.SelectObject(hdc, style.BullColorSetting.elx);
                NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                NativeDrawing.LineTo(hdc, x, bottom);
                top = (int)(priceMap.ValueAt(close));
                bottom = (int)(priceMap.ValueAt(open));
                if (halfWidth < 1)
                {
                    NativeDrawing.SelectObject(hdc, style.BullColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x, bottom);
                }

                else if (top == bottom)
                {
                    NativeDrawing.SelectObject(hdc, style.BullColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x - halfWidth, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x + halfWidth, top);
                }

                else
                {
                    NativeDrawing.DrawTextParams body;
                    body = new NativeDrawing.DrawTextParams();
                    body.Top = top;
                    body.Left = x - halfWidth;
                    body.Right = x + halfWidth;
                    body.Bottom = bottom;
                    NativeDrawing.FillRect(hdc, ref body, ((GdiObject)(style.BullColorSetting)).Handle);
                }

            }

            else if (open > close)
            {
                // Falling bar mirrors the rising case, with the body from open down to close in
                // bear colours.
                NativeDrawing.SelectObject(hdc, style.BearColorSetting.elx);
                NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                NativeDrawing.LineTo(hdc, x, bottom);
                top = (int)(priceMap.ValueAt(open));
                bottom = (int)(priceMap.ValueAt(close));
                if (halfWidth < 1)
                {
                    NativeDrawing.SelectObject(hdc, style.BearColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x, bottom);
                }

                else if (top == bottom)
                {
                    NativeDrawing.SelectObject(hdc, style.BearColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x - halfWidth, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x + halfWidth, top);
                }

                else
                {
                    NativeDrawing.DrawTextParams body;
                    body = new NativeDrawing.DrawTextParams();
                    body.Top = top;
                    body.Left = x - halfWidth;
                    body.Right = x + halfWidth;
                    body.Bottom = bottom;
                    NativeDrawing.FillRect(hdc, ref body, ((GdiObject)(style.BearColorSetting)).Handle);
                }

            }

            else if (previous != null && !double.IsNaN(previous.Open) && previous.Open < close)
            {
                // Open equals close: the colour comes from comparing close with the previous bar's
                // open, bull when that open is lower. The body is one mark at that price: a pixel
                // or short line when narrow, a horizontal stroke across the body width otherwise.
                NativeDrawing.SelectObject(hdc, style.BullColorSetting.elx);
                NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                NativeDrawing.LineTo(hdc, x, bottom);
                top = (int)(priceMap.ValueAt(close));
                bottom = (int)(priceMap.ValueAt(open));
                if (halfWidth < 1)
                {
                    if (top == bottom)
                    {
                        NativeDrawing.SetPixel(hdc, x, top, style.BullColorSetting.ely);
                    }

                    else
                    {
                        NativeDrawing.SelectObject(hdc, style.BullColorSetting.elw);
                        NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, bottom);
                    }

                }

                else
                {
                    NativeDrawing.SelectObject(hdc, style.BullColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x - halfWidth, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x + halfWidth, top);
                }

            }

            else
            {
                // Equal open and close with no previous bar, a NaN previous open, or a previous
                // open at or above close uses bear colours.
                NativeDrawing.SelectObject(hdc, style.BearColorSetting.elx);
                NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                NativeDrawing.LineTo(hdc, x, bottom);
                top = (int)(priceMap.ValueAt(open));
                bottom = (int)(priceMap.ValueAt(close));
                if (halfWidth < 1)
                {
                    if (top == bottom)
                    {
                        NativeDrawing.SetPixel(hdc, x, top, style.BearColorSetting.ely);
                    }

                    else
                    {
                        NativeDrawing.SelectObject(hdc, style.BearColorSetting.elw);
                        NativeDrawing.MoveToEx(hdc, x, top, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, bottom);
                    }

                }

                else
                {
                    NativeDrawing.SelectObject(hdc, style.BearColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x - halfWidth, top, out lastPoint);
                    NativeDrawing.LineTo(hdc, x + halfWidth, top);
                }

            }

            // The Extra series is drawn on the price scale only when positive, and skipped at
            // position 0 of each LastIndex cycle, so the line restarts every cycle. It is joined
            // from the previous bar unless bars are narrow, there is no previous bar, or the
            // previous Extra is below 1; in those cases a single pixel is set.
            if ((style.ShowVolumeRate) && !double.IsNaN(bar.Extra) && (bar.Extra > 0.0))
            {
                int position = bar.Index % dataSet.LastIndex;
                if (position != 0)
                {
                    top = (int)(priceMap.ValueAt(bar.Extra));
                    if (halfWidth < 1 || previous == null || previous.Extra < 1.0)
                    {
                        NativeDrawing.SetPixel(hdc, x, top, style.VwapLine.ColorRef);
                    }

                    else
                    {
                        int previousY = (int)(priceMap.ValueAt(previous.Extra));
                        NativeDrawing.SelectObject(hdc, ((GdiObject)(style.VwapLine)).Handle);
                        NativeDrawing.MoveToEx(hdc, previousX, previousY, out lastPoint);
                        NativeDrawing.LineTo(hdc, x, top);
                    }

                }

            }

        }

        /// <summary>
        /// Draws a bar from the bar's volume down to zero on the volume scale; a negative volume is
        /// clamped to zero and gives a bar of no height.
        /// </summary>
        private void DrawVolumeBar(IntPtr hdc, int x, BarRecord bar, Rectangle clip)
        {
            double volume = bar.Volume;
            if (volume < 0.0)
            {
                volume = 0.0;
            }

            int halfWidth = barLayout.BodyWidth;
            int top = (int)(volumeMap.ValueAt(volume));
            int bottom = (int)(volumeMap.ValueAt(0.0));
            if (ScaleHelper.IntersectsVertically(clip, top, bottom))
            {
                if (halfWidth < 1)
                {
                    NativeDrawing.NativePoint point;
                    NativeDrawing.SelectObject(hdc, style.VolumeColorSetting.elw);
                    NativeDrawing.MoveToEx(hdc, x, top, out point);
                    NativeDrawing.LineTo(hdc, x, bottom);
                }

                else
                {
                    NativeDrawing.DrawTextParams rect;
                    rect = new NativeDrawing.DrawTextParams();
                    rect.Left = x - halfWidth;
                    rect.Top = top;
                    rect.Right = x + halfWidth;
                    rect.Bottom = bottom;
                    NativeDrawing.FillRect(hdc, ref rect, ((GdiObject)(style.VolumeColorSetting)).Handle);
                }

            }

        }

        /// <summary>
        /// Converts a value on the volume scale, not the price scale; returns int.MinValue until a
        /// volume map exists, which happens after UpdateScales runs with volume shown.
        /// </summary>
        public int ToPixelY(double value)
        {
            if (volumeMap == null)
            {
                return int.MinValue;
            }

            return (int)(volumeMap.ValueAt(value));
        }

        /// <summary>
        /// Draws one indicator from start to end inclusive, as dots or a connected line, on the
        /// scale chosen by AxisSide. It skips a null indicator, a volume-side indicator when volume
        /// is hidden, and one whose PenKind does not match the instrument code.
        /// </summary>
        private void DrawIndicator(int start, int end, IndicatorBase data, IntPtr hdc, int slot, Indicator indicator, Rectangle clip)
        {
            if (indicator == null)
            {
                return;
            }

            if (indicator.AxisSide == Severity.Volume && !style.ShowVolume)
            {
                return;
            }

            if (indicator.PenKind != null && !(indicator.PenKind.Matches(instrument.Code)))
            {
                return;
            }

            // Starts at 1 or later so that index - 1 exists as the seed bar, and not before
            // OffsetAdjustment. Example: start 0 and OffsetAdjustment 14 begin at 14, with bar 13
            // seeding the line.
            int index = Math.Max(dataSet.OffsetAdjustment, Math.Max(start, 1));
            // x is measured from the first visible bar; the loops below are not bounded by the
            // right edge, and only the vertical clip tests filter points.
            int previousX = canvas.BarToPixelCentered(index - start - 1);
            int x;
            BarRecord previousBar = data.GetOrCreateLevel(index - 1);
            BarRecord bar;
            double previousValue = double.NaN;
            double value = double.NaN;
            int previousY = 0;
            int y = 0;
            previousValue = previousBar.GetIndicatorValue(indicator);
            if (!(double.IsNaN(previousValue)))
            {
                previousY = ToIndicatorY(indicator.AxisSide, slot, previousValue);
            }

            // Dots: narrow bars get a short vertical stroke with the indicator pen, wider ones a
            // filled square 2 * BodyWidth on a side.
            if (indicator.MarkerKind.Shape == Priority.Dots)
            {
                IntPtr brush = IntPtr.Zero;
                int size = barLayout.BodyWidth;
                if (size < 1)
                {
                    NativeDrawing.SelectObject(hdc, ((GdiObject)(indicator.MarkerKind.Line)).Handle);
                }

                else
                {
                    // This brush is created each call, used for the dots and deleted after them.
                    brush = (NativeDrawing.CreateSolidBrush((indicator.MarkerKind.Line).ColorRef));
                }

                while (index <= end)
                {
                    x = canvas.BarToPixelCentered(index - start);
                    bar = data.GetOrCreateLevel(index);
                    value = bar.GetIndicatorValue(indicator);
                    if (!(double.IsNaN(value)))
                    {
                        y = (ToIndicatorY(indicator.AxisSide, slot, value));
                        if (ScaleHelper.IntersectsVertically(clip, y, y))
                        {
                            if (size < 1)
                            {
                                NativeDrawing.MoveToEx(hdc, x, y + 1, out lastPoint);
                                NativeDrawing.LineTo(hdc, x, y - 1);
                            }

                            else
                            {
                                NativeDrawing.DrawTextParams dot;
                                dot = new NativeDrawing.DrawTextParams();
                                dot.Left = x - size;
                                dot.Right = x + size;
                                dot.Top = y - size;
                                dot.Bottom = y + size;
                                NativeDrawing.FillRect(hdc, ref dot, brush);
                            }

                        }

                    }

                    index++;
                }

                NativeDrawing.DeleteObject(brush);
            }

            else
            {
                // Line mode: each segment joins the previous point when both values are numbers; a
                // NaN value breaks the line, because the next step then sees a NaN previousValue.
                NativeDrawing.SelectObject(hdc, ((GdiObject)(indicator.MarkerKind.Line)).Handle);
                while (index <= end)
                {
                    x = canvas.BarToPixelCentered(index - start);
                    bar = data.GetOrCreateLevel(index);
                    value = bar.GetIndicatorValue(indicator);
                    if (!(double.IsNaN(value)))
                    {
                        y = (ToIndicatorY(indicator.AxisSide, slot, value));
                        if (!(double.IsNaN(previousValue)) && !(double.IsNaN(value)) && ScaleHelper.IntersectsVertically(clip, previousY, y))
                        {
                            NativeDrawing.MoveToEx(hdc, previousX, previousY, out lastPoint);
                            NativeDrawing.LineTo(hdc, x, y);
                        }

                    }

                    index++;
                    previousX = x;
                    previousBar = bar;
                    previousValue = value;
                    previousY = y;
                }

            }

        }

        /// <summary>
        /// ChartType 0 turns the crosshair off. Otherwise a vertical line and date mark the
        /// cursor.High bar, and the horizontal line with its price appears only when the pointer y
        /// is inside the price area.
        /// </summary>
        private void DrawTrackingCursor(IntPtr hdc)
        {
            if (SettingsWriter.MainConfig.ChartType != 0 && cursor.High != (-1))
            {
                NativeDrawing.SetTextColor(hdc, style.TrackingLine.ColorRef);
                int x = canvas.BarToPixelCentered(cursor.High - scrollPosition);
                NativeDrawing.SelectObject(hdc, ((GdiObject)(style.TrackingLine)).Handle);
                NativeDrawing.MoveToEx(hdc, x, 0, out lastPoint);
                NativeDrawing.LineTo(hdc, x, canvas.Height);
                int y = hoverCursor.High;
                ScaleHelper.DrawTextAt(hdc, 1, y - canvas.LabelHeight - 1, dataSet.GetOrCreateLevel(cursor.High).DateText);
                // Records the bar just painted.
                cursor.Low = cursor.High;
                if (y >= 0 && y < PriceAreaHeight())
                {
                    NativeDrawing.SelectObject(hdc, ((GdiObject)(style.TrackingLine)).Handle);
                    NativeDrawing.MoveToEx(hdc, 0, y, out lastPoint);
                    NativeDrawing.LineTo(hdc, canvas.ClientWidth, y);
                    double value = (priceMap.XFromValue(y));
                    double tick = ClockHelper.GetTickSize(value);
                    // Rounds the pointer's price to the nearest tick. Example: value 1003.4 and
                    // tick 5 give floor(200.68 + 0.5) = 201 ticks, or 1005, printed with no
                    // decimals.
                    value = Math.Floor((value / tick + 0.5)) * tick;
                    ScaleHelper.DrawTextAt(hdc, 1, y + 2, value.ToString("F0"));
                    hoverCursor.Low = y;
                }

            }

        }

        /// <summary>
        /// The Oscillator side needs the slot's map to have been built by UpdateScales; any other
        /// side returns 0, the top of the canvas.
        /// </summary>
        private int ToIndicatorY(Severity side, int slot, double value)
        {
            switch (side)
            {
                case Severity.Price:
                    return (int)(priceMap.ValueAt(value));
                case Severity.Volume:
                    return (int)(volumeMap.ValueAt(value));
                case Severity.Oscillator:
                    return (int)(oscillatorMaps[slot].ValueAt(value));

            }

            return 0;
        }

        /// <summary>
        /// Left edge plus offset of a bar column. Example: BarWidth 6, BarOffset 3, index 4 gives
        /// 27.
        /// </summary>
        private int BarToPixel(int index)
        {
            return (int)(index * barLayout.BarWidth + barLayout.BarOffset);
        }

        /// <summary>
        /// Recomputes in order: price extremes and map, then the volume map, then the oscillator
        /// maps stacked below the volume pane.
        /// </summary>
        private void UpdateScales()
        {
            style = SettingsWriter.MainConfig;
            int end = Math.Min(dataSet.NodeLimit, scrollPosition + barLayout.BarCount);
            UpdatePriceRange(end);
            double high;
            double priceHeight;
            double low;
            priceHeight = PriceAreaHeight();
            // The height is clamped to 0 when the panes and margin take up the whole canvas.
            if (priceHeight < 0.0)
            {
                priceHeight = 0.0;
            }

            double above;
            double below;
            low = minLow;
            double step;
            // No bar reached the extremes (minLow is still the sentinel), so the scale falls back
            // to a band of plus or minus 1 around baseline with a step of 1.
            if (low == double.MaxValue)
            {
                priceStep = 1.0;
                priceBottom = baseline - 1;
                priceTop = baseline + 1;
                high = double.MinValue;
            }

            else
            {
                high = maxHigh;
                if (baseline > 0.0)
                {
                    // The longer side sets the percent step through ComputePercentStep, which also
                    // writes priceStep; the shorter side is then rounded up to whole steps, so the
                    // call must come first. Example: baseline 1000, low 950, high 1020: below 50
                    // beats above 20, ComputePercentStep(50) sets priceStep 20 and returns 60,
                    // giving top 1020 and bottom 940.
                    if (baseline >= low && baseline <= high)
                    {
                        above = high - baseline;
                        below = baseline - low;
                        step = 0.0;
                        if (below > above)
                        {
                            step = ComputePercentStep(below);
                            priceTop = (double)(baseline + Math.Ceiling(above / priceStep) * priceStep);
                            priceBottom = (double)(baseline - step);
                        }

                        else
                        {
                            step = ComputePercentStep(above);
                            priceTop = (double)(baseline + step);
                            priceBottom = (double)(baseline - Math.Ceiling(below / priceStep) * priceStep);
                        }

                    }

                    else if (baseline < low)
                    {
                        // All prices lie above baseline: baseline becomes the bottom and the top
                        // is padded by a percent step.
                        priceTop = (double)(baseline + ComputePercentStep(high - baseline));
                        priceBottom = (double)(baseline);
                    }

                    else
                    {
                        // All prices lie below baseline: baseline becomes the top. This first call
                        // only writes priceStep and stepLabel, and the call on the next lines
                        // overwrites both from the distance baseline - low.
                        ComputePercentStep(baseline - priceBottom);
                        priceTop = (double)(baseline);
                        priceBottom = (double)(baseline - ComputePercentStep(baseline - low));
                    }

                }

                else
                {
                    // Without a baseline the range is padded by five ticks at the mid price, or by
                    // 1 with an empty label when that is below 1. Example: low 980, high 1020 and
                    // a tick of 2 at 1000 give step 10 and range 970 to 1030.
                    double middle;
                    middle = (low + high) / 2;
                    priceStep = ClockHelper.GetTickSize(middle) * 5;
                    if (priceStep < 1)
                    {
                        priceBottom = (low - 1);
                        priceTop = (high + 1);
                        stepLabel = "";
                    }

                    else
                    {
                        priceBottom = (low - priceStep);
                        priceTop = (high + priceStep);
                        stepLabel = "5tick";
                    }

                }

            }

            // priceTop maps to y 0 and priceBottom to priceHeight.
            priceMap = LinearFunction.FromPoints2(priceTop, 0.0, priceBottom, priceHeight);
            if (style.ShowVolume)
            {
                // A peak volume below 1 counts as none; topVolume then falls back to 1 so the map
                // keeps a nonzero span.
                if (maxVolume != double.MinValue && maxVolume < 1.0)
                {
                    maxVolume = 0.0;
                }

                double topVolume = maxVolume;
                double volumeBottom;
                volumeBottom = VolumeAreaBottom();
                if (volumeBottom < 0.0)
                {
                    volumeBottom = 0.0;
                }

                if (topVolume <= 0.0)
                {
                    topVolume = 1.0;
                }

                // The gap is 5% of TopMargin and at least 2 pixels: TopMargin 80 gives 4, and
                // TopMargin 30 gives 2.
                int volumeGap = Math.Max(2, ((int)((canvas.TopMargin) * 0.05)));
                volumeMargin = volumeGap;
                volumeMap = LinearFunction.FromPoints2(topVolume, (priceHeight + volumeGap), 0.0, (volumeBottom));
                volumeMax = topVolume;
            }

            // top advances by every slot's height, whether or not that slot is enabled.
            int top = VolumeAreaBottom();
            for (int slot = 0; slot < 2; slot++)
            {
                OscillatorSetting setting = style.Oscillators[slot];
                if ((setting.Enabled) && (setting.HasIndicator))
                {
                    // Unit and SignedUnit use fixed ranges; the other kinds scan the data first.
                    Tier kind = setting.Indicator.Kind;
                    if (kind == Tier.Unit)
                    {
                        oscillatorScale[0] = 1.0;
                        oscillatorScale[1] = 0.5;
                        oscillatorScale[2] = 0.0;
                        oscillatorMax[slot] = 1.0;
                        oscillatorMin[slot] = 0.0;
                    }

                    else if (kind == Tier.SignedUnit)
                    {
                        oscillatorScale[0] = 1.0;
                        oscillatorScale[1] = 0.0;
                        oscillatorScale[2] = -1.0;
                        oscillatorMax[slot] = 1.0;
                        oscillatorMin[slot] = -1.0;
                    }

                    else if (kind == Tier.Symmetric)
                    {
                        // Symmetric about zero, sized by the larger magnitude: max 3 and min -5
                        // give 5 to -5; with no data the range is plus or minus 1.
                        UpdateOscillatorRange(end, setting, slot);
                        double maximum;
                        maximum = oscillatorMax[slot];
                        double extent = 0.0;
                        if (maximum == double.MinValue)
                        {
                            extent = 1.0;
                        }

                        else
                        {
                            double minimum;
                            minimum = oscillatorMin[slot];
                            extent = Math.Max(Math.Abs(maximum), Math.Abs(minimum));
                        }

                        oscillatorScale[0] = extent;
                        oscillatorScale[1] = 0.0;
                        oscillatorScale[2] = -extent;
                    }

                    else if (kind == Tier.Positive)
                    {
                        // From zero up to the maximum; with no data, 0 to 1.
                        UpdateOscillatorRange(end, setting, slot);
                        double maximum;
                        maximum = oscillatorMax[slot];
                        if (maximum == double.MinValue)
                        {
                            maximum = 1.0;
                        }

                        oscillatorScale[0] = maximum;
                        oscillatorScale[1] = maximum / 2;
                        oscillatorScale[2] = 0.0;
                    }

                    else
                    {
                        // From the data minimum to the maximum; with no data, -1 to 1.
                        UpdateOscillatorRange(end, setting, slot);
                        double minimum;
                        minimum = oscillatorMin[slot];
                        double maximum;
                        maximum = oscillatorMax[slot];
                        if (maximum == double.MinValue)
                        {
                            minimum = -1.0;
                            maximum = 1.0;
                        }

                        oscillatorScale[0] = maximum;
                        oscillatorScale[1] = (maximum + minimum) / 2;
                        oscillatorScale[2] = minimum;
                    }

                    // The scale top sits one gap below the pane's top and the scale bottom at the
                    // pane's bottom; the gap is 5% of the pane height and at least 2 pixels.
                    int oscillatorGap = Math.Max(2, ((int)((canvas.SeriesHeightList[slot]) * 0.05)));
                    oscillatorMargins[slot] = oscillatorGap;
                    oscillatorMaps[slot] = LinearFunction.FromPoints2(oscillatorScale[0], (top + oscillatorGap), oscillatorScale[2], (top + canvas.SeriesHeightList[slot]));
                }

                top += canvas.SeriesHeightList[slot];
            }

        }

        /// <summary>
        /// Picks a percent step from the range's ratio to baseline (under 1% gives 0.2%, under 5%
        /// gives 1%, under 10% gives 2%, otherwise 5%), with a floor of 1. It writes priceStep and
        /// stepLabel and returns the range rounded up to whole steps. Example: baseline 1000 and
        /// range 33 give ratio 0.033, step 10, result 40. UpdateScales calls it only when baseline
        /// is above zero.
        /// </summary>
        private double ComputePercentStep(double range)
        {
            double ratio = (range / baseline);
            if (ratio < 0.01)
            {
                priceStep = baseline * 0.002;
                stepLabel = "0.2%";
            }

            else if (ratio < 0.05)
            {
                priceStep = baseline * 0.01;
                stepLabel = "1%";
            }

            else if (ratio < 0.1)
            {
                priceStep = baseline * 0.02;
                stepLabel = "2%";
            }

            else
            {
                priceStep = baseline * 0.05;
                stepLabel = "5%";
            }

            if (priceStep < 1.0)
            {
                priceStep = 1.0;
                stepLabel = "\\1";
            }

            double result = (double)Math.Ceiling(range / priceStep) * priceStep;
            return result;
        }

        /// <summary>
        /// From the top: price area, then a volume pane TopMargin high, then oscillator panes
        /// totalling TotalSeriesHeight, ending at MaxY. Example: MaxY 600, TotalSeriesHeight 160,
        /// TopMargin 80 give price 0 to 360, volume 360 to 440, and oscillators 440 to 600.
        /// </summary>
        private int PriceAreaHeight()
        {
            return canvas.MaxY - canvas.TotalSeriesHeight - canvas.TopMargin;
        }

        private int VolumeAreaBottom()
        {
            return (canvas.MaxY - canvas.TotalSeriesHeight);
        }

        /// <summary>
        /// True when the indicator is in any enabled slot's list.
        /// </summary>
        private bool IsOscillatorIndicator(Indicator indicator)
        {
            for (int slot = 0; slot < 2; slot++)
            {
                OscillatorSetting setting = style.Oscillators[slot];
                if (setting.Enabled)
                {
                    IndicatorList list = setting.Indicator;
                    if (list.Contains(indicator))
                    {
                        return true;
                    }

                }

            }

            return false;
        }

        /// <summary>
        /// After a reset (maxHigh still the sentinel) it scans from scrollPosition up to Offset
        /// inclusive or the visible end, whichever is first. Otherwise it folds in only the bar at
        /// Offset. Bars with NaN volume are ignored in both modes.
        /// </summary>
        private void UpdatePriceRange(int end)
        {
            BarRecord bar;
            int last;
            int index;
            if (maxHigh == double.MinValue)
            {
                for (last = Math.Min(dataSet.Offset + 1, end), index = scrollPosition; index < last; index++)
                {
                    bar = dataSet.GetOrCreateLevel(index);
                    if (bar != null)
                    {
                        if (!(double.IsNaN(bar.Volume)))
                        {
                            if (bar.High > maxHigh)
                            {
                                maxHigh = bar.High;
                            }

                            if (bar.Low < minLow)
                            {
                                minLow = bar.Low;
                            }

                            if (bar.Volume > maxVolume)
                            {
                                maxVolume = bar.Volume;
                            }

                        }

                    }

                }

            }

            else
            {
                // With no current bar the extremes stay as they are.
                if (dataSet.Offset < 0)
                {
                    return;
                }

                BarRecord latest;
                latest = dataSet.GetOrCreateLevel(dataSet.Offset);
                if (latest != null)
                {
                    if (!(double.IsNaN(latest.Volume)))
                    {
                        if (latest.High > maxHigh)
                        {
                            maxHigh = latest.High;
                        }

                        if (latest.Low < minLow)
                        {
                            minLow = latest.Low;
                        }

                        if (latest.Volume > maxVolume)
                        {
                            maxVolume = latest.Volume;
                        }

                    }

                }

            }

        }

        /// <summary>
        /// Same two modes as UpdatePriceRange for one slot, across all of its indicators; NaN
        /// values are ignored.
        /// </summary>
        private void UpdateOscillatorRange(int end, OscillatorSetting setting, int slot)
        {
            BarRecord bar;
            int last, index;
            double value;
            if (oscillatorMax[slot] == double.MinValue)
            {
                for (last = Math.Min(dataSet.Offset + 1, end), index = scrollPosition; index < last; index++)
                {
                    bar = dataSet.GetOrCreateLevel(index);
                    if (bar != null)
                    {
                        foreach (Indicator indicator in setting.Indicator)
                        {
                            value = bar.GetIndicatorValue(indicator);
                            if (!(double.IsNaN(value)))
                            {
                                if (value > oscillatorMax[slot])
                                {
                                    oscillatorMax[slot] = value;
                                }

                                if (value < oscillatorMin[slot])
                                {
                                    oscillatorMin[slot] = value;
                                }

                            }

                        }

                    }

                }

            }

            else
            {
                if (dataSet.Offset < 0)
                {
                    return;
                }

                double latestValue;
                {
                    BarRecord latest;
                    latest = dataSet.GetOrCreateLevel(dataSet.Offset);
                    if (latest != null)
                    {
                        foreach (Indicator indicator in setting.Indicator)
                        {
                            latestValue = latest.GetIndicatorValue(indicator);
                            if (!(double.IsNaN(latestValue)))
                            {
                                if (latestValue > oscillatorMax[slot])
                                {
                                    oscillatorMax[slot] = latestValue;
                                }

                                if (latestValue < oscillatorMin[slot])
                                {
                                    oscillatorMin[slot] = latestValue;
                                }

                            }

                        }

                    }
                }

            }

        }

        /// <summary>
        /// Free lines of every panel in bar-time and price space, saved and loaded with the
        /// settings ("free-lines").
        /// </summary>
        public static FreeLineList FreeLines = new FreeLineList();

        /// <summary>
        /// Keeps the pixel line and stores its data under the instrument and Layout.Daily,
        /// converted through the current scroll position and price map.
        /// </summary>
        public void AddAnnotation(ConnectorLine line)
        {
            annotations.Add(line);
            FreeLines.Add(instrument, Layout.Daily, line.ToSegmentData(dataSet, scrollPosition, priceMap));
        }

        /// <summary>
        /// Clears both the on-screen list and the instrument's row in FreeLines.
        /// </summary>
        public void ClearAnnotations()
        {
            annotations.Clear();
            FreeLines.RemoveRow(instrument);
        }

        /// <summary>
        /// Keeps annotations whose Style is 0 and removes the rest from FreeLines by Id; returns
        /// true when any were removed.
        /// </summary>
        public bool RemoveHiddenAnnotations()
        {
            ArrayList kept = new ArrayList();
            bool removed = false;
            foreach (ConnectorLine annotation in annotations)
            {
                if ((int)(annotation.Style) == 0)
                {
                    kept.Add(annotation);
                }

                else
                {
                    removed = true;
                    FreeLines.RemoveById(annotation.Id);
                }

            }

            annotations = kept;
            return removed;
        }

        /// <summary>
        /// Snaps a y pixel to the nearest tick price by going pixel to price, rounding, then back
        /// to pixel; before a scale or instrument exists it returns the input. Math.Round sends
        /// halves to the even tick. Example: tick 5 and price 1007.6 give 202 ticks, 1010.
        /// </summary>
        public int SnapPixel(int pixel)
        {
            if (priceMap == null || instrument == null)
            {
                return pixel;
            }

            double value = priceMap.XFromValue(pixel);
            double tick = ClockHelper.GetTickSize(value);
            return (int)(priceMap.ValueAt(tick * Math.Round(value / tick)));
        }

        /// <summary>
        /// Same snapping starting from a price; needs priceMap to exist.
        /// </summary>
        public int SnapValue(double value)
        {
            double tick = ClockHelper.GetTickSize(value);
            return (int)(priceMap.ValueAt(tick * Math.Round(value / tick)));
        }

        /// <summary>
        /// Characters up to 255 count one unit and others two, times RightMargin. Example: "ab"
        /// plus one character above 255 gives 4 units.
        /// </summary>
        private int MeasureTextWidth(string text)
        {
            int units = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c <= 255)
                {
                    units++;
                }

                else
                {
                    units += 2;
                }

            }

            return units * (canvas.RightMargin);
        }
    }
}
