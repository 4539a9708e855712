/*
 * Each accessor returns one stored bar field widened to double, so every price item has the same
 * BarRecord-to-double shape.
 */
using App.Data;

namespace App.Filters
{
	/// <summary>
	/// 組込みの価格項目 (ColumnRegistry の pdate, pclose, … ) が足から読む値。
	/// </summary>
	internal static class PriceFields
	{
		/// <summary>
		/// The bar's time is returned as a plain number.
		/// </summary>
		public static double DateVal (BarRecord bar) { return bar.Time; }
		public static double OpenVal (BarRecord bar) { return bar.Open; }
		public static double HighVal (BarRecord bar) { return bar.High; }
		public static double LowVal (BarRecord bar) { return bar.Low; }
		public static double CloseVal (BarRecord bar) { return bar.Close; }
		/// <summary>
		/// The VWAP item reads Extra, which AggregateSeries takes from the latest minute with data.
		/// </summary>
		public static double VwapVal (BarRecord bar) { return bar.Extra; }
		public static double VolVal (BarRecord bar) { return bar.Volume; }
		// Band1 は売り出来高、Band2 は買い出来高、Band3/Band4 はそれぞれの件数
		public static double BuyVolVal (BarRecord bar) { return bar.Band2; }
		public static double SellVolVal (BarRecord bar) { return bar.Band1; }
		public static double BuyCntVal (BarRecord bar) { return bar.Band4; }
		public static double SellCntVal (BarRecord bar) { return bar.Band3; }
	}
}
