/*
 * An indicator whose value comes straight from a supplied delegate applied to a bar. It is
 * computable only when the bar's index lies within the range of the series activated for
 * SourceIndex. Its label is its Formula text.
 */
using System;
using App.Data;

namespace App.Filters
{
	internal class ExpressionRule : Indicator
	{
		public delegate double ValueSelector (BarRecord bar);

		protected ExpressionRule.ValueSelector valueSelector;

		public ExpressionRule (int index, string name, string label, ExpressionRule.ValueSelector selector)
			: base (index, name, label)
		{
			this.valueSelector = selector;
			this.Formula = "";
		}

		public override double ComputeValue (BarRecord bar)
		{
			// No null check: a null selector passed to the constructor fails here on first use.
			return this.valueSelector (bar);
		}

		public override bool CanCompute (BarRecord bar)
		{
			// The index is read before Activate, and the range bounds after it, so FirstIndex and
			// LastIndex reflect the series just activated.
			int n = bar.Index;
			bar.Series.Activate (this.SourceIndex, 0);
			return (n >= bar.Series.FirstIndex) && (n <= bar.Series.LastIndex);
		}

		public override string BuildLabel (Instrument instrument)
		{
			// The constructor sets Formula to "", so this returns an empty label unless Formula is
			// later set to null.
			if (this.Formula != null)
			{
				return this.Formula;
			}
			return instrument.PriceFormat;
		}

	}
}
