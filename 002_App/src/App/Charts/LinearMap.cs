/*
 * Abstract map from x to value and back, keeping the slope and intercept that LinearFunction
 * evaluates plus the two points it was built from. ConnectorLine uses one to turn chart values
 * into pixel Y and back.
 */
namespace App.Charts
{
    abstract class LinearMap
    {
        protected double slope;
        protected double intercept;
        protected double x1;
        protected double x2;
        protected double y1;
        protected double y2;

        public abstract double ValueAt(double x);

        public abstract double XFromValue(double value);

        /// <summary>
        /// Values are stored as given; nothing checks that slope and intercept agree with the two
        /// points.
        /// </summary>
        public LinearMap(double slope, double intercept, double x1, double y1, double x2, double y2)
        {
            this.slope = slope;
            this.intercept = intercept;
            this.x1 = x1;
            this.x2 = x2;
            this.y1 = y1;
            this.y2 = y2;
        }

        public double Slope
        {
            get { return this.slope; }
        }

        public double Intercept
        {
            get { return this.intercept; }
        }

        public double X1
        {
            get { return this.x1; }
        }

        public double X2
        {
            get { return this.x2; }
        }

        public double Y1
        {
            get { return this.y1; }
        }

        public double Y2
        {
            get { return this.y2; }
        }

        /**
         * For straight line: y = mx + b
         */
        public static LinearMap FromPoints(double x1, double y1, double x2, double y2)
        {
            // Always returns a LinearFunction, so callers get the concrete straight-line map.
            return LinearFunction.FromPoints2(x1, y1, x2, y2);
        }
    }
}
