/*
 * Wraps an ArrayList of indicators with a code, name, position and axis kind; enumeration yields
 * the indicators in the order they were added.
 */
using System.Collections;

namespace App.Filters
{
	/// <summary>
	/// オシレーター欄に出す指標の組。Code で保存され、DisplayName でメニューに出る。
	/// Kind は縦軸の取り方。
	/// </summary>
	internal class IndicatorList : IEnumerable
	{
		private ArrayList items = new ArrayList ();
		public string Code = "";
		public string DisplayName = "";
		public int Position;
		public Tier Kind;

		public static IndicatorList Create ()
		{
			return new IndicatorList ();
		}

		public void Add (Indicator indicator)
		{
			// Duplicates are not checked; Contains uses the ArrayList's Equals-based search.
			items.Add (indicator);
		}

		public bool Contains (Indicator indicator)
		{
			return items.Contains (indicator);
		}

		public IEnumerator GetEnumerator ()
		{
			return items.GetEnumerator ();
		}
	}
}
