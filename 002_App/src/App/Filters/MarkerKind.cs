using System.Drawing;

namespace App.Filters
{
	/// <summary>
	/// 指標の描き方。Kind が 0 なら描かない。Shape は点か線か、Line は線の種類、Color は色。
	/// </summary>
	internal class MarkerKind
	{
		public int Kind;
		public Priority Shape;
		public App.Charting.LineStyle Line;
		public Color Color;

		public MarkerKind (int kind, Priority shape, App.Charting.LineStyle line, Color color)
		{
			Kind = kind;
			Shape = shape;
			Line = line;
			Color = color;
		}
	}
}
