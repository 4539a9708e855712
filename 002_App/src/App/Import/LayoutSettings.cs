namespace App.Import
{
    /// <summary>
    /// システム規約情報データクラス
    /// </summary>
    class LayoutSettings : ReplayComponent
    {
        public int Rows;

        public int Columns;
    }
}
