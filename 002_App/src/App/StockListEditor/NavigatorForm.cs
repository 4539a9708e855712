/*
 * Builds a fixed-size dialog of three file rows (caption, path box, 参照 browse button), a startup
 * check box, a shared hint label and OK/Cancel buttons. Hovering a path box or button copies that
 * control's hint into the hint label. The boxes start from the paths stored in
 * SettingsWriter.Options. OK writes the edited values back there, loads the list file and hands
 * the board file on to MainForm; Cancel writes nothing to Options.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using App.Core;
using App.Grid;

namespace App.StockListEditor
{
	/// <summary>
	/// ナビゲーター。ボード用Excelファイル、銘柄リストファイル、ザラバ記録ファイルを選び、OK で
	/// リストを読み込んでボードを開く（MainForm.OnOpenExcelClick にパスを MessageEventArgs で渡す）。
	/// 起動時（Options.ShowNavigatorAtStartup）とファイルメニューから開かれる。
	/// </summary>
	public class NavigatorForm : Form
	{
		private TextBox boardTextBox;
		private TextBox listTextBox;
		private TextBox logTextBox;
		private CheckBox startupCheckBox;
		private Label hintLabel;

		public NavigatorForm()
		{
			Text = "ナビゲーター";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size( 520, 290 );

			// The hover handlers added here read the hintLabel field only when the mouse enters,
			// so it may still be unset at this point; the rows sit 50 pixels apart at tops 8, 58
			// and 108.
			boardTextBox = AddFileRow( "ボード用Excelファイル", 8, SettingsWriter.Options.LastBoardFile, AppSettings.HintMessages.BoardFileHelpText, AppSettings.FileFilters.BoardFile );
			listTextBox = AddFileRow( "銘柄リストファイル", 58, SettingsWriter.Options.PathBrList, AppSettings.HintMessages.ListFileHelpText, AppSettings.FileFilters.ListFile );
			logTextBox = AddFileRow( "ザラバ記録ファイル", 108, SettingsWriter.Options.PracticeLogFile, AppSettings.HintMessages.LogFileHelpText, AppSettings.FileFilters.LogFile );

			// Sits beside the list row's caption (y 62), just above that row's 参照 button at y 78.
			Button createButton = AddButton( "作成する", new Point( 440, 52 ), AppSettings.HintMessages.ListFileHelpText );
			createButton.Click += new EventHandler( OnCreateListClick );

			startupCheckBox = new CheckBox();
			startupCheckBox.Text = "起動時にナビゲーターを表示する";
			startupCheckBox.Location = new Point( 12, 160 );
			startupCheckBox.AutoSize = true;
			startupCheckBox.Checked = SettingsWriter.Options.ShowNavigatorAtStartup;
			Controls.Add( startupCheckBox );

			hintLabel = new Label();
			hintLabel.Location = new Point( 12, 186 );
			hintLabel.Size = new Size( 496, 62 );
			hintLabel.BorderStyle = BorderStyle.FixedSingle;
			hintLabel.Text = AppSettings.HintMessages.MouseHintText;
			Controls.Add( hintLabel );

			Button okButton = AddButton( "OK", new Point( 352, 256 ), AppSettings.HintMessages.BuildBoardHint );
			okButton.Click += new EventHandler( OnOkClick );
			Button cancelButton = AddButton( "キャンセル", new Point( 433, 256 ), AppSettings.HintMessages.MouseHintText );
			cancelButton.DialogResult = DialogResult.Cancel;
			// Enter clicks OK and Esc clicks Cancel; Cancel's DialogResult closes the dialog
			// without any handler.
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		/// <summary>
		/// OK ボタン。リストを読み込み、ボードのファイルがあれば MainForm に開かせる。MainForm は
		/// ボードを開いた後、自分を sender にしてこれを呼び返すので、そのときはダイアログを閉じるだけ。
		/// </summary>
		public void OnOkClick( object sender, EventArgs e )
		{
			// A modal dialog closes once the handler returns after DialogResult is set, so setting
			// it before the sender check closes the dialog on both paths.
			DialogResult = DialogResult.OK;
			if( sender is MainForm ) {
				return;
			}

			// These two are stored even when empty or naming no file; the list and board paths
			// below are stored only if their file exists, otherwise the old Options values stay.
			SettingsWriter.Options.ShowNavigatorAtStartup = startupCheckBox.Checked;
			SettingsWriter.Options.PracticeLogFile = logTextBox.Text.Trim();
			string list = listTextBox.Text.Trim();
			if( File.Exists( list ) ) {
				SettingsWriter.Options.PathBrList = list;
				MainDialogHost.LoadList( list );
				SheetOutput.FillRows();
			}
			string board = boardTextBox.Text.Trim();
			if( File.Exists( board ) ) {
				SettingsWriter.Options.LastBoardFile = board;
				((MainForm) SplitterHelper.MainForm).OnOpenExcelClick( this, new MessageEventArgs( board ) );
			}
		}

		/// <summary>
		/// 「作成する」ボタン。銘柄リストの編集画面で新しいリストを作る。
		/// </summary>
		private void OnCreateListClick( object sender, EventArgs e )
		{
			// Only an OK from the settings dialog changes the box, and then to a hint message
			// rather than a path.
			if( MainDialogHost.ShowSettingsDialog() == DialogResult.OK ) {
				listTextBox.Text = AppSettings.HintMessages.NewListSelected;
			}
		}

		private TextBox AddFileRow( string caption, int top, string path, string hint, string filter )
		{
			Label label = new Label();
			label.Text = caption;
			label.Location = new Point( 12, top + 4 );
			label.AutoSize = true;
			Controls.Add( label );

			TextBox box = new TextBox();
			// For the board row (top 8): caption at y 12, browse button at y 28, box at y 30.
			box.Location = new Point( 12, top + 22 );
			box.Size = new Size( 420, 20 );
			box.Text = path;
			box.MouseEnter += delegate { hintLabel.Text = hint; };
			Controls.Add( box );

			Button browse = AddButton( "参照", new Point( 440, top + 20 ), hint );
			// The file dialog starts at the current path only if that file exists, returns
			// existing files only, and a cancel leaves the box unchanged.
			browse.Click += delegate {
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.CheckFileExists = true;
				dialog.Filter = filter;
				if( File.Exists( box.Text ) ) {
					dialog.FileName = box.Text;
				}
				if( dialog.ShowDialog( this ) == DialogResult.OK ) {
					box.Text = dialog.FileName;
				}
			};
			return box;
		}

		private Button AddButton( string text, Point location, string hint )
		{
			Button button = new Button();
			button.Text = text;
			button.Location = location;
			button.Size = new Size( 75, 23 );
			button.UseVisualStyleBackColor = true;
			button.MouseEnter += delegate { hintLabel.Text = hint; };
			Controls.Add( button );
			return button;
		}
	}
}
