/*
 * Tracks where the clock stands within a trading day made of sessions, each with an open, an
 * intermediate boundary (BreakStarts) and a close, and works out how long a timer should wait
 * before the next check. ComputeNextPhase places an arbitrary time into a phase and computes the
 * trading-minute offset, while AdvanceToTime is the per-tick step that only moves forward from the
 * current session. Both share PhaseIndex, which the phase-name and phase-change members read. Only
 * hours and minutes of the schedule times are used, and each session's times are assumed to be in
 * order within one day.
 */
using System;

namespace App.Data
{
    abstract class TradingSchedule
    {
        /// <summary>
        /// Parallel arrays indexed by session number 0..SessionCount-1, so each must hold at least
        /// SessionCount entries.
        /// </summary>
        public DateTime[] SessionOpens;
        public DateTime[] BreakStarts;
        public DateTime[] SessionCloses;
        /// <summary>
        /// Indexed by PhaseIndex, so it needs SessionCount * 3 entries, three per session.
        /// </summary>
        public string[] PhaseNames;
        public string ScheduleName;
        /// <summary>
        /// Encodes session * 3 + step, where step 0 is waiting for the open, 1 is open up to
        /// BreakStarts, and 2 is BreakStarts up to the close.
        /// </summary>
        public int PhaseIndex;
        public int SessionCount;
        /// <summary>
        /// Set when AdvanceToTime shortened a wait by 90 ms just before BreakStarts, and cleared
        /// when the next wait adds those 90 ms back.
        /// </summary>
        bool is_cout;
        protected bool inBreak;
        protected int offsetCounter;
        protected int totalMinutes;

        public string CurrentPhaseName()
        {
            return PhaseNames[PhaseIndex];
        }

        public string FinalPhaseName()
        {
            // The last phase of the last session, for example index 5 when SessionCount is 2.
            return PhaseNames[SessionCount * 3 - 1];
        }

        public string PreviousPhaseName()
        {
            // At the first phase there is no predecessor, so the current name is returned.
            if (PhaseIndex > 0)
            {
                return PhaseNames[PhaseIndex - 1];
            }
            return PhaseNames[PhaseIndex];
        }

        public bool InBreak
        {
            get
            {
                return inBreak;
            }
        }

        public bool IsIntermediatePhase
        {
            get
            {
                // True only in step 1 of a session, between its open and BreakStarts.
                return PhaseIndex % 3 == 1;
            }
        }

        public int Offset
        {
            get
            {
                return offsetCounter;
            }
            set
            {
                offsetCounter = value;
            }
        }

        public int TotalMinutes
        {
            get
            {
                return totalMinutes;
            }
        }

        protected TradingSchedule()
        {
        }

        private int reportedPhase = -1;

        /// <summary>
        /// True once after the phase has moved since the last read.
        /// </summary>
        public bool IsPhaseChange
        {
            get
            {
                // The first read only records the phase and returns false, because reportedPhase
                // starts at -1.
                bool changed = reportedPhase != -1 && reportedPhase != PhaseIndex;
                reportedPhase = PhaseIndex;
                return changed;
            }
        }

        public string ClosedText
        {
            get { return " " + ScheduleName + "の取引時間外です。"; }
        }

        /// <summary>
        /// 既定の足の分数: 最も長い場の長さなので、場ごとに一本 (半日足) になる。
        /// </summary>
        public int eky
        {
            get
            {
                // Starts at 1 so an empty or zero-length schedule still yields a positive bar
                // length; for sessions 9:00-11:30 and 12:30-15:00 it gives max(150, 150) = 150.
                int longest = 1;
                for (int i = 0; i < SessionCount; i++)
                {
                    longest = Math.Max(longest, (SessionCloses[i].Hour - SessionOpens[i].Hour) * 60 + SessionCloses[i].Minute - SessionOpens[i].Minute);
                }
                return longest;
            }
        }

        public virtual int ComputeNextPhase(out int offset, DateTime current)
        {
            // Minutes since midnight; seconds count only in the wait computed below.
            int time = current.Hour * 60 + current.Minute;
            int sleeptime = -1;
            offset = 0;

            for (int i = 0; i < SessionCount; i++)
            {
                // Checks run in order open, BreakStarts, close, so the first session whose
                // boundary is still ahead decides the phase.
                if (time < (SessionOpens[i].Hour * 60 + SessionOpens[i].Minute))
                {
                    // Milliseconds until the open, for example 12:00:30.250 before a 12:30 open
                    // gives 30 * 60000 - 30000 - 250 = 1,769,750.
                    sleeptime = ((SessionOpens[i].Hour - current.Hour) * 60 * 60 * 1000) +
                                         ((SessionOpens[i].Minute - current.Minute) * 60 * 1000) -
                                         (current.Second * 1000) - current.Millisecond;
                    if (sleeptime < 0) sleeptime = 0;
                    PhaseIndex = i * 3;
                    // Offset counts trading minutes only, so every earlier session contributes its
                    // full length and gaps between sessions are skipped.
                    for (int ic = 0; ic < i; ic++)
                    {
                        offset += (SessionCloses[ic].Hour - SessionOpens[ic].Hour) * 60 + 
                                   (SessionCloses[ic].Minute - SessionOpens[ic].Minute);
                    }
                    break;
                }
                else if (time < (BreakStarts[i].Hour * 60 + BreakStarts[i].Minute))
                {
                    sleeptime = 0;
                    PhaseIndex = i * 3 + 1;
                    for (int ic = 0; ic < i; ic++)
                    {
                        offset += (SessionCloses[ic].Hour - SessionOpens[ic].Hour) * 60 +
                                   (SessionCloses[ic].Minute - SessionOpens[ic].Minute);
                    }
                    // Adds the minutes already elapsed in the current session, for example 10:05
                    // in a 9:00 session adds 65.
                    offset += (current.Hour - SessionOpens[i].Hour) * 60 + (current.Minute - SessionOpens[i].Minute);
                    break;
                }
                else if (time < (SessionCloses[i].Hour * 60 + SessionCloses[i].Minute))
                {
                    sleeptime = 0;
                    PhaseIndex = i * 3 + 2;
                    for (int ic = 0; ic < i; ic++)
                    {
                        offset += (SessionCloses[ic].Hour - SessionOpens[ic].Hour) * 60 +
                                   (SessionCloses[ic].Minute - SessionOpens[ic].Minute);
                    }
                    offset += (current.Hour - SessionOpens[i].Hour) * 60 + (current.Minute - SessionOpens[i].Minute);
                    break;
                }
            }
            // The result is at least 1 whenever a phase was found; -1 means the time is past every
            // session's close.
            if (sleeptime > -1)
            {
                return sleeptime + 1;
            }
            return -1;
        }

        public virtual int AdvanceToTime(DateTime current)
        {
            int time = current.Hour * 60 + current.Minute;
            int sleeptime = -1;
            inBreak = false;
            // Starts at the current session, so phases never move backwards; PhaseIndex must
            // already be placed, for example by ComputeNextPhase.
            for (int i = PhaseIndex / 3; i < SessionCount; i++)
            {
                if (time < (SessionOpens[i].Hour * 60 + SessionOpens[i].Minute))
                {
                    sleeptime = ((SessionOpens[i].Hour - current.Hour) * 60 * 60 * 1000) +
                                         ((SessionOpens[i].Minute - current.Minute) * 60 * 1000) -
                                         (current.Second * 1000) - current.Millisecond;
                    if (sleeptime < 0) sleeptime = 0;
                    PhaseIndex = i * 3;
                    // inBreak is set only for a later session when the time is still before the
                    // previous session's close, which the third check below leaves as its final
                    // minute.
                    if (!(i == 0 || time >= (SessionCloses[i - 1].Hour * 60 + SessionCloses[i - 1].Minute)))
                    {
                        inBreak = true;
                    }
                    break;
                }
                else if (!is_cout && time < (BreakStarts[i].Hour * 60 + BreakStarts[i].Minute))
                {
                    // Waits until the next minute boundary, for example 10:14:20.500 gives 60000 -
                    // 20000 - 500 = 39,500 ms.
                    sleeptime = 60000 - (current.Second * 1000) - current.Millisecond;
                    // One minute before BreakStarts the wait is cut by 90 ms, giving 39,410 in the
                    // example above, if the result stays positive.
                    if ((((BreakStarts[i].Hour * 60) + BreakStarts[i].Minute) - time) == 1)
                    {
                        is_cout = true;
                        sleeptime = sleeptime - 90 > 0 ? sleeptime - 90 : sleeptime;
                    }
                    PhaseIndex = i * 3 + 1;
                    break;
                }
                else if (time < ((SessionCloses[i].Hour * 60) + SessionCloses[i].Minute) - 1)
                {
                    if (is_cout)
                    {
                        // Adds back the 90 ms cut before BreakStarts.
                        sleeptime = 60000 - (current.Second * 1000) - current.Millisecond + 90;
                        is_cout = false;
                    }
                    else
                    {
                        sleeptime = 60000 - (current.Second * 1000) - current.Millisecond;
                    }
                    PhaseIndex = i * 3 + 2;
                    break;
                }
            }
            if (sleeptime > -1)
            {
                // Every wait gets 55 ms extra, so 39,410 is returned as 39,465.
                return sleeptime + 55;
            }
            return -1;
        }
    }
}
