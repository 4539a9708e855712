/*
 * Helpers for finding and decoding quote data files. PickLargerFile builds a candidate path from
 * the wildcard pattern that GetFilePattern picks for a group, and keeps whichever existing
 * candidate is largest. It passes the best size and a found flag back through ref parameters, so a
 * caller can chain calls across several groups and keep the winner. ToBaseTime turns date and time
 * strings into a ClockHelper.BaseTime value. ReadRecord unpacks a 40-byte binary block into a
 * QuoteRecord.
 */
using System;
using System.IO;
using App.Charts;
using App.Core;

namespace App.Data
{
    internal partial class QuoteFileHelper
    {
        /// <summary>
        /// Returns the new path only when the file exists and is strictly larger than maxSize, and
        /// raises maxSize to that size; otherwise it returns current unchanged. For example, with
        /// maxSize 1000 a 1500-byte file wins and maxSize becomes 1500, while a file of exactly
        /// 1000 bytes leaves current in place. found is set whenever the file exists, even if it
        /// loses, and is never cleared here, so the caller must reset it before a search.
        /// </summary>
        static string PickLargerFile (Group group, string folder, string code, ref System.Int64
            maxSize, string current, ref bool found)
        {
            // The group's file pattern has "*" replaced by the code and is joined to the folder.
            string path = Path.Combine (folder, GetFilePattern (group).Replace ("*",
                code));
            // A missing file leaves found, maxSize and current untouched.
            if (System.IO.File.Exists (path))
            {
                System.IO.FileInfo fi = new System.IO.
                    FileInfo (path);
                System.Int64 size = fi.Length;
                if (size > maxSize)
                {
                    found = true;
                    maxSize = size;
                    return path;
                }
                // The file exists but is no larger than the best so far, so it counts as found
                // without replacing the current choice.
                found = true;
                return current;
            }
            return current;
        }

        /// <summary>
        /// Maps each Group value to a wildcard string held in SettingsWriter.SettingsSection. The
        /// result must contain "*" for the code substitution in PickLargerFile to take effect.
        /// </summary>
        static string GetFilePattern (Group group)
        {
            switch (group)
            {
                case (Group.Daily):
                {
                    return SettingsWriter.SettingsSection.Tse1Wildcard;
                }

                case (Group.Weekly):
                {
                    return SettingsWriter.SettingsSection.Tse2Wildcard;
                }

                case (Group.Min5):
                {
                    return SettingsWriter.SettingsSection.Ose1Wildcard;
                }

                case (Group.Monthly):
                {
                    return SettingsWriter.SettingsSection.Ose2Wildcard;
                }

                case (Group.Min10):
                {
                    return SettingsWriter.SettingsSection.JasdaqWildcard;
                }

                case (Group.Min30):
                {
                    return SettingsWriter.SettingsSection.HerculesWildcard;
                }

                case (Group.Min60):
                {
                    return SettingsWriter.SettingsSection.MothersWildcard;
                }

                // Any group without its own case falls back to the same pattern as Group.Daily.
                default:
                {
                    return SettingsWriter.SettingsSection.Tse1Wildcard;
                }

            }

        }

        /// <summary>
        /// Holds one decoded record. Date comes from the caller, and the other ten fields come from
        /// consecutive 4-byte slots of the source block, in declaration order.
        /// </summary>
        internal struct QuoteRecord
        {
            public System.Int32 Date;
            public System.Single Open;
            public System.Single High;
            public System.Single Low;
            public System.Single Close;
            public System.Int32 Volume;
            public System.Int32 Turnover;
            public System.Int32 TradeCount;
            public System.Int32 Flags;
            public System.Int32 Reserved;
            public System.Single Average;
        }

        /// <summary>
        /// 日付と時分から基準時刻を返す
        /// </summary>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        static int ToBaseTime (string date, string time)
        {
            // Time must be five characters, two-digit hour, one separator character, then
            // two-digit minute. Date must be eight digits in yyyyMMdd order; any other length
            // yields 0 at once.
            if ((time.Length != 5) || (date.Length != 8))
            {
                return 0;
            }

            try
            {
                // Character 2 of time is skipped, so "09:30" gives hour 9 and minute 30.
                int hour = System.Convert.ToInt32 (time.Substring (0, 2));
                int minute = System.Convert.ToInt32 (time.Substring (3));

                //年月日
                int year = System.Convert.ToInt32 (date.Substring (0, 4));
                int month = System.Convert.ToInt32 (date.Substring (4, 2));
                int day = System.Convert.ToInt32 (date.Substring (6, 2));

                // An impossible date or time, such as month 13 or hour 25, makes the DateTime
                // constructor throw, and the catch turns that into 0, just as a non-numeric
                // substring does.
                int baseTime = ClockHelper.BaseTime (new System.DateTime (year,
                    month, day, hour, minute, 0));
                // A non-positive result is also reported as 0, so 0 is the single failure value
                // callers can test for.
                if (baseTime > 0)
                {
                    return baseTime;
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Reinterprets the bytes of data in the machine's native byte order: Open, High, Low and
        /// Close at offsets 0, 4, 8 and 12, four Int32 fields at 16 to 32, and Average at 36. That
        /// takes 40 bytes in total. The date parameter is copied into Date as is.
        /// </summary>
        private static unsafe QuoteRecord ReadRecord (System.Int32 date, byte[] data)
        {
            QuoteRecord record;
            record = new QuoteRecord ();
            try
            {
                // Pinning data[0] throws when data is null or empty. That reaches the catch before
                // any field is written.
                fixed (System.Byte* ptr = &data[0])
                {
                    record.Date = date;
                    record.Open = *(System.Single*) ptr;
                    record.High = *(System.Single*) (ptr + 4);
                    record.Low = *(System.Single*) (ptr + 8);
                    record.Close = *(System.Single*) (ptr + 12);
                    record.Volume = *(System.Int32*) (ptr + 16);
                    record.Turnover = *(System.Int32*) (ptr + 20);
                    record.TradeCount = *(System.Int32*) (ptr + 24);
                    record.Flags = *(System.Int32*) (ptr + 28);
                    record.Reserved = *(System.Int32*) (ptr + 32);
                    record.Average = *(System.Single*) (ptr + 36);
                }
                return record;
            }

            catch (System.Exception)
            {
                // On failure the record keeps all fields zero and Date is forced to 0, so callers
                // can tell a failed read by Date == 0.
                record.Date = 0;
                return record;
            }

        }

    }
}
