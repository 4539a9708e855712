/*
 * Defines and registers the functions of a formula language over bar data. They cover logic and
 * comparisons, arithmetic, window statistics, moving averages, parabolic stop-and-reverse,
 * bar-range and directional measures, tick arithmetic, cross-instrument reference and regression
 * fits. RegisterFunctions clears the lookups and passes each function name to Register with a
 * scalar function, a range function and a signature string. InvokeScalar and InvokeSeries then run
 * an entry by its position. Each scalar function evaluates its FormulaNode arguments through
 * Accept with the EvalContext, at whatever bar context.Column points to. Many functions move that
 * column to visit earlier bars, and several keep running values in cells at context.Current and
 * the following slots of bar records, reusing the previous bar's cells when they hold a number.
 * The range functions work out how far back, or around, a call needs data.
 */
using App.Charts;
using App.Data;

namespace App.Evaluation {
    internal partial class FormulaRegistry {
        private const int SlotOffset = 10;
        private const int SlotLimit = 18;
        /// <summary>
        /// Registered function entries. InvokeScalar and InvokeSeries use the index they receive
        /// directly as a position in this list, so an out-of-range index throws.
        /// </summary>
        private System.Collections.Generic.List<FormulaRegistry.FunctionEntry> entries;
        /// <summary>
        /// Name-to-number map read by GetIndex, which answers -1 for a name not present.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> indexes;
        /// <summary>
        /// Name-to-number map read by GetLength, which answers -1 for a missing name.
        /// RegisterFunctions clears indexes, counts and entries but does not clear this map.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> lengths;
        /// <summary>
        /// Reset to 0 by RegisterFunctions before any registration runs.
        /// </summary>
        private int nextIndex;
        /// <summary>
        /// Name-to-number map read by GetCount, which answers 0 for a missing name.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> counts;
        /// <summary>
        /// Creates empty lookup tables. Nothing is registered until RegisterFunctions runs, so
        /// lookups made before that return the not-found answers.
        /// </summary>
        public FormulaRegistry() {
            indexes = new System.Collections.Generic.Dictionary<string, int>();
            counts = new System.Collections.Generic.Dictionary<string, int>();
            lengths = new System.Collections.Generic.Dictionary<string, int>();
            entries = new System.Collections.Generic.List<FormulaRegistry.FunctionEntry>();
        }
        /// <summary>
        /// Rebuilds the function table from scratch. It clears the lookups and the entry list,
        /// replaces the shared static random generator, resets nextIndex, and then registers every
        /// function in a fixed order.
        /// </summary>
        public void RegisterFunctions() {
            indexes.Clear();
            counts.Clear();
            entries.Clear();
            // The static generator is replaced rather than kept, so ld_Rand draws after a
            // re-registration come from a new generator.
            random = new System.Random();
            nextIndex = 0;
            // The three range delegates are built once and shared by every registration. Most
            // functions use the maximum-lookback rule, the log-gap and regression functions use
            // the summed rule, and lr_Ref uses the reference rule.
            RangeFunction maxLookback = new RangeFunction(GetMaxLookbackRange);
            RangeFunction sumLookback = new RangeFunction(GetSummedLookbackRange);
            RangeFunction reference = new RangeFunction(GetReferenceRange);
            // Each call passes a name, the scalar function, the range function, a signature string
            // and, for most entries, a description text. Some entries omit the description.
            Register("lb_And", new ArgumentFunction(And), maxLookback, "B1_B+", "引数同士のの論理積を表わす。引数がなければTrue");
            Register("lb_Or", new ArgumentFunction(Or), maxLookback, "B1_B+", "引数同士のの論理和を表わす。引数がなければFalse");
            Register("lb_Andr", new ArgumentFunction(AndRange), maxLookback, "B1_IB", "[1]の[0]期間の論理積");
            Register("lb_Orr", new ArgumentFunction(OrRange), maxLookback, "B1_IB", "{1}の{0}期間の論理和");
            Register("lb_CmpGE", new ArgumentFunction(CmpGE), maxLookback, "B1_DD", "[1] ≦ [0]ならtrue");
            Register("lb_CmpGN", new ArgumentFunction(CmpGN), maxLookback, "B1_DD", "[1] ＜ [0]」true");
            Register("lb_CmpIE", new ArgumentFunction(CmpIE), maxLookback, "B1_DDD", "[1] ≦ [0] ≦ [2]ならばtrue");
            Register("lb_CmpIN", new ArgumentFunction(CmpIN), maxLookback, "B1_DDD", "[1] ＜ [0] ＜ [2]ならばtrue");
            Register("lb_CmpOE", new ArgumentFunction(CmpOE), maxLookback, "B1_DDD", "[0] ≦ [1] || [2] ≦ [0]ならばtrue");
            Register("lb_CmpON", new ArgumentFunction(CmpON), maxLookback, "B1_DDD", "[0] ＜ [1] || [2] ＜ [0]ならばtrue");
            Register("lr_If", new ArgumentFunction(If), maxLookback, "R1_BDD", "#条件分岐#[0]が成立するなら[1],そうじゃないなら[2]");
            Register("lr_IfRAnd", new ArgumentFunction(IfRangeAnd), maxLookback, "R1_IBDD", "[0]の期間全ての[1]が成立するなら[2] そうじゃないなら[3]");
            Register("lr_IfROr", new ArgumentFunction(IfRangeOr), maxLookback, "R1_IBDD", "[0]の期間どれかの[1]が成立するなら[2] そうじゃないなら[3]");
            Register("ld_Match", new ArgumentFunction(Match), maxLookback, "D1_JB", "最後に条件[1]が成立した足から現在までの足数。cf 昨足なら２が帰る。ただし、[0]は最大検索足数。");
            Register("ld_Round", new ArgumentFunction(Round), maxLookback, "D1_DD_0", "[0]の桁（負なら小数点以下）で[1]を四捨五入");
            Register("ld_Abs", new ArgumentFunction(Abs), maxLookback, "D1_D_0", "[0]の絶対値");
            Register("ld_Sqrt", new ArgumentFunction(Sqrt), maxLookback, "D1_D_0", "[0]の根");
            Register("ld_Pow", new ArgumentFunction(Pow), maxLookback, "D1_DD_0", "[0]を[1]乗した値");
            Register("ld_Log", new ArgumentFunction(Log), maxLookback, "D1_D_0", "[0]の自然対数");
            Register("ld_Rand", new ArgumentFunction(Rand), maxLookback, "D1_DD_0", "[0]≦x＜[1]+1 を満たす乱数");
            Register("ld_MinNts", new ArgumentFunction(MinOf), maxLookback, "D1_D+_0", "[]の最小値");
            Register("ld_MaxNts", new ArgumentFunction(MaxOf), maxLookback, "D1_D+_0", "[]の最大値");
            Register("ld_SumNts", new ArgumentFunction(SumOf), maxLookback, "D1_D+_0", "[]の和");
            Register("ld_SumaNts", new ArgumentFunction(SumAbsOf), maxLookback, "D1_D+_0", "[]の絶対値の和");
            Register("ld_SumpNts", new ArgumentFunction(SumPositiveOf), maxLookback, "D1_D+_0", "[]の正の和");
            Register("ld_SumnNts", new ArgumentFunction(SumNegativeOf), maxLookback, "D1_D+_0", "[]の負の和");
            Register("ld_Min", new ArgumentFunction(MinRange), maxLookback, "D1_ID", "[1]の[0]期間での最小値");
            Register("ld_Max", new ArgumentFunction(MaxRange), maxLookback, "D1_ID", "[1]の[0]期間での最大値");
            Register("ld_Sum", new ArgumentFunction(SumRange), maxLookback, "D1_ID", "[1]の[0]期間での和");
            Register("ld_Suma", new ArgumentFunction(SumAbsRange), maxLookback, "D1_ID", "[1]の[0]期間での絶対値の和");
            Register("ld_Sump", new ArgumentFunction(SumPositiveRange), maxLookback, "D1_ID", "[1]の[0]期間での正の和");
            Register("ld_Sumn", new ArgumentFunction(SumNegativeRange), maxLookback, "D1_ID", "[1]の[0]期間での負の和");
            Register("ld_Stdev", new ArgumentFunction(Stdev), maxLookback, "D1_ID_3", "[0]の期間の[1]の単純移動標準偏差");
            Register("ld_Norm", new ArgumentFunction(Norm), maxLookback, "D1_ID_3", "[0]の期間の[1]の正規化値");
            Register("ld_Kurt", new ArgumentFunction(Kurtosis), maxLookback, "D1_ID", "[0]の期間の[1]の正規化歪度");
            Register("ld_Skew", new ArgumentFunction(Skewness), maxLookback, "D1_ID", "[0]の期間の[1]の正規化突度");
            Register("ld_CcPeason", new ArgumentFunction(PearsonCorrelation), maxLookback, "D1_IDD", "[0]期間での、[1]と[2]とのピアソンの積率相関係数");
            Register("ld_CcKendall", new ArgumentFunction(KendallCorrelation), maxLookback, "D1_IDD", "[0]期間での、[1]と[2]とのケンドールの順位相関係数");
            Register("ld_VarRank", new ArgumentFunction(VarRank), maxLookback, "D1_ID", "[1]の[0]期間での順位（最小が１、最大が[0])。ただし、同率順位がある場合は、（順位＋同率個数）\t2+「偶数なら0.5」\u30002位が3つある場合は、3位");
            Register("lr_ValueAt", new ArgumentFunction(ValueAt), maxLookback, "R1_IR_0", "[0]足前の[1]、ただし、[0]は1以上。昨足は2");
            Register("ld_SqNext", new ArgumentFunction(SqNext), maxLookback, "I1_");
            Register("ld_SqForecast", new ArgumentFunction(SqForecast), maxLookback, "D1_I");
            Register("ld_Sqma", new ArgumentFunction(Sqma), maxLookback, "D1_I");
            Register("li_SI", new ArgumentFunction(StartIndex), maxLookback, "I1_D");
            Register("li_LaneID", new ArgumentFunction(LaneId), maxLookback, "I1_D");
            Register("li_I", new ArgumentFunction(CurrentIndex), maxLookback, "I1__0", "現在のインンデックスを返す。最初のローソクが０");
            Register("ld_Unit", new ArgumentFunction(Unit), maxLookback, "D1__0", "現在の単位株数を返す");
            Register("ld_Yobine", new ArgumentFunction(TickSize), maxLookback, "D1_D", "[0]の呼び値を返す。");
            Register("ld_TickCount", new ArgumentFunction(TickCount), maxLookback, "D1_DD", "[0]を基準値とし、[1]まで加算した時のティック数を返す。");
            Register("ld_TickAdd", new ArgumentFunction(TickAdd), maxLookback, "D1_DD", "[0]を基準値とし、[1]ティック分加算した時の値を返す。");
            Register("ld_FrucLimit", new ArgumentFunction(PriceLimit), maxLookback, "D1_", "制限値幅を返す");
            Register("ld_IsNotFruc", new ArgumentFunction(IsNotLimit), maxLookback, "B1_");
            Register("lr_Ref", new ArgumentFunction(Ref), reference, "D1_CD", "[0]をコードとする銘柄で[1]を計算する。");
            Register("ld_Sma", new ArgumentFunction(Sma), maxLookback, "D1_ID", "[1]の[0]期間における単純移動平均");
            Register("ld_Wma", new ArgumentFunction(Wma), maxLookback, "D1_ID_2", "[1]の[0]期間における加重移動平均");
            Register("ld_Ema", new ArgumentFunction(Ema), maxLookback, "D1_ID", "[1]の[0]期間における指数平滑移動平均");
            Register("ld_Rma", new ArgumentFunction(Rma), maxLookback, "D1_ID", "[1]の[0]期間における修正移動平均");
            Register("ld_Xma", new ArgumentFunction(Xma), maxLookback, "D1_IDD", "[2]%を今足の重みとした平滑平均。初期値は[0]期間単純平均");
            Register("ld_Sars", new ArgumentFunction(Sar), maxLookback, "D1_IDDDD_4", "[0]～最初のインデックス、[1]～初期で、「高値・安値」との幾らを差分するか。[2]～AF初期値、[3]AF最大 [4]AF増分");
            Register("ld_SarsNaf", new ArgumentFunction(SarNoAfStep), maxLookback, "D1_IDDDD_4", "[0]～最初のインデックス、[1]～初期状態で、「高値・安値」との幾らを差分するか。[2]～AF初期値、[3]AF最大 [4]AF");
            Register("ld_Cross", new ArgumentFunction(Cross), maxLookback, "D2_DD", "[1]が[0]を今足「以上」になったら「1」。[1]が[0]を今足「以下」になったら、「-1」");
            Register("ld_Atr", new ArgumentFunction(Atr), maxLookback, "D2__0", "真の値幅");
            Register("ld_AtrRate", new ArgumentFunction(AtrRate), maxLookback, "D2__0");
            Register("ld_ONGap", new ArgumentFunction(OvernightGap), maxLookback, "D2__0");
            Register("ld_ONGapRate", new ArgumentFunction(OvernightGapRate), maxLookback, "D2__0");
            Register("ld_ORapRange", new ArgumentFunction(OvernightRange), maxLookback, "D2__0");
            Register("ld_Pdm", new ArgumentFunction(PlusDm), maxLookback, "D2_", "＋ＤＭ");
            Register("ld_Mdm", new ArgumentFunction(MinusDm), maxLookback, "D2_", "－ＤＭ");
            Register("ld_Pdi", new ArgumentFunction(PlusDi), maxLookback, "D2_I", "[0]期間の＋ＤＩ");
            Register("ld_Mdi", new ArgumentFunction(MinusDi), maxLookback, "D2_I", "[0]期間の－ＤＩ");
            Register("ld_Mado", new ArgumentFunction(Window), maxLookback, "D2_", "前ロウソクと本ローソクとの窓");
            Register("ld_CmpNL", new ArgumentFunction(CompareWithPrevious), maxLookback, "D2_DD", "昨足の[0]より今足の[0]が、高いなら[1]を\u3000低いなら-[1] 同じ0を返す。ＯＶＢ等に。");
            Register("ld_OBV", new ArgumentFunction(Obv), maxLookback, "D1_IDD");
            Register("ld_EfRatio", new ArgumentFunction(EfficiencyRatio), maxLookback, "D1_I");
            // RegisterPlain entries reach Register with the literal string "null" as description
            // and false as the last argument.
            RegisterPlain("ld_NormGapWma0", new ArgumentFunction(NormGapWma0), sumLookback, "D1_IID_2");
            RegisterPlain("ld_NormGapWma", new ArgumentFunction(NormGapWma), sumLookback, "D1_IID_2");
            Register("ld_RegLine", new ArgumentFunction(RegLine), sumLookback, "D1_IDC", "[0]期間の回帰直線。返り値は、[2]が( 0=傾き、1=回帰現在値 2=回帰現在値と本日終値との乖離率");
            RegisterPlain("ld_RegLine0", new ArgumentFunction(RegLine0), sumLookback, "D1_IIDC");
            RegisterPlain("ld_RegLine1", new ArgumentFunction(RegLine1), sumLookback, "D1_IIDCC");
            RegisterPlain("ld_RegLineFit", new ArgumentFunction(RegLineFit), sumLookback, "D1_IIDC");
        }
        /// <summary>
        /// Returns the number stored for the name, or -1 when the name is not registered. This
        /// includes any call made before RegisterFunctions has run.
        /// </summary>
        public int GetIndex(string name) {
            if (indexes.ContainsKey(name)) {
                return indexes[name];
            }
            return -1;
        }
        /// <summary>
        /// Returns 0 for an unknown name rather than -1, so this call alone cannot tell an unknown
        /// name from a stored zero.
        /// </summary>
        public int GetCount(string name) {
            if (counts.ContainsKey(name)) {
                return counts[name];
            }
            return 0;
        }
        /// <summary>
        /// Returns -1 for an unknown name.
        /// </summary>
        public int GetLength(string name) {
            if (lengths.ContainsKey(name)) {
                return lengths[name];
            }
            return -1;
        }
        /// <summary>
        /// Runs the scalar function at position index. Many functions move context.Column to visit
        /// earlier bars and leave it there. Saving and restoring it here lets the caller resume at
        /// the bar it was on. Only the column is restored: lr_Ref also swaps context.Table, so it
        /// puts the table back itself.
        /// </summary>
        public Value InvokeScalar(int index, EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            Value result = entries[index].ScalarFunction.Invoke(context, args);
            context.Column = column;
            return result;
        }
        /// <summary>
        /// Asks the entry's range function how much data around the current bar the call needs,
        /// passing the entry's stored argument indexes. An entry without a range function yields
        /// Range2.Zero.
        /// </summary>
        public Range2 InvokeSeries(int index, CallEvaluator evaluator, EvalContext context, FormulaNode[] args) {
            FormulaRegistry.FunctionEntry entry = entries[index];
            if (entry.SeriesFunction != null) {
                return entry.SeriesFunction.Invoke(evaluator, context, args, entry.ArgumentIndexes);
            }
            return Range2.Zero;
        }
        /// <summary>
        /// Shortcut for registering an entry that has a signature but no description text.
        /// </summary>
        public void RegisterPlain(string name, ArgumentFunction function, RangeFunction range, string signature) {
            Register(name, function, range, signature, "null", false);
        }
        public void Reset(int index) {
        }
        /// <summary>
        /// Evaluates arguments left to right and stops at the first false one, so later arguments
        /// are not evaluated at all. With no arguments the loop does not run and the result is
        /// true.
        /// </summary>
        private static Value And(EvalContext context, FormulaNode[] args) {
            int count = ClockHelper.CountOf(args);
            int i = 0;
            for (; i < count; i++) {
                bool flag = ((Value)args[i].Accept(context)).Flag;
                if (!flag) {
                    return new Value(false);
                }
            }
            return new Value(true);
        }
        /// <summary>
        /// Mirror of And. It stops at the first true argument, and with no arguments the result is
        /// false.
        /// </summary>
        private static Value Or(EvalContext context, FormulaNode[] args) {
            int count = ClockHelper.CountOf(args);
            int i = 0;
            for (; i < count; i++) {
                bool flag = ((Value)args[i].Accept(context)).Flag;
                if (flag) {
                    return new Value(true);
                }
            }
            return new Value(false);
        }
        /// <summary>
        /// Tests args[1] on the current bar and on the period minus one bars before it, newest
        /// first, stopping at the first false. The period is truncated toward zero, so 2.9 checks
        /// two bars. A period of zero or less checks nothing and gives true. context.Column is left
        /// at the last bar examined; InvokeScalar restores it.
        /// </summary>
        private static Value AndRange(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i = 0;
            for (; i < period; i++) {
                context.Column = column - i;
                bool flag = ((Value)args[1].Accept(context)).Flag;
                if (!flag) {
                    return new Value(false);
                }
            }
            return new Value(true);
        }
        /// <summary>
        /// Same backward walk as AndRange, but it stops at the first true bar. A period of zero or
        /// less gives false.
        /// </summary>
        private static Value OrRange(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i = 0;
            for (; i < period; i++) {
                context.Column = column - i;
                bool flag = ((Value)args[1].Accept(context)).Flag;
                if (flag) {
                    return new Value(true);
                }
            }
            return new Value(false);
        }
        /// <summary>
        /// True when args[0] is at least args[1]. A NaN in either operand makes the comparison
        /// false.
        /// </summary>
        private static Value CmpGE(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double other = ((Value)args[1].Accept(context)).Number;
            if (value >= other) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// Strict form of CmpGE: equal values give false.
        /// </summary>
        private static Value CmpGN(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double other = ((Value)args[1].Accept(context)).Number;
            if (value > other) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// Closed interval test, args[1] ≤ args[0] ≤ args[2]. If the lower bound exceeds the upper
        /// one, no value passes.
        /// </summary>
        private static Value CmpIE(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double lower = ((Value)args[1].Accept(context)).Number;
            double upper = ((Value)args[2].Accept(context)).Number;
            if (lower <= value && value <= upper) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// Open interval test: a value equal to either bound gives false.
        /// </summary>
        private static Value CmpIN(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double lower = ((Value)args[1].Accept(context)).Number;
            double upper = ((Value)args[2].Accept(context)).Number;
            if (lower < value && value < upper) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// True when args[0] is at or below args[1], or at or above args[2]. If the lower bound
        /// exceeds the upper one, every number passes. A NaN makes both comparisons fail, so the
        /// result is false.
        /// </summary>
        private static Value CmpOE(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double lower = ((Value)args[1].Accept(context)).Number;
            double upper = ((Value)args[2].Accept(context)).Number;
            if (value <= lower || upper <= value) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// Strictly outside the bounds: a value equal to either bound gives false.
        /// </summary>
        private static Value CmpON(EvalContext context, FormulaNode[] args) {
            double value = ((Value)args[0].Accept(context)).Number;
            double lower = ((Value)args[1].Accept(context)).Number;
            double upper = ((Value)args[2].Accept(context)).Number;
            if (value < lower || upper < value) {
                return new Value(true);
            }
            return new Value(false);
        }
        /// <summary>
        /// Only the chosen branch is evaluated. A function in the skipped branch that writes to the
        /// bar table, such as ld_Stdev, does not run on this bar.
        /// </summary>
        private static Value If(EvalContext context, FormulaNode[] args) {
            Value condition = (Value)args[0].Accept(context);
            if (condition.Flag) {
                return (Value)args[1].Accept(context);
            }
            return (Value)args[2].Accept(context);
        }
        /// <summary>
        /// Scans args[1] over the window as AndRange does. It returns args[3] at the first failing
        /// bar, or args[2] when every bar passed. The column is restored before either branch runs,
        /// so the branch is computed on the current bar, not on the bar where the scan stopped.
        /// </summary>
        private static Value IfRangeAnd(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            for (int period = (int)periodValue, i = 0; i < period; i++) {
                context.Column = column - i;
                if (!((Value)args[1].Accept(context)).Flag) {
                    context.Column = column;
                    return (Value)args[3].Accept(context);
                }
            }
            context.Column = column;
            return (Value)args[2].Accept(context);
        }
        /// <summary>
        /// Or-form of IfRangeAnd: the first bar where args[1] holds selects args[2]; if none does,
        /// args[3] is used. A period of zero or less selects args[3].
        /// </summary>
        private static Value IfRangeOr(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            for (int period = (int)periodValue, i = 0; i < period; i++) {
                context.Column = column - i;
                if (((Value)args[1].Accept(context)).Flag) {
                    context.Column = column;
                    return (Value)args[2].Accept(context);
                }
            }
            context.Column = column;
            return (Value)args[3].Accept(context);
        }
        /// <summary>
        /// Counts back from the current bar and returns the 1-based distance of the newest bar
        /// where args[1] holds: 1 for the current bar, 2 for the previous one. With period 5 and
        /// the condition true only at column − 3, i is 3 and the result is 4. No match within the
        /// period returns 0.
        /// </summary>
        private static Value Match(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            for (int period = (int)periodValue, i = 0; i < period; i++) {
                context.Column = column - i;
                if (((Value)args[1].Accept(context)).Flag) {
                    context.Column = column;
                    return new Value((double)(i + 1));
                }
            }
            context.Column = column;
            return new Value(0d);
        }
        /// <summary>
        /// Rounds to a power of ten. For example, digits -1 and value 3.14159 give unit 0.1, then
        /// 31.4159 rounds to 31, giving 3.1. A half rounds away from zero: digits 0 and -2.5 give -3.
        /// </summary>
        private static Value Round(EvalContext context, FormulaNode[] args) {
            double digits = ((Value)args[0].Accept(context)).Number;
            double value = ((Value)args[1].Accept(context)).Number;
            double unit = System.Math.Pow(10d, digits);
            // The rescaled product is not always exactly representable in binary, so a result such
            // as 3.1 can carry a tiny trailing error.
            value = System.Math.Round(value / unit, System.MidpointRounding.AwayFromZero) * unit;
            return new Value(value);
        }
        private static Value Abs(EvalContext context, FormulaNode[] args) {
            Value value = (Value)args[0].Accept(context);
            return new Value(System.Math.Abs(value.Number));
        }
        /// <summary>
        /// Follows Math.Sqrt: a negative argument gives NaN.
        /// </summary>
        private static Value Sqrt(EvalContext context, FormulaNode[] args) {
            Value value = (Value)args[0].Accept(context);
            return new Value(System.Math.Sqrt(value.Number));
        }
        /// <summary>
        /// Follows Math.Pow rules; for example, a negative base with a fractional exponent gives
        /// NaN.
        /// </summary>
        private static Value Pow(EvalContext context, FormulaNode[] args) {
            Value value = (Value)args[0].Accept(context);
            Value exponent = (Value)args[1].Accept(context);
            return new Value(System.Math.Pow(value.Number, exponent.Number));
        }
        /// <summary>
        /// Natural logarithm through Math.Log: zero gives negative infinity and a negative argument
        /// gives NaN.
        /// </summary>
        private static Value Log(EvalContext context, FormulaNode[] args) {
            Value value = (Value)args[0].Accept(context);
            return new Value(System.Math.Log(value.Number));
        }
        /// <summary>
        /// Draws an integer between the truncated bounds, both included, because Random.Next
        /// excludes its upper limit and the code adds 1. For example, 1.9 and 6.2 become 1 and 6,
        /// so the result is 1 through 6. If the truncated lower bound exceeds the upper bound plus
        /// one, Random.Next throws ArgumentOutOfRangeException.
        /// </summary>
        private static Value Rand(EvalContext context, FormulaNode[] args) {
            double low = ((Value)args[0].Accept(context)).Number;
            double high = ((Value)args[1].Accept(context)).Number;
            double result = 0d;
            // System.Random instances are not thread-safe, so each draw from the shared static
            // generator happens under randomLock.
            lock (randomLock) {
                result = random.Next((int)low, (int)high + 1);
            }
            return new Value(result);
        }
        /// <summary>
        /// Any NaN argument makes the whole result NaN, even after a smaller value was seen. With
        /// no arguments the result is double.MaxValue, the starting value of the scan.
        /// </summary>
        private static Value MinOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double min = double.MaxValue;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                if (min > value) {
                    min = value;
                }
            }
            return new Value(min);
        }
        /// <summary>
        /// With no arguments the result is double.MinValue, the most negative finite double, not
        /// zero. Any NaN gives NaN.
        /// </summary>
        private static Value MaxOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double max = double.MinValue;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                if (max < value) {
                    max = value;
                }
            }
            return new Value(max);
        }
        /// <summary>
        /// Any NaN makes the sum NaN; no arguments give 0.
        /// </summary>
        private static Value SumOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double sum = 0d;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                sum += value;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Adds magnitudes, so -3 and 2 give 5.
        /// </summary>
        private static Value SumAbsOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double sum = 0d;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                sum += System.Math.Abs(value);
            }
            return new Value(sum);
        }
        /// <summary>
        /// Negative values add nothing: -3, 2 and 4 give 6.
        /// </summary>
        private static Value SumPositiveOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double sum = 0d;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                sum += value > 0d ? value : 0d;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Returns the size of the negative part as a positive number: -3, 2 and -1 give 4.
        /// </summary>
        private static Value SumNegativeOf(EvalContext context, FormulaNode[] args) {
            double value = 0d;
            double sum = 0d;
            foreach (FormulaNode arg in args) {
                value = ((Value)arg.Accept(context)).Number;
                if (double.IsNaN(value)) {
                    return new Value(double.NaN);
                }
                sum += value < 0d ? -value : 0d;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Minimum of args[1] over the current bar and the period minus one bars before it. For
        /// periods above 2, when the previous bar lies past the slot's adjusted start index, the
        /// value stored at this slot on the previous bar is treated as the previous window's
        /// minimum.
        /// </summary>
        private static Value MinRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double min = ((Value)args[1].Accept(context)).Number;
            if (period > 2) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    // If the current value is at or below that earlier minimum, every value still
                    // in the window is at least the current one, so the current value is the new
                    // minimum without a scan. For example, an earlier minimum of 10 and a current
                    // 9 give 9. Otherwise the loop rescans, because the bar that just left the
                    // window may have held the minimum.
                    if (!double.IsNaN(previous) && previous >= min) {
                        return new Value(min);
                    }
                }
            }
            // Full scan, newest to oldest. A period of 1 or less returns the current value
            // unchanged.
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                if (value < min) {
                    min = value;
                }
            }
            return new Value(min);
        }
        /// <summary>
        /// Maximum counterpart of MinRange. The previous bar's stored maximum is reused only when
        /// the current value is at or above it; otherwise every bar in the window is rescanned.
        /// </summary>
        private static Value MaxRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double max = ((Value)args[1].Accept(context)).Number;
            if (period > 2) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    if (!double.IsNaN(previous) && previous <= max) {
                        return new Value(max);
                    }
                }
            }
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                if (value > max) {
                    max = value;
                }
            }
            return new Value(max);
        }
        /// <summary>
        /// Sum of args[1] over the current bar and the period minus one bars before it. For periods
        /// above 10, when the previous bar holds a stored total, the total is slid forward in
        /// constant time instead of rescanned.
        /// </summary>
        private static Value SumRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double sum = ((Value)args[1].Accept(context)).Number;
            if (period > 10) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    if (!double.IsNaN(previous)) {
                        // Slides the window one bar: it adds the previous bar's stored total and
                        // drops the value at column minus period, the oldest bar of that earlier
                        // window. For example, period 12, an earlier total of 120, a current 15
                        // and a dropped 9 give 126. context.Column is left on the dropped bar.
                        context.Column = column - period;
                        sum += previous;
                        sum -= ((Value)args[1].Accept(context)).Number;
                        return new Value(sum);
                    }
                }
            }
            // Full scan, used for periods of 10 or less or when no earlier total is stored.
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                sum += value;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Sum of absolute values over the window. Once the period exceeds 2, it slides from the
        /// previous bar's stored total.
        /// </summary>
        private static Value SumAbsRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double sum = System.Math.Abs(((Value)args[1].Accept(context)).Number);
            if (period > 2) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    if (!double.IsNaN(previous)) {
                        // New total = earlier total + |current| − |dropped|. For example, an
                        // earlier 20, a current -4 and a dropped 3 give 21.
                        context.Column = column - period;
                        sum -= System.Math.Abs(((Value)args[1].Accept(context)).Number);
                        sum = previous + sum;
                        return new Value(sum);
                    }
                }
            }
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                sum += System.Math.Abs(value);
            }
            return new Value(sum);
        }
        /// <summary>
        /// Sum of the positive parts over the window; values at or below zero add nothing.
        /// </summary>
        private static Value SumPositiveRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double sum = System.Math.Max(((Value)args[1].Accept(context)).Number, 0d);
            if (period > 2) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    if (!double.IsNaN(previous)) {
                        // For example, an earlier total of 8, a current 5 and a dropped 2 give 8 +
                        // 5 − 2 = 11. A negative dropped value subtracts 0.
                        context.Column = column - period;
                        sum -= System.Math.Max(((Value)args[1].Accept(context)).Number, 0d);
                        sum = previous + sum;
                        return new Value(sum);
                    }
                }
            }
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                sum += value > 0d ? value : 0d;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Magnitude of the negative parts over the window, kept as a non-negative total.
        /// </summary>
        private static Value SumNegativeRange(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            int i;
            double sum = System.Math.Abs(System.Math.Min(((Value)args[1].Accept(context)).Number, 0d));
            if (period > 2) {
                int firstIndex = context.Table.GetAdjustedIndex(slot);
                if (column > firstIndex) {
                    double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                    if (!double.IsNaN(previous)) {
                        // Min(dropped, 0) is zero or negative, so adding it removes the dropped
                        // bar's contribution. For example, a current -3 starts the sum at 3, a
                        // dropped -2 brings it to 1, and an earlier total of 5 makes it 6.
                        context.Column = column - period;
                        sum += System.Math.Min(((Value)args[1].Accept(context)).Number, 0d);
                        sum = previous + sum;
                        return new Value(sum);
                    }
                }
            }
            for (i = 1; i < period; i++) {
                context.Column = column - i;
                double value = ((Value)args[1].Accept(context)).Number;
                sum += value < 0d ? -value : 0d;
            }
            return new Value(sum);
        }
        /// <summary>
        /// Sample standard deviation of args[1] over the period, kept with running sums. The sum
        /// and the sum of squares for the window ending at each bar are written to slot + 1 and
        /// slot + 2 of that bar's record. The next bar reuses them when the previous bar's own slot
        /// holds a number.
        /// </summary>
        private static Value Stdev(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double value = 0d;
            double sum = 0d;
            double sumOfSquares = 0d;
            bool cached = false;
            int firstIndex = context.Table.GetAdjustedIndex(slot);
            BarRecord previous;
            double edge;
            if (column > firstIndex) {
                previous = context.Table.GetLevel(column - 1);
                // Rolls the previous window forward by removing the value at column minus period
                // and adding the current one, instead of revisiting every bar.
                if (previous != null && !double.IsNaN(previous.GetValue(slot))) {
                    sum = previous.GetValue(slot + 1);
                    sumOfSquares = previous.GetValue(slot + 2);
                    context.Column = column - period;
                    edge = ((Value)args[1].Accept(context)).Number;
                    sum -= edge;
                    sumOfSquares -= edge * edge;
                    context.Column = column;
                    edge = ((Value)args[1].Accept(context)).Number;
                    sum += edge;
                    sumOfSquares += edge * edge;
                    value = edge;
                    cached = true;
                }
            }
            int i;
            if (!cached) {
                // Full pass, taken at the slot's adjusted start and whenever the previous record
                // is missing or its slot is NaN.
                for (i = 0; i < period; i++) {
                    context.Column = column - i;
                    value = ((Value)args[1].Accept(context)).Number;
                    sum += value;
                    sumOfSquares += value * value;
                }
            }
            // Computes sqrt((nΣx² − (Σx)²) / (n(n − 1))). For example, 1, 2 and 3 give Σx = 6 and
            // Σx² = 14, so sqrt((42 − 36) / 6) = 1. A period of 1 makes both parts zero, so the
            // result is NaN. The formula uses the untruncated periodValue, while the loops use the
            // truncated period.
            double deviation = System.Math.Sqrt((periodValue * sumOfSquares - sum * sum) / (periodValue * (periodValue - 1d)));
            // Stores the running sums on the current bar on either path, so the next bar can take
            // the incremental path.
            BarRecord current = context.Table.GetOrCreateLevel(column);
            current.SetValue(slot + 1, sum);
            current.SetValue(slot + 2, sumOfSquares);
            return new Value(deviation);
        }
        /// <summary>
        /// Z-score of the current value within the window, (current − mean) / sample deviation,
        /// using the same running sums and slots as Stdev. values[0] is the current bar on both
        /// paths; the rest of the array is filled only on the full pass.
        /// </summary>
        private static Value Norm(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double[] values = new double[period];
            double sum = 0d;
            double sumOfSquares = 0d;
            bool cached = false;
            int firstIndex = context.Table.GetAdjustedIndex(slot);
            BarRecord previous;
            double edge;
            if (column > firstIndex) {
                previous = context.Table.GetLevel(column - 1);
                if (previous != null && !double.IsNaN(previous.GetValue(slot))) {
                    sum = previous.GetValue(slot + 1);
                    sumOfSquares = previous.GetValue(slot + 2);
                    context.Column = column - period;
                    edge = ((Value)args[1].Accept(context)).Number;
                    sum -= edge;
                    sumOfSquares -= edge * edge;
                    context.Column = column;
                    edge = ((Value)args[1].Accept(context)).Number;
                    sum += edge;
                    sumOfSquares += edge * edge;
                    values[0] = edge;
                    cached = true;
                }
            }
            int i;
            if (!cached) {
                for (i = 0; i < period; i++) {
                    context.Column = column - i;
                    values[i] = ((Value)args[1].Accept(context)).Number;
                    sum += values[i];
                    sumOfSquares += values[i] * values[i];
                }
            }
            double deviation = System.Math.Sqrt((periodValue * sumOfSquares - sum * sum) / (periodValue * (periodValue - 1d)));
            BarRecord current = context.Table.GetOrCreateLevel(column);
            current.SetValue(slot + 1, sum);
            current.SetValue(slot + 2, sumOfSquares);
            // A flat window or an undefined deviation gives 0 instead of a division by zero. For
            // example, a window of 3, 2, 1 with current 3 has mean 2 and deviation 1, giving 1.
            if (deviation == 0d || double.IsNaN(deviation)) {
                return new Value(0d);
            }
            return new Value((values[0] - sum / periodValue) / deviation);
        }
        /// <summary>
        /// Computes a third-moment statistic over the period with a full pass and no stored state.
        /// Its scale is the mean of the raw squared values, not of squared deviations, raised to
        /// the power 1.5.
        /// </summary>
        private static Value Skewness(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double[] values = new double[period];
            double value = 0d;
            double mean = 0d;
            double scale = 0d;
            int i;
            for (i = 0; i < period; i++) {
                context.Column = column - i;
                value = ((Value)args[1].Accept(context)).Number;
                values[i] = value;
                mean += value;
                scale += value * value;
            }
            mean /= period;
            scale = System.Math.Pow(scale / period, 1.5);
            double total = 0d;
            for (int j = 0; j < period; j++) {
                total += System.Math.Pow(values[j] - mean, 3d);
            }
            // A window of all zeros gives scale 0 and result 0.
            if (scale == 0d) {
                return new Value(0d);
            }
            // For example, values 0, 0 and 3 give mean 1 and scale 3^1.5 ≈ 5.196. The cubed
            // deviations −1, −1 and 8 sum to 6, so 6 × 3 / (2 × 1 × 5.196) ≈ 1.732. The (period −
            // 1)(period − 2) product is an integer and is zero for periods below 3.
            total = total * period / ((period - 1) * (period - 2) * scale);
            return new Value(total);
        }
        /// <summary>
        /// Fourth-moment counterpart of Skewness, recomputed in full on each call. Its scale is the
        /// square of the mean of the raw squares.
        /// </summary>
        private static Value Kurtosis(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double[] values = new double[period];
            double value = 0d;
            double mean = 0d;
            double scale = 0d;
            int i;
            for (i = 0; i < period; i++) {
                context.Column = column - i;
                value = ((Value)args[1].Accept(context)).Number;
                values[i] = value;
                mean += value;
                scale += value * value;
            }
            mean /= period;
            scale = System.Math.Pow(scale / period, 2d);
            double total = 0d;
            for (int j = 0; j < period; j++) {
                total += System.Math.Pow(values[j] - mean, 4d);
            }
            if (scale == 0d) {
                return new Value(0d);
            }
            // Applies the factor n(n + 1) / ((n − 1)(n − 2)(n − 3)) and subtracts 3(n − 1)² / ((n
            // − 2)(n − 3)). The first integer denominator is zero for periods 1 through 3.
            total = total * period * (period + 1) / ((period - 1) * (period - 2) * (period - 3) * scale) - 3d * (period - 1) * (period - 1) / ((period - 2) * (period - 3));
            return new Value(total);
        }
        /// <summary>
        /// Pearson correlation of args[1] and args[2] over the period, read oldest first from
        /// column − period + 1 to the current bar.
        /// </summary>
        private static Value PearsonCorrelation(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double[] xs = new double[period];
            double[] ys = new double[period];
            context.Column = column - period + 1;
            xs[0] = ((Value)args[1].Accept(context)).Number;
            ys[0] = ((Value)args[2].Accept(context)).Number;
            // Only the oldest pair is checked for NaN; a NaN later in the window flows through the
            // sums instead.
            if (double.IsNaN(xs[0]) || double.IsNaN(ys[0])) {
                return new Value(double.NaN);
            }
            double minX = xs[0];
            double maxX = minX;
            double minY = ys[0];
            double maxY = minY;
            double meanX = xs[0];
            double meanY = ys[0];
            int i;
            for (i = 1; i < period; i++) {
                context.Column = column - period + i + 1;
                xs[i] = ((Value)args[1].Accept(context)).Number;
                ys[i] = ((Value)args[2].Accept(context)).Number;
                if (xs[i] > maxX) {
                    maxX = xs[i];
                } else if (xs[i] < minX) {
                    minX = xs[i];
                }
                if (ys[i] > maxY) {
                    maxY = ys[i];
                } else if (ys[i] < minY) {
                    minY = ys[i];
                }
                meanX += xs[i];
                meanY += ys[i];
            }
            meanX /= periodValue;
            meanY /= periodValue;
            double covariance = 0d;
            double varianceX = 0d;
            double varianceY = 0d;
            // If either series is constant across the window, 0 is returned before any division.
            // The else-if min/max updates are enough because both start from the oldest value.
            if (maxX == minX || maxY == minY) {
                return new Value(0d);
            }
            int j;
            double dx, dy;
            for (j = 0; j < period; j++) {
                dx = xs[j] - meanX;
                dy = ys[j] - meanY;
                varianceX += dx * dx;
                varianceY += dy * dy;
                covariance += dx * dy;
            }
            // For example, x = 1, 2, 3 and y = 2, 4, 6 give covariance 4 and variances 2 and 8, so
            // 4 / (√2 × √8) = 1.
            double correlation = varianceX * varianceY != 0d ? covariance / (System.Math.Sqrt(varianceX) * System.Math.Sqrt(varianceY)) : 0d;
            return new Value(correlation);
        }
        /// <summary>
        /// Every ordered pair is visited twice, so the pair counts are doubled. The 0.5 in the
        /// final ratio compensates. Each tied pair is counted once from each of its two elements, so
        /// half the summed tie counts is the number of tied pairs, subtracted from n(n−1)/2 for
        /// each series.
        /// </summary>
        private static Value KendallCorrelation(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double[] xs = new double[period];
            double[] ys = new double[period];
            context.Column = column - period + 1;
            xs[0] = ((Value)args[1].Accept(context)).Number;
            ys[0] = ((Value)args[2].Accept(context)).Number;
            // As in the Pearson function, only the oldest pair is checked for NaN.
            if (double.IsNaN(xs[0]) || double.IsNaN(ys[0])) {
                return new Value(double.NaN);
            }
            int i;
            for (i = 1; i < period; i++) {
                context.Column = column - period + i + 1;
                xs[i] = ((Value)args[1].Accept(context)).Number;
                ys[i] = ((Value)args[2].Accept(context)).Number;
            }
            double tiesX = 0d;
            double tiesY = 0d;
            double tieCountX = 0d;
            double tieCountY = 0d;
            double concordant = 0d;
            double discordant = 0d;
            int a, b;
            // A pair tied in either series counts as neither concordant nor discordant.
            for (a = 0; a < period; a++) {
                tieCountX = 0d;
                tieCountY = 0d;
                for (b = 0; b < period; b++) {
                    if (a != b) {
                        if (xs[a] == xs[b]) {
                            tieCountX++;
                        }
                        if (ys[a] == ys[b]) {
                            tieCountY++;
                        }
                        if (xs[a] > xs[b] && ys[a] > ys[b]) {
                            concordant++;
                        } else if (xs[a] < xs[b] && ys[a] < ys[b]) {
                            concordant++;
                        } else if (xs[a] > xs[b] && ys[a] < ys[b]) {
                            discordant++;
                        } else if (xs[a] < xs[b] && ys[a] > ys[b]) {
                            discordant++;
                        }
                    }
                }
                tiesX += 0.5 * tieCountX;
                tiesY += 0.5 * tieCountY;
            }
            tiesX = System.Math.Sqrt(periodValue * (periodValue - 1d) / 2d - tiesX);
            tiesY = System.Math.Sqrt(periodValue * (periodValue - 1d) / 2d - tiesY);
            // For example, x = 1, 2, 3 and y = 1, 3, 2 give 4 concordant and 2 discordant ordered
            // pairs with no ties. Each tie root is then √3, so 0.5 × 2 / 3 ≈ 0.333.
            double correlation = tiesX * tiesY != 0d ? 0.5 * (concordant - discordant) / (tiesX * tiesY) : 0d;
            return new Value(correlation);
        }
        /// <summary>
        /// Rank of the current value among the period values: 1, plus the number of earlier bars
        /// strictly below it, plus half the number equal to it. For example, a current 5 with
        /// earlier values 3, 5, 5 and 7 gives 1 + 1 + 2/2 = 3. The current bar does not count as
        /// its own tie.
        /// </summary>
        private static Value VarRank(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double current = ((Value)args[1].Accept(context)).Number;
            double value = 0d;
            double rank = 1d;
            double ties = 0d;
            for (int i = 1; i < period; i++) {
                context.Column = column - i;
                value = ((Value)args[1].Accept(context)).Number;
                if (value < current) {
                    rank++;
                } else if (value == current) {
                    ties++;
                }
            }
            return new Value(rank + ties / 2d);
        }
        /// <summary>
        /// Evaluates args[1] offset − 1 bars back, so an offset of 1 is the current bar and 2 is
        /// the previous one. The offset is truncated, and this function restores the column itself.
        /// </summary>
        private static Value ValueAt(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double offset = ((Value)args[0].Accept(context)).Number;
            context.Column = column - (int)offset + 1;
            Value result = (Value)args[1].Accept(context);
            context.Column = column;
            return result;
        }
        /// <summary>
        /// Returns 0 whatever its arguments. Sqma and SqForecast take their step from it.
        /// </summary>
        private static Value SqNext(EvalContext context, FormulaNode[] args) {
            return new Value(0d);
        }
        /// <summary>
        /// Sums closes over the period − step bars ending at the current bar. It adds a term built
        /// from the current close and an entry of upForecastRates or downForecastRates, chosen by
        /// step and by the sign of args[1], then divides by period. The guard keeps step below the
        /// fifteen entries of each table.
        /// </summary>
        private static Value Sqma(EvalContext context, FormulaNode[] args) {
            Value next = SqNext(context, args);
            int step = (int)next.Number;
            if (step >= 15) {
                throw new System.Exception();
            }
            int period = (int)((Value)args[0].Accept(context)).Number;
            double sum = 0d;
            int i;
            for (i = context.Column - period + 1 + step; i <= context.Column; i++) {
                sum += context.Table.GetOrCreateLevel(i).Close;
            }
            bool rising = ((Value)args[1].Accept(context)).Number > 0d;
            // With step 0 the added term is close × rate / 100 × 0.5. For example, a close of 1000
            // with the table entry 1.82 adds 9.1 before the division by period.
            sum += context.Table.GetOrCreateLevel(context.Column).Close * (step + (rising ? upForecastRates[step] : downForecastRates[step]) / 100d * (step + 1) / 2d);
            return new Value(sum / period);
        }
        /// <summary>
        /// Scales the current close by 1 plus a table entry / 100. The sign of args[0] chooses the
        /// table, and the entry is one less than SqNext's value. A step outside 0 through 14
        /// throws.
        /// </summary>
        private static Value SqForecast(EvalContext context, FormulaNode[] args) {
            Value next = SqNext(context, args);
            int step = (int)next.Number - 1;
            if (step < 0 || step >= 15) {
                throw new System.Exception();
            }
            bool rising = ((Value)args[0].Accept(context)).Number > 0d;
            double forecast = context.Table.GetOrCreateLevel(context.Column).Close * (1d + (rising ? upForecastRates[step] : downForecastRates[step]) / 100d);
            return new Value(forecast);
        }
        /// <summary>
        /// Returns the table's adjusted index for the lane of an AssignNode given as the first
        /// argument. With no argument, or another node type, it returns -1. The node is inspected,
        /// not evaluated.
        /// </summary>
        private static Value StartIndex(EvalContext context, FormulaNode[] args) {
            if (args != null && args.Length > 0 && (object)args[0] is AssignNode) {
                AssignNode node = (object)args[0] as AssignNode;
                int lane = node.LaneId;
                int index = context.Table.GetAdjustedIndex(lane);
                return new Value((double)index);
            }
            return new Value(-1d);
        }
        /// <summary>
        /// Same node check as StartIndex, but returns the lane id itself.
        /// </summary>
        private static Value LaneId(EvalContext context, FormulaNode[] args) {
            if (args != null && args.Length > 0 && (object)args[0] is AssignNode) {
                AssignNode node = (object)args[0] as AssignNode;
                int lane = node.LaneId;
                return new Value((double)lane);
            }
            return new Value(-1d);
        }
        /// <summary>
        /// Index of the evaluation bar, counting from 0. Inside a call such as lr_ValueAt it
        /// reports the shifted bar, not the outer one.
        /// </summary>
        private static Value CurrentIndex(EvalContext context, FormulaNode[] args) {
            return new Value((double)context.Column);
        }
        /// <summary>
        /// Multiplier of the data source, floored at 1; a null source also gives 1. The cast throws
        /// InvalidCastException if the source is some other type.
        /// </summary>
        private static Value Unit(EvalContext context, FormulaNode[] args) {
            InstrumentInfo info = (InstrumentInfo)(object)context.Table.Source;
            double unit = info == null ? 1 : info.Multiplier < 1 ? 1 : info.Multiplier;
            return new Value(unit);
        }
        /// <summary>
        /// Hands the evaluated price to ClockHelper.GetTickSize.
        /// </summary>
        private static Value TickSize(EvalContext context, FormulaNode[] args) {
            double price = ((Value)args[0].Accept(context)).Number;
            return new Value(ClockHelper.GetTickSize(price));
        }
        /// <summary>
        /// Counts the ticks from the base price to base plus delta, with the base raised to at
        /// least 1. The remainder that ClockHelper reports is discarded.
        /// </summary>
        private static Value TickCount(EvalContext context, FormulaNode[] args) {
            double basePrice = ((Value)args[0].Accept(context)).Number;
            double delta = ((Value)args[1].Accept(context)).Number;
            basePrice = basePrice < 1d ? 1d : basePrice;
            int ticks = 0;
            double remainder = 0d;
            ClockHelper.CountTicks(basePrice, basePrice + delta, out ticks, out remainder);
            return new Value((double)ticks);
        }
        /// <summary>
        /// Rounds the tick count by adding 0.5 and truncating, so positive halves go up: 2.5 gives
        /// 3. For negative counts, truncation moves toward zero, so −2.7 becomes −2.
        /// </summary>
        private static Value TickAdd(EvalContext context, FormulaNode[] args) {
            double basePrice = ((Value)args[0].Accept(context)).Number;
            double tickValue = ((Value)args[1].Accept(context)).Number;
            basePrice = basePrice < 1d ? 1d : basePrice;
            int ticks = (int)(tickValue + 0.5);
            double result = 0d;
            ClockHelper.AddTicks(basePrice, ticks, out result);
            return new Value(result);
        }
        /// <summary>
        /// Price-limit width for the source's exchange, based on the previous bar's close. On the
        /// first bar, with no previous bar, it uses that bar's open.
        /// </summary>
        private static Value PriceLimit(EvalContext context, FormulaNode[] args) {
            double price = 0d;
            BarRecord bar;
            int column = context.Column;
            if (column == 0) {
                bar = context.Table.GetOrCreateLevel(column);
                price = bar.Open;
            } else {
                bar = context.Table.GetOrCreateLevel(column - 1);
                price = bar.Close;
            }
            return new Value(ClockHelper.GetPriceLimit(context.Table.Source.Exchange, price));
        }
        /// <summary>
        /// Returns false only for a bar whose high equals its low and lies at or beyond the
        /// previous close plus or minus the limit. The first bar always gives true. For example, a
        /// previous close of 1000, a limit of 150 and a bar trading only at 1150 give false; at
        /// 1100 the result is true.
        /// </summary>
        private static Value IsNotLimit(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            if (column == 0) {
                return new Value(true);
            }
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            double high = bar.High;
            if (high == bar.Low) {
                BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
                double previousClose = previous.Close;
                double limit = ClockHelper.GetPriceLimit(context.Table.Source.Exchange, previousClose);
                if (previousClose + limit <= high || previousClose - limit >= high) {
                    return new Value(false);
                }
            }
            return new Value(true);
        }
        /// <summary>
        /// Evaluates args[1] on another instrument's table, at the bar closest in time to the
        /// current bar, then restores both context.Table and context.Column. args[0] must be a
        /// NumberNode literal: it is cast, not evaluated.
        /// </summary>
        private static Value Ref(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            int code = (int)((NumberNode)(object)args[0]).Value;
            Instrument instrument;
            IndicatorBase original;
            Value result;
            InstrumentCache cache = context.Table.Source.Cache;
            instrument = cache.FindInstrument(code);
            // The table to restore is fetched from the cache for this source, not taken from
            // context.Table directly.
            original = cache.GetIndicator(context.Table.Source);
            context.Table = cache.GetIndicator(instrument);
            if (!context.Table.IsDisposed) {
                // Maps by the Time of the current bar in the original table. A negative index from
                // FindClosestIndex yields NaN.
                context.Column = context.Table.FindClosestIndex(original.GetOrCreateLevel(column).Time);
                if (context.Column < 0) {
                    result = new Value(double.NaN);
                } else {
                    result = (Value)args[1].Accept(context);
                }
            } else {
                result = new Value(double.NaN);
            }
            // Putting the table back is needed because InvokeScalar restores only the column.
            // Without it, the caller's later arguments would read the other instrument's data.
            context.Table = original;
            context.Column = column;
            return result;
        }
        /// <summary>
        /// Simple average of args[1] over the period. The period is capped at column + 1, so early
        /// bars average whatever exists: at column 2 with period 5, three bars are used.
        /// </summary>
        private static Value Sma(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            if (period > column + 1) {
                period = column + 1;
            }
            double sum = 0d;
            double value;
            int firstIndex = context.Table.GetAdjustedIndex(slot);
            // Incremental path, needing a real slot above -1. When the previous bar holds a stored
            // average, it slides by (current − dropped) / periodValue, using the uncapped period.
            // For example, an earlier average of 10, period 5, a current 14 and a dropped 9 give
            // 11.
            if (slot > -1 && column > firstIndex) {
                double previous = context.Table.GetOrCreateLevel(column - 1).GetValue(slot);
                if (!double.IsNaN(previous)) {
                    double change = 0d;
                    context.Column = column - period;
                    change -= ((Value)args[1].Accept(context)).Number;
                    context.Column = column;
                    change += ((Value)args[1].Accept(context)).Number;
                    change = previous + change / periodValue;
                    return new Value(change);
                }
            }
            for (int i = 0; i < period; i++) {
                context.Column = column - i;
                value = ((Value)args[1].Accept(context)).Number;
                sum += value;
            }
            // The divisor is the capped count, not the requested period.
            periodValue = period;
            return new Value(sum / periodValue);
        }
        /// <summary>
        /// Weighted average with weight period on the current bar down to 1 on the oldest, divided
        /// by n(n + 1)/2. The plain window sum is stored at slot + 1 of each bar, so the next bar
        /// can update the weighted value without a rescan.
        /// </summary>
        private static Value Wma(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            int slot = context.Current;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double sum = 0d;
            double value;
            double weighted = 0d;
            int firstIndex = context.Table.GetAdjustedIndex(slot);
            if (slot > -1 && column > firstIndex) {
                BarRecord previous = context.Table.GetLevel(column - 1);
                if (previous != null && !double.IsNaN(previous.GetValue(slot))) {
                    double previousAverage = previous.GetValue(slot);
                    double previousSum = previous.GetValue(slot + 1);
                    sum = previousSum;
                    context.Column = column - period;
                    sum -= ((Value)args[1].Accept(context)).Number;
                    context.Column = column;
                    value = ((Value)args[1].Accept(context)).Number;
                    sum += value;
                    context.Column = column;
                    context.Table.GetOrCreateLevel(column).SetValue(slot + 1, sum);
                    // Uses the sliding identity: new average = previous average + 2(n × current −
                    // previous sum) / (n(n + 1)). For example, n = 3 over 1, 2, 3 gives 14/6 ≈
                    // 2.333 with sum 6. A next value of 4 gives 2.333 + 2(12 − 6)/12 ≈ 3.333,
                    // matching (3×4 + 2×3 + 1×2)/6.
                    value = 2d * value / (periodValue + 1d) + previousAverage - 2d * previousSum / (periodValue * (periodValue + 1d));
                    return new Value(value);
                }
            }
            // Full pass: builds the weighted total and the plain sum together, then stores the sum
            // for the next bar.
            for (int i = 0; i < period; i++) {
                context.Column = column - i;
                value = ((Value)args[1].Accept(context)).Number;
                weighted += (period - i) * value;
                sum += value;
            }
            context.Table.GetOrCreateLevel(column).SetValue(slot + 1, sum);
            return new Value(2d * weighted / (periodValue * (periodValue + 1d)));
        }
        /// <summary>
        /// Exponential average with smoothing 2/(n + 1). If the previous bar holds a value at this
        /// slot, one step is applied. Otherwise the average is rebuilt from a seed at the slot's
        /// adjusted start index.
        /// </summary>
        private static Value Ema(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            double value = 0d;
            IndicatorBase table = context.Table;
            double average = double.NaN;
            BarRecord previous = table.GetLevel(column - 1);
            if (previous != null) {
                average = previous.GetValue(slot);
            }
            if (!double.IsNaN(average)) {
                value = ((Value)args[1].Accept(context)).Number;
                // For example, n = 3 gives weight 0.5, so an earlier average of 10 and a current
                // 14 give (28 + 20)/4 = 12.
                average = (2d * value + (periodValue - 1d) * average) / (periodValue + 1d);
                table.SetValue(slot, column);
                return new Value(average);
            }
            // The seed is the simple average of the periodValue bars ending at the adjusted start
            // index, read backward. It is cached on that bar, so later rebuilds skip the sum.
            int index = context.Table.GetAdjustedIndex(slot);
            average = context.Table.GetOrCreateLevel(index).GetValue(slot);
            if (double.IsNaN(average)) {
                average = 0d;
                for (int i = index; i > index - periodValue; i--) {
                    context.Column = i;
                    value = ((Value)args[1].Accept(context)).Number;
                    average += value;
                }
                average /= periodValue;
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            index++;
            // The seed bar is the current bar itself: its average is the seed.
            if (index > column) {
                return new Value(average);
            }
            // Replays the bars between the seed and the current bar and writes each average into
            // its record, so the next bar finds a stored value and takes the one-step path.
            for (; index < column; index++) {
                context.Column = index;
                value = ((Value)args[1].Accept(context)).Number;
                average = (2d * value + (periodValue - 1d) * average) / (periodValue + 1d);
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            context.Column = index;
            value = ((Value)args[1].Accept(context)).Number;
            average = (2d * value + (periodValue - 1d) * average) / (periodValue + 1d);
            table.SetValue(slot, column);
            return new Value(average);
        }
        /// <summary>
        /// Same seeding and replay as Ema, but with smoothing 1/n. For example, n = 4, an earlier
        /// 10 and a current 14 give (14 + 30)/4 = 11.
        /// </summary>
        private static Value Rma(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            double value = 0d;
            IndicatorBase table = context.Table;
            double average = double.NaN;
            BarRecord previous = table.GetLevel(column - 1);
            if (previous != null) {
                average = previous.GetValue(slot);
            }
            if (!double.IsNaN(average)) {
                value = ((Value)args[1].Accept(context)).Number;
                average = (value + (periodValue - 1d) * average) / periodValue;
                table.SetValue(slot, column);
                return new Value(average);
            }
            int index = context.Table.GetAdjustedIndex(slot);
            average = context.Table.GetOrCreateLevel(index).GetValue(slot);
            if (double.IsNaN(average)) {
                average = 0d;
                for (int i = index; i > index - periodValue; i--) {
                    context.Column = i;
                    value = ((Value)args[1].Accept(context)).Number;
                    average += value;
                }
                average /= periodValue;
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            index++;
            // The seed bar is the current bar itself: its average is the seed.
            if (index > column) {
                return new Value(average);
            }
            for (; index < column; index++) {
                context.Column = index;
                value = ((Value)args[1].Accept(context)).Number;
                average = (value + (periodValue - 1d) * average) / periodValue;
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            context.Column = index;
            value = ((Value)args[1].Accept(context)).Number;
            average = (value + (periodValue - 1d) * average) / periodValue;
            table.SetValue(slot, column);
            return new Value(average);
        }
        /// <summary>
        /// Same seeding and replay as Ema, but the weight on the current value is args[2], used as
        /// a fraction and evaluated on each bar. For example, 0.25 with an earlier 10 and a current
        /// 14 gives 11. Weights outside 0 to 1 are not clamped.
        /// </summary>
        private static Value Xma(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            double value = 0d;
            double weight = 0d;
            IndicatorBase table = context.Table;
            double average = double.NaN;
            BarRecord previous = table.GetLevel(column - 1);
            if (previous != null) {
                average = previous.GetValue(slot);
            }
            if (!double.IsNaN(average)) {
                value = ((Value)args[1].Accept(context)).Number;
                weight = ((Value)args[2].Accept(context)).Number;
                average = weight * value + (1d - weight) * average;
                table.SetValue(slot, column);
                return new Value(average);
            }
            int index = context.Table.GetAdjustedIndex(slot);
            average = context.Table.GetOrCreateLevel(index).GetValue(slot);
            if (double.IsNaN(average)) {
                average = 0d;
                for (int i = index; i > index - periodValue; i--) {
                    context.Column = i;
                    value = ((Value)args[1].Accept(context)).Number;
                    average += value;
                }
                average /= periodValue;
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            index++;
            // The seed bar is the current bar itself: its average is the seed.
            if (index > column) {
                return new Value(average);
            }
            for (; index < column; index++) {
                context.Column = index;
                value = ((Value)args[1].Accept(context)).Number;
                weight = ((Value)args[2].Accept(context)).Number;
                average = weight * value + (1d - weight) * average;
                table.GetOrCreateLevel(index).SetValue(slot, average);
            }
            context.Column = index;
            value = ((Value)args[1].Accept(context)).Number;
            weight = ((Value)args[2].Accept(context)).Number;
            average = weight * value + (1d - weight) * average;
            table.SetValue(slot, column);
            return new Value(average);
        }
        /// <summary>
        /// Parabolic stop-and-reverse. Each bar keeps four cells starting at slot: the stop, the
        /// acceleration factor, the extreme price and the trend flag (1 up, 0 down). args[0] is
        /// evaluated but its value is not used. args[1] is the offset applied when a stop is
        /// placed, args[2] the starting factor, args[3] the cap and args[4] the increment.
        /// </summary>
        private static Value Sar(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            _ = ((Value)args[0].Accept(context)).Number;
            int savedColumn = context.Column;
            IndicatorBase table = context.Table;
            double sar = double.NaN;
            BarRecord bar = table.GetLevel(column - 1);
            if (bar != null) {
                sar = bar.GetValue(slot);
            }
            double initialOffset, initialAf, maxAf, afStep, af, extreme, trend;
            // Fast path: continues for one bar from the previous bar's stored state.
            if (!double.IsNaN(sar)) {
                af = bar.GetValue(slot + 1);
                extreme = bar.GetValue(slot + 2);
                trend = bar.GetValue(slot + 3);
                bar = table.GetOrCreateLevel(column);
                afStep = ((Value)args[4].Accept(context)).Number;
                maxAf = ((Value)args[3].Accept(context)).Number;
                // The factor grows by the increment on every bar, not only on a new extreme, and
                // is capped at args[3].
                af += afStep;
                if (af > maxAf) {
                    af = maxAf;
                }
                // In an uptrend the extreme tracks the highest high and the stop moves toward it
                // by af of the gap. For example, a stop of 100, an extreme raised to 112 and af
                // 0.04 give 100.48. A stop at or above the bar's low reverses the trend, with the
                // new stop at the high plus the offset.
                if (trend > 0d) {
                    extreme = System.Math.Max(extreme, bar.High);
                    sar += af * (extreme - sar);
                    if (sar >= bar.Low) {
                        sar = bar.High + ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.Low;
                        trend = 0d;
                    }
                } else {
                    extreme = System.Math.Min(extreme, bar.Low);
                    sar += af * (extreme - sar);
                    if (sar <= bar.High) {
                        sar = bar.Low - ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.High;
                        trend = 1d;
                    }
                }
                // On this path the stop itself is not written at slot; only the factor, extreme
                // and trend are stored.
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
                return new Value(sar);
            }
            // Rebuild path: seeds at the slot's adjusted start unless that bar already holds a
            // stop, then replays up to the current bar.
            int index = context.Table.GetAdjustedIndex(slot);
            bar = context.Table.GetOrCreateLevel(index);
            sar = bar.GetValue(slot);
            af = bar.GetValue(slot + 1);
            extreme = bar.GetValue(slot + 2);
            trend = bar.GetValue(slot + 3);
            if (double.IsNaN(sar)) {
                // The offset and starting factor are evaluated at the seed bar, so the column is
                // switched there and back.
                savedColumn = context.Column;
                context.Column = index;
                initialOffset = ((Value)args[1].Accept(context)).Number;
                initialAf = ((Value)args[2].Accept(context)).Number;
                context.Column = savedColumn;
                // The seed assumes an uptrend: the stop sits the offset below the seed bar's low,
                // and the extreme is its high.
                sar = bar.Low - initialOffset;
                af = initialAf;
                extreme = bar.High;
                trend = 1d;
                bar.SetValue(slot, sar);
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
            }
            index++;
            // The replay includes the current bar and writes all four cells on every bar, the stop
            // included.
            for (; index <= column; index++) {
                context.Column = index;
                afStep = ((Value)args[4].Accept(context)).Number;
                maxAf = ((Value)args[3].Accept(context)).Number;
                af += afStep;
                if (af > maxAf) {
                    af = maxAf;
                }
                bar = table.GetOrCreateLevel(index);
                if (trend > 0d) {
                    extreme = System.Math.Max(extreme, bar.High);
                    sar += af * (extreme - sar);
                    if (sar >= bar.Low) {
                        sar = bar.High + ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.Low;
                        trend = 0d;
                    }
                } else {
                    extreme = System.Math.Min(extreme, bar.Low);
                    sar += af * (extreme - sar);
                    if (sar <= bar.High) {
                        sar = bar.Low - ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.High;
                        trend = 1d;
                    }
                }
                bar.SetValue(slot, sar);
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
            }
            return new Value(sar);
        }
        /// <summary>
        /// Same as Sar except the factor never grows: args[4] is evaluated and discarded. The
        /// factor changes only when a reversal resets it to args[2] or when args[3] caps it.
        /// </summary>
        private static Value SarNoAfStep(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            _ = ((Value)args[0].Accept(context)).Number;
            int savedColumn = context.Column;
            IndicatorBase table = context.Table;
            double sar = double.NaN;
            BarRecord bar = table.GetLevel(column - 1);
            if (bar != null) {
                sar = bar.GetValue(slot);
            }
            double initialOffset, initialAf, maxAf, af, extreme, trend;
            if (!double.IsNaN(sar)) {
                af = bar.GetValue(slot + 1);
                extreme = bar.GetValue(slot + 2);
                trend = bar.GetValue(slot + 3);
                bar = table.GetOrCreateLevel(column);
                _ = ((Value)args[4].Accept(context)).Number;
                maxAf = ((Value)args[3].Accept(context)).Number;
                if (af > maxAf) {
                    af = maxAf;
                }
                if (trend > 0d) {
                    extreme = System.Math.Max(extreme, bar.High);
                    sar += af * (extreme - sar);
                    if (sar >= bar.Low) {
                        sar = bar.High + ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.Low;
                        trend = 0d;
                    }
                } else {
                    extreme = System.Math.Min(extreme, bar.Low);
                    sar += af * (extreme - sar);
                    if (sar <= bar.High) {
                        sar = bar.Low - ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.High;
                        trend = 1d;
                    }
                }
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
                return new Value(sar);
            }
            int index = context.Table.GetAdjustedIndex(slot);
            bar = context.Table.GetOrCreateLevel(index);
            sar = bar.GetValue(slot);
            af = bar.GetValue(slot + 1);
            extreme = bar.GetValue(slot + 2);
            trend = bar.GetValue(slot + 3);
            if (double.IsNaN(sar)) {
                savedColumn = context.Column;
                context.Column = index;
                initialOffset = ((Value)args[1].Accept(context)).Number;
                initialAf = ((Value)args[2].Accept(context)).Number;
                context.Column = savedColumn;
                sar = bar.Low - initialOffset;
                af = initialAf;
                extreme = bar.High;
                trend = 1d;
                bar.SetValue(slot, sar);
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
            }
            index++;
            for (; index <= column; index++) {
                context.Column = index;
                _ = ((Value)args[4].Accept(context)).Number;
                maxAf = ((Value)args[3].Accept(context)).Number;
                if (af > maxAf) {
                    af = maxAf;
                }
                bar = table.GetOrCreateLevel(index);
                if (trend > 0d) {
                    extreme = System.Math.Max(extreme, bar.High);
                    sar += af * (extreme - sar);
                    if (sar >= bar.Low) {
                        sar = bar.High + ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.Low;
                        trend = 0d;
                    }
                } else {
                    extreme = System.Math.Min(extreme, bar.Low);
                    sar += af * (extreme - sar);
                    if (sar <= bar.High) {
                        sar = bar.Low - ((Value)args[1].Accept(context)).Number;
                        af = ((Value)args[2].Accept(context)).Number;
                        extreme = bar.High;
                        trend = 1d;
                    }
                }
                bar.SetValue(slot, sar);
                bar.SetValue(slot + 1, af);
                bar.SetValue(slot + 2, extreme);
                bar.SetValue(slot + 3, trend);
            }
            return new Value(sar);
        }
        /// <summary>
        /// Returns 1 when args[0] moves from above args[1] on the previous bar to at or below it
        /// now. Returns −1 when it moves from below to at or above, and 0 otherwise. For example, 5
        /// vs 4 before and 3 vs 4 now give 1. Equality on the previous bar never counts as a cross.
        /// </summary>
        private static Value Cross(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            context.Column = column - 1;
            double previousFirst = ((Value)args[0].Accept(context)).Number;
            double previousSecond = ((Value)args[1].Accept(context)).Number;
            context.Column = column;
            double first = ((Value)args[0].Accept(context)).Number;
            double second = ((Value)args[1].Accept(context)).Number;
            if (first <= second && previousFirst > previousSecond) {
                return new Value(1d);
            }
            if (first >= second && previousFirst < previousSecond) {
                return new Value(-1d);
            }
            return new Value(0d);
        }
        /// <summary>
        /// Largest of high − low and the distances of the high and the low from the previous close.
        /// For example, high 105, low 100 and previous close 108 give 8.
        /// </summary>
        private static double TrueRange(double high, double low, double previousClose) {
            double range = high - low;
            double candidate = System.Math.Abs(high - previousClose);
            if (range < candidate) {
                range = candidate;
            }
            candidate = System.Math.Abs(low - previousClose);
            if (range < candidate) {
                range = candidate;
            }
            return range;
        }
        /// <summary>
        /// The up move is high − previous high and the down move is previous low − low, each
        /// floored at zero. Only the larger move survives, and a tie zeroes both. For example,
        /// moves of 3 and 1 give +DM 3 and −DM 0.
        /// </summary>
        private static void DirectionalMovement(ref double plusDm, ref double minusDm, double high, double low, double previousHigh, double previousLow) {
            plusDm = high - previousHigh;
            minusDm = previousLow - low;
            plusDm = plusDm > 0d ? plusDm : 0d;
            minusDm = minusDm > 0d ? minusDm : 0d;
            if (plusDm > minusDm) {
                minusDm = 0d;
                return;
            }
            if (minusDm > plusDm) {
                plusDm = 0d;
                return;
            }
            plusDm = 0d;
            minusDm = 0d;
        }
        /// <summary>
        /// Positive for a gap above the previous high (low − previous high), negative for a gap
        /// below the previous low, otherwise 0. For example, a previous high of 100 and a low of
        /// 105 give 5.
        /// </summary>
        private static double Gap(double high, double low, double previousHigh, double previousLow) {
            if (low > previousHigh) {
                return low - previousHigh;
            }
            if (high < previousLow) {
                return high - previousLow;
            }
            return 0d;
        }
        /// <summary>
        /// True range of the current bar. On the first bar its own low stands in for the previous
        /// close, which reduces the result to high − low.
        /// </summary>
        private static Value Atr(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            if (column == 0) {
                return new Value(TrueRange(bar.High, bar.Low, bar.Low));
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            return new Value(TrueRange(bar.High, bar.Low, previous.Close));
        }
        /// <summary>
        /// True range divided by the previous close, or by the bar's own open on the first bar.
        /// </summary>
        private static Value AtrRate(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            if (column == 0) {
                return new Value(TrueRange(bar.High, bar.Low, bar.Low) / bar.Open);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            return new Value(TrueRange(bar.High, bar.Low, previous.Close) / previous.Close);
        }
        /// <summary>
        /// Open minus the previous close; 0 on the first bar.
        /// </summary>
        private static Value OvernightGap(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            if (column == 0) {
                return new Value(0d);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            return new Value(bar.Open - previous.Close);
        }
        /// <summary>
        /// Gap as a fraction of the previous close; 0 on the first bar. A previous close of 0 gives
        /// an infinity or NaN.
        /// </summary>
        private static Value OvernightGapRate(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            if (column == 0) {
                return new Value(0d);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            return new Value((bar.Open - previous.Close) / previous.Close);
        }
        /// <summary>
        /// Computes 1 − (part above the previous high + part below the previous low) / true range.
        /// For example, a previous bar of 100/90 closing at 95 and a bar of 104/92 give true range
        /// 12 with 4 above, so about 0.667. A zero range gives 1; the first bar gives 0.
        /// </summary>
        private static Value OvernightRange(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            if (column == 0) {
                return new Value(0d);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            double range = TrueRange(bar.High, bar.Low, previous.Close);
            if (range > 0d) {
                double above = System.Math.Max(0d, bar.High - previous.High);
                double below = System.Math.Max(0d, previous.Low - bar.Low);
                return new Value(1d - (above + below) / range);
            }
            return new Value(1d);
        }
        /// <summary>
        /// +DM of the current bar. On the first bar, the bar's own open stands in for both the
        /// previous high and the previous low.
        /// </summary>
        private static Value PlusDm(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            double plusDm = 0d;
            double minusDm = 0d;
            if (column == 0) {
                DirectionalMovement(ref plusDm, ref minusDm, bar.High, bar.Low, bar.Open, bar.Open);
                return new Value(plusDm);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            DirectionalMovement(ref plusDm, ref minusDm, bar.High, bar.Low, previous.High, previous.Low);
            return new Value(plusDm);
        }
        /// <summary>
        /// −DM counterpart of PlusDm, with the same first-bar rule.
        /// </summary>
        private static Value MinusDm(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            double plusDm = 0d;
            double minusDm = 0d;
            if (column == 0) {
                DirectionalMovement(ref plusDm, ref minusDm, bar.High, bar.Low, bar.Open, bar.Open);
                return new Value(minusDm);
            }
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            DirectionalMovement(ref plusDm, ref minusDm, bar.High, bar.Low, previous.High, previous.Low);
            return new Value(minusDm);
        }
        /// <summary>
        /// Sum of +DM over the period divided by the sum of true ranges over the same bars, as a
        /// fraction with no factor of 100; 0 when the ranges sum to 0. The window runs from column
        /// − period + 1 to column, and the bar before it supplies the first comparison.
        /// </summary>
        private static Value PlusDi(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            BarRecord bar;
            double previousHigh, previousLow, previousClose;
            // When the window starts at bar 0 there is no earlier bar. Bar 0's open then stands in
            // for the previous high and low, and its high for the previous close.
            if (column - period + 1 == 0) {
                bar = context.Table.GetOrCreateLevel(0);
                previousHigh = bar.Open;
                previousLow = bar.Open;
                previousClose = bar.High;
            } else {
                bar = context.Table.GetOrCreateLevel(column - period);
                previousHigh = bar.High;
                previousLow = bar.Low;
                previousClose = bar.Close;
            }
            double high, low, close;
            double plusDm = 0d;
            double minusDm = 0d;
            double totalDm = 0d;
            double totalRange = 0d;
            int i = 0;
            for (; i < period; i++) {
                bar = context.Table.GetOrCreateLevel(column - period + 1 + i);
                high = bar.High;
                low = bar.Low;
                close = bar.Close;
                DirectionalMovement(ref plusDm, ref minusDm, high, low, previousHigh, previousLow);
                totalDm += plusDm;
                totalRange += TrueRange(high, low, previousClose);
                previousHigh = high;
                previousLow = low;
                previousClose = close;
            }
            if (totalRange > 0d) {
                return new Value(totalDm / totalRange);
            }
            return new Value(0d);
        }
        /// <summary>
        /// −DM counterpart of PlusDi, with the same window and first-bar handling.
        /// </summary>
        private static Value MinusDi(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            BarRecord bar;
            double previousHigh, previousLow, previousClose;
            if (column - period + 1 == 0) {
                bar = context.Table.GetOrCreateLevel(0);
                previousHigh = bar.Open;
                previousLow = bar.Open;
                previousClose = bar.High;
            } else {
                bar = context.Table.GetOrCreateLevel(column - period);
                previousHigh = bar.High;
                previousLow = bar.Low;
                previousClose = bar.Close;
            }
            double high, low, close;
            double plusDm = 0d;
            double minusDm = 0d;
            double totalDm = 0d;
            double totalRange = 0d;
            int i = 0;
            for (; i < period; i++) {
                bar = context.Table.GetOrCreateLevel(column - period + 1 + i);
                high = bar.High;
                low = bar.Low;
                close = bar.Close;
                DirectionalMovement(ref plusDm, ref minusDm, high, low, previousHigh, previousLow);
                totalDm += minusDm;
                totalRange += TrueRange(high, low, previousClose);
                previousHigh = high;
                previousLow = low;
                previousClose = close;
            }
            if (totalRange > 0d) {
                return new Value(totalDm / totalRange);
            }
            return new Value(0d);
        }
        /// <summary>
        /// Gap between the current bar and the bar before it, as computed by Gap.
        /// </summary>
        private static Value Window(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            BarRecord bar = context.Table.GetOrCreateLevel(column);
            BarRecord previous = context.Table.GetOrCreateLevel(column - 1);
            return new Value(Gap(bar.High, bar.Low, previous.High, previous.Low));
        }
        /// <summary>
        /// Returns args[1] when args[0] rose since the previous bar, its negative when args[0]
        /// fell, and 0 when unchanged. args[1] is evaluated on the current bar.
        /// </summary>
        private static Value CompareWithPrevious(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            context.Column -= 1;
            double previous = ((Value)args[0].Accept(context)).Number;
            context.Column = column;
            double current = ((Value)args[0].Accept(context)).Number;
            double amount = ((Value)args[1].Accept(context)).Number;
            double result = current > previous ? amount : current < previous ? -amount : 0d;
            return new Value(result);
        }
        /// <summary>
        /// Signed volume total over the last period bars. Each bar's args[1] is compared with the
        /// value on the bar just before the window, not with its own previous bar. For example, a
        /// base of 10 and values 11, 9, 12 with volumes 100, 50, 30 give 100 − 50 + 30 = 80. The
        /// period is capped at column, so bar 0 gives 0.
        /// </summary>
        private static Value Obv(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            if (period > column) {
                period = column;
            }
            context.Column = column - period;
            double value = ((Value)args[1].Accept(context)).Number;
            double volume;
            double total = 0d;
            double first = value;
            for (int i = 0; i < period; i++) {
                context.Column = column - period + i + 1;
                value = ((Value)args[1].Accept(context)).Number;
                volume = ((Value)args[2].Accept(context)).Number;
                total += value > first ? volume : value < first ? -volume : 0d;
            }
            return new Value(total);
        }
        /// <summary>
        /// Truncates the period and hands the work to ComputeEfficiencyRatio for the current bar.
        /// </summary>
        private static Value EfficiencyRatio(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            int period = (int)periodValue;
            double ratio = ComputeEfficiencyRatio(context, period, column);
            return new Value(ratio);
        }
        /// <summary>
        /// Each bar with positive volume adds its close move divided by its volume to path, and its
        /// volume to the total. Zero-volume bars are skipped and do not update lastClose. The
        /// result is the net move from the start close to the last counted close, divided by
        /// totalVolume × path. For example, a start of 100 and closes 102 and 101 with volumes 10
        /// and 20 give path 0.25 and total 30, so 1/7.5 ≈ 0.133.
        /// </summary>
        private static double ComputeEfficiencyRatio(EvalContext context, int period, int column) {
            double path = 0d;
            BarRecord start = context.Table.GetOrCreateLevel(column - period);
            double startClose = start.Close;
            double lastClose = startClose;
            double totalVolume = 0d;
            double close = startClose;
            int i;
            BarRecord bar;
            double volume;
            for (i = 0; i < period; i++) {
                bar = context.Table.GetOrCreateLevel(column - period + 1 + i);
                close = bar.Close;
                volume = bar.Volume;
                if (volume > 0d) {
                    path += System.Math.Abs(close - lastClose) / volume;
                    totalVolume += volume;
                    lastClose = close;
                }
            }
            double ratio = 0d;
            // No counted volume or no price movement leaves the ratio at 0.
            if (path * totalVolume != 0d) {
                ratio = (lastClose - startClose) / (totalVolume * path);
            }
            return ratio;
        }
        /// <summary>
        /// For each of the newest span bars, takes the log of that bar's args[2] value over its
        /// weighted average across period bars, and caches this gap at slot + 1 of the bar. The
        /// absolute gaps, weighted span down to 1, give a mean and variance. The result divides a
        /// 3-2-1 weighted average of the three newest signed gaps by mean plus standard deviation.
        /// </summary>
        private static Value NormGapWma0(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            double spanValue = ((Value)args[1].Accept(context)).Number;
            double weightTotal = periodValue * (periodValue + 1d) / 2d;
            double spanWeightTotal = spanValue * (spanValue + 1d) / 2d;
            double result = 0d;
            double weightedSum = 0d;
            double weightedSquares = 0d;
            double mean = 0d;
            double variance = 0d;
            int index, j, i;
            double gap;
            double first = 0d;
            double value = 0d;
            BarRecord record = null;
            double[] recentGaps = new double[3];
            i = 0;
            for (; i < spanValue; i++) {
                index = column - i;
                context.Column = index;
                gap = 0d;
                record = context.Table.GetLevel(index);
                // A gap already cached on the bar is reused without evaluating args[2] again.
                if (record != null && !double.IsNaN(record.GetValue(slot + 1))) {
                    gap = record.GetValue(slot + 1);
                } else {
                    first = 0d;
                    value = ((Value)args[2].Accept(context)).Number;
                    first = value;
                    gap = value * periodValue;
                    // The weighted sum gives weight period to the bar itself, down to 1, so first
                    // × weightTotal over it is the value over its weighted average. For example,
                    // period 2 with a current 12 and a previous 9 gives 24 + 9 = 33 and log(12 × 3
                    // / 33) ≈ 0.087.
                    for (j = 1; j < periodValue; j++) {
                        context.Column = column - i - j;
                        value = ((Value)args[2].Accept(context)).Number;
                        gap += value * (periodValue - j);
                    }
                    // A weighted sum of zero or less gives a gap of 0 instead of a logarithm.
                    if (gap > 0d) {
                        gap = System.Math.Log(first * weightTotal / gap);
                    } else {
                        gap = 0d;
                    }
                    record = context.Table.GetOrCreateLevel(index);
                    record.SetValue(slot + 1, gap);
                }
                if (i < 3) {
                    recentGaps[i] = gap;
                }
                gap = System.Math.Abs(gap);
                weightedSum += gap * (spanValue - i);
                weightedSquares += gap * gap * (spanValue - i);
            }
            // The variance is the weighted mean of squares minus the squared mean.
            mean = weightedSum / spanWeightTotal;
            variance = weightedSquares / spanWeightTotal - mean * mean;
            double recent = 0d;
            i = 0;
            for (; i < 3; i++) {
                recent += recentGaps[i] * (3 - i);
            }
            // The weights 3, 2 and 1 sum to 6. With span below 3, the unfilled entries stay 0.
            recent /= 6d;
            // When the variance is not positive, the variance itself is returned, which is 0 for a
            // flat set of gaps.
            if (mean + variance > 0d && variance > 0d) {
                result = recent / (mean + System.Math.Sqrt(variance));
            } else {
                result = variance;
            }
            return new Value(result);
        }
        /// <summary>
        /// Same as NormGapWma0, but the numerator is only the newest bar's signed gap.
        /// </summary>
        private static Value NormGapWma(EvalContext context, FormulaNode[] args) {
            int slot = context.Current;
            int column = context.Column;
            double periodValue = ((Value)args[0].Accept(context)).Number;
            double spanValue = ((Value)args[1].Accept(context)).Number;
            double weightTotal = periodValue * (periodValue + 1d) / 2d;
            double spanWeightTotal = spanValue * (spanValue + 1d) / 2d;
            double result = 0d;
            double weightedSum = 0d;
            double weightedSquares = 0d;
            double mean = 0d;
            double variance = 0d;
            int index, j, i;
            double gap;
            double first = 0d;
            double value = 0d;
            BarRecord record = null;
            double latestGap = 0d;
            for (i = 0; i < spanValue; i++) {
                index = column - i;
                context.Column = index;
                gap = 0d;
                record = context.Table.GetLevel(index);
                if (record != null && !double.IsNaN(record.GetValue(slot + 1))) {
                    gap = record.GetValue(slot + 1);
                } else {
                    first = 0d;
                    value = ((Value)args[2].Accept(context)).Number;
                    first = value;
                    gap = value * periodValue;
                    for (j = 1; j < periodValue; j++) {
                        context.Column = column - i - j;
                        value = ((Value)args[2].Accept(context)).Number;
                        gap += value * (periodValue - j);
                    }
                    if (gap > 0d) {
                        gap = System.Math.Log(first * weightTotal / gap);
                    } else {
                        gap = 0d;
                    }
                    record = context.Table.GetOrCreateLevel(index);
                    record.SetValue(slot + 1, gap);
                }
                if (i == 0) {
                    latestGap = gap;
                }
                gap = System.Math.Abs(gap);
                weightedSum += gap * (spanValue - i);
                weightedSquares += gap * gap * (spanValue - i);
            }
            mean = weightedSum / spanWeightTotal;
            variance = weightedSquares / spanWeightTotal - mean * mean;
            double recent = latestGap;
            if (mean + variance > 0d && variance > 0d) {
                result = recent / (mean + System.Math.Sqrt(variance));
            } else {
                result = variance;
            }
            return new Value(result);
        }
        /// <summary>
        /// Fits a least-squares line to the last count values of args[1], oldest first, and returns
        /// by args[2]. Mode 0 gives slope over intercept, 1 the fitted value at the newest bar, and
        /// 2 that value over the newest actual value (0 when that is 0). Any other mode gives the
        /// R² of the fit. Exactly three arguments are required.
        /// </summary>
        private static Value RegLine(EvalContext context, FormulaNode[] args) {
            if (ClockHelper.CountOf(args) != 3) {
                throw new System.ArgumentException("arg count is wrong");
            }
            int column = context.Column;
            int count = (int)((Value)args[0].Accept(context)).Number;
            int mode = (int)((Value)args[2].Accept(context)).Number;
            double[] values = new double[count];
            int i;
            for (i = 0; i < count; i++) {
                context.Column = column - count + i + 1;
                values[i] = ((Value)args[1].Accept(context)).Number;
            }
            double sumXY = 0d;
            double sumXX = 0d;
            double sumX = 0d;
            double sumY = 0d;
            double sumYY = 0d;
            int j;
            double x;
            for (j = 0; j < count; j++) {
                // x is centred on the window, so sumX is zero up to rounding and the slope reduces
                // to Σxy/Σx².
                x = j - (count - 1d) / 2d;
                sumY += values[j];
                sumX += x;
                sumXY += x * values[j];
                sumXX += x * x;
                sumYY += values[j] * values[j];
            }
            double n = count;
            double totalSquares = (n * sumYY - sumY * sumY) / n;
            double mean = sumY / n;
            sumXY -= sumX * mean;
            double slope = sumXY / sumXX;
            // The intercept is the line's value at the oldest bar, index 0, so the fitted newest
            // value is slope × (n − 1) + intercept. For example, 1, 2 and 4 give slope 1.5,
            // intercept ≈ 0.833 and a fitted newest value ≈ 3.833.
            double intercept = mean - slope * (n - 1d) / 2d;
            if (mode == 0) {
                return new Value(slope / intercept);
            }
            if (mode == 1) {
                return new Value(slope * (n - 1d) + intercept);
            }
            if (mode == 2) {
                if (values[count - 1] != 0d) {
                    return new Value((slope * (n - 1d) + intercept) / values[count - 1]);
                }
                return new Value(0d);
            }
            // R² = (total − residual squares) / total. For 1, 2 and 4 this is (4.667 −
            // 0.167)/4.667 ≈ 0.964. A constant window makes the total zero.
            double residualSquares = 0d;
            for (int k = 0; k < count; k++) {
                double residual = values[k] - (slope * k + intercept);
                residualSquares += residual * residual;
            }
            return new Value((totalSquares - residualSquares) / totalSquares);
        }
        /// <summary>
        /// Tries every window length from args[1] up to args[0], each ending at the current bar,
        /// and returns by args[3]. Mode 0 gives the best length, 1 the worst length, 2 the best R²
        /// and 3 the worst R²; any other mode gives the best length. Four arguments are required.
        /// </summary>
        private static Value RegLine0(EvalContext context, FormulaNode[] args) {
            if (ClockHelper.CountOf(args) != 4) {
                throw new System.ArgumentException("arg count is wrong");
            }
            int column = context.Column;
            int minLength = (int)((Value)args[1].Accept(context)).Number;
            int length = (int)((Value)args[0].Accept(context)).Number;
            int mode = (int)((Value)args[3].Accept(context)).Number;
            double[] values = new double[length];
            int i;
            for (i = 0; i < length; i++) {
                context.Column = column - length + i + 1;
                values[i] = ((Value)args[2].Accept(context)).Number;
            }
            double bestFit = -1d;
            int bestLength = minLength;
            double bestError = 1e+06;
            double worstFit = 2d;
            int worstLength = minLength;
            for (int len = minLength; len <= length; len++) {
                double sumXY = 0d;
                double sumXX = 0d;
                double sumX = 0d;
                double sumY = 0d;
                double sumYY = 0d;
                double n = len;
                int j;
                double x;
                for (j = 0; j < len; j++) {
                    x = j - (n - 1d) / 2d;
                    sumY += values[length - len + j];
                    sumX += x;
                    sumXY += x * values[length - len + j];
                    sumXX += x * x;
                    sumYY += values[length - len + j] * values[length - len + j];
                }
                double totalSquares = (n * sumYY - sumY * sumY) / n;
                double mean = sumY / n;
                sumXY -= sumX * mean;
                double slope = sumXY / sumXX;
                double intercept = mean - slope * (n - 1d) / 2d;
                double residualSquares = 0d;
                int k;
                double residual;
                for (k = 0; k < len; k++) {
                    residual = values[length - len + k] - (slope * k + intercept);
                    residualSquares += residual * residual;
                }
                double fit = totalSquares != 0d ? (totalSquares - residualSquares) / totalSquares : 0d;
                // The error compares the line extended one step past the newest bar (index n) with
                // the newest actual value. For 1, 2 and 4 it is |5.333 − 4| ≈ 1.333.
                double error = System.Math.Abs(slope * n + intercept - values[length - 1]);
                // A length becomes best only if it both raises R² and lowers the error compared
                // with the current best. The worst length tracks R² alone.
                if (fit > bestFit && error < bestError) {
                    bestFit = fit;
                    bestLength = len;
                    bestError = error;
                }
                if (fit < worstFit) {
                    worstFit = fit;
                    worstLength = len;
                }
            }
            if (mode == 0) {
                return new Value((double)bestLength);
            }
            if (mode == 1) {
                return new Value((double)worstLength);
            }
            if (mode == 2) {
                return new Value(bestFit);
            }
            if (mode == 3) {
                return new Value(worstFit);
            }
            return new Value((double)bestLength);
        }
        /// <summary>
        /// Scores every window length from args[1] to args[0] by R² and by extension error, as
        /// RegLine0 does, then picks one length. By args[3], mode 0 returns that length, 1 its
        /// slope over intercept, and any other mode its fitted value at the newest bar. The
        /// argument count is not checked here.
        /// </summary>
        private static Value RegLineFit(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            int minLength = (int)((Value)args[1].Accept(context)).Number;
            int length = (int)((Value)args[0].Accept(context)).Number;
            int mode = (int)((Value)args[3].Accept(context)).Number;
            double[] values = new double[length];
            int i;
            for (i = 0; i < length; i++) {
                context.Column = column - length + i + 1;
                values[i] = ((Value)args[2].Accept(context)).Number;
            }
            double last = values[length - 1];
            double maxFit = -1d;
            double maxError = -1d;
            double minFit = 2d;
            double minError = 1e+07;
            int bestFitIndex = minLength;
            int bestErrorIndex = minLength;
            // Per-length results are stored at position len − minLength. A length below minLength
            // − 1 makes the array size negative, which throws.
            double[] fits = new double[length - minLength + 1];
            double[] errors = new double[length - minLength + 1];
            double[] slopes = new double[length - minLength + 1];
            double[] intercepts = new double[length - minLength + 1];
            int len;
            double sumXY, sumXX, sumX, sumY, sumYY, n;
            int j;
            double x, totalSquares, mean, slope, intercept, residualSquares;
            int k;
            double residual;
            for (len = minLength; len <= length; len++) {
                sumXY = 0d;
                sumXX = 0d;
                sumX = 0d;
                sumY = 0d;
                sumYY = 0d;
                n = len;
                for (j = 0; j < len; j++) {
                    x = j - (n - 1d) / 2d;
                    sumY += values[length - len + j];
                    sumX += x;
                    sumXY += x * values[length - len + j];
                    sumXX += x * x;
                    sumYY += values[length - len + j] * values[length - len + j];
                }
                totalSquares = (n * sumYY - sumY * sumY) / n;
                mean = sumY / n;
                sumXY -= sumX * mean;
                slope = sumXY / sumXX;
                intercept = mean - slope * (n - 1d) / 2d;
                slopes[len - minLength] = slope;
                intercepts[len - minLength] = intercept;
                residualSquares = 0d;
                for (k = 0; k < len; k++) {
                    residual = values[length - len + k] - (slope * k + intercept);
                    residualSquares += residual * residual;
                }
                if (totalSquares != 0d) {
                    fits[len - minLength] = (totalSquares - residualSquares) / totalSquares;
                } else {
                    fits[len - minLength] = 0d;
                }
                errors[len - minLength] = System.Math.Abs(slope * n + intercept - last);
                // Because maxima and minima are updated with else-if, a value that raises the
                // maximum is not compared with the minimum in the same step.
                if (fits[len - minLength] > maxFit) {
                    maxFit = fits[len - minLength];
                    bestFitIndex = len - minLength;
                } else if (fits[len - minLength] < minFit) {
                    minFit = fits[len - minLength];
                }
                if (errors[len - minLength] < minError) {
                    minError = errors[len - minLength];
                    bestErrorIndex = len - minLength;
                } else if (errors[len - minLength] > maxError) {
                    maxError = errors[len - minLength];
                }
            }
            double resultSlope = 0d;
            double resultIntercept = 0d;
            double resultValue = 0d;
            int resultLength = minLength;
            // If neither fit nor error varies, the shortest length is used. If only one of them
            // varies, the best length by that measure is used.
            if (maxFit == minFit && maxError == minError) {
                resultSlope = slopes[0];
                resultIntercept = intercepts[0];
                resultValue = slopes[0] * (minLength - 1) + intercepts[0];
            } else if (maxFit == minFit) {
                resultSlope = slopes[bestErrorIndex];
                resultIntercept = intercepts[bestErrorIndex];
                resultLength = bestErrorIndex + minLength;
                resultValue = slopes[bestErrorIndex] * (bestErrorIndex + minLength - 1) + intercepts[bestErrorIndex];
            } else if (maxError == minError) {
                resultSlope = slopes[bestFitIndex];
                resultIntercept = intercepts[bestFitIndex];
                resultLength = bestFitIndex + minLength;
                resultValue = slopes[bestFitIndex] * (bestFitIndex + minLength - 1) + intercepts[bestFitIndex];
            } else {
                // Otherwise each length scores fit² plus half the square of an error score that
                // grows as its error falls below the largest error, and the highest score wins.
                double bestScore = 0d;
                double fitScore = 0d;
                double errorScore = 0d;
                double score = 0d;
                int bestIndex = 0;
                maxFit -= minFit;
                for (int m = 0; m < length - minLength + 1; m++) {
                    fitScore = fits[m];
                    errorScore = (maxFit - minFit) * (maxError - errors[m]) / maxError + minFit;
                    score = fitScore * fitScore + 0.5 * errorScore * errorScore;
                    if (score > bestScore) {
                        bestScore = score;
                        bestIndex = m;
                    }
                }
                resultSlope = slopes[bestIndex];
                resultIntercept = intercepts[bestIndex];
                resultLength = bestIndex + minLength;
                resultValue = slopes[bestIndex] * (bestIndex + minLength - 1) + intercepts[bestIndex];
            }
            // Mode 1 divides slope by intercept, so a zero intercept yields an infinity or NaN.
            if (mode == 0) {
                return new Value((double)resultLength);
            }
            if (mode == 1) {
                return new Value(resultSlope / resultIntercept);
            }
            return new Value(resultValue);
        }
        /// <summary>
        /// Tries window lengths as RegLine0 does and keeps the best and the worst. By args[3], it
        /// returns the extended value (the line at index n) of the best (0) or worst (1) length.
        /// The value moves up by three residual standard deviations when args[4] is 1, or down when
        /// it is 2. Any other mode gives 0.
        /// </summary>
        private static Value RegLine1(EvalContext context, FormulaNode[] args) {
            int column = context.Column;
            int minLength = (int)((Value)args[1].Accept(context)).Number;
            int length = (int)((Value)args[0].Accept(context)).Number;
            int mode = (int)((Value)args[3].Accept(context)).Number;
            int band = (int)((Value)args[4].Accept(context)).Number;
            double[] values = new double[length];
            int i;
            for (i = 0; i < length; i++) {
                context.Column = column - length + i + 1;
                values[i] = ((Value)args[2].Accept(context)).Number;
            }
            double bestFit = -1d;
            double bestValue = 0d;
            double bestVariance = 0d;
            double bestError = 1e+07;
            double worstFit = 2d;
            double worstValue = 0d;
            double worstVariance = 0d;
            int len;
            double sumXY, sumXX, sumX, sumY, sumYY, n;
            int j;
            double x, totalSquares, mean, slope, intercept, residualSquares;
            int k;
            double residual, fit, error;
            for (len = minLength; len <= length; len++) {
                sumXY = 0d;
                sumXX = 0d;
                sumX = 0d;
                sumY = 0d;
                sumYY = 0d;
                n = len;
                for (j = 0; j < len; j++) {
                    x = j - (n - 1d) / 2d;
                    sumY += values[length - len + j];
                    sumX += x;
                    sumXY += x * values[length - len + j];
                    sumXX += x * x;
                    sumYY += values[length - len + j] * values[length - len + j];
                }
                totalSquares = (n * sumYY - sumY * sumY) / n;
                mean = sumY / n;
                sumXY -= sumX * mean;
                slope = sumXY / sumXX;
                intercept = mean - slope * (n - 1d) / 2d;
                residualSquares = 0d;
                for (k = 0; k < len; k++) {
                    residual = values[length - len + k] - (slope * k + intercept);
                    residualSquares += residual * residual;
                }
                fit = totalSquares != 0d ? (totalSquares - residualSquares) / totalSquares : 0d;
                error = System.Math.Abs(slope * n + intercept - values[length - 1]);
                if (fit > bestFit && error < bestError) {
                    bestFit = fit;
                    bestValue = slope * n + intercept;
                    // Residual variance uses n − 2 degrees of freedom, so a length of 2 divides by
                    // zero.
                    bestVariance = residualSquares / (n - 2d);
                    bestError = error;
                }
                if (fit < worstFit) {
                    worstFit = fit;
                    worstValue = slope * n + intercept;
                    worstVariance = residualSquares / (n - 2d);
                }
            }
            double result = 0d;
            if (mode == 0) {
                result = bestValue;
                bestVariance = 3d * System.Math.Sqrt(bestVariance);
                if (band == 1) {
                    result += bestVariance;
                } else if (band == 2) {
                    result -= bestVariance;
                }
            } else if (mode == 1) {
                result = worstValue;
                worstVariance = 3d * System.Math.Sqrt(worstVariance);
                if (band == 1) {
                    result += worstVariance;
                } else if (band == 2) {
                    result -= worstVariance;
                }
            }
            return new Value(result);
        }
        /// <summary>
        /// Evaluates each argument with the CallEvaluator to get its Range2, and calls Union on the
        /// first range with each later one. Returns null when args is null or empty.
        /// argumentIndexes is not read here.
        /// </summary>
        private Range2 UnionOfArguments(CallEvaluator evaluator, EvalContext context, FormulaNode[] args, int[] argumentIndexes) {
            Range2 range = null;
            if (args != null) {
                foreach (FormulaNode arg in args) {
                    if (range == null) {
                        range = (Range2)arg.Accept(evaluator);
                    } else {
                        range.Union((Range2)arg.Accept(evaluator));
                    }
                }
            }
            return range;
        }
        /// <summary>
        /// argumentIndexes[0] is an offset; the remaining entries name the arguments whose values
        /// are lookback lengths. The largest length, never below 0, moves the union's Min back by
        /// max + offset − 1, and Max is set to 0. For example, entries {1, 0} with args[0] = 20
        /// lower Min by 20.
        /// </summary>
        private Range2 GetMaxLookbackRange(CallEvaluator evaluator, EvalContext context, FormulaNode[] args, int[] argumentIndexes) {
            int offset = argumentIndexes[0];
            int count = argumentIndexes.Length;
            int value = 0;
            int max = 0;
            int i;
            for (i = 1; i < count; i++) {
                // The length arguments are evaluated as values at the context's current bar and
                // truncated to int.
                value = (int)((Value)args[argumentIndexes[i]].Accept(context)).Number;
                max = max < value ? value : max;
            }
            Range2 range = UnionOfArguments(evaluator, context, args, argumentIndexes);
            if (range == null) {
                range = new Range2();
            }
            range.Min -= max + offset - 1;
            range.Max = 0;
            return range;
        }
        /// <summary>
        /// Like GetMaxLookbackRange, but adds each length minus 1 instead of taking the largest.
        /// For example, entries {1, 0, 1} with lengths 20 and 5 give 19 + 4 = 23, so Min drops by
        /// 23.
        /// </summary>
        private Range2 GetSummedLookbackRange(CallEvaluator evaluator, EvalContext context, FormulaNode[] args, int[] argumentIndexes) {
            int offset = argumentIndexes[0];
            int count = argumentIndexes.Length;
            int value = 0;
            int total = 0;
            int i;
            for (i = 1; i < count; i++) {
                value = (int)((Value)args[argumentIndexes[i]].Accept(context)).Number;
                total += value - 1;
            }
            Range2 range = UnionOfArguments(evaluator, context, args, argumentIndexes);
            if (range == null) {
                range = new Range2();
            }
            range.Min -= total + offset - 1;
            range.Max = 0;
            return range;
        }
        /// <summary>
        /// Range for lr_Ref. Besides the union of the argument ranges, it finds lead, the index in
        /// this table where the other instrument's data begins, and tail, the number of this
        /// table's bars after the other's data ends. Either one becomes the whole NodeLimit when
        /// the other table lies entirely past that side.
        /// </summary>
        private Range2 GetReferenceRange(CallEvaluator evaluator, EvalContext context, FormulaNode[] args, int[] argumentIndexes) {
            // Here args[0] is evaluated as a value, whereas Ref casts it to a NumberNode.
            int code = (int)((Value)args[0].Accept(context)).Number;
            IndicatorBase table = context.Table;
            Range2 range = UnionOfArguments(evaluator, context, args, argumentIndexes);
            if (range == null) {
                range = new Range2();
            }
            InstrumentCache cache = table.Source.Cache;
            Instrument instrument = cache.FindInstrument(code);
            IndicatorBase other = cache.GetIndicator(instrument);
            int lead = 0;
            int tail = 0;
            if (!other.IsDisposed) {
                int bound = other.LowerBound;
                int index = 0;
                if (bound >= table.UpperBound) {
                    lead = table.NodeLimit;
                } else if (bound > table.LowerBound) {
                    index = table.FindCeilingIndex(bound);
                    lead = index;
                }
                bound = other.UpperBound;
                if (bound <= table.LowerBound) {
                    tail = table.NodeLimit;
                } else if (bound < table.UpperBound) {
                    index = table.FindClosestIndex(bound);
                    tail = table.NodeLimit - index - 1;
                }
            } else {
                // A disposed other table sets Min to −NodeLimit outright, replacing the union's
                // minimum.
                range.Min = -table.NodeLimit;
            }
            // Min moves back by lead, and Max becomes at least tail.
            range.Min -= lead;
            range.Max = System.Math.Max(tail, range.Max);
            return range;
        }
        /// <summary>
        /// Shared by all instances. RegisterFunctions replaces it, and Rand draws from it only
        /// under randomLock.
        /// </summary>
        private static System.Random random = new System.Random();
        private static readonly object randomLock = new object();
        /// <summary>
        /// Each table has fifteen entries. Sqma and SqForecast index them by step, which their
        /// guards keep below 15.
        /// </summary>
        private static double[] upForecastRates = new double[]{1.82, 2.63, 3.29, 3.73, 4.27, 4.54, 4.86, 5.17, 5.53, 5.84, 6.28, 6.55, 6.85, 7.5, 7.03};
        private static double[] downForecastRates = new double[]{-2.05, -2.9, -3.28, -4.1, -4.59, -4.69, -5.18, -5.21, -5.26, -5.6, -5.69, -5.64, -5.76, -6.09, -6.41};
        /// <summary>
        /// Record for one registered function: its name, arity, the scalar function run by
        /// InvokeScalar, the range function and argument indexes used by InvokeSeries, and a flags
        /// value.
        /// </summary>
        private class FunctionEntry {
            public string Name;
            public int Arity;
            public ArgumentFunction ScalarFunction;
            public RangeFunction SeriesFunction;
            public int[] ArgumentIndexes;
            public int Flags;
            public FunctionEntry(string name, int arity, ArgumentFunction scalarFunction, RangeFunction seriesFunction, int[] argumentIndexes, int flags) {
                Name = name;
                Arity = arity;
                ScalarFunction = scalarFunction;
                SeriesFunction = seriesFunction;
                ArgumentIndexes = argumentIndexes;
                Flags = flags;
            }
        }
    }
}
