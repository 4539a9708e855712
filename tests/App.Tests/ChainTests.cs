using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Core;
using App.Dde;
using App.Grid;
using App.Import;
using Modes;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// Live quotes from the DDE stand-in through MarketDataClient to the board, the market log that
	/// Stop writes, and its replay (issues 9 and 10). MarketDataClient.AddGroup adds a stock only
	/// under the stock-count limit, which stays in force: the tests begin at the step after it.
	/// </summary>
	[Collection("Settings files")]
	public class ChainTests : IDisposable
	{
		public void Dispose()
		{
			ImportTests.CloseBoard();
		}

		const BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

		static string LogFile()
		{
			return Path.Combine(AppSettings.AppPaths.LogDirectory, "marketlog_" + DateTime.Now.ToString("yyyyMMdd") + ".esb");
		}

		/// <summary>What AddGroup does for each stock after its limit check (MarketDataClient.cs:192-198).</summary>
		static QuoteSheet RegisterStocks(MarketDataClient client)
		{
			DdeClient session = (DdeClient)typeof(MarketDataClient).GetField("session", Private).GetValue(client);
			Dictionary<string, QuoteSheet> groups = (Dictionary<string, QuoteSheet>)typeof(MarketDataClient).GetField("groups", Private).GetValue(client);
			for (int i = 0; i < WatchList.Items.Count; i++) {
				QuoteSheet sheet = new QuoteSheet(i, WatchList.Items[i], BoardPlayer.Items[i]);
				if (session != null) {
					session.RegisterTopic(sheet.Code);
				}
				sheet.Initialize(session);
				groups.Add(sheet.Code, sheet);
			}
			return groups["7203"];
		}

		static MarketDataClient Client()
		{
			return (MarketDataClient)typeof(BoardPlayer).GetField("client", Private).GetValue(null);
		}

		static void OpenBarIfTrading(string tick)
		{
			if (BoardPlayer.Items[0].PreviousItem == null) {
				// in trading hours the first bar opens at the next minute tick
				typeof(BoardPlayer).GetMethod(tick, Private).Invoke(null, new object[] { null, EventArgs.Empty });
			}
		}

		/// <summary>"Start communication" with the stand-in serving a short feed for 7203, then "stop".</summary>
		static void RunLiveFeed()
		{
			string feed = Path.Combine(Path.GetTempPath(), "chain_test_feed.txt");
			File.WriteAllText(feed, "09:00:00,7203,単位株数,100\n09:00:00,7203,現在値,2500\n09:00:00,7203,出来高,1000\n09:00:01,7203,出来高,1500\n09:00:02,7203,高値,2500\n");
			Environment.SetEnvironmentVariable("DDE_FEED", feed);
			ImportTests.OpenBoard();
			SettingsWriter.Options.WritePracticeLog = true;
			File.Delete(LogFile());
			Assert.True(BoardPlayer.StartSession());
			OpenBarIfTrading("OnLiveTick");
			QuoteSheet sheet = RegisterStocks(Client());
			ImportTests.Pump(() => sheet.HighPrice == 2500d);
			System.Threading.Thread.Sleep(300);
			BoardPlayer.FlushAndStop();
		}

		/// <summary>The live feed's log, moved into the morning session (10 o'clock) where the bars are open, in practice mode.</summary>
		static QuoteSheet StartPracticeInTradingHours()
		{
			RunLiveFeed();
			byte[] log = File.ReadAllBytes(LogFile());
			// after the session id and the codes, records of packed time (hour << 22 | ...), board number, item, length, quote
			for (int at = 8 + 4 * BitConverter.ToInt32(log, 4); at < log.Length; at += 10 + log[at + 9]) {
				BitConverter.GetBytes(BitConverter.ToInt32(log, at) & 0x3fffff | 10 << 22).CopyTo(log, at);
			}
			File.WriteAllBytes(LogFile(), log);
			ImportTests.OpenBoard();
			Assert.True(BoardPlayer.StartFromSource(LogFile()));
			OpenBarIfTrading("OnReplayTick");
			return RegisterStocks(Client());
		}

		/// <summary>Pumps until the replay thread has played the log's last record.</summary>
		static void PumpToTheEnd()
		{
			System.Threading.Thread replay = (System.Threading.Thread)typeof(ReplaySession).GetField("replay_thread", Private).GetValue(Client());
			ImportTests.Pump(() => !replay.IsAlive);
			System.Threading.Thread.Sleep(300);
		}

		[Fact]
		public void TheFeedFillsCellGridAndBarAndStopWritesTheLogAndSaveTheDayFile()
		{
			RunLiveFeed();

			// cell map C9:F38: 現在値 at row 1, column 1 of the block
			Assert.Equal("2500", ((Excel.Range)BoardPlayer.CellRange[2, 2]).Text);
			DataGridView grid = (DataGridView)typeof(SheetOutput).GetField("grid", Private).GetValue(null);
			Assert.Equal(2500d, grid[SheetOutput.NowColumn, 0].Value);
			Assert.Equal(2500d, BoardPlayer.Items[0].PreviousItem.Close);
			Assert.True(new FileInfo(LogFile()).Length > 0);

			string dayFile = AppSettings.AppPaths.DayFilePath(7203);
			File.Delete(dayFile);
			BoardPlayer.SaveAllData();
			byte[] bars = File.ReadAllBytes(dayFile);
			// 44-byte records: time, open, high, low, close, ...
			Assert.Equal(2500f, BitConverter.ToSingle(bars, bars.Length - 44 + 16));
		}

		[Fact]
		public void PracticeReplaysTheLogTheLiveFeedWrote()
		{
			RunLiveFeed();
			BoardPlayer.SaveAllData();
			ImportTests.OpenBoard();
			Assert.Null(((Excel.Range)BoardPlayer.CellRange[2, 2]).Value);

			Assert.True(BoardPlayer.StartFromSource(LogFile()));
			OpenBarIfTrading("OnReplayTick");
			QuoteSheet sheet = RegisterStocks(Client());
			ImportTests.Pump(() => sheet.Volume == 1500d);
			System.Threading.Thread.Sleep(300);
			BoardPlayer.FlushAndStop();

			Assert.Equal("2500", ((Excel.Range)BoardPlayer.CellRange[2, 2]).Text);
			Assert.Equal(2500d, BoardPlayer.Items[0].PreviousItem.Close);
		}

		[Fact]
		public void SeekingToTheEndPlaysTheLastRecordWithoutAnException()
		{
			QuoteSheet sheet = StartPracticeInTradingHours();
			Exception thrown = null;
			UnhandledExceptionEventHandler handler = (o, e) => thrown = (Exception)e.ExceptionObject;
			AppDomain.CurrentDomain.UnhandledException += handler;
			// the slider's maximum, during the countdown
			BoardPlayer.SeekTo(1d);
			PumpToTheEnd();
			AppDomain.CurrentDomain.UnhandledException -= handler;

			Assert.Null(thrown);
			Assert.Equal("15", sheet.Cells["出来高"].CellRange.Text);
			Assert.Equal(2500d, sheet.HighPrice);
		}

		[Fact]
		public void AfterSeekingBackCellAndBarFollowTheLogAndTheStatusKeepsItsDate()
		{
			QuoteSheet sheet = StartPracticeInTradingHours();
			ImportTests.Pump(() => sheet.Volume == 1500d);
			// back to the start while the last record (高値) is still to come
			BoardPlayer.RestartAt(0d);
			PumpToTheEnd();

			// the volumes up to the maximum before the seek are taken again, in units of 100
			Assert.Equal("15", sheet.Cells["出来高"].CellRange.Text);
			Assert.Equal(2500d, BoardPlayer.Items[0].PreviousItem.Close);
			Assert.StartsWith(DateTime.Today.ToString("d"), StatusProgress.StatusText);
		}
	}
}
