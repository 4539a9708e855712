/*
 * Represents a chart trend line as two screen points, converts it to and from the stored FreeLine
 * form, draws it with native GDI calls and measures how far a point lies from it. The index-based
 * constructor turns bar indices and values into pixels, and ToSegmentData turns pixels back using
 * the same bar-centre mapping. Drawing and bounding rely on BorderIntersections, which extends the
 * segment to the edges of the visible rectangle. They also rely on ClipToBorder, which picks the
 * two edge points in drawing order.
 */
using System;
using System.Drawing;
using System.Collections;
using App.Charts;
using App.Core;
using App.Data;

namespace App.Charting
{
    class ConnectorLine
    {
        private Point startPoint;
        private Point endPoint;
        /// <summary>
        /// Stays -1 until ToSegmentData assigns a fresh FreeLine id, so a line built from a single
        /// point counts as not yet stored.
        /// </summary>
        private int id;
        private EndStyle style;
        private ChartCanvas chart;

        /// <summary>
        /// Starts as a zero-length line at the given point; EndPoint is then moved through its
        /// setter.
        /// </summary>
        public ConnectorLine(Point start, ChartCanvas chart)
        {
            this.startPoint = start;
            this.endPoint = start;
            this.id = -1;
            this.chart = chart;
        }

        // The constructor obtains the absolute position on the screen for this object, assuming the chart
        // is drawn at position 0. The chart painting function should offset the draw points appropriately.
        public ConnectorLine(IndicatorBase indicator, int firstIndex, FreeLine line, LinearMap map, ChartCanvas chart)
        {
            this.chart = chart;
            double barWidth = this.chart.CurrentLayout.BarWidth;
            // Each stored end keeps a bar time in stepSize or level; FindFloorIndex turns it into
            // an index into the indicator's bars.
            int startIndex = indicator.FindFloorIndex(line.stepSize);
            int endIndex = indicator.FindFloorIndex(line.level);

            // If either index is not positive, both points keep the default origin and only the id
            // is copied.
            if (startIndex > 0 && endIndex > 0)
            {
                // X is the centre of the bar counted from the first visible one: width 8, index
                // 104 and firstIndex 100 give 4*8 + 4 = 36; Y is the pixel the map gives for the
                // stored value.
                this.startPoint = new Point((int)((startIndex - firstIndex) * barWidth + barWidth / 2), (int)map.ValueAt(line.stepRate));
                this.endPoint = new Point((int)((endIndex - firstIndex) * barWidth + barWidth / 2), (int)map.ValueAt(line.amount));
            }

            this.id = line.Id;
        }

        public Point StartPoint
        {
            get { return this.startPoint; }
        }

        public Point EndPoint
        {
            get { return this.endPoint; }
            set { this.endPoint = value; }
        }

        public EndStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        public int Id
        {
            get { return this.id; }
        }

        public enum EndStyle
        {
            Normal,
            Highlighted
        }

        /// <summary>
        /// Returns the box of the line as extended to the edges of bounds, not of the segment
        /// alone: bounds 0,0,100,100 with points (10,10) and (20,20) give crossings (0,0) and
        /// (100,100), so the whole rectangle. A zero-length line has no direction, so it gets an
        /// empty box at its point instead.
        /// </summary>
        public Rectangle GetBounds(Rectangle bounds)
        {
            if (this.startPoint == this.endPoint)
            {
                return new Rectangle(this.startPoint, new Size(0, 0));
            }

            // find points where the trendline segment crosses the border of the rectangle:
            Point[] crossings = ClipToBorder(bounds, this.startPoint, this.endPoint);

            int left = Math.Min(crossings[0].X, crossings[1].X);
            int top = Math.Min(crossings[0].Y, crossings[1].Y);
            int width = Math.Abs(crossings[0].X - crossings[1].X);
            int height = Math.Abs(crossings[0].Y - crossings[1].Y);

            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Each axis is tested on its own, so 11 pixels of horizontal movement counts as away even
        /// with no vertical movement.
        /// </summary>
        public bool IsAwayFromStart(Point point)
        {
            return Math.Abs(this.startPoint.X - point.X) > 10 || Math.Abs(this.startPoint.Y - point.Y) > 10;
        }

        /// <summary>
        /// Draws the segment itself with the solid pen and its extensions to the edges of bounds
        /// with the dashed pen, or with the solid pen when Style is Highlighted.
        /// </summary>
        public void Draw(Rectangle bounds, IntPtr hdc)
        {
            NativeDrawing.NativePoint previous = new NativeDrawing.NativePoint();
            NativeDrawing.SelectObject(hdc, ((GdiObject)SettingsWriter.MainConfig.FLineSolidStyle).Handle);

            Point start = this.startPoint;
            Point end = this.endPoint;

            // With both ends outside, only the extended line can show: of four X-sorted crossings
            // the middle two lie on the rectangle's edge, and an axis-parallel line yields just
            // its two edge points.
            if (!bounds.Contains(start) && !bounds.Contains(end))
            {
                ArrayList crossings = BorderIntersections(bounds, start, end);

                NativeDrawing.SelectObject(hdc, this.style == EndStyle.Normal ? ((GdiObject)SettingsWriter.MainConfig.FLineDashStyle).Handle : ((GdiObject)SettingsWriter.MainConfig.FLineSolidStyle).Handle);
                NativeDrawing.MoveToEx(hdc, ((Point)crossings[1]).X, ((Point)crossings[1]).Y, out previous);
                // Index 2 exists only when BorderIntersections returned four points; a vertical or
                // horizontal line gives two.
                NativeDrawing.LineTo(hdc, ((Point)crossings[crossings.Count == 2 ? 0 : 2]).X, ((Point)crossings[crossings.Count == 2 ? 0 : 2]).Y);
            }
            else
            {
                // ClipToBorder(a, b)[0] is the edge point reached going from a toward b, so
                // passing end first moves an outside start onto the edge on its own side.
                if (!bounds.Contains(start))
                {
                    start = ClipToBorder(bounds, end, start)[0];
                }

                if (!bounds.Contains(end))
                {
                    end = ClipToBorder(bounds, start, end)[0];
                }

                NativeDrawing.MoveToEx(hdc, start.X, start.Y, out previous);
                NativeDrawing.LineTo(hdc, end.X, end.Y);

                // Here [0] is the edge beyond end and [1] the edge behind start, so the two
                // strokes below run outward from each end.
                Point[] borderPoints = ClipToBorder(bounds, start, end);

                NativeDrawing.SelectObject(hdc, this.style == EndStyle.Normal ? ((GdiObject)SettingsWriter.MainConfig.FLineDashStyle).Handle : ((GdiObject)SettingsWriter.MainConfig.FLineSolidStyle).Handle);

                NativeDrawing.MoveToEx(hdc, end.X, end.Y, out previous);
                NativeDrawing.LineTo(hdc, borderPoints[0].X, borderPoints[0].Y);

                NativeDrawing.MoveToEx(hdc, start.X, start.Y, out previous);
                NativeDrawing.LineTo(hdc, borderPoints[1].X, borderPoints[1].Y);
            }
        }

        /// <summary>
        /// Sorts crossings left to right by X alone, so points with equal X have no set order.
        /// </summary>
        private class PointXComparer : IComparer
        {
            public int Compare(System.Object first, System.Object second)
            {
                Point point = (Point)first;
                return point.X - ((Point)second).X;
            }
        }

        /// <summary>
        /// Gives two edge points of the infinite line through from and to: [0] in the direction of
        /// to, [1] behind from. When the line crosses the rectangle, the middle two X-sorted
        /// crossings are the ones on its edge, so those are taken and ordered by the direction of
        /// travel.
        /// </summary>
        private static Point[] ClipToBorder(Rectangle bounds, Point from, Point to)
        {
            Point[] result = new Point[2];

            ArrayList crossings = BorderIntersections(bounds, from, to);

            if (crossings.Count == 2)
            {
                return (Point[])crossings.ToArray(typeof(Point));
            }

            // a line entirely enclosed in the size of the rectangle can cross the lines through
            // top&bottom, or left&right.  Either way we should have 4 points to draw from instead of 2:
            result[0] = from.X > to.X ? (Point)crossings[1] : (Point)crossings[2];
            result[1] = from.X > to.X ? (Point)crossings[2] : (Point)crossings[1];

            return result;
        }

        /// <summary>
        /// Vertical and horizontal lines are handled first, since FromPoints2 would divide by a
        /// zero X difference and XFromValue by a zero slope. Otherwise the line is met with all
        /// four side lines, extended past the rectangle, giving four points sorted by X.
        /// </summary>
        private static ArrayList BorderIntersections(Rectangle bounds, Point from, Point to)
        {
            ArrayList points = new ArrayList();

            if (from.X == to.X)
            {
                // Bottom is the larger screen Y, so the first point is the edge toward to: a line
                // going down puts Bottom first.
                points.Add(new Point(from.X, from.Y < to.Y ? bounds.Bottom : bounds.Top));
                points.Add(new Point(from.X, from.Y > to.Y ? bounds.Bottom : bounds.Top));

                return points;
            }

            if (from.Y == to.Y)
            {
                points.Add(new Point(from.X < to.X ? bounds.Right : bounds.Left, from.Y));
                points.Add(new Point(from.X > to.X ? bounds.Right : bounds.Left, from.Y));

                return points;
            }

            LinearFunction function = LinearFunction.FromPoints2(from.X, from.Y, to.X, to.Y);

            points.Add(new Point(bounds.Left, (int)function.ValueAt(bounds.Left)));
            points.Add(new Point(bounds.Right, (int)function.ValueAt(bounds.Right)));
            points.Add(new Point((int)function.XFromValue(bounds.Top), bounds.Top));
            points.Add(new Point((int)function.XFromValue(bounds.Bottom), bounds.Bottom));

            points.Sort(new PointXComparer());

            return points;
        }

        // Assumes everything beyond the chart's maximum/minimum should be beyond the highest/lowest index:
        public FreeLine ToSegmentData(IndicatorBase indicator, int firstIndex, LinearMap map)
        {
            // Each pixel X becomes a bar index by flooring X / BarWidth, undoing the constructor's
            // bar-centre mapping: X 36 with width 8 lands 4 bars after firstIndex.
            FreeLine line = new FreeLine();
            int startIndex = firstIndex + (int)Math.Floor(this.startPoint.X / this.chart.CurrentLayout.BarWidth);
            int endIndex = firstIndex + (int)Math.Floor(this.endPoint.X / this.chart.CurrentLayout.BarWidth);
            // The line is built in (index, pixel Y) space so that an end past the data can be
            // moved to the first or last bar while keeping its slope.
            LinearFunction function = LinearFunction.FromPoints2(startIndex, this.startPoint.Y, endIndex, this.endPoint.Y);
            double startValue = this.startPoint.Y;
            // An end at or beyond NodeLimit is pulled back to the last bar and one below zero to
            // bar 0, and in both cases its Y is re-read from the line.
            if (startIndex >= indicator.NodeLimit)
            {
                startIndex = indicator.NodeLimit - 1;
                startValue = function.ValueAt(startIndex);
            }
            else if (startIndex < 0)
            {
                startIndex = 0;
                startValue = function.ValueAt(startIndex);
            }

            // GetOrCreateLevel supplies the bar time kept as the end position, and map.XFromValue
            // turns the pixel Y back into a chart value.
            line.stepSize = indicator.GetOrCreateLevel(startIndex).Time;
            line.stepRate = map.XFromValue(startValue);
            double endValue = this.endPoint.Y;
            if (endIndex >= indicator.NodeLimit)
            {
                endIndex = indicator.NodeLimit - 1;
                endValue = function.ValueAt(endIndex);
            }
            else if (endIndex < 0)
            {
                endIndex = 0;
                endValue = function.ValueAt(0);
            }

            line.level = indicator.GetOrCreateLevel(endIndex).Time;
            line.amount = map.XFromValue(endValue);

            // The first save takes the next FreeLine id and keeps it here, so later saves of the
            // same line reuse that id.
            if (this.id == -1)
            {
                line.Id = FreeLine.NextId++;
                this.id = line.Id;
            }
            else
            {
                line.Id = this.id;
            }

            return line;
        }

        /// <summary>
        /// Perpendicular distance to the infinite line rather than the segment, valid because the
        /// coefficients are normalised: start (0,0), end (10,0) and point (5,7) give 7.
        /// </summary>
        public double DistanceTo(Point point)
        {
            double[] coefficients = LineCoefficients();

            return Math.Abs(coefficients[0] * point.X + coefficients[1] * point.Y + coefficients[2]);
        }

        /// <summary>
        /// Builds a·x + b·y + c = 0 with a² + b² = 1: for screen slope m, a = -m/√(1+m²) and b =
        /// 1/√(1+m²), hence the negated slope; a vertical line becomes x - startX = 0.
        /// </summary>
        private double[] LineCoefficients()
        {
            double xFactor;
            double yFactor;

            if (this.startPoint.X == this.endPoint.X)
            {
                xFactor = 1d;
                yFactor = 0d;
            }
            else
            {
                double slope = -(double)(this.startPoint.Y - this.endPoint.Y) / (double)(this.startPoint.X - this.endPoint.X);

                yFactor = Math.Sqrt(1d / (1d + slope * slope));
                xFactor = yFactor * slope;
            }

            double offset = -(xFactor * this.startPoint.X + yFactor * this.startPoint.Y);

            return new double[3] { xFactor, yFactor, offset };
        }
    }
}
