/*
 * Exchange tick-size and price-limit lookups: each scans a bounds array to an index into its
 * parallel sizes array. CountTicks and AddTicks step one tick at a time, asking GetTickSize about
 * a price nudged by 1e-9 in the direction of the move, so a price on a band boundary uses the band
 * it is moving into.
 */
using System;
using App.Data;

namespace App.Charts
{
	/// <summary>
	/// 取引所の呼値 (値段の刻み) と制限値幅の表。
	/// </summary>
	static partial class ClockHelper
	{
		// 値段がこの上限以下なら、その刻み
		private static readonly double[] tickBounds = { 2000, 3000, 30000, 50000, 300000, 500000, 3000000, 5000000, 30000000, 50000000, double.MaxValue };
		private static readonly double[] tickSizes = { 1, 5, 10, 50, 100, 500, 1000, 5000, 10000, 50000, 100000 };

		// 基準値段 (前日終値) がこの値未満なら、その制限値幅
		private static readonly double[] limitBounds = { 100, 200, 500, 1000, 1500, 2000, 3000, 5000, 7000, 10000, 15000, 20000, 30000, 50000, 70000, 100000, 150000, 200000, 300000, 500000, 700000, 1000000, 1500000, 2000000, 3000000, 5000000, 7000000, 10000000, 15000000, 20000000, 30000000, 50000000, double.MaxValue };
		private static readonly double[] limitWidths = { 30, 50, 80, 100, 200, 300, 400, 500, 1000, 1500, 3000, 4000, 5000, 7000, 10000, 15000, 30000, 40000, 50000, 70000, 100000, 150000, 300000, 400000, 500000, 700000, 1000000, 1500000, 3000000, 4000000, 5000000, 7000000, 10000000 };

		/// <summary>
		/// 呼値。例えば 2,000 円なら 1 円、2,001 円なら 5 円。
		/// </summary>
		public static double GetTickSize( double price )
		{
			int i = 0;
			// The last bound is double.MaxValue, so any finite price stops inside the array; the
			// test is strict, so 2000 itself stays at index 0 and gets 1.
			while ( price > tickBounds[i] )
			{
				i++;
			}
			return tickSizes[i];
		}

		/// <summary>
		/// from から to まで、その値段帯の刻みで何ティックか。端数 (刻みに満たない分) は remainder
		/// に入る。下げ方向は負のティック数。
		/// </summary>
		public static void CountTicks( double from, double to, out int ticks, out double remainder )
		{
			ticks = 0;
			double price = from;
			int direction = to >= from ? 1 : -1;
			while ( true )
			{
				// 境目の値段からは、動く先の値段帯の刻みで数える (2,000 円から上は 5 円刻み)
				double tick = GetTickSize( price + direction * 1e-9 );
				// Stops once less than one tick is left. Example: 1990 to 2010 takes ten 1-yen
				// ticks to 2000, then two 5-yen ticks, giving ticks 12 and remainder 0.
				if ( Math.Abs( to - price ) < tick - 1e-9 )
				{
					break;
				}
				price += direction * tick;
				ticks += direction;
			}
			remainder = to - price;
		}

		/// <summary>
		/// basePrice に ticks ティック (負なら下げ) 足した値段。1 円より下には行かない。
		/// </summary>
		public static void AddTicks( double basePrice, int ticks, out double result )
		{
			result = basePrice;
			for ( int i = 0; i < Math.Abs( ticks ); i++ )
			{
				if ( ticks > 0 )
				{
					result += GetTickSize( result + 1e-9 );
				}
				else if ( result > 1 )
				{
					result -= GetTickSize( result - 1e-9 );
				}
			}
		}

		/// <summary>
		/// 基準値段に対する一日の制限値幅。表はどの市場も同じ。
		/// </summary>
		public static double GetPriceLimit( Group market, double price )
		{
			int i = 0;
			// This scan uses >=, unlike the tick scan, so a price equal to a bound takes the next
			// width: 99 gives 30, 100 gives 50.
			while ( price >= limitBounds[i] )
			{
				i++;
			}
			return limitWidths[i];
		}

		/// <summary>
		/// 配列の要素数。null なら 0。
		/// </summary>
		public static int CountOf( Array items )
		{
			return items == null ? 0 : items.Length;
		}
	}
}
