/*
 * Drives the editor's MainForm through its controls on a fresh copy of the EsDataSample folder,
 * copied to EsData beside the test binaries. Helpers find controls by name, Tag or button text.
 * They call Control's protected On… methods by reflection to act like the user, and use a
 * UI-thread timer to press buttons on modal message boxes. Each test reads its results from the
 * lists, the boxes or the files written under EsData. Many tests depend on that folder being reset
 * first, and some depend on static state such as the completion list and AppContext.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using App.Highlighting;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// With DisableParallelization, xUnit runs this collection apart from all others; the formula
	/// tests join it because they use the same EsData folder.
	/// </summary>
	[CollectionDefinition("Editor", DisableParallelization = true)]
	public class EditorCollection { }

	/// <summary>
	/// The editor (001) as its main window joins it, on a fresh copy of the sample EsData folder.
	/// </summary>
	[Collection("Editor")]
	public class EditorTests
	{
		static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
		// joined as the program joins it (the test host's base folder has no trailing separator)
		static string Data { get { return Base + "EsData"; } }

		static MainForm Open(bool fresh = true)
		{
			// With fresh set, the old folder is deleted and every sample file is copied. Without
			// it, only the directories are made and the files already written are kept.
			if (fresh && Directory.Exists(Data)) Directory.Delete(Data, true);
			foreach (string file in Directory.GetFiles(Path.Combine(Base, "EsDataSample"), "*", SearchOption.AllDirectories)) {
				// This strips the sample folder's path and separator. For example,
				// …/EsDataSample/prc/x.etd gives prc/x.etd under Data.
				string target = Path.Combine(Data, file.Substring(Path.Combine(Base, "EsDataSample").Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				if (fresh) File.Copy(file, target);
			}
			MainForm form = new MainForm();
			form.Show();
			// Processes the messages queued while the form loaded and showed, so the lists are
			// filled before the test reads them.
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control form, string name) where T : Control
		{
			// Searches every level below the form; with no match, indexing the empty result
			// throws.
			return (T)form.Controls.Find(name, true)[0];
		}

		// the edit group on tab page i, and its controls by Tag or type
		static GroupBox Group(MainForm form, int tab)
		{
			TabControl tabs = Find<TabControl>(form, "mainTabControl");
			// The tab is selected first so its page is the one shown, and the page's first control
			// is taken as the edit group.
			tabs.SelectedIndex = tab;
			return (GroupBox)tabs.TabPages[tab].Controls[0];
		}
		static T Part<T>(Control group, string tag) where T : Control
		{
			// Looks only at direct children. A null tag takes the first control of that type;
			// otherwise the Tag must equal the string, so a Tag that is not a string never
			// matches.
			return group.Controls.OfType<T>().First(c => tag == null || tag.Equals(c.Tag));
		}
		static void Click(MainForm form, string text)
		{
			// Throws if no button anywhere in the form has exactly this text.
			All(form).OfType<Button>().First(b => b.Text == text).PerformClick();
		}
		static System.Collections.Generic.IEnumerable<Control> All(Control c)
		{
			// Depth-first: each control is yielded before its own children.
			foreach (Control child in c.Controls) { yield return child; foreach (Control d in All(child)) yield return d; }
		}

		// raises a control's own event as the user's action would
		static void Raise(Control c, string method, EventArgs e)
		{
			// The lookup needs the exact runtime type of e as the parameter type, such as
			// OnKeyUp(KeyEventArgs). Invoke uses virtual dispatch, so the control's own override
			// runs.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		// answers the next message box with the button of that text
		static void Answer(string text)
		{
			// A Windows Forms timer ticks on the UI thread while a modal box pumps messages. It
			// must therefore be started before the call that opens the box, which blocks until
			// answered. The timer keeps ticking every 200 ms until it finds the button.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					foreach (Button b in All(f).OfType<Button>())
						if (!(f is MainForm) && b.Text == text) { timer.Stop(); b.PerformClick(); return; }
			};
			timer.Start();
		}

		[Fact]
		public void MainWindowStartsWithTheListsLoadedFromEsData()
		{
			MainForm form = Open();
			// All seven lists are filled from the sample folder; each is checked by one item it
			// must contain.
			Assert.Equal(5, Find<TabControl>(form, "mainTabControl").TabCount);
			Assert.True(Find<DragListView>(form, "dragListView2").Items.ContainsKey("prc_Average"));
			Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_VolAvg"));
			Assert.True(Find<DragListView>(form, "dragListView1").Items.ContainsKey("osc_Momentum"));
			Assert.True(Find<DragListView>(form, "dragListView5").Items.ContainsKey("ul_Cross"));
			Assert.True(Find<DragListView>(form, "dragListView4").Items.ContainsKey("ulc_Rate"));
			Assert.True(Find<DragTreeView>(form, "itemTreeView").Nodes.ContainsKey("ocl_Trend"));
			Assert.True(Find<DragListView>(form, "dragListView6").Items.ContainsKey("ld_Sum"));
			form.Hide();
		}

		[Fact]
		public void SelectingALibraryItemMarksTheItemsThatCallItRightAfterAParenthesis()
		{
			MainForm form = Open();
			DragListView library = Find<DragListView>(form, "dragListView6");
			Raise(library, "OnKeyUp", new KeyEventArgs(Keys.Down));   // a new selection, as after a key
			library.Items["ld_Max"].Selected = true;
			// The oscillator list item whose formula calls ld_Max right after a parenthesis gets a
			// GreenYellow background.
			Assert.Equal(System.Drawing.Color.GreenYellow, Find<DragListView>(form, "dragListView1").Items["osc_Position"].BackColor);
			form.Hide();
		}

		[Fact]
		public void NewItemIsWrittenReadBackAndDeletedToBackup()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 1);
			// Tags 1, 2 and 3 are the name, display name and description boxes.
			Part<TextBox>(group, "1").Text = "vol_Test";
			Part<TextBox>(group, "2").Text = "テスト";
			Part<TextBox>(group, "3").Text = "説明";
			Part<HighlightRichTextBox>(group, null).Text = "volume() * 2";
			Click(form, "新規");
			// The item is written under the folder named by its vol prefix.
			Assert.True(File.Exists(Data + "/vol/vol_Test.etd"));
			form.Hide();

			// Reopening without a fresh copy means the new item must be read back from its file.
			form = Open(false);
			Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_Test"));
			group = Group(form, 1);
			Part<TextBox>(group, "1").Text = "vol_Test";
			// Deleting asks for confirmation; after Yes, the file is found in the backup folder
			// instead.
			Answer("Yes");
			Click(form, "削除");
			Assert.False(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_Test"));
			Assert.True(File.Exists(Data + "/backup/vol_Test.etd"));
			form.Hide();
		}
	
		[Fact]
		public void AltQDuplicatesTheSelectedItemAsCopy()
		{
			MainForm form = Open();
			DragListView list = Find<DragListView>(form, "dragListView2");
			list.Items["prc_Average"].Selected = true;
			// Alt+Q copies the selected item under the name plus _Copy and writes its file.
			Raise(list, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Alt | Keys.Q));
			Assert.True(list.Items.ContainsKey("prc_Average_Copy"));
			Assert.True(File.Exists(Data + "/prc/prc_Average_Copy.etd"));
			form.Hide();
		}

		[Fact]
		public void NameIsNormalisedAndParametersShowTheirValueBoxes()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 0);
			TextBox name = Part<TextBox>(group, "1");
			name.Text = "speed";
			Raise(name, "OnLeave", EventArgs.Empty);
			// On Leave the name gets the tab's prc_ prefix and an upper-case first letter.
			Assert.Equal("prc_Speed", name.Text);
			HighlightRichTextBox editor = Part<HighlightRichTextBox>(group, null);
			editor.Text = "@1@ + @3@";
			Raise(editor, "OnLeave", EventArgs.Empty);
			Panel row = Part<Panel>(group, "1");
			// Only the parameters the formula uses, @1@ and @3@, show their value boxes; box 2
			// stays hidden.
			Assert.True(Part<TextBox>(row, "1").Visible);
			Assert.False(Part<TextBox>(row, "2").Visible);
			Assert.True(Part<TextBox>(row, "3").Visible);
			form.Hide();
		}

		/// <summary>
		/// Moves the focus from the rejected box to the next one: the rejection's message is not shown
		/// inside the Leave (under Mono a box shown there keeps the user's mouse press), but once after
		/// it, and the rejected box keeps the cursor.
		/// </summary>
		static void RejectionShowsItsMessageOnceAfterTheLeave(MainForm form, Control rejected, Control next, Action then = null)
		{
			int shown = 0;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					foreach (Button b in All(f).OfType<Button>())
						if (!(f is MainForm) && b.Text == "OK") { shown++; b.PerformClick(); return; }
			};
			timer.Start();
			next.Focus();
			if (then != null) then();
			// Nothing may be shown during the Leave itself, including while then runs right after
			// the focus moves.
			Assert.Equal(0, shown);
			// Pumping messages for 3 seconds lets the queued message and the timer's ticks run.
			for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; ) Application.DoEvents();
			Assert.Equal(1, shown);
			// After the message is answered, the cursor must be back in the rejected box.
			Assert.True(rejected.Focused);
			form.Hide();
			timer.Stop();
		}

		[Fact]
		public void ARejectedNameShowsItsMessageOnceAndKeepsTheCursor()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 0);
			TextBox name = Part<TextBox>(group, "1");
			name.Focus();
			// A one-letter name is rejected when the box is left.
			name.Text = "a";
			RejectionShowsItsMessageOnceAfterTheLeave(form, name, Part<TextBox>(group, "2"));   // the display name box, empty
		}

		[Fact]
		public void ARejectedConstantShowsItsMessageAfterTheLeaveAndKeepsTheCursor()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 3);
			// Once the item is a user constant, the formula abc is rejected.
			Part<CheckBox>(group, "1").Checked = true;   // user constant
			HighlightRichTextBox formula = Part<HighlightRichTextBox>(group, null);
			formula.Focus();
			formula.Text = "abc";
			RejectionShowsItsMessageOnceAfterTheLeave(form, formula, Part<TextBox>(group, "3"));   // the description box
		}

		// a new 四則演算 item with its other fields filled, the cursor in its name box holding name
		static TextBox FilledArithmeticItem(MainForm form, string name)
		{
			GroupBox group = Group(form, 0);
			// Every field other than the name is valid, so only the name can cause the rejection.
			Part<TextBox>(group, "2").Text = "テスト";
			Part<TextBox>(group, "3").Text = "説明";
			Part<HighlightRichTextBox>(group, null).Text = "close() * 2";
			TextBox box = Part<TextBox>(group, "1");
			box.Focus();
			box.Text = name;
			return box;
		}

		[Fact]
		public void AQuickClickOnSaveThatRaisesARejectionSavesNothingAndTheCorrectedItemSaves()
		{
			MainForm form = Open();
			TextBox name = FilledArithmeticItem(form, "q");
			Button save = All(form).OfType<Button>().First(b => b.Text == "保存");
			// The file count taken before the click shows that the rejected save wrote nothing.
			int files = Directory.GetFiles(Data, "*", SearchOption.AllDirectories).Length;
			// the press's Leave and the release's click in one go, before the queued message
			RejectionShowsItsMessageOnceAfterTheLeave(form, name, save, save.PerformClick);
			Assert.Equal(files, Directory.GetFiles(Data, "*", SearchOption.AllDirectories).Length);
			// The helper hid the form, so it is shown again before the corrected save.
			form.Show();
			name.Text = "prc_Quick";
			save.PerformClick();
			Assert.True(File.Exists(Data + "/prc/prc_Quick.etd"));
			form.Hide();
		}

		[Fact]
		public void SaveFromTheEditMenuRunsTheEditedBoxsLeaveFirst()
		{
			MainForm form = Open();
			TextBox name = FilledArithmeticItem(form, "menuok");
			ToolStripMenuItem edit = (ToolStripMenuItem)form.MainMenuStrip.Items[1];
			edit.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "保存(&S)").PerformClick();
			Assert.True(File.Exists(Data + "/prc/prc_Menuok.etd"));
			// The file is written only under the normalised name, which shows the name box's Leave
			// ran before the menu's save.
			Assert.False(File.Exists(Data + "/prc/menuok.etd"));
			form.Hide();
		}

		[Fact]
		public void DeletingAnItemRemovesItsCompletionEntries()
		{
			MainForm form = Open();
			DragListView list = Find<DragListView>(form, "dragListView2");
			// The completion list holds entries for each item; after Alt+D and Yes, both forms of
			// prc_Range's entry must be gone.
			Assert.True(CompletionHost.Completion.HasPrefix("Range (prc_Range)"));
			list.Items["prc_Range"].Selected = true;
			Answer("Yes");
			Raise(list, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Alt | Keys.D));
			Assert.False(CompletionHost.Completion.HasPrefix("Range (prc_Range)"));
			Assert.False(CompletionHost.Completion.HasPrefix("prc_Range (prc_Range)"));
			form.Hide();
		}

		[Fact]
		public void UserConstantSwitchMovesTheNameToUlc()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 3);
			Part<TextBox>(group, "1").Text = "ul_Abc";
			Part<CheckBox>(group, "1").Checked = true;
			// Switching to a user constant changes the ul_ prefix to ulc_.
			Assert.Equal("ulc_Abc", Part<TextBox>(group, "1").Text);
			form.Hide();
		}

		[Fact]
		public void SelectingAClassShowsItsOscillators()
		{
			MainForm form = Open();
			DragTreeView tree = Find<DragTreeView>(form, "itemTreeView");
			tree.SelectedNode = tree.Nodes["ocl_Trend"];
			// Selecting a class node fills tab 4's name box and lists the oscillators in that
			// class.
			Assert.Equal("ocl_Trend", Part<TextBox>(Group(form, 4), "1").Text);
			Assert.True(Find<HeaderListView>(form, "itemListView").Items.ContainsKey("osc_Momentum"));
			form.Hide();
		}

		[Fact]
		public void ChoosingAClassShowsItsExpressionAndDescription()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 2);
			Part<ComboBox>(group, null).SelectedItem = "ocl_Range";
			// Boxes 4 and 5 take the chosen class's expression and description.
			Assert.Equal("レンジ系", Part<TextBox>(group, "4").Text);
			Assert.Equal("0から1の範囲", Part<TextBox>(group, "5").Text);
			form.Hide();
		}

		[Fact]
		public void ImportedItemsAreSavedInTheirLists()
		{
			MainForm form = Open();
			string xml = Path.Combine(Data, "import.xml");
			File.WriteAllText(xml, "<indicator name=\"Imp\" class=\"prc\"><title>取込</title><expression>close() * {1}</expression></indicator>\n"
				+ "<user-func name=\"Twice\"><expression>2 * 2</expression></user-func>\n", System.Text.Encoding.GetEncoding(932));
			form.ImportFile(xml);
			Assert.Equal("+Imp", Find<DragListView>(form, "dragListView2").Items["prc_Imp"].Text);
			Assert.True(Find<DragListView>(form, "dragListView4").Items.ContainsKey("ulc_Twice"));
			Assert.True(File.Exists(Data + "/prc/prc_Imp.etd"));
			Assert.Contains("close() * @1@", File.ReadAllText(Data + "/prc/prc_Imp.etd"));
			form.Hide();
		}

		[Fact]
		public void ActionButtonWritesTheFunctionsThatTheReaderReadsBack()
		{
			MainForm form = Open();
			Click(form, "検証エンジンへ送信");
			// The button writes the Functions XML files, and the reader must find three entries in
			// prc.xml with the parameter replaced, so @1@ becomes 5.
			ArrayList read = new Conversion.MarkupFileReader().ParseFile(Base + "Functions/prc.xml");
			App.Items.ItemData first = read.OfType<App.Items.ItemData>().First(i => i.Name == "prc_Average_1");
			Assert.Equal("ld_Sum(5, close()) / 5", first.Expression2);
			Assert.Equal(3, read.Count);
			form.Hide();
		}

		[Fact]
		public void TheBoardDrawsTheFunctionsInTheColoursTheEditorGaveThem()
		{
			MainForm form = Open();
			Click(form, "検証エンジンへ送信");
			form.Hide();
			// Initialize loads the function files just written, with the line colours the editor
			// gave them.
			App.Charts.AppContext.Initialize();
			// prc_Average's lines are Line/Red and Dotted/Blue in the sample EsData
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), App.Charts.AppContext.IndicatorSet.FindColumnByName("prc_Average_1").MarkerKind.Color.ToArgb());
			Assert.Equal(System.Drawing.Color.Blue.ToArgb(), App.Charts.AppContext.IndicatorSet.FindColumnByName("prc_Average_2").MarkerKind.Color.ToArgb());
		}

		[Fact]
		public void F3AndF2StepThroughTheTabs()
		{
			MainForm form = Open();
			TabControl tabs = Find<TabControl>(form, "mainTabControl");
			tabs.SelectedIndex = 0;
			// F3 moves forward, from tab 0 to 1. F2 moves back, so pressing it twice from tab 1
			// goes to 0 and then wraps to 4.
			Raise(form, "OnKeyDown", new KeyEventArgs(Keys.F3));
			Assert.Equal(1, tabs.SelectedIndex);
			Raise(form, "OnKeyDown", new KeyEventArgs(Keys.F2));
			Raise(form, "OnKeyDown", new KeyEventArgs(Keys.F2));
			Assert.Equal(4, tabs.SelectedIndex);
			form.Hide();
		}

		[Fact]
		public void SavedTagSettingsAreReadBack()
		{
			Open().Hide();
			File.Delete(Data + "/editor.cfg");
			// The deleted config is written again with its defaults, so the replacement below has
			// a line to change.
			new MainForm().Hide();   // writes the config with its defaults
			string cfg = File.ReadAllText(Data + "/editor.cfg", System.Text.Encoding.GetEncoding(932));
			// The regex allows any spacing before the equals sign and renames the expression tag
			// to formula; the file keeps code page 932.
			File.WriteAllText(Data + "/editor.cfg", System.Text.RegularExpressions.Regex.Replace(cfg, @"CommonEle_Expression\s*= expression", "CommonEle_Expression = formula"), System.Text.Encoding.GetEncoding(932));
			MainForm form = Open(false);
			string xml = Path.Combine(Data, "import.xml");
			File.WriteAllText(xml, "<indicator name=\"Imp\" class=\"vol\"><formula>volume()</formula></indicator>\n");
			form.ImportFile(xml);
			// The import's formula element is taken as the expression, so the item is created in
			// the vol list.
			Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_Imp"));
			form.Hide();
		}
	}
}
