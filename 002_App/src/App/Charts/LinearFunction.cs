/*
 * A straight line y = slope·x + intercept, built from two points or as the perpendicular to them,
 * and invertible to find x for a value.
 */
namespace App.Charts
{
    partial class LinearFunction : LinearMap
    {
        public LinearFunction(double slope, double intercept, double x1, double y1, double x2, double y2)
            : base(slope, intercept, x1, y1, x2, y2)
        { }

        public override double ValueAt(double x)
        {
            return this.slope * x + this.intercept;
        }

        public override double XFromValue(double value)
        {
            // A zero slope gives an infinite or NaN result in double arithmetic rather than an
            // exception.
            return (value - this.intercept) / this.slope;
        }

        /** @returns The straight line function that crosses both points: */
        public static LinearFunction FromPoints2(double x1, double y1, double x2, double y2)
        {
            // Points (0,0) and (2,4) give slope 2 and intercept 0; equal X values divide by zero
            // in the same way.
            double slope = (y1 - y2) / (x1 - x2);

            return new LinearFunction(slope, y1 - slope * x1, x1, y1, x2, y2);
        }

        public static LinearFunction Perpendicular(double x1, double y1, double x2, double y2)
        {
            // Negative reciprocal of the slope through both points, passing through the first:
            // (0,0) and (2,4) give slope -0.5.
            double slope = -(x1 - x2) / (y1 - y2);

            return new LinearFunction(slope, y1 - slope * x1, x1, y1, x2, y2);
        }
    }
}
