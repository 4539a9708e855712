using System;
using System.Collections.Generic;
using App.Data;
using App.Evaluation;
using App.Filters;
using App.Core;

namespace App.Charts
{
	/// <summary>
	/// 盤面全体で共有するもの: 組込み関数 (BoardContext)、列と計算式 (IndicatorSet)、
	/// 銘柄と足データ (StockBook)、立会時間 (BoardReader)。
	/// </summary>
	static partial class AppContext
	{
		public static FormulaRegistry BoardContext = new FormulaRegistry();
		public static ColumnRegistry IndicatorSet = new ColumnRegistry();
		public static InstrumentCache StockBook = new InstrumentCache();
		public static TradingSchedule BoardReader = new MarketSchedule();
		// 計算式の名前[番号] → 番号
		public static Dictionary<string, int> SymbolIndex = new Dictionary<string, int>();

		// 組込みの価格列が 0..ColumnCount-1 を使う
		private static int nextId = IndicatorSet.ColumnCount;

		/// <summary>
		/// 計算式の番号と関数のキャッシュ位置を一つずつ払い出す。
		/// </summary>
		public static int NextId
		{
			get { return nextId++; }
		}

		/// <summary>
		/// これまでに払い出した番号の数 (足ごとの値の配列の大きさ)。
		/// </summary>
		public static int IdCount
		{
			get { return nextId; }
		}

		/// <summary>
		/// 関数を登録し、Functions フォルダの計算式を列として読込む。
		/// </summary>
		public static void Initialize()
		{
			BoardContext.RegisterFunctions();
			LoadFunctions(AppSettings.AppPaths.FunctionsDirectory);
			Refresher.Resize();
		}

		static partial void LoadFunctions(string folder);
	}
}
