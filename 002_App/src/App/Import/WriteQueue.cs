/*
 * Carries received quote values from producers to Excel cells through one background thread.
 * Producers call Enqueue, and Start launches Run, which takes requests one at a time and decodes
 * each byte array as code page 932 text. Run then updates the binding's QuoteSheet according to
 * the binding's region kind and writes the text to the linked cell when it differs from the cached
 * text. TryWriteGroup merges consecutive requests for the same market that have batch positions
 * into one write of the BidRange array. A changed bid or ask starts a chain of one-shot timers
 * that run Blink to flash the cell. The lock and the stopping flag are static, so every instance
 * shares them.
 */
namespace App.Import {
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>受け取った値を一つ一つセルへ反映するキューを管理します</summary>
    internal class WriteQueue {
        /// <summary>
        /// One lock serves every instance: it guards each queue and the stopping flag, so producers
        /// of different queues also wait on each other.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Because the flag is static, stopping one queue ends every running Run loop at its next
        /// check and makes every later Blink call return at once.
        /// </summary>
        private static bool stopping = false;
        private Queue<WriteRequest> queue;
        private IntPtr windowHandle;
        private Thread worker;
        /// <summary>
        /// All blink timers share this one delegate, and each timer gets its CellBinding as state.
        /// </summary>
        private static System.Threading.TimerCallback blinkCallback = new System.Threading.TimerCallback(Blink);
        private static int revision = 0; // デバッグ用
        private bool finished;

        /// <summary>点滅の短い間隔（ミリ秒）</summary>
        public static int ShortDelay = 200;

        /// <summary>点滅の長い間隔（ミリ秒）</summary>
        public static int LongDelay = 500;

        /// <summary>点滅の回数</summary>
        public static int DelayStep = 10;

        /// <summary>コンストラクタ</summary>
        public WriteQueue() {
            this.queue = new Queue<WriteRequest>();
        }

        /// <summary>対象値追加</summary>
        public void Enqueue(WriteRequest request) {
            // ロックする
            lock(syncRoot) {
                // キューに追加する
                this.queue.Enqueue(request);
            }
        }

        /// <summary>データを先頭から１つ取り出して削除</summary>
        /// <remarks>データがなかったら落ちます。Countは前もって調べてね</remarks>
        public WriteRequest Dequeue() {
            WriteRequest request;

            // ロックする
            lock(syncRoot) {
                // キューから取り出す
                request = this.queue.Dequeue();
            }

            return request;
        }

        /// <summary>キューの先頭にあるデータを削除せずに値を得る</summary>
        public WriteRequest Peek() {
            WriteRequest request;

            // ロックする
            lock(syncRoot) {
                // Returns null on an empty queue instead of throwing.
                request = (this.queue.Count > 0 ? this.queue.Peek() : null);
            }

            return request;
        }

        /// <summary>内包するオブジェクトの数を得る</summary>
        public int Count {
            get
            {
                int count;

                // ロックする
                lock(syncRoot) {
                    count = this.queue.Count;
                }

                return count;
            }
        }

        /// <summary>反映待ちのデータをすべて捨てる</summary>
        public void Clear() {
            // ロックする
            lock(syncRoot) {
                // Only requests still waiting are dropped; a request Run has already taken is
                // still processed.
                this.queue.Clear();
            }
        }

        /// <summary>停止フラグを設定する</summary>
        public void SetStopping(bool value) {
            // ロックする
            lock(syncRoot) {
                // Stop sets this flag to true and nothing else here clears it. Run returns at once
                // while it is true, so it must be set to false before a restart.
                stopping = value;
            }

            return;
        }

        /// <summary>停止フラグを取得する</summary>
        public static bool Stopping {
            get
            {
                bool value;

                // ロックする
                lock(syncRoot) {
                    value = stopping;
                }

                return value;
            }
        }

        /// <summary>デバッグ用のカウントプロパティ</summary>
        public static int Revision {
            get
            {
                return revision;
            }

            set
            {
                // The setter ignores the assigned value and adds one, so any assignment counts as
                // one event.
                revision++;
            }
        }

        /// <summary>スレッドからデータを反映させる処理を開始する</summary>
        /// <remarks>このクラスを使うクラスがこのメソッドを呼びます</remarks>
        public void Start(IntPtr handle) {
            // With a zero handle no thread starts, and the queue only collects requests.
            this.windowHandle = handle;
            if (windowHandle == IntPtr.Zero) {
                return;
            }

            this.worker = new Thread(new ThreadStart(this.Run));
            // As a background thread, the worker does not keep the process alive after the
            // foreground threads end.
            this.worker.IsBackground = true;
            this.worker.Priority = ThreadPriority.AboveNormal;
            this.worker.Start();
        }

        public void Stop() {
            if (this.worker != null) {
                // The flag is set first, so blink timers that fire later also return without
                // changing colours.
                this.SetStopping(true);
                this.worker.Abort();
                this.worker = null;
            }
        }

        /// <summary>値が反映されるスレッド部分</summary>
        public void Run() {
            // 速度向上のために一部処理をベタ書き
            while(!Stopping && this.Count == 0) {
                // Polls every 100 ms until a request arrives or stopping is set; nothing wakes the
                // thread earlier.
                Thread.Sleep(100);
            }

            if (Stopping) {
                this.finished = true;
                return;
            }

            WriteRequest request = this.Dequeue();
            CellBinding binding;

            bool decoded = true;
            string text = "";
            byte[] data = null;
            double value = 0;

            while(!Stopping) {
                binding = request.binding;
                data = request.data;
                decoded = true;

                try {
                    // Bytes are decoded with code page 932 and trailing NUL characters are
                    // removed. If decoding fails, including on null data, decoded stays false and
                    // the request is dropped without touching the sheet or the cell.
                    text = System.Text.Encoding.GetEncoding(932).GetString(data).TrimEnd('\0');
                } catch {
                    decoded = false;
                }

                // メモリが化ける？ことがあるので、読めなかった値は反映しない
                if (decoded) {
                    // Each case updates the QuoteSheet and settles the final text. A case
                    // suppresses the cell write at the end by setting text back to binding.text.
                    switch (binding.kind) {
                    case Region.Volume:
                        value = 0;
                        // The first trade value after IsReady only seeds Volume. No depth
                        // row is shifted and no trade is recorded for it.
                        if (binding.config.IsReady) {
                            if (double.TryParse(text, out value) && value > binding.config.Volume) {
                                binding.config.Volume = value;
                                text = (value / binding.config.ShareUnit).ToString();
                            }

                            // IsReady is cleared even when the text did not parse or was not
                            // higher. In those cases the raw decoded text, not a share count, goes
                            // to the cell.
                            binding.config.IsReady = false;
                        } else {
                            double sign;
                            int columns, length;

                            // Only a rising cumulative value counts as a new trade. Equal or lower
                            // values leave the depth table and the shown text untouched.
                            if (double.TryParse(text, out value) && value > binding.config.Volume) {
                                // A trade at a price below AskPrice gets sign -1, otherwise +1.
                                // The sign is stored with the price and the quantity in the new
                                // depth row.
                                sign = (binding.config.CurrentPrice < binding.config.AskPrice ? -1 : 1);

                                // Depth rows are written only when the sheet has an AskRange; the
                                // trade is recorded either way.
                                if (binding.config.HasAskRange) {
                                    columns = binding.config.DepthColumns;
                                    length = binding.config.DepthValues.Length;

                                    try {
                                        // 配列を後ろへずらして（要素は8バイトのdouble）
                                        Buffer.BlockCopy(binding.config.DepthValues, 0, binding.config.DepthValues, columns * 8, (length - columns) * 8);

                                        // The shift moves every row down one and drops the last
                                        // row. Row 0 keeps its old values in the middle columns,
                                        // and only its first and last columns are replaced.
                                        // Example: with 4 columns, (length - 4) * 8 bytes are
                                        // copied to byte offset 32.
                                        binding.config.DepthValues[0, 0] = sign * binding.config.CurrentPrice;
                                        // Quantity is the increase over the previous cumulative
                                        // value in share units. Example: 1500 after 1200 with
                                        // ShareUnit 100 gives 3. Volume is still the old
                                        // value here, so the update must come after this line.
                                        binding.config.DepthValues[0, columns - 1] = sign * (value - binding.config.Volume) / binding.config.ShareUnit;

                                        // One assignment writes the whole array to the sheet
                                        // range. An exception in the shift or in this write is
                                        // caught, and the trade is still recorded.
                                        binding.config.AskRange.Value = binding.config.DepthValues;
                                    } catch(Exception ex) {
                                        string trace = ex.StackTrace;
                                    }
                                }

                                // This branch does not assign Volume itself, so the rising-value
                                // test above depends on UpdateTrade moving Volume to the new
                                // cumulative value.
                                binding.config.UpdateTrade(value, sign, request.timestamp);
                                // The cell shows the cumulative value in share units, so 150000
                                // with ShareUnit 100 shows 1500.
                                text = (value / binding.config.ShareUnit).ToString();
                            } else {
                                text = binding.text;
                            }
                        }

                        break;
                    case Region.VolWap:
                        value = 0;
                        // Only a positive value reaches WriteLastPrice; the decoded text is still
                        // written to the cell below.
                        if (double.TryParse(text, out value) && value > 0) {
                            binding.config.WriteLastPrice(value);
                        }

                        break;
                    case Region.CurrentPrice:
                        value = 0;
                        if (double.TryParse(text, out value) && value > 0) {
                            binding.config.CurrentPrice = value;
                            // In a combined session, current price values do not move the snapshot
                            // time.
                            if (!binding.config.UseCombinedSession) {
                                binding.config.UpdateSnapshotTime(request.timestamp);
                            }
                        }

                        break;
                    case Region.ScaledPrice:
                        value = 0;
                        bool numeric = double.TryParse(text, out value);
                        // A positive value is shown in share units; zero, negative values and
                        // non-numbers keep their text.
                        if (numeric && value > 0) {
                            value /= binding.config.ShareUnit;
                            text = value.ToString();
                        }

                        // Once TryWriteGroup has written this value into the batch array, caching
                        // the text makes the per-cell write below see no change and skip it.
                        if (binding.groupRow > -1 && numeric && this.TryWriteGroup(binding, value)) {
                            binding.text = text;
                        }

                        break;
                    case Region.Quote:
                        value = 0;
                        if (double.TryParse(text, out value) && value > 0) {
                            // usesUpperLimit selects the bid side, where the value is compared
                            // with and stored as BidPrice; otherwise AskPrice is used.
                            if (binding.usesUpperLimit) {
                                // 点滅の開始
                                if (binding.BlinkCount < 0) {
                                    // The first positive quote after construction only arms
                                    // blinking by moving BlinkCount from -1 to 0, so the cell does
                                    // not flash for it.
                                    binding.BlinkCount = 0;
                                } else if (binding.isLinked && binding.BlinkStep == -1 && binding.config.BidPrice != value) {
                                    // A blink starts only for a linked cell that is not already
                                    // blinking and whose price changed. BlinkStep 0 and BlinkCount
                                    // DelayStep give DelayStep colour changes. The timer fires at
                                    // once with period -1, and Blink schedules the later steps
                                    // itself.
                                    binding.BlinkStep = 0;
                                    binding.BlinkCount = DelayStep;
                                    binding.StartTimer(blinkCallback, binding, 0, -1);
                                }

                                // In the intermediate phase, a bid below the stored bid also
                                // becomes the current price, with its time.
                                if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && binding.config.BidPrice > value) {
                                    binding.config.CurrentPrice = value;
                                    binding.config.UpdateSnapshotTime(request.timestamp);
                                }

                                binding.config.BidPrice = value;
                            } else {
                                // 点滅の開始
                                if (binding.BlinkCount < 0) {
                                    binding.BlinkCount = 0;
                                } else if (binding.isLinked && binding.BlinkStep == -1 && binding.config.AskPrice != value) {
                                    binding.BlinkStep = 0;
                                    binding.BlinkCount = DelayStep;
                                    binding.StartTimer(blinkCallback, binding, 0, -1);
                                }

                                // In the intermediate phase, an ask above the stored ask also
                                // becomes the current price, with its time.
                                if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && binding.config.AskPrice < value) {
                                    binding.config.CurrentPrice = value;
                                    binding.config.UpdateSnapshotTime(request.timestamp);
                                }

                                binding.config.AskPrice = value;
                            }
                        }

                        if (binding.groupRow > -1 && this.TryWriteGroup(binding, value)) {
                            binding.text = text;
                        }

                        break;
                    default:
                        switch (binding.kind) {
                        case Region.Text:
                            // An ungrouped Text binding needs no sheet update, so its text goes
                            // straight to the cell below.
                            if (binding.groupRow > -1) {
                                value = 0;
                                if (double.TryParse(text, out value) && this.TryWriteGroup(binding, value)) {
                                    binding.text = text;
                                }
                            }

                            break;
                        case Region.HighPrice: // 高値更新
                            value = 0;
                            // Only a value above the stored HighPrice is kept and passed to
                            // WriteCell. Anything else keeps the cached text, so the cell is not
                            // rewritten.
                            if (double.TryParse(text, out value) && value > binding.config.HighPrice) {
                                binding.config.HighPrice = value;
                                binding.config.WriteCell(6, value);
                            } else {
                                text = binding.text;
                            }

                            break;
                        case Region.LowPrice: // 安値更新
                            value = 0;
                            // A stored LowPrice of 0 means no low yet, so the first positive value
                            // becomes the low; after that only a lower positive value replaces it.
                            if (double.TryParse(text, out value) && value > 0 && (binding.config.LowPrice == 0 || value < binding.config.LowPrice)) {
                                binding.config.LowPrice = value;
                                binding.config.WriteCell(7, value);
                            } else {
                                text = binding.text;
                            }

                            break;
                        case Region.OpenPrice:
                            value = 0;
                            if (double.TryParse(text, out value) && value > 0) {
                                binding.config.OpenPrice = value;
                                // OpenPrice, ShareUnit and PreviousClose are handled specially only
                                // until their first positive value. After that the binding is
                                // treated as a plain row.
                                binding.kind = Region.Text; // 通常の行に戻す
                                binding.config.WriteCell(5, value);
                                break;
                            }

                            break;
                        case Region.ShareUnit:
                            value = 0;
                            if (double.TryParse(text, out value) && value > 0) {
                                // Once a positive unit is set the binding becomes a plain Text
                                // row, and later unit values no longer reach SetShareUnit.
                                binding.config.SetShareUnit(value);
                                binding.kind = Region.Text; // 通常の行に戻す
                            }

                            break;
                        case Region.PreviousClose:
                            // As with ShareUnit, only the first positive value reaches
                            // SetPreviousClose.
                            if (double.TryParse(text, out value) && value > 0) {
                                binding.config.SetPreviousClose(value);
                                binding.kind = Region.Text;
                            }

                            break;
                        }

                        break;
                    }

                    try {
                        // The write happens only for a linked binding whose final text differs
                        // from the cached one. Afterwards binding.text holds the cell's displayed
                        // text as Excel formats it, and later comparisons use that. Any COM error
                        // is ignored and the request is dropped.
                        if (binding.isLinked && !text.Equals(binding.text)) {
                            // 有効にしている場合
                            binding.CellRange.Value = text;
                            binding.text = (string)binding.CellRange.Text;
                        }
                    } catch {
                    }
                }

                // Between requests the worker polls every 100 ms, and it ends here if stopping is
                // set while the queue is empty.
                while(this.Count == 0) {
                    Thread.Sleep(100);

                    if (Stopping) {
                        this.finished = true;
                        return;
                    }
                }

                // 他のスレッドに処理を譲る
                Thread.Sleep(0);

                // キューから取り出す
                request = this.Dequeue();
            }

            // Reached when stopping is set while requests keep arriving. The request just taken is
            // not processed, and the rest stay queued.
            this.finished = true;
        }

        /// <summary>同じ銘柄の後続の値をまとめて配列に書き込み、一度に反映します</summary>
        private bool TryWriteGroup(CellBinding binding, double value) {
            // Batching happens only when the next queued request also has a batch position and the
            // same MarketCode. Otherwise the method returns false and the caller writes its own
            // cell.
            if (this.Count > 0) {
                int marketCode = binding.config.MarketCode;

                // 先頭を削除せずに確認
                WriteRequest next = this.Peek();
                CellBinding nextBinding = next.binding;
                if (nextBinding.groupRow > -1 && nextBinding.config.MarketCode == marketCode) {
                    object[,] values = null;
                    try {
                        // Reads the current contents of BidRange as an object[,] and puts this
                        // binding's value at its position. For a multi-cell range Excel returns a
                        // 1-based array, so groupRow and groupColumn are positions in that array.
                        // If the read fails or gives no array, values stays null and false is
                        // returned.
                        values = binding.config.BidRange.Value as object[,];
                        if (values != null) {
                            values[binding.groupRow, binding.groupColumn] = value;
                        }
                    } catch {
                        // 範囲を扱えなければ個別に書き込む
                        values = null;
                    }

                    if (values != null) {
                        double parsed;
                        string decodedText;

                        try {
                            // Decodes the peeked request the same way Run does. A ScaledPrice
                            // value is divided by ShareUnit, and a Quote value gets the same blink
                            // and bid or ask update as in Run. Other kinds only have their number
                            // placed in the array, without the QuoteSheet updates Run would make.
                            decodedText = System.Text.Encoding.GetEncoding(932).GetString(next.data).TrimEnd('\0');
                            if (double.TryParse(decodedText, out parsed)) {
                                values[nextBinding.groupRow, nextBinding.groupColumn] = (nextBinding.kind == Region.ScaledPrice ? parsed / nextBinding.config.ShareUnit : parsed);

                                if (nextBinding.kind == Region.Quote && parsed > 0) {
                                    if (nextBinding.usesUpperLimit) {
                                        if (nextBinding.BlinkCount < 0) {
                                            nextBinding.BlinkCount = 0;
                                        } else if (nextBinding.isLinked && nextBinding.BlinkStep == -1 && nextBinding.config.BidPrice != parsed) {
                                            nextBinding.BlinkStep = 0;
                                            nextBinding.BlinkCount = DelayStep;
                                            nextBinding.StartTimer(blinkCallback, nextBinding, 0, -1);
                                        }

                                        if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && nextBinding.config.BidPrice > parsed) {
                                            nextBinding.config.CurrentPrice = parsed;
                                            nextBinding.config.UpdateSnapshotTime(next.timestamp);
                                        }

                                        nextBinding.config.BidPrice = parsed;
                                    } else {
                                        if (nextBinding.BlinkCount < 0) {
                                            nextBinding.BlinkCount = 0;
                                        } else if (nextBinding.isLinked && nextBinding.BlinkStep == -1 && nextBinding.config.AskPrice != parsed) {
                                            nextBinding.BlinkStep = 0;
                                            nextBinding.BlinkCount = DelayStep;
                                            nextBinding.StartTimer(blinkCallback, nextBinding, 0, -1);
                                        }

                                        if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && nextBinding.config.AskPrice < parsed) {
                                            nextBinding.config.CurrentPrice = parsed;
                                            nextBinding.config.UpdateSnapshotTime(next.timestamp);
                                        }

                                        nextBinding.config.AskPrice = parsed;
                                    }
                                }
                            } else {
                                // 数値でなければそのまま書き込む
                                values[nextBinding.groupRow, nextBinding.groupColumn] = decodedText;
                            }
                        } catch {
                            // 配列への代入は表示に影響しないので握り潰す
                        }

                        // 書き込んだ要素をキューから外す
                        this.Dequeue();

                        // 同じ銘柄が続く限りまとめて処理する
                        while(this.Count != 0) {
                            // Takes requests while they have a batch position and the same
                            // MarketCode, so one sheet write covers the whole run. Example: three
                            // queued values for market 7 followed by one for market 8 are merged
                            // with the current value, and the market 8 value stays queued.
                            next = this.Peek();
                            nextBinding = next.binding;

                            if (nextBinding.groupRow <= -1 || nextBinding.config.MarketCode != marketCode) {
                                break;
                            }

                            // The request is removed before it is decoded, so one that fails in
                            // the try below is dropped by the continue.
                            this.Dequeue();
                            try {
                                decodedText = System.Text.Encoding.GetEncoding(932).GetString(next.data).TrimEnd('\0');
                                if (double.TryParse(decodedText, out parsed)) {
                                    values[nextBinding.groupRow, nextBinding.groupColumn] = (nextBinding.kind == Region.ScaledPrice ? parsed / nextBinding.config.ShareUnit : parsed);

                                    if (nextBinding.kind == Region.Quote && parsed > 0) {
                                        if (nextBinding.usesUpperLimit) {
                                            if (nextBinding.BlinkCount < 0) {
                                                nextBinding.BlinkCount = 0;
                                            } else if (nextBinding.isLinked && nextBinding.BlinkStep == -1 && nextBinding.config.BidPrice != parsed) {
                                                nextBinding.BlinkStep = 0;
                                                nextBinding.BlinkCount = DelayStep;
                                                nextBinding.StartTimer(blinkCallback, nextBinding, 0, -1);
                                            }

                                            if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && nextBinding.config.BidPrice > parsed) {
                                                nextBinding.config.CurrentPrice = parsed;
                                                nextBinding.config.UpdateSnapshotTime(next.timestamp);
                                            }

                                            nextBinding.config.BidPrice = parsed;
                                        } else {
                                            if (nextBinding.BlinkCount < 0) {
                                                nextBinding.BlinkCount = 0;
                                            } else if (nextBinding.isLinked && nextBinding.BlinkStep == -1 && nextBinding.config.AskPrice != parsed) {
                                                nextBinding.BlinkStep = 0;
                                                nextBinding.BlinkCount = DelayStep;
                                                nextBinding.StartTimer(blinkCallback, nextBinding, 0, -1);
                                            }

                                            if (App.Charts.AppContext.BoardReader.IsIntermediatePhase && nextBinding.config.AskPrice < parsed) {
                                                nextBinding.config.CurrentPrice = parsed;
                                                nextBinding.config.UpdateSnapshotTime(next.timestamp);
                                            }

                                            nextBinding.config.AskPrice = parsed;
                                        }
                                    }
                                } else {
                                    // 数値でなければそのまま書き込む
                                    values[nextBinding.groupRow, nextBinding.groupColumn] = decodedText;
                                }
                            } catch {
                                continue;
                            }
                        }

                        try {
                            // One assignment writes the whole array back. If it fails, the merged
                            // requests are already gone from the queue, and the caller falls back
                            // to its own cell write.
                            binding.config.BidRange.Value = values;
                        } catch {
                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on a timer thread for one binding. Even steps set the highlight colour and odd
        /// steps restore baseColorIndex. After each change a new one-shot timer is scheduled:
        /// ShortDelay after a highlight, LongDelay after a restore. With DelayStep 10, steps 0 to 9
        /// give five highlights and five restores, the last at 4 * 700 + 200 = 3000 ms, and the
        /// cell ends on its base colour.
        /// </summary>
        private static void Blink(object state) {
            CellBinding binding = state as CellBinding;
            // When stopping, the method returns without resetting BlinkStep, so the binding stays
            // marked as blinking.
            if (Stopping) {
                return;
            }

            try {
                int delay = 0;
                int step = binding.BlinkStep;

                if ((step % 2) == 0) {
                    binding.CellInterior.ColorIndex = BoardPlayer.ColorIndex;
                    ++step;
                    delay = ShortDelay;
                } else {
                    binding.CellInterior.ColorIndex = binding.baseColorIndex;
                    ++step;
                    delay = LongDelay;
                }

                // Scheduling continues while BlinkCount exceeds the step just completed. At the
                // end BlinkStep returns to -1, so Run can start a new blink.
                if (binding.BlinkCount > step) {
                    binding.BlinkStep = step;
                    binding.StartTimer(blinkCallback, binding, delay, -1);
                } else {
                    binding.BlinkStep = -1;
                }
            } catch(Exception ex) {
                // Reset to idle so that a failed blink does not block later blinks.
                binding.BlinkStep = -1;
                string trace = ex.StackTrace;
            }
        }
    }
}
