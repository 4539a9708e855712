/*
 * Turns a source series into the differences between consecutive values, computed lazily by a
 * cursor that wraps the source's cursor. For example, 3, 5, 9 gives 2, 4, so Count is one less
 * than the source's.
 */
namespace App.Series {
    using System.Windows.Forms;
    
    internal class DiffSeries : Series2 {
        protected Series2 source;

        public DiffSeries(Series2 source) {
            this.source = source;
        }

        public override int Count {

            get {
                return (this.source.Count - 1);
            }
        }

        public override Series2.SeriesCursor GetCursor() {
            return new DiffSeries.DiffCursor(this.source.GetCursor());
        }

        public override double Last {

            get {
                // Walks the whole cursor and returns the final difference; for 3, 5, 9 that is 4.
                Series2.SeriesCursor cursor = this.GetCursor();
                double next = cursor.Next;
                double last = 0;
                while (cursor.HasNext) {
                    last = next;
                    next = cursor.Next;
                }
                return next;
            }
        }

        private class DiffCursor : Series2.SeriesCursor {

            private Series2.SeriesCursor inner;

            private double previous;

            public DiffCursor(Series2.SeriesCursor inner) {
                this.inner = inner;
                // Reads the first source value up front, so the source needs at least one value
                // and the first Next already yields a difference.
                this.previous = inner.Next;
            }

            public override double Next {

                get {
                    double current = this.inner.Next;
                    double diff = (current - this.previous);
                    this.previous = current;
                    return diff;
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
