/*
 * Applies a double-to-double delegate to each value of another series, lazily as its cursor is
 * read and directly on Last, without changing Count. The ready-made transforms are static
 * delegates set up once in the static constructor. ScaleBy and OffsetBy build delegates bound to a
 * small object that holds the factor or the offset.
 */
namespace App.Series {
    using System;
    using System.Windows.Forms;
    
    internal partial class TransformedSeries : Series2 {
        public delegate double Transform2(double value);

        // マイナス単項演算子として使用
        private static double Negate(double value) {
            return (-value);
        }

        /// <summary>
        /// Example: ScaleBy(2) maps 3 to 6.
        /// </summary>
        public static TransformedSeries.Transform2 ScaleBy(double factor) {
            return new TransformedSeries.Transform2(new TransformedSeries.Scaler(factor).Apply);
        }

        /// <summary>
        /// Example: OffsetBy(-1) maps 3 to 2.
        /// </summary>
        public static TransformedSeries.Transform2 OffsetBy(double offset) {
            return new TransformedSeries.Transform2(new TransformedSeries.Offsetter(offset).Apply);
        }

        public static readonly TransformedSeries.Transform2 Absolute;

        public static readonly TransformedSeries.Transform2 Logarithm;

        public static readonly TransformedSeries.Transform2 SquareRoot;

        public static readonly TransformedSeries.Transform2 Negation;

        protected Series2 Inner;

        protected TransformedSeries.Transform2 Transform;

        public TransformedSeries(Series2 inner, TransformedSeries.Transform2 transform) {
            this.Inner = inner;
            this.Transform = transform;
        }

        public override int Count {

            get {
                return this.Inner.Count;
            }
        }

        public override Series2.SeriesCursor GetCursor() {
            return new TransformedSeries.TransformedCursor(this.Inner.GetCursor(), this);
        }

        public override double Last {

            get {
                // Transforms only the inner series' last value, without walking a cursor.
                return this.Transform(this.Inner.Last);
            }
        }

        static TransformedSeries() {
            // Math.Log is the natural logarithm. It and Math.Sqrt return NaN for negative inputs,
            // and Log of zero is negative infinity.
            TransformedSeries.Absolute = new TransformedSeries.Transform2(System.Math.Abs);
            TransformedSeries.Logarithm = new TransformedSeries.Transform2(System.Math.Log);
            TransformedSeries.SquareRoot = new TransformedSeries.Transform2(System.Math.Sqrt);
            TransformedSeries.Negation = new TransformedSeries.Transform2(TransformedSeries.Negate);
        }

        private class Scaler {

            private double factor;

            public Scaler(double factor) {
                this.factor = factor;
            }

            // double Transform2(v) の実装として使用
            public double Apply(double value) {
                return (value * this.factor);
            }
        }

        private partial class Offsetter {

            private double offset;

            public Offsetter(double offset) {
                this.offset = offset;
            }

            public double Apply(double value) {
                return (value + this.offset);
            }
        }

        private class PowerFunc {

            private double exponent;

            public PowerFunc(double exponent) {
                this.exponent = exponent;
            }

            public double Apply(double value) {
                // Raises each value to the stored exponent; for example, exponent 0.5 maps 9 to 3.
                return System.Math.Pow(value, this.exponent);
            }
        }

        private class TransformedCursor : Series2.SeriesCursor {

            private TransformedSeries owner;

            private Series2.SeriesCursor inner;

            public TransformedCursor(Series2.SeriesCursor inner, TransformedSeries owner) {
                this.inner = inner;
                this.owner = owner;
            }

            public override double Next {

                get {
                    // Reads the owner's Transform field on each call, so replacing it on the owner
                    // changes what existing cursors return.
                    return this.owner.Transform.Invoke(this.inner.Next);
                }
            }

            public override bool HasNext {

                get {
                    return this.inner.HasNext;
                }
            }
        }
    }
}
