namespace App.Data
{
	/// <summary>
	/// 移動合計の一件分。Time は時刻 (ticks)、Value は加えた値。
	/// </summary>
	internal class RollingSample
	{
		public long Time;
		public double Value;

		public RollingSample( long time, double value )
		{
			Time = time;
			Value = value;
		}
	}
}
