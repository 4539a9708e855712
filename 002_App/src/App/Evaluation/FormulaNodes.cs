/*
 * Defines the nodes of a parsed formula tree: number literals, argument references, price items,
 * unary minus, binary operators, and function or formula calls. Each node builds a display name
 * from its parts in its constructor. Accept hands the node to the matching visitor method. Only
 * CallNode evaluates itself, reading a price item from a bar a given number of bars back.
 */
namespace App.Evaluation {
    using System;

    /// <summary>
    /// 計算式の木の節。Accept は訪問者 (EvalContext / CallEvaluator) の対応するメソッドを呼ぶ。
    /// </summary>
    internal abstract class FormulaNode {
        /// <summary>
        /// Set by each subclass constructor; FormulaNode never assigns it itself.
        /// </summary>
        protected string name;

        public string Name {

            get {
                return this.name;
            }
        }

        public abstract object Accept(ExpressionVisitor visitor);
    }

    internal class NumberNode : FormulaNode {
        private double value;

        public NumberNode(double value) {
            this.value = value;
            // The name uses double.ToString, so its text follows the current culture.
            this.name = value.ToString();
        }

        public double Value {

            get {
                return this.value;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitNumber(this);
        }
    }

    /// <summary>
    /// 引数 @n@ の参照。Index は EvalContext.Arguments の位置。
    /// </summary>
    internal class IndexedNode : FormulaNode {
        private int index;

        public IndexedNode(int index) {
            this.index = index;
            // Index 3 gives the name "@3@".
            this.name = "@" + index.ToString() + "@";
        }

        public int Index {

            get {
                return this.index;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitIndexed(this);
        }
    }

    /// <summary>
    /// 価格項目 (pclose など)。引数は足のずれで、1 が今足、2 が昨足。
    /// </summary>
    internal class CallNode : FormulaNode {
        private FormulaNode[] arguments;

        /// <summary>
        /// The price item whose value Evaluate reads from the chosen bar.
        /// </summary>
        private App.Filters.Indicator column;

        public CallNode(string name, App.Filters.Indicator column, FormulaNode[] arguments) {
            this.name = name;
            this.column = column;
            this.arguments = arguments;
        }

        public FormulaNode[] Arguments {

            get {
                return this.arguments;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitCall(this);
        }

        /// <summary>
        /// The offset is the first argument, a number literal; a bar before the first one gives NaN.
        /// </summary>
        public double Evaluate(App.Data.BarRecord record) {
            // Without arguments the offset is 1, the current bar. If the first argument is not a
            // NumberNode, the cast throws.
            int offset = 1;
            if ((this.arguments != null) && (this.arguments.Length > 0)) {
                offset = (int)((NumberNode)this.arguments[0]).Value;
            }
            // Offset 1 keeps the bar's own index and offset 2 steps one back: record.Index 10 with
            // offset 2 gives 9.
            int index = record.Index - offset + 1;
            // Indexes before the first bar or at or past the series' NodeLimit give NaN instead of
            // a bar.
            if ((index < 0) || (index >= record.Series.NodeLimit)) {
                return double.NaN;
            }
            return this.column.ComputeValue(record.Series.GetOrCreateLevel(index));
        }
    }

    internal class UnaryNode : FormulaNode {
        private FormulaNode operand;

        public UnaryNode(FormulaNode operand) {
            this.operand = operand;
            // Operand name x gives "-x"; an operand's own name is not bracketed.
            this.name = "-" + operand.Name;
        }

        public FormulaNode Operand {

            get {
                return this.operand;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitUnary(this);
        }
    }

    internal class BinaryNode : FormulaNode {
        private Stage op;

        private FormulaNode left;

        private FormulaNode right;

        public BinaryNode(Stage op, FormulaNode left, FormulaNode right) {
            this.op = op;
            this.left = left;
            this.right = right;
            // The operator appears by its Stage enum member name, not as a symbol.
            this.name = left.Name + " " + op.ToString() + " " + right.Name;
        }

        public Stage Operator {

            get {
                return this.op;
            }
        }

        public FormulaNode Left {

            get {
                return this.left;
            }
        }

        public FormulaNode Right {

            get {
                return this.right;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitBinary(this);
        }
    }

    /// <summary>
    /// 組込み関数の呼出し (Builtin) か、別の計算式の参照 (Unresolved → Resolved)。
    /// Slot は BarRecord の値キャッシュの位置で、-1 ならキャッシュしない。
    /// </summary>
    internal class AssignNode : FormulaNode {
        public enum AssignKind {
            Builtin,
            Unresolved,
            Resolved
        }

        private AssignKind kind;

        private int slot;

        private int order;

        private int laneId;

        private FormulaNode[] parameters;

        public AssignNode(string name, AssignKind kind, int order, int slot, FormulaNode[] parameters) {
            this.name = name;
            this.kind = kind;
            this.order = order;
            this.slot = slot;
            // LaneId keeps the slot given at construction and has no setter, so later Slot changes
            // do not move it.
            this.laneId = slot;
            this.parameters = parameters;
        }

        public AssignKind Kind {

            get {
                return this.kind;
            }

            // Settable so a reference can move from Unresolved to Resolved after the node is
            // built.
            set {
                this.kind = value;
            }
        }

        public int Slot {

            get {
                return this.slot;
            }

            set {
                this.slot = value;
            }
        }

        public int Order {

            get {
                return this.order;
            }

            set {
                this.order = value;
            }
        }

        public int LaneId {

            get {
                return this.laneId;
            }
        }

        public FormulaNode[] Parameters {

            get {
                return this.parameters;
            }
        }

        public override object Accept(ExpressionVisitor visitor) {
            return visitor.VisitAssign(this);
        }
    }
}
