/*
 * Static numeric and drawing helpers for charts. Two rounding functions turn a raw value into a
 * tidier scale value. DrawTextAt draws text through NativeDrawing using one shared rectangle, and
 * IntersectsVertically tests whether a vertical span overlaps a rectangle.
 */
namespace App.Charting {
    using System;
    using App.Charts;

    /// <summary>数値系ユーティリティ</summary>
    internal class ScaleHelper {
        /// <summary>
        /// Every DrawTextAt call reuses this one parameter block and overwrites its four edges
        /// before drawing.
        /// </summary>
        private static NativeDrawing.DrawTextParams textParams = new NativeDrawing.DrawTextParams();

        /// <summary>Abs超えで切り上げ</summary>
        public static double CeilingNice(double value) {
            // NaN gives 1. A negative value is rounded by its magnitude and then gets its sign
            // back, so -1234 becomes -1240.
            if (Double.IsNaN(value)) {
                return 1;
            } else if (value < 0) {
                return -CeilingNice(-value);
            } else {
                // Example: 1234 gives exponent -1 and scale 0.1, so the result is ceil(123.4) /
                // 0.1 = 1240.
                double logValue = Math.Log10(value * 0.01);

                // 切り上げ処理
                double exponent = -Math.Sign(logValue) * Math.Floor(Math.Abs(logValue));
                // For small values the exponent turns positive and keeps digits after the point.
                // Example: 0.123 gives log10(0.00123) of about -2.91, exponent 2 and scale 100,
                // and ceil(12.3) / 100 = 0.13.
                double scale = Math.Pow(10, exponent);
                double result = Math.Ceiling(value * scale) / scale;

                return result;
            }
        }

        /// <summary>底10の繰り上がり値</summary>
        public static double NiceStep(double value) {
            if (value < 0) {
                return -NiceStep(-value);
            } else {
                double logValue = Math.Log10(value);
                int exponent = (int)Math.Floor(logValue);
                double fraction = logValue - exponent;
                double step = 1;
                // The square root of the logarithm's fractional part sets the step, truncated to
                // one decimal between 1.8 and 4.6, and the loops below move it back to the value's
                // power of ten. Example: 300 has exponent 2 and fraction 0.477. sqrt(4.871) is
                // 2.207, so (int)(37.07) / 10 = 3.7, and two multiplications by 10 give 370.
                step = (int)(10 * Math.Sqrt((fraction * 10) + 0.1) + 15) / 10.0;
                if (fraction > 1) {
                    step = 1;
                    ++exponent;
                }

                if (exponent > 0) {
                    for (int i = 0; i < exponent; i++) {
                        step *= 10;
                    }
                } else {
                    for (int i = 0; i < -exponent; i++) {
                        step /= 10;
                    }
                }

                return step;
            }
        }

        /// <summary>
        /// Places the text box with its top-left corner at x, y and the given width and height,
        /// then passes the text length and a final argument of 0 to NativeDrawing.DrawText.
        /// </summary>
        public static void DrawTextAt(IntPtr hdc, string text, int x, int y, int width, int height) {
            // 計測した寸法を書き込み
            textParams.Left = x;
            textParams.Top = y;
            textParams.Right = x + width;
            textParams.Bottom = y + height;

            // 描画
            NativeDrawing.DrawText(hdc, text, text.Length, ref textParams, 0);
        }

        /// <summary>大きさを指定せずに描画</summary>
        public static void DrawTextAt(IntPtr hdc, int x, int y, string text) {
            // Uses the largest 16-bit size in both directions instead of a measured box.
            DrawTextAt(hdc, text, x, y, short.MaxValue, short.MaxValue);
        }

        /// <summary>矩形と縦方向に重なるか</summary>
        public static bool IntersectsVertically(System.Drawing.Rectangle bounds, int top, int bottom) {
            // 大小が逆だったら入れ替え
            if (top > bottom) {
                // Swapping lets callers pass the span in either order. The test below is inclusive
                // at both ends: with bounds Top 10 and Bottom 20, the span 25 to 15 becomes 15 to
                // 25 and overlaps, and a span starting exactly at 20 also counts.
                int swap = top;
                top = bottom;
                bottom = swap;
            }

            // 矩形の中に、存在するか
            return (top <= bounds.Bottom && bottom >= bounds.Top);
        }
    }
}
