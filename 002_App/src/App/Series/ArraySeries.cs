/*
 * Exposes a double array as a series. It keeps the array reference rather than a copy, and each
 * cursor reads the array from front to back.
 */
namespace App.Series {
    using System.Windows.Forms;
    
    internal class ArraySeries : Series2 {
        protected double[] values;

        public ArraySeries(double[] values) {
            this.values = values;
        }

        public override int Count {

            get {
                return this.values.Length;
            }
        }

        public override Series2.SeriesCursor GetCursor() {
            return new ArraySeries.ArrayCursor(this.values);
        }

        /// <summary>
        /// An empty array makes this throw IndexOutOfRangeException.
        /// </summary>
        public override double Last {

            get {
                return this.values[this.values.Length - 1];
            }
        }

        private class ArrayCursor : Series2.SeriesCursor {

            private double[] values;

            private int position;

            public ArrayCursor(double[] values) {
                this.values = values;
                this.position = 0;
            }

            public override double Next {

                get {
                    // Returns the current element and then advances. Callers check HasNext first,
                    // since reading past the end throws.
                    return this.values[this.position++];
                }
            }

            public override bool HasNext {

                get {
                    return (this.position < this.values.Length);
                }
            }
        }
    }
}
