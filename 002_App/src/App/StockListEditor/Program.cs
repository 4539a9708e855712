using System;
using System.Windows.Forms;

namespace App.StockListEditor
{
	/// <summary>
	/// The board's start. HotspotMessageFilter sees the board's mouse messages (wheel scrolling,
	/// and the click that shows the ScrollPadForm).
	/// </summary>
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			Application.AddMessageFilter( new HotspotMessageFilter() );
			Application.Run( new MainForm() );
		}
	}
}
