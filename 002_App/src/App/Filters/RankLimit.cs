/*
 * Stores one integer limit given at construction; nothing else reads it.
 */
namespace App.Filters
{
    internal class RankLimit
    {
        int limit;

        /// <summary>
        /// 初期化
        /// </summary>
        public RankLimit (int limit)
        {
            this.limit = limit;
        }
    }
}
