namespace App.Import
{
    /// <summary>
    /// システム規約情報データクラス
    /// </summary>
    class LayoutSettings : ReplayComponent
    {
        public int Rows;

        public int Columns;

        public bool IsPlaced;

        public int RowOffset;

        public int ColumnOffset;

        public int PWideRow;

        public int PIndentCol;

        /// <summary>
        /// Reads the panel layout from row 1, columns 1 through 8, of a 1-based cell array (Config
        /// B47:I47): shown, first row and column of the chart in a block, its last row and column,
        /// placed, rows and columns. As SheetSettings.TryLoad, any empty or non-integer cell
        /// returns false.
        /// </summary>
        public bool TryLoad(object[,] cells)
        {
            try
            {
                if (System.Convert.ToInt32(cells[1, 1].ToString().Trim()) > 0)
                    this.IsEnabled = true;
                this.RowOffset = System.Convert.ToInt32(cells[1, 2].ToString().Trim());
                this.ColumnOffset = System.Convert.ToInt32(cells[1, 3].ToString().Trim());
                this.PWideRow = System.Convert.ToInt32(cells[1, 4].ToString().Trim());
                this.PIndentCol = System.Convert.ToInt32(cells[1, 5].ToString().Trim());
                this.IsPlaced = System.Convert.ToInt32(cells[1, 6].ToString().Trim()) > 0;
                this.Rows = System.Convert.ToInt32(cells[1, 7].ToString().Trim());
                this.Columns = System.Convert.ToInt32(cells[1, 8].ToString().Trim());
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }
}
