/*
 * MainConfig is built as a ChartStyle from the "MainConfig" section and handed back to
 * WriteSection under that same name.
 */
namespace App.Core {
	static partial class SettingsWriter {
		/// <summary>チャートの外観（MainConfig.xml）</summary>
		public static ChartStyle MainConfig;

		static partial void LoadMainConfig() {
			MainConfig = new ChartStyle(ReadSection("MainConfig"), "MainConfig");
		}

		static partial void SaveMainConfig() {
			WriteSection("MainConfig", MainConfig);
		}
	}
}
