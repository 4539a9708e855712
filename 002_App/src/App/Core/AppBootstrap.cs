namespace s {
	/// <summary>Start-up values that the board reads once the main window is up.</summary>
	static class AppBootstrap {
		/// <summary>
		/// The second part of the DDE service name, after Constants.LetterCodes (MarketDataClient).
		/// Set by cfd from appSettings "DdeServiceSuffix"; empty when that is not set.
		/// </summary>
		public static string cea = "";

		/// <summary>Reads the start-up values from the program's .config.</summary>
		public static void cfd() {
			cea = System.Configuration.ConfigurationSettings.AppSettings["DdeServiceSuffix"] ?? "";
		}
	}
}
