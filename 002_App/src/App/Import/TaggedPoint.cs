/*
 * A Size2D reused to hold an hour in Width and a minute in Height, plus a caption and a flag.
 */
namespace App.Import
{
	/// <summary>
	/// TaggedPoint の概要の説明です。
	/// </summary>
	internal class TaggedPoint : Size2D
	{
		public string Tag;
		public bool IsFlagged;

		public TaggedPoint() : base()
		{
		}

		public TaggedPoint(int hour, int minute, string caption, bool isAfter)
		{
			Width  = hour;
			Height  = minute;
			Tag = caption;
			IsFlagged = isAfter;
		}
	}
}
