/*
 * A single-integer equality filter with optional negation, built from text by Parse. A target of 0
 * acts as a wildcard.
 */
using System;

namespace App.Filters
{
    internal class ValueFilter
    {
        // 0 はすべてに一致
        private int target; private bool negate;
        public ValueFilter (int target, bool negate)
        {
            this.target = target;
            this.negate = negate;
        }

        public bool Matches (int value)
        {
            // Negation applies after the wildcard, so a negated 0 matches nothing. For example,
            // Parse("!3") rejects 3 and accepts 4.
            bool result = (this.target == 0) || (this.target == value);
            if (this.negate)
            {
                result = !result;
            }
            return result;
        }

        /// <summary>
        /// Null text yields a null filter rather than one that matches everything. Text that is not
        /// an integer after an optional leading "!" makes Int32.Parse throw.
        /// </summary>
        public static ValueFilter Parse (string text)
        {
            if (text == null)
            {
                return null;
            }
            if (text.StartsWith ("!"))
            {
                return new ValueFilter (System.Int32.Parse (text.Substring (1)), true);
            }
            return new ValueFilter (System.Int32.Parse (text), false);
        }
    }
}
