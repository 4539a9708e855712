namespace App.Data
{
	using System;

	/// <summary>
	/// 足データが足りない・読めないときの例外。計算式の評価では NaN として扱われる。
	/// </summary>
	internal class DataException : Exception
	{
		public DataException( string message ) : base( message )
		{
		}
	}
}
