/*
 * Drives the board's main window and its dialogs in-process, reaching private fields and handlers
 * by reflection. Each test hands its body to Ui, which queues it to one shared STA thread and
 * blocks until it ends, rethrowing any failure there with its first stack trace. Each instance
 * points the settings at a fresh temp folder in its constructor; Dispose closes the form, disposes
 * the instance's timers and deletes the folder. A dialog is answered by registering a WhenShown
 * timer before the click that opens it. CloseMessageBoxes records each message box's text in
 * messages for the asserts, and Pump runs DoEvents so queued messages and timers get their turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Core;
using App.Dialogs;
using App.Grid;
using App.Import;
using App.StockListEditor;
using Modes;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The board's main window and dialogs, started as Program.Main starts them (Mono, Xvfb).
	/// Modal dialogs are answered from a WinForms timer, which their modal loop runs.
	/// </summary>
	[Collection("Board window")]
	public class UiTests : IDisposable
	{
		/// <summary>
		/// Resolved once for the type from the folder that holds App.sln; see FindRoot.
		/// </summary>
		static readonly string Data = Path.Combine(FindRoot(), "002_App", "data");
		/// <summary>
		/// xUnit makes a new instance per test, so every test writes its settings to a folder of
		/// its own; the "N" format gives 32 hex digits and no hyphens.
		/// </summary>
		readonly string configDir = Path.Combine(Path.GetTempPath(), "ui-config-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Filled in the order the boxes appear, so tests can check messages[0], the last entry or
		/// the whole sequence.
		/// </summary>
		readonly List<string> messages = new List<string>();
		/// <summary>
		/// Kept so Dispose can stop them; a timer left running on the shared UI thread would go on
		/// ticking in later tests and match their forms.
		/// </summary>
		readonly List<Timer> timers = new List<Timer>();
		MainForm form;

		/// <summary>
		/// This runs on the xUnit thread, before any form. ConfigDirectory is set first so
		/// LoadConfigFiles and SaveConfigFiles use the new folder. The navigator is switched off so
		/// a plain new MainForm opens no modal navigator; OpenSampleBoard switches it back on.
		/// </summary>
		public UiTests()
		{
			AppSettings.AppPaths.ConfigDirectory = configDir;
			SettingsWriter.LoadConfigFiles();
			SettingsWriter.Options.ShowNavigatorAtStartup = false;
			SettingsWriter.SaveConfigFiles();
		}

		public void Dispose()
		{
			// Forms and timers belong to the UI thread, so they are closed there; Pump(100) lets
			// the close messages run before the next test starts.
			Ui(() => {
				foreach (Timer t in timers) {
					t.Dispose();
				}
				if (form != null && !form.IsDisposed) {
					form.Close();
					form.Dispose();
				}
				Pump(100);
			});
			// Runs only after Ui has returned, so no form still holds files in the folder.
			if (Directory.Exists(configDir)) {
				Directory.Delete(configDir, true);
			}
		}

		/// <summary>
		/// The board has one UI thread (MainDialogHost keeps one editor form for the whole run),
		/// so every test's UI work runs on one thread of its own, as in the program.
		/// </summary>
		static readonly System.Collections.Concurrent.BlockingCollection<Action> uiQueue = StartUiThread();

		/// <summary>
		/// Static, so one thread serves every test in the class. It is a background thread, so it
		/// does not keep the process alive, and it is STA because WinForms controls such as
		/// WebBrowser need it.
		/// </summary>
		static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
		{
			var queue = new System.Collections.Concurrent.BlockingCollection<Action>();
			System.Threading.Thread thread = new System.Threading.Thread(() => {
				// GetConsumingEnumerable blocks until an action arrives; CompleteAdding is never
				// called, so the loop lasts as long as the process.
				foreach (Action a in queue.GetConsumingEnumerable()) {
					a();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			return queue;
		}

		/// <summary>
		/// Blocks the calling thread until body has run on the UI thread. done is set in finally,
		/// so a throwing body still releases the wait, and ExceptionDispatchInfo rethrows the
		/// failure with the stack of the failing assert. A body that never returns, such as a modal
		/// dialog nothing answers, blocks here for good.
		/// </summary>
		static void Ui(Action body)
		{
			Exception failure = null;
			using (var done = new System.Threading.ManualResetEventSlim()) {
				uiQueue.Add(() => {
					try { body(); } catch (Exception e) { failure = e; } finally { done.Set(); }
				});
				done.Wait();
			}
			if (failure != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		[Fact]
		public void StartBringsUpTheBoardWindow()
		{
			// The constructor alone, without Show, is enough to set SplitterHelper's statics and
			// build the grid's columns.
			Ui(() => {
				form = new MainForm();
				Assert.Same(form, SplitterHelper.MainForm);
				Assert.NotNull(SplitterHelper.WebBrowser);
				DataGridView grid = Field<DataGridView>("rankingGrid");
				Assert.True(grid.Columns.Contains("cNo") && grid.Columns.Contains("cTurnover"));
			});
		}

		[Fact]
		public void NavigatorOpensTheBoardAndCtrlWClosesIt()
		{
			// Sample.elf lists four stocks, so the board gets four panels. Closing the board must
			// not change the info panel's menu check.
			Ui(() => {
				OpenSampleBoard();
				Assert.Equal(4, WatchList.Items.Count);
				Assert.Equal(4, BoardPlayer.Items.Length);
				bool infoPanel = Field<ToolStripMenuItem>("showInfoPanelMenuItem").Checked;

				Key(Keys.Control | Keys.W);
				Assert.Null(BoardPlayer.Items);
				Assert.Equal(infoPanel, Field<ToolStripMenuItem>("showInfoPanelMenuItem").Checked);
			});
		}

		[Fact]
		public void ScrollPadArrowsScrollTheBoard()
		{
			Ui(() => {
				OpenSampleBoard();
				// rowScrollCount is private and static; one press of Down moves it from 0 to 1,
				// and Up moves it back to 0.
				ScrollPadForm pad = SplitterHelper.BrowserController;
				pad.Show();
				FieldInfo rows = typeof(BoardPlayer).GetField("rowScrollCount", BindingFlags.Static | BindingFlags.NonPublic);

				Field<Button>(pad, "buttonDown").PerformClick();
				Assert.Equal(1, rows.GetValue(null));
				Field<Button>(pad, "buttonUp").PerformClick();
				Assert.Equal(0, rows.GetValue(null));
			});
		}

		[Fact]
		public void PracticeBarPlayPausePausesAndResumesTheReplay()
		{
			Ui(() => {
				OpenSampleBoard();
				// Two records for 7203 at 09:00:00 and 09:00:30, in the same layout as the market
				// log test for imports.
				string log = Path.Combine(configDir, "marketlog_ui.esb");
				DateTime day = new DateTime(2026, 12, 11);
				using (BinaryWriter writer = new BinaryWriter(File.Create(log))) {
					// the layout of MarketDataClient.Shutdown
					writer.Write(App.Charts.ClockHelper.bmv(day));
					writer.Write(1);
					writer.Write(7203);
					foreach (int second in new[] { 0, 30 }) {
						TimedColor record = new TimedColor(day.AddHours(9).AddSeconds(second), 7203, SettingsWriter.RssDefinition.GetId("現在値"), System.Text.Encoding.GetEncoding(932).GetBytes("2500"));
						writer.Write(record.PackedTime);
						writer.Write(record.Index);
						writer.Write(record.ToRgbBytes());
						writer.Write((byte)record.Raw.Length);
						writer.Write(record.Raw);
					}
				}
				// The log is chosen before the start item is clicked. The message box closer runs
				// first, so any error box would be recorded and Assert.Empty would fail.
				SettingsWriter.Options.PracticeLogFile = log;
				form.Show();
				CloseMessageBoxes();
				Field<ToolStripMenuItem>("startPracticeMenuItem").PerformClick();
				Assert.Empty(messages);
				PracticeBar bar = Field<PracticeBar>("practiceBar");
				Assert.True(bar.Visible);
				FieldInfo paused = typeof(BoardPlayer).GetField("paused", BindingFlags.Static | BindingFlags.NonPublic);
				PictureBox play = Field<PictureBox>(bar, "picPraying");
				// A PictureBox has no PerformClick, so the protected OnClick is invoked. Each
				// click toggles paused: first true, then false.
				MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

				click.Invoke(play, new object[] { EventArgs.Empty });
				Assert.True((bool)paused.GetValue(null));
				click.Invoke(play, new object[] { EventArgs.Empty });
				Assert.False((bool)paused.GetValue(null));
				Field<ToolStripMenuItem>("stopPracticeMenuItem").PerformClick();
			});
		}

		[Fact]
		public void VolumeItemStartsFromTheSavedSettingAndTogglesIt()
		{
			Ui(() => {
				// Set before the board opens, so the menu item has to start unchecked; one click
				// checks it and saves true.
				SettingsWriter.MainConfig.ShowVolume = false;
				OpenSampleBoard();
				ToolStripMenuItem volume = Field<ToolStripMenuItem>("volumeMenuItem");
				Assert.False(volume.Checked);
				volume.PerformClick();
				Assert.True(volume.Checked);
				Assert.True(SettingsWriter.MainConfig.ShowVolume);
			});
		}

		[Fact]
		public void IntervalItemsSetEveryPanelsPeriodAndTheButtonCyclesThem()
		{
			Ui(() => {
				// the saved 30-minute candles are the panels' period when the board opens
				SettingsWriter.MainConfig.CandleSpan = 30;
				OpenSampleBoard();
				Assert.All(BoardPlayer.Items, item => Assert.Equal(30, Field<int>(item.CurrentLayout, "minutes")));
				Field<ToolStripMenuItem>("interval3MenuItem").PerformClick();
				Assert.All(BoardPlayer.Items, item => Assert.Equal(3, Field<int>(item.CurrentLayout, "minutes")));
				// Call passes form as the sender, followed by EventArgs.Empty. From 3 minutes the
				// cycle goes on to 5, moving the check and every panel's period.
				Call("CycleInterval", form, EventArgs.Empty);
				Assert.True(Field<ToolStripMenuItem>("interval5MenuItem").Checked);
				Assert.False(Field<ToolStripMenuItem>("interval3MenuItem").Checked);
				Assert.All(BoardPlayer.Items, item => Assert.Equal(5, Field<int>(item.CurrentLayout, "minutes")));
			});
		}

		[Fact]
		public void F6SetsTheHalfDayF1OneMinuteAndCtrlEOpensTheListEditor()
		{
			Ui(() => {
				OpenSampleBoard();
				// F6 checks half day and sets every layout to Constants.CurrentIndex minutes. F1
				// then unchecks it and sets 1 minute.
				Key(Keys.F6);
				Assert.True(Field<ToolStripMenuItem>("halfDayMenuItem").Checked);
				// the half day's layout spans the longest session
				Assert.All(BoardPlayer.Items, item => Assert.Equal(Constants.CurrentIndex, Field<int>(item.CurrentLayout, "minutes")));
				Key(Keys.F1);
				Assert.False(Field<ToolStripMenuItem>("halfDayMenuItem").Checked);
				Assert.All(BoardPlayer.Items, item => Assert.Equal(1, Field<int>(item.CurrentLayout, "minutes")));

				bool shown = false;
				// Registered before Ctrl+E, so the timer finds the editor inside its modal loop
				// and closes it, and Key can return.
				WhenShown<StockListEditorForm>(f => { shown = true; f.Close(); });
				Key(Keys.Control | Keys.E);
				Assert.True(shown);
			});
		}

		[Fact]
		public void OpacityItemsSetTheWindowsOpacity()
		{
			Ui(() => {
				form = new MainForm();
				// The opacity items work as a group: checking one unchecks the other, and Opacity
				// follows to two decimals.
				Field<ToolStripMenuItem>("opacity50MenuItem").PerformClick();
				Assert.Equal(0.5, form.Opacity, 2);
				Assert.False(Field<ToolStripMenuItem>("opacity100MenuItem").Checked);
				Field<ToolStripMenuItem>("opacity100MenuItem").PerformClick();
				Assert.Equal(1.0, form.Opacity, 2);
				Assert.False(Field<ToolStripMenuItem>("opacity50MenuItem").Checked);
			});
		}

		[Fact]
		public void ExitClosesTheBoardAndTheNextStartHasItsSettings()
		{
			Ui(() => {
				// Exit disposes the form within 3 s and closes the board. The info panel state it
				// saved must come back in the next MainForm.
				OpenSampleBoard();
				form.Show();
				Field<Button>("infoPanelButton").PerformClick();
				Field<ToolStripMenuItem>("exitMenuItem").PerformClick();
				Assert.True(Pump(3000, () => form.IsDisposed));
				Assert.Null(BoardPlayer.Items);

				// OpenSampleBoard saved ShowNavigatorAtStartup as true, so the new MainForm opens
				// the navigator; this timer closes it.
				WhenShown<NavigatorForm>(n => n.Close());
				form = new MainForm();
				Assert.True(Field<ToolStripMenuItem>("showInfoPanelMenuItem").Checked);
			});
		}

		[Fact]
		public void OscillatorItemsListTheUsersOscillatorsAndTheChosenOneShows()
		{
			Ui(() => {
				// Writes the sample functions before the board opens, so the second oscillator
				// menu lists ocl_Trend.
				WriteSampleFunctions();
				OpenSampleBoard();
				ToolStripMenuItem osc2 = Field<ToolStripMenuItem>("oscillator2MenuItem");
				ToolStripMenuItem trend = (ToolStripMenuItem)osc2.DropDownItems["ocl_Trend"];
				trend.PerformClick();
				Assert.True(trend.Checked);
				osc2.PerformClick();
				Assert.True(osc2.Checked);
				// Menu 2 maps to Oscillators[1]. Its setting string joins the enabled flag and the
				// name with a comma.
				Assert.True(SettingsWriter.MainConfig.Oscillators[1].Enabled);
				Assert.Equal("True,ocl_Trend", SettingsWriter.MainConfig.Oscillators[1].ToSettingString());
			});
		}

		[Fact]
		public void AltFSelectsTheFileMenuAndPageDownScrollsTheBoard()
		{
			Ui(() => {
				OpenSampleBoard();
				form.Show();
				// Alt+F has to select the File menu. Next and Prior are PageDown and PageUp, each
				// moving rowScrollCount by one row.
				Key(Keys.Alt | Keys.F);
				Assert.True(Field<ToolStripMenuItem>("fileMenuItem").Selected);
				FieldInfo rows = typeof(BoardPlayer).GetField("rowScrollCount", BindingFlags.Static | BindingFlags.NonPublic);
				Key(Keys.Next);
				Assert.Equal(1, rows.GetValue(null));
				Key(Keys.Prior);
				Assert.Equal(0, rows.GetValue(null));
			});
		}

		[Fact]
		public void ShowAllAndZoomArrangeThePanelsAndStandardPutsThemBack()
		{
			Ui(() => {
				OpenSampleBoard();
				form.Show();
				CellOverlay[] items = BoardPlayer.Items;
				// Show all spreads the four panels as a grid: the fourth sits right of the third
				// and below the second.
				Field<ToolStripMenuItem>("showAllWideMenuItem").PerformClick();
				Assert.True(items[3].Left > items[2].Left && items[3].Top > items[1].Top);
				Assert.All(items, i => Assert.True(i.Visible));

				// 1x2 keeps the first two panels side by side at one Top and hides the rest; 2x1
				// stacks them at one Left.
				Field<ToolStripMenuItem>("zoom1x2MenuItem").PerformClick();
				Assert.True(items[0].Visible && items[1].Visible && !items[2].Visible);
				Assert.Equal(items[0].Top, items[1].Top);
				Field<ToolStripMenuItem>("zoom2x1MenuItem").PerformClick();
				Assert.Equal(items[0].Left, items[1].Left);
				Assert.True(items[1].Top > items[0].Top);

				// Standard view puts each panel back at its AnchorPoint and clears the zoom
				// checks.
				Field<ToolStripMenuItem>("standardViewMenuItem").PerformClick();
				Assert.All(items, i => Assert.Equal(i.AnchorPoint, i.Location));
				Assert.False(Field<ToolStripMenuItem>("zoom2x1MenuItem").Checked);
			});
		}

		[Fact]
		public void IpButtonShowsTheInfoPanelAndTheSideItemsMoveIt()
		{
			Ui(() => {
				form = new MainForm();
				form.Show();
				// The info panel starts collapsed in Panel2, and infoPanelButton toggles it. The
				// first and second side items move the grid between Panel1 and Panel2, and
				// WebBrowser takes the other panel.
				SplitContainer split = Field<SplitContainer>("splitContainer");
				DataGridView grid = Field<DataGridView>("rankingGrid");
				Assert.True(split.Panel2Collapsed);
				Field<Button>("infoPanelButton").PerformClick();
				Assert.False(split.Panel2Collapsed);

				Field<ToolStripMenuItem>("infoPanelFirstMenuItem").PerformClick();
				Assert.Same(split.Panel1, grid.Parent);
				Assert.Same(split.Panel2, Field<WebBrowser>("webBrowser").Parent);
				Field<Button>("infoPanelButton").PerformClick();
				Assert.True(split.Panel1Collapsed && !split.Panel2Collapsed);

				Field<Button>("infoPanelButton").PerformClick();
				Field<ToolStripMenuItem>("infoPanelSecondMenuItem").PerformClick();
				Assert.Same(split.Panel2, grid.Parent);
			});
		}

		[Fact]
		public void SaveMinuteDataWritesTheDayFileOnceAfterStop()
		{
			Ui(() => {
				// DDE_FEED is set for the whole process and points at a one-line feed file in the
				// test's folder.
				string feed = Path.Combine(configDir, "feed.txt");
				Directory.CreateDirectory(configDir);
				File.WriteAllText(feed, "09:00:00,7203,現在値,2500\n");
				Environment.SetEnvironmentVariable("DDE_FEED", feed);
				OpenSampleBoard();
				CloseMessageBoxes();
				// Communication is started and stopped so there is something to save. The last
				// bar, nodeLimit - 1, of the first panel's series then gets fixed prices and
				// IsReady.
				Field<ToolStripMenuItem>("startCommMenuItem").PerformClick();
				Field<ToolStripMenuItem>("stopCommMenuItem").PerformClick();
				App.Data.ScheduleBuilder day = (App.Data.ScheduleBuilder)(object)BoardPlayer.Items[0].ActiveSeries;
				App.Data.BarRecord bar = day.GetOrCreateLevel(Field<int>(day, "nodeLimit") - 1);
				bar.SetBarData(bar.Time, 2499, 2502, 2498, 2500, 100, 0, 0, 0, 0);
				day.IsReady = true;
				// The day file is removed first, so the bytes read back can only come from this
				// save.
				File.Delete(AppSettings.AppPaths.DayFilePath(7203));

				Field<ToolStripMenuItem>("saveDataMenuItem").PerformClick();
				byte[] bars = File.ReadAllBytes(AppSettings.AppPaths.DayFilePath(7203));
				// The float 16 bytes into the file's last 44 bytes must match the 2500 given to
				// SetBarData. After one save the item is disabled, so the file is written once.
				Assert.Equal(2500f, BitConverter.ToSingle(bars, bars.Length - 44 + 16));
				Assert.False(Field<ToolStripMenuItem>("saveDataMenuItem").Enabled);
			});
		}

		/// <summary>The editor's action button writes the sample EsData's definitions to Functions.</summary>
		internal static void WriteSampleFunctions()
		{
			// Copies the EsDataSample tree into EsData, keeping relative paths. For example,
			// sample/x/y.txt becomes EsData/x/y.txt, because Substring(sample.Length + 1) drops
			// the folder and its separator.
			string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EsDataSample");
			foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories)) {
				string target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "EsData", file.Substring(sample.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target, true);
			}
			// Shown and pumped once before WriteFunctionFiles, and disposed afterwards by using.
			using (App.Highlighting.MainForm editor = new App.Highlighting.MainForm()) {
				editor.Show();
				Application.DoEvents();
				editor.WriteFunctionFiles();
			}
		}

		/// <summary>
		/// Saves the board file, the stock list and navigator-at-startup, so the MainForm
		/// constructor opens the navigator with them. The timer is set before the constructor so it
		/// can press OK in the navigator. The board then has 5 s to load its panels.
		/// </summary>
		void OpenSampleBoard()
		{
			SettingsWriter.Options.ShowNavigatorAtStartup = true;
			SettingsWriter.Options.LastBoardFile = Path.Combine(Data, "Sample_ES.xls");
			SettingsWriter.Options.PathBrList = Path.Combine(Data, "Sample.elf");
			SettingsWriter.SaveConfigFiles();
			WhenShown<NavigatorForm>(n => n.OnOkClick(n, EventArgs.Empty));
			form = new MainForm();
			Assert.True(Pump(5000, () => BoardPlayer.Items != null));
		}

		[Fact]
		public void CtrlDDoesNothingWhileStartIsDisabled()
		{
			// The start item is disabled here, so Ctrl+D has to bring up no message box and leave
			// the zoom items enabled.
			Ui(() => {
				form = new MainForm();
				CloseMessageBoxes();
				Assert.False(Field<ToolStripMenuItem>("startCommMenuItem").Enabled);
				Call("OnMainKeyDown", form, new KeyEventArgs(Keys.Control | Keys.D));
				Pump(100);
				Assert.Empty(messages);
				Assert.True(Field<ToolStripMenuItem>("zoom1x2MenuItem").Enabled);
			});
		}

		[Fact]
		public void ListEditorRefusesAnUnknownCodeAndAddsAnIndexedOne()
		{
			Ui(() => {
				// 6501 is added to BrandIndex and saved, so the editor can find it. 9999 is not
				// there, so it is refused. One message, messages[0], names both codes, and the new
				// stock lands last in the list and in grid column 1.
				SettingsWriter.BrandIndex.Stocks[6501] = new App.Data.MarketInfo("日立製作所", 6501, "東証1部", "株式");
				SettingsWriter.SaveConfigFiles();
				form = new MainForm();
				WhenShown<StockListEditorForm>(f => {
					Field<TextBox>(f, "codeTextBox").Text = "9999";
					Field<Button>(f, "addButton").PerformClick();
					Field<TextBox>(f, "codeTextBox").Text = "6501";
					Field<Button>(f, "addButton").PerformClick();
					Field<Button>(f, "okButton").PerformClick();
				});
				Field<ToolStripMenuItem>("editListMenuItem").PerformClick();

				Assert.Contains("9999", messages[0]);
				Assert.Contains("6501 日立製作所", messages[0]);
				int last = WatchList.Items.Count - 1;
				Assert.Equal("6501", WatchList.Items[last].code);
				Assert.Equal("6501", Field<DataGridView>("rankingGrid")[1, last].Value);
			});
		}

		[Fact]
		public void ListEditorMovesDragsAndDeletesStocksAndOkFillsTheGrid()
		{
			Ui(() => {
				form = new MainForm();
				// Tracing the edits on [c0,c1,c2,c3]: Up on index 2 gives [c0,c2,c1,c3]; Delete on
				// index 3 gives [c0,c2,c1]; dragging item 2 onto item 0 gives [c1,c0,c2], which is
				// the expected order.
				MainDialogHost.LoadList(Path.Combine(Data, "Sample.elf"));
				string[] codes = { WatchList.Items[0].code, WatchList.Items[1].code, WatchList.Items[2].code };
				WhenShown<StockListEditorForm>(f => {
					ListView list = Field<ListView>(f, "stockListView");
					list.Items[2].Selected = true;
					Field<Button>(f, "upButton").PerformClick();
					list.SelectedItems.Clear();
					list.Items[3].Selected = true;
					Field<Button>(f, "deleteButton").PerformClick();

					// DragEventArgs takes screen coordinates. The 5,2 offset puts the drop point
					// inside the first item's bounds.
					System.Drawing.Point over = list.PointToScreen(list.Items[0].Bounds.Location + new System.Drawing.Size(5, 2));
					DragEventArgs drop = new DragEventArgs(new DataObject(list.Items[2]), 0, over.X, over.Y, DragDropEffects.Move, DragDropEffects.Move);
					typeof(StockListEditorForm).GetMethod("StockListView_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { list, drop });
					Field<Button>(f, "okButton").PerformClick();
				});
				Field<ToolStripMenuItem>("editListMenuItem").PerformClick();

				string[] expected = { codes[1], codes[0], codes[2] };
				Assert.Equal(3, WatchList.Items.Count);
				DataGridView grid = Field<DataGridView>("rankingGrid");
				for (int i = 0; i < 3; i++) {
					Assert.Equal(expected[i], WatchList.Items[i].code);
					Assert.Equal(expected[i], grid[1, i].Value);
				}
			});
		}

		[Fact]
		public void ElfListLoadsWithItsFieldsAndSavesBack()
		{
			Ui(() => {
				// The first entry's order field equals its code, 7203. Saving to a copy and
				// loading it back keeps all four stocks.
				Assert.True(WatchList.LoadFromFile(Path.Combine(Data, "Sample.elf")));
				WatchItem first = WatchList.Items[0];
				Assert.Equal(new[] { "7203", "トヨタ自動車", "東証1部", "株式" }, new[] { first.code, first.name, first.market, first.kind });
				Assert.Equal(7203, first.order);

				string copy = Path.Combine(configDir, "copy.elf");
				Assert.True(WatchList.SaveToFile(copy));
				Assert.True(WatchList.LoadFromFile(copy));
				Assert.Equal(4, WatchList.Items.Count);
				Assert.Equal("トヨタ自動車", WatchList.Items[0].name);
			});
		}

		[Fact]
		public void ImportListLoadsTheChosenFile()
		{
			Ui(() => {
				form = new MainForm();
				// The dialog is matched by its title. ChooseFile types the path and presses Open,
				// and the chosen path is saved as PathBrList.
				WhenShownTitled("銘柄リストファイルを開く", f => ChooseFile(f, Path.Combine(Data, "Sample.elf")));
				Field<ToolStripMenuItem>("importListMenuItem").PerformClick();
				Assert.Equal(4, WatchList.Items.Count);
				Assert.Equal(Path.Combine(Data, "Sample.elf"), SettingsWriter.Options.PathBrList);
			});
		}

		[Fact]
		public void PracticeLogChoiceIsKept()
		{
			Ui(() => {
				// The test checks only the saved setting. Disposing the form and reloading the
				// config from the folder shows the choice was written.
				string log = Path.Combine(configDir, "session.esb");
				Directory.CreateDirectory(configDir);
				File.WriteAllBytes(log, new byte[0]);
				form = new MainForm();
				WhenShownTitled("ザラバ記録ファイルを指定する", f => ChooseFile(f, log));
				Field<ToolStripMenuItem>("practiceLogMenuItem").PerformClick();
				form.Dispose();
				SettingsWriter.LoadConfigFiles();
				Assert.Equal(log, SettingsWriter.Options.PracticeLogFile);
			});
		}

		[Fact]
		public void OptionsOkKeepsAnUnlistedInterval()
		{
			Ui(() => {
				// 2 minutes is not one of the listed intervals, so OK with no edits must leave it
				// unchanged.
				SettingsWriter.MainConfig.CandleSpan = 2;
				SettingsWriter.SaveConfigFiles();
				form = new MainForm();
				WhenShown<ConfigEditorForm>(f => Field<Button>(f, "buttonOK").PerformClick());
				Field<ToolStripMenuItem>("optionsMenuItem").PerformClick();
				Assert.Equal(2, SettingsWriter.MainConfig.CandleSpan);
			});
		}

		[Fact]
		public void OptionsCheckTheirBoxesOnLeaveAndOkKeepsCandlesPreOpenAndCsvChoices()
		{
			Ui(() => {
				SettingsWriter.BrandIndex.Stocks[6501] = new App.Data.MarketInfo("日立製作所", 6501, "東証1部", "株式");
				SettingsWriter.SaveConfigFiles();
				form = new MainForm();
				CloseMessageBoxes();
				string tse1Before = null, tse1After = null;
				// Two rejections are expected, in this order. Count 0 fails its Leave check. "a|b"
				// fails and is put back to the previous text.
				WhenShown<ConfigEditorForm>(f => {
					TextBox count = Field<TextBox>(f, "textBoxCandleCount");
					count.Text = "0";
					Leave(count);
					count.Text = "120";
					// Index 1 of comboBox1 turns pre-open candles off, as WithPreStart false shows
					// below.
					Field<ComboBox>(f, "comboBox1").SelectedIndex = 1;
					TextBox tse1 = Field<TextBox>(f, "textBox1");
					tse1Before = tse1.Text;
					tse1.Text = "a|b";
					Leave(tse1);
					tse1After = tse1.Text;

					// Walks up from the add button to its TabPage and selects that page, so the
					// CSV controls sit on the visible tab before they are used.
					Button add = Field<Button>(f, "buttonCSVAdd");
					Control page = add;
					while (!(page is TabPage)) {
						page = page.Parent;
					}
					((TabControl)page.Parent).SelectedTab = (TabPage)page;
					Field<CheckBox>(f, "checkBoxCSV").Checked = true;
					Field<TextBox>(f, "textBox8").Text = "6501";
					add.PerformClick();
					Field<Button>(f, "buttonOK").PerformClick();
				});
				Field<ToolStripMenuItem>("optionsMenuItem").PerformClick();

				Assert.Equal(new[] { "正の整数値を入力してください", "使用できない文字です /:,;?<>|" }, messages.ToArray());
				Assert.Equal(tse1Before, tse1After);
				Assert.Equal(120, SettingsWriter.MainConfig.CandleCount);
				Assert.False(SettingsWriter.MainConfig.WithPreStart);
				Assert.True(SettingsWriter.SettingsSection.UseCustomSearchPath);
				Assert.Equal("日立製作所", SettingsWriter.SettingsSection.StockEntries[6501].Name);

				// the saved code typed again is refused, and OK keeps the one entry
				WhenShown<ConfigEditorForm>(f => {
					Field<TextBox>(f, "textBox8").Text = "6501";
					Field<Button>(f, "buttonCSVAdd").PerformClick();
					Field<Button>(f, "buttonOK").PerformClick();
				});
				Field<ToolStripMenuItem>("optionsMenuItem").PerformClick();
				Assert.Equal("既に登録済みの銘柄です", messages[messages.Count - 1]);
				Assert.Single(SettingsWriter.SettingsSection.StockEntries);
			});
		}

		[Fact]
		public void FontButtonSetsTheChartFontSize()
		{
			Ui(() => {
				form = new MainForm();
				string chosen = null;
				// Matched by type name, and answered inside the options dialog's own modal loop.
				// It picks the last size, and that size's text must equal the saved font's
				// SizeInPoints.
				WhenShownWhere(d => d.GetType().Name == "DialogForm", d => {
					ListBox sizes = Find<ListBox>(d);
					sizes.SelectedIndex = sizes.Items.Count - 1;
					chosen = sizes.SelectedItem.ToString();
					Find<Button>(d, "OK").PerformClick();
				});
				WhenShown<ConfigEditorForm>(f => {
					Field<Button>(f, "buttonText").PerformClick();
					// Gives the font dialog's messages time to run before OK closes the options.
					Pump(300);
					Field<Button>(f, "buttonOK").PerformClick();
				});
				Field<ToolStripMenuItem>("optionsMenuItem").PerformClick();
				Assert.Equal(chosen, SettingsWriter.MainConfig.Font.SizeInPoints.ToString());
			});
		}

		[Fact]
		public void TextColourButtonSetsTheChartTextColour()
		{
			Ui(() => {
				form = new MainForm();
				// Setting DialogResult closes the modal picker with Yellow chosen.
				WhenShown<c.ColorPickerDialog>(d => { d.SelectedColor = System.Drawing.Color.Yellow; d.DialogResult = DialogResult.OK; });
				WhenShown<ConfigEditorForm>(f => {
					Field<Button>(f, "button1").PerformClick();
					Pump(300);
					Field<Button>(f, "buttonOK").PerformClick();
				});
				Field<ToolStripMenuItem>("optionsMenuItem").PerformClick();
				Assert.Equal(System.Drawing.Color.Yellow.ToArgb(), SettingsWriter.MainConfig.FontColorSetting.Color.ToArgb());
			});
		}

		[Fact]
		public void HideThisColumnHidesTheColumnUnderTheMenuAndResetBringsItBack()
		{
			Ui(() => {
				form = new MainForm();
				form.Show();
				Field<Button>("infoPanelButton").PerformClick();
				DataGridView grid = Field<DataGridView>("rankingGrid");
				// The menu opens one pixel inside the column's display rectangle, so hide acts on
				// cPerCh. The menu item kept in HeaderCell.Tag mirrors the column's visibility.
				DataGridViewColumn column = grid.Columns["cPerCh"];
				System.Drawing.Rectangle cell = grid.GetColumnDisplayRectangle(column.Index, false);
				ContextMenuStrip menu = Field<ContextMenuStrip>("rankingContextMenu");
				menu.Show(grid, new System.Drawing.Point(cell.Left + 1, 5));
				Field<ToolStripMenuItem>("hideColumnMenuItem").PerformClick();
				menu.Close();
				Assert.False(column.Visible);
				Assert.False(((ToolStripMenuItem)column.HeaderCell.Tag).Checked);

				Field<ToolStripMenuItem>("resetColumnsMenuItem").PerformClick();
				Assert.True(column.Visible && ((ToolStripMenuItem)column.HeaderCell.Tag).Checked);
			});
		}

		[Fact]
		public void ColumnWidthDialogRefusesAWidthOutOfRange()
		{
			Ui(() => {
				form = new MainForm();
				DataGridView grid = Field<DataGridView>("rankingGrid");
				// 500 is outside 1 to 200 and is refused with one message. 150 is accepted and
				// closes the dialog.
				WhenShown<ColumnWidthDialog>(d => {
					ComboBox box = Find<ComboBox>(d);
					box.Text = "500";
					Find<Button>(d, "OK").PerformClick();
					box.Text = "150";
					Find<Button>(d, "OK").PerformClick();
				});
				Field<ToolStripMenuItem>("columnWidthMenuItem").PerformClick();
				Assert.Contains("1以上200以下", Assert.Single(messages));
				Assert.Contains(grid.Columns.Cast(), c => c.Width == 150);
			});
		}

		[Fact]
		public void ColumnStateAndLayoutComeBackAtTheNextStart()
		{
			Ui(() => {
				// Closing the form saves the panel, stacked layout and column states to the
				// settings folder, and the second MainForm reads them back.
				form = new MainForm();
				Field<ToolStripMenuItem>("showInfoPanelMenuItem").PerformClick();
				Field<ToolStripMenuItem>("stackedMenuItem").PerformClick();
				ToolStripMenuItem perCh = (ToolStripMenuItem)Field<DataGridView>("rankingGrid").Columns["cPerCh"].HeaderCell.Tag;
				perCh.PerformClick();
				form.Close();
				form.Dispose();

				form = new MainForm();
				Assert.True(Field<ToolStripMenuItem>("showInfoPanelMenuItem").Checked);
				Assert.True(Field<ToolStripMenuItem>("stackedMenuItem").Checked);
				Assert.False(Field<DataGridView>("rankingGrid").Columns["cPerCh"].Visible);
			});
		}

		/// <summary>
		/// Mono reads a minimised window from the _NET_WM_STATE that a window manager keeps, so the
		/// test runs one (openbox) on its display for its time.
		/// </summary>
		[Fact]
		public void MinimisedWindowGoesToTheTrayAndComesBack()
		{
			// The window manager is killed in finally, so it never outlives the test, even if an
			// assert fails.
			using (System.Diagnostics.Process wm = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openbox") { UseShellExecute = false })) {
				try {
					Ui(() => {
						form = new MainForm();
						form.Show();
						NotifyIcon icon = Field<NotifyIcon>("notifyIcon");
						Assert.False(icon.Visible);
						// Minimizing is retried up to 20 times with a 500 ms wait each, about 10 s
						// in all, until the tray icon shows.
						for (int i = 0; i < 20 && !icon.Visible; i++) {
							form.WindowState = FormWindowState.Minimized;
							Pump(500, () => icon.Visible);
						}
						Assert.True(icon.Visible);

						Field<ToolStripMenuItem>("trayRestoreMenuItem").PerformClick();
						Assert.True(Pump(3000, () => form.WindowState == FormWindowState.Normal));
						Assert.False(icon.Visible);
					});
				} finally {
					wm.Kill();
					wm.WaitForExit();
				}
			}
		}

		// ---- helpers ----

		T Field<T>(string name) { return Field<T>(form, name); }

		/// <summary>Raises the control's Leave event, as moving the focus away does.</summary>
		static void Leave(Control c)
		{
			// Invokes the protected OnLeave, so the validation handlers run without any real focus
			// change.
			typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
		}

		static T Field<T>(object owner, string name)
		{
			// Looks up both private and public instance fields, on the owner's runtime type.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		static void Call(string name, MainForm owner, params object[] args)
		{
			// Puts owner first as the handler's sender. For example, Call("CycleInterval", form,
			// EventArgs.Empty) invokes CycleInterval(form, EventArgs.Empty).
			typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner }.Concat(args));
		}

		/// <summary>A key as the form's menus and KeyDown handler receive it.</summary>
		void Key(Keys keys)
		{
			// The message carries only the key code (keys & KeyCode), while keyData keeps the
			// modifiers. The args array is needed because ProcessCmdKey takes the message by ref.
			// Keys that no menu handles fall through to OnMainKeyDown, and Pump(100) then lets
			// their effects run.
			Message msg = Message.Create(form.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
			MethodInfo process = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);
			object[] args = new object[] { msg, keys };
			if (!(bool)process.Invoke(form, args)) {
				Call("OnMainKeyDown", form, new KeyEventArgs(keys));
			}
			Pump(100);
		}

		/// <summary>
		/// Searches depth-first in Controls order and returns the first T whose Text matches
		/// exactly, or the first T when text is null. Returns null if none.
		/// </summary>
		static T Find<T>(Control parent, string text = null) where T : Control
		{
			foreach (Control c in parent.Controls) {
				if (c is T && (text == null || c.Text == text)) {
					return (T)c;
				}
				T inner = Find<T>(c, text);
				if (inner != null) {
					return inner;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs act on the first T form that opens on this test's thread; its message boxes are
		/// recorded and closed (other test classes' forms are left alone).
		/// </summary>
		void WhenShown<T>(Action<T> act) where T : Form
		{
			WhenShownWhere(f => f is T, f => act((T)f));
		}

		void WhenShownTitled(string title, Action<Form> act)
		{
			WhenShownWhere(f => f.Text == title, act);
		}

		/// <summary>
		/// Every 50 ms, scans the open forms. InvokeRequired skips forms of other threads. The
		/// timer stops before act, so it fires at most once, and a dialog act opens cannot match it
		/// again. The message box closer is armed too, so boxes raised while answering are
		/// recorded.
		/// </summary>
		void WhenShownWhere(Func<Form, bool> match, Action<Form> act)
		{
			Timer timer = new Timer();
			timers.Add(timer);
			timer.Interval = 50;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f.Visible && !f.InvokeRequired && match(f)) {
						timer.Stop();
						act(f);
						return;
					}
				}
			};
			timer.Start();
			CloseMessageBoxes();
		}

		/// <summary>
		/// A single closer per test instance; each tick records and closes at most one box.
		/// </summary>
		bool closerOn;
		void CloseMessageBoxes()
		{
			if (closerOn) {
				return;
			}
			closerOn = true;
			Timer timer = new Timer();
			timers.Add(timer);
			timer.Interval = 50;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f.Visible && !f.InvokeRequired && f.GetType().Name == "MessageBoxForm") {
						// The box's text comes from the msgbox_text field of Mono's
						// MessageBoxForm.
						messages.Add(Field<string>(f, "msgbox_text"));
						f.Close();
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>Types the path into Mono's file dialog and presses its open button.</summary>
		static void ChooseFile(Form dialog, string path)
		{
			// Only top-level controls are checked. Editable combo boxes get the path, and
			// DropDownList ones are skipped. Then the first button found with the text "Open" or
			// "&Open" is pressed.
			foreach (Control c in dialog.Controls) {
				ComboBox box = c as ComboBox;
				if (box != null && box.DropDownStyle != ComboBoxStyle.DropDownList) {
					box.Text = path;
				}
			}
			foreach (Button b in new[] { Find<Button>(dialog, "Open"), Find<Button>(dialog, "&Open") }) {
				if (b != null) {
					b.PerformClick();
					return;
				}
			}
		}

		/// <summary>
		/// Returns true as soon as until holds. Otherwise it checks once more after the deadline,
		/// and with no until it returns true after waiting the full time.
		/// </summary>
		static bool Pump(int ms, Func<bool> until = null)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end) {
				Application.DoEvents();
				if (until != null && until()) {
					return true;
				}
				System.Threading.Thread.Sleep(10);
			}
			return until == null || until();
		}

		/// <summary>
		/// TrimEnd makes GetDirectoryName step up one level. For example, "/a/b/bin/" becomes
		/// "/a/b/bin" and then "/a/b".
		/// </summary>
		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "App.sln"))) {
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return dir;
		}
	}

	/// <summary>
	/// The board window sets the settings folder and starts AppContext and the board's statics:
	/// its tests run alone, after the parallel collections.
	/// </summary>
	[CollectionDefinition("Board window", DisableParallelization = true)]
	public class BoardWindowCollection
	{
	}

	static class UiTestExtensions
	{
		/// <summary>
		/// Returns a new array of a's items followed by b's; neither input is changed.
		/// </summary>
		public static object[] Concat(this object[] a, object[] b)
		{
			object[] all = new object[a.Length + b.Length];
			a.CopyTo(all, 0);
			b.CopyTo(all, a.Length);
			return all;
		}

		/// <summary>
		/// Yields the non-generic column collection as IEnumerable, so Assert.Contains can take a
		/// predicate over it.
		/// </summary>
		public static IEnumerable<DataGridViewColumn> Cast(this DataGridViewColumnCollection columns)
		{
			foreach (DataGridViewColumn c in columns) {
				yield return c;
			}
		}
	}
}
