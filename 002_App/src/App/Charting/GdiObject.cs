/*
 * Abstract owner of a GDI handle and its colour. Subclasses create handles in CreateGdiObjects,
 * and Dispose deletes the handle once and leaves it zero.
 */
using System;
using System.Drawing;
using App.Charts;

namespace App.Charting
{
    abstract class GdiObject : IDisposable
    {
        protected Color color;
        protected IntPtr handle;

        public IntPtr Handle
        {
            get { return this.handle; }
        }

        public Color Color
        {
            get { return this.color; }
        }

        public virtual void Dispose()
        {
            if (this.handle != IntPtr.Zero)
            {
                NativeDrawing.DeleteObject(this.handle);
            }
            this.handle = IntPtr.Zero;
        }

        protected abstract void CreateGdiObjects();
    }
}
