/*
 * Replays a recorded market-data log as if it were arriving live. LoadRecording reads the binary
 * log into a list of timed records and builds a table from board numbers to stock codes.
 * StartPlayback then starts a background thread whose run loop sleeps until each record's time on
 * a scaled clock and queues the record to the dispatcher for its cell. That clock is replay_rate
 * times the real ticks elapsed since init2, added to init. Pause, seek and cancel requests from
 * the UI thread are flags that the loop polls; the accessor methods read and write the position,
 * flags and clock bases under index_sync. A forward seek runs set_board, which applies every
 * record up to the target straight to the cells and charts before playback goes on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using App.Charts;
using AppContext = App.Charts.AppContext;
using App.Core;
using App.Data;
using App.StockListEditor;
using Modes;

namespace App.Import
{
    // ログファイルからのシミュレーション
    internal partial class ReplaySession : MarketDataClient
    {
        // 板情報記録
        List<TimedColor> orders;

        // 板情報番号・証券コード・市場変換table
        Dictionary<int, string> numbertomarket;

        // シミュレーション開始日時
        DateTime start_time;

        // シミュレーション終了日時
        DateTime end_time;

        // 板情報読み出し用のカウンタの初期値
        long init;

        // 現実時間計算用のカウンタの初期値
        long init2;

        // 現在いる板情報の位置
        int index;

        // シミュレーション板情報の数
        int records;

        // シミュレーションをキャンセルしたか
        bool cancel;

        // シミュレーションを一時停止しているか
        bool pausing;

        // 現在時間指定で移動された
        bool forced_positioning;

        // 移動先の位置（割合）
        double seek_position;

        // シミュレーションスレッド
        Thread replay_thread;

        /// <summary>
        /// Handle given to StartPlayback; a zero handle there means the thread is not started.
        /// </summary>
        IntPtr viewer_to_set;

        // シミュレーションの速度
        double replay_rate = 1.0;

        // lock object
        readonly object index_sync = new object();

        public ReplaySession()
        {
            // Empty until a log is loaded; LoadRecording replaces the list only after the whole
            // file has been read.
            orders = new List<TimedColor>();
            // Stays today's date until LoadRecording reads the log's date and the first record's
            // time-of-day.
            start_time = DateTime.Today;
        }

        // ログから板情報を読み出す
        public bool LoadRecording(string filename)
        {
            // Records are collected locally, so a read that throws returns false and leaves the
            // previously loaded records in orders.
            List<TimedColor> replayed = new List<TimedColor>();
            List<int> symbols = new List<int>();
            using (FileStream fs = new FileStream(filename,
                                                  FileMode.Open,
                                                  FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                try
                {
                    // The header is a date id followed by a symbol count and that many 32-bit
                    // symbol entries; the records follow to the end of the stream.
                    int id = br.ReadInt32();
                    start_time = ClockHelper.DateFromId(id);

                    int symbol_num = br.ReadInt32();
                    for (int i = 0; i < symbol_num; i++)
                    {
                        symbols.Add(br.ReadInt32());
                    }

                    // The bar is advanced once each time the read position passes another tenth of
                    // the file, giving ten steps.
                    StatusProgress.ProgressBar.Maximum = 10;
                    StatusProgress.ProgressBar.Value = 0;
                    StatusProgress.StatusText
                        = "ザラバ記録ファイルからザラバ情報を再現します";
                    SplitterHelper.MainForm.Refresh();
                    SplitterHelper.MainForm.ResumeLayout(true);
                    int loop_num = 0;
                    int show_time = 1;
                    while (fs.Position < fs.Length)
                    {
                        // Each record is a 4-byte packed time, a 2-byte board number, a 3-byte
                        // big-endian item index (CellBinding.sourceId), a 1-byte length and that
                        // many quote bytes.
                        loop_num = br.ReadInt32();
                        ushort number = br.ReadUInt16();

                        byte[] local_time = br.ReadBytes(3);
                        // Example: bytes 0x01, 0x02, 0x03 give (1 << 16) + (2 << 8) + 3 = 65536 +
                        // 512 + 3 = 66051.
                        int time = (local_time[0] << 16) +
                                   (local_time[1] << 8) +
                                   local_time[2];
                        byte bite = br.ReadByte();
                        // A stream that ends inside a fixed-size field makes ReadInt32 or
                        // ReadUInt16 throw, which the catch below turns into false; ReadBytes
                        // returns a shorter array instead of throwing.
                        byte[] quotes = br.ReadBytes(bite);

                        replayed.Add(new TimedColor(TimedColor.UnpackTime(loop_num),
                                                    number,
                                                    time,
                                                    quotes));

                        // Example: for a 1000-byte file the bar steps once the position passes
                        // 100, then 200, and so on up to 1000.
                        if (fs.Position > (fs.Length * show_time / 10L))
                        {
                            StatusProgress.ProgressBar.Value += 1;
                            show_time++;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading clears the status text and progress and reports
                    // failure without touching the symbol list or the board table.
                    StatusProgress.StatusText = "";
                    StatusProgress.ProgressBar.Value = 0;
                    return false;
                }
            }

            // The board table below is built from WatchList.Items after this call, so it reflects
            // the list as it stands once the log's symbols have been selected.
            MainDialogHost.SelectSymbols(symbols);
            // The ranking grid gets one row per stock of the log's list, as after loading a list.
            App.Grid.SheetOutput.FillRows();

            this.numbertomarket = new Dictionary<int, string>();
            foreach (WatchItem table in WatchList.Items)
            {
                // Each item's order value must be unique: Dictionary.Add throws on a repeated key,
                // and this part is outside the try block.
                this.numbertomarket.Add(table.order, table.code);
            }

            orders = replayed;
            lock (index_sync)
            {
                // GetTimeAtFraction may be called before run starts.
                this.records = orders.Count;
            }
            // シミュレーション開始日時更新
            if (this.orders.Count > 0)
            {
                // Combines the log's day with the first record's time of day; for example, a first
                // record at 09:00:00.120 makes start_time the log's day at 09:00:00.120.
                start_time = new DateTime(start_time.Year,
                                          start_time.Month,
                                          start_time.Day,
                                          this.orders[0].Time.Hour,
                                          this.orders[0].Time.Minute,
                                          this.orders[0].Time.Second,
                                          this.orders[0].Time.Millisecond);

                // シミュレーション終了日時更新
                DateTime dt = this.orders[orders.Count - 1].Time;
                // Uses start_time's date, which is the log's day by now, with the last record's
                // time of day, so both ends of the session fall on the same day.
                end_time = new DateTime(start_time.Year,
                                        start_time.Month,
                                        start_time.Day,
                                        dt.Hour,
                                        dt.Minute,
                                        dt.Second,
                                        dt.Millisecond);

                // 正常終了処理
                StatusProgress.StatusText = "";
                StatusProgress.ProgressBar.Value = 0;
                return true;
            }

            // An empty log still replaces orders with the empty list and sets records to zero
            // before reporting failure.
            StatusProgress.StatusText = "";
            StatusProgress.ProgressBar.Value = 0;
            return false;
        }

        public override void Shutdown()
        {
            // The dispatcher is stopped and cleared and cancel is set before the join, so the loop
            // exits on its next check and stops queueing writes for the cells disposed below.
            disposed = true;
            dispatcher.SetStopping(true);
            dispatcher.Clear();
            cancel = true;

            stop_replay_thread();

            // Every cell of every sheet is disposed, then the sheet itself.
            foreach (string exchange_name in groups.Keys)
            {
                QuoteSheet exchange_set = groups[exchange_name];
                foreach (string symbol in exchange_set.Cells.Keys)
                {
                    CellBinding symbol_set = exchange_set.Cells[symbol];
                    symbol_set.Dispose();
                }

                exchange_set.Dispose();
            }

            BoardPlayer.Paused = true;
        }

        // シミュレーションスレッドの終了を待つ（cancel を立ててから呼ぶ）
        private void stop_replay_thread()
        {
            // Null when playback was never started or was already stopped, so calling this again
            // does nothing.
            if (replay_thread != null)
            {
                // The loop checks cancel at least once a second; a thread stuck in an Invoke
                // to the UI thread (which is the caller here) is aborted.
                if (!replay_thread.Join(3000))
                {
                    replay_thread.Abort();
                }
                replay_thread = null;
            }
        }

        // 開始日時を返す
        public DateTime GetSessionDate()
        {
            return start_time;
        }

        // 開始日時に戻ると同時に板情報の位置をリセットする
        public DateTime RestartAndGetDate()
        {
            // The run loop compares the position it read before waiting with the current one, so
            // resetting it here makes the loop drop the record it was waiting on and start again
            // from the first.
            lock (index_sync)
            {
                index = 0;
            }
            // The stocks start afresh: running values left from later in the log would make every
            // volume below the old maximum be dropped. Open price, share unit and previous close
            // are taken once by their cells and are kept.
            foreach (QuoteSheet exchange_set in groups.Values)
            {
                exchange_set.Volume = 0;
                exchange_set.CurrentPrice = 0;
                exchange_set.HighPrice = 0;
                exchange_set.LowPrice = 0;
                exchange_set.BidPrice = 0;
                exchange_set.AskPrice = 0;
                exchange_set.VwapPrice = 0;
                // With IsReady true, the next volume record only sets the baseline volume instead
                // of being recorded as a trade, since there is no earlier volume from this run to
                // compare with.
                exchange_set.IsReady = true;
            }
            // The position and the stocks' running values are reset here; the clock bases stay as
            // they were until ResumeClock sets them again.
            return this.start_time;
        }

        // 終了日時を返す
        public DateTime GetSessionEnd()
        {
            return end_time;
        }

        /// <summary>
        /// Returns five seconds of log time before the first record, matching the clock base that
        /// run starts from.
        /// </summary>
        public DateTime StartPlayback(IntPtr handler)
        {
            viewer_to_set = handler;
            if (viewer_to_set == IntPtr.Zero)
            {
                return DateTime.MinValue;
            }

            // A background thread does not keep the process alive when the main window closes.
            replay_thread = new Thread(this.run);
            replay_thread.IsBackground = true;
            replay_thread.Priority = ThreadPriority.AboveNormal;
            // cancel is cleared before Start so that a flag left set by an earlier Shutdown does
            // not end the new loop at once.
            cancel = false;
            replay_thread.Start();

            try
            {
                // AddSeconds throws when the result would fall before DateTime.MinValue; that case
                // returns MinValue.
                return start_time.AddSeconds(-5);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        // 再生速度と時計の基準を設定する
        public void SetClockState(double playrate, long stamp, long start)
        {
            // Rate and both bases change together under the lock, so time_calc never combines an
            // old base with a new rate. Example: rate 2, init at log 10:00:00 and init2 at the
            // current tick; three real seconds later time_calc gives 10:00:06.
            lock (index_sync)
            {
                replay_rate = playrate;
                init2 = stamp;
                init = start;
            }
        }

        /// <summary>
        /// Also clears pausing, which lets the loop leave its 500 ms pause wait with the clock
        /// rebased to the given stamps.
        /// </summary>
        public void ResumeClock(long stamp, long start)
        {
            lock (index_sync)
            {
                init2 = stamp;
                init = start;
                pausing = false;
            }
        }

        /// <summary>
        /// The run loop polls this flag every 500 ms while it is set; clearing it here keeps the
        /// clock bases as they were.
        /// </summary>
        public void SetPaused(bool by_user)
        {
            lock (index_sync)
            {
                pausing = (by_user);
            }
        }

        private bool is_replay_paused()
        {
            bool result;
            lock (index_sync)
            {
                result = (pausing);
            }
            return result;
        }

        /// <summary>
        /// The run loop checks the flag before each record and, after the last record, while it
        /// waits; it then runs set_board with this fraction and clears the flag.
        /// </summary>
        public void RequestSeek(bool flag, double rate)
        {
            lock (index_sync)
            {
                forced_positioning = flag;
                seek_position = rate;
            }
        }

        private bool is_seek_requested()
        {
            bool result;
            lock (index_sync)
            {
                result = forced_positioning;
            }
            return result;
        }

        // quotation-time converted from percentage
        public DateTime GetTimeAtFraction(double number)
        {
            // The fraction is mapped onto record positions and truncated. Example: with 101
            // records, 0.5 gives position 50 and 1.0 gives position 100, the last record.
            DateTime dt;

            lock (index_sync)
            {
                int index = (int)(number * (records - 1));
                dt = orders[index].Time;
                // Only the time of day comes from the record; the date comes from start_time, so
                // the result lies on the log's day.
                dt = new DateTime(start_time.Year,
                                                    start_time.Month,
                                                    start_time.Day,
                                                    dt.Hour,
                                                    dt.Minute,
                                                    dt.Second,
                                                    dt.Millisecond);
            }

            return dt;
        }

        // 割合を返す
        public double GetProgress()
        {
            double current;

            lock (index_sync)
            {
                // Example: at position 25 of 100 records the result is 0.25. With no records, 0.0
                // / 0.0 gives NaN instead of throwing.
                current = (double)index / (double)records;
            }

            return current;
        }

        // 板情報のセット
        private void set_board()
        {
            // Seeking backwards does nothing here because the loop only moves forward from the
            // current index. The fraction maps onto the records as in GetTimeAtFraction, so the
            // slider's end stops at the last record, which run then plays.
            int limit = (int)(seek_position * (records - 1));

            // text and flag for detail selection
            string text = "";
            bool exist = false;

            byte[] message = new byte[1];

            // A throwaway cell so the variable is assigned before the first matching record sets
            // it.
            CellBinding symbol_set = new CellBinding("ttt", null, Region.Text);

            double price;
            TimedColor record;
            QuoteSheet exchange_set;

            // Set from the current record so the seek time and the clock bases at the end have a
            // value even when no record is applied.
            DateTime time = orders[index].Time;
            time = new DateTime(start_time.Year,
                                start_time.Month,
                                start_time.Day,
                                time.Hour,
                                time.Minute,
                                time.Second,
                                time.Millisecond);

            // Ten steps are taken for the record loop and one for each sheet in the write-out
            // loop.
            StatusProgress.SetMaximum(11 + groups.Count);

            int start = index;
            int show_time = 0;

            // 書き込み待ちがなくなるまで待つ
            while (dispatcher.Count != 0)
            {
                Thread.Sleep(200);
            }

            while (index < limit)
            {
                // Example: start 0 and limit 200 step the bar at index 1, 21, 41 and so on up to
                // 181, ten steps in all.
                if ((10d * (index - start) / (limit - start)) > show_time)
                {
                    show_time++;
                    StatusProgress.Step();
                }

                record = orders[index++];

                time = record.Time;
                time = new DateTime(start_time.Year,
                                                             start_time.Month,
                                                             start_time.Day,
                                                             time.Hour,
                                                             time.Minute,
                                                             time.Second,
                                                             time.Millisecond);
                int sec = ClockHelper.ToInt(time);
                foreach (CellOverlay tra in BoardPlayer.Items)
                {
                    // Advances each chart's bar until it reaches the record's minute, so charts
                    // line up with the jump target.
                    while (tra.PreviousItem.Time < sec)
                    {
                        // A bar with no volume (NaN or -1) gets the previous bar's close as both
                        // price arguments, with a volume of 0, or -1 when the previous bar's
                        // volume is -1 or lower.
                        if (tra.PreviousItem != null && tra.PreviousItem.PreviousBar != null)
                        {
                            if (double.IsNaN(tra.PreviousItem.Volume)
                              || tra.PreviousItem.Volume == -1.0)
                            {
                                if (!double.IsNaN(tra.PreviousItem.PreviousBar.Volume))
                                {
                                    BarRecord temp = tra.PreviousItem.PreviousBar;
                                    double plus = (temp.Volume > -1) ? 0 : -1;
                                    tra.PreviousItem.Append(temp.Close,
                                                            temp.Close,
                                                            plus,
                                                            true,
                                                            temp.Extra);
                                }
                            }
                        }

                        if (tra.PreviousItem != null)
                        {
                            tra.PreviousItem.IsEnabled = true;
                        }

                        // Moves the active series on by one bar and fetches the bars at the
                        // current offsets; the new bar stays disabled until the next pass enables
                        // it.
                        tra.ActiveSeries.Offset += 1;
                        // candle row setting
                        tra.PreviousItem = tra.ActiveSeries.GetOrCreateLevel(tra.ActiveSeries.Offset);
                        tra.NextItem = tra.DisplaySeries.GetOrCreateLevel(tra.DisplaySeries.Offset);
                        tra.PreviousItem.IsEnabled = false;
                    }
                }

                exist = false;
                // 板情報番号・シンボルテーブルに登録されているか調べる
                // (an item outside the table is logged with index 0xFFFFFF and is skipped)
                if ((numbertomarket.ContainsKey(record.Index) == true)
                  && (groups.ContainsKey(numbertomarket[record.Index]))
                  && record.Rgb < SettingsWriter.RssDefinition.Codes.Length)
                {
                    // All three checks passed: the board number maps to a code, that code has a
                    // sheet, and the record's code index lies inside the Codes table.
                    exchange_set = groups[numbertomarket[record.Index]];

                    string market_code;
                    market_code = SettingsWriter.RssDefinition.Codes[record.Rgb];
                    if (exchange_set.Cells.ContainsKey(market_code))
                    {
                        symbol_set = exchange_set.Cells[market_code];
                        message = record.Raw;
                        // 板情報があったかどうかを示すフラグ
                        exist = true;
                    }
                }

                if (exist)
                {
                    try
                    {
                        // Decodes with code page 932 and trims trailing NUL characters; if
                        // decoding fails, the record is skipped.
                        string decoded = Encoding.GetEncoding(932).GetString(message);
                        text = decoded.TrimEnd(new char[1]);
                    }
                    catch
                    {
                        exist = false;
                    }
                }

                // その時刻の板情報が存在する場合
                if (exist)
                {
                    // The cell's kind decides which running value of its sheet the record updates;
                    // each case may replace text with the value to display, and text is stored on
                    // the cell after the switch.
                    Region current_kind = symbol_set.kind;
                    switch (current_kind)
                    {
                        case Region.Volume:
                            {
                                price = 0;
                                // While IsReady is false a rising cumulative volume is recorded as a
                                // trade, signed -1 when the current price is below the best ask.
                                if (!symbol_set.config.IsReady)
                                {
                                    if (double.TryParse(text, out price)
                                        && price > symbol_set.config.Volume)
                                    {
                                        double sign = symbol_set.config.CurrentPrice
                                                    < symbol_set.config.AskPrice
                                                    ? -1
                                                    : 1;
                                        symbol_set.config.UpdateTradeOnly(price,
                                                                          sign,
                                                                          time);

                                        // Example: a cumulative volume of 1500 with a share unit
                                        // of 100 is shown as 15. A volume not above the stored one
                                        // leaves the raw text to be shown.
                                        double temp_price = price / symbol_set.config.ShareUnit;
                                        // 表示価格を変える
                                        text = temp_price.ToString();
                                    }
                                }
                                else
                                {
                                    // With IsReady true, the first volume only sets the baseline.
                                    // IsReady is then cleared even when the text does not parse,
                                    // so later rising volumes are recorded as trades.
                                    if (double.TryParse(text, out price)
                                        && price > symbol_set.config.Volume)
                                    {
                                        symbol_set.config.Volume = price;
                                        //表示価格を変える
                                        double temp_price = price / symbol_set.config.ShareUnit;
                                        text = temp_price.ToString();
                                    }
                                    symbol_set.config.IsReady = false;
                                }
                            }
                            break;

                        case Region.VolWap:
                            price = 0;
                            // Only positive values update the value; anything else leaves the raw
                            // text to be shown.
                            if (double.TryParse(text, out price) && price > 0)
                            {
                                symbol_set.config.UpdateValueOnly(price);
                            }
                            break;

                        case Region.CurrentPrice:
                            price = 0;
                            if (double.TryParse(text, out price) && price > 0)
                            {
                                symbol_set.config.CurrentPrice = price;
                                // With UseCombinedSession set, the price is stored but the time is
                                // not updated.
                                if (!symbol_set.config.UseCombinedSession)
                                {
                                    symbol_set.config.UpdateTimeOnly(time);
                                }
                            }
                            break;

                        case Region.ScaledPrice:
                            price = 0;
                            if (double.TryParse(text, out price) && price > 0)
                            {
                                // Example: 250000 with a share unit of 100 is shown as 2500; text
                                // that is not a positive number is shown as it is.
                                price /= symbol_set.config.ShareUnit;
                                text = price.ToString();
                            }
                            break;

                        case Region.Quote:
                            price = 0;
                            if (double.TryParse(text, out price) && price > 0)
                            {
                                // The upper-limit side tracks BidPrice and reports a lower quote
                                // as current price; the other side tracks AskPrice and reports a
                                // higher one.
                                if (symbol_set.usesUpperLimit)
                                {
                                    // A quote moves the current price only during the intermediate
                                    // phase. Example: with BidPrice 500, an upper-limit quote of
                                    // 495 sets CurrentPrice to 495 and then BidPrice to 495.
                                    if (AppContext.BoardReader.IsIntermediatePhase
                                        && symbol_set.config.BidPrice > price)
                                    {
                                        symbol_set.config.CurrentPrice = price;
                                        symbol_set.config.UpdateTimeOnly(time);
                                    }
                                    symbol_set.config.BidPrice = price;
                                }
                                else
                                {
                                    if (AppContext.BoardReader.IsIntermediatePhase
                                        && symbol_set.config.AskPrice < price)
                                    {
                                        symbol_set.config.CurrentPrice = price;
                                        symbol_set.config.UpdateTimeOnly(time);
                                    }
                                    symbol_set.config.AskPrice = price;
                                }
                            }
                            break;

                        default:
                            // Switches again on the same kind for the remaining kinds; kinds not
                            // listed here only have their text stored.
                            switch (symbol_set.kind)
                            {
                                case Region.Text:
                                    if (symbol_set.groupRow > -1)
                                    {
                                        price = 0;
                                        double.TryParse(text, out price);
                                    }
                                    break;

                                case Region.HighPrice:
                                    price = 0;
                                    // The high only rises: a value that does not raise it, or does
                                    // not parse, puts the cell's previous text back, so the shown
                                    // high never drops.
                                    if (double.TryParse(text, out price) && price > symbol_set.config.HighPrice)
                                    {
                                        symbol_set.config.HighPrice = price;
                                    }
                                    else
                                    {
                                        text = symbol_set.text;
                                    }
                                    break;

                                case Region.LowPrice:
                                    price = 0;
                                    if (double.TryParse(text, out price) && price > 0)
                                    {
                                        //値段が0円でなく、最低値を下回っていたら
                                        if (symbol_set.config.LowPrice == 0
                                          || price < symbol_set.config.LowPrice)
                                        {
                                            symbol_set.config.LowPrice = price;
                                            // Leaves the switch before text is reset, so the new
                                            // low is shown.
                                            break;
                                        }
                                    }
                                    text = symbol_set.text;
                                    break;

                                case Region.OpenPrice:
                                    price = 0;
                                    if (double.TryParse(text, out price) && price > 0)
                                    {
                                        symbol_set.config.OpenPrice = price;
                                        // Open price, share unit and previous close are taken once,
                                        // after which the cell is treated as plain text.
                                        symbol_set.kind = Region.Text;
                                    }
                                    break;

                                case Region.ShareUnit:
                                    price = 0;
                                    if (double.TryParse(text, out price) && price > 0)
                                    {
                                        // Handled like the open price: the first positive value is
                                        // stored and the cell then becomes plain text.
                                        symbol_set.config.SetShareUnit(price);
                                        symbol_set.kind = Region.Text;
                                    }
                                    break;

                                case Region.PreviousClose:
                                    if (double.TryParse(text, out price) && price > 0)
                                    {
                                        // A value that does not parse or is not positive keeps the
                                        // cell's kind, so later records are tried again.
                                        symbol_set.config.SetPreviousClose(price);
                                        symbol_set.kind = Region.Text;
                                    }
                                    break;
                            }
                            break;
                    }
                    // Only the cell's stored text changes here; the spreadsheet cells are written
                    // once, in the loop below.
                    symbol_set.text = text;
                }
            }

            // Each linked cell gets its final text in one pass per sheet, and then the sheet's
            // indicators are written, rather than once for each applied record.
            foreach (QuoteSheet board in groups.Values)
            {
                foreach (CellBinding cr in board.Cells.Values)
                {
                    if (cr.isLinked)
                    {
                        cr.CellRange.Value = cr.text;
                    }
                }

                board.WriteAllIndicators();
                StatusProgress.Step();
            }

            StatusProgress.SetBusy(false);
            StatusProgress.SetMaximum(10);
            // The charts are moved to the last applied record's time.
            BoardPlayer.InvokeSeek(time);
            // Rebases the clock on the last applied record at the current real time, so the clock
            // continues from there at replay_rate; run rereads it after this method returns.
            init = time.Ticks;
            init2 = DateTime.Now.Ticks;
        }

        // 現時間の計算
        private DateTime time_calc()
        {
            DateTime current;
            lock (index_sync)
            {
                // The cast truncates. Example: rate 2.0, init at 10:00:00, and 1.5 real seconds
                // since init2 gives 10:00:03.
                current = new DateTime((long)(replay_rate * (DateTime.Now.Ticks - init2)
                                        + init));
            }
            return current;
        }

        // 現在の位置を返す
        private int readsome()
        {
            int result;
            lock (index_sync)
            {
                result = index;
            }
            return result;
        }

        /// <summary>
        /// Moves the position on by one under the lock and returns the new value.
        /// </summary>
        private int indexadd()
        {
            int result;
            lock (index_sync)
            {
                result = ++index;
            }
            return result;
        }

        // 残りのRecordがあるか
        private bool check_record()
        {
            bool result;
            lock (index_sync)
            {
                // False as soon as the position reaches the record count.
                result = (index < records);
            }

            return result;
        }

        // 次へ進み、最後のRecordを過ぎたか
        private bool last_slice()
        {
            bool val;
            lock (index_sync)
            {
                // Example: with 100 records, a position of 99 moves to 100 and gives true.
                val = ((++index) >= records);
            }
            return (val);
        }

        // メインの実行部分
        private void run()
        {
            // Clears any pause left from earlier playback before the countdown.
            SetPaused(false);

            DateTime now_starting = DateTime.Now;
            // The clock starts five seconds of log time before the first record, the same time
            // StartPlayback returned.
            DateTime now_time = start_time.AddSeconds(-5);
            this.init = now_time.Ticks;
            this.init2 = now_starting.Ticks;
            lock (index_sync)
            {
                this.index = 0;
                this.records = orders.Count;
            }

            SplitterHelper.NavigatorForm.SetPracticeSymbol(string.Format("{0:D}秒後に開始します", (int)(5.0 / replay_rate)));
            // The countdown is five log seconds in real time, truncated to whole seconds. Example:
            // rate 2 shows 2 and sleeps 2000 ms; rate 0.5 shows and waits 10 seconds.
            Thread.Sleep((int)(5.0 / replay_rate) * 1000);
            SplitterHelper.NavigatorForm.SetPracticeTicks(start_time.Ticks, end_time.Ticks);
            now_time = time_calc();
            int now_position = 0;
            TimedColor now = orders[0];

            // メインループ
            while (check_record() && !cancel)
            {
                while (!cancel && is_replay_paused())
                {
                    Thread.Sleep(500);
                }

                if (is_seek_requested())
                {
                    // set_board waits for the UI thread (StatusProgress and InvokeSeek use
                    // Invoke), and the UI thread takes index_sync in GetTimeAt, SetPaused and
                    // RequestSeek: holding the lock here would deadlock them, so it runs outside.
                    this.set_board();
                    lock (index_sync)
                    {
                        // set_board has rebased the clock, so the current replay time is read
                        // again before the flag is cleared.
                        now_time = time_calc();
                        forced_positioning = false;
                    }
                }

                // 再生を１回ずつ行う
                int position = this.readsome();
                now = orders[position];
                DateTime replaying_time = now.Time;
                // Milliseconds from the replay clock to the record's time of day, with dates
                // ignored. Example: clock 10:00:00.500 and record 10:00:02.100 give 100 - 500 +
                // 1000 * 2 = 1600.
                now_position = replaying_time.Millisecond - now_time.Millisecond
                             + 1000 * ((now.Time.Second - now_time.Second)
                             + 60 * ((now.Time.Minute - now_time.Minute)
                             + 60 * (now.Time.Hour - now_time.Hour)));

                // Long gaps are waited in one-second steps so pause, seek and cancel are checked
                // at least once a second. now_position counts replay milliseconds: the real wait
                // is that divided by the rate.
                if (now_position > 1000 * replay_rate)
                {
                    Thread.Sleep(1000);
                    // 再度、現実時間を読み込みなおす
                    now_time = time_calc();
                    continue;
                }
                else
                {
                    if (now_position > 0)
                    {
                        Thread.Sleep((int)(now_position / replay_rate));
                        now_time = time_calc();
                    }
                    else
                    {
                        // A record that is due or late is sent without waiting, so playback
                        // catches up after a slow stretch.
                        Thread.Sleep(0);
                    }
                }

                // A seek back (RestartAt) during the wait has moved the position to the start: the
                // record of the old position is not sent, and the first one is not skipped.
                if (this.readsome() != position)
                {
                    continue;
                }

                int board_no = now.Index;

                // Uses the same lookup as set_board; a record that does not map to a cell is not
                // sent, but the position still moves on.
                if (numbertomarket.ContainsKey(board_no)
                    && groups.ContainsKey(numbertomarket[board_no])
                    && now.Rgb < SettingsWriter.RssDefinition.Codes.Length)
                {
                    QuoteSheet esymbol = groups[numbertomarket[board_no]];
                    string symbol_id;
                    symbol_id = SettingsWriter.RssDefinition.Codes[now.Rgb];
                    if (esymbol.Cells.ContainsKey(symbol_id))
                    {
                        CellBinding symbol = esymbol.Cells[symbol_id];
                        DateTime time = new DateTime(start_time.Year,
                                                 start_time.Month,
                                                 start_time.Day,
                                                 now.Time.Hour,
                                                 now.Time.Minute,
                                                 now.Time.Second,
                                                 now.Time.Millisecond);
                        // The record's raw bytes, with its time placed on the log's day, are
                        // queued for the dispatcher instead of being written to the cell on this
                        // thread.
                        dispatcher.Enqueue(new WriteRequest(symbol, now.Raw, time));
                    }
                }

                if (last_slice())
                {
                    // After the last record the thread waits for a seek: a seek back (RestartAt)
                    // has moved the position to the start, and one forward takes the last record.
                    while (!cancel && !is_seek_requested())
                    {
                        Thread.Sleep(500);
                    }
                    lock (index_sync)
                    {
                        // Puts the position back on the last record after a forward seek;
                        // otherwise check_record would be false and the loop would end. A seek
                        // back has already moved it to the start, which the clamp leaves as it is.
                        index = Math.Min(index, records - 1);
                    }
                }
            }
            // メインループここまで
        }
    }
}
