/*
 * Evaluates parsed formula trees in two passes that share one visitor interface. EvalContext walks
 * a tree and produces a Value for the current bar of its table, caching built-in results in that
 * bar's record. CallEvaluator walks the same tree to work out a Range2 of bar offsets the formula
 * reaches, caching the lower bound in the table. Both passes look up symbol names on the first
 * visit and write the column order back into the node, so later visits skip the lookup. Errors go
 * through ReportError, which throws EvaluationException.
 */
namespace App.Evaluation {
    using System;
    using System.Windows.Forms;
    
    /// <summary>
    /// Pair of bar offsets. Each static property below returns a new instance, so callers may
    /// change Min and Max without affecting other ranges.
    /// </summary>
    internal class Range2 {
        public int Min;

        public int Max;

        public static Range2 Zero {

            get {
                Range2 range = new Range2();
                range.Min = 0;
                range.Max = 0;
                return range;
            }
        }

        /// <summary>
        /// Same 0..0 contents as Zero; CallEvaluator starts its call ranges from this one.
        /// </summary>
        public static Range2 Neutral {

            get {
                Range2 range = new Range2();
                range.Min = 0;
                range.Max = 0;
                return range;
            }
        }

        /// <summary>
        /// Spans the whole int range.
        /// </summary>
        public static Range2 Full {

            get {
                Range2 range = new Range2();
                range.Min = int.MinValue;
                range.Max = int.MaxValue;
                return range;
            }
        }

        /// <summary>
        /// Widens this range to cover the other one as well; a null other leaves it as it is.
        /// </summary>
        public void Union(Range2 other) {
            if (other == null) {
                return;
            }
            // Example: this -4..0 united with -9..2 gives -9..2; the bounds can only widen.
            this.Min = System.Math.Min(this.Min, other.Min);
            this.Max = System.Math.Max(this.Max, other.Max);
        }
    }

	/// <summary>
	/// Each Visit method returns object so one tree can be walked for different result kinds:
	/// EvalContext returns Value and CallEvaluator returns Range2.
	/// </summary>
	internal abstract class ExpressionVisitor {
		public abstract object VisitNumber(NumberNode node);

		public abstract object VisitIndexed(IndexedNode node);

		public abstract object VisitCall(CallNode node);

		public abstract object VisitUnary(UnaryNode node);

		public abstract object VisitBinary(BinaryNode node);

		public abstract object VisitAssign(AssignNode node);
	}

    internal abstract class NamedContext : ExpressionVisitor {
        protected string text;

        public string Text {

            get {
                return this.text;
            }
        }

        protected NamedContext(string text) {
            this.text = text;
        }

        /// <summary>
        /// Never returns normally; every call ends the current walk with an EvaluationException
        /// carrying the message.
        /// </summary>
        public void ReportError(string message) {
            throw new EvaluationException(message);
        }
    }

    internal class EvaluationException : Exception {
        public EvaluationException(string message) : 
                base(message) {
        }
    }

    internal partial class CallEvaluator : NamedContext {
        /// <summary>
        /// Starts as the same array reference the context holds. EnsureSlots replaces it with a new
        /// array and leaves the context's array untouched.
        /// </summary>
        private Value[] arguments;

        private EvalContext context;

        public CallEvaluator(string name, EvalContext context) : 
                base(name) {
            this.context = context;
            this.arguments = context.Arguments;
        }

        public CallEvaluator(EvalContext context) : 
                base(context.Text) {
            this.context = context;
            this.arguments = context.Arguments;
        }

        public Value[] Arguments {

            get {
                return this.arguments;
            }
        }

        /// <summary>
        /// Supplies the context used to evaluate call arguments; a subclass can return its own
        /// EvalContext type here.
        /// </summary>
        protected virtual EvalContext CreateContext(string name) {
            return new EvalContext(name);
        }

        // Range 引数取得
        public override object VisitCall(CallNode node) {
            // Call arguments are offsets back from the current bar, and each one becomes a bound
            // equal to 1 minus its value. With no arguments the range is 0..0.
            if ((node.Arguments == null) || (node.Arguments.Length == 0)) {
                return Range2.Neutral;
            }
            else if (node.Arguments.Length == 1) {
                Range2 range = Range2.Neutral;
                // Example: an offset argument of 5 gives Min = -5 + 1 = -4, and Max stays 0.
                range.Min = ((-1 * this.EvaluateOffset(node.Arguments[0])) + 1);
                return range;
            }
            else if (node.Arguments.Length == 2) {
                // With two arguments the first gives Min and the second gives Max; for example, 5
                // and 2 give -4..-1.
                Range2 range = Range2.Neutral;
                range.Min = ((-1 * this.EvaluateOffset(node.Arguments[0])) + 1);
                range.Max = ((-1 * this.EvaluateOffset(node.Arguments[1])) + 1);
                return range;
            }
            this.ReportError("{0}の引数の数は{2}でなければなりません。{2} 個指定されています");
            return null;
        }

        /// <summary>
        /// Evaluates an argument expression in a fresh context that shares this visitor's argument
        /// slots, then truncates the number toward zero, so 2.9 becomes 2.
        /// </summary>
        private int EvaluateOffset(FormulaNode node) {
            EvalContext evalContext = this.CreateContext(this.text);
            evalContext.Arguments = this.arguments;
            return (int)((Value)(node.Accept(evalContext))).Number;
        }

        // Range 取得
        public override object VisitAssign(AssignNode node) {
            // Built-in references ask the board for the series' range. Other references take the
            // range of the referenced formula by walking its evaluator with this same visitor.
            if (node.Kind == AssignNode.AssignKind.Builtin) {
                // A negative slot means this node does not cache, so the series is invoked on
                // every visit.
                if (node.Slot < 0) {
                    return App.Charts.AppContext.BoardContext.InvokeSeries(node.Order, this, this.context, node.Parameters);
                }

                App.Data.IndicatorBase indicator = this.context.Table;
                // The table keeps one raw index per slot, and int.MaxValue marks a slot with
                // nothing stored yet.
                System.Int32 rawIndex = indicator.GetRawIndex(node.Slot);
                if (rawIndex == System.Int32.MaxValue) {
                    try {
                        Range2 range = App.Charts.AppContext.BoardContext.InvokeSeries(node.Order, this, this.context, node.Parameters);
                        // A Min of int.MaxValue means the series gave no usable range, so nothing
                        // is stored.
                        if (range.Min != System.Int32.MaxValue) {
                            // キャッシュ
                            this.context.Table.SetRawIndex(node.Slot, range.Min);
                        }
                        else {
                            this.ReportError(string.Format("{0}の範囲を取得できません", node.Name));
                            node.Slot = -1;
                        }
                        return range;
                    }
                    catch (System.Exception) {
                        // Any exception from the series call is reported as the same range error.
                        this.ReportError(string.Format("{0}の範囲を取得できません", node.Name));
                        return Range2.Full;
                    }
                }
                else {
                    // A stored index is reused without invoking the series again. The range is
                    // built with Min as the negated stored value and Max fixed at 1.
                    Range2 cached = new Range2();
                    cached.Min = (-1 * rawIndex);
                    cached.Max = 1;
                    return cached;
                }
            }
            // シンボル参照による探索
            else {
                // シンボル参照情報を検索
                if (node.Kind == AssignNode.AssignKind.Unresolved) {
                    // The name lookup runs once per node. On success the node becomes Resolved and
                    // keeps the column order, so later visits go straight to GetColumnAt; an
                    // unknown name throws through ReportError.
                    App.Filters.Indicator symbol = App.Charts.AppContext.IndicatorSet.FindColumnByName(node.Name);
                    if (symbol != null) {
                        node.Kind = AssignNode.AssignKind.Resolved;
                        node.Order = symbol.Order;
                    }
                    else {
                        this.ReportError(string.Format("{0}は定義されていません", node.Name));
                    }
                }

                // If the column at that order is not a CachedFormula, the cast throws
                // InvalidCastException.
                App.Filters.CachedFormula formula = (App.Filters.CachedFormula)(App.Charts.AppContext.IndicatorSet.GetColumnAt(node.Order));

                // Without a slot, the referenced formula's range is recomputed on every visit.
                if (node.Slot < 0) {
                    return ((Range2)(formula.Evaluator.Accept(this)));
                }

                App.Data.IndicatorBase formulaIndicator = this.context.Table;
                System.Int32 formulaRawIndex = formulaIndicator.GetRawIndex(node.Slot);
                // Uses the same cache rule as the built-in branch: int.MaxValue means nothing is
                // stored yet, and a Min of int.MaxValue turns caching off for this node by setting
                // its slot to -1.
                if (formulaRawIndex == System.Int32.MaxValue) {
                    try {
                        Range2 formulaRange = (Range2)(formula.Evaluator.Accept(this));
                        if (formulaRange.Min != System.Int32.MaxValue) {
                            // キャッシュ
                            this.context.Table.SetRawIndex(node.Slot, formulaRange.Min);
                        }
                        else {
                            node.Slot = -1;
                        }
                        return formulaRange;
                    }
                    catch (System.Exception) {
                        this.ReportError(string.Format("{0}の範囲を取得できません", node.Name));
                        return Range2.Full;
                    }
                }
                else {
                    Range2 cachedRange = new Range2();
                    cachedRange.Min = (-1 * formulaRawIndex);
                    cachedRange.Max = 1;
                    return cachedRange;
                }
            }
        }

        /// <summary>
        /// Constants and argument references read no earlier bars, so they contribute 0..0.
        /// </summary>
        public override object VisitNumber(NumberNode node) {
            return Range2.Zero;
        }

        public override object VisitIndexed(IndexedNode node) {
            return Range2.Zero;
        }

        /// <summary>
        /// A unary operator does not change which bars are read, so the operand's range passes
        /// through.
        /// </summary>
        public override object VisitUnary(UnaryNode node) {
            return node.Operand.Accept(this);
        }

        /// <summary>
        /// The left range is widened in place to cover the right one and returned. A null left
        /// range yields the right range alone.
        /// </summary>
        public override object VisitBinary(BinaryNode node) {
            Range2 range = (Range2)node.Left.Accept(this);
            if (range == null) {
                range = ((Range2)node.Right.Accept(this));
                return range;
            }
            else {
                range.Union(((Range2)node.Right.Accept(this)));
            }
            return range;
        }

        /// <summary>
        /// Grows the argument array to at least count + 1 entries, never shrinking it and keeping
        /// existing values. For example, length 3 with count 5 gives 6 entries, and length 8 with
        /// count 2 stays at 8.
        /// </summary>
        public void EnsureSlots(int count) {
            Value[] expanded = new Value[System.Math.Max((count + 1), ((this.arguments == null) ? 0 : this.arguments.Length))];
            if (this.arguments != null) {
                for (int index = 0; (index < this.arguments.Length); index++) {
                    expanded[index] = this.arguments[index];
                }
            }
            this.arguments = expanded;
        }
    }

    /// <summary>
    /// Holds either a number or a boolean, and kind records which field is meaningful. The setters
    /// switch kind, so a value can change type in place, as EvalContext's operators do.
    /// </summary>
    internal class Value {
        private Value.Kind kind;

        private double number;

        private bool flag;

        public Value(double number) {
            this.number = number;
            this.kind = Value.Kind.Number;
        }

        public Value(bool flag) {
            this.flag = flag;
            this.kind = Value.Kind.Boolean;
            this.number = double.NaN; // nan
        }

        /// <summary>
        /// Copies all three fields, so later in-place changes to either value don't affect the
        /// other.
        /// </summary>
        public Value(Value other) {
            this.kind = other.kind;
            this.number = other.number;
            this.flag = other.flag;
        }

        public double Number {

            get {
                return this.number;
            }

            set {
                this.number = value;
                this.kind = Value.Kind.Number;
            }
        }

        public bool Flag {

            get {
                return this.flag;
            }

            set {
                this.flag = value;
                this.kind = Value.Kind.Boolean;
            }
        }

        public bool IsNumber {

            get {
                return (this.kind == Value.Kind.Number);
            }
        }

        public bool IsBoolean {

            get {
                return (this.kind == Value.Kind.Boolean);
            }
        }

        private enum Kind {
            Number,
            Boolean
        }
    }

    internal partial class EvalContext : NamedContext {
        /// <summary>
        /// Holds per-column bar records; column selects the record through GetOrCreateLevel.
        /// </summary>
        protected App.Data.IndicatorBase table;

        protected int column;

        protected int start;

        protected int span;

        /// <summary>
        /// VisitAssign sets this to the slot of the reference being evaluated, before any built-in
        /// is invoked.
        /// </summary>
        protected int current;

        /// <summary>
        /// Argument values that IndexedNode reads, exposed as Arguments and grown by EnsureSlots.
        /// </summary>
        protected Value[] slots;

        public EvalContext(string name) : 
                base(name) {
            this.table = null;
            this.start = 0;
        }

        public App.Data.IndicatorBase Table {

            get {
                return this.table;
            }

            set {
                this.table = value;
            }
        }

        public int Column {

            get {
                return this.column;
            }

            set {
                this.column = value;
            }
        }

        public int Start {

            get {
                return this.start;
            }

            set {
                this.start = value;
            }
        }

        public int Span {

            get {
                return this.span;
            }

            set {
                this.span = value;
            }
        }

        public int Current {

            get {
                return this.current;
            }

            set {
                this.current = value;
            }
        }

        public Value[] Arguments {

            get {
                return this.slots;
            }

            set {
                this.slots = value;
            }
        }

        // 戻り値あり
        public Value Evaluate(FormulaNode node) {
            return ((Value)(node.Accept(this)));
        }

        // 戻り値あり
        public Value[] Evaluate(FormulaNode[] nodes) {
            // A null array yields null rather than an empty array. Otherwise the nodes are
            // evaluated in order against this same context.
            if (nodes == null) {
                return null;
            }
            Value[] results = new Value[nodes.Length];
            for (int index = 0; (index < results.Length); index++) {
                results[index] = ((Value)(nodes[index].Accept(this)));
            }
            return results;
        }

        /// <summary>
        /// Same growth rule as CallEvaluator.EnsureSlots: at least count + 1 entries, never fewer
        /// than before, with existing values kept.
        /// </summary>
        public void EnsureSlots(int count) {
            Value[] expanded = new Value[System.Math.Max((count + 1), ((this.slots == null) ? 0 : this.slots.Length))];
            if (this.slots != null) {
                for (int index = 0; (index < this.slots.Length); index++) {
                    expanded[index] = this.slots[index];
                }
            }
            this.slots = expanded;
        }

        public override object VisitNumber(NumberNode node) {
            return new Value(node.Value);
        }

        public override object VisitIndexed(IndexedNode node) {
            // ReportError throws, so the indexing below only runs when the slot exists. The slot
            // is copied because binary operators change their left operand in place and would
            // otherwise alter the stored argument.
            if ((this.slots == null) || (this.slots.Length <= node.Index)) {
                this.ReportError(string.Format("{0}の範囲を取得できません", ((FormulaNode)node).Name));
            }
            return new Value(this.slots[node.Index]);
        }

        public override object VisitCall(CallNode node) {
            // The call node computes its number from the record for the current column, which is
            // created if missing.
            App.Data.BarRecord record = this.table.GetOrCreateLevel(this.column);
            double result = node.Evaluate(record);
            return new Value(result);
        }

        public override object VisitBinary(BinaryNode node) {
            // Logical operators are handed off before either operand is evaluated, so the right
            // side can be skipped.
            if ((node.Operator == Stage.And) || ((node.Operator == Stage.Or) || (node.Operator == Stage.Implies))) {
                return this.EvaluateLogical(node);
            }

            // 評価順序は必ず左から
            Value left = ((Value)(node.Left.Accept(this)));
            Value right = ((Value)(node.Right.Accept(this)));

            // The result is the left Value changed in place, not a new object.
            if ((node.Operator == Stage.Add) || (node.Operator == Stage.Subtract)) {
                return this.EvaluateAdditive(node, left, right);
            }
            else if ((node.Operator == Stage.Multiply) || (node.Operator == Stage.Divide)) {
                return this.EvaluateMultiplicative(node, left, right);
            }

            // Any operator not matched above is treated as a comparison.
            return this.EvaluateComparison(node, left, right);
        }

        /// <summary>
        /// Short-circuits on the left flag: And gives false when left is false, Or gives true when
        /// left is true, and Implies gives true when left is false. Otherwise the right operand's
        /// value is returned unchanged. A value built from a number has a flag of false.
        /// </summary>
        private Value EvaluateLogical(BinaryNode node) {
            Value left = ((Value)(node.Left.Accept(this)));
            bool flag = left.Flag;
            if (node.Operator == Stage.And) {
                if (!flag) {
                    left.Flag = false;
                    return left;
                }
                else {
                    return ((Value)(node.Right.Accept(this)));
                }
            }
            else if (node.Operator == Stage.Or) {
                if (flag) {
                    left.Flag = true;
                    return left;
                }
                else {
                    return ((Value)(node.Right.Accept(this)));
                }
            }
            else {
                if (!flag) {
                    left.Flag = true;
                    return left;
                }
                else {
                    return ((Value)(node.Right.Accept(this)));
                }
            }
        }

        private Value EvaluateAdditive(BinaryNode node, Value left, Value right) {
            if (node.Operator == Stage.Add) {
                // Example: 7 - 2 leaves the left value holding 5 and returns it.
                left.Number += right.Number;
            }
            else {
                left.Number -= right.Number;
            }
            return left;
        }

        /// <summary>
        /// Division follows IEEE double rules, so dividing by zero gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        private Value EvaluateMultiplicative(BinaryNode node, Value left, Value right) {
            if (node.Operator == Stage.Multiply) {
                left.Number *= right.Number;
            }
            else {
                left.Number /= right.Number;
            }
            return left;
        }

        private Value EvaluateComparison(BinaryNode node, Value left, Value right) {
            // Two number operands are needed; anything else throws a plain Exception. An operator
            // outside the six cases leaves the result false. The result is written as a flag into
            // the left value, which switches it to boolean.
            if (left.IsNumber && right.IsNumber) {
                double leftNumber = left.Number;
                double rightNumber = right.Number;
                bool result = false;
                switch (node.Operator) {
                    case Stage.Equal:
                        result = (leftNumber == rightNumber);
                        break;
                    case Stage.NotEqual:
                        result = (leftNumber != rightNumber);
                        break;
                    case Stage.Less:
                        result = (leftNumber < rightNumber);
                        break;
                    case Stage.LessOrEqual:
                        result = (leftNumber <= rightNumber);
                        break;
                    case Stage.Greater:
                        result = (leftNumber > rightNumber);
                        break;
                    case Stage.GreaterOrEqual:
                        result = (leftNumber >= rightNumber);
                        break;
                }
                left.Flag = result;
                return left;
            }
            throw new System.Exception("funcerr comp");
        }
        // 単項演算子

        public override object VisitUnary(UnaryNode node) {
            // Booleans are negated logically and numbers arithmetically, both in place; for
            // example, 3 becomes -3.
            Value operand = ((Value)(node.Operand.Accept(this)));
            if (operand.IsBoolean) {
                // not
                operand.Flag = !operand.Flag;
            }
            else if (operand.IsNumber) {
                operand.Number = -operand.Number;
            }
            return operand;
        }

        public override object VisitAssign(AssignNode node) {
            // Set before any branch, so Current holds this reference's slot even when the slot is
            // negative.
            this.current = node.Slot;

            if (node.Kind == AssignNode.AssignKind.Builtin) {
                // A negative slot skips caching and invokes the built-in on every visit.
                if (node.Slot < 0) {
                    return App.Charts.AppContext.BoardContext.InvokeScalar(node.Order, this, node.Parameters);
                }

                // The record stores one number per slot, and NaN means nothing is stored. A
                // built-in whose real result is NaN is therefore invoked again on every visit.
                App.Data.BarRecord record = this.table.GetOrCreateLevel(this.column);
                double cached = record.GetValue(node.Slot);
                if (Double.IsNaN(cached)) {
                    try {
                        Value value = App.Charts.AppContext.BoardContext.InvokeScalar(node.Order, this, node.Parameters);
                        // A non-number result can't be stored in the record, so caching is turned
                        // off for this node by setting its slot to -1.
                        if (value.IsNumber) {
                            // キャッシュ
                            record.SetValue(node.Slot, value.Number);
                        }
                        else {
                            node.Slot = -1;
                        }
                        return value;
                    }
                    catch (App.Data.DataException) {
                        // Data errors yield NaN, which is not stored, so the built-in is tried
                        // again on the next visit.
                        return new Value(double.NaN);
                    }
                }
                else {
                    return new Value(cached);
                }
            }
            // シンボル参照による探索   
            else {
                // シンボル参照情報を検索
                if (node.Kind == AssignNode.AssignKind.Unresolved) {
                    // Looked up once per node, as in CallEvaluator.VisitAssign; an unknown name
                    // throws through ReportError.
                    App.Filters.Indicator symbol = App.Charts.AppContext.IndicatorSet.FindColumnByName(node.Name);
                    if (symbol != null) {
                        node.Kind = AssignNode.AssignKind.Resolved;
                        node.Order = symbol.Order;
                    }
                    else {
                        this.ReportError(string.Format("{0}は定義されていません", node.Name));
                    }
                }

                App.Filters.CachedFormula formula = (App.Filters.CachedFormula)(App.Charts.AppContext.IndicatorSet.GetColumnAt(node.Order));

                // The referenced formula's value is read from the current bar record rather than
                // by evaluating its tree.
                return new Value(this.table.GetOrCreateLevel(this.column).GetIndicatorValue(formula));
            }
        }
    }
}
