/*
 * Builds n-minute bars from a ScheduleBuilder's one-minute bars. Attach first maps every source
 * minute to a bar number in bucketOf, starting a new bar at each session start and every n minutes
 * after it. It then folds the minutes into those bars. Offset and GetBar read positions through
 * that map, and Update rebuilds everything by calling Attach again with the same source and
 * interval.
 */
namespace App.Data
{
	using System;

	/// <summary>
	/// 1分足を n 分足にまとめた系列。足の区切りは場ごとに始まり、場をまたがない
	/// (場の長さ以上の n なら前場・後場の半日足になる)。
	/// </summary>
	internal class AggregateSeries : IndicatorBase
	{
		private ScheduleBuilder source;
		private int minutes;
		// 元の1分足の番号 → この系列の足の番号
		private int[] bucketOf;

		public AggregateSeries()
		{
		}

		public void Attach( ScheduleBuilder schedule, int interval )
		{
			source = schedule;
			// An interval below 1 is treated as 1, so each source minute gets its own bar.
			minutes = interval < 1 ? 1 : interval;
			instrument = schedule.Source;
			window = minutes * TimeSpan.TicksPerMinute;
			step = schedule.Step;
			upBuffer = schedule.UpBuffer;
			downBuffer = schedule.DownBuffer;

			int baseCount = schedule.NodeLimit;
			int perDay = baseCount / step;
			bucketOf = new int[baseCount];
			int count = 0;
			// perDay splits NodeLimit into step equal blocks of minutes; todayStart is the first
			// minute of the last block.
			int todayStart = perDay * ( step - 1 );
			nodeCount = 0;
			for ( int i = 0; i < baseCount; i++ )
			{
				int minute = i % perDay;
				int sessionStart = 0;
				// sessionStart becomes the last downBuffer entry not above minute; the scan stops
				// at the first larger entry, so the entries must be ascending.
				for ( int s = 0; s < downBuffer.Length && minute >= downBuffer[s]; s++ )
				{
					sessionStart = downBuffer[s];
				}
				// With interval 5 and sessions starting at minutes 0 and 120, minutes 0–4 share a
				// bar and 5 opens the next. Minute 123 stays in the bar opened at 120, and 125
				// opens another. With an interval at least the session length, only session starts
				// open bars.
				if ( minute == sessionStart || ( minute - sessionStart ) % minutes == 0 )
				{
					count++;
				}
				bucketOf[i] = count - 1;
				if ( i == todayStart )
				{
					nodeCount = count - 1;
				}
			}
			nodeLimit = count;
			levels = new BarRecord[count];
			indexBuffer = new int[Refresher.Slots.Length];
			valueBuffer = new int[Refresher.Slots.Length];
			Buffer.BlockCopy( Refresher.IndexSeed, 0, indexBuffer, 0, Refresher.IndexSeedBytes );
			Buffer.BlockCopy( Refresher.ValueSeed, 0, valueBuffer, 0, Refresher.ValueSeedBytes );

			double[] open = new double[count], high = new double[count], low = new double[count], close = new double[count], volume = new double[count];
			int[] band1 = new int[count], band2 = new int[count], band3 = new int[count], band4 = new int[count];
			offsetAdjustment = -1;
			for ( int b = 0; b < count; b++ )
			{
				levels[b] = new BarRecord( this, b );
				volume[b] = double.NaN;
			}
			for ( int i = 0; i < baseCount; i++ )
			{
				BarRecord bar = schedule.GetOrCreateLevel( i );
				int b = bucketOf[i];
				// A bar's time comes from its first minute even when that minute has no data, so
				// empty bars still carry a time.
				if ( levels[b].Time == 0 )
				{
					levels[b].SetTime( bar.Time );
				}
				if ( double.IsNaN( bar.Volume ) )
				{
					continue;
				}
				if ( double.IsNaN( volume[b] ) )
				{
					open[b] = bar.Open;
					high[b] = bar.High;
					low[b] = bar.Low;
					volume[b] = bar.Volume;
				}
				else
				{
					high[b] = Math.Max( high[b], bar.High );
					low[b] = Math.Min( low[b], bar.Low );
					// -1 は約定のない足 (前の終値で埋めたもの)
					if ( bar.Volume > -1 )
					{
						// Math.Max turns a -1 starting volume into 0 before adding, so a bar that
						// began with a filled minute still sums real volume.
						volume[b] = Math.Max( volume[b], 0 ) + bar.Volume;
					}
				}
				close[b] = bar.Close;
				// 売買の出来高と件数も出来高と同じく足の中で合計する
				band1[b] += (int)bar.Band1;
				band2[b] += (int)bar.Band2;
				band3[b] += (int)bar.Band3;
				band4[b] += (int)bar.Band4;
				// The bar is rewritten after every minute with data, so it always holds the totals
				// so far; close and extra come from the latest such minute.
				levels[b].SetBarData( levels[b].Time, open[b], high[b], low[b], close[b], (int)volume[b], band1[b], band2[b], band3[b], band4[b] );
				levels[b].SetExtraValue( bar.Extra );
				// This becomes the bar of the first source minute at or past the source's
				// offsetAdjustment; it stays -1 when the source's value is -1.
				if ( offsetAdjustment == -1 && schedule.OffsetAdjustment > -1 && i >= schedule.OffsetAdjustment )
				{
					offsetAdjustment = b;
				}
			}
			firstIndex = nodeCount - 1;
			offset = firstIndex;
			lastIndex = count - 1;
			isDisposed = false;
		}

		/// <summary>
		/// 元の1分足の現在位置を含む足の番号（板は 1 分足の Offset だけを進める）。
		/// </summary>
		public override int Offset
		{
			// A negative source offset passes through unchanged; otherwise the source minute is
			// mapped to its bar.
			get { return source.Offset < 0 ? source.Offset : bucketOf[ source.Offset ]; }
			set { offset = value; }
		}

		/// <summary>
		/// 元の1分足の番号から、それを含む足を返す。
		/// </summary>
		public BarRecord GetBar( int baseIndex )
		{
			// baseIndex must lie within bucketOf, which has one entry per source minute.
			return GetOrCreateLevel( bucketOf[baseIndex] );
		}

		public override void Update( Instrument e, DateTime f )
		{
			Attach( source, minutes );
		}

		public override int UpperBound
		{
			get { return levels[nodeLimit - 1].Time; }
		}

		public override int LowerBound
		{
			get { return levels[0].Time; }
		}
	}
}
