/*
 * Routes messages to a message box, to the status label bound by the main form, or to both the
 * label and an error log. SetStatus and LogError need BindStatusLabel first; until then the label
 * is null and they throw.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace App.Highlighting {
	///////////////////////////////////
	// メッセージ出力クラス
	///////////////////////////////////
	public static class StatusReporter {
		static private Label statusLabel = null;
		public static void ShowMessage(String message) {
			MessageBox.Show(message);
		}
		public static void SetStatus(String message) {
			statusLabel.Text = message;
		}
		public static void BindStatusLabel(Label label) {
			statusLabel = label;
		}
		public static void LogError(String message) {
			statusLabel.Text = message;
			// The log sits in the current directory; Append creates it when missing and adds one
			// line per call, using code page 932.
			using (FileStream fs2 = new FileStream(Path.Combine(Directory.GetCurrentDirectory(), "eserr.txt"),
				FileMode.Append,
				FileAccess.Write))
			using (StreamWriter sw2 = new StreamWriter(fs2, System.Text.Encoding.GetEncoding(932))) {
				sw2.WriteLine(message);	// 追加書込み
			}
		}
	}
}
