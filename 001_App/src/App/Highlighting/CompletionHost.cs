/*
 * Holds the one AutoCompleteBox that the main form attaches to itself and fills with keywords.
 */
using App.Controls;

namespace App.Highlighting {
	///////////////////////////////////
	// 補完入力の共有インスタンス
	///////////////////////////////////
	public static class CompletionHost {
		public static AutoCompleteBox Completion {
			get { return completion; }
		}
		private static AutoCompleteBox completion = new AutoCompleteBox();
	}
}
