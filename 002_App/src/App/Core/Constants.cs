/*
 * Shared numeric settings plus two computed values: the board reader's eky index and the tick
 * length of one minute.
 */
using System;

namespace App.Core
{
    class Constants
    {
        public const int MinimumGap = 3;
        public const int ArrowSize = 5;
        public const int HitTolerance = 10;
        public const int LargeStep = 30;

        public static int CurrentIndex
        {
            get { return App.Charts.AppContext.BoardReader.eky; }
        }

        public static char[] LetterCodes = new char[] { 'R', 'S', 'S' };

        public static long OneMinuteTicks
        {
            get
            {
                // ticks representing next single minute:
                DateTime now = DateTime.Now;
                // Yields one minute of ticks, 600,000,000 at 100 ns each, because AddMinutes adds
                // exactly sixty seconds.
                return (now.AddMinutes(1) - now).Ticks;
            }
        }
    }
}
