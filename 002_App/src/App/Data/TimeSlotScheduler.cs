/*
 * Computes how many milliseconds to wait before the next update at a given time of day, stepping
 * through the trading sessions inherited from TradingSchedule. PhaseIndex records progress:
 * session * 3 while waiting for an open and session * 3 + 2 inside a session. The loop resumes
 * from PhaseIndex / 3, so earlier sessions are not revisited. The result is -1 when no remaining
 * session applies.
 */
namespace App.Data {
    using System;
    using App.Charts;

    /// <summary>取引時間に合わせて更新時刻を決めるスケジューラの基底</summary>
    internal abstract class TimeSlotScheduler : TradingSchedule {
        /// <summary>セッション終了後の待機中かどうか</summary>
        private bool waitingForClose;

        public override int AdvanceToTime(DateTime now) {
            int minutes = now.Hour * 60 + now.Minute;
            int delay = -1;
            this.inBreak = false;
            for (int session = this.PhaseIndex / 3; session < this.SessionCount; session++) {
                // While waitingForClose is set, the before-open test is skipped. The early-wake
                // call just before the open therefore takes the in-session branch: at 8:59:59.965
                // it returns 60000 - 59000 - 965 + 90 + 55 = 180.
                if (!this.waitingForClose && minutes < this.SessionOpens[session].Hour * 60 + this.SessionOpens[session].Minute) {
                    // 開始前だとすれば、開始時刻まで待つ
                    delay = (this.SessionOpens[session].Hour - now.Hour) * 60 * 60 * 1000 +
                        (this.SessionOpens[session].Minute - now.Minute) * 60 * 1000 - now.Second * 1000 - now.Millisecond;
                    // Example: at 8:59:30.000 with a 9:00 open, the wait is 3600000 - 3540000 -
                    // 30000 = 30000 ms. After -90 and the final +55 the method returns 29965, so
                    // the wake comes 35 ms before the open.
                    delay = delay - 90 > 0 ? delay - 90 : delay;
                    this.waitingForClose = true;
                    this.PhaseIndex = session * 3;

                    // 前のセッションが終わっていなければ休憩中
                    if (session == 0 || minutes >= this.SessionCloses[session - 1].Hour * 60 + this.SessionCloses[session - 1].Minute) {
                        break;
                    } else {
                        this.inBreak = true;
                        break;
                    }
                } else if (minutes < this.SessionCloses[session].Hour * 60 + this.SessionCloses[session].Minute - 1) {
                    // セッション中だとすれば、次の分まで待つ
                    if (this.waitingForClose) {
                        // The first tick after the early wake before the open lands 90 ms
                        // after the next minute boundary.
                        delay = 60000 - now.Second * 1000 - now.Millisecond + 90;
                        this.waitingForClose = false;
                    } else {
                        // A session counts as running only until one minute before its close; in
                        // that last minute the loop moves on to the next session. Example: at
                        // 9:05:20.500 the wait is 39500, which is returned as 39555.
                        delay = 60000 - now.Second * 1000 - now.Millisecond;
                    }

                    this.PhaseIndex = session * 3 + 2;
                    break;
                }
            }

            if (delay > -1) {
                return delay + 55;
            }

            return -1;
        }
    }
}
