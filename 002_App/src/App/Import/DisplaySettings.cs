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
    }

}
