/*
 * Builds a minute-bar series for one request by reading fixed 44-byte records (an int key and 40
 * bytes of values) from the file at the path bc.ez.crb gives for request.ema, and appends records
 * in that same layout. ReadSeries groups the records of up to ten trading days before date by day,
 * then lays out bfc minutes per day in bgq with the oldest day first, filling gaps from the
 * previous bar and keeping a running average price per day. It then builds five AverageWindow
 * objects over the result. Load or LoadToday must run before SaveSeries, which takes its path from
 * the request they store.
 */
using System;
using System.Collections.Generic;
using System.IO;

using j;

namespace Telemetry
{
    /// <summary>
    /// K线序列。
    /// 功能：序列可在文件和内存间进行读写操作。
    /// 内部使用分钟线存储，顺序从时间小到大。
    /// </summary>
    internal class SeriesBuilder : SeriesBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public SeriesBuilder()
        {
        }

        /// <summary>
        /// 赋于股票，读取当天的K线。
        /// </summary>
        public void LoadToday(SourceRequest request)
        {
            // Keeping the request in bgj is what lets SaveSeries later find the same file.
            bgj = request;
            // Passing DateTime.Now as the date makes this the same as Load called with the current
            // time.
            ReadSeries(bc.ez.crb(request.ema), 0, DateTime.Now);
        }

        public override void Load(SourceRequest request, DateTime date)
        {
            bgj = request;
            ReadSeries(bc.ez.crb(request.ema), 0, date);
        }

        /// <summary>
        /// 赋于股票；读取指定日期前若干交易日的分钟K线。
        /// </summary>
        private unsafe void ReadSeries(string path, int reserved, DateTime date)
        {
            // bgi stays true while bgq is being rebuilt and turns false once the new buffer
            // exists; Dispose sets it back to true.
            bgi = true;

            /* 三项赋值 */
            bgx = co.eom;
            // bfc sums every slot's bmy minus bmw, so it ends as the number of bars per day; with
            // bmw 9:30 and bmy 11:30 for slot 0 and 13:00 and 15:00 for slot 1 it is 120 + 120 =
            // 240.
            bfc = 0;
            TimeSlotSchedule schedule = b.ag.efy;

            /* 当天交易的起始、终止时间。结果放在一“块”里 */
            bgv = new int[schedule.bnc];
            // bgv and bgw hold each slot's offsets within a day's block, measured from the slot's
            // bmw and shifted by the previous slot's bgw; with the slots above and bmx equal to
            // bmw, bgv is {0, 120} and bgw is {120, 240}.
            bgw = new int[schedule.bnc];
            for (int slot = 0; slot < schedule.bnc; slot++)
            {
                bfc += ((schedule.bmy[slot].Hour - schedule.bmw[slot].Hour) * 60 + (schedule.bmy[slot].Minute - schedule.bmw[slot].Minute));
                if (slot == 0)
                {
                    bgv[slot] = (schedule.bmx[slot].Hour - schedule.bmw[slot].Hour) * 60 + (schedule.bmx[slot].Minute - schedule.bmw[slot].Minute);
                    bgw[slot] = (schedule.bmy[slot].Hour - schedule.bmw[slot].Hour) * 60 + (schedule.bmy[slot].Minute - schedule.bmw[slot].Minute);
                }
                else
                {
                    bgv[slot] = bgw[slot - 1] + (schedule.bmx[slot].Hour - schedule.bmw[slot].Hour) * 60 + (schedule.bmx[slot].Minute - schedule.bmw[slot].Minute);
                    bgw[slot] = bgw[slot - 1] + (schedule.bmy[slot].Hour - schedule.bmw[slot].Hour) * 60 + (schedule.bmy[slot].Minute - schedule.bmw[slot].Minute);
                }
            }

            /* 从几时开始读K线 */
            bgm = bfc;

            /* 读K线。先保存在一个巨大的字典中，只读取当前时间前若干交易日的，若当天没有数据，
             * 就往前找。记录最后一个交易日的编号。第二步将当天交易的开始及结束时间记入K线，
             * 字典里对应的K线数据放入。 */
            int maxDays = 10;

            // One dictionary per trading day back from date, indexed by day number minus one;
            // dayKeys keeps the last key stored for each day and stays 0 for days without records.
            Dictionary<int, byte[]>[] dayBars = new Dictionary<int, byte[]>[maxDays];
            int[] dayKeys = new int[maxDays];
            for (int i = 0; i < maxDays; i++)
            {
                dayBars[i] = new Dictionary<int, byte[]>();
            }

            /* 读文件 */
            if (File.Exists(path) == true)
            {
                int fileLength = (int)new FileInfo(path).Length;

                if (fileLength > 0)
                {
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // Only the tail is read: ten days of bfc records at 44 bytes each,
                            // e.g. 10 × 240 × 44 = 105,600 bytes from the end; a shorter file is
                            // read from its start.
                            long start = stream.Length - maxDays * bfc * 44;
                            if (start > 0)
                            {
                                stream.Seek(start, SeekOrigin.Begin);
                            }

                            int targetKey = b.cd.bob(date);
                            while (stream.Position < stream.Length)
                            {
                                // Every branch below must read or skip the 40 value bytes after
                                // this key, so that the next ReadInt32 lands on a key again.
                                int key = reader.ReadInt32();

                                bool consumed = false;
                                if (key > 0)
                                {
                                    try
                                    {
                                        // A record is kept only when b.dd.bzo puts its day between
                                        // 1 and maxDays, its key is not yet stored for that day,
                                        // and the key is below targetKey; of duplicate keys, the
                                        // first one read wins.
                                        int dayIndex = b.dd.bzo(date, b.cd.boa(key));
                                        if (dayIndex > 0 && dayIndex < maxDays + 1 && !dayBars[dayIndex - 1].ContainsKey(key) && targetKey > key)
                                        {
                                            dayBars[dayIndex - 1].Add(key, reader.ReadBytes(40));
                                            consumed = true;
                                            dayKeys[dayIndex - 1] = key;
                                        }
                                    }
                                    catch
                                    {
                                        // 在停牌期间，key可能取得无效值，然后应该又丢弃了。
                                        if (consumed == false)
                                        {
                                            // When the lookups throw before anything was read, the
                                            // 40 value bytes are skipped here to keep the stream
                                            // aligned.
                                            stream.Seek(40, SeekOrigin.Current);
                                            consumed = true;
                                        }
                                    }
                                }

                                // Keys of 0 or less and records the filter rejects are skipped the
                                // same way.
                                if (consumed == false)
                                {
                                    stream.Seek(40, SeekOrigin.Current);
                                }
                            }
                        }
                    }
                }
            }

            /* 往前找最近有数据的交易日序号 */
            for (int day = maxDays - 1; day > 0; day--)
            {
                // The search starts at the oldest day and stops at the first non-empty one, so bgo
                // becomes the number of day blocks the layout spans.
                if (dayBars[day].Count != 0)
                {
                    bgo = day + 1;
                    break;
                }
            }

            // Example: with bgo 3 and bfc 240, bgs is 720 and bgr is 480, the first index of the
            // block for date itself.
            int total = bfc * bgo;
            bgr = total - bfc;
            bgs = total;
            bgq = new SeriesPoint[bgs];

            bgi = false;

            /* 同步。 */
            bgu = new int[jg.dwt.Length];
            bgt = new int[jg.dwt.Length];
            // Buffer.BlockCopy counts bytes, so jg.dwx and jg.dwy must fit in the 4 ×
            // jg.dwt.Length bytes of these int arrays, or the copy throws.
            Buffer.BlockCopy(jg.dwu, 0, bgu, 0, jg.dwx);
            Buffer.BlockCopy(jg.dwv, 0, bgt, 0, jg.dwy);

            int period = 0;
            // bgp stays -1 if no minute has a stored record.
            bgp = -1;
            DateTime time;
            double avgPrice = 0d;
            double totalVolume = 0d;
            double price = 0d;
            // Days run from the oldest (dayNo equal to bgo) to date (dayNo 1); the average, volume
            // and slot counter reset for each day, so the running average never carries across
            // days.
            for (int dayNo = bgo; dayNo > 0; dayNo--)
            {
                /* 新开始的交易日 */
                period = 0;
                avgPrice = 0d;
                price = 0d;
                totalVolume = 0d;
                // Day 1 uses date's own calendar day; an older day takes its date from its last
                // stored key, or, with no records, steps back one calendar day at a time until
                // b.dd.bzo reaches that day number.
                if (dayNo == 1)
                {
                    time = new DateTime(date.Year, date.Month, date.Day, schedule.bmw[0].Hour, schedule.bmw[0].Minute, 0);
                }
                else
                {
                    DateTime day;
                    if (dayKeys[dayNo - 1] != 0)
                    {
                        day = b.cd.boa(dayKeys[dayNo - 1]);
                    }
                    else
                    {
                        // 停牌日没有数据：从 date 往前找交易日序号为 dayNo 的日期。
                        day = date.Date;
                        while (b.dd.bzo(date, day) < dayNo)
                        {
                            day = day.AddDays(-1);
                        }
                    }
                    time = new DateTime(day.Year, day.Month, day.Day, schedule.bmw[0].Hour, schedule.bmw[0].Minute, 0);
                }

                for (int minute = 0; minute < bfc; minute++)
                {
                    // The oldest day fills the first block: with bgo 3 and bfc 240, dayNo 3 fills
                    // 0–239 and dayNo 1 fills 480–719.
                    int index = minute + (bgo - dayNo) * bfc;
                    bgq[index] = new SeriesPoint(this, index);
                    int timeKey = b.cd.bob(time);

                    // 交易时间
                    if (time.Minute == 0)
                    {
                        // Bars on the hour get eju and bars on the half hour get ejt.
                        bgq[index].eju = true;
                    }
                    else if (time.Minute == 30)
                    {
                        bgq[index].ejt = true;
                    }

                    if (dayBars[dayNo - 1].ContainsKey(timeKey) == true)
                    {
                        byte[] data = dayBars[dayNo - 1][timeKey];
                        // Pinning the array lets values be read at fixed offsets: p + 8 - 4 is
                        // offset 4, so bytes 0–15 hold four floats, 16–35 five ints and 36–39 the
                        // float price, in the order SaveSeries writes them after the key.
                        fixed (byte* p = data)
                        {
                            bgq[index].bbm(timeKey, *(float*)p, *(float*)(p + 8 - 4), *(float*)(p + 12 - 4), *(float*)(p + 16 - 4),
                            *(int*)(p + 20 - 4), *(int*)(p + 24 - 4), *(int*)(p + 28 - 4), *(int*)(p + 32 - 4),
                            *(int*)(p + 36 - 4));

                            // 高开低收：有K线数据。成交量、成交额……可能会无，停牌前有开收价格，成交量|额为 0。
                            price = *(float*)(p + 40 - 4);

                            // A positive stored price is used as is and becomes the running
                            // average; otherwise the average is rebuilt, weighting by ekf the
                            // value ekb at minute bgv[0] or the midpoint of ekc and ekd at other
                            // minutes.
                            if (price > 0)
                            {
                                bgq[index].bbl(price);
                                avgPrice = price;
                            }
                            else
                            {
                                // With no volume so far and none in this bar, the average stays
                                // unchanged and no division by zero occurs.
                                if (totalVolume + bgq[index].ekf > 0)
                                {
                                    if (minute == bgv[0])
                                    {
                                        avgPrice = (bgq[index].ekb * bgq[index].ekf + avgPrice * totalVolume) / (totalVolume + bgq[index].ekf);
                                    }
                                    else
                                    {
                                        // Example: an average of 10 over a volume of 100, then a
                                        // bar with ekc 12, ekd 10 and ekf 50, gives (11 × 50 + 10
                                        // × 100) / 150 ≈ 10.33.
                                        avgPrice = ((bgq[index].ekc + bgq[index].ekd) * 0.5 * bgq[index].ekf + avgPrice * totalVolume) / (totalVolume + bgq[index].ekf);
                                    }
                                }
                                bgq[index].bbl(avgPrice);
                            }

                            // Only positive ekf values add to the running volume.
                            if (bgq[index].ekf > 0)
                            {
                                totalVolume += bgq[index].ekf;
                            }
                        }

                        if (bgp == -1)
                        {
                            bgp = index;  // 哪一分钟开始有值
                        }
                    }
                    else
                    {
                        // A minute without a record copies the previous bar's eke into all four
                        // prices with zero ints and keeps the current average, with direction -1
                        // on day 1 and 0 on older days; with no previous bar, or one whose ekf is
                        // NaN, bbk gets only the key.
                        if (index > 0 && double.IsNaN(bgq[index - 1].ekf) == false)
                        {
                            int direction = 0;
                            if (dayNo == 1)
                            {
                                direction = -1; //当天，方向不确定。
                            }
                            bgq[index].bbm(timeKey, bgq[index - 1].eke, bgq[index - 1].eke, bgq[index - 1].eke, bgq[index - 1].eke, direction, 0, 0, 0, 0);
                            bgq[index].bbl(avgPrice);
                        }
                        else
                        {
                            bgq[index].bbk(timeKey);
                        }
                    }

                    // Time steps one minute until the minute before the slot's bmy, then jumps to
                    // the next slot's bmw; after the last slot it stops, and the minute loop ends
                    // after bfc bars.
                    if (time.Hour * 60 + time.Minute < schedule.bmy[period].Hour * 60 + schedule.bmy[period].Minute - 1)
                    {
                        time = time.AddMinutes(1);
                    }
                    else if (period < schedule.bnc - 1)
                    {
                        period++;
                        time = new DateTime(time.Year, time.Month, time.Day, schedule.bmw[period].Hour, schedule.bmw[period].Minute, 0);
                    }
                }
            }

            // 设置新的最大值、最小值对象。
            bgk = bgr - 1;
            // bgk and bgl start at the index just before date's block; SaveSeries begins writing
            // from bgk + u.ac.eeo + 1.
            bgl = bgk;

            /* 五个均值窗口 */
            bfd = new AverageWindow();
            // Each window is tied to this series with the length given to dxq: 3, 5, 10, 30 and
            // co.eol.
            bfd.dxq(this, 3);

            bfe = new AverageWindow();
            bfe.dxq(this, 5);

            bff = new AverageWindow();
            bff.dxq(this, 10);

            bfg = new AverageWindow();
            bfg.dxq(this, 30);

            bfh = new AverageWindow();
            bfh.dxq(this, co.eol);
        }

        /// <summary>
        /// 将交易数据写入硬盘。
        /// </summary>
        public void SaveSeries()
        {
            // Records are appended only while bgn is true; otherwise nothing is written.
            string path = bc.ez.crb(bgj.ema);
            if (bgn == true)
            {
                using (FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // 从已有数据的最后一个有效值之后开始写入。
                        int start = bgk + u.ac.eeo + 1;
                        // The start is clamped at 0 when negative; with bgk 479 and u.ac.eeo 0
                        // writing begins at 480.
                        if (start < 0)
                        {
                            start = 0;
                        }
                        for (int index = start; index < bgs; index++)
                        {
                            SeriesPoint bar = bgq[index];
                            // Bars that are null, whose ekf is NaN, or whose ekf is -1 or less
                            // produce no record.
                            if (bar != null && double.IsNaN(bar.ekf) == false && bar.ekf > -1)
                            {
                                writer.Write(Convert.ToInt32(bar.eka));
                                // A NaN price is written as an int 0, which takes the same four
                                // bytes, keeps the record at 44 bytes and reads back as 0.0f.
                                if (double.IsNaN(bar.ekb) == false)
                                {
                                    writer.Write((float)bar.ekb);
                                }
                                else
                                {
                                    writer.Write((int)0);
                                }
                                if (double.IsNaN(bar.ekc) == false)
                                {
                                    writer.Write((float)bar.ekc);
                                }
                                else
                                {
                                    writer.Write((int)0);
                                }
                                if (double.IsNaN(bar.ekd) == false)
                                {
                                    writer.Write((float)bar.ekd);
                                }
                                else
                                {
                                    writer.Write((int)0);
                                }
                                if (double.IsNaN(bar.eke) == false)
                                {
                                    writer.Write((float)bar.eke);
                                }
                                else
                                {
                                    writer.Write((int)0);
                                }
                                // The five ints and the final float complete the record: 4 key +
                                // 16 price + 20 int + 4 float = 44 bytes, the size ReadSeries uses
                                // to find the tail.
                                writer.Write((int)bar.ekf);
                                writer.Write((int)bar.ekg);
                                writer.Write((int)bar.ekh);
                                writer.Write((int)bar.eki);
                                writer.Write((int)bar.ekj);
                                writer.Write((float)bar.ekk);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The five windows are returned here as SeriesBase, so AverageWindow converts to it; the
        /// properties below return the same objects as AverageWindow.
        /// </summary>
        public SeriesBase ShortAverage
        {
            get { return bfd; }
        }
        public SeriesBase FiveMinuteAverage
        {
            get { return bfe; }
        }
        public SeriesBase TenMinuteAverage
        {
            get { return bff; }
        }
        public SeriesBase ThirtyMinuteAverage
        {
            get { return bfg; }
        }
        public SeriesBase DefaultAverage
        {
            get { return bfh; }
        }

        public AverageWindow ShortWindow
        {
            get { return bfd; }
        }
        public AverageWindow FiveMinuteWindow
        {
            get { return bfe; }
        }
        public AverageWindow TenMinuteWindow
        {
            get { return bff; }
        }
        public AverageWindow ThirtyMinuteWindow
        {
            get { return bfg; }
        }
        public AverageWindow DefaultWindow
        {
            get { return bfh; }
        }

        /// <summary>
        /// Both values come from eka of the last and first bars and throw once Dispose has set bgq
        /// to null.
        /// </summary>
        public override int LastValue
        {
            get { return bgq[bgs - 1].eka; }
        }
        public override int FirstValue
        {
            get { return bgq[0].eka; }
        }

        public override void Dispose()
        {
            // Dispose needs a finished load, since the windows are created only at the end of
            // ReadSeries.
            bfd.bij();
            bfe.bij();
            bff.bij();
            bfg.bij();
            bfh.bij();

            /*释放缓冲 */
            bgq = null;

            bgi = true;
        }
    }
}
