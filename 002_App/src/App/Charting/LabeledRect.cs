/*
 * Pairs a rectangle with a text label; the constructor sets both public fields.
 */
namespace App.Charting {
    using System.Drawing;

    /// <summary>描画ラベル情報</summary>
    internal class LabeledRect {
        public Rectangle Bounds;
        public string Label;

        /// <summary>コンストラクタ</summary>
        public LabeledRect(Rectangle bounds, string label) {
            this.Bounds = bounds;
            this.Label = label;
        }
    }
}
