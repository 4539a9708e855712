/*
 * Combo box that turns a Return key press into a KeyDown event and reports it as handled, so the
 * form does not process it.
 */
using System.Windows.Forms;

namespace App.Controls
{
	public class ExtendedComboBox : ComboBox
	{
		public ExtendedComboBox()
		{
		}

		// Enter は選択の確定として KeyDown に渡す（フォームのダイアログキー処理に取られないように）
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Return) {
				OnKeyDown(new KeyEventArgs(keyData));
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
