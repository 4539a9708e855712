/*
 * Parses one whole formula by recursive descent, one method per precedence level, each calling the
 * next tighter level for its operands. Parse resets the position, parses from the loosest level
 * and requires that only whitespace remains. No nodes are built here: each recognised construct
 * goes to the FormulaAnalyzer, operands first, and the finished root to its Exit. The shared
 * position is advanced by Accept and AcceptWord, which skip whitespace before every token, and
 * every error throws FormulaSyntaxException through Fail.
 */
using System;
using System.IO;
using System.Text;
using App.Evaluation;

namespace Codes {
    /// <summary>
    /// 計算式の文法の誤り。Message に位置と内容が入る。
    /// </summary>
    internal class FormulaSyntaxException : Exception {
        public FormulaSyntaxException(string message) :
                base(message) {
        }
    }

    /// <summary>
    /// 計算式の再帰下降パーサ。節は FormulaAnalyzer が作る。優先順位の低い順に
    /// ":" (含意), "||"/or, "&amp;&amp;"/and, 比較, "+ -", "* /", 単項 "- !"/not, 項。
    /// 項は数値, @n@ (引数), 名前, 名前(引数, …), (式)。
    /// </summary>
    internal class FormulaParser {
        private string text;

        /// <summary>
        /// Index of the next unread character; Peek moves it past whitespace even when the symbol
        /// does not match.
        /// </summary>
        private int position;

        private FormulaAnalyzer analyzer;

        public FormulaParser(TextReader input, FormulaAnalyzer analyzer) {
            // The input is read whole here, so the reader is not used after construction.
            this.text = input.ReadToEnd();
            this.analyzer = analyzer;
        }

        public void Parse() {
            // Resetting the position lets Parse run again on the same text, which builds a new
            // tree through the analyzer.
            this.position = 0;
            FormulaNode root = this.ParseImplies();
            this.SkipSpace();
            // Leftover text is an error: for "1 2" the number 1 is parsed, spaces are skipped, and
            // Fail reports character 3, '2'.
            if (this.position < this.text.Length) {
                this.Fail("余分な文字 '" + this.text[this.position] + "'");
            }
            this.analyzer.Exit(root);
        }

        private FormulaNode ParseImplies() {
            FormulaNode left = this.ParseOr();
            // Left-associative: "a : b : c" becomes (a : b) : c.
            while (this.Accept(":")) {
                left = this.analyzer.Binary(Stage.Implies, left, this.ParseOr());
            }
            return left;
        }

        private FormulaNode ParseOr() {
            FormulaNode left = this.ParseAnd();
            while (this.Accept("||") || this.AcceptWord("or")) {
                left = this.analyzer.Binary(Stage.Or, left, this.ParseAnd());
            }
            return left;
        }

        private FormulaNode ParseAnd() {
            FormulaNode left = this.ParseComparison();
            while (this.Accept("&&") || this.AcceptWord("and")) {
                left = this.analyzer.Binary(Stage.And, left, this.ParseComparison());
            }
            return left;
        }

        private FormulaNode ParseComparison() {
            FormulaNode left = this.ParseAdditive();
            // 二文字の演算子を先に試す
            string[] symbols = { "==", "!=", "<>", "<=", ">=", "=", "<", ">" };
            Stage[] stages = { Stage.Equal, Stage.NotEqual, Stage.NotEqual, Stage.LessOrEqual, Stage.GreaterOrEqual, Stage.Equal, Stage.Less, Stage.Greater };
            // At most one comparison is taken: for "a<b<c" this returns after a<b, and Parse then
            // reports the extra '<'. Symbols and stages pair by index, so "=" and "==" both give
            // Equal, "<>" and "!=" both NotEqual.
            for (int i = 0; i < symbols.Length; i++) {
                if (this.Accept(symbols[i])) {
                    return this.analyzer.Binary(stages[i], left, this.ParseAdditive());
                }
            }
            return left;
        }

        private FormulaNode ParseAdditive() {
            FormulaNode left = this.ParseMultiplicative();
            while (true) {
                // Left-associative: "8-3-2" becomes (8-3)-2, that is 3.
                if (this.Accept("+")) {
                    left = this.analyzer.Binary(Stage.Add, left, this.ParseMultiplicative());
                }
                else if (this.Accept("-")) {
                    left = this.analyzer.Binary(Stage.Subtract, left, this.ParseMultiplicative());
                }
                else {
                    return left;
                }
            }
        }

        private FormulaNode ParseMultiplicative() {
            FormulaNode left = this.ParseUnary();
            while (true) {
                if (this.Accept("*")) {
                    left = this.analyzer.Binary(Stage.Multiply, left, this.ParseUnary());
                }
                else if (this.Accept("/")) {
                    left = this.analyzer.Binary(Stage.Divide, left, this.ParseUnary());
                }
                else {
                    return left;
                }
            }
        }

        private FormulaNode ParseUnary() {
            // Unary operators nest by recursion ("--1" works) and bind tighter than "*": "-2*3" is
            // (-2)*3. A "!" followed by "=" is left for ParsePrimary, which rejects it; there is
            // no unary "+".
            if (this.Accept("-") || (!this.Peek("!=") && this.Accept("!")) || this.AcceptWord("not")) {
                return this.analyzer.Unary(this.ParseUnary());
            }
            return this.ParsePrimary();
        }

        private FormulaNode ParsePrimary() {
            this.SkipSpace();
            // Empty input, or text ending after an operator such as "1+", stops here.
            if (this.position >= this.text.Length) {
                this.Fail("式が途中で終わっています");
            }
            char c = this.text[this.position];
            if (this.Accept("(")) {
                FormulaNode inner = this.ParseImplies();
                this.Expect(")");
                return inner;
            }
            // Digits and dots are read greedily with no exponent, so ".5" parses, "1.2.3" fails
            // TryParse, and "2abc" reads 2, leaving "abc" for Parse to report.
            if (char.IsDigit(c) || c == '.') {
                int start = this.position;
                while (this.position < this.text.Length && (char.IsDigit(this.text[this.position]) || this.text[this.position] == '.')) {
                    this.position++;
                }
                double number;
                if (!double.TryParse(this.text.Substring(start, this.position - start), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) {
                    this.Fail("数値が正しくありません");
                }
                return this.analyzer.Number(number);
            }
            // "@12@" gives parameter 12; no space may follow the first '@', but Expect skips
            // spaces before the closing one.
            if (c == '@') {
                this.position++;
                int start = this.position;
                while (this.position < this.text.Length && char.IsDigit(this.text[this.position])) {
                    this.position++;
                }
                if (start == this.position) {
                    this.Fail("@ の後に引数の番号がありません");
                }
                // Digits beyond the int range make int.Parse throw OverflowException, not
                // FormulaSyntaxException.
                int index = int.Parse(this.text.Substring(start, this.position - start));
                this.Expect("@");
                return this.analyzer.Parameter(index);
            }
            if (IsNameChar(c)) {
                string name = this.ReadName();
                FormulaNode[] arguments = null;
                // Accept skips spaces, so "f (x)" is also a call; each argument is a full
                // expression, and "f()" gives an empty array while a bare "f" gives null.
                if (this.Accept("(")) {
                    System.Collections.Generic.List<FormulaNode> list = new System.Collections.Generic.List<FormulaNode>();
                    if (!this.Accept(")")) {
                        do {
                            list.Add(this.ParseImplies());
                        } while (this.Accept(","));
                        this.Expect(")");
                    }
                    arguments = list.ToArray();
                }
                return this.analyzer.Name(name, arguments);
            }
            // Fail always throws, so the return is never reached.
            this.Fail("予期しない文字 '" + c + "'");
            return null;
        }

        private static bool IsNameChar(char c) {
            // Digits and dots count as name characters, but a leading digit or dot is taken as a
            // number first, so only "a.b" or "$x" style names reach ReadName.
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.';
        }

        private string ReadName() {
            int start = this.position;
            while (this.position < this.text.Length && IsNameChar(this.text[this.position])) {
                this.position++;
            }
            return this.text.Substring(start, this.position - start);
        }

        private void SkipSpace() {
            while (this.position < this.text.Length && char.IsWhiteSpace(this.text[this.position])) {
                this.position++;
            }
        }

        private bool Peek(string symbol) {
            this.SkipSpace();
            // Near the end of the text fewer characters are compared and the shorter side differs,
            // so a symbol that does not fit never matches.
            return string.CompareOrdinal(this.text, this.position, symbol, 0, symbol.Length) == 0;
        }

        private bool Accept(string symbol) {
            if (this.Peek(symbol)) {
                this.position += symbol.Length;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A keyword matches only as a whole word, so a name such as "order" is not "or".
        /// </summary>
        private bool AcceptWord(string word) {
            // Matching is case-sensitive, so "OR" is a name; "not(x)" matches the keyword because
            // '(' is not a name character, while "notx" does not.
            if (this.Peek(word) && (this.position + word.Length >= this.text.Length || !IsNameChar(this.text[this.position + word.Length]))) {
                this.position += word.Length;
                return true;
            }
            return false;
        }

        private void Expect(string symbol) {
            if (!this.Accept(symbol)) {
                this.Fail("'" + symbol + "' がありません");
            }
        }

        private void Fail(string message) {
            // The position is shown 1-based with the whole formula appended, e.g. "3 文字目: 余分な文字
            // '2' (1 2)".
            throw new FormulaSyntaxException(string.Format("{0} 文字目: {1} ({2})", this.position + 1, message, this.text));
        }
    }
}
