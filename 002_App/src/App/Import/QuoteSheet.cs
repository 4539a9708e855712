/*
 * Maintains one watched item's row on a quote sheet. Initialize lays out named cell bindings for
 * the item's block on the board (price, volume, best quotes, depth), registers each binding key
 * with the DDE client under the item code, and creates the COM ranges that Dispose releases.
 * Incoming data then flows through the Update and Write methods, which append prices, volume
 * differences or VWAP values to the overlay's previous bar record; the variants not ending in Only
 * also write indicators and price columns through SheetOutput and ask the chart to redraw. Volume
 * keeps the last cumulative volume, so each trade update passes the difference since the previous
 * one. Most methods dereference the overlay given to the three-argument constructor without
 * checking it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Modes;
using App.Data;
using App.Dde;
using App.Grid;
using App.Filters;

namespace App.Import
{
    //シートの情報をリアルタイムデータベースに更新し、シートを更新するためのクラス
    //現在値、始値、高値、安値、出来高、出来高加重平均
    //前日終値、売買気配値、単位株数、売気配値数量、買気配値数量、
    class QuoteSheet : IDisposable
    {
        //テーブル
        int t_row; //行番号（制御用）
        /// <summary>
        /// Supplies the item code used as the DDE topic, plus the name and market text written
        /// during Initialize.
        /// </summary>
        WatchItem st; //シートの情報
        /// <summary>
        /// May be null, in which case registration and WriteName do nothing.
        /// </summary>
        DdeClient output_table; //データベースに出力するテーブル
        /// <summary>
        /// Keys are the item names registered for this code; null until Initialize runs.
        /// </summary>
        Dictionary<string, CellBinding> cell_dicitnary; //シートのセルの操作用のディクショナリ
        #region  データベースにセット可能な値
        /// <summary>
        /// Cumulative volume from the last trade update, used as the baseline for the next
        /// difference.
        /// </summary>
        public double Volume; //出来高（累計）
        public double OpenPrice; //始値
        public double CurrentPrice; //現在値
        public double HighPrice; //高値
        public double LowPrice; //安値
        public double BidPrice; //最良買気配値
        public double AskPrice; //最良売気配値
        public double VwapPrice; //出来高加重平均
        #endregion
        private double last_prev_price; //前日終値
        public object[,] CellValues;
        public Excel.Range BidRange;
        /// <summary>
        /// Sized by Initialize to the same rows and columns as AskRange; DepthColumns holds its
        /// column count.
        /// </summary>
        public double[,] DepthValues;
        public int DepthColumns;
        public Excel.Range AskRange;
        /// <summary>
        /// True only when the depth block is enabled and its range could be created.
        /// </summary>
        public bool HasAskRange;
        /// <summary>
        /// Supplies the bar records, renderer, series settings and session configuration that every
        /// update reads.
        /// </summary>
        CellOverlay before_st;
        #region プロパティ
        public string Code
        {
            get
            {
                return st.code;
            }
        }
        public int MarketCode
        {
            get
            {
                return st.order;
            }
        }
        public Dictionary<string, CellBinding> Cells
        {
            get
            {
                return cell_dicitnary;
            }
        }
        public int RowIndex
        {
            get
            {
                return t_row;
            }
        }
        public double PreviousClose
        {
            get
            {
                return last_prev_price;
            }
        }
        public double ChangePercent
        {
            get
            {
                // For CurrentPrice 1050 and previous close 1000 this is (1.05 - 1) * 100 = 5;
                // without a previous close the result is NaN instead of a division by zero.
                if (last_prev_price == 0)
                {
                    return double.NaN;
                }
                else
                {
                    return (this.CurrentPrice / this.last_prev_price - 1) * 100;
                }
            }
        }
        #endregion
        public bool IsReady = true;
        public bool UseCombinedSession = true;
        public double ShareUnit = 1.0;
        int old_signal = Int32.MinValue;

        public QuoteSheet(int r, WatchItem s, CellOverlay sf)
            : this(r, s)
        {
            before_st = sf;
            // Only a present overlay with an active series overrides the default of true.
            if (before_st != null && before_st.ActiveSeries != null)
                this.UseCombinedSession = before_st.ActiveSeries.input_info.use_combined_session;
        }

        /// <summary>
        /// Leaves before_st null, so calls that reach the overlay throw unless the three-argument
        /// constructor was used with an overlay.
        /// </summary>
        public QuoteSheet(int r, WatchItem s)
        {
            t_row = r;
            st = s;
        }

        public void Dispose()
        {
            #region セルのCOMオブジェクトを解放
            // Releases the ranges Initialize obtained; the fields are not cleared afterwards, so
            // Dispose is meant to run once.
            if (BidRange != null)
                Marshal.FinalReleaseComObject(BidRange);
            if (AskRange != null)
                Marshal.FinalReleaseComObject(AskRange);
            #endregion
        }


        public void WriteName(string s)
        {
            // Removes item s for this code from the DDE client.
            if (output_table != null)
            {
                output_table.UnregisterItem(st.code, s);
            }
        }

        public void SetPreviousClose(double p)
        {
            // Sets the chart baseline and the stored value that ChangePercent and column 3 divide
            // by.
            before_st.Renderer.Baseline = p;
            this.last_prev_price = p;
        }

        public void SetShareUnit(double v)
        {
            // The series setting takes an integer, so a fractional unit is truncated there while
            // ShareUnit keeps the full value.
            before_st.ActiveSeries.input_info.unit_shares = (int)v;
            this.ShareUnit = v;
        }

        public void UpdateSnapshotTime(DateTime t)
        {
            // Advances the latest bar to time t at the current price, with no volume, and writes
            // the price row.
            BarRecord ego = before_st.PreviousItem;
            if (ego != null)
            {
                // A NaN or -1 volume marks a bar that has not started; it is seeded with
                // CurrentPrice for both of the first two Append arguments.
                if (Double.IsNaN(ego.Volume) || ego.Volume == -1)
                {
                    // A latest_time of -1 means the series has no latest time yet, so it takes
                    // current_time first.
                    if (ego.Series.latest_time == -1)
                    {
                        ego.Series.latest_time = ego.Series.current_time;
                    }
                    ego.Series.IsReady = true;
                    // Truncates to whole multiples of 1,000,000 ticks, that is 0.1 s, for example
                    // 12,345,678,901 becomes 12,345,000,000.
                    ego.Append(this.CurrentPrice, this.CurrentPrice, 0, 0, (t.Ticks / 1000000) * (1000000));
                    before_st.SetRedraw(false);
                }
                else
                {
                    bool is_update = false;
                    // Compares before Append so it sees the close as it was before this update; a
                    // redraw is requested only if the price moved.
                    if (ego.Close != CurrentPrice)
                    {
                        is_update = true;
                    }
                    ego.Append(CurrentPrice, 0, 0, (t.Ticks / 1000000) * (1000000));
                    if (is_update)
                    {
                        before_st.SetRedraw(false);
                    }
                }
                // Writes indicators, the change rate and the price, but not volume.
                update_cell(true, false);
            }
        }

        public void UpdateTrade(double price, double v, DateTime t)
        {
            // Updates are ignored until a price has arrived; Volume is not advanced then, so the
            // first accepted update passes all volume accumulated since the previous baseline.
            if (this.CurrentPrice == 0)
                return;
            BarRecord ego = before_st.PreviousItem;
            if (ego != null)
            {
                if (Double.IsNaN(ego.Volume) || ego.Volume == -1)
                {
                    if (ego.Series.latest_time == -1)
                    {
                        ego.Series.latest_time = ego.Series.current_time;
                    }
                    ego.Series.IsReady = true;
                    // The change passed is measured against the last cumulative volume seen. This only
                    // works because Volume is set at the end of each call.
                    ego.Append(this.CurrentPrice, this.CurrentPrice, price - this.Volume, v, (t.Ticks / 1000000) * (1000000));
                    update_cell(true);
                    before_st.SetRedraw(false);
                }
                else
                {
                    bool is_update = false;
                    if (ego.Close != CurrentPrice)
                    {
                        is_update = true;
                    }
                    ego.Append(CurrentPrice, price - this.Volume, v, (t.Ticks / 1000000) * (1000000));
                    // With the close unchanged, the row is written without the price column.
                    if (!is_update)
                    {
                        update_cell(false);
                        int new_old_signal = before_st.Renderer.ToPixelY(ego.Volume);
                        old_signal = new_old_signal;
                        if (Math.Abs(old_signal - new_old_signal) > 1)
                        {
                            before_st.SetRedraw(false);
                        }
                    }
                    else
                    {
                        update_cell(true);
                        before_st.SetRedraw(false);
                    }
                }
            }
            // Stored last so the difference above used the previous cumulative value, for example
            // 12,000 then 12,500 passes 500.
            this.Volume = price;
        }
        
        //セットのみ
        private void update_cell(bool is_price)
        {
            // NextItem is used without a null check, so a bar must exist; indicator columns start
            // at FixedColumnCount in display order.
            BarRecord gego = before_st.NextItem;
            Indicator[] ops = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
            double val;
            int ct = SheetOutput.FixedColumnCount;
            foreach (Indicator op in ops)
            {
                val = gego.GetIndicatorValue(op);
                SheetOutput.SetCellValue(t_row, ct++, val);
            }
            // Column 3 keeps its old value while no previous close is known.
            if (last_prev_price != 0)
            {
                SheetOutput.SetCellValueWithColor(t_row, 3, (this.CurrentPrice / last_prev_price - 1) * 100);
            }

            //現在値をシートに反映させている
            if (is_price)
            {
                SheetOutput.SetCellValueWithColor(t_row, 4, this.CurrentPrice);
            }

            // Column 9 receives the cumulative volume.
            SheetOutput.SetCellValueWithColor(t_row, 9, this.Volume);
        }

        //セットのみ
        private void update_cell(bool is_price, bool is_price_both)
        {
            // Same indicator and change-rate writes as the overload above, but the price is always
            // written and volume never is.
            BarRecord gego = before_st.NextItem;
            Indicator[] ops = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
            double val;
            int ct = SheetOutput.FixedColumnCount;
            foreach (Indicator op in ops)
            {
                val = gego.GetIndicatorValue(op);
                SheetOutput.SetCellValue(t_row, ct++, val);
            }
            if (last_prev_price != 0)
            {
                SheetOutput.SetCellValueWithColor(t_row, 3, (this.CurrentPrice / last_prev_price - 1) * 100);
            }
            SheetOutput.SetCellValueWithColor(t_row, 4, this.CurrentPrice);
        }

        public void WriteCell(int k, double v)
        {
            // Writes v with colouring into column k of this item's row.
            SheetOutput.SetCellValueWithColor(t_row, k, v);
        }

        public void WriteLastPrice(double s)
        {
            // Appends the VWAP value to the latest bar when one exists, then writes VWAP and
            // turnover.
            if (before_st.PreviousItem != null)
            {
                before_st.PreviousItem.Append(s);
            }
            // Called with the cumulative volume and the new VWAP value before VwapPrice
            // is replaced.
            SheetOutput.SetVwapAndTurnover(t_row, this.Volume, s);
            this.VwapPrice = s;
        }

        public void UpdateTimeOnly(DateTime t)
        {
            // Same bar update as UpdateSnapshotTime, without sheet writes or redraw.
            BarRecord ego = before_st.PreviousItem;
            if (ego != null)
            {
                if (Double.IsNaN(ego.Volume) || ego.Volume == -1)
                {
                    if (ego.Series.latest_time == -1)
                    {
                        ego.Series.latest_time = ego.Series.current_time;
                    }
                    ego.Series.IsReady = true;
                    ego.Append(this.CurrentPrice, this.CurrentPrice, 0, 0, (t.Ticks / 1000000) * (1000000));
                }
                else
                {
                    ego.Append(CurrentPrice, 0, 0, (t.Ticks / 1000000) * 1000000);
                }
            }
        }

        /// <summary>
        /// Must keep the same Volume order as UpdateTrade, or the next delta is measured
        /// from the wrong trade.
        /// </summary>
        public void UpdateTradeOnly(double price, double v, DateTime t)
        {
            // Same price guard as UpdateTrade, which leaves Volume unchanged.
            if (this.CurrentPrice == 0)
                return;
            BarRecord ego = before_st.PreviousItem;
            if (ego != null)
            {
                if (Double.IsNaN(ego.Volume) || ego.Volume == -1)
                {
                    if (ego.Series.latest_time == -1)
                    {
                        ego.Series.latest_time = ego.Series.current_time;
                    }
                    ego.Series.IsReady = true;
                    ego.Append(this.CurrentPrice, this.CurrentPrice, price - this.Volume, v, (t.Ticks / 1000000) * (1000000));
                }
                else
                {
                    ego.Append(CurrentPrice, price - this.Volume, v, (t.Ticks / 1000000) * (1000000));
                }
            }
            this.Volume = price;
        }

        public void UpdateValueOnly(double p)
        {
            // Same bar update as WriteLastPrice, without writing the sheet.
            if (before_st.PreviousItem != null)
            {
                before_st.PreviousItem.Append(p);
            }
            this.VwapPrice = p;
        }

        public void WriteAllIndicators()
        {
            // Unlike update_cell, this checks for a missing bar and then skips only the indicator
            // columns.
            BarRecord gego = before_st.NextItem;
            if (gego != null)
            {
                Indicator[] ops = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
                double val;
                int ct = SheetOutput.FixedColumnCount;
                foreach (Indicator op in ops)
                {
                    val = gego.GetIndicatorValue(op);
                    SheetOutput.SetCellValue(t_row, ct++, val);
                }
            }
            // ChangePercent is written even when it is NaN, whereas update_cell skips column 3 in
            // that case.
            SheetOutput.SetCellValueWithColor(t_row, 3, this.ChangePercent);
            SheetOutput.SetCellValueWithColor(t_row, 4, this.CurrentPrice);
            SheetOutput.SetCellValueWithColor(t_row, 5, this.OpenPrice);
            SheetOutput.SetCellValueWithColor(t_row, 6, this.HighPrice);
            SheetOutput.SetCellValueWithColor(t_row, 7, this.LowPrice);
            SheetOutput.SetCellValueWithColor(t_row, 9, this.Volume);
            SheetOutput.SetVwapAndTurnover(t_row, this.Volume, this.VwapPrice);
            // Redraws unconditionally, since every column has just been rewritten.
            before_st.SetRedraw(false);
        }

        //新規ディクショナリ
        public void Initialize(DdeClient od)
        {
            // Rebuilds the bindings from scratch, so calling it twice replaces the dictionary;
            // BidRange and AskRange are reassigned without releasing earlier ones.
            output_table = od;
            cell_dicitnary = new Dictionary<string, CellBinding>();

            int start_row = BoardPlayer.PanelRowCount;
            int start_col = BoardPlayer.PanelColCount;
            int divide_count = BoardPlayer.GridColCount;
            int end_row = BoardPlayer.HeaderRowCount;
            int end_col = BoardPlayer.HeaderColCount;
            // Items fill a grid of blocks divide_count wide: with start_row 2, end_row 12,
            // divide_count 3 and t_row 4, top = 10 * (4 / 3) + 2 = 12, and with start_col 1,
            // end_col 9, left = 8 * (4 % 3) + 1 = 9.
            int top = (end_row - start_row) * (t_row / divide_count) + start_row;
            int left = (end_col - start_col) * (t_row % divide_count) + start_col;

            int row, col;

            // Flags for which standard items got a laid-out cell: 0 current, 1 open, 2 high, 3
            // low, 4 volume, 5 VWAP, 6 previous close, 7 best ask, 8 best bid, 9 share unit;
            // missing ones get a position-less binding further down.
            bool[] kk = new bool[10];
            // In session mode without split sessions no quote board is built and flags 7 and 8 are
            // set, so no best-quote bindings are added at all.
            if (!before_st.Config.is_session_mode || before_st.Config.is_split_session)
            {
                #region 最良売気配・買気配
                DisplaySettings quote = BoardPlayer.QuoteStore;
                if (quote.IsEnabled)
                {
                    int seel_mount = 0;
                    int seel_unit_amount = 0;
                    int seel_row = quote.StartRow;
                    int bu_row = quote.EndRow;
                    int bu_col = 0;
                    // Board origin relative to this item's block; Width is used as the row offset
                    // and Height as the column offset.
                    row = quote.Width + top;
                    col = quote.Height + left;
                    string down_seel_mount_cell_name = "最良売気配件数";
                    string down_seel_price_cell_name = "最良売気配数量";
                    string down_seel_point_cell_name = "最良売気配値";
                    string down_buy_mount_cell_name = "最良買気配件数";
                    string down_buy_price_cell_name = "最良買気配数量";
                    string down_buy_point_cell_name = "最良買気配値";

                    int rank = quote.Count;
                    // Depth is capped at 8 because getSign only produces suffixes 1 to 8.
                    if (rank > 8) rank = 8;

                    StringBuilder sb = new StringBuilder();
                    // The Enabled layout adds a count column on each side; the other layout only
                    // has quantity and price.
                    if (quote.Enabled)
                    {
                        seel_unit_amount = quote.StartRow;
                        seel_row = quote.EndRow;
                        bu_row = quote.StartColumn;
                        bu_col = quote.EndColumn;
                        Excel.Range sta = null;   Excel.Range fin = null;
                        try
                        {
                            // The range runs from the first ask row to one row past the last bid
                            // row, and from col to col + bu_col.
                            sta = BoardPlayer.CellRange[row + 1, col] as Excel.Range;
                            fin = BoardPlayer.CellRange[row + rank * 2 + 1, col + bu_col] as Excel.Range;
                            BidRange = BoardPlayer.CellRange.get_Range(sta, fin);
                        }
                        finally
                        { 
                            // Only the corner cells are released here; BidRange itself is kept
                            // until Dispose.
                            if(sta != null) Marshal.ReleaseComObject(sta);
                            if(fin != null) Marshal.ReleaseComObject(fin); 
                        }

                        for (int i = 1; i <= rank; i++)
                        {
                            sb.Length = 0;
                            // Asks are labelled from the deepest down, so with rank 5 rows row+1
                            // to row+5 carry suffixes 5 down to 1 and the best ask sits last.
                            sb.Append(down_seel_mount_cell_name).Append(getSign(rank - i + 1));
                            string key = sb.ToString();
                            CellBinding contact = new CellBinding(key, row + i, col + seel_mount, this);
                            if (this.BidRange != null)
                            {
                                // Positions inside BidRange are 1-based, so ask row row+i is group
                                // row i and column offset c is group column c+1.
                                contact.groupRow = i;
                                contact.groupColumn = seel_mount + 1;
                            }
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_seel_price_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + i, col + seel_unit_amount, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = i;
                                contact.groupColumn = seel_unit_amount + 1;
                            }
                            contact.kind = Region.ScaledPrice;
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_seel_point_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + i, col + seel_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = i;
                                contact.groupColumn = seel_row + 1;
                            }
                            // Only the best ask (suffix 1) gets the special background and sets
                            // flag 7.
                            if (i == rank)
                            {
                                contact.SettingPropertyBackColor();
                                kk[7] = true;
                            }
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_buy_mount_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            // Bids mirror the asks below them: with rank 5, i = 5 gives row+6 for
                            // the best bid and i = 1 gives row+10 for the fifth.
                            contact = new CellBinding(key, row + rank * 2 - i + 1, col + bu_col, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = rank * 2 - i + 1;
                                contact.groupColumn = bu_col + 1;
                            }
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_buy_price_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + rank * 2 - i + 1, col + bu_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = rank * 2 - i + 1;
                                contact.groupColumn = bu_row + 1;
                            }
                            contact.kind = Region.ScaledPrice;
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_buy_point_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + rank * 2 - i + 1, col + seel_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = rank * 2 - i + 1;
                                contact.groupColumn = seel_row + 1;
                            }
                            // The best bid gets the background, the upper-limit flag and flag 8.
                            if (i == rank)
                            {
                                contact.SettingPropertyBackColor();
                                contact.usesUpperLimit = true;
                                kk[8] = true;
                            }
                            cell_dicitnary.Add(key, contact);
                        }   
                    }
                    else
                    {
                        // Same ask and bid rows without count columns; the range spans to col +
                        // bu_row.
                        Excel.Range a1 = null;
                        Excel.Range a2 = null;
                        try
                        {
                            a1 = BoardPlayer.CellRange[row + 1, col] as Excel.Range;
                            a2 = BoardPlayer.CellRange[row + rank * 2 + 1, col + bu_row] as Excel.Range;
                            BidRange = BoardPlayer.CellRange.get_Range(a1, a2);
                        }
                        finally
                        { 
                            if(a1 != null) Marshal.ReleaseComObject(a1);
                            if(a2 != null) Marshal.ReleaseComObject(a2);
                        }

                        for (int i = 1; i <= rank; i++)
                        {
                            sb.Length = 0;
                            sb.Append(down_seel_price_cell_name).Append(getSign(rank - i + 1));
                            string key = sb.ToString();
                            CellBinding contact = new CellBinding(key, row + i, col + seel_unit_amount, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = i;
                                contact.groupColumn = seel_unit_amount + 1;
                            }
                            contact.kind = Region.ScaledPrice;
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_seel_point_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + i, col + seel_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = i;
                                contact.groupColumn = seel_row + 1;
                            }
                            if (i == rank)
                            {
                                contact.SettingPropertyBackColor();
                                kk[7] = true;
                            }
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_buy_price_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + rank * 2 - i + 1, col + bu_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = rank * 2 - i + 1;
                                contact.groupColumn = bu_row + 1;
                            }
                            contact.kind = Region.ScaledPrice;
                            cell_dicitnary.Add(key, contact);

                            sb.Length = 0;
                            sb.Append(down_buy_point_cell_name).Append(getSign(rank - i + 1));
                            key = sb.ToString();
                            contact = new CellBinding(key, row + rank * 2 - i + 1, col + seel_row, this);
                            if (this.BidRange != null)
                            {
                                contact.groupRow = rank * 2 - i + 1;
                                contact.groupColumn = seel_row + 1;
                            }
                            if (i == rank)
                            {
                                contact.SettingPropertyBackColor();
                                contact.usesUpperLimit = true;
                                kk[8] = true;
                            }
                            cell_dicitnary.Add(key, contact);
                        }
                    }
                }
                #endregion
            }
            else
            {
                // Marks both best quotes as handled so no fallback binding is created for them.
                kk[7] = true;
                kk[8] = true;
            }


            ArrayList value_index_indicators = BoardPlayer.Schedule;
            // Each configured tag becomes a binding at its own offset in the block; tags not
            // matched below are stored with the binding's default kind.
            foreach (TaggedPoint vii in value_index_indicators)
            {
                row = vii.Width + top;
                col = vii.Height + left;
                CellBinding contact = new CellBinding(vii.Tag, row, col, this);
                bool b = true;
                if (string.Equals(vii.Tag, "単位株数"))//unit_stock
                {
                    contact.kind = Region.ShareUnit;
                    kk[9] = true;
                }
                else if (string.Equals(vii.Tag, "現在値"))//current_price
                {
                    contact.kind = Region.CurrentPrice;
                    kk[0] = true;
                }
                else if (string.Equals(vii.Tag, "始値"))//open_price
                {
                    contact.kind = Region.OpenPrice;
                    kk[1] = true;
                    #region 前後場の始値
                    // In split-session mode the open is bound under the morning-session key and
                    // its source id is looked up again for the new key.
                    if (before_st.Config.is_split_session)
                    {
                        contact.key = "前場始値";
                        contact.sourceId = App.Core.SettingsWriter.RssDefinition.GetId(contact.key);
                    }
                    #endregion
                }
                else if (string.Equals(vii.Tag, "高値"))//high_price
                {
                    contact.kind = Region.HighPrice;
                    kk[2] = true;
                    #region 前後場の高値
                    if (before_st.Config.is_split_session)
                    {
                        contact.key = "前場高値";
                        contact.sourceId = App.Core.SettingsWriter.RssDefinition.GetId(contact.key);
                        // The afternoon high shares the morning high's cell, so whichever session
                        // updates last is shown there.
                        CellBinding ajn = new CellBinding("後場高値", row, col, this);
                        ajn.kind = Region.HighPrice;
                        cell_dicitnary.Add("後場高値", ajn);
                    }
                    #endregion
                }
                else if (string.Equals(vii.Tag, "安値"))//low_price
                {
                    contact.kind = Region.LowPrice;
                    kk[3] = true;
                    #region 前後場の安値
                    if (before_st.Config.is_split_session)
                    {
                        contact.key = "前場安値";
                        contact.sourceId = App.Core.SettingsWriter.RssDefinition.GetId(contact.key);
                        CellBinding ajn = new CellBinding("後場安値", row, col, this);
                        ajn.kind = Region.LowPrice;
                        cell_dicitnary.Add("後場安値", ajn);
                    }
                    #endregion
                }
                else if (string.Equals(vii.Tag, "出来高"))//volume
                {
                    contact.kind = Region.Volume;
                    kk[4] = true;
                }
                else if (string.Equals(vii.Tag, "出来高加重平均"))//vol_wap
                {
                    contact.kind = Region.VolWap;
                    kk[5] = true;
                }
                else if (string.Equals(vii.Tag, "前日終値"))//prev_close
                {
                    contact.kind = Region.PreviousClose;
                    kk[6] = true;
                }
                else if (string.Equals(vii.Tag, "銘柄名称"))//stock_name
                {
                    // Name and market text are written once and not stored, so they are neither
                    // registered nor updated.
                    contact.CellRange.Value = st.name;
                    b = false;
                }
                else if (string.Equals(vii.Tag, "市場名称"))//market_name
                {
                    contact.CellRange.Value = st.market;
                    b = false;
                }
                // Dictionary.Add throws on a duplicate key, so each tag may appear only once in
                // the schedule.
                if (b)
                {
                    cell_dicitnary.Add(contact.key, contact);
                }
            }

            SheetSettings depth = BoardPlayer.DepthStore;
            // The depth block covers MinWidth rows and MaxWidth + 1 columns, for example 10 by 5
            // when they are 10 and 4.
            if (depth.IsEnabled)
            {
                HasAskRange = true;
                int bn_row = 0;
                int bn_col = 0;
                int end_id = 0;
                int end_ic = 0;

                bn_row = depth.Width + top;
                end_id = bn_row + depth.MinWidth - 1;
                bn_col = depth.Height + left;
                end_ic = bn_col + depth.MaxWidth;
                DepthValues = new double[depth.MinWidth, depth.MaxWidth + 1];
                DepthColumns = depth.MaxWidth + 1;
                Excel.Range beg = null;
                Excel.Range end = null;
                bool iss = false;
                try
                {
                    beg = BoardPlayer.CellRange[bn_row, bn_col] as Excel.Range;
                    end = BoardPlayer.CellRange[end_id, end_ic] as Excel.Range;
                    AskRange = BoardPlayer.CellRange.get_Range(beg, end);
                }
                catch
                {
                    // Any failure creating the range only disables the depth block instead of
                    // aborting Initialize.
                    iss = true;
                }
                finally
                {
                    if (beg != null) Marshal.ReleaseComObject(beg);
                    if (end != null) Marshal.ReleaseComObject(end);
                }

                if (iss)
                {
                    HasAskRange = false;
                }
            }

            // Items without a laid-out cell still get a binding, so the value is registered and
            // tracked without being shown.
            if (!kk[0])
            { cell_dicitnary.Add("現在値", new CellBinding("現在値", this, Region.CurrentPrice)); }
            if (!kk[1])
            {
                if (before_st.Config.is_split_session)
                {
                    cell_dicitnary.Add("前場始値", new CellBinding("前場始値", this, Region.OpenPrice));
                }
                else
                {
                    cell_dicitnary.Add("始値", new CellBinding("始値", this, Region.OpenPrice));
                }
            }
            if (!kk[2])
            {
                if (before_st.Config.is_split_session)
                {
                    cell_dicitnary.Add("前場高値", new CellBinding("前場高値", this, Region.HighPrice));
                    cell_dicitnary.Add("後場高値", new CellBinding("後場高値", this, Region.HighPrice));
                }
                else
                {
                    cell_dicitnary.Add("高値", new CellBinding("高値", this, Region.HighPrice));
                }
            }
            if (!kk[3])
            {
                if (before_st.Config.is_split_session)
                {
                    cell_dicitnary.Add("前場安値", new CellBinding("前場安値", this, Region.LowPrice));
                    cell_dicitnary.Add("後場安値", new CellBinding("後場安値", this, Region.LowPrice));
                }
                else
                {
                    cell_dicitnary.Add("安値", new CellBinding("安値", this, Region.LowPrice));
                }
            }
            if (!kk[4])
            { cell_dicitnary.Add("出来高", new CellBinding("出来高", this, Region.Volume)); }
            if (!kk[5])
            { cell_dicitnary.Add("出来高加重平均", new CellBinding("出来高加重平均", this, Region.VolWap)); }
            if (!kk[6])
                cell_dicitnary.Add("前日終値", new CellBinding("前日終値", this, Region.PreviousClose));
            // The map key is the item name registered with the quote server, so it is the binding's
            // own key (as the best bid's below).
            if (!kk[7])
            { cell_dicitnary.Add("最良売気配値１", new CellBinding("最良売気配値１", this, Region.Quote)); }
            if (!kk[8])
            {
                CellBinding ajn = new CellBinding("最良買気配値１", this, Region.Quote);
                ajn.usesUpperLimit = true;
                cell_dicitnary.Add("最良買気配値１", ajn);
            }
            if (!kk[9])
                cell_dicitnary.Add("単位株数", new CellBinding("単位株数", this, Region.ShareUnit));

            // IsReady also starts true, so this only matters if something cleared it before
            // Initialize ran again.
            IsReady = true;

            if (output_table != null)
            {
                // Registers every binding key, including the position-less fallbacks, as an item
                // under this code.
                foreach (String aaa in cell_dicitnary.Keys)
                    output_table.RegisterItem(st.code, aaa);
            }
        }

        private static String getSign(int index)
        {
            // Full-width digit suffixes matching the item names; any index outside 1 to 8 gives an
            // empty suffix.
            switch (index)
            {
                case 1: return "１";
                case 2: return "２";
                case 3: return "３";
                case 4: return "４";
                case 5: return "５";
                case 6: return "６";
                case 7: return "７";
                case 8: return "８";
                default: return "";
            }
        }
    }

}
