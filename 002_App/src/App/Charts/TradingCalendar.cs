/*
 * Decides whether a date is a trading day, meaning a weekday that is not in a fixed holiday table.
 * On that basis it lists recent trading days and counts them between two dates. Holidays are
 * listed only for the two years in the IsHoliday switch, so any other year counts only weekends.
 * Both walking methods step one day at a time and call IsBusinessDay for each day.
 */
using System;

namespace App.Charts
{
    class TradingCalendar
    {
        /// <summary>
        /// Only its time of day differs from DateTime.MinValue.
        /// </summary>
        public static DateTime DefaultTime = new DateTime(1, 1, 1, 15, 10, 0);

        internal enum Holiday
        {
            Index0,
            Index1,
            Index2,
            Index3,
            Index4,
            Index5,
            Index6,
            Index7,
            Index8,
            Index9,
            Index10,
            Index11,
            Index12,
            Index13,
            Index14,
            Index15,
            Index16,
            Index17,
            Index18
        }

        public static bool IsBusinessDay(DateTime date)
        {
            // Sunday == 0
            if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
            {
                return false;
            }

            int month = date.Month;
            int day = date.Day;
            int year = date.Year;
            bool isHoliday = IsHoliday(year, month, day, false);

            if (isHoliday)
            {
                return false;
            }

            return true;
        }

        public static bool IsHoliday(int year, int month, int day, bool option)
        {
            // A year or month with no case reaches a return false, so it has no holidays.
            switch (year)
            {
                case 2006:
                    switch (month)
                    {
                        case 1: return day == 1 ||
                                       day == 2 ||
                                       day == 3 ||
                                       day == 9;

                        case 2: return day == 11;

                        case 3: return day == 21;

                        case 4: return day == 29;

                        // Day ranges are inclusive, so 3, 4 and 5 all match.
                        case 5: return day >= 3 &&
                                       day <= 5;

                        case 7: return day == 17;

                        case 9: return day == 18 ||
                                       day == 23;

                        case 10: return day == 9;

                        case 11: return day == 3 ||
                                        day == 23;

                        case 12: return day == 23 ||
                                        day == 31;
                    }
                    return false;
                case 2007:
                    switch (month)
                    {
                        case 1: return day == 1 ||
                                       day == 2 ||
                                       day == 3 ||
                                       day == 8;

                        case 2: return day == 11 ||
                                        day == 12;

                        case 3: return day == 21;

                        case 4: return day == 29 ||
                                        day == 30;

                        case 5: return day >= 3 &&
                                       day <= 5;

                        case 7: return day == 16;

                        case 9: return day == 17 ||
                                       day == 23 ||
                                       day == 24;

                        case 10: return day == 8;

                        case 11: return day == 3 ||
                                        day == 23;

                        case 12: return day == 23 ||
                                        day == 24 ||
                                        day == 31;
                    }
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Returns count trading days before today, newest first and each at midnight, or null when
        /// count is below 1. Because found starts at -1, the first trading day reached is skipped:
        /// today, or the latest trading day when today is not one. On a Wednesday with no holidays,
        /// count 2 gives Tuesday and Monday.
        /// </summary>
        public static DateTime[] GetLastBusinessDays(int count)
        {
            if (count < 1)
            {
                return null;
            }

            DateTime[] days = new DateTime[count];
            int found = -1;

            DateTime date = DateTime.Now;
            // Moves to the day's last second; only the date parts are used afterwards.
            date = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);

            while (found < count)
            {
                if (IsBusinessDay(date))
                {
                    if (found > -1)
                    {
                        days[found] = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                    }

                    found++;
                }

                date = date.AddDays(-1);
            }

            return days;
        }

        /// <summary>
        /// Counts trading days from first to last, both included, after dropping the time of day,
        /// and returns -1 when last is before first. Monday to Friday of one week with no holidays
        /// gives 5.
        /// </summary>
        public static int CountBusinessDays(DateTime last, DateTime first)
        {
            int count = 0;

            last = new DateTime(last.Year, last.Month, last.Day, 0, 0, 0);
            DateTime start = new DateTime(first.Year, first.Month, first.Day, 0, 0, 0);

            TimeSpan span = last - start;

            if (span.Ticks < 0)
            {
                return -1;
            }

            // The loop walks back from last until it passes start, so both end days are tested.
            while (span.Ticks >= 0)
            {
                if (IsBusinessDay(last))
                {
                    count++;
                }

                last = last.AddDays(-1);
                span = last - start;
            }

            return count;
        }
    }
}
