/*
 * Holds three GDI objects in one colour, one each for regular, selected and highlighted drawing,
 * along with their widths. Dispose releases all of them. Changing the colour tears every handle
 * down and builds them again through CreateGdiObjects.
 */
using System;
using System.Drawing;
using App.Charts;

namespace App.Charting
{
    partial class GdiColorSet : GdiObject
    {
        private IntPtr regularHandle;
        private IntPtr selectedHandle;
        private IntPtr highlightHandle;
        private uint regularWidth;
        private uint selectedWidth;
        private uint highlightWidth;

        public GdiColorSet(Color color)
        {
            // The colour must be stored before CreateGdiObjects runs, because the handles are
            // built from it.
            this.color = color;
            this.CreateGdiObjects();
        }

        public IntPtr RegularHandle
        {
            get { return this.regularHandle; }
        }

        public IntPtr SelectedHandle
        {
            get { return this.selectedHandle; }
        }

        public IntPtr HighlightHandle
        {
            get { return this.highlightHandle; }
        }

        public uint RegularWidth
        {
            get { return this.regularWidth; }
        }

        public uint SelectedWidth
        {
            get { return this.selectedWidth; }
        }

        public uint HighlightWidth
        {
            get { return this.highlightWidth; }
        }

        public void SetColor(Color color)
        {
            // Dispose here only deletes and zeroes the handles, so the object stays usable and
            // CreateGdiObjects refills them with the new colour.
            Dispose();

            this.color = color;
            this.CreateGdiObjects();
        }

        /// <summary>
        /// Each handle is deleted only when non-zero and then zeroed, so a repeated call deletes
        /// nothing; base.Dispose frees the inherited handle the same way.
        /// </summary>
        public override void Dispose()
        {
            if (this.regularHandle != IntPtr.Zero)
            {
                NativeDrawing.DeleteObject(this.regularHandle);
            }
            this.regularHandle = IntPtr.Zero;

            if (this.selectedHandle != IntPtr.Zero)
            {
                NativeDrawing.DeleteObject(this.selectedHandle);
            }
            this.selectedHandle = IntPtr.Zero;

            if (this.highlightHandle != IntPtr.Zero)
            {
                NativeDrawing.DeleteObject(this.highlightHandle);
            }
            this.highlightHandle = IntPtr.Zero;

            base.Dispose();
        }
    }
}
