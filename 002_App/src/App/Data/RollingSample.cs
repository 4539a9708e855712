namespace App.Data
{
	/// <summary>
	/// 移動合計の一件分。dvi は時刻 (ticks)、dvj は加えた値。
	/// </summary>
	internal class RollingSample
	{
		public long dvi;
		public double dvj;

		public RollingSample( long time, double value )
		{
			dvi = time;
			dvj = value;
		}
	}
}
