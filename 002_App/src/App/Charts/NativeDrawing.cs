using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Charts
{
    /// <summary>
    /// GDI-style drawing on the hdc that Graphics.GetHdc() hands out. gdi32 is not there under
    /// Mono, so pens, brushes and fonts are managed objects kept in a handle table, each hdc keeps
    /// its selected objects, colours and current position, and every call draws through
    /// Graphics.FromHdc(hdc) on the surface behind that hdc. Colours are COLORREF (0x00BBGGRR).
    /// </summary>
    static class NativeDrawing
    {
        public const int PS_SOLID = 0;
        public const int PS_DASH = 1;
        public const int PS_DOT = 2;

        public struct NativePoint
        {
            public int X;
            public int Y;
        }

        /// <summary>RECT: right and bottom are outside the rectangle.</summary>
        public struct DrawTextParams
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        class DcState
        {
            public Pen Pen = new Pen(Color.Black);
            public Brush Brush = Brushes.White;
            public Font Font = SystemFonts.DefaultFont;
            public IntPtr PenHandle, BrushHandle, FontHandle;
            public Point Position;
            public uint TextColor = 0x000000;
            public uint BkColor = 0xFFFFFF;
        }

        static readonly object sync = new object();
        static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        static readonly Dictionary<IntPtr, DcState> states = new Dictionary<IntPtr, DcState>();
        static long nextHandle = 0x1000;

        public static Color ToColor(uint colorref)
        {
            return Color.FromArgb((int)(colorref & 0xFF), (int)((colorref >> 8) & 0xFF), (int)((colorref >> 16) & 0xFF));
        }

        public static uint ToColorRef(Color color)
        {
            return (uint)(color.R | (color.G << 8) | (color.B << 16));
        }

        static IntPtr Add(object item)
        {
            lock (sync)
            {
                IntPtr handle = new IntPtr(nextHandle++);
                objects[handle] = item;
                return handle;
            }
        }

        static DcState State(IntPtr hdc)
        {
            lock (sync)
            {
                DcState state;
                if (!states.TryGetValue(hdc, out state))
                {
                    state = new DcState();
                    states[hdc] = state;
                }
                return state;
            }
        }

        [DllImport("gdiplus.dll")]
        static extern int GdipGetFontSize(IntPtr font, out float size);
        [DllImport("gdiplus.dll")]
        static extern int GdipGetFontStyle(IntPtr font, out int style);
        [DllImport("gdiplus.dll")]
        static extern int GdipGetFamily(IntPtr font, out IntPtr family);
        [DllImport("gdiplus.dll", CharSet = CharSet.Unicode)]
        static extern int GdipGetFamilyName(IntPtr family, StringBuilder name, int language);

        /// <summary>
        /// Under Mono, Font.ToHfont returns the GDI+ font itself and Font.FromHfont fails, so the
        /// font is rebuilt from its family, size and style.
        /// </summary>
        static Font FontFromHandle(IntPtr handle)
        {
            try
            {
                return Font.FromHfont(handle);
            }
            catch (Exception)
            {
                float size;
                int style;
                IntPtr family;
                StringBuilder name = new StringBuilder(32);
                GdipGetFontSize(handle, out size);
                GdipGetFontStyle(handle, out style);
                GdipGetFamily(handle, out family);
                GdipGetFamilyName(family, name, 0);
                return new Font(name.ToString(), size, (FontStyle)style);
            }
        }

        public static IntPtr CreateSolidBrush(uint colorref)
        {
            return Add(new SolidBrush(ToColor(colorref)));
        }

        public static IntPtr CreatePen(int style, int width, uint colorref)
        {
            Pen pen = new Pen(ToColor(colorref), Math.Max(width, 1));
            if (style == PS_DASH)
            {
                pen.DashStyle = DashStyle.Dash;
            }
            else if (style == PS_DOT)
            {
                pen.DashStyle = DashStyle.Dot;
            }
            return Add(pen);
        }

        public static bool DeleteObject(IntPtr handle)
        {
            lock (sync)
            {
                object item;
                if (!objects.TryGetValue(handle, out item))
                {
                    return false;
                }
                objects.Remove(handle);
                ((IDisposable)item).Dispose();
                return true;
            }
        }

        /// <summary>
        /// Selects a pen, a brush or a font (an HFONT from Font.ToHfont) and returns the handle
        /// of the same kind that was selected before.
        /// </summary>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr handle)
        {
            DcState state = State(hdc);
            object item;
            lock (sync)
            {
                // A font handle is read again on every selection: the font behind it can be
                // released and its handle reused for another font.
                if (!objects.TryGetValue(handle, out item))
                {
                    item = FontFromHandle(handle);
                }
            }
            IntPtr previous;
            if (item is Pen)
            {
                previous = state.PenHandle;
                state.Pen = (Pen)item;
                state.PenHandle = handle;
            }
            else if (item is Brush)
            {
                previous = state.BrushHandle;
                state.Brush = (Brush)item;
                state.BrushHandle = handle;
            }
            else
            {
                previous = state.FontHandle;
                state.Font = (Font)item;
                state.FontHandle = handle;
            }
            return previous;
        }

        public static uint SetBkColor(IntPtr hdc, uint colorref)
        {
            DcState state = State(hdc);
            uint previous = state.BkColor;
            state.BkColor = colorref;
            return previous;
        }

        public static uint SetTextColor(IntPtr hdc, uint colorref)
        {
            DcState state = State(hdc);
            uint previous = state.TextColor;
            state.TextColor = colorref;
            return previous;
        }

        public static bool MoveToEx(IntPtr hdc, int x, int y, out NativePoint previous)
        {
            DcState state = State(hdc);
            previous.X = state.Position.X;
            previous.Y = state.Position.Y;
            state.Position = new Point(x, y);
            return true;
        }

        /// <summary>Draws from the current position to (x, y), which becomes the current position.</summary>
        public static bool LineTo(IntPtr hdc, int x, int y)
        {
            DcState state = State(hdc);
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                graphics.DrawLine(state.Pen, state.Position.X, state.Position.Y, x, y);
            }
            state.Position = new Point(x, y);
            return true;
        }

        public static int FillRect(IntPtr hdc, ref DrawTextParams rect, IntPtr brush)
        {
            Brush fill;
            lock (sync)
            {
                fill = (Brush)objects[brush];
            }
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                graphics.FillRectangle(fill, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            }
            return 1;
        }

        public static uint SetPixel(IntPtr hdc, int x, int y, uint colorref)
        {
            using (Graphics graphics = Graphics.FromHdc(hdc))
            using (SolidBrush brush = new SolidBrush(ToColor(colorref)))
            {
                graphics.FillRectangle(brush, x, y, 1, 1);
            }
            return colorref;
        }

        /// <summary>
        /// Draws the text at the rectangle's top left with the selected font in the text colour,
        /// on the background colour, clipped to the rectangle. Returns the text height.
        /// </summary>
        public static int DrawText(IntPtr hdc, string text, int length, ref DrawTextParams rect, uint format)
        {
            DcState state = State(hdc);
            string shown = text.Substring(0, Math.Min(length, text.Length));
            using (Graphics graphics = Graphics.FromHdc(hdc))
            using (SolidBrush back = new SolidBrush(ToColor(state.BkColor)))
            using (SolidBrush fore = new SolidBrush(ToColor(state.TextColor)))
            {
                Rectangle bounds = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
                SizeF size = graphics.MeasureString(shown, state.Font, PointF.Empty, StringFormat.GenericTypographic);
                graphics.SetClip(bounds);
                graphics.FillRectangle(back, rect.Left, rect.Top, (float)Math.Ceiling(size.Width), (float)Math.Ceiling(size.Height));
                graphics.DrawString(shown, state.Font, fore, rect.Left, rect.Top, StringFormat.GenericTypographic);
                return (int)Math.Ceiling(size.Height);
            }
        }
    }
}
