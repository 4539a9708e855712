namespace App.Data
{
	/// <summary>
	/// 板（App/Import の QuoteSheet）がセルの並びを決めるときに使う銘柄の種類。
	/// </summary>
	internal abstract partial class Instrument
	{
		/// <summary>
		/// 前後場ごとに値を持つ銘柄（4 ケタ未満の指数・先物）。板に気配のブロックを置かず、
		/// 足は現在値の変化で進める。
		/// </summary>
		public bool is_session_mode
		{
			get { return IsStandard; }
		}

		/// <summary>前場・後場の値（前場高値・後場高値など）を別のキーで受け、気配も持つ銘柄（先物）</summary>
		public bool is_split_session
		{
			get { return IsFutures; }
		}
	}
}
