/*
 * A one-field holder whose label is set by the constructor but stays publicly writable.
 */
namespace q
{
	/// <summary>
	/// 計算式の列の出どころ。hViewListColumnLabel は列見出しで、計算式の名前にもなる。
	/// </summary>
	internal class FormulaSource
	{
		public string hViewListColumnLabel;

		public FormulaSource (string label)
		{
			hViewListColumnLabel = label;
		}
	}
}
