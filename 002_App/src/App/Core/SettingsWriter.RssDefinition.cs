namespace App.Core {
	static partial class SettingsWriter {
		/// <summary>板が DDE で受ける項目名と、その番号（市場ログ .esb に記録する番号）</summary>
		public static App.Import.RssItemTable RssDefinition = new App.Import.RssItemTable();
	}
}
