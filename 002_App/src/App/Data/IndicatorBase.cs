/*
 * Abstract base for a per-instrument data series: a levels array of BarRecord searched by Time,
 * per-position value and index buffers, and four independent time-window rolling sums. Subclasses
 * supply Update, which loads data for an Instrument at a DateTime, and the LowerBound and
 * UpperBound times that the range-checked searches test against. All searches assume
 * levels[0..nodeCount-1] is non-null and sorted ascending by Time. Release and Dispose both drop
 * levels and set isDisposed; InstrumentCache.GetIndicator checks that flag and calls Update again
 * on the same object.
 */
namespace App.Data
{
	using System;
	using System.Collections.Generic;

	using App.Evaluation;

	/// <summary>
	/// IndicatorBase の概要の説明です。
	/// </summary>
	internal abstract partial class IndicatorBase : IDisposable
	{
		/// <summary>
		/// The slot offsets step by 4 bytes, the size of the int that ReadInt32 reads, so a leading
		/// int at 0 plus ten slots at 4 through 40 fill the 44 bytes.
		/// </summary>
		public const int TableBytes		= 44;
		public const int Slot0Offset	= 4;
		public const int Slot1Offset	= 8;
		public const int Slot2Offset	= 12;
		public const int Slot3Offset	= 16;
		public const int Slot4Offset	= 20;
		public const int Slot5Offset	= 24;
		public const int Slot6Offset	= 28;
		public const int Slot7Offset	= 32;
		public const int Slot8Offset	= 36;
		public const int Slot9Offset	= 40;

		/// <summary>
		/// The same offsets as the constants, with index 0 added for the leading int.
		/// </summary>
		private readonly int[] slotOffsets = { 0, 4, 8, 12, 16, 20, 24, 28, 32, 36, 40 };
		private readonly object syncRoot = new object();

		protected bool isDisposed = false;						// Dispose済みフラグ
		protected Instrument instrument;
		protected int firstIndex;
		protected int offset;
		protected int lastIndex;
		protected bool isReady;
		protected int step = 1;
		/// <summary>
		/// GetAdjustedIndex adds this to every stored index, so by default a stored 100 reads back
		/// as 99.
		/// </summary>
		protected int offsetAdjustment = -1;
		protected BarRecord[] levels;
		protected int nodeCount;
		protected int nodeLimit;
		protected int[] valueBuffer;
		protected int[] indexBuffer;
		protected int[] upBuffer;
		protected int[] downBuffer;
		/// <summary>
		/// Window width for the Add*Sample methods, in the same units as their long time argument.
		/// </summary>
		protected long window;
		protected Queue<RollingSample> shortSamples;
		protected Queue<RollingSample> mediumSamples;
		protected Queue<RollingSample> longSamples;
		protected Queue<RollingSample> veryLongSamples;
		/// <summary>
		/// One running total per queue, each kept equal to the sum of the Values still queued.
		/// </summary>
		protected double rollingSum1;
		protected double rollingSum2;
		protected double rollingSum3;
		protected double rollingSum4;

		public IndicatorBase()
		{
			rollingSum1 = rollingSum2 = rollingSum3 = rollingSum4 = 0d;
			shortSamples = new Queue<RollingSample>();
			mediumSamples = new Queue<RollingSample>();
			longSamples = new Queue<RollingSample>();
			veryLongSamples = new Queue<RollingSample>();
		}

		//////////////////////////////////////////////////
		//	publicメソッド

		///
		///	順次参照型の場合の初期化
		///
		public abstract void Update ( Instrument e, DateTime f );

		public abstract int UpperBound { get; }

		public abstract int LowerBound { get; }

		//////////////////////////////////////////////////
		//	publicプロパティ

		public Instrument Source
		{
			get { return instrument; }
		}

		public int NodeLimit
		{
			get { return nodeLimit; }
		}

		public int NodeCount
		{
			get { return nodeCount; }
		}

		public bool IsDisposed
		{
			get { return isDisposed; }
		}

		///
		/// 銘柄データを取得する
		///
		public BarRecord GetOrCreateLevel( int i )
		{
			// Creates the BarRecord on first access and caches it; throws once Release or Dispose
			// has set levels to null.
			BarRecord ret = levels[i];
			if ( ret != null )
			{
				return ret;
			}
			ret = new BarRecord( this, i );
			levels[i] = ret;
			return ret;

		}
		
		///
		///	参照済み銘柄データを取得する
		/// 
		public BarRecord GetLevel( int i )
		{
			BarRecord ret = levels[i];	// 存在チェックはしない
			return ret;
		}
		
		///
		///	時刻を基に銘柄データの配列位置を求める
		///	二分法で検索する
		///
		public int FindFloorIndex ( int e )
		{
			// The upper bound is exclusive (nodeCount), so levels[nodeCount] is never read.
			return FindFloorIndex( 0, nodeCount, e );
		}
		///
		///	時刻を基に銘柄データの配列位置を求める
		///	二分法で検索する
		///
		private int FindFloorIndex( int f, int g, int h )
		{
			// Narrows until f and g are adjacent and returns f, the last entry whose Time is at
			// most h. With times 10,20,30 and h=25: mid 1 (20) sets f=1, mid 2 (30) sets g=2,
			// result 1. An h below the first time, or nodeCount 0, yields 0.
			while ( f + 1 < g )
			{
				// startindexとendindexの中間位置のデータを確認する
				int framewk = ( f + g ) / 2;

				//	中間位置のコマの時刻比較
				int jikanwk = levels[framewk].Time;
				if ( h < jikanwk )
				{
					g = framewk;
				}
				else if ( h > jikanwk )
				{
					f = framewk;
				}
				else
				{
					return framewk;
				}
			}
			return f;
		}

		///
		///	時刻を基に銘柄データの配列位置を求める
		///	値が存在しない時刻を指定された場合は -1 を返す
		///
		public int FindExactIndex ( int e )
		{
			// The range is inclusive, so nodeCount 0 gives g=-1 and the result is -1 without
			// reading levels.
			return FindExactIndex( 0, nodeCount - 1, e );
		}
		///
		///	時刻に一致する銘柄データの配列位置を二分法で検索する
		///
		private int FindExactIndex( int f, int g, int h )
		{
			// With times 10,20,30 and h=25: mid 1 (20) sets f=2, mid 2 (30) sets g=1, the loop
			// ends and -1 is returned.
			while ( f <= g )
			{
				// startindexとendindexの中間位置のデータを確認する
				int framewk = ( f + g ) / 2;

				//	中間位置のコマの時刻比較
				int jikanwk = levels[framewk].Time;
				if ( h < jikanwk )
				{
					g = framewk - 1;
				}
				else if ( h > jikanwk )
				{
					f = framewk + 1;
				}
				else
				{
					return framewk;
				}
			}
			return -1;
		}

		///
		///	時刻を基に銘柄データの配列位置を求める
		///	範囲外の時刻を指定された場合は負の値を返す
		///
		public int FindCeilingIndex ( int e )
		{
			return FindCeilingIndex( 0, nodeCount - 1, e );
		}
		///
		///	時刻を基に銘柄データの配列位置を求める
		///	値が存在しない時刻を指定された場合は、絞り込んだ範囲の後ろ側を返す
		///
		private int FindCeilingIndex( int f, int g, int h )
		{
			// -2 means below LowerBound and -1 means above UpperBound; GetRawIndex and
			// GetAdjustedIndex map both to Int32.MaxValue.
			if ( h < LowerBound)
			{
				return -2;
			}
			else if ( h > UpperBound )
			{
				return -1;
			}

			while ( f + 1 < g )
			{
				// startindexとendindexの中間位置のデータを確認する
				int framewk = ( f + g ) / 2;

				//	中間位置のコマの時刻比較
				int jikanwk = levels[framewk].Time;
				if ( h < jikanwk )
				{
					g = framewk;
				}
				else if ( h > jikanwk )
				{
					f = framewk;
				}
				else
				{
					return framewk;
				}
			}

			//	絞り込みが終わった時
			int timewk = levels[f].Time;
			if ( h == timewk )
			{
				//	均等値が指定された場合はそれを返す
				return f;
			}
			else
			{
				return g;
			}
		}

		///
		///	時刻を基に銘柄データの配列位置を求める
		///	範囲外の時刻を指定された場合は負の値を返す
		///
		public int FindClosestIndex( int e )
		{
			return FindClosestIndex( 0, nodeCount -1, e );
		}
		///
		///	時刻を基に銘柄データの配列位置を求める
		///	値が存在しない時刻を指定された場合は、絞り込んだ範囲の前側を返す
		///
		private int FindClosestIndex( int f, int g, int h )
		{
			if ( h < LowerBound)
			{
				return -2;
			}
			else if ( h > UpperBound )
			{
				return -1;
			}

			while ( f + 1 < g )
			{
				// startindexとendindexの中間位置のデータを確認する
				int framewk = ( f + g ) / 2;

				//	中間位置のコマの時刻比較
				int jikanwk = levels[framewk].Time;
				if ( h < jikanwk )
				{
					g = framewk;
				}
				else if ( h > jikanwk )
				{
					f = framewk;
				}
				else
				{
					return framewk;
				}
			}

			//	絞り込みが終わった時
			int timewk = levels[g].Time;
			if ( h == timewk )
			{
				//	均等値が指定された場合はそれを返す
				return g;
			}
			else
			{
				return f;
			}
		}

		///
		///	一定期間の移動合計を求める
		///
		public double AddShortSample( long e, double f )
		{
			// Adds f, evicts queued samples whose Time + window is at most e, then queues the new
			// sample. With window 5, queued (1,2) and (3,4), adding (6,1): the sum becomes 7, the
			// sample at 1 leaves because 1+5 is not above 6, giving 5, and 3+5=8 stops eviction.
			// Eviction stops at the first sample still inside, so e must not decrease.
			rollingSum1 += f;
			while( shortSamples.Count > 0 )
			{
				if ( ((RollingSample)shortSamples.Peek()).Time + window > e )
				{
					break;
				}
				rollingSum1 -= ((RollingSample)shortSamples.Dequeue()).Value;
			}
			shortSamples.Enqueue( new RollingSample( e, f ) );
			return rollingSum1;
		}

		///
		///	一定期間の移動合計を求める
		///
		public double AddMediumSample( long e, double f )
		{
			// Same rule as AddShortSample, using mediumSamples and rollingSum2.
			rollingSum2 += f;
			while( mediumSamples.Count > 0 )
			{
				if ( ((RollingSample)mediumSamples.Peek()).Time + window > e )
				{
					break;
				}
				rollingSum2 -= ((RollingSample)mediumSamples.Dequeue()).Value;
			}
			mediumSamples.Enqueue( new RollingSample( e, f ) );
			return rollingSum2;
		}

		///
		///	一定期間の移動合計を求める
		///
		public double AddLongSample( long e, double f )
		{
			// Same rule as AddShortSample, using longSamples and rollingSum3.
			rollingSum3 += f;
			while( longSamples.Count > 0 )
			{
				if ( ((RollingSample)longSamples.Peek()).Time + window > e )
				{
					break;
				}
				rollingSum3 -= ((RollingSample)longSamples.Dequeue()).Value;
			}
			longSamples.Enqueue( new RollingSample( e, f ) );
			return rollingSum3;
		}

		///
		///	一定期間の移動合計を求める
		///
		public double AddVeryLongSample( long e, double f )
		{
			// Same rule as AddShortSample, using veryLongSamples and rollingSum4.
			rollingSum4 += f;
			while( veryLongSamples.Count > 0 )
			{
				if ( ((RollingSample)veryLongSamples.Peek()).Time + window > e )
				{
					break;
				}
				rollingSum4 -= ((RollingSample)veryLongSamples.Dequeue()).Value;
			}
			veryLongSamples.Enqueue( new RollingSample( e, f ) );
			return rollingSum4;
		}


		public int FirstIndex
		{
			get { return firstIndex; }
		}

		public virtual int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public int LastIndex
		{
			get { return lastIndex; }
		}

		///
		///	データを持っているかフラグ
		///
		public bool IsReady
		{
			get { return  isReady; }
			set { isReady = value; }
		}

		public int[] UpBuffer
		{
			get { return  upBuffer; }
		}

		public int[] DownBuffer
		{
			get { return  downBuffer; }
		}

		public int Step
		{
			get { return  step; }
		}

		public int OffsetAdjustment
		{
			get { return  offsetAdjustment; }
			set { offsetAdjustment = value; }
		}

		///
		///	指定位置の補正済みindexを返す
		///
		public int GetAdjustedIndexFor ( int index, EvalContext num )
		{
			return GetAdjustedIndex( index );
		}

		///
		///	指定位置の補正前のindexを返す
		///
		public int GetRawIndex ( int h )
		{
			// A negative position, such as -1 or -2 from the searches, returns Int32.MaxValue as a
			// sentinel instead of indexing.
			if ( h > -1 )
			{
				return indexBuffer[h];
			}
			return Int32.MaxValue;
		}

		///
		///	指定位置の補正済みindexを返す
		///
		public int GetAdjustedIndex ( int index )
		{
			if ( index > -1 )
			{
				return indexBuffer[index] + offsetAdjustment;
			}
			return Int32.MaxValue;
		}
		
		///
		///	GetRawIndexの更新用メソッド
		///
		public void SetRawIndex( int h, int jikan )
		{
			// Stores the negated value, so SetRawIndex(3, 50) makes GetRawIndex(3) return -50.
			indexBuffer[h] = -jikan;
		}
		
		public int GetValue( int h )
		{
			return valueBuffer[h];
		}

		public void SetValue( int h, int jikan )
		{
			valueBuffer[h] = jikan;
		}

		///
		///	UpperBoundをキーにDoubleの値を求める
		///
		public double GetBigValue( int index )
		{
			// Passes index as the time, giving the product of the instrument's adjustment weights
			// after index and up to UpperBound.
			return instrument.big( index, UpperBound);
		}

		///
		///	指標を計算対象にする。計算できる最後の足を、読込んだ最後の足から span 本手前まで広げる
		///
		public void Activate( int slot, int span )
		{
			// Only ever raises lastIndex. With nodeLimit 100 and span 10 it becomes 89; a
			// lastIndex of 95 is left as it is.
			if ( lastIndex < nodeLimit - 1 - span )
			{
				lastIndex = nodeLimit - 1 - span;
			}
		}

		public void Release()
		{
			// Not virtual, so subclass overrides of Dispose do not run when Release is used.
			levels = null;
			isDisposed = true;
		}

		///
		/// IDisposable の実装
		///
		public virtual void Dispose()
		{
			levels = null;
			isDisposed = true;
		}

		///
		/// バイトの配列中の位置を指定してintを返す
		///
		internal static int ReadInt32( byte[] dest, int pos )
		{
			// Reinterprets the four bytes at pos as an int in the machine's native byte order;
			// pointer access skips bounds checks, so pos + 4 must not exceed the array length.
			unsafe
			{
				fixed( byte* tmpb = dest )
				{
					return *(int*)(tmpb + pos);
				}
			}
		}
	
		///
		/// バイトの配列中の位置を指定してintを書き込む
		///
		internal static void WriteInt32( byte[] dest, int pos, int data )
		{
			unsafe
			{
				fixed( byte* tmpb = dest )
				{
					*(int*)(tmpb + pos) = data;
				}
			}
		}

		/// <summary>
		/// The cast truncates toward zero: 7 / 2.0 = 3.5 gives 3, and -7 / 2.0 gives -3.
		/// </summary>
		protected static int DivideToInt( int vol, double div )
		{
			return (int)(vol / div);
		}
		
		protected static int MultiplyToInt( int p, double vol )
		{
			return (int)(p * vol);
		}
	}
}
