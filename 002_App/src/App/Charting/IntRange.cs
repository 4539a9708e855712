/*
 * Plain pair of int bounds; nothing keeps Low at or below High.
 */
namespace App.Charting
{
    class IntRange
    {
        public int Low;
        public int High;
    }
}
