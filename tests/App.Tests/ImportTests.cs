using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using App.Core;
using App.Grid;
using App.Import;
using App.StockListEditor;
using Modes;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The board (App/Import): the sample board opened through MainForm's handler chain, quotes written
	/// by WriteQueue into the board's cells, the ranking grid and the bars, and a market log read back.
	/// </summary>
	[Collection("Settings files")]
	public class ImportTests : IDisposable
	{
		static MainForm form;

		// The board's bars are sized for the formulas loaded so far; later tests load more (each
		// main window and AppContext.Initialize), and a stale board painted then throws on this thread.
		public void Dispose()
		{
			CloseBoard();
		}

		internal static void CloseBoard()
		{
			if (BoardPlayer.Items != null) {
				Call("OnCloseBoardClick");
			}
		}

		static string SampleBoard()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "002_App/data/Sample_ES.xls"))) {
				dir = dir.Parent;
			}
			return Path.Combine(dir.FullName, "002_App/data/Sample_ES.xls");
		}

		internal static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		static void Call(string handler)
		{
			typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		/// <summary>Three stocks in the list, then File > open board with the sample board.</summary>
		internal static void OpenBoard(string board = null)
		{
			if (form == null) {
				SettingsWriter.LoadConfigFiles();
				SettingsWriter.Options.ShowNavigatorAtStartup = false;
				SettingsWriter.SaveConfigFiles();
				form = new MainForm();
				form.Show();
			}
			if (BoardPlayer.Items != null) {
				Call("OnCloseBoardClick");
			}
			WatchList.Items.Clear();
			string msg;
			foreach (string code in new[] { "7203", "6758", "9984" }) {
				WatchList.AddItem(WatchItemFactory.get_iss_data(code, "N" + code, "東証1部", "株式", out msg));
				// no minute data that earlier tests saved today: after the close the board stands on the day's last bar
				File.Delete(AppSettings.AppPaths.DayFilePath(int.Parse(code)));
			}
			SheetOutput.FillRows();
			form.OnOpenExcelClick(new NavigatorForm(), new MessageEventArgs(board ?? SampleBoard()));
			Pump(() => BoardPlayer.Items != null);
		}

		static int Pixels(object points, float dpi)
		{
			return (int)Math.Round((double)points * dpi / 72d);
		}

		[Fact]
		public void TheSampleBoardGetsAPanelOverEachStocksChartCellsAndClosingClearsThem()
		{
			OpenBoard();

			// Config B4:G4 = 1 1 2 2 19 13: blocks of 18 rows x 12 columns, two to a row; B47:I47: the
			// chart covers rows 1-16, columns 4-11 of a block. The third stock is the second row's first.
			Assert.Equal(3, BoardPlayer.Items.Length);
			CellOverlay third = BoardPlayer.Items[2];
			Assert.Equal(20, third.TopRow);
			Assert.Equal(5, third.LeftColumn);
			Excel.Range corner = (Excel.Range)BoardPlayer.CellRange[20, 5];
			Excel.Range far = (Excel.Range)BoardPlayer.CellRange[20 + 16, 5 + 8];
			float dpi;
			using (Graphics graphics = form.CreateGraphics()) {
				dpi = graphics.DpiX;
			}
			Assert.InRange(third.Left, Pixels(corner.Left, dpi) - 1, Pixels(corner.Left, dpi) + 1);
			Assert.InRange(third.Top, Pixels(corner.Top, dpi) - 1, Pixels(corner.Top, dpi) + 1);
			Assert.InRange(third.Right, Pixels(far.Left, dpi) - 2, Pixels(far.Left, dpi) + 2);
			Assert.True(third.Visible);
			Assert.Same(SplitterHelper.FirstPanel, third.Parent);

			Call("OnCloseBoardClick");
			Assert.Null(BoardPlayer.Items);
			foreach (Control control in SplitterHelper.FirstPanel.Controls) {
				Assert.IsNotType<CellOverlay>(control);
			}

			// a cell map row (Config C9:F38) whose item name is left empty is skipped, the rest are read
			string gap = Path.Combine(Path.GetTempPath(), "board_with_an_empty_item.xls");
			File.Copy(SampleBoard(), gap, true);
			Excel._Workbook book = (Excel._Workbook)new Excel.ApplicationClass().Workbooks.Open(gap);
			Excel._Worksheet config = (Excel._Worksheet)book.Worksheets["Config"];
			((Excel.Range)config.Cells[9, 5]).Value = null;
			book.Save();
			OpenBoard(gap);
			Assert.Equal(3, BoardPlayer.Items.Length);
			Assert.Equal(9, BoardPlayer.Schedule.Count);
		}

		/// <summary>
		/// Quotes for the first stock as MarketDataClient.OnItemData queues them (Shift_JIS text):
		/// WriteQueue.Run writes the board cell, the ranking grid row and the current bar.
		/// </summary>
		[Fact]
		public void QueuedQuotesReachTheBoardCellTheGridRowAndTheBar()
		{
			OpenBoard();
			Assert.True(BoardPlayer.StartSession());
			CellOverlay panel = BoardPlayer.Items[0];
			if (panel.PreviousItem == null) {
				// in trading hours the first bar opens at the next minute tick
				typeof(BoardPlayer).GetMethod("OnLiveTick", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null, EventArgs.Empty });
			}
			// What AddGroup does for a stock once the stock limit lets it in.
			QuoteSheet sheet = new QuoteSheet(0, WatchList.Items[0], panel);
			sheet.Initialize(null);
			WriteQueue queue = new WriteQueue();
			queue.SetStopping(false);
			queue.Start(form.Handle);
			Encoding sjis = Encoding.GetEncoding(932);
			// the cumulative volume repeated unchanged keeps the board cell in share units
			foreach (string[] quote in new[] { new[] { "単位株数", "100" }, new[] { "現在値", "2500" }, new[] { "出来高", "1000" }, new[] { "出来高", "1500" }, new[] { "出来高", "1500" } }) {
				queue.Enqueue(new WriteRequest(sheet.Cells[quote[0]], sjis.GetBytes(quote[1] + "\0\0")));
			}
			Pump(() => queue.Count == 0 && panel.PreviousItem.Close == 2500);
			System.Threading.Thread.Sleep(300);
			queue.SetStopping(true);

			// cell map C9:F38: 現在値 at row 1, column 1 of the block
			Assert.Equal("2500", ((Excel.Range)BoardPlayer.CellRange[2, 2]).Text);
			DataGridView grid = (DataGridView)typeof(SheetOutput).GetField("grid", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.Equal(2500d, grid[SheetOutput.NowColumn, 0].Value);
			Assert.Equal(2500d, panel.PreviousItem.Close);
			Assert.Equal(1500d, sheet.Volume);
			BoardPlayer.FlushAndStop();
			// saved, so closing the board asks nothing (in trading hours it would ask to save the bars)
			BoardPlayer.SaveAllData();
			Assert.Equal("15", sheet.Cells["出来高"].CellRange.Text);
		}

		/// <summary>
		/// A market log record of an item outside RssDefinition is written with index 0xFFFFFF; the
		/// log still loads, and the practice bar can ask for a time before playback has started.
		/// </summary>
		[Fact]
		public void AMarketLogIsReadBackAndItsTimesAreKnownBeforePlayback()
		{
			OpenBoard();
			string path = Path.Combine(Path.GetTempPath(), "marketlog_import_test.esb");
			DateTime day = new DateTime(2026, 12, 11);
			using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
				// the layout of MarketDataClient.Shutdown
				writer.Write(App.Charts.ClockHelper.bmv(day));
				writer.Write(1);
				writer.Write(7203);
				TimedColor[] records = {
					new TimedColor(day.AddHours(9), 7203, SettingsWriter.RssDefinition.GetId("現在値"), Encoding.GetEncoding(932).GetBytes("2500")),
					new TimedColor(day.AddHours(9).AddSeconds(30), 7203, SettingsWriter.RssDefinition.GetId("気配表示"), Encoding.GetEncoding(932).GetBytes("特")),
				};
				foreach (TimedColor record in records) {
					writer.Write(record.PackedTime);
					writer.Write(record.Index);
					writer.Write(record.ToRgbBytes());
					writer.Write((byte)record.Raw.Length);
					writer.Write(record.Raw);
				}
			}
			ReplaySession session = new ReplaySession();
			Assert.True(session.LoadRecording(path));
			Assert.Equal(day, session.GetSessionDate().Date);
			Assert.Equal(day.AddHours(9).AddSeconds(30), session.GetTimeAtFraction(1d));
			File.Delete(path);
		}
	}
}
