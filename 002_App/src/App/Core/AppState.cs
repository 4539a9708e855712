/*
 * Shares process-wide state through writable static fields: last file path and sheet name plus
 * practice, finished, paused and board-running flags; ResetBoard clears only IsBoardRunning.
 */
namespace App.Core
{
    /// <summary>
    /// アプリケーションの状態を保持するクラス
    /// </summary>
    static class AppState
    {
        public static string LastFilePath = "";
        public static string LastSheetName = "";
        public static bool IsPracticeMode = false;
        public static bool IsFinished = false;
        public static bool IsPaused = false;
        /// <summary>ボードで通信または練習を開始したか（ボードを閉じると戻る）</summary>
        public static bool IsBoardRunning = false;

        /// <summary>ボードを閉じたときに、ボードの状態を初期値に戻す</summary>
        public static void ResetBoard()
        {
            IsBoardRunning = false;
        }
    }
}
