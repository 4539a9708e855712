/*
 * Builds the instrument set from WatchList.Items on Refresh, copying names into
 * SettingsWriter.BrandIndex.Stocks, and hands out one IndicatorBase per instrument code. Codes
 * below 153 live in pinnedIndicators and are never evicted; other codes go into indicators, which
 * holds at most capacity entries and evicts them in creation order through usageQueue. Refresh
 * resets every indicator cache before reloading, and loadTime, set by Refresh or RefreshAt, is the
 * time passed to Update for every indicator loaded afterwards. Refresh must run before GetCodeAt,
 * InstrumentCount or GetInstrumentAt, because codeArray and infos stay null until then.
 */
namespace App.Data
{
	using System;
	using System.Collections;

	using App.Core;
	using Modes;

	///
	///	InstrumentCache の概要の説明です。
	///	初期処理で全て読込ます
	///
	internal class InstrumentCache
	{
		///
		///	初期に読み込んだ銘柄のコレクション
		///
		private Hashtable instruments;

		///
		///	種別ごとのデータ
		///
		private Hashtable indicators;

		///
		///	種別ごとのデータ（削除しないもの）
		///	
		private Hashtable pinnedIndicators;

		///
		///	破棄を待つ配列
		///
		private Queue pendingDisposals;

		///
		///	最終読込時刻
		///
		private DateTime loadTime;

		///
		///	総数
		///
		private int totalLoaded;

		///
		///	読込んだ市場数
		///
		private int loadCount;

		private ArrayList codeList;

		///
		///	市場コードを入れた配列
		///
		private int[] codeArray;

		/// <summary>
		/// Scratch lists that Refresh fills, turns into codeArray and infos, and then clears.
		/// </summary>
		private ArrayList codeBuffer;

		///
		///	市場情報を入れた配列
		///
		private InstrumentInfo[] infos;

		private ArrayList instrumentBuffer;

		///
		///	保持するデータの数
		///
		private int capacity;

		///
		///	最大データ数
		///
		private int maxCapacity;

		///
		///	使われた順に種別を入れておいて、capacityを超えたら古いものから削除する
		///
		private Queue usageQueue;
		
		///
		///	序列数
		///
		private int rankCount;
		
		///
		///	コンストラクタ
		///
		public InstrumentCache()
		{
			// capacity bounds the non-pinned indicators; maxCapacity sizes pendingDisposals.
			capacity = 32;
			maxCapacity = 64;
			
			instruments = new Hashtable();
			indicators = new Hashtable( capacity );
			pinnedIndicators = new Hashtable();

			pendingDisposals = new Queue( maxCapacity );

			codeList = new ArrayList();
			
			codeBuffer = new ArrayList();
			
			instrumentBuffer = new ArrayList();
			
			usageQueue = new Queue( capacity );

			rankCount = 1;

			// TrimToSize sets each queue's capacity to its current count, zero here; the queues
			// grow as items are added.
			pendingDisposals.TrimToSize();
			usageQueue.TrimToSize();
		}

		///
		///	最大データ数
		///
		public int CacheCapacity
		{
			get { return maxCapacity; }
		}

		///
		///	読込んだ銘柄数を取得する
		///
		public int LoadedCount
		{
			get { return instruments.Count; }
		}

		///
		///	市場情報の総数を取得する
		///
		public int InstrumentCount
		{
			get { return infos.Length; }
		}

		///
		///	市場総数を取得する
		///
		public int LoadCount
		{
			get { return loadCount; }
		}

		public int CodeCount
		{
			get { return codeList.Count; }
		}

		public int TotalLoaded
		{
			get { return totalLoaded; }
		}


		///
		///	特定の時刻に初期化する
		///
		public void RefreshAt( DateTime time )
		{
			Refresh();
			loadTime = time;
		}

		///
		///	登録されたIDを読み込みます
		///
		public void Refresh()
		{
			//	フィールドを初期化する
			ResetCaches();
			// ResetCaches has already disposed the indicators; clearing instruments drops codes
			// that are no longer in WatchList.Items.
			instruments.Clear();

			int intMarket;	// 市場種別
			InstrumentInfo boardkind;	// 市場情報
			MarketInfo kjm;

			foreach( WatchItem merg in WatchList.Items )
			{
				intMarket = merg.order;	//	市場コードが入る
				boardkind = new InstrumentInfo ( merg.name, merg.order, merg.source, this );

				// Existing Stocks entries are updated in place and new codes are added; no entries
				// are removed here.
				if (SettingsWriter.BrandIndex.Stocks.ContainsKey(intMarket))
				{
					SettingsWriter.BrandIndex.Stocks[intMarket].name = merg.name;
					SettingsWriter.BrandIndex.Stocks[intMarket].market = merg.market;
					SettingsWriter.BrandIndex.Stocks[intMarket].kind = merg.kind;
				}
				else
				{
					kjm = new MarketInfo(merg.name, intMarket, merg.market, merg.kind);
					SettingsWriter.BrandIndex.Stocks.Add( intMarket, kjm );
				}

				// The indexer overwrites, so a repeated order keeps the later instrument in the
				// table, while both still go into the arrays.
				instruments[ intMarket ] = boardkind;

				// 市場数に加算する
				loadCount++;

				codeBuffer.Add( intMarket );
				instrumentBuffer.Add( boardkind );
			}

			

			// The arrays keep WatchList order, so GetCodeAt(i) and GetInstrumentAt(i) refer to the
			// same entry.
			codeArray = ( int[] ) codeBuffer.ToArray( typeof( int ) );
			infos = ( InstrumentInfo[] ) instrumentBuffer.ToArray( typeof( InstrumentInfo ) );

			codeBuffer.Clear();
			instrumentBuffer.Clear();

			
			Refresher.Resize();

			loadTime = System.DateTime.Now;
		}

		///
		///	市場コードを取得する
		///
		public int GetCodeAt( int i )
		{
			// An out-of-range i returns -1 instead of throwing, unlike GetInstrumentAt.
			if ( ( i > -1 ) && ( i < codeArray.Length ) )
			{
				return codeArray[ i ];
			}
			return -1;
		}

		///
		///	市場コード総数を返す
		///
		public int CodeArrayLength {
			get { return codeArray.Length; }
		}

		///
		///	市場情報を返す
		///
		public Instrument GetInstrumentAt( int i )
		{
			return infos[ i ];
		}

		///
		///	銘柄を取得する
		///
		public Instrument FindInstrument( int i )
		{
			return (Instrument)instruments[ i ];
		}

		public Instrument FindNextInstrument( int i)
		{
			// Scans upward to 9999 and then wraps by restarting from 0; the i == 0 check ends the
			// second pass, so an empty table returns null. With codes {5, 20},
			// FindNextInstrument(20) returns code 5.
			for( int index = i+1; index < 10000; index++)
			{
				if( instruments.ContainsKey( index))
				{
					return (Instrument)instruments[ index ];
				}
			}
			if ( i == 0 )
			{
				return null;
			}
			return FindNextInstrument(0);
		}
		
		public Instrument FindPreviousInstrument( int i)
		{
			// Scans down to 1, so code 0 is never returned, and wraps by restarting from 10000.
			// With codes {5, 20}, FindPreviousInstrument(5) returns code 20.
			for( int index = i-1; index > 0; index--)
			{
				if( instruments.ContainsKey( index))
				{
					return (Instrument)instruments[ index ];
				}
			}
			if ( i == 10000 )
			{
				return null;
			}
			return FindPreviousInstrument(10000);
		}
		
		public ArrayList Codes
		{
			get { return codeList; }
		}

		///
		///	銘柄のリストを返す
		///
		public IDictionaryEnumerator GetInstrumentEnumerator()
		{
			return instruments.GetEnumerator();
		}
		
		///
		///	銘柄のデータを取得する
		///
		public IndicatorBase GetIndicator( Instrument b )
		{
			IndicatorBase boardData;

			int kind = b.Code;
			// Codes below 153 are pinned: they are cached outside usageQueue and never evicted.
			if ( b.Code < 153 )
			{
				if ( pinnedIndicators.ContainsKey( kind ) )
				{
					boardData = (IndicatorBase)(pinnedIndicators[ kind ]);
					if( boardData.IsDisposed)
					{
						// A disposed entry is reloaded in place through Update, so the same object
						// stays under its code.
						boardData.Update( b, loadTime );
						pinnedIndicators[ kind ] = boardData;
					}
				}
				else
				{
					boardData = new ScheduleBuilder();
					boardData.Update( b, loadTime );
					pinnedIndicators[ kind ] =  boardData;
				}

				return (IndicatorBase)(pinnedIndicators[ kind ]);
			}

			if ( indicators.ContainsKey( kind ) )
			{
				boardData = (IndicatorBase)(indicators[ kind ]);
				if( boardData.IsDisposed)
				{
					boardData.Update( b, loadTime );
					indicators[ kind ] = boardData;
				}
			}
			else
			{
				boardData = new ScheduleBuilder();
				boardData.Update( b, loadTime );
				indicators[ kind ] =  boardData;

				// The queue is filled only when an indicator is created, not on each access, so
				// eviction follows creation order. With capacity 32, creating the 33rd code
				// removes the first one.
				if( usageQueue.Count >= capacity )
				{
					indicators.Remove( (int)usageQueue.Dequeue() );
				}
				usageQueue.Enqueue( kind );
			}

			return (IndicatorBase)(indicators[ kind ]);			
		}

		///
		///	indicators に含まれるならtrue
		///
		public bool HasRecentIndicator( Instrument b )
		{
			// Only non-pinned codes are tracked here, so codes below 153 always give false.
			return indicators.Contains( b.Code );
		}

		///
		///	indicatorsを適正化する
		///
		private void CompactIndicators()
		{
			//	配列をリストに変換
			ArrayList list = new ArrayList( indicators.Keys );
			
			//	リストをソート
			list.Sort( new RankComparer() );

			Hashtable refilledBip = new Hashtable();

			for( int i = ( list.Count / 2 ); i < list.Count; i++ )
			{
				Instrument b = (Instrument) list[ i ];

				//	順番を覚えさせる
				b.SortRank = i;

				refilledBip[ b ] = indicators[ b ];
			}
			
			//	配列の大きさを得る
			rankCount = list.Count;

			indicators = refilledBip;
		}

		//
		//	使い終わったときのリリース
		//
		public void ResetCaches()
		{
			//	データを削除する
			if ( indicators != null )
			{
				// Every indicator in both tables and the pending queue is disposed, and new empty
				// collections then replace them, so no earlier reference is reused.
				foreach( IndicatorBase deleteBoard in indicators.Values )
				{
					deleteBoard.Dispose();
				}
				indicators = null;
			}
			if ( pinnedIndicators != null )
			{
				foreach( IndicatorBase deleteBoard in pinnedIndicators.Values )
				{
					deleteBoard.Dispose();
				}
				pinnedIndicators = null;
			}
			
			if ( pendingDisposals != null )
			{
				foreach( IndicatorBase deleteBoard in pendingDisposals )
				{
					deleteBoard.Dispose();
				}
				pendingDisposals = null;
			}
			usageQueue = null;
			GC.Collect();
			
			indicators = new Hashtable( capacity );
			pinnedIndicators = new Hashtable( );
			pendingDisposals = new Queue( maxCapacity );
			usageQueue = new Queue( maxCapacity );
			pendingDisposals.TrimToSize();
			usageQueue.TrimToSize();
			rankCount = 1;

		}

		#region ソート用

		private class RankComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Subtraction orders instruments by ascending SortRank.
				return (((Instrument)x).SortRank - ((Instrument)y).SortRank);
			}
		}
		#endregion
	}

}
