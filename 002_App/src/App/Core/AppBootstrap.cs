namespace s {
	/// <summary>Start-up values that the board reads once the main window is up.</summary>
	static class AppBootstrap {
		/// <summary>
		/// The second part of the DDE service name, after Constants.LetterCodes (MarketDataClient).
		/// Set by LoadAppSettings from appSettings "DdeServiceSuffix"; empty when that is not set.
		/// </summary>
		public static string ServiceSuffix = "";

		/// <summary>Reads the start-up values from the program's .config.</summary>
		public static void LoadAppSettings() {
			ServiceSuffix = System.Configuration.ConfigurationSettings.AppSettings["DdeServiceSuffix"] ?? "";
		}
	}
}
