using System.Windows.Forms;

namespace App.Highlighting {
	////////////////////
	// 検証情報の送信
	////////////////////
	public static class ActionButtonHolder {
		private static Button actionButton = null;

		public static void SetActionButton(Button button) {
			// Only the reference is kept; nothing shown here reads it back.
			actionButton = button;
		}
	}

}
