/*
 * Wraps a parsed formula tree as an indicator. Values come from evaluating the tree against a
 * series and bar index through one reused EvalContext. The look-back range comes from a
 * CallEvaluator pass over the same tree. Both paths overwrite the context's table, column and
 * arguments, so calls on one instance must not overlap.
 */
using System;
using System.Security.Permissions;
using App.Core;
using App.Data;
using App.Charts;


namespace App.Filters {
    internal class CachedFormula : Indicator {
		private App.Evaluation.FormulaNode expression;

		private App.Evaluation.EvalContext context;

		public CachedFormula(int id, string name, string title, App.Evaluation.FormulaNode node) :base(id, name, title) {
			expression = node;			
			context = new App.Evaluation.EvalContext(name);
			// BuildLabel returns this value rather than the name.
			Formula = "F2";
		}

		public App.Evaluation.FormulaNode Evaluator {
			get {
				return expression;
			}
		}

		public App.Evaluation.Value EvaluateAt(App.Data.IndicatorBase series, int index) {
			context.Table = series;
			context.Column = index;
			context.Arguments = null;
			return (App.Evaluation.Value)expression.Accept(context);
		}

        /// <summary>
        /// Runs the range pass over the bar's series first, which also fills the series' index
        /// table that the look-back functions read. The bar must lie at least the look-back after
        /// the first bar with data.
        /// </summary>
        public override bool CanCompute(BarRecord data) {
            context.Table = data.Series;
            context.Column = data.Index;
            App.Evaluation.Range2 range = Provider;
            int first = data.Series.OffsetAdjustment;
            // With range.Min of -20, a bar at index 50 passes only if the first data bar is at 30
            // or earlier; a series with no data bar (-1) never passes.
            return first > -1 && data.Index + range.Min >= first;
        }

        public override double ComputeValue(BarRecord data) {
            App.Evaluation.Value goValue = EvaluateAt(data.Series, data.Index);
            return goValue.Number;
        }


        protected override App.Evaluation.Range2 Provider {
            get {
                context.Arguments = null;
                App.Evaluation.CallEvaluator goLines = new App.Evaluation.CallEvaluator(context);

                Source = (App.Evaluation.Range2)expression.Accept(goLines);
                // A tree that yields no range is treated as Range2.Zero, and the result is also
                // stored in Source.
                if (Source == null) {
                    Source = App.Evaluation.Range2.Zero;
                }

                return Source;
            }
        }

        public override string BuildLabel(App.Data.Instrument target) {
            return Formula;
        }
	}
}
