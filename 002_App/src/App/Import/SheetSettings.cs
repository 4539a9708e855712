/*
 * Reads five integer cells from row 1 of a 1-based cell array into the enabled flag, Width,
 * Height, and the minimum and maximum width.
 */
using System;

namespace App.Import
{
    /// <summary>
    /// 形成規約情報データクラス
    /// </summary>
    class SheetSettings : ReplayComponent
    {
        public int MinWidth;

        public int MaxWidth;


        public bool TryLoad(object[,] cells)
        {
            int i = 0;
            string text = "";

            // A null cell or non-integer text throws into the catch and returns false. Fields read
            // before the failure keep their new values, and IsEnabled is only ever set to true
            // here.
            try
            {
                text = cells[1, 1].ToString().Trim();
                i = System.Convert.ToInt32(text);

                if (i > 0)
                    this.IsEnabled = true;

                text = cells[1, 2].ToString().Trim();
                this.Width = System.Convert.ToInt32(text);

                text = cells[1, 3].ToString().Trim();
                this.Height = System.Convert.ToInt32(text);

                text = cells[1, 4].ToString().Trim();
                this.MinWidth = System.Convert.ToInt32(text);

                text = cells[1, 5].ToString().Trim();
                this.MaxWidth = System.Convert.ToInt32(text);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }

}
