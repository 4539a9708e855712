/*
 * Shows an auto-completing combo box over a HighlightRichTextBox and inserts the chosen keyword's
 * text at a stored position. Register files each keyword under a display key "keyword
 * (insertText)" in the combo items and in two dictionaries: one holds the text to insert, the
 * other the description shown in a side label. ShowAt records the target and position, then places
 * and focuses the combo. Enter inserts the text and hides the combo, and losing focus hides it and
 * resets it. AttachTo must run first, because ShowAt positions the combo against its parent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace App.Controls {
	///////////////////////////////////
	// 補完文字列入力コンボボックス
	///////////////////////////////////
	public class AutoCompleteBox {
		private ExtendedComboBox comboBox;					// コンボボックス
		private Form ownerForm;				// フォーム(親)
		
		private Label infoLabel;				// 情報表示用ラベル
		/// <summary>
		/// Keyed by the same display strings as the combo items; Register and Unregister change the
		/// items and both dictionaries together.
		/// </summary>
		private Dictionary<String, String> insertTexts = null;		// 文字列送信キーワード
		private Dictionary<String, String> descriptions = null;		// 装飾文章
		
		/// <summary>
		/// Set by ShowAt and cleared by ResetCaller; an insertPosition of -1 means no insertion is
		/// pending.
		/// </summary>
		private HighlightRichTextBox caller = null;			// 呼び出し元オブジェクト
		private int insertPosition = -1;			// 呼び出し元演算子タグ (属性)
		
		public AutoCompleteBox() {
			comboBox = new ExtendedComboBox();
			infoLabel = new Label();
			infoLabel.BackColor = Color.YellowGreen;
			infoLabel.AutoSize = false;
			infoLabel.BorderStyle = BorderStyle.FixedSingle;
			infoLabel.Size = new Size(200, 100);
			
			comboBox.Sorted = true;
			comboBox.FlatStyle = FlatStyle.Popup;
			comboBox.Font = new Font(comboBox.Font.FontFamily, 10f);
			comboBox.Size = new Size(comboBox.Size.Width * 2, comboBox.Size.Height * 10);
			// Typing completes against the display strings, so Text can become a whole key such as
			// "open (open())", which OnComboKeyDown then maps to its insert text.
			comboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			comboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
			insertTexts = new Dictionary<String, String>();
			descriptions = new Dictionary<String, String>();
			comboBox.DropDownStyle = ComboBoxStyle.DropDown;
			comboBox.KeyDown += new KeyEventHandler(OnComboKeyDown);
			comboBox.LostFocus += new EventHandler(OnComboLostFocus);

		}
		
		/// <summary>
		/// 初期化(呼び出し元オブジェクトの消去)
		/// </summary>
		private void ResetCaller() {
			// Gives the caller's IsSuppressed flag back as false before the reference is dropped.
			if (caller != null) caller.IsSuppressed = false;
			comboBox.Text = "";
			caller = null;
			insertPosition = -1;
			infoLabel.Visible = false;
		}

		/// <summary>
		/// キーワードの登録チェック
		/// </summary>
		public bool HasPrefix(string str) {
			// Compares against the display keys, case-sensitively. With "open (open())"
			// registered, "op" gives true and "(open" gives false. An empty argument gives true
			// whenever anything is registered.
			foreach (string s in insertTexts.Keys) {
				if (s.StartsWith(str)) {
					return true;
				}
			}
			return false;
		}

		private void UpdateInfoLabel(object sender, EventArgs e) {
			if (descriptions.ContainsKey(comboBox.Text)) {
				if (!infoLabel.Visible) {
					infoLabel.SuspendLayout();
					infoLabel.Location = new Point(comboBox.Left - 205, comboBox.Top);
					infoLabel.Visible = true;
					infoLabel.BringToFront();
					infoLabel.ResumeLayout();
				}
				infoLabel.Text = descriptions[comboBox.Text];
			} else {
				infoLabel.Text = "unknown";
			}
		}

		/// <summary>
		/// フォーム所属登録
		/// </summary>
		public void AttachTo(Control parent) {
			parent.Controls.Add(infoLabel);
			parent.Controls.Add(comboBox);
			comboBox.Visible = false;
			infoLabel.Visible = false;
			ResetCaller();
		}
		
		/// <summary>
		/// キーワード絞込み
		/// </summary>
		private void FilterItems(string keyword) {
			comboBox.Items.Clear();
			foreach (String s1 in insertTexts.Keys) {
				if (s1.ToLower().StartsWith(keyword)) {
					comboBox.Items.Add(s1);
				}
			}
		}

		/// <summary>
		/// 機能の登録
		/// </summary>
		public void Register(string keyword, string insertText, string description) {
			// E.g. Register("open", "open()", "始値") adds "open (open())". A key already in the
			// items is skipped, so a repeat keeps its first description instead of throwing in the
			// dictionaries.
			String s1 = keyword + " (" + insertText + ")";
			if (comboBox.Items.Contains(s1) == false) {
				comboBox.Items.Add(s1);
				insertTexts.Add(s1, insertText);
				descriptions.Add(s1, description);
			}
		}
		/// <summary>
		/// 解除
		/// </summary>
		public void Unregister(string keyword, string insertText) {
			String s1 = keyword + " (" + insertText + ")";
			if (comboBox.Items.Contains(s1)) {
				comboBox.Items.Remove(s1);
				insertTexts.Remove(s1);
				descriptions.Remove(s1);
			}
		}

		public bool ShowAt(HighlightRichTextBox target, Point p, int position, string text, Keys key) {
			this.caller = target;
			this.insertPosition = position;
			// Keeps the combo inside its parent by pulling it left to end 10 px short of the right
			// edge at the same Y. With a parent 800 wide and a combo 240 wide, p.X 600 gives 840,
			// so X becomes 550.
			if (comboBox.Width + p.X < comboBox.Parent.Width) comboBox.Location = p; else comboBox.Location = new Point(comboBox.Parent.Width - comboBox.Width - 10, p.Y);
			comboBox.Visible = true;
			comboBox.BringToFront();
			comboBox.Focus();
			return true;
		}

		private void OnComboLostFocus(object sender, EventArgs e) {
			comboBox.Visible = false;
			ResetCaller();
		}

		private void OnComboKeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				if (caller != null && insertPosition > -1) {
					if (comboBox.SelectedItem == null) {
						// With nothing selected, the raw typed text is inserted as is, not a
						// mapped insert text.
						// A typed or auto-completed entry that is a key inserts its mapped text.
						if (comboBox.Text != null) caller.InsertTextAt(insertTexts.ContainsKey(comboBox.Text) ? insertTexts[comboBox.Text] : comboBox.Text, insertPosition);
					} else {
						// A selected item that is not a key inserts nothing, but the box still
						// closes below.
						if (comboBox.SelectedItem != null && insertTexts.ContainsKey(comboBox.SelectedItem.ToString())) {
							caller.InsertTextAt(insertTexts[comboBox.SelectedItem.ToString()], insertPosition);
						}
					}
					// Moving focus to the caller can also raise the combo's LostFocus; the null
					// check in ResetCaller keeps the second reset below harmless.
					caller.Focus();
					comboBox.Visible = false;
					ResetCaller();
				}
			} else if (comboBox.Visible) {
				// KeyDown fires before the key changes Text, so the label shows the text as it was
				// before this keystroke.
				if (descriptions.ContainsKey(comboBox.Text)) {
					if (!infoLabel.Visible) {
						infoLabel.SuspendLayout();
						// The label is 200 wide, so placing it 205 to the left leaves a 5 px gap
						// beside the combo.
						infoLabel.Location = new Point(comboBox.Left - 205, comboBox.Top);
						infoLabel.Visible = true;
						infoLabel.BringToFront();
						infoLabel.ResumeLayout();
					}
					infoLabel.Text = descriptions[comboBox.Text];
				} else {
					// Only the branch above makes the label visible, so an unknown text can update
					// a label that is still hidden.
					infoLabel.Text = "unknown";
				}
			}
		}
		

	}
}
