/*
 * Keeps one binary day file per code and fills it from per-day CSV exports. MergeCsv loads the
 * file into a map sorted by time and walks the day folders in name order, choosing one file per
 * day. It adds each parsed minute not yet present and writes the whole map back only when
 * something was added. ParseCsvLine turns one line into a record keyed by the time that ToBaseTime
 * derives from the folder's date and the line's time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Core;

namespace App.Data
{
    internal partial class QuoteFileHelper
    {
        /// <summary>
        /// Merges the per-day CSV files under folder into the code's day file. Each day is a
        /// sub-folder named yyyyMMdd; its file is found by the market's wildcard ("*" is the
        /// four-digit code). With SearchAllMarkets the largest file of any market's wildcard is
        /// taken, and with UseCustomSearchPath a stock's own wildcard comes first. A CSV line holds the time HH:MM then open, high, low, close and volume; lines
        /// that do not parse (headers) are skipped. Minutes already in the day file are kept.
        /// </summary>
        public static void MergeCsv (string folder, int code, Group group)
        {
            // The code is zero-padded to four digits, so 123 becomes "0123" when it replaces "*"
            // in a wildcard.
            string codeText = string.Format ("{0:D4}", code);
            string dayFile = AppSettings.AppPaths.DayFilePath (code);
            SortedDictionary<int, QuoteRecord> records = ReadDayFile (dayFile);
            // Records are only ever added, so a changed count is enough to show the file needs
            // rewriting.
            int before = records.Count;

            string[] days = Directory.GetDirectories (folder);
            Array.Sort (days);
            foreach (string day in days)
            {
                string date = Path.GetFileName (day);
                // maxSize starts at -1 and found at false, and both pass by ref through every
                // PickLargerFile call for the day, with the previous pick handed back in as the
                // current choice.
                long maxSize = -1;
                bool found = false;
                string path = PickLargerFile (group, day, codeText, ref maxSize, null, ref found);
                if (SettingsWriter.SettingsSection.SearchAllMarkets)
                {
                    foreach (Group other in Enum.GetValues (typeof (Group)))
                    {
                        path = PickLargerFile (other, day, codeText, ref maxSize, path, ref found);
                    }
                }
                SettingsSectionStore.StockEntry entry;
                // The stock's own wildcard replaces the pick only when its file exists in this
                // day's folder; an empty wildcard is ignored.
                if (SettingsWriter.SettingsSection.UseCustomSearchPath && SettingsWriter.SettingsSection.StockEntries.TryGetValue (code, out entry)
                    && entry.FileWildcard.Length > 0 && File.Exists (Path.Combine (day, entry.FileWildcard.Replace ("*", codeText))))
                {
                    path = Path.Combine (day, entry.FileWildcard.Replace ("*", codeText));
                }
                if (path == null)
                {
                    continue;
                }
                // Files are read as code page 932 (Shift_JIS).
                foreach (string line in File.ReadAllLines (path, System.Text.Encoding.GetEncoding (932)))
                {
                    QuoteRecord record;
                    // A minute already present wins, whether it came from the day file, an earlier
                    // line or an earlier day.
                    if (ParseCsvLine (date, line, out record) && !records.ContainsKey (record.Date))
                    {
                        records.Add (record.Date, record);
                    }
                }
            }
            if (records.Count != before)
            {
                WriteDayFile (dayFile, records);
            }
        }

        static bool ParseCsvLine (string date, string line, out QuoteRecord record)
        {
            record = new QuoteRecord ();
            string[] fields = line.Split (',');
            // The time field is the first field that trims to five characters with a colon third,
            // such as "09:05". The five fields after it must exist: for
            // "A,09:05,100,102,99,101,3000", t is 1 and seven fields are needed.
            int t = Array.FindIndex (fields, f => f.Trim ().Length == 5 && f.Trim ()[2] == ':');
            if (t < 0 || fields.Length < t + 6)
            {
                return false;
            }
            double open, high, low, close, volume;
            // Numbers parse with the current culture, and any one failing rejects the whole line.
            if (!double.TryParse (fields[t + 1], out open) || !double.TryParse (fields[t + 2], out high) || !double.TryParse (fields[t + 3], out low)
                || !double.TryParse (fields[t + 4], out close) || !double.TryParse (fields[t + 5], out volume))
            {
                return false;
            }
            record.Date = ToBaseTime (date, fields[t].Trim ());
            record.Open = (float) open;
            record.High = (float) high;
            record.Low = (float) low;
            record.Close = (float) close;
            // Volume is truncated to an int.
            record.Volume = (int) volume;
            // A time of zero or less from ToBaseTime rejects the line.
            return record.Date > 0;
        }

        static SortedDictionary<int, QuoteRecord> ReadDayFile (string path)
        {
            SortedDictionary<int, QuoteRecord> records = new SortedDictionary<int, QuoteRecord> ();
            if (File.Exists (path))
            {
                byte[] bytes = File.ReadAllBytes (path);
                // Each record is 44 bytes: a 4-byte key, then 40 data bytes. A shorter tail is
                // ignored, and for a repeated key the first record is kept.
                for (int pos = 0; pos + 44 <= bytes.Length; pos += 44)
                {
                    int id = BitConverter.ToInt32 (bytes, pos);
                    byte[] data = new byte[40];
                    Buffer.BlockCopy (bytes, pos + 4, data, 0, 40);
                    QuoteRecord record = ReadRecord (id, data);
                    if (record.Date > 0 && !records.ContainsKey (id))
                    {
                        records.Add (id, record);
                    }
                }
            }
            return records;
        }

        static void WriteDayFile (string path, SortedDictionary<int, QuoteRecord> records)
        {
            // FileMode.Create replaces the old file, and the SortedDictionary yields records in
            // ascending key order. The field sequence must match what ReadRecord expects when
            // ReadDayFile reads the file back.
            using (BinaryWriter bw = new BinaryWriter (new FileStream (path, FileMode.Create, FileAccess.Write)))
            {
                foreach (QuoteRecord r in records.Values)
                {
                    bw.Write (r.Date);
                    bw.Write (r.Open);
                    bw.Write (r.High);
                    bw.Write (r.Low);
                    bw.Write (r.Close);
                    bw.Write (r.Volume);
                    bw.Write (r.Turnover);
                    bw.Write (r.TradeCount);
                    bw.Write (r.Flags);
                    bw.Write (r.Reserved);
                    bw.Write (r.Average);
                }
            }
        }
    }
}
