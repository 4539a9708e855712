/*
 * Binds the controls of a settings GroupBox into a parameter panel: text boxes tagged 1 to 3, an
 * untagged level list, one ParameterRow per child Panel keyed by its level, and a label with a
 * positive tag shown when no parameter is in use. Leave handlers validate and normalise each
 * entry; a rejected entry goes to Refocus, which shows the message after the Leave and returns the
 * focus to the box, while the static Refocusing flag makes each Leave check return early.
 * ParseFlagTokens turns @1@, @2@ and @3@ markers into bits of Flags, and RefreshVisibility shows
 * rows up to the selected level and the input columns whose bits are set. ParameterRecord copies a
 * row's values to and from comma-separated text and writes them out %-separated.
 */
using System.Windows.Forms;
using System;
using System.Collections;
namespace App.Items
{
	public abstract class ParameterPanelBase
	{
		protected const uint StyleFlag = 128u;
		protected const uint WmUser = 1024u;
		protected const uint EmSetLangOptions = 1144u;
		protected const uint EmGetLangOptions = 1145u;
		protected System.Windows.Forms.GroupBox PanelGroup;
		protected int Position;
		protected string Prefix;
		protected System.Windows.Forms.TextBox FirstBox;
		protected System.Windows.Forms.TextBox SecondBox;
		protected System.Windows.Forms.TextBox ThirdBox;
		protected System.Windows.Forms.ListBox ChoiceList;
		protected System.Windows.Forms.Label EmptyLabel;
		protected int Flags;
		protected int Spare;
		/// <summary>
		/// ParameterRow objects keyed by their integer Level; stays null when the group has no
		/// Panel, and two panels with the same level make Hashtable.Add throw in the constructor.
		/// </summary>
		protected System.Collections.Hashtable RowMap;
		public abstract bool Validate();
		protected string Remark = string.Empty;

		/// <summary>
		/// Under Mono, closing a rejection's message box activates the form again, and a box in a
		/// SplitContainer then raises Leave once more, as does the box that the focus is taken
		/// from; those Leaves are not the user's, so the checks skip them while the rejected box
		/// takes the focus back.
		/// </summary>
		internal static bool Refocusing;

		/// <summary>
		/// The flag is set at once so the Leave events raised while the focus moves are ignored,
		/// and it is cleared only after the box has taken the focus back.
		/// </summary>
		internal static void Refocus (object sender, string message)
		{
			Refocusing = true;
			// The message is shown here, after the Leave: shown in a Leave raised by a mouse
			// press, it takes the release under Mono, and the next press goes to the box
			// pressed then.
			((System.Windows.Forms.Control)sender).BeginInvoke (new System.Windows.Forms.MethodInvoker (delegate {
				System.Windows.Forms.MessageBox.Show (message);
				// DoEvents lets the activation and extra Leave events caused by closing the
				// message box run while Refocusing is still set.
				System.Windows.Forms.Application.DoEvents ();
				((System.Windows.Forms.Control)sender).Focus ();
				Refocusing = false;
			}));
		}

		/// <summary>
		/// Looks only at the group's direct children, sorting them by type and tag; each TextBox
		/// must carry a string Tag, since the tag is cast and compared directly.
		/// </summary>
		public ParameterPanelBase (System.Windows.Forms.GroupBox group, string prefix)
		{
			PanelGroup = group;
			Prefix = prefix;

			ChoiceList = null;
			RowMap = null;
			string tag;
			foreach (System.Windows.Forms.Control control in group.Controls)
			{
				if (control is System.Windows.Forms.TextBox) {
					tag = (string)control.Tag;
					if (tag.Equals("1")) {
						FirstBox = (System.Windows.Forms.TextBox)control;
						FirstBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
						FirstBox.Leave += new System.EventHandler(NormalizeKey);
					} else if (tag.Equals("2")) {
						SecondBox = (System.Windows.Forms.TextBox)control;
						SecondBox.Leave += new System.EventHandler(CheckEntryText);
					} else if (tag.Equals("3")) {
						ThirdBox = (System.Windows.Forms.TextBox)control;
						ThirdBox.Leave += new System.EventHandler(CheckEntryText);
					}
				} else if (control is System.Windows.Forms.ListBox) {
					if (control.Tag == null) {
						ChoiceList = (System.Windows.Forms.ListBox)control;
						// The first level is selected before the handler is attached, so this
						// selection does not run ShowRowsUpTo; the list stays disabled until a
						// parameter gives Flags a value.
						ChoiceList.SelectedIndex = 0;
						ChoiceList.SelectedIndexChanged += new System.EventHandler(ShowRowsUpTo);
						ChoiceList.Enabled = false;
					}
				} else if (control is System.Windows.Forms.Panel) {
					if (RowMap == null) RowMap = new Hashtable ();
					ParameterRow row = new ParameterRow ((System.Windows.Forms.Panel)control);
					RowMap.Add (row.Level, row);
				} else if (control is System.Windows.Forms.Label) {
					// A Label whose Tag converts to a positive number becomes EmptyLabel; with
					// several such labels the last one met is kept.
					if ((control.Tag != null) && (System.Convert.ToInt32 (control.Tag) > 0)) {
						EmptyLabel = (System.Windows.Forms.Label)control;
					}
				}
			}
		}
		public System.Windows.Forms.GroupBox Group {
			get {
				return this.PanelGroup;
			}
			set { 
				this.PanelGroup = value;
			}
		}

		public int Index {
			get {
				return this.Position;
			}
			set { 
				this.Position = value;
			}
		}

		public string KeyPrefix {
			get {
				return this.Prefix;
			}
			set { 
				this.Prefix = value;
			}
		}

		public string FirstValue {
			get {
				return this.FirstBox.Text;
			}
			set { 
				this.FirstBox.Text = value;
			}
		}

		public string SecondValue {
			get {
				return this.SecondBox.Text;
			}
			set { 
				this.SecondBox.Text = value;
			}
		}
		public string Description {
			get {
				return this.ThirdBox.Text;
			}
			set { 
				this.ThirdBox.Text = value;
			}
		}
		/// <summary>
		/// The 1-based selected level, except that it is 1 whenever Flags is 0 and -1 when the
		/// group has no level list; the setter takes the same 1-based value.
		/// </summary>
		public int ChoiceIndex {
			get {
				if(ChoiceList != null)
				{
					if(this.Flags == 0)
						return 1;
					else
						return ChoiceList.SelectedIndex + 1;
				}
				else
				{
					return -1;
				}
			}
			set { 
				if(ChoiceList != null)
				{
					this.ChoiceList.SelectedIndex = value - 1;
				}
			} 
		}

		/// <summary>
		/// Setting the flags applies them at once through RefreshVisibility, which needs
		/// ChoiceList, EmptyLabel and RowMap to exist.
		/// </summary>
		public int DisplayFlags {
			get {
				return this.Flags;
			}
			set { 
				this.Flags = value;
				this.RefreshVisibility ();
			}
		}

		/// <summary>
		/// The two kinds of table are told apart by the entry under key 1: a table of ParameterRow
		/// replaces RowMap outright, while a table of ParameterRecord copies each record's texts,
		/// style and colour into the existing row with the same number, which must be a key in
		/// RowMap. Null or any other content leaves RowMap as it is.
		/// </summary>
		public Hashtable Rows {
			get {
				return this.RowMap;
			}
			set { 
				if(value == null)
				{

				}
				else
				{
					if(value[1] is ParameterRow)
					{
						this.RowMap = value;
					}
					else if(value[1] is ParameterRecord)
					{
						int rowNumber;
						foreach(ParameterRecord record in value.Values)
						{
							rowNumber = record.RowNumber;
							((ParameterRow)this.RowMap[rowNumber]).FirstText = record.FirstText;
							((ParameterRow)this.RowMap[rowNumber]).SecondText = record.SecondText;
							((ParameterRow)this.RowMap[rowNumber]).ThirdText = record.ThirdText;
							((ParameterRow)this.RowMap[rowNumber]).LineStyle = record.StyleName;
							((ParameterRow)this.RowMap[rowNumber]).ColorName = record.ColorName;

						}
					}
				}
			}
		}

		public string Comment {
			get {
				return this.Remark;
			}
			set { 
				this.Remark = value;
			}
		}

		/// <summary>
		/// Empty text is accepted; one character, full-width characters or anything other than word
		/// characters is rejected. Otherwise Prefix and "_" are put in front with the first letter
		/// upper-cased, unless the text already starts with them, in which case only a lower-case
		/// letter after the underscore is upper-cased: with Prefix "ab", both "price" and
		/// "ab_price" become "ab_Price".
		/// </summary>
		protected virtual void NormalizeKey (object sender, System.EventArgs e)
		{
			if (ParameterPanelBase.Refocusing)
				return;
			string text = ((System.Windows.Forms.TextBox)sender).Text;
			if (text.Length == 0) {
			} else if (text.Length == 1) {
				ParameterPanelBase.Refocus(sender, "２文字以上で表記してください。");
			} else if (!IsHalfWidth (text)) {
				ParameterPanelBase.Refocus (sender, "全角文字が含まれています。");
			} else if (System.Text.RegularExpressions.Regex.IsMatch(text, @"[^\w]")) {
				ParameterPanelBase.Refocus(sender, "使用できない文字が含まれています。");
				((System.Windows.Forms.TextBox)sender).SelectAll();
			} else {
				string first;
				if ((text.Length < this.Prefix.Length + 1) || !text.Substring(0, this.Prefix.Length + 1).Equals(this.Prefix + "_")) {
					first = text.Substring(0, 1);
					text = Prefix + "_" + first.ToUpper() + text.Substring(1);
					text = text.Trim();
					((System.Windows.Forms.TextBox)sender).Text = text;
				} else {
					if (text.Length > this.Prefix.Length + 1 && Char.IsLower(text, this.Prefix.Length + 1)) {
						first = text.Substring(this.Prefix.Length + 1, 1);
						text = Prefix + "_" + first.ToUpper() + text.Substring(this.Prefix.Length + 2);
						text = text.Trim();
						((System.Windows.Forms.TextBox)sender).Text = text;
					} else {
					}
				}
			}
		}

		/// <summary>
		/// SecondBox and ThirdBox must be filled only once FirstBox holds text; an entry that
		/// passes is trimmed in place.
		/// </summary>
		protected void CheckEntryText (object sender, System.EventArgs e)
		{
			if (ParameterPanelBase.Refocusing)
				return;
			string text = ((System.Windows.Forms.TextBox)sender).Text;
			if ((this.FirstBox.Text.Length > 0) && (text.Length < 1)) {
				ParameterPanelBase.Refocus(sender, "入力してください。");
			} else ((System.Windows.Forms.TextBox)sender).Text = ((System.Windows.Forms.TextBox)sender).Text.Trim();
		}

		/// <summary>
		/// Checks are skipped while Refocusing is set or while the sender's completion popup is
		/// open; empty text sets Flags to 0.
		/// </summary>
		protected virtual void ParseFlagTokens (object sender, System.EventArgs e)
		{
			if (ParameterPanelBase.Refocusing)
				return;
			if (((App.Controls.HighlightRichTextBox)sender).IsSuppressed)
				return;
			string text = ((App.Controls.HighlightRichTextBox)sender).Text;
			if (text.Length == 0) {
				this.Flags = 0;
				if (((App.Controls.HighlightRichTextBox)sender).Tag == null) {
					this.RefreshVisibility ();
				}
			} else if (!IsHalfWidth (text)) {
				ParameterPanelBase.Refocus (sender, "全角文字が含まれています。");
			} else if (System.Text.RegularExpressions.Regex.IsMatch (text, @"[^\w\s\(\)\{\}\[\]\&\|\=\!\>\-\+\*\/\@\.\,\$\#\;]")) {
				ParameterPanelBase.Refocus (sender, "使用できない文字が含まれています。");
			} else {
				int flags = 0;
				// Any "@@" in the text means no marker is counted. Otherwise each marker adds its
				// bit and is rewritten as #n#, so only stray @ signs are left for the check below:
				// "x @1@ + @3@" gives 1 + 4 = 5, while "@1@@2@" counts nothing and is rejected.
				if (!System.Text.RegularExpressions.Regex.IsMatch(text, @"\@\@")) {
					if (System.Text.RegularExpressions.Regex.IsMatch(text, @"\@1\@")) {
						flags ++;
						text = text.Replace("@1@", "#1#");
					}
					if (System.Text.RegularExpressions.Regex.IsMatch(text, @"\@2\@")) {
						flags += 2;
						text = text.Replace("@2@", "#2#");
					}
					if (System.Text.RegularExpressions.Regex.IsMatch(text, @"\@3\@")) {
						flags += 4;
						text = text.Replace("@3@", "#3#");
					}
				}
				// Flags is stored before the stray-@ check, so a rejected text still leaves the
				// counted bits in place.
				this.Flags = flags;
				if (System.Text.RegularExpressions.Regex.IsMatch(text, @"\@")) {
					ParameterPanelBase.Refocus (sender, "無効なパラメータ");
				} else if (((App.Controls.HighlightRichTextBox)sender).Tag == null) {
					this.RefreshVisibility ();
				}
			}
		}

		/// <summary>
		/// Rows whose panel Tag exceeds the 1-based selected index are hidden and the rest shown,
		/// so index 2 shows levels 1 to 3; Flags and the row inputs are not looked at here.
		/// </summary>
		protected void ShowRowsUpTo (object sender, System.EventArgs e)
		{
			int scaleLvl = ((System.Windows.Forms.ListBox)sender).SelectedIndex + 1;
			System.Windows.Forms.Panel pnlScale;
			foreach(object item in this.RowMap.Values)
			{
				pnlScale = ((ParameterRow)item).Panel;
				if(System.Convert.ToInt32(pnlScale.Tag) > scaleLvl)
				{
					pnlScale.Visible = false;
				}
				else
				{
					pnlScale.Visible = true;
				}
			}
		}

		public virtual void OnValueChanged (object sender, System.EventArgs e)
		{
		}

		public virtual void OnCommitted (object sender, System.EventArgs e)
		{
		}

		public virtual void OnCancelled (object sender, System.EventArgs e)
		{
		}

		protected void FocusFirstBox (object sender, System.EventArgs e)
		{
			this.FirstBox.Focus ();
		}

		protected bool IsHalfWidth (string text)
		{
			// In Shift_JIS a full-width character takes two bytes, so the byte count exceeds the
			// string length whenever such a character is present. The callers show the message.
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding ("Shift_JIS");
			int byteCount = encoding.GetByteCount (text);
			if (!(text.Length == byteCount)) {
				return false;
			} else
				return true;
		}

		/// <summary>
		/// With Flags 0, the level list is disabled, EmptyLabel is shown, only level-1 rows stay
		/// visible and all three inputs are hidden. Otherwise rows up to the selected level are
		/// shown together with each input column whose bit is set: Flags 5 shows First and Third
		/// and hides Second.
		/// </summary>
		protected virtual void RefreshVisibility ()
		{
			int scaleLvl = ChoiceList.SelectedIndex + 1;
			ParameterRow row;
			if (Flags == 0) {
				ChoiceList.Enabled = false;
				EmptyLabel.Visible = true;
				foreach (object item in RowMap.Values) {
					row = (ParameterRow)item;
					if (row.Level > 1) {
						row.Panel.Visible = false;
					} else {
						row.Panel.Visible = true;
					}
					row.First.Visible = false;
					row.Second.Visible = false;
					row.Third.Visible = false;
				}
			} else {
				ChoiceList.Enabled = true;
				EmptyLabel.Visible = false;
				foreach (object item in RowMap.Values) {
					row = (ParameterRow)item;
					if (row.Level > scaleLvl) {
						row.Panel.Visible = false;
					} else {
						row.Panel.Visible = true;
					}
					if ((Flags & 1) == 1) {
						row.First.Visible = true;
					} else {
						row.First.Visible = false;
					}
					if (((Flags & 2) >> 1) == 1) {
						row.Second.Visible = true;
					} else {
						row.Second.Visible = false;
					}
					if (((Flags & 4) >> 2) == 1) {
						row.Third.Visible = true;
					} else {
						row.Third.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Gives the row panels consecutive tab indexes after tabIndex in level order, and numbers
		/// the controls inside each panel 1 to 5; levels must run exactly from 1 to RowMap.Count,
		/// since each is looked up by that key. With tabIndex 10 and three rows, the panels get 11,
		/// 12 and 13.
		/// </summary>
		protected void AssignTabOrder (int tabIndex)
		{
			((ParameterRow)RowMap [1]).Panel.Visible = true;
			for(int index = 1; index < RowMap.Count + 1; index++) {
				((ParameterRow)RowMap [index]).Panel.TabIndex = (tabIndex = tabIndex + 1);
				((ParameterRow)RowMap [index]).First.TabIndex = 1;
				((ParameterRow)RowMap [index]).Second.TabIndex = 2;
				((ParameterRow)RowMap [index]).Third.TabIndex = 3;
				((ParameterRow)RowMap [index]).StyleCombo.TabIndex = 4;
				((ParameterRow)RowMap [index]).ColorButton.TabIndex = 5;
			}
		}

	}
	/// <summary>
	/// One row of inputs in a Panel whose Tag is its level: three text boxes, a line-style combo
	/// and a colour swatch button; Compare orders rows by ascending Level.
	/// </summary>
	public class ParameterRow : System.Collections.IComparer
	{
		protected int RowLevel;
		protected Formula Definition;
		protected System.Windows.Forms.Panel RowPanel;
		protected System.Windows.Forms.TextBox FirstInput;
		protected System.Windows.Forms.TextBox SecondInput;
		protected System.Windows.Forms.TextBox ThirdInput;
		protected System.Windows.Forms.ComboBox StyleBox;
		protected System.Windows.Forms.Button Swatch;

		protected c.ColorPickerDialog ColorDialog;
		private bool modified;
		public ParameterRow ()
		{
		
		}

		/// <summary>
		/// Every TextBox gets NormalizeInput on Leave and must carry a string Tag; tags "1" and "2"
		/// pick the first two inputs and any other tag the third, and all three start hidden along
		/// with the panel. The combo needs at least five items, since its fifth is relabelled.
		/// </summary>
		public ParameterRow(System.Windows.Forms.Panel panel)
		{
			RowLevel = System.Convert.ToInt32(panel.Tag);
			this.ColorDialog = App.Highlighting.DefaultSettings.ColorPicker;
			this.RowPanel = panel;
			string tag;
			foreach(System.Windows.Forms.Control control in panel.Controls)
			{
				if(control is System.Windows.Forms.TextBox)
				{
					control.Leave += new System.EventHandler(this.NormalizeInput);
					tag = (string)control.Tag;
					if(tag.Equals("1"))
					{
						this.FirstInput = (System.Windows.Forms.TextBox)control;
						this.FirstInput.ImeMode = System.Windows.Forms.ImeMode.Disable;
						this.FirstInput.Visible = false;
					}
					else if(tag.Equals("2"))
					{
						this.SecondInput = (System.Windows.Forms.TextBox)control;
						this.SecondInput.ImeMode = System.Windows.Forms.ImeMode.Disable;
						this.SecondInput.Visible = false;
					}
					else
					{
						this.ThirdInput = (System.Windows.Forms.TextBox)control;
						this.ThirdInput.ImeMode = System.Windows.Forms.ImeMode.Disable;
						this.ThirdInput.Visible = false;
					}
				}
				else if(control is System.Windows.Forms.ComboBox)
				{
					this.StyleBox = (System.Windows.Forms.ComboBox)control;
					// Selected before the handler is attached, so the swatch text is not set here.
					this.StyleBox.SelectedIndex = 0;
					this.StyleBox.Items[4] = "ポイント";
					this.StyleBox.SelectedIndexChanged += new System.EventHandler(this.UpdateSwatchText);
				}
				else if(control is System.Windows.Forms.Button)
				{
					this.Swatch = (System.Windows.Forms.Button)control;
					// The swatch keeps a black background; its ForeColor is the chosen colour,
					// which ColorName reads and writes.
					this.Swatch.BackColor = System.Drawing.Color.Black;
					this.Swatch.ForeColor = System.Drawing.Color.Black;
					this.Swatch.Click += new System.EventHandler(this.PickColor);
				}
			}
			this.RowPanel.Visible = false;
		}

		public System.Windows.Forms.Panel Panel {
			get {
				return this.RowPanel;
			}
		}

		public System.Windows.Forms.TextBox First {
			get {
				return this.FirstInput;
			}
		}

		public System.Windows.Forms.TextBox Second {
			get {
				return this.SecondInput;
			}
		}

		public System.Windows.Forms.TextBox Third {
			get {
				return this.ThirdInput;
			}
		}

		public System.Windows.Forms.ComboBox StyleCombo {
			get {
				return this.StyleBox;
			}
		}

		public System.Windows.Forms.Button ColorButton {
			get {
				return this.Swatch;
			}
		}

		public int Level {
			get {
				return this.RowLevel;
			}
		}

		/// <summary>
		/// Each text getter returns "0" for an empty box, so a record built from an untouched row
		/// holds "0" rather than an empty string.
		/// </summary>
		public string FirstText {
			get {
				if(this.FirstInput.Text.Length > 0)
					return this.FirstInput.Text;
				else
					return "0";
			}
			set { 
				this.FirstInput.Text = value;
			}
		}

		public string SecondText {
			get {
				if(this.SecondInput.Text.Length > 0)
					return this.SecondInput.Text;
				else
					return "0";
			}
			set { 
				this.SecondInput.Text = value;
			}
		}

		public string ThirdText {
			get {
				if(this.ThirdInput.Text.Length > 0)
					return this.ThirdInput.Text;
				else
					return "0";
			}
			set { 
				this.ThirdInput.Text = value;
			}
		}

		public int StyleIndex {
			get {
				return this.StyleBox.SelectedIndex;
			}
			set { 
				this.StyleBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Combo indexes 1 to 4 map to the names stored in records; index 0 or any other index
		/// reads as "None", and a null or unknown name selects index 0.
		/// </summary>
		public string LineStyle {
			get {
				switch(this.StyleBox.SelectedIndex)
				{
				case 1:
					return "Line";
				case 2:
					return "Dotted";
				case 3:
					return "BoldLine";
				case 4:
					return "Point";
				default:
					return "None";
				}
			}
			set { 
				string style = value;
				if(style != null)
				switch(style)
				{
				case "Line":
					this.StyleBox.SelectedIndex = 1;
					return;
				case "Dotted":
					this.StyleBox.SelectedIndex = 2;
					return;
				case "BoldLine":
					this.StyleBox.SelectedIndex = 3;
					return;
				case "Point":
					this.StyleBox.SelectedIndex = 4;
					return;
				}
				this.StyleBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// A named colour gives its name; any other gives "#" plus Color.Name, which for an unnamed
		/// colour is its ARGB value in hex. The setter parses "#"-prefixed text back as a hex ARGB
		/// integer, falling back to black when parsing fails, and passes other text to
		/// Color.FromName.
		/// </summary>
		public string ColorName {
			get {
				if(this.Swatch.ForeColor.IsNamedColor)
				{
					return this.Swatch.ForeColor.Name;
				}
				else
				{
					return "#" + this.Swatch.ForeColor.Name;
				}
			}
			set {
				if(value.StartsWith("#"))
				{
					try
					{
						this.Swatch.ForeColor = System.Drawing.Color.FromArgb(System.Int32.Parse(value.Substring(1), System.Globalization.NumberStyles.HexNumber));
					}
					catch(System.Exception)
					{
						this.Swatch.ForeColor = System.Drawing.Color.FromName("Black");
					}
				}
				else
				{
					this.Swatch.ForeColor = System.Drawing.Color.FromName(value);
				}
			}
		}

		public bool IsModified {
			get {
				return this.modified;
			}
			set { 
				this.modified = value;
			}
		}
		protected void NormalizeInput(object sender, System.EventArgs e)
		{
			if (ParameterPanelBase.Refocusing)
				return;
			string text = ((System.Windows.Forms.TextBox)sender).Text;
			text = text.Trim();
			// An empty result from lv, including an entry that was empty after trimming, is
			// rejected with the list of accepted values; otherwise the result replaces the text.
			text = Formulas.FunctionLibrary.lv(text);
			if(text.Length < 1)
			{
				ParameterPanelBase.Refocus(sender, "次のうちのどれかを入力してください。\n(数値か文字[ o, h, l, c, v, cl, cs,\n SS1, SS2, SM1, SM2, SL1, SL2, V1, V2])  ");
				((System.Windows.Forms.TextBox)sender).SelectAll();
			}
			else ((System.Windows.Forms.TextBox)sender).Text = text;
		}

		protected void UpdateSwatchText (object sender, System.EventArgs e)
		{
			// The swatch text previews the line style: indexes 2, 3 and 4 each have their own
			// glyphs, while 0, 1 and anything else share the plain line.
			if(this.StyleBox.SelectedIndex == 2)
			{
				this.Swatch.Text = "･･････";
			}
			else if(this.StyleBox.SelectedIndex == 3)
			{
				this.Swatch.Text = "━━━";
			}
			else if(this.StyleBox.SelectedIndex == 4)
			{
				this.Swatch.Text = "■";
			}
			else
			{
				this.Swatch.Text = "―――";
			}
		}

		protected void PickColor(object sender, System.EventArgs e)
		{
			// On OK, the chosen colour goes to ForeColor and its name to Tag, with the background
			// kept black; a cancelled dialog changes nothing.
			if(this.ColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				((System.Windows.Forms.Button)sender).ForeColor
					= this.ColorDialog.SelectedColor;
				((System.Windows.Forms.Button)sender).BackColor = System.Drawing.Color.Black;
				((System.Windows.Forms.Button)sender).Tag
					= this.ColorDialog.SelectedColor.Name;
			}
		}

		public int Compare(object x, object y)
		{
			// The difference of the levels is negative, zero or positive, giving ascending level
			// order when rows are sorted.
			return ((ParameterRow)x).Level - ((ParameterRow)y).Level;
		}


	}

	public partial class ParameterRecord
	{
		/// <summary>
		/// A record holds a row's values as text: level, three inputs, style name and colour name.
		/// </summary>
		protected int Row;
		protected string First;
		protected string Second;
		protected string Third;
		protected string Style;
		protected string Color;
		protected bool Active = false;
		/// <summary>
		/// Values come through the row's getters, so empty inputs arrive as "0" and the style as a
		/// name such as "Line".
		/// </summary>
		public ParameterRecord(ParameterRow row)
		{
			this.Row = row.Level;
			this.First = row.FirstText;
			this.Second = row.SecondText;
			this.Third = row.ThirdText;
			this.Style = row.LineStyle;
			this.Color = row.ColorName;
		}

		public ParameterRecord(string line)
		{
			// Expects "level,first,second,third,style,colour"; a line with fewer than six parts
			// leaves the level at 0 and the texts null, extra parts are ignored, and only the
			// three inputs are trimmed.
			string[] parts = line.Split(",".ToCharArray());
			if(parts.Length > 5)
			{
				this.Row = System.Convert.ToInt32(parts[0]);
				this.First = parts[1].Trim();
				this.Second = parts[2].Trim();
				this.Third = parts[3].Trim();
				this.Style = parts[4];
				this.Color = parts[5];
			}
		}

		public ParameterRecord(ParameterRecord source)
		{
			this.Row = source.RowNumber;
			this.First = source.FirstText;
			this.Second = source.SecondText;
			this.Third = source.ThirdText;
			this.Style = source.StyleName;
			this.Color = source.ColorName;
		}

		/// <summary>
		/// Each of the six values is followed by %, the last one included: level 2 with inputs 5,
		/// 10 and 0, style Line and colour Red gives "2%5%10%0%Line%Red%".
		/// </summary>
		public string Serialized {
			get {
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				builder.Append(this.Row.ToString() + @"%");
				builder.Append(this.First.ToString() + @"%");
				builder.Append(this.Second.ToString() + @"%");
				builder.Append(this.Third.ToString() + @"%");
				builder.Append(this.Style + @"%");
				builder.Append(this.Color + @"%");
				return builder.ToString();
			}
		}

		public string FirstText {
			get {
				return this.First;
			}
			set { 
				this.First = value;
			}
		}

		public int RowNumber {
			get {
				return this.Row;
			}
			set { 
				this.Row = value;
			}
		}

		public string SecondText {
			get {
				return this.Second;
			}
			set { 
				this.Second = value;
			}
		}

		public string ThirdText {
			get {
				return this.Third;
			}
			set { 
				this.Third = value;
			}
		}

		public string StyleName {
			get {
				return this.Style;
			}
			set { 
				this.Style = value;
			}
		}

		public string ColorName {
			get {
				return this.Color;
			}
			set { 
				this.Color = value;
			}
		}

		public bool IsActive {
			get {
				return this.Active;
			}
			set { 
				this.Active = value;
			}
		}

	}

}
