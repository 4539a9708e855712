using System;
using System.Collections.Generic;
using System.Text;

using App.Core;
using App.Data;

namespace Modes
{
    /// <summary>
    /// Builds a WatchItem from the fields of one stock (an .elf line: code,name,market,kind).
    /// </summary>
    public static class WatchItemFactory
    {
        /// <summary>
        /// 市場名称。並びは Group の順（QuoteFileHelper の市場別ワイルドカード Tse1..Mothers と同じ）
        /// </summary>
        static readonly string[] MarketNames = { "東証1部", "東証2部", "大証1部", "大証2部", "ジャスダック", "ヘラクレス", "マザーズ" };

        /// <summary>
        /// 銘柄データを作る。コードが整数でなければ null を返し、sMsg にその旨が入る。
        /// order は数値のコード、source は市場名称の Group（知らない市場は先頭の市場）。
        /// </summary>
        public static WatchItem get_iss_data(string code, string name, string market, string kind, out string sMsg)
        {
            int order;
            if (!int.TryParse(code, out order) || order < 0)
            {
                sMsg = string.Format(AppSettings.ErrorMessages.StockRegisterFailed, code);
                return null;
            }
            sMsg = "";
            int group = Array.IndexOf(MarketNames, market);
            return new WatchItem(name, code, order, market, kind, default(Token), (Group)Math.Max(group, 0));
        }
    }

    /// <summary>
    /// Looks a typed stock code up in the stock index (SettingsWriter.BrandIndex).
    /// </summary>
    public static class StockLookup
    {
        /// <summary>
        /// 入力されたコードの銘柄。銘柄インデックスに無いコードは null を返し、sMsg に入力可能候補の一覧が入る。
        /// </summary>
        public static WatchItem CreateItem(string code, out string sMsg)
        {
            int order;
            if (int.TryParse(code, out order) && SettingsWriter.BrandIndex.Stocks.ContainsKey(order))
            {
                MarketInfo info = SettingsWriter.BrandIndex.Stocks[order];
                return WatchItemFactory.get_iss_data(code, info.name, info.market, info.kind, out sMsg);
            }
            StringBuilder candidates = new StringBuilder(string.Format(AppSettings.ErrorMessages.StockRegisterFailed, code));
            List<int> codes = new List<int>(SettingsWriter.BrandIndex.Stocks.Keys);
            codes.Sort();
            foreach (int c in codes)
            {
                candidates.Append(Environment.NewLine).Append(c.ToString("D4")).Append(" ").Append(SettingsWriter.BrandIndex.Stocks[c].name);
            }
            sMsg = candidates.ToString();
            return null;
        }
    }
}
