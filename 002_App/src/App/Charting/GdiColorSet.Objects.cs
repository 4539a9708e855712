using System;
using System.Drawing;
using App.Charts;

namespace App.Charting
{
    /// <summary>
    /// The handles of one colour: Handle is the fill brush, elw the pen for bodies and bars too
    /// narrow to fill, elx the pen for wicks, ely (RegularWidth) the colour as a COLORREF.
    /// </summary>
    partial class GdiColorSet
    {
        public IntPtr elw
        {
            get { return this.regularHandle; }
        }

        public IntPtr elx
        {
            get { return this.selectedHandle; }
        }

        public uint ely
        {
            get { return this.regularWidth; }
        }

        protected override void CreateGdiObjects()
        {
            this.regularWidth = NativeDrawing.ToColorRef(this.color);
            this.handle = NativeDrawing.CreateSolidBrush(this.regularWidth);
            this.regularHandle = NativeDrawing.CreatePen(NativeDrawing.PS_SOLID, 1, this.regularWidth);
            this.selectedHandle = NativeDrawing.CreatePen(NativeDrawing.PS_SOLID, 1, this.regularWidth);
        }
    }
}
