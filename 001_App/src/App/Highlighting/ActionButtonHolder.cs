using System.Windows.Forms;

namespace App.Highlighting {
	////////////////////
	// 検証情報の送信
	////////////////////
	public static class ActionButtonHolder {
		private static Button actionButton = null;

		public static void SetActionButton(Button button) {
			// The button leads to the main form whose lists are written out.
			actionButton = button;
		}

		/// <summary>
		/// 全リストの定義を検証エンジンのライブラリ (Functions フォルダ) へ書き出す。
		/// ボタンの属するメイン画面のリストが対象。
		/// </summary>
		public static void RefreshAll() {
			if (actionButton != null && actionButton.FindForm() is MainForm) ((MainForm)actionButton.FindForm()).WriteFunctionFiles();
		}

		// 四則・道グラフ・売買シグナルの保存後
		public static void Refresh() {
			RefreshAll();
		}

		// カウンタ型パラメータの保存後
		public static void CreateBuildAppScript() {
			RefreshAll();
		}

		// シグナルプログラム（オシレータクラス）の保存後
		public static void SaveEt3Book() {
			RefreshAll();
		}
	}
}
