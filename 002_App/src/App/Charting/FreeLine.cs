/*
 * Holds one free line's settings as public fields. The static NextId is shared by every instance,
 * and FreeLineList.Load takes each loaded line's Id from it.
 */
namespace App.Charting {
    using App.Charts;

    /// <summary>フリー罫線情報</summary>
    internal class FreeLine {
        /// <summary>識別番号</summary>
        public int Id;
        public int Row;
        public Layout frequency;
        public bool isLooped;
        public int stepSize;
        public double stepRate;
        public int level;
        public double amount;
        private static int nextId = 0;

        /// <summary>次に割り当てる識別番号</summary>
        public static int NextId {
            get
            {
                return nextId;
            }

            set
            {
                nextId = value;
            }
        }
    }
}
