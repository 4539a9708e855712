namespace App.Core {
	/// <summary>The main window's forms that the board drives.</summary>
	static partial class SplitterHelper {
		/// <summary>The scroll pad shown over the board on a click.</summary>
		public static App.StockListEditor.ScrollPadForm BrowserController;

		/// <summary>The main window, for its practice-mode controls.</summary>
		public static App.StockListEditor.MainForm NavigatorForm {
			get { return MainForm as App.StockListEditor.MainForm; }
		}
	}
}
