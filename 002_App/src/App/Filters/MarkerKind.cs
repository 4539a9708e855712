using System.Drawing;

namespace App.Filters
{
	/// <summary>
	/// 指標の描き方。Kind が 0 なら描かない。epq は点か線か、eps は線の種類、epr は色。
	/// </summary>
	internal class MarkerKind
	{
		public int Kind;
		public Priority epq;
		public App.Charting.LineStyle eps;
		public Color epr;

		public MarkerKind (int kind, Priority shape, App.Charting.LineStyle line, Color color)
		{
			Kind = kind;
			epq = shape;
			eps = line;
			epr = color;
		}
	}
}
