/*
 * Describes a tradable item by name, numeric code, owning Group and cache, and derives flags, a
 * tick-size rule and a display format from ranges of the code. Subclasses supply CreateIndicator.
 * The levels array holds TimeSlot adjustments, which big multiplies together over a time range.
 */
namespace App.Data
{
	using System;

	internal abstract partial class Instrument
	{
		protected string name;
		protected int code;
		protected string codeText;
		protected Group exchange;
		private int multiplier = 1;

		protected int sortRank;
		protected TimeSlot[] levels;

		protected InstrumentCache cache;
		public Instrument( string b, int c, Group d, InstrumentCache mb )
		{
			name = b;
			code = c;
			codeText = "";
			exchange = d;
			cache = mb;
		}

		public abstract IndicatorBase CreateIndicator();

		public string Name
		{
			get { return name; }
		}

		public int Code
		{
			get { return code; }
		}

		public InstrumentCache Cache
		{
			get { return cache; }
		}

		///
		///	4ケタの種別を返す
		///
		public string CodeText
		{
			get {
				// An empty string marks "not yet formatted"; the code is then padded to at least
				// four digits once and cached, so 7 becomes "0007".
				if ( codeText.Length == 0 ) {
					codeText = String.Format("{0:D4}", code);
				}
				return codeText;
			}
		}

		public TimeSlot[] Levels
		{
			get { return levels; }
			set { levels = value; }
		}

		///
		///	指定された市場を返す。
		///
		public Group Exchange
		{
			get { return exchange; }
		}


		public int Multiplier
		{
			get { return multiplier; }
			set { multiplier = value; }
		}

		public bool IsStandard
		{
			get { return  code < 1000; }
		}

		public bool IsSpecialRange
		{
			// 351-383
			get{ return 351 <= code && code <= 383; }
		}

		public bool IsPrimaryRange
		{
			// 1-52	
			get{ return 1 <= code && code <= 52; }
		}

		public bool IsSecondaryRange
		{
			// 150-202
			get{ return 150 <= code && code <= 202; }
		}

		public bool IsFutures
		{
			// 51,52
			get{ return code == 51 || code == 52; }
		}

		///
		///	取引可能な種別
		///
		public virtual bool UsesTickSize
		{
			get
			{
				// The tests run in order, so codes of 1000 and up are true before any range is
				// checked. Examples: 22 true, 30 false, 150 false, 160 true, 360 false, 500 true.
				if ( ! IsStandard )
				{
					return true;
				}
				else if ( IsPrimaryRange )
				{
					return code == 51 || code == 52 || 20 <= code && code <= 24;
				}
				else if ( IsSecondaryRange )
				{
					return code != 150 && code != 151;
				}
				else if ( IsSpecialRange )
				{
					return false;
				}
				
				return true;
				
			}
		}

		///
		///	価格に掛ける係数を返す
		///
		public virtual double PriceScale { get { return 1; } }

		///
		/// 表示フォーマットを返す。
		///
		public virtual string PriceFormat
		{
			get
			{
				string fmt;
				// "F0" shows whole numbers and "F2" shows two decimals; for example 51 gives F0,
				// 52 gives F2, 170 gives F2 and 2000 gives F0.
				if ( ! IsStandard )
				{
					fmt = "F0";
				}
				else if ( IsPrimaryRange )
				{
					if ( code==51 )
					{
						fmt = "F0";
					}
					else
					{
						fmt = "F2";
					}
				}
				else if ( IsSecondaryRange || IsSpecialRange )
				{
					fmt = "F2";

				}
				else
				{
					fmt = "F0";

				}

				return fmt;

			}
		}


		///
		///	time より後、upperBound までの調整 (Levels の Slot が時刻、Weight が倍率) を掛け合わせた値
		///
		public double big( int time, int upperBound )
		{
			// Slots (5, 2), (10, 0.5) and (15, 3) with time 5 and upperBound 12 give 0.5, since
			// slot 5 is not after time and slot 15 is past the bound. A null levels gives 1.
			double factor = 1d;
			if ( levels != null )
			{
				foreach ( TimeSlot level in levels )
				{
					if ( time < level.Slot && level.Slot <= upperBound )
					{
						factor *= level.Weight;
					}
				}
			}
			return factor;
		}

		public int SortRank 
		{
			get { return sortRank; }
			set { sortRank = value; }
		}
	}
}
