namespace App.Data
{
	using System;

	/// <summary>
	/// 足ごとの値キャッシュと、系列ごとの索引表の初期値。計算式の番号と関数のキャッシュ位置は
	/// 同じ番号付け (AppContext.NextId) なので、足を作る前に Resize で大きさを合わせる。
	/// </summary>
	internal static class Refresher
	{
		public static double[] DefaultValues = new double[0];
		public static int DefaultByteCount;
		public static int[] Slots = new int[0];
		public static int[] IndexSeed = new int[0];
		public static int IndexSeedBytes;
		public static int[] ValueSeed = new int[0];
		public static int ValueSeedBytes;

		/// <summary>
		/// Values start as NaN (not computed yet) and indexes as Int32.MaxValue (no range yet).
		/// </summary>
		public static void Resize()
		{
			int count = App.Charts.AppContext.IdCount;
			DefaultValues = new double[count];
			Slots = new int[count];
			IndexSeed = new int[count];
			ValueSeed = new int[count];
			for ( int i = 0; i < count; i++ )
			{
				DefaultValues[i] = double.NaN;
				Slots[i] = i;
				IndexSeed[i] = Int32.MaxValue;
			}
			DefaultByteCount = count * sizeof( double );
			IndexSeedBytes = count * sizeof( int );
			ValueSeedBytes = count * sizeof( int );
		}
	}
}
