/*
 * Adds the per-series state the quote sheet reads while updating bars: the first filled bar's
 * time, lazily built input settings, and the current bar's time.
 */
namespace App.Data
{
	/// <summary>
	/// 板（App/Import の QuoteSheet）が足を更新するときに使う系列の状態。
	/// </summary>
	internal abstract partial class IndicatorBase
	{
		/// <summary>最初に値が入った足の時刻（-1: まだない）</summary>
		public int latest_time = -1;

		private SeriesInput inputInfo;

		/// <summary>銘柄から受けた入力の設定</summary>
		public SeriesInput input_info
		{
			get
			{
				// Created on first read and reused afterwards, so every caller shares one settings
				// object.
				if ( inputInfo == null )
				{
					inputInfo = new SeriesInput( this );
				}
				return inputInfo;
			}
		}

		/// <summary>現在の足（Offset の位置）の時刻</summary>
		public int current_time
		{
			// Reads the offset field directly, not the Offset property.
			get { return GetOrCreateLevel( offset ).Time; }
		}

		internal class SeriesInput
		{
			private readonly IndicatorBase series;

			/// <summary>単位株数（板の単位株数セルから）</summary>
			public int unit_shares = 1;

			public SeriesInput( IndicatorBase series )
			{
				this.series = series;
			}

			/// <summary>
			/// 約定（出来高）で足を更新するか。出来高のない銘柄（前後場ごとの指数など）は
			/// 現在値の変化で足を進める。
			/// </summary>
			public bool use_combined_session
			{
				// Also true when the series has no instrument.
				get { return series.instrument == null || ! series.instrument.is_session_mode; }
			}
		}
	}
}
