/*
 * Holds one bar's time, OHLC prices, volume, four band values, an extra value and a row of cached
 * indicator values. A bar built from a ScheduleBuilder has an owner. On such a bar, each Append
 * overload and the IsEnabled setter repeat the change on the bar with the same index in the 3, 5,
 * 10, 30 and default buckets, through Merge or PropagateExtra. A bar built from a plain
 * IndicatorBase has no owner and changes only itself. Prices and volume start as NaN, and Merge
 * treats a NaN or -1 volume as an empty bar it may overwrite.
 */
using System;

namespace App.Data
{
    using App.Filters;
    using App.Charts;

    /// <summary>
    /// 表示用のバーデータです.
    /// </summary>
    partial class BarRecord : IDisposable
    {
        /// 全データ
        private IndicatorBase series;

        /// 1分足のとき、まとめ足へ変更を伝える元の系列 (まとめ足では null)
        private ScheduleBuilder owner;

        /// このデータクラスが何番目のバーか
        private int barIndex;

        /// ユーザー指標
        private double[] values;

        private bool overridden;
        /// <summary>
        /// When false, SetValue stores NaN, and GetIndicatorValue computes values without caching
        /// them.
        /// </summary>
        private bool enabled;

        //system
        private int time; // 年月日時分
        private double open; // open
        private double high; // high
        private double low; // low
        private double close; // close
        private double volume; // 出来高
        private double band1; // 売り出来高
        private double band2; // 買い出来高
        private double band3; // 成行売り出来高
        private double band4; // 成行買い出来高
        private double extra; // 建玉

        private bool visible;
        private bool highlighted;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BarRecord(ScheduleBuilder schedule, int index)
        {
            enabled = true;

            series = schedule;
            owner = schedule;
            barIndex = index;
            // Each bar gets its own copy of Refresher.DefaultValues. BlockCopy counts bytes, so
            // DefaultByteCount must equal the array length times 8.
            values = new double[Refresher.DefaultValues.Length];
            Buffer.BlockCopy(Refresher.DefaultValues, 0, values, 0, Refresher.DefaultByteCount);

            time = 0;
            // NaN prices and volume mark the bar as empty, which is the state Merge checks before
            // overwriting.
            open = high = low = close = volume = band1 = band2 = band3 = band4 = extra = double.NaN;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BarRecord(IndicatorBase source, int index)
        {
            enabled = true;

            series = source;
            // owner is null here, so changes to this bar never reach any other series.
            owner = null;
            barIndex = index;
            values = new double[Refresher.DefaultValues.Length];
            Buffer.BlockCopy(Refresher.DefaultValues, 0, values, 0, Refresher.DefaultByteCount);

            time = 0;
            open = high = low = close = volume = band1 = band2 = band3 = band4 = extra = double.NaN;
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// 別のデータバーを参照したい場合
        /// </summary>
        public IndicatorBase Series
        {
            get { return series; }
        }

        /// <summary>
        /// 何番目のバーかを参照する
        /// </summary>
        public int Index
        {
            get { return barIndex; }
        }

        public bool IsOverridden
        {
            get { return overridden; }
            set { overridden = value; }
        }

        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                enabled = value;

                if (owner != null)
                {
                    // The bar with the same index in each bucket takes the same enabled state.
                    owner.Bucket3.GetBar(barIndex).IsEnabled = value;
                    owner.Bucket5.GetBar(barIndex).IsEnabled = value;
                    owner.Bucket10.GetBar(barIndex).IsEnabled = value;
                    owner.Bucket30.GetBar(barIndex).IsEnabled = value;
                    owner.BucketDefault.GetBar(barIndex).IsEnabled = value;
                }
            }
        }

        public bool IsVisible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool IsHighlighted
        {
            get { return highlighted; }
            set { highlighted = value; }
        }

        /// <summary>
        /// 最新足の番号を返します
        /// </summary>
        public int LastIndex
        {
            // NodeLimit - 1, which is -1 when the series has no bars.
            get { return series.NodeLimit - 1; }
        }

        /// <summary>
        /// 最新のバー
        /// </summary>
        public BarRecord LastBar
        {
            get { return series.GetOrCreateLevel(series.NodeLimit - 1); }
        }

        /// <summary>
        /// 前のバー
        /// </summary>
        public BarRecord PreviousBar
        {
            // Index 0 has no previous bar and returns null; otherwise the neighbour comes from
            // GetOrCreateLevel.
            get { if (barIndex <= 0) return null; return series.GetOrCreateLevel(barIndex - 1); }
        }

        /// <summary>
        /// 次のバー
        /// </summary>
        public BarRecord NextBar
        {
            get { if (barIndex >= series.NodeLimit - 1) return null; return series.GetOrCreateLevel(barIndex + 1); }
        }

        public double GetValue(int slot)
        {
            // Out-of-range slots, negative or past the end, read as NaN instead of throwing.
            if (slot > values.Length - 1 || slot < 0)
            {
                return double.NaN;
            }

            return values[slot];
        }

        public void SetValue(int slot, double value)
        {
            // A disabled bar ignores the given value.
            if (enabled)
            {
                values[slot] = value;
            }
            else
            {
                //安全のため、非表示の際はNaN固定
                values[slot] = double.NaN;
            }
        }

        /// <summary>
        /// A negative indicator index means there is no cache slot: the value is computed on each
        /// call, or is NaN when CanCompute refuses. Otherwise, on an enabled bar, the slot acts as
        /// a cache: positive infinity reads as NaN, any other non-NaN value is returned, and NaN
        /// triggers a compute whose result is stored. A disabled bar always computes and never
        /// stores.
        /// </summary>
        public double GetIndicatorValue(Indicator indicator)
        {
            int i = indicator.Index;
            if (i < 0)
            {
                //任意指標
                if (indicator.CanCompute(this))
                {
                    return indicator.ComputeValue(this);
                }
                else
                {
                    return double.NaN;
                }
            }

            double val = values[i];

            if (enabled)
            {
                // A stored positive infinity is reported as NaN and is not recomputed.
                if (System.Double.IsPositiveInfinity(val))
                {
                    return double.NaN;
                }
                else if (System.Double.IsNaN(val) == false)
                {
                    return val;
                }
                else
                {
                    if (indicator.CanCompute(this))
                    {
                        val = indicator.ComputeValue(this);

                        // The computed value is written back even when it is NaN, and in that case
                        // it is computed again on the next call.
                        values[i] = val;
                    }
                    else
                    {
                        val = double.NaN;
                    }

                    return val;
                }
            }
            else
            {
                if (indicator.CanCompute(this))
                {
                    val = indicator.ComputeValue(this);
                }
                else
                {
                    val = double.NaN;
                }

                return val;
            }
        }

        public void SetTime(int value)
        {
            time = value;
        }

        public void SetExtraValue(double value)
        {
            extra = value;
        }

        /// <summary>
        /// Overwrites every market field except extra; volume and bands arrive as int and are
        /// stored as double.
        /// </summary>
        public void SetBarData(int barTime, double openPrice, double highPrice, double lowPrice, double closePrice, int totalVolume, int value1, int value2, int value3, int value4)
        {
            time = barTime;
            open = openPrice;
            high = highPrice;
            low = lowPrice;
            close = closePrice;
            volume = totalVolume;
            band1 = value1;
            band2 = value2;
            band3 = value3;
            band4 = value4;
        }

        /// <summary>
        /// 未設定ならＯＨＬＣと出来高をコピー
        /// </summary>
        public void Merge(BarRecord source)
        {
            // Copies the source only into an empty bar, meaning volume is NaN or -1. A bar that
            // already has volume keeps its values, so later appends on the source do not reseed
            // it.
            if (double.IsNaN(volume) || volume == -1)
            {
                open = source.Open;
                high = source.High;
                low = source.Low;
                close = source.Close;
                volume = source.Volume;
                band1 = source.Band1;
                band2 = source.Band2;
                band3 = source.Band3;
                band4 = source.Band4;
                extra = source.Extra;
            }
        }

        /// <summary>
        /// The first trade into an empty bar sets all four prices and the volume to that trade. If
        /// the series' OffsetAdjustment is still -1, this index is recorded there. Later trades
        /// either raise high or lower low, replace close, and add to volume.
        /// </summary>
        public void Merge(double price, double amount, double side, Int64 tick)
        {
            if (double.IsNaN(volume) || volume == -1)
            {
                if (series.OffsetAdjustment == -1)
                {
                    series.OffsetAdjustment = barIndex;
                }

                open = price;
                high = price;
                low = price;
                close = price;
                volume = amount;
            }
            else
            {
                if (high < price)
                {
                    high = price;
                }
                else if (low > price)
                {
                    low = price;
                }

                close = price;
                volume = volume + amount;
            }

            // A positive side feeds amount to the short sample and a 1/0 flag (amount > 0) to the
            // long sample, with 0 to the other two. Any other side does the mirror image with the
            // medium and very long samples. Each band takes the value the series returns.
            if (side > 0)
            {
                band1 = series.AddShortSample(tick, amount);

                if (amount > 0)
                {
                    band3 = series.AddLongSample(tick, 1.0);
                }
                else
                {
                    band3 = series.AddLongSample(tick, 0.0);
                }

                band2 = series.AddMediumSample(tick, 0.0);
                band4 = series.AddVeryLongSample(tick, 0.0);
            }
            else
            {
                band2 = series.AddMediumSample(tick, amount);

                if (amount > 0)
                {
                    band4 = series.AddVeryLongSample(tick, 1.0);
                }
                else
                {
                    band4 = series.AddVeryLongSample(tick, 0.0);
                }

                band1 = series.AddShortSample(tick, 0.0);
                band3 = series.AddLongSample(tick, 0.0);
            }
        }


        /// <summary>
        /// 追加値を設定
        /// </summary>
        public void PropagateExtra(double value)
        {
            extra = value;
        }

        /// <summary>
        /// ヒストリカルローソク足の書き換えを担当
        /// </summary>
        public void Append(double price, double reference, double amount, Boolean isFinal, double extraValue)
        {

            // Resets the bar to a single price with this amount and extra value, zeroes all four
            // bands, and then seeds each bucket bar that is still empty.
            open = price;
            high = price;
            low = price;
            close = price;
            volume = amount;
            extra = extraValue;

            band1 = 0;
            band3 = 0;
            band2 = 0;
            band4 = 0;

            if (owner != null)
            {
                owner.Bucket3.GetBar(barIndex).Merge(this);
                owner.Bucket5.GetBar(barIndex).Merge(this);
                owner.Bucket10.GetBar(barIndex).Merge(this);
                owner.Bucket30.GetBar(barIndex).Merge(this);
                owner.BucketDefault.GetBar(barIndex).Merge(this);
            }
        }

        /// <summary>
        /// ティック足の書き換え処理担当
        /// </summary>
        public void Append(double price, double reference, double amount, double side, Int64 tick)
        {

            open = price;
            high = price;
            low = price;
            close = price;
            // The amount is the bar's volume; the buckets receive the same price as this bar.
            volume = amount;

            // The bands are split by side in the same way as in Merge; here the bar itself is
            // reset to this trade rather than extended.
            if (side > 0)
            {
                band1 = series.AddShortSample(tick, amount);

                if (amount > 0)
                {
                    band3 = series.AddLongSample(tick, 1);
                }
                else
                {
                    band3 = series.AddLongSample(tick, 0);
                }

                band2 = series.AddMediumSample(tick, 0);
                band4 = series.AddVeryLongSample(tick, 0);

            }
            else
            {
                band2 = series.AddMediumSample(tick, amount);

                if (amount > 0)
                {
                    band4 = series.AddVeryLongSample(tick, 1);
                }
                else
                {
                    band4 = series.AddVeryLongSample(tick, 0);
                }


                band1 = series.AddShortSample(tick, 0);
                band3 = series.AddLongSample(tick, 0);
            }

            // Each bucket bar with the same index receives the same trade through Merge, which
            // seeds it if empty and extends it otherwise.
            if (owner != null)
            {
                owner.Bucket3.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket5.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket10.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket30.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.BucketDefault.GetBar(barIndex).Merge(price, amount, side, tick);
            }
        }

        /// <summary>
        /// Extends the bar with one more trade, without the empty check that Merge does. On a bar
        /// that was never set, NaN high and low compare false and stay NaN, and NaN volume plus
        /// amount stays NaN.
        /// </summary>
        public void Append(double price, double amount, double side, Int64 tick)
        {
            if (high < price)
            {
                high = price;
            }
            else if (low > price)
            {
                low = price;
            }

            close = price;
            volume = volume + amount;

            if (side > 0)
            {
                band1 = series.AddShortSample(tick, amount);

                if (amount > 0)
                {
                    band3 = series.AddLongSample(tick, 1);
                }
                else
                {
                    band3 = series.AddLongSample(tick, 0);
                }

                band2 = series.AddMediumSample(tick, 0);
                band4 = series.AddVeryLongSample(tick, 0);
            }
            else
            {
                band2 = series.AddMediumSample(tick, amount);

                if (amount > 0)
                {
                    band4 = series.AddVeryLongSample(tick, 1);
                }
                else
                {
                    band4 = series.AddVeryLongSample(tick, 0);
                }

                band1 = series.AddShortSample(tick, 0);
                band3 = series.AddLongSample(tick, 0);
            }

            if (owner != null)
            {
                owner.Bucket3.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket5.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket10.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.Bucket30.GetBar(barIndex).Merge(price, amount, side, tick);
                owner.BucketDefault.GetBar(barIndex).Merge(price, amount, side, tick);
            }
        }

        /// <summary>
        /// Sets extra here and on each bucket bar unconditionally, unlike Merge, which only fills
        /// empty bars.
        /// </summary>
        public void Append(double value)
        {
            extra = value;

            if (owner != null)
            {
                owner.Bucket3.GetBar(barIndex).PropagateExtra(value);
                owner.Bucket5.GetBar(barIndex).PropagateExtra(value);
                owner.Bucket10.GetBar(barIndex).PropagateExtra(value);
                owner.Bucket30.GetBar(barIndex).PropagateExtra(value);
                owner.BucketDefault.GetBar(barIndex).PropagateExtra(value);
            }
        }

        public string DateText
        {
            get
                { 
                    // Converts the stored time through ClockHelper and formats it as yy/MM/dd
                    // HH:mm.
                    return ClockHelper.ToDateTime(time).ToString("yy/MM/dd HH:mm");
                }
        }

        public int Time
        {
            get { return time; }
        }

        public double Open
        {
            get { return open; }
        }

        public double High
        {
            get { return high; }
        }

        public double Low
        {
            get { return low; }
        }

        public double Close
        {
            get { return close; }
        }

        public double Volume
        {
            get { return volume; }
        }

        public double Band1
        {
            get { return band1; }
        }

        public double Band2
        {
            get { return band2; }
        }

        public double Band3
        {
            get { return band3; }
        }

        public double Band4
        {
            get { return band4; }
        }

        public double Extra
        {
            get { return extra; }
        }

    }

}
