namespace App.Series {

    /// <summary>
    /// Base of the read-only number series: a count, a forward cursor over the values and the
    /// last value.
    /// </summary>
    internal abstract class Series2 {
        public abstract int Count { get; }

        public abstract Series2.SeriesCursor GetCursor();

        public abstract double Last { get; }

        /// <summary>
        /// Forward-only reader: Next returns the current value and advances, HasNext tells
        /// whether another value can still be read.
        /// </summary>
        public abstract class SeriesCursor {
            public abstract double Next { get; }

            public abstract bool HasNext { get; }
        }
    }
}
