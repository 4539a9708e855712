/*
 * A RichTextBox that colours its text by regular-expression rules and holds off painting while it
 * restyles. ApplyHighlighting resets all text to the colours captured at construction, then
 * applies each style's patterns in order. Key presses, the control becoming visible and drops of
 * ListViewItems all start a pass; a drop also inserts the item's name at the drop point.
 * IsSuppressed is raised while a completion popup is open at the caret and cleared when
 * InsertTextAt puts text in; the parameter panels read it to skip validation meanwhile.
 */
using System.Windows.Forms;
namespace App.Controls
{
	public partial class HighlightRichTextBox : System.Windows.Forms.RichTextBox
	{
	
		protected const uint StyleFlag = 128u;
		protected const uint WmUser = 1024u;
		protected const uint EmSetLangOptions = 1144u;
		protected const uint EmGetLangOptions = 1145u;

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SendMessageA")]
		protected static extern uint SendMessage(System.IntPtr p0, uint p1, uint p2, uint p3);

		private const uint WmSetRedraw = 11u;
		/// <summary>
		/// Text as of the last completed highlight pass; ApplyHighlighting returns at once while
		/// Text still equals it, so unchanged text is not restyled.
		/// </summary>
		private string lastText = "";
		private int savedPosition = 0;
		/// <summary>
		/// Set by SuspendHighlighting, which ApplyHighlighting calls around its restyling; while
		/// true, WndProc drops message 15.
		/// </summary>
		private bool suppressPaint = false;
		private bool suppressed = false;
		/// <summary>
		/// Colours read once in the constructor; every pass resets the whole text to them, and a
		/// style with an empty colour falls back to them, so later changes to BackColor or
		/// ForeColor do not reach the reset.
		/// </summary>
		private System.Drawing.Color defaultBackColor;
		private System.Drawing.Color defaultForeColor;
		private System.Drawing.FontStyle defaultFontStyle;
		private System.Drawing.Font defaultFont;
		private System.Collections.ArrayList candidates = new System.Collections.ArrayList();
		public HighlightRichTextBox ()
		{
			// Reading Handle creates the window handle so a message can be sent during
			// construction; the id sent equals EmSetLangOptions, with zero as the option value.
			HighlightRichTextBox.SendMessage (this.Handle, 1144u, 0u, 0u);
			this.defaultBackColor = this.BackColor;
			this.defaultForeColor = this.ForeColor;
			this.defaultFontStyle = this.Font.Style;
			this.defaultFont = this.Font;
			this.AllowDrop = true;
			this.WordWrap = false;
			this.HideSelection = true;
			this.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.hl);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.HandleDragEnter);
			this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.HandlePreviewKeyDown);
			this.VisibleChanged += new System.EventHandler(this.HandleVisibleChanged);
		}

		public void SuspendHighlighting ()
		{
			this.suppressPaint = true;
		}

		public void ResumeHighlighting ()
		{
			this.suppressPaint = false;
		}

		/// <summary>
		/// Message 15 is swallowed while suppressPaint is set, so the intermediate selections of a
		/// highlight pass are not painted; every other message goes to the base control.
		/// </summary>
		protected override void WndProc (ref System.Windows.Forms.Message message)
		{
			if (this.suppressPaint && (message.Msg == 15)) {
				return;
			}
			base.WndProc (ref message);
		}

		/// <summary>
		/// Restyles the whole text from ruleList; text under 2 characters, or text equal to
		/// lastText, is left alone.
		/// </summary>
		public void ApplyHighlighting (StyleRuleList ruleList)
		{
			if (this.Text.Length < 2)
				return;
			if (object.Equals (this.Text, this.lastText))
				return;
			this.SuspendHighlighting ();
			System.Text.RegularExpressions.Regex regex;
			System.Text.RegularExpressions.MatchCollection matches;
			int caret = this.SelectionStart;
			System.Drawing.Color backColor = this.BackColor;
			System.Drawing.Color foreColor = this.ForeColor;
			System.Drawing.FontStyle fontStyle = this.Font.Style;
			// Resetting everything first clears colours from matches that no longer exist after an
			// edit.
			this.Select (0, this.Text.Length);
			this.SelectionBackColor = this.defaultBackColor;
			this.SelectionColor = this.defaultForeColor;
			this.SelectionFont = this.Font;
			// Styles apply in list order, so where matches of two styles overlap, the later
			// style's colours and font win.
			foreach (HighlightStyle style in ruleList.Rules) {
				if (style.BackColor != System.Drawing.Color.Empty)
					backColor = style.BackColor;
				else
					backColor = this.defaultBackColor;
				if (style.ForeColor != System.Drawing.Color.Empty)
					foreColor = style.ForeColor;
				else
					foreColor = this.defaultForeColor;
				fontStyle = style.Font;
				// Only the keys of KeywordIndexes are used, each as a pattern run over the whole
				// text; a new Regex is built for each pattern on every pass.
				foreach (string pattern in style.KeywordIndexes.Keys) {
					regex = new System.Text.RegularExpressions.Regex (pattern);
					matches = regex.Matches (this.Text);
					foreach (System.Text.RegularExpressions.Match match in matches) {
						this.Select (match.Index, match.Length);
						this.SelectionBackColor = backColor;
						this.SelectionColor = foreColor;
						this.SelectionFont = new System.Drawing.Font (this.Font, fontStyle);
					}
				}
			}
			this.SelectionLength = 0;
			// Puts the caret back where it was before the match selections moved it, with nothing
			// selected.
			this.Select (caret, 0);
			this.lastText = this.Text;
			this.ResumeHighlighting ();
		}

		/// <summary>
		/// Raised when the completion popup opens and cleared by InsertTextAt and HandleRefreshed;
		/// ParseFlagTokens skips its checks while it is true.
		/// </summary>
		public bool IsSuppressed {
			get {
				return this.suppressed;
			}
			set { 
				this.suppressed = value;
			}
		}

		/// <summary>
		/// Replaces the one character at position with text, or appends when position is the end of
		/// the text, then places the caret after the inserted text: "abc" with position 1 and text
		/// "XY" becomes "aXYc" with the caret at 3.
		/// </summary>
		public void InsertTextAt (string text, int position)
		{
			if (position == this.Text.Length) {
				this.Text = this.Text + text;
			} else {
				this.Text = this.Text.Remove (position, 1);
				this.Text = this.Text.Insert (position, text);
			}
			this.Select (position + text.Length, 0);
			this.IsSuppressed = false;
		}

		protected void HandlePreviewKeyDown (object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			// IME convert keys or Ctrl+J open the completion popup at the caret; the caret's
			// character index becomes a point in this control, then a screen point, then a point
			// in the Session control's client area.
			if ((e.KeyCode == System.Windows.Forms.Keys.IMENonconvert) || (e.KeyCode == System.Windows.Forms.Keys.IMEConvert) || (e.Control && (e.KeyCode == System.Windows.Forms.Keys.J))) {
				int position = this.SelectionStart;
				System.Drawing.Point point = this.GetPositionFromCharIndex (position);
				point = this.PointToScreen (point);
				System.Drawing.Point clientPoint = App.Highlighting.SessionHolder.Session.PointToClient (point);
				this.IsSuppressed = true;
				App.Highlighting.CompletionHost.Completion.ShowAt (this, clientPoint, position, "", e.KeyCode);
			} else {
				if (this.Text.Length < 2)
					return;
				string text = this.Text;
				int caret = this.SelectionStart;
				// No pass runs when the caret is before index 2, or when the character before it
				// is whitespace and the key is Return, Space or Back.
				if ((caret < 2) || System.Char.IsWhiteSpace (text, caret - 1) && ((e.KeyCode == System.Windows.Forms.Keys.Return) || (e.KeyCode == System.Windows.Forms.Keys.Space) || (e.KeyCode == System.Windows.Forms.Keys.Back))) {
					return;
				}
				this.ApplyHighlighting (App.Highlighting.StyleRegistry.SyntaxHighlighter);
			}
		}

		protected void HandleVisibleChanged (object sender, System.EventArgs e)
		{
			// Each time the control becomes visible a pass is tried; the lastText check still
			// skips it when nothing changed.
			if (this.Visible) {
				this.ApplyHighlighting (App.Highlighting.StyleRegistry.SyntaxHighlighter);
			}
		}

		protected void HandleRefreshed (object sender, System.EventArgs e)
		{
			this.ApplyHighlighting (App.Highlighting.StyleRegistry.SyntaxHighlighter);
			this.IsSuppressed = false;
		}

		protected void HandleInvalidated (object sender, System.Windows.Forms.InvalidateEventArgs e)
		{
			// ApplyHighlighting also sets lastText; this guard keeps a null or empty text from
			// starting a pass.
			if (((object)this.Text != null) && (this.Text.Length > 0) && !this.Text.Equals (this.lastText)) {
				this.ApplyHighlighting (App.Highlighting.StyleRegistry.SyntaxHighlighter);
				this.lastText = this.Text;
			}
		}

		// リストからドロップされたアイテム名を、ドロップ位置に挿入する
		protected void hl (object sender, System.Windows.Forms.DragEventArgs e)
		{
			System.Windows.Forms.ListViewItem item = (System.Windows.Forms.ListViewItem)e.Data.GetData (typeof(System.Windows.Forms.ListViewItem));
			if (item == null)
				return;
			// The drop point arrives in screen coordinates and is converted to client coordinates
			// before the nearest character index is taken; Math.Min keeps the insert position
			// within the text.
			int position = System.Math.Min (this.GetCharIndexFromPosition (this.PointToClient (new System.Drawing.Point (e.X, e.Y))), this.Text.Length);
			this.Text = this.Text.Insert (position, item.Name);
			this.Select (position + item.Name.Length, 0);
			this.ApplyHighlighting (App.Highlighting.StyleRegistry.SyntaxHighlighter);
		}

		protected virtual void HandleDragEnter (object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only ListViewItem data is given the Move effect; for other data the effect is left
			// as it is.
			if (e.Data.GetDataPresent (typeof(System.Windows.Forms.ListViewItem))) {
				e.Effect = System.Windows.Forms.DragDropEffects.Move;
			}
		}



	}

}
