/*
 * A fixed-size modal dialog that shows a grid of colour swatch buttons. Clicking a swatch stores
 * that button's BackColor through SelectedColor, whose setter also repaints a sample label. OK and
 * Cancel close the dialog with the matching DialogResult, and Enter and Esc trigger them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace c
{
	/// <summary>
	/// 色選択ダイアログ。色見本をクリックして選び、OKで確定する。
	/// </summary>
	public class ColorPickerDialog : Form
	{
		/// <summary>
		/// These 32 colours are laid out 8 per row in 4 rows, and ClientSize in the constructor is
		/// sized for exactly that count, so extra entries would overlap the sample and buttons.
		/// </summary>
		private static readonly Color[] palette = {
			Color.Black, Color.DimGray, Color.Gray, Color.Silver, Color.White, Color.Red, Color.Crimson, Color.OrangeRed,
			Color.Orange, Color.Gold, Color.Yellow, Color.YellowGreen, Color.Lime, Color.Green, Color.ForestGreen, Color.Teal,
			Color.Cyan, Color.DeepSkyBlue, Color.Blue, Color.Navy, Color.BlueViolet, Color.Purple, Color.Magenta, Color.HotPink,
			Color.Brown, Color.Chocolate, Color.Tan, Color.Olive, Color.DarkCyan, Color.SteelBlue, Color.DarkOrchid, Color.Maroon };
		private Color selectedColor = Color.Black;
		private Label sample = new Label();

		public ColorPickerDialog()
		{
			Text = "色の選択";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// Each cell is 28 px, a 26 px button plus a 2 px gap, so the width is 8*28+12 = 236
			// and the height is 4*28+50 = 162; the extra 50 px holds the bottom row of controls.
			ClientSize = new Size(8 * 28 + 12, 4 * 28 + 50);
			for (int i = 0; i < palette.Length; i++) {
				Button swatch = new Button();
				swatch.FlatStyle = FlatStyle.Flat;
				swatch.BackColor = palette[i];
				// Index i goes to column i % 8 and row i / 8; for example, i = 9 gives column 1
				// and row 1, so the button sits at (34, 34).
				swatch.Bounds = new Rectangle(6 + (i % 8) * 28, 6 + (i / 8) * 28, 26, 26);
				// The handler reads the clicked button's own BackColor, so one delegate serves
				// every swatch; it does not close the dialog.
				swatch.Click += delegate(object sender, EventArgs e) { SelectedColor = ((Button)sender).BackColor; };
				Controls.Add(swatch);
			}
			sample.Bounds = new Rectangle(6, ClientSize.Height - 34, 60, 26);
			sample.BorderStyle = BorderStyle.FixedSingle;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Bounds = new Rectangle(ClientSize.Width - 150, ClientSize.Height - 34, 70, 26);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Bounds = new Rectangle(ClientSize.Width - 76, ClientSize.Height - 34, 70, 26);
			Controls.Add(sample);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			// This runs the setter once so the sample shows the initial black before any click.
			SelectedColor = selectedColor;
		}

		/// <summary>
		/// 選択中の色。ダイアログを開く前に設定すると、その色が初期値になる。
		/// </summary>
		public Color SelectedColor
		{
			get { return selectedColor; }
			// The setter keeps the field, the sample colour and the sample caption in step.
			set { selectedColor = value; sample.BackColor = value; sample.Text = value.Name; }
		}
	}
}
