/*
 * Keeps the ordered set of columns a chart row can show: eleven built-in price fields, each an
 * ExpressionRule reading one PriceFields value, followed by formula columns that AddParsedColumn
 * parses from text. Columns are found by Column enum value, by position or by caption, and two
 * filtered arrays of columns are cached for the receive path until a newly added column clears
 * them. A separate list holds IndicatorList formulas, which AddFormula numbers by position and
 * callers look up by index or by code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using App.Charts;
using App.Data;
using Codes;

namespace App.Filters
{
    class ColumnRegistry
    {
        /// <summary>
        /// Every column in display order; an entry's index here is what GetColumn and GetColumnAt
        /// use and what AddParsedColumn stores as Order.
        /// </summary>
        ArrayList mNode;
        /// <summary>
        /// Lazily built arrays filtered from mNode; null means "rebuild on the next call".
        /// </summary>
        Indicator[] mRealItemCache;
        Indicator[] mGraphItemCache;
        Indicator[] mInstantGraphItemCache;
        // 登録されている計算式のリスト
        ArrayList mIssueNode;
        /// <summary>
        /// Exposed live through the IndicatorList property; nothing in this class adds to it.
        /// </summary>
        ArrayList mDataNode;
        ArrayList mSubItemNode;
        ArrayList mInstantRows;
        ArrayList mWorkNode;

        public ColumnRegistry()
        {
            mNode = new ArrayList();
            mIssueNode = new ArrayList();
            mDataNode = new ArrayList();
            mSubItemNode = new ArrayList();
            mInstantRows = new ArrayList();
            mWorkNode = new ArrayList();
            InItData();
        }

        private void InItData()
        {
            // Insertion order fixes each built-in's position, 0 to 10. GetColumn and GetRule index
            // mNode by the Column value, so those enum values must match these positions, not the
            // first constructor argument: the date is at 0, but the close, passed 4, sits at 1.
            mNode.Add(new ExpressionRule(0, "日付", "pdate", new ExpressionRule.ValueSelector(PriceFields.DateVal)));
            mNode.Add(new ExpressionRule(4, "現在値(終値)", "pclose", new ExpressionRule.ValueSelector(PriceFields.CloseVal)));
            mNode.Add(new ExpressionRule(1, "始値", "popen", new ExpressionRule.ValueSelector(PriceFields.OpenVal)));
            mNode.Add(new ExpressionRule(2, "高値", "phigh", new ExpressionRule.ValueSelector(PriceFields.HighVal)));
            mNode.Add(new ExpressionRule(3, "安値", "plow", new ExpressionRule.ValueSelector(PriceFields.LowVal)));
            mNode.Add(new ExpressionRule(10, "VWAP", "pvwap", new ExpressionRule.ValueSelector(PriceFields.VwapVal)));
            mNode.Add(new ExpressionRule(5, "出来高", "pvol", new ExpressionRule.ValueSelector(PriceFields.VolVal)));
            mNode.Add(new ExpressionRule(6, "買出来高", "pvoll", new ExpressionRule.ValueSelector(PriceFields.BuyVolVal)));
            mNode.Add(new ExpressionRule(7, "売出来高", "pvols", new ExpressionRule.ValueSelector(PriceFields.SellVolVal)));
            mNode.Add(new ExpressionRule(8, "買件数", "pcntl", new ExpressionRule.ValueSelector(PriceFields.BuyCntVal)));
            mNode.Add(new ExpressionRule(9, "売件数", "pcnts", new ExpressionRule.ValueSelector(PriceFields.SellCntVal)));

            // Both lookups go through the same enum-to-position mapping: the VWAP column gets
            // empty formula text and the date column's DrawShape is set to NONE.
            GetRule(Column.Vwap).FormulaText = "";
            GetRule(Column.Date).DrawShape = Permissions.NONE;

        }

        // コードから日付などの特定しているオブジェクトを取得するメソッド
        public Indicator GetColumn(Column p)
        {
            // Unchecked cast and index: a value outside 0 to Count-1 throws
            // ArgumentOutOfRangeException from the ArrayList.
            return (Indicator)mNode[(int)p];
        }
        private ExpressionRule GetRule(Column p)
        {
            return (ExpressionRule)mNode[(int)p];
        }

        // indexから日付などの特定しているオブジェクトを取得するメソッド
        public Indicator GetColumnAt(int index)
        {
            return (Indicator)mNode[index];
        }
        // labelから日付などの特定しているオブジェクトを取得するメソッド
        public Indicator FindColumnByName(string label)
        {
            // Linear scan returning the first column whose Caption matches exactly, or null when
            // none does, so callers must check.
            foreach (Indicator b in mNode)
            {
                if (b.Caption == label)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// 項目の数
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return this.mNode.Count;
            }
        }
        /// <summary>
        /// 計算式リストの数
        /// </summary>
        public int FormulaCount
        {
            get
            {
                return this.mIssueNode.Count;
            }
        }
        /// <summary>
        /// 計算式リストから特定の計算式を取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IndicatorList GetFormula(int index)
        {
            // With no formulas registered, any index, even an out-of-range one, yields a new
            // object from IndicatorList.Create() instead of throwing; once one formula exists, a
            // bad index throws.
            if (this.mIssueNode.Count == 0)
            {
                return global::App.Filters.IndicatorList.Create();
            }
            return (IndicatorList)this.mIssueNode[index];
        }
        /// <summary>
        /// 計算式リストから特定の計算式を取得する
        /// </summary>
        /// <param name="sPCode"></param>
        /// <returns></returns>
        public IndicatorList FindFormulaByName(string sPCode)
        {
            // First formula whose Code equals sPCode in insertion order, or null.
            foreach (IndicatorList prtIss in this.mIssueNode)
            {
                if (prtIss.Code == sPCode)
                {
                    return prtIss;
                }
            }
            return (IndicatorList)null;
        }

        public IList IndicatorList
        {
            get
            {
                return this.mDataNode;
            }
        }
        public ArrayList Columns
        {
            get
            {
                return this.mNode;
            }
        }
        /// <summary>
        /// 受信時、RTエリア更新対象取得する。
        /// </summary>
        /// <returns></returns>
        public Indicator[] GetDisplayColumns()
        {
            // Built once and then reused until clear_ItemCache runs: keeps columns with Order at
            // least 11, MarkerKind null or of a Kind other than 0, the REAL bit set in DrawShape,
            // and AxisSide other than Severity.SET. The same array object is returned each time,
            // so writing into it changes what later callers see.
            if (this.mRealItemCache == null)
            {
                ArrayList pCache = new ArrayList();
                foreach (Indicator prtItem in this.mNode)
                {
                    if (prtItem.Order >= 11 && (prtItem.MarkerKind == null || prtItem.MarkerKind.Kind != 0) && (prtItem.DrawShape & Permissions.REAL) != 0 && prtItem.AxisSide != Severity.SET)
                    {
                        pCache.Add(prtItem);
                    }
                }
                this.mRealItemCache = (Indicator[])pCache.ToArray(typeof(Indicator));
            }
            return this.mRealItemCache;
        }
        /// <summary>
        /// 受信時、収集中のグラフエリア更新対象取得する。
        /// </summary>
        /// <returns></returns>
        public Indicator[] GetSelectableColumns()
        {
            // Same caching and the same Order and MarkerKind tests as GetDisplayColumns, but it
            // requires the GRAPH bit and does not test AxisSide; one column can appear in both
            // arrays.
            if (this.mGraphItemCache == null)
            {
                ArrayList pCache = new ArrayList();
                foreach (Indicator prtItem in this.mNode)
                {
                    if (prtItem.Order >= 11)
                    {
                        if (prtItem.MarkerKind == null || prtItem.MarkerKind.Kind != 0)
                        {
                            if ((prtItem.DrawShape & Permissions.GRAPH) != 0)
                            {
                                pCache.Add(prtItem);
                            }
                        }
                    }
                }
                this.mGraphItemCache = (Indicator[])pCache.ToArray(typeof(Indicator));
            }
            return this.mGraphItemCache;
        }
        /// <summary>
        /// Forces the getters to rebuild on their next call. The caches are refreshed nowhere else,
        /// so a column added straight through Columns, or a flag changed on an existing column, is
        /// not seen until this runs.
        /// </summary>
        private void clear_ItemCache()
        {
            mRealItemCache = null;
            mGraphItemCache = null;
            mInstantGraphItemCache = null;
        }
        /// <summary>
        /// 新規指標を追加する
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pHeaderText"></param>
        /// <returns></returns>
        public CachedFormula AddParsedColumn(string pText, q.FormulaSource pHeaderText)
        {
            // The analyzer collects the expression while the parser reads pText; if Parse throws,
            // nothing below has run, so the registry and the symbol index stay unchanged.
            FormulaAnalyzer pVer = new FormulaAnalyzer();
            FormulaParser pParser = new FormulaParser(new StringReader(pText), pVer);
            pParser.Parse();

            App.Evaluation.FormulaNode pExpHist = pVer.get_exp;
            // The column is registered in AppContext.SymbolIndex under the header plus its id in
            // brackets: header "MA" with id 12 adds the key "MA[12]" mapped to 12. The same id
            // becomes the CachedFormula's index, and the header serves as both of its names.
            int index = App.Charts.AppContext.NextId;
            string header = pHeaderText.hViewListColumnLabel;

            App.Charts.AppContext.SymbolIndex[header + "[" + index.ToString() + "]"] = index;
            CachedFormula pNDet = new CachedFormula(index, header, header, pExpHist);
            // Order is the position the column is about to take: with only the eleven built-ins
            // present, the first parsed column gets 11, which passes the Order >= 11 test in both
            // cached getters.
            pNDet.Order = mNode.Count;
            mNode.Add(pNDet);
            // Drops both cached arrays so the new column is considered when they are next built.
            clear_ItemCache();
            return pNDet;
        }
        /// <summary>
        /// 登録されている計算式に追加する
        /// </summary>
        /// <param name="p"></param>
        public void AddFormula(IndicatorList p)
        {
            // Position is the index just filled, so the third formula added gets 2; duplicates are
            // not checked, and adding the same object twice leaves it with the later position.
            this.mIssueNode.Add(p);
            p.Position = this.mIssueNode.Count - 1;
        }
        /// <summary>
        /// 登録されている計算式を取得します
        /// </summary>
        public IEnumerable Formulas
        {
            get
            {
                return this.mIssueNode;
            }
        }
    }
}
