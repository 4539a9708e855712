/*
 * Provides an editor panel for items, a store that persists them and a snapshot type that carries
 * their state. Each item has a name, an expression, a description, flag and mode checkboxes, two
 * numeric values, a parameter choice and 19 expression boxes. The editor finds its controls by
 * type and Tag in its constructor. The store reads every .etd file in the category folder when it
 * is created and registers each one, and LoadItem pushes a snapshot back into the editor's
 * controls. Change detection compares ItemSnapshot.Serialized with the Remark string, which is
 * captured at construction and on update. SaveItem registers an item and then writes it in the
 * same line layout that the store constructor reads.
 */
namespace App.Items {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using App.Controls;
	using App.Highlighting;
	using DependencyTracking;
	using App.Settings;

	/// <summary>
	/// ユーザーデータベース画面クラス
	/// </summary>
	public partial class ItemEditorForm : ParameterPanelBase {
		/// <summary>
		/// Flag checkboxes with Tag 1 and 2, worth 1 and 2 in FlagBits, so both checked reads as 3.
		/// </summary>
		protected CheckBox FlagBitOne = null;
		protected CheckBox FlagBitTwo = null;
		/// <summary>
		/// Mode checkboxes with Tags 3 to 5. HandleModeChecked keeps at most one of them checked,
		/// and ModeIndex reads them as 0, 1 or 2.
		/// </summary>
		protected CheckBox ModeNone = null;
		protected CheckBox ModeFirst = null;
		protected CheckBox ModeSecond = null;
		/// <summary>
		/// Level checkboxes with Tags 6 to 8, worth 1, 2 and 4 in LevelBits. The first two also
		/// enable or disable pairs of expression boxes.
		/// </summary>
		protected CheckBox LevelBitOne = null;
		protected CheckBox LevelBitTwo = null;
		protected CheckBox LevelBitFour = null;
		/// <summary>
		/// Numeric boxes with Tag "4" and "5". ValidateNumericText checks them on Leave, and
		/// FirstValue2 and SecondValue2 read them.
		/// </summary>
		protected TextBox FirstValueBox = null;
		protected TextBox SecondValueBox = null;
		/// <summary>
		/// ListBox tagged "p". Its selection enables or disables expression boxes 11 and 15.
		/// </summary>
		protected ListBox ParamList = null;
		/// <summary>
		/// Indexed by Tag. Index 0 is the box placed directly in the group, and the others come
		/// from the tab pages, where a box and its label share the same number.
		/// </summary>
		protected HighlightRichTextBox[] ExprBoxes = new HighlightRichTextBox[19];
		protected Label[] ExprLabels = new Label[19];
		/// <summary>
		/// For each box, the flag bits recorded at its last modified Leave and the bits recorded
		/// before that. ParseFlagTokens uses both to adjust flagCounts.
		/// </summary>
		private int[] exprFlags = new int[19];
		private int[] prevExprFlags = new int[19];
		/// <summary>
		/// Number of expression boxes whose recorded flags currently have bit 0, bit 1 or bit 2
		/// set.
		/// </summary>
		private int[] flagCounts = new int[3];
		private ItemStore store = null;
		/// <summary>
		/// Original size and position of each tab box, saved in the constructor. HandleBoxLostFocus
		/// uses them to undo the enlargement made by HandleBoxGotFocus.
		/// </summary>
		private Size[] boxSizes = new Size[19];
		private Point[] boxLocations = new Point[19];
		private Point expandedLocation = new Point(26, 3);

		//----------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="g">画面オブジェクト</param>
		/// <param name="s">エディタ名</param>
		public ItemEditorForm(GroupBox g, DragListView f, string s) : base(g, s)
		{
			// The store reads and registers every saved item of this category before any of the
			// controls below are wired.
			this.store = new ItemStore(f, s, this);
			// A control whose type or Tag matches none of the cases below stays unwired.
			foreach (Control c in g.Controls) {
				if (c is HighlightRichTextBox) {
					ExprBoxes[0] = (HighlightRichTextBox)c;
					this.ExprBoxes[0].Font = new Font("ＭＳ ゴシック", 11.25f);
					this.ExprBoxes[0].ImeMode = ImeMode.Disable;
					this.ExprBoxes[0].Leave += new System.EventHandler(ParseFlagTokens);
					continue;
				}
				if (c is CheckBox) {
					// チェックボックスのとき
					int i = Convert.ToInt32(c.Tag);
					if (i == 1) {
						FlagBitOne = (CheckBox)c;
					} else if (i == 2) {
						FlagBitTwo = (CheckBox)c;
					} else if (i == 3) {
						ModeNone = (CheckBox)c;
						this.ModeNone.CheckedChanged += new System.EventHandler(HandleModeChecked);
					} else if (i == 4) {
						ModeFirst = (CheckBox)c;
						this.ModeFirst.CheckedChanged += new System.EventHandler(HandleModeChecked);
					} else if (i == 5) {
						ModeSecond = (CheckBox)c;
						this.ModeSecond.CheckedChanged += new System.EventHandler(HandleModeChecked);
					} else if (i == 6) {
						LevelBitOne = (CheckBox)c;
						this.LevelBitOne.CheckedChanged += new System.EventHandler(HandleLevelOneChanged);
					} else if (i == 7) {
						LevelBitTwo = (CheckBox)c;
						this.LevelBitTwo.CheckedChanged += new System.EventHandler(HandleLevelTwoChanged);
					} else if (i == 8) {
						LevelBitFour = (CheckBox)c;
					}
					continue;
				}
				if (c is TextBox) {
					TextBox tb = (TextBox)c;
					if (c.Tag.ToString().Equals("4")) {
						this.FirstValueBox = tb;
						this.FirstValueBox.ImeMode = ImeMode.Disable;
						tb.Leave += new System.EventHandler(this.ValidateNumericText);
					} else if (c.Tag.ToString().Equals("5")) {
						this.SecondValueBox = tb;
						this.SecondValueBox.ImeMode = ImeMode.Disable;
						tb.Leave += new System.EventHandler(this.ValidateNumericText);
					}
					continue;
				}
				if (c is ListBox) {
					if (c.Tag != null && c.Tag.ToString().Equals("p")) {
						this.ParamList = (ListBox)c;
						this.ParamList.SelectedIndexChanged += new System.EventHandler(HandleParamSelectionChanged);
					}
					continue;
				}
				// Only the first four pages are scanned. Each child's Tag is its index into
				// ExprBoxes and ExprLabels.
				if (c is TabControl) {
					TabControl tabc = (TabControl)c;
					for (int i = 0; i < 4; ++i) {
						TabPage tp = (TabPage)tabc.GetControl(i);
						foreach (Control _c in tp.Controls) {
							int j = Convert.ToInt32(_c.Tag);
							if (_c is HighlightRichTextBox) {
								HighlightRichTextBox _t = (HighlightRichTextBox)_c;
								_t.Font = new Font("ＭＳ ゴシック", 11.25f);
								_t.ImeMode = ImeMode.Disable;
								_t.Leave += new System.EventHandler(ParseFlagTokens);
								ExprBoxes[j] = _t;
								this.ExprBoxes[j].LostFocus += new System.EventHandler(HandleBoxLostFocus);
								this.ExprBoxes[j].GotFocus += new System.EventHandler(HandleBoxGotFocus);
								// Saved once here, so later resizing on focus can always be
								// undone.
								this.boxLocations[j] = _t.Location;
								this.boxSizes[j] = _t.Size;
							} else if (_c is Label) {
								ExprLabels[j] = (Label)_c;
								this.ExprLabels[j].Click += new System.EventHandler(HandleLabelClick);
							}
						}
					}
				}
			}
			// These boxes start disabled. The parameter list enables 11 and 15, LevelBitOne
			// enables 13 and 17, and LevelBitTwo enables 14 and 18.
			ExprBoxes[11].Enabled = false;
			ExprBoxes[13].Enabled = false;
			ExprBoxes[14].Enabled = false;
			ExprBoxes[15].Enabled = false;
			ExprBoxes[17].Enabled = false;
			ExprBoxes[18].Enabled = false;
			this.AssignTabOrder(ChoiceList.TabIndex);
			// Baseline for change detection. Validate and OnValueChanged compare a fresh
			// snapshot's Serialized string with Remark.
			this.Remark = new ItemSnapshot(this).Serialized;
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータ式入力ボックスのフォーカス喪失処理
		/// </summary>
		/// <param name="e">イベントオブジェクト</param>
		protected void HandleBoxLostFocus(object e, EventArgs s)
		{
			Control c = (Control)e;
			// A suppressed box keeps its enlarged layout. Otherwise highlighting is paused while
			// the box moves back to its saved place and size, and its label returns to regular
			// weight.
			if (((HighlightRichTextBox)c).IsSuppressed) return;
			((HighlightRichTextBox)c).SuspendHighlighting();
			int i = Convert.ToInt32(c.Tag);
			c.Location = this.boxLocations[i];
			c.Size = this.boxSizes[i];
			this.ExprLabels[i].Font = new Font(this.ExprLabels[i].Font, FontStyle.Regular);
			((HighlightRichTextBox)c).ResumeHighlighting();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータ式入力ボックスへのフォーカス設定
		/// </summary>
		/// <param name="e">イベントオブジェクト</param>
		protected void HandleBoxGotFocus(object e, EventArgs s)
		{
			Control c = (Control)e;
			int i = Convert.ToInt32(c.Tag);
			((HighlightRichTextBox)c).SuspendHighlighting();
			// The box keeps its width, takes the parent's height less 25 pixels, and is brought to
			// the front so it covers the other boxes. Its label turns bold.
			c.Location = this.expandedLocation;
			c.Size = new Size(c.Size.Width, c.Parent.Size.Height - 25);
			c.BringToFront();
			this.ExprLabels[i].Font = new Font(this.ExprLabels[i].Font, FontStyle.Bold);
			((HighlightRichTextBox)c).ResumeHighlighting();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータ式ラベルクリックイベント処理
		/// </summary>
		/// <param name="e">イベントオブジェクト</param>
		protected void HandleLabelClick(object e, EventArgs s)
		{
			Control c = (Control)e;
			// A label's Tag equals its box's index, so a click focuses that box and in turn runs
			// HandleBoxGotFocus.
			int i = Convert.ToInt32(c.Tag);
			ExprBoxes[i].Focus();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// ターゲットフラグのセット(取得)
		/// </summary>
		public int FlagBits {
			get {
				int i = 0;
				if (FlagBitOne.Checked) i += 1;
				if (FlagBitTwo.Checked) i += 2;
				return i;
			}
			set {
				bool f = false;
				bool f2 = false;
				// Only bits 0 and 1 are read. For example, 6 checks FlagBitTwo alone.
				if (((value >>	0) & 1) == 1) f  = true;
				if (((value >>	1) & 1) == 1) f2 = true;
				FlagBitOne.Checked = f;
				FlagBitTwo.Checked = f2;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 配置情報のセット(取得)
		/// </summary>
		public int ModeIndex {
			get {
				// If more than one is checked, ModeSecond wins, then ModeFirst.
				if (ModeSecond.Checked) return 2;
				else if (ModeFirst.Checked) return 1;
				else return 0;
			}
			set {
				bool f = false;
				bool f2 = false;
				bool f3 = false;
				// Any value other than 1 or 2, negatives included, selects ModeNone. Each Checked
				// change fires HandleModeChecked.
				if (value == 2) f = true;
				else if (value == 1) f2 = true;
				else f3 = true;
				ModeSecond.Checked = f;
				ModeFirst.Checked = f2;
				ModeNone.Checked = f3;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 表示フラグのセット(取得)
		/// </summary>
		public int LevelBits {
			get {
				int i = 0;
				// For example, One and Four checked gives 1 + 4 = 5.
				if (LevelBitOne.Checked) i += 1;
				if (LevelBitTwo.Checked) i += 2;
				if (LevelBitFour.Checked) i += 4;
				return i;
			}
			set {
				bool f = false;
				bool f2 = false;
				bool f3 = false;
				// Setting 5 checks One and Four and clears Two. The CheckedChanged handlers then
				// enable 13 and 17 and disable 14 and 18 wherever the state changed.
				if (((value >>	 0) & 1) == 1) f  = true;
				if (((value >>	 1) & 1) == 1) f2 = true;
				if (((value >>	 2) & 1) == 1) f3 = true;
				LevelBitOne.Checked = f;
				LevelBitTwo.Checked = f2;
				LevelBitFour.Checked = f3;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータタイプのセット(取得)
		/// </summary>
		public int SelectedParam {
			get {
				// Returns -1 when nothing is selected.
				return ParamList.SelectedIndex;
			}
			set {
				ParamList.SelectedIndex = value;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 表示フラグオフに設定する値のセット(取得)
		/// </summary>
		public int FirstValue2 {
			get {
				// An empty box reads as 0. Any other text goes through Convert.ToInt32, so it must
				// hold an integer, which ValidateNumericText checks on Leave.
				if (FirstValueBox.Text.Length > 0) return Convert.ToInt32(FirstValueBox.Text);
				else return 0;
			}
			set {
				FirstValueBox.Text = value.ToString();
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 表示フラグオン再に設定する値のセット(取得)
		/// </summary>
		public int SecondValue2 {
			get {
				if (SecondValueBox.Text.Length > 0) return Convert.ToInt32(SecondValueBox.Text);
				else return 0;
			}
			set {
				SecondValueBox.Text = value.ToString();
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータ式のセット(取得)
		/// </summary>
		/// <param name="index">式番号</param>
		public string this[int index] {
			get {
				return this.ExprBoxes[index].Text;
			}
			set {
				// Text and highlighting change only when the value differs, so loading an
				// unchanged item skips the re-highlight.
				if (!string.Equals(this.ExprBoxes[index].Text, value)) {
					this.ExprBoxes[index].Text = value;
					this.ExprBoxes[index].ApplyHighlighting(StyleRegistry.SyntaxHighlighter);
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 表示フラグオン/オフに設定する番号テキストボックスのイベントハンドラー
		/// </summary>
		/// <param name="c">イベントオブジェクト</param>
		protected void ValidateNumericText(object c, EventArgs d)
		{
			string s = ((TextBox)c).Text;
			int n;
			// int.TryParse with the sign check lets only whole numbers from 0 up to the int
			// maximum pass; an empty box is turned into "0".
			if (!int.TryParse(s, out n) || n < 0) {
				// A non-empty invalid entry keeps its text, shows a message, and takes focus back
				// with the text selected. The return skips the trim below.
				if (s.Length < 1) {
					((TextBox)c).Text = "0";
				} else {
					MessageBox.Show("0以上の整数を入力してください。");
					((TextBox)c).Focus();
					((TextBox)c).SelectAll();
					return;
				}
			}
			((TextBox)c).Text = ((TextBox)c).Text.Trim();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 配置情報チェックボタンのイベントハンドラー
		/// </summary>
		/// <param name="c">イベントオブジェクト</param>
		protected void HandleModeChecked(object c, EventArgs d)
		{
			CheckBox cb = (CheckBox)c;
			// Only a check acts, and it clears the other two. Unchecking leaves all three clear,
			// which ModeIndex reads as 0. The boxes it clears re-enter this handler, but do
			// nothing because they are unchecked.
			if (cb.Checked) {
				if (cb.Equals(ModeNone)) {
					ModeFirst.Checked = false;
					ModeSecond.Checked = false;
				} else if (cb.Equals(ModeFirst)) {
					ModeNone.Checked = false;
					ModeSecond.Checked = false;
				} else {
					ModeFirst.Checked = false;
					ModeNone.Checked = false;
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータタイプ選択のイベントハンドラー
		/// </summary>
		/// <param name="c">イベントオブジェクト</param>
		protected void HandleParamSelectionChanged(object c, EventArgs d)
		{
			// Index 0 and -1 (no selection) both disable boxes 11 and 15.
			if (ParamList.SelectedIndex > 0) {
				this.ExprBoxes[11].Enabled = true;
				this.ExprBoxes[15].Enabled = true;
			} else {
				this.ExprBoxes[11].Enabled = false;
				this.ExprBoxes[15].Enabled = false;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 表示フラグオン再に設定チェックボタンのイベントハンドラー
		/// </summary>
		/// <param name="c">イベントオブジェクト</param>
		protected void HandleLevelOneChanged(object c, EventArgs d)
		{
			// Boxes 13 and 17 follow LevelBitOne.
			this.ExprBoxes[13].Enabled = LevelBitOne.Checked;
			this.ExprBoxes[17].Enabled = LevelBitOne.Checked;
		}

		protected void HandleLevelTwoChanged(object c, EventArgs d)
		{
			// Boxes 14 and 18 follow LevelBitTwo.
			if (LevelBitTwo.Checked) {
				this.ExprBoxes[14].Enabled = true;
				this.ExprBoxes[18].Enabled = true;
			} else {
				this.ExprBoxes[14].Enabled = false;
				this.ExprBoxes[18].Enabled = false;
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// パラメータ式のフォーカス喪失イベントハンドラー
		/// </summary>
		/// <param name="o">コントロールオブジェクト</param>
		protected override void ParseFlagTokens(object o, EventArgs d)
		{
			// The base handler runs first, and the Flags value it leaves is taken as this box's
			// bits.
			base.ParseFlagTokens(o, d);
			// An unmodified box leaves the counts unchanged.
			if (!((HighlightRichTextBox)o).Modified) return;
			int i = Convert.ToInt32(((HighlightRichTextBox)o).Tag);
			// Example: box 3 had 0 and now has 1, so flagCounts[0] rises by 1 - 0 = 1.
			this.prevExprFlags[i] = this.exprFlags[i];
			this.exprFlags[i] = this.Flags;
			this.flagCounts[0] += ((this.Flags >> 0) & 1) - ((this.prevExprFlags[i] >> 0) & 1);
			this.flagCounts[1] += ((this.Flags >> 1) & 1) - ((this.prevExprFlags[i] >> 1) & 1);
			this.flagCounts[2] += ((this.Flags >> 2) & 1) - ((this.prevExprFlags[i] >> 2) & 1);
			// A bit stays set while any box still has it. With two boxes holding bit 0, clearing
			// one leaves a count of 1, so bit 0 stays on.
			int f0 = flagCounts[0] > 0 ? 1 : 0;
			int f1 = flagCounts[1] > 0 ? 1 : 0;
			int f2 = flagCounts[2] > 0 ? 1 : 0;
			this.Flags = f0 + (f1 << 1) + (f2 << 2);
			this.RefreshVisibility();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 登録チェック
		/// </summary>
		public override bool Validate()
		{
			// Returns true only when the editor differs from Remark and the user answers Yes. The
			// item is then saved with mode 1 and not reloaded into the editor. No change, or No,
			// returns false.
			ItemSnapshot n = new ItemSnapshot(this);
			string s = n.Serialized;
			if (!string.Equals(this.Remark, s)) {
				if (DialogResult.Yes == MessageBox.Show("現在編集中のアイテムは変更されています。保存しますか？", "確認", MessageBoxButtons.YesNo,MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) {
					this.store.SaveItem(n, 1, false);
					return true;
				}
			}
			return false;
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 「更新」ボタンクリックイベント処理
		/// </summary>
		public override void OnValueChanged(object sender, EventArgs e)
		{
			// The three text values are required. The message names four fields.
			if (this.FirstValue.Length == 0 || this.SecondValue.Length == 0 || this.Description.Length == 0) {
				MessageBox.Show("必須入力項目が入力されていません。\n[名前,表示名,説明,計算式]のどれか");
			} else {
				ItemSnapshot n = new ItemSnapshot(this);
				string s = n.Serialized;
				// Remark is updated before saving, so the saved state becomes the new baseline.
				// Mode 1 skips the rename-on-clash step in SaveItem.
				if (!string.Equals(this.Remark, n.Serialized)) {
					this.Remark = s;
					this.store.SaveItem(n, 1, true);
				} else {
					MessageBox.Show("各項目が変更されていません");
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 「新規」ボタンクリックイベント処理
		/// </summary>
		public override void OnCommitted(object sender, EventArgs e)
		{
			if (this.FirstValue.Length == 0 || this.SecondValue.Length == 0 || this.Description.Length == 0) {
				MessageBox.Show("必須入力項目が入力されていません。\n[名前,表示名,説明,計算式]のどれか");
			} else {
				ItemSnapshot n = new ItemSnapshot(this);
				// Mode 2 makes SaveItem pick a new "_Copy" name when the name is already listed.
				this.store.SaveItem(n, 2, true);
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 「削除」ボタンクリックイベント処理
		/// </summary>
		public override void OnCancelled(object sender, EventArgs e)
		{
			ItemSnapshot n = new ItemSnapshot(this);
			// Position is taken by name key before archiving, so the neighbour can be selected
			// afterwards.
			int i = store.ListControl.Items.IndexOfKey(this.FirstValue);
			this.store.ArchiveItem(n);
			// Example: with three items, deleting index 2 leaves a count of 2, so i becomes 1. An
			// empty list gives -1, and nothing is selected.
			if (i > this.store.ListControl.Items.Count - 1) i = this.store.ListControl.Items.Count - 1;
			if (i > -1) this.store.ListControl.Items[i].Selected = true;
		}
	}

	//******************************************************************
	/// <summary>
	/// ユーザーデータベースツリークラス
	/// </summary>
	public class ItemStore : ItemListController {
		private ItemEditorForm editor = null;
		public ItemStore(DragListView t, string e, ItemEditorForm a) : base(t, e, a)
		{
			// Kept so LoadItem can push snapshots into the editor.
			this.editor = a;
			string s = Category;
			string path = AppConstants.PathSettings.EsDataFolder + "/" + s;
			string[] param = System.IO.Directory.GetFiles(path, "*.etd");
			// Sorted so items are registered in file-name order.
			Array.Sort(param);
			foreach (string file in param) {
				// The StreamReader's using block also disposes this stream.
				System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				using (System.IO.StreamReader sr = new System.IO.StreamReader(fs)) {
					ItemSnapshot p = new ItemSnapshot();
					// Header layout: mode, name, expression and description, then eight integer
					// lines in the same order SaveItem writes them.
					p.Mode		= Convert.ToInt32(sr.ReadLine());
					p.Name		= sr.ReadLine();
					// Category is the text before the first underscore: "abc_def" gives "abc", and
					// a name without "_" gives the whole name.
					p.Category		= p.Name.Split("_".ToCharArray())[0];
					p.Expression		= sr.ReadLine();
					p.Description		= sr.ReadLine();
					p.FlagBits	= Convert.ToInt32(sr.ReadLine());
					p.ModeIndex	= Convert.ToInt32(sr.ReadLine());
					p.LevelBits		= Convert.ToInt32(sr.ReadLine());
					p.FirstValue	= Convert.ToInt32(sr.ReadLine());
					p.SecondValue	= Convert.ToInt32(sr.ReadLine());
					p.SelectedParam	= Convert.ToInt32(sr.ReadLine());
					p.Precision	= Convert.ToInt32(sr.ReadLine()); ;
					p.Width	= Convert.ToInt32(sr.ReadLine()); ;
					// Each "## para…" header is followed by one record line. The first line that
					// doesn't start with "## para", normally "## pend", ends the loop and is
					// consumed.
					while (true) {
						string pt = sr.ReadLine();
						if (pt == null || pt.Length < 7 || !pt.Substring(0, 7).Equals("## para")) {
							break;
						}
						string pt2 = sr.ReadLine();
						ParameterRecord n = new ParameterRecord(pt2);
						p.Parts.Add(n.RowNumber, n);
					}
					string line = string.Empty;
					// Each block starts with a "## expr" header line, which is skipped. The
					// following lines are joined with "\n" up to "## eend", and trailing
					// whitespace is trimmed.
					for (int i = 0; i < 19; ++i) {
						line = sr.ReadLine();
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						line = sr.ReadLine();
						// Past the end of the file ReadLine gives null, so any remaining
						// expressions become empty strings.
						while (line != null && (line.Length < 7 || !line.Substring(0, 7).Equals("## eend"))) {
							sb.Append(line + "\n");
							line = sr.ReadLine();
						}
						p[i] = sb.ToString();
						if (p[i] != null && p[i].Length > 0) p[i] = p[i].TrimEnd();
					}
					// Registered without being shown in the editor.
					this.RegisterItem(p, false);
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 登録
		/// </summary>
		/// <param name="o">登録オブジェクト</param>
		/// <param name="i">登録モード</param>
		/// <param name="f">エディタに表示の有無</param>
		public override bool SaveItem(object o, int i, bool f)
		{
			object n = o;
			// Only modes above 1 rename. If "A" and "A_Copy" are both listed, "A_Copy2" is tried
			// next, then "A_Copy3", and so on.
			if (i > 1) {
				string name = ((Formula)o).Name;
				if (this.ListView.Items.ContainsKey(name)) {
					string wk = name + "_Copy";
					int seq = 2;
					while (this.ListView.Items.ContainsKey(wk)) {
						wk = name + "_Copy" + seq.ToString();
						++seq;
					}
					// The renamed item is a copy, so the caller's snapshot keeps its original
					// name.
					n = new ItemSnapshot((ItemSnapshot)o);
					((Formula)n).Name = wk;
				}
			}
			// An empty result writes no file. Otherwise the result becomes the file name with
			// ".etd" added.
			string s = this.RegisterItem(n, f);
			if (!s.Equals(string.Empty)) {
				// ファイルを作る
				using (System.IO.FileStream fs = new System.IO.FileStream(AppConstants.PathSettings.EsDataFolder + "/" + Category + "/" + s + ".etd", System.IO.FileMode.Create, System.IO.FileAccess.Write))
				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
				{
					// Same order the ItemStore constructor reads. FileMode.Create replaces an
					// existing file of the same name.
					ItemSnapshot p = (ItemSnapshot)n;
					sw.WriteLine(((Formula)p).Mode);
					sw.WriteLine(p.Name);
					sw.WriteLine(((Formula)p).Expression);
					sw.WriteLine(p.Description);
					sw.WriteLine(p.FlagBits);
					sw.WriteLine(p.ModeIndex);
					sw.WriteLine(p.LevelBits);
					sw.WriteLine(p.FirstValue);
					sw.WriteLine(p.SecondValue);
					sw.WriteLine(p.SelectedParam);
					sw.WriteLine(p.Precision);
					sw.WriteLine(p.Width);
					foreach (ParameterRecord n_ in p.Parts.Values) {
						// The reader checks only the first seven characters of this header, and
						// then reads the comma-separated line that follows.
						sw.WriteLine("## param" + n_.RowNumber);
						sw.Write(n_.RowNumber + ",");
						sw.Write(n_.FirstText + ",");
						sw.Write(n_.SecondText + ",");
						sw.Write(n_.ThirdText + ",");
						sw.Write(n_.StyleName + ",");
						sw.WriteLine(n_.ColorName);
					}
					// Ends the reader's parameter loop, since it doesn't start with "## para".
					sw.WriteLine("## pend");
					for (int i2 = 0; i2 < 19; ++i2) {
						// Header, text and "## eend" marker. A multi-line expression spans several
						// lines, which the reader joins back.
						sw.WriteLine("## expr " + i2);
						sw.WriteLine(p[i2]);
						sw.WriteLine("## eend " + i2);
					}
				}
				if (ConfigLoader.TertiaryOption) ActionButtonHolder.RefreshAll();
			}
			return true;
		}

		//----------------------------------------------------------------
		/// <summary>
		/// エディタに情報をセットする
		/// </summary>
		/// <param name="o">登録オブジェクト</param>
		public override bool LoadItem(object o)
		{
			// Layout is paused while many controls change, and resumed at the end.
			editor.Group.SuspendLayout();
			ItemSnapshot p = (ItemSnapshot)o;
			this.editor.FirstValue = p.Name;
			this.editor.KeyPrefix = p.Category;
			this.editor.SecondValue = p.Expression;
			this.editor.Description = p.Description;
			this.editor.ChoiceIndex = p.Precision;
			this.editor.DisplayFlags = p.Width;
			this.editor.Rows = p.Parts;
			this.editor.Comment = p.Serialized;
			// These setters fire the checkbox and list handlers, so the dependent boxes are
			// enabled or disabled to match the item.
			this.editor.FlagBits = p.FlagBits;
			this.editor.ModeIndex = p.ModeIndex;
			this.editor.LevelBits = p.LevelBits;
			this.editor.FirstValue2 = p.FirstValue;
			this.editor.SecondValue2 = p.SecondValue;
			this.editor.SelectedParam = p.SelectedParam;
			// The indexer skips re-highlighting any box whose text is unchanged.
			for (int i = 0; i < 19; ++i) {
				this.editor[i] = p[i];
			}
			editor.Group.ResumeLayout();
			return true;
		}
	}

	//******************************************************************
	/// <summary>
	/// ユーザーデータベース情報クラス
	/// </summary>
	public class ItemSnapshot : Formula {
		protected int FlagBitsStore = 0;
		protected int ModeIndexStore = 0;
		protected int LevelBitsStore = 0;
		protected int FirstValueStore = 0;
		protected int SecondValueStore = 0;
		protected int SelectedParamStore = 0;
		/// <summary>
		/// One string per expression box, 19 in all, in the same order as the editor's indexer.
		/// </summary>
		protected string[] ExpressionTexts = new string[19];

		//---------------------------------------------------------------
		/// <summary>
		/// コンストラクタ(新規用)
		/// </summary>
		public ItemSnapshot() { }

		//---------------------------------------------------------------
		/// <summary>
		/// コンストラクタ(エディタからの登録用)
		/// </summary>
		/// <param name="a">エディタ情報</param>
		public ItemSnapshot(ItemEditorForm a)
		 : base(a)
		{
			ExpressionTexts = new string[19];
			this.FlagBitsStore = a.FlagBits;
			this.ModeIndexStore = a.ModeIndex;
			this.LevelBitsStore = a.LevelBits;
			this.FirstValueStore = a.FirstValue2;
			this.SecondValueStore = a.SecondValue2;
			this.SelectedParamStore = a.SelectedParam;
			// Takes the current text of every expression box.
			for (int i = 0; i < 19; ++i) ExpressionTexts[i] = a[i];
		}

		//---------------------------------------------------------------
		/// <summary>
		/// コンストラクタ(ツリーからの情報更新用)
		/// </summary>
		/// <param name="t">ツリー情報</param>
		public ItemSnapshot(ItemSnapshot t)
		 : base(t)
		{
			this.ExpressionTexts = new string[19];
			this.FlagBitsStore = t.FlagBits;
			this.ModeIndexStore = t.ModeIndex;
			this.LevelBitsStore = t.LevelBits;
			this.FirstValueStore = t.FirstValue;
			this.SecondValueStore = t.SecondValue;
			this.SelectedParamStore = t.SelectedParam;
			// Copies the strings into a new array, so changing the copy's entries leaves t
			// untouched.
			for (int i = 0; i < 19; ++i) this.ExpressionTexts[i] = t[i];
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 情報文字列取得
		/// </summary>
		public override string Serialized
		{
			get {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// Fields are joined with "%" after the base string. For example, FlagBits 3 and
				// ModeIndex 1 give "…%3%1%…", followed by the 19 expressions.
				sb.Append(base.Serialized + "%");
				sb.Append(this.FlagBitsStore.ToString() + "%");
				sb.Append(this.ModeIndexStore.ToString() + "%");
				sb.Append(this.LevelBitsStore.ToString() + "%");
				sb.Append(this.FirstValueStore.ToString() + "%");
				sb.Append(this.SecondValueStore.ToString() + "%");
				sb.Append(this.SelectedParamStore.ToString() + "%");
				for (int i = 0; i < 19; ++i) {
					sb.Append(this.ExpressionTexts[i] + "%");
				}
				return sb.ToString();
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// ターゲットフラグ
		/// </summary>
		public int FlagBits {
			get {
				return this.FlagBitsStore;
			}
			set {
				this.FlagBitsStore = value;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 配置情報
		/// </summary>
		public int ModeIndex {
			get {
				return this.ModeIndexStore;
			}
			set {
				this.ModeIndexStore = value;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 表示フラグ
		/// </summary>
		public int LevelBits {
			get {
				return this.LevelBitsStore;
			}
			set {
				this.LevelBitsStore = value;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// パラメータタイプ
		/// </summary>
		public int SelectedParam {
			get {
				return this.SelectedParamStore;
			}
			set {
				this.SelectedParamStore = value;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 表示フラグオフに設定する値
		/// </summary>
		public int FirstValue {
			get {
				return this.FirstValueStore;
			}
			set {
				this.FirstValueStore = value;
				// Negatives are clamped, so -5 is stored as 0.
				if (this.FirstValueStore < 0) this.FirstValueStore = 0;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 表示フラグオンに設定する値
		/// </summary>
		public int SecondValue {
			get {
				return this.SecondValueStore;
			}
			set {
				this.SecondValueStore = value;
				if (this.SecondValueStore < 0) this.SecondValueStore = 0;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 式番号インデックス参照
		/// </summary>
		/// <param name="index">式番号</param>
		public string this[int index] {
			get {
				return ExpressionTexts[index];
			}
			set {
				ExpressionTexts[index] = value;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// 式配列長
		/// </summary>
		public int ExpressionCount {
			get {
				// 19 for every instance these constructors create.
				return ExpressionTexts.Length;
			}
		}
	}
}
