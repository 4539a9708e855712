/*
 * Builds the expression tree for FormulaParser, which calls one method per construct it reads,
 * operands before their parent, and finally Exit with the root that get_exp then returns. Number,
 * Parameter, Unary and Binary only wrap their inputs. Name does all the checking and throws
 * FormulaSyntaxException for a wrong argument count, a price column given more than two or
 * non-literal offsets, or an unknown name called with arguments. Cache positions are drawn from
 * the shared App.Charts.AppContext.NextId counter.
 */
using System;
using App.Evaluation;
using App.Filters;

namespace Codes {
    /// <summary>
    /// FormulaParser が読んだ順に木の節を作る。名前は組込み関数 (FormulaRegistry)、価格項目
    /// (ColumnRegistry の組込み列。エディタの close() などは pclose)、それ以外は別の計算式の参照の順に解決する。関数のキャッシュ
    /// 位置は計算式の番号と同じ AppContext.NextId から取る。
    /// </summary>
    internal class FormulaAnalyzer {
        private FormulaNode exp;

        public FormulaNode get_exp {

            get {
                return this.exp;
            }
        }

        public void Exit(FormulaNode root) {
            this.exp = root;
        }

        public FormulaNode Number(double value) {
            return new NumberNode(value);
        }

        public FormulaNode Parameter(int index) {
            return new IndexedNode(index);
        }

        public FormulaNode Unary(FormulaNode operand) {
            return new UnaryNode(operand);
        }

        public FormulaNode Binary(Stage op, FormulaNode left, FormulaNode right) {
            return new BinaryNode(op, left, right);
        }

        public FormulaNode Name(string name, FormulaNode[] arguments) {
            FormulaRegistry registry = App.Charts.AppContext.BoardContext;
            // A bare name (arguments null) and an empty call such as f() both count as 0
            // arguments.
            int count = (arguments == null) ? 0 : arguments.Length;
            if (name == "if") {
                name = "lr_If";
            }
            int order = registry.GetIndex(name);
            if (order > -1) {
                int arity = registry.GetCount(name);
                // A registered count of -1 accepts any number of arguments; a count of 2 given 3
                // arguments throws.
                if (arity > -1 && arity != count) {
                    throw new FormulaSyntaxException(string.Format("{0}の引数の数は{1}でなければなりません。{2} 個指定されています", name, arity, count));
                }
                return new AssignNode(name, AssignNode.AssignKind.Builtin, order, this.AllocateSlots(registry.GetLength(name)), arguments);
            }
            Indicator column = App.Charts.AppContext.IndicatorSet.FindColumnByName(name);
            if (column == null) {
                // エディタの書く価格名 (close(), volume(), …) は列名の p を除いたもの
                column = App.Charts.AppContext.IndicatorSet.FindColumnByName("p" + (name == "volume" ? "vol" : name));
            }
            if (column is ExpressionRule) {
                if (count > 2) {
                    throw new FormulaSyntaxException(string.Format("{0}の引数は足のずれ 2 個までです", name));
                }
                // Only literal numbers pass, so close(-1) is rejected: the parser turns -1 into a
                // UnaryNode around a NumberNode.
                for (int i = 0; i < count; i++) {
                    if (!(arguments[i] is NumberNode)) {
                        throw new FormulaSyntaxException(string.Format("{0}の足のずれは数値で指定してください", name));
                    }
                }
                return new CallNode(name, column, arguments);
            }
            if (count > 0) {
                throw new FormulaSyntaxException(string.Format("{0}という関数はありません", name));
            }
            // Reached only with 0 arguments, so nothing is dropped; the name stays unresolved here
            // with one cache slot.
            return new AssignNode(name, AssignNode.AssignKind.Unresolved, -1, this.AllocateSlots(1), null);
        }

        /// <summary>
        /// Takes count consecutive ids; with none the node is not cached (-1).
        /// </summary>
        private int AllocateSlots(int count) {
            // A count of 0 returns -1 without reading NextId; for count 3 with reads giving 10, 11
            // and 12 the node gets 10.
            int first = -1;
            for (int i = 0; i < count; i++) {
                int id = App.Charts.AppContext.NextId;
                if (first < 0) {
                    first = id;
                }
            }
            return first;
        }
    }
}
