/*
 * Sets up a two-session exchange schedule: open and close times, six phase names, and the total
 * trading minutes, which the constructor sums from the sessions.
 */
namespace App.Data {
    using System;

    /// <summary>
    /// 東証の立会時間 (前場 9:00–11:00、後場 12:30–15:00。日付表の年代の時間)。寄付きは場の始まりと同じ時刻。
    /// </summary>
    internal class MarketSchedule : TimeSlotScheduler {
        public MarketSchedule() {
            this.SessionCount = 2;
            this.SessionOpens = new DateTime[] { new DateTime(2000, 1, 1, 9, 0, 0), new DateTime(2000, 1, 1, 12, 30, 0) };
            // Each break start equals its session's open time.
            this.BreakStarts = new DateTime[] { this.SessionOpens[0], this.SessionOpens[1] };
            this.SessionCloses = new DateTime[] { new DateTime(2000, 1, 1, 11, 0, 0), new DateTime(2000, 1, 1, 15, 0, 0) };
            this.PhaseNames = new string[] { " 前場寄り前", " 前場寄付き", " 前場", " 後場寄り前", " 後場寄付き", " 後場" };
            this.ScheduleName = "東証";
            for (int i = 0; i < this.SessionCount; i++) {
                // Adds 120 + 150 = 270 minutes for the two sessions.
                this.totalMinutes += (int)(this.SessionCloses[i] - this.SessionOpens[i]).TotalMinutes;
            }
        }
    }
}
