using System;
using System.Drawing;
using App.Charts;

namespace App.Charting
{
    /// <summary>
    /// A one-pixel pen of one colour: Line3 solid, Line4 dashed, Line5 dotted. ColorRef is the
    /// colour as a COLORREF.
    /// </summary>
    class LineStyle : GdiObject
    {
        public enum LineMode { Line3, Line4, Line5 }

        LineMode mode;
        public uint ColorRef;

        public LineStyle(Color color, LineMode mode)
        {
            this.color = color;
            this.mode = mode;
            this.CreateGdiObjects();
        }

        protected override void CreateGdiObjects()
        {
            this.ColorRef = NativeDrawing.ToColorRef(this.color);
            int style = this.mode == LineMode.Line4 ? NativeDrawing.PS_DASH : this.mode == LineMode.Line5 ? NativeDrawing.PS_DOT : NativeDrawing.PS_SOLID;
            this.handle = NativeDrawing.CreatePen(style, 1, this.ColorRef);
        }
    }
}
