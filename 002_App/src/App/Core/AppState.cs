namespace App.Core
{
    /// <summary>
    /// アプリケーションの状態を保持するクラス
    /// </summary>
    static class AppState
    {
        /// <summary>
        /// Process-wide mutable state, shared by every reader without synchronisation.
        /// </summary>
        public static string LastFilePath = "";
        public static string LastSheetName = "";
        public static bool IsPracticeMode = false;
        public static bool IsFinished = false;
        public static bool IsPaused = false;
    }
}
