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
	/// Stop writes, and its replay. MarketDataClient.AddGroup adds a stock only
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

		/// <summary>What AddGroup does for each stock after its limit check (MarketDataClient.AddGroup).</summary>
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

		/// <summary>"Start communication" with the stand-in serving a short feed for 7203, then "stop" and
		/// "save minute data", so that no later close of the board asks to save (in trading hours the bar opens).</summary>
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
			BoardPlayer.SaveAllData();
		}

		/// <summary>The live feed's log, moved to 10:00:30 (or start ms after 10:00) in the morning session where the bars
		/// are open, in practice mode after the board's first tick. The records before the volume 1500 (the first trade,
		/// of 500) are put at the start, that one a second later, and the rest keep their distance from it.</summary>
		static QuoteSheet StartPracticeInTradingHours(int start = 30000)
		{
			RunLiveFeed();
			byte[] log = File.ReadAllBytes(LogFile());
			// after the session id and the codes, records of packed time (hour << 22 | minute << 16 | second << 10 | ms),
			// board number, item, length, quote
			int trade = -1;
			for (int at = 8 + 4 * BitConverter.ToInt32(log, 4); at < log.Length; at += 10 + log[at + 9]) {
				int packed = BitConverter.ToInt32(log, at);
				int ms = ((packed >> 16 & 0x3f) * 60 + (packed >> 10 & 0x3f)) * 1000 + (packed & 0x3ff);
				if (trade < 0 && System.Text.Encoding.ASCII.GetString(log, at + 10, log[at + 9]).TrimEnd('\0') == "1500") {
					trade = ms - 1000;
				}
				ms = start + (trade < 0 ? 0 : (ms - trade + 3600000) % 3600000);
				BitConverter.GetBytes(10 << 22 | ms / 60000 << 16 | ms / 1000 % 60 << 10 | ms % 1000).CopyTo(log, at);
			}
			File.WriteAllBytes(LogFile(), log);
			ImportTests.OpenBoard();
			Assert.True(BoardPlayer.StartFromSource(LogFile()));
			int offset = BoardPlayer.Items[0].ActiveSeries.Offset;
			ImportTests.Pump(() => BoardPlayer.Items[0].ActiveSeries.Offset > offset);
			return RegisterStocks(Client());
		}

		/// <summary>Pumps until the replay thread has played the log's last record.</summary>
		static void PumpToTheEnd()
		{
			ReplaySession session = (ReplaySession)Client();
			ImportTests.Pump(() => session.GetProgress() >= 1d);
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

			byte[] bars = File.ReadAllBytes(AppSettings.AppPaths.DayFilePath(7203));
			// 44-byte records: time, open, high, low, close, ...
			Assert.Equal(2500f, BitConverter.ToSingle(bars, bars.Length - 44 + 16));
		}

		/// <summary>
		/// The live tick's wait (MarketSchedule, 9:00 open): the wake set 90 ms early before the
		/// open is followed by one 90 ms after the minute turns, plus the 55 ms margin.
		/// </summary>
		[Fact]
		public void AfterTheEarlyWakeBeforeTheOpenTheNextWakeComesJustAfterTheMinute()
		{
			App.Data.TradingSchedule sessions = new App.Data.MarketSchedule();
			DateTime before = new DateTime(2026, 12, 11, 8, 58, 0);
			int wait = sessions.AdvanceToTime(before);
			Assert.Equal(119965, wait);
			Assert.Equal(180, sessions.AdvanceToTime(before.AddMilliseconds(wait)));
		}

		[Fact]
		public void PracticeReplaysTheLogTheLiveFeedWrote()
		{
			RunLiveFeed();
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
		public void SeekingToTheEndPlaysTheLastRecordWithoutAnExceptionAndEachRecordInTheBarOfItsMinute()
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
			// the log's records lie in 10:00:30-10:00:32: as in an unbroken replay, all in the 10:00 bar
			Assert.Equal(App.Charts.ClockHelper.ToInt(DateTime.Today.AddHours(10)), BoardPlayer.Items[0].PreviousItem.Time);
			Assert.Equal(500d, BoardPlayer.Items[0].PreviousItem.Volume);
		}

		/// <summary>The bar of that minute after 10:00: the current one, or the one before once the board has ticked on.</summary>
		static App.Data.BarRecord BarOf(int minute)
		{
			App.Data.BarRecord bar = BoardPlayer.Items[0].PreviousItem;
			return bar.Time > App.Charts.ClockHelper.ToInt(DateTime.Today.AddHours(10).AddMinutes(minute)) ? bar.PreviousBar : bar;
		}

		[Fact]
		public void AfterASeekBackIntoTheLogsFirstMinuteTheNextMinutesRecordsGoIntoTheirOwnBar()
		{
			// records at 10:00:59.5 and, the volume 1500 (a trade of 500) among them, 10:01:00.5 and 10:01:01.5
			StartPracticeInTradingHours(59500);
			BoardPlayer.RestartAt(0d);
			PumpToTheEnd();

			Assert.Equal(App.Charts.ClockHelper.ToInt(DateTime.Today.AddHours(10).AddMinutes(1)), BarOf(1).Time);
			Assert.Equal(500d, BarOf(1).Volume);
		}

		[Fact]
		public void AtX4EachRecordGoesIntoTheBarOfItsMinute()
		{
			// records at 10:00:58.5, the trade of 500 at 10:00:59.5, and 10:01:00.5
			StartPracticeInTradingHours(58500);
			BoardPlayer.SetSpeed(4d);
			// both clocks from the log's first record, at x4
			BoardPlayer.SeekTo(0d);
			PumpToTheEnd();

			Assert.Equal(App.Charts.ClockHelper.ToInt(DateTime.Today.AddHours(10)), BarOf(0).Time);
			Assert.Equal(500d, BarOf(0).Volume);
			// practice started again runs the board's clock at x1, as its speed buttons and replay do
			BoardPlayer.FlushAndStop();
			Assert.True(BoardPlayer.StartFromSource(LogFile()));
			Assert.Equal(1d, typeof(BoardPlayer).GetField("speed", Private).GetValue(null));
		}

		[Fact]
		public void ResumeGoesOnFromThePausedMomentOfTheLog()
		{
			StartPracticeInTradingHours();
			BoardPlayer.PauseSession();
			// a pause of 20 s: the pause and the board's clock base 20 s earlier
			foreach (string name in new[] { "pauseTime", "realStartTicks" }) {
				FieldInfo field = typeof(BoardPlayer).GetField(name, Private);
				object value = field.GetValue(null);
				field.SetValue(null, value is DateTime ? (object)((DateTime)value).AddSeconds(-20) : (long)value - TimeSpan.TicksPerSecond * 20);
			}
			BoardPlayer.ResumeSession();

			long board = (long)typeof(BoardPlayer).GetField("virtualStartTicks", Private).GetValue(null);
			DateTime replay = (DateTime)typeof(ReplaySession).GetMethod("time_calc", Private).Invoke(Client(), null);
			Assert.InRange(replay.Ticks - board, 0, TimeSpan.TicksPerSecond);
		}

		[Fact]
		public void AfterTheEndASeekBackReplaysAndPracticeCanBeEndedAndStartedAgain()
		{
			QuoteSheet sheet = StartPracticeInTradingHours();
			PumpToTheEnd();
			BoardPlayer.RestartAt(0d);
			PumpToTheEnd();

			Assert.Equal("15", sheet.Cells["出来高"].CellRange.Text);
			Assert.True(SplitterHelper.SplitContainer.Visible);
			Assert.DoesNotContain("(シーク中)", StatusProgress.StatusText);
			Timer ended = (Timer)typeof(BoardPlayer).GetField("mainTimer", Private).GetValue(null);
			BoardPlayer.FlushAndStop();
			Assert.True(BoardPlayer.StartFromSource(LogFile()));
			// only the new session's timer moves the bars
			Assert.False(ended.Enabled);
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
