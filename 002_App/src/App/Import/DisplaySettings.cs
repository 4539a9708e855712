namespace App.Import
{
    /// <summary>
    /// 概要規約情報データクラスです。
    /// </summary>
    class DisplaySettings : ReplayComponent
    {

        public bool Enabled;

        public int Count;
        public int StartRow;

        public int EndRow;

        public int StartColumn;

        public int EndColumn;

        /// <summary>
        /// Reads the best bid/ask block from row 1, columns 1 through 9, of a 1-based cell array
        /// (Config B41:J41), in field order: shown, row and column offset, count columns, levels,
        /// then the four column offsets. As SheetSettings.TryLoad, any empty or non-integer cell
        /// returns false.
        /// </summary>
        public bool TryLoad(object[,] cells)
        {
            try
            {
                if (System.Convert.ToInt32(cells[1, 1].ToString().Trim()) > 0)
                    this.IsEnabled = true;
                this.Width = System.Convert.ToInt32(cells[1, 2].ToString().Trim());
                this.Height = System.Convert.ToInt32(cells[1, 3].ToString().Trim());
                this.Enabled = System.Convert.ToInt32(cells[1, 4].ToString().Trim()) > 0;
                this.Count = System.Convert.ToInt32(cells[1, 5].ToString().Trim());
                this.StartRow = System.Convert.ToInt32(cells[1, 6].ToString().Trim());
                this.EndRow = System.Convert.ToInt32(cells[1, 7].ToString().Trim());
                this.StartColumn = System.Convert.ToInt32(cells[1, 8].ToString().Trim());
                this.EndColumn = System.Convert.ToInt32(cells[1, 9].ToString().Trim());
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }

}
