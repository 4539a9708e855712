using System;
using System.IO;
using App.Charts;
using App.Core;
using App.Data;
using App.Filters;
using Xunit;
using AppContext = App.Charts.AppContext;

namespace App.Tests
{
	// One collection with FormulaFunctionsTests, which shares AppContext and needs the editor's EsData
	[Collection("Editor")]
	public class FormulaTests
	{
		static readonly DateTime Day = new DateTime(2008, 3, 10, 16, 0, 0);
		static readonly DateTime NextDay = new DateTime(2008, 3, 11, 16, 0, 0);
		static readonly double[] Closes = { 100, 102, 101, 105, 107, 104, 110, 108 };

		static FormulaTests()
		{
			AppContext.Initialize();
		}

		// Writes one day of bars (open = close - 1, high = close + 2, low = close - 2) with Save,
		// sell volume i and buy volume 100, and loads them back as the previous day of NextDay.
		internal static ScheduleBuilder Bars(int code)
		{
			File.Delete(AppSettings.AppPaths.DayFilePath(code));
			// Save writes the bars from the offset of the board's last session on: as before any session
			typeof(App.Import.BoardPlayer).GetField("currentOffset", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, -1);
			Refresher.Resize();
			InstrumentInfo instrument = new InstrumentInfo("test", code, Group.Daily, AppContext.StockBook);
			ScheduleBuilder day = new ScheduleBuilder();
			day.Update(instrument, Day);
			for (int i = 0; i < Closes.Length; i++)
			{
				BarRecord bar = day.GetOrCreateLevel(i);
				bar.SetBarData(bar.Time, Closes[i] - 1, Closes[i] + 2, Closes[i] - 2, Closes[i], 100 + i, i, 100, 0, 0);
			}
			day.IsReady = true;
			day.Save();
			ScheduleBuilder next = new ScheduleBuilder();
			next.Update(instrument, NextDay);
			return next;
		}

		// The columns stay in the shared IndicatorSet; they have no MarkerKind (the loader gives every
		// column one), so they are kept off the charts that later tests paint.
		static CachedFormula Column(string name, string text)
		{
			CachedFormula column = AppContext.IndicatorSet.AddParsedColumn(text, new q.FormulaSource(name));
			column.DrawShape = Permissions.NONE;
			return column;
		}

		[Fact]
		public void FormulasGiveTheValuesComputedByHand()
		{
			CachedFormula price = Column("f_price", "pclose(2)");
			CachedFormula arithmetic = Column("f_arith", "(phigh - plow) * 2 + -popen / 4");
			CachedFormula average = Column("f_sma", "ld_Sma(3, pclose)");
			CachedFormula ema = Column("f_ema", "ld_Ema(3, pclose)");
			CachedFormula comparison = Column("f_cmp", "lr_If(pclose >= 105 and popen < 106, 1, 0)");
			CachedFormula condition = Column("f_if", "if(pclose > pclose(2), pclose, 0 - 1)");
			CachedFormula reference = Column("f_ref", "f_sma * 3 + 1");
			ScheduleBuilder bars = Bars(9001);

			Assert.Equal(101, bars.GetOrCreateLevel(3).GetIndicatorValue(price));
			Assert.True(double.IsNaN(bars.GetOrCreateLevel(0).GetIndicatorValue(price)));
			Assert.Equal(4 * 2 - 104 / 4.0, bars.GetOrCreateLevel(3).GetIndicatorValue(arithmetic));
			Assert.Equal((101 + 105 + 107) / 3.0, bars.GetOrCreateLevel(4).GetIndicatorValue(average), 9);
			// The first bar with the whole look-back holds the seed, the next one steps from it.
			double seed = (102 + 101 + 105) / 3.0;
			Assert.Equal(seed, bars.GetOrCreateLevel(3).GetIndicatorValue(ema), 9);
			Assert.Equal((2 * 107 + 2 * seed) / 4, bars.GetOrCreateLevel(4).GetIndicatorValue(ema), 9);
			Assert.Equal(1, bars.GetOrCreateLevel(3).GetIndicatorValue(comparison));
			Assert.Equal(0, bars.GetOrCreateLevel(6).GetIndicatorValue(comparison));
			Assert.Equal(0, bars.GetOrCreateLevel(2).GetIndicatorValue(comparison));
			Assert.Equal(105, bars.GetOrCreateLevel(3).GetIndicatorValue(condition));
			Assert.Equal(-1, bars.GetOrCreateLevel(5).GetIndicatorValue(condition));
			Assert.Equal(101 + 105 + 107 + 1, bars.GetOrCreateLevel(4).GetIndicatorValue(reference), 9);
		}

		// Bars from the start as the board computes them, each one after the bar before it.
		[Fact]
		public void TrendAndStatisticFunctionsGiveTheValuesComputedByHand()
		{
			CachedFormula minusDm = Column("f_mdm", "ld_Mdm()");
			CachedFormula sar = Column("f_sar", "ld_Sars(0, 1, 0.02, 0.2, 0.02)");
			CachedFormula sarFixed = Column("f_sarnaf", "ld_SarsNaf(0, 1, 0.02, 0.2, 0.02)");
			CachedFormula kendall = Column("f_kendall", "ld_CcKendall(3, pclose, lr_If(pclose > 101, 1, 0))");
			CachedFormula round = Column("f_round", "ld_Round(0, -pclose / 4)");
			ScheduleBuilder bars = Bars(9007);
			double[] values = new double[5];
			for (int i = 1; i < values.Length; i++) {
				values[i] = bars.GetOrCreateLevel(i).GetIndicatorValue(sar);
			}

			// low 105 -> 102: a fall of 3 is minus movement; the high fell too, so plus is 0
			Assert.Equal(3, bars.GetOrCreateLevel(5).GetIndicatorValue(minusDm));
			Assert.Equal(0, bars.GetOrCreateLevel(4).GetIndicatorValue(minusDm));
			// from 1 below the first low (97) towards the highest high, the factor 0.02 growing by 0.02 a bar
			Assert.Equal(97.28, values[1], 9);
			Assert.Equal(98.428544, values[3], 9);
			Assert.Equal(99.4856896, values[4], 9);
			// the same with the factor kept at 0.02
			bars.GetOrCreateLevel(1).GetIndicatorValue(sarFixed);
			bars.GetOrCreateLevel(2).GetIndicatorValue(sarFixed);
			Assert.Equal(97.471656, bars.GetOrCreateLevel(3).GetIndicatorValue(sarFixed), 9);
			// closes 102, 101, 105 against 1, 0, 1: two concordant pairs, one pair tied in the second series
			Assert.Equal(2 / Math.Sqrt(3 * 2), bars.GetOrCreateLevel(3).GetIndicatorValue(kendall), 9);
			Assert.Equal(-25, bars.GetOrCreateLevel(2).GetIndicatorValue(round));
			Assert.Equal(-26, bars.GetOrCreateLevel(1).GetIndicatorValue(round));
		}

		[Fact]
		public void TicksAreCountedInTheBandThePriceMovesInto()
		{
			CachedFormula add = Column("f_tickadd", "ld_TickAdd(2000, 1)");
			CachedFormula count = Column("f_tickcount", "ld_TickCount(2990, 20)");
			ScheduleBuilder bars = Bars(9005);

			Assert.Equal(2005, bars.GetOrCreateLevel(3).GetIndicatorValue(add));
			// 2990 -> 2995 -> 3000 in 5s, then 3000 -> 3010 in 10s
			Assert.Equal(3, bars.GetOrCreateLevel(3).GetIndicatorValue(count));
		}

		[Fact]
		public void AFormulaWithASyntaxErrorIsRefused()
		{
			Exception missing = Assert.ThrowsAny<Exception>(() => Column("bad1", "pclose +"));
			Assert.Contains("途中で終わって", missing.Message);
			Exception arity = Assert.ThrowsAny<Exception>(() => Column("bad2", "ld_Sma(pclose)"));
			Assert.Contains("引数の数", arity.Message);
			Assert.ThrowsAny<Exception>(() => Column("bad3", "(pclose * 2"));
		}

		[Fact]
		public void ADayFileWrittenBySaveIsReadBackByLoad()
		{
			ScheduleBuilder bars = Bars(9002);
			BarRecord bar = bars.GetOrCreateLevel(3);
			Assert.Equal(new double[] { 104, 107, 103, 105, 103 }, new double[] { bar.Open, bar.High, bar.Low, bar.Close, bar.Volume });
			Assert.Equal(new DateTime(2008, 3, 10, 9, 3, 0), ClockHelper.FromInt(bar.Time));
			// 5-minute bars built from them: the first holds minutes 0-4.
			BarRecord five = bars.Bucket5.GetBar(2);
			Assert.Equal(new double[] { 99, 109, 98, 107, 510 }, new double[] { five.Open, five.High, five.Low, five.Close, five.Volume });

			// loaded two days on, the day between, which has no bars, keeps its own date
			ScheduleBuilder later = new ScheduleBuilder();
			later.Update(new InstrumentInfo("test", 9002, Group.Daily, AppContext.StockBook), NextDay.AddDays(1));
			Assert.Equal(new DateTime(2008, 3, 11, 9, 0, 0), ClockHelper.FromInt(later.GetOrCreateLevel(later.NodeLimit / 3).Time));
		}

		[Fact]
		public void ATenMinuteBarsBuyRatioIsTheRatioOfItsSummedBands()
		{
			CachedFormula ratio = Column("f_buyratio", "pvoll / pvol * 100");
			// the first 10-minute bar holds all eight minutes: buy 8 * 100 of volume 100 + ... + 107
			BarRecord ten = Bars(9006).Bucket10.GetBar(2);
			Assert.Equal(800 * 100 / 828.0, ten.GetIndicatorValue(ratio), 9);
		}

		[Fact]
		public void ACsvFolderMergesIntoTheDayFile()
		{
			int code = 9003;
			File.Delete(AppSettings.AppPaths.DayFilePath(code));
			string folder = Path.Combine(Path.GetTempPath(), "csvmerge" + code);
			string day = Path.Combine(folder, "20080310");
			Directory.CreateDirectory(day);
			if (SettingsWriter.SettingsSection == null)
			{
				SettingsWriter.SettingsSection = new SettingsSectionStore(null, "SettingsSection");
			}
			// The market's default wildcard is "*.csv".
			File.WriteAllLines(Path.Combine(day, "9003.csv"),
				new[] { "時刻,始値,高値,安値,終値,出来高", "09:00,100,103,99,102,500", "09:01,102,104,101,103,300" }, System.Text.Encoding.GetEncoding(932));
			QuoteFileHelper.MergeCsv(folder, code, Group.Weekly);
			QuoteFileHelper.MergeCsv(folder, code, Group.Weekly);

			Assert.Equal(2 * 44, new FileInfo(AppSettings.AppPaths.DayFilePath(code)).Length);
			InstrumentInfo instrument = new InstrumentInfo("csv", code, Group.Weekly, AppContext.StockBook);
			ScheduleBuilder bars = new ScheduleBuilder();
			bars.Update(instrument, NextDay);
			Assert.Equal(new double[] { 102, 104, 101, 103, 300 }, new double[] { bars.GetOrCreateLevel(1).Open, bars.GetOrCreateLevel(1).High, bars.GetOrCreateLevel(1).Low, bars.GetOrCreateLevel(1).Close, bars.GetOrCreateLevel(1).Volume });
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// Shares the editor's collection: both use the sample EsData folder beside the tests.
	/// </summary>
	[Collection("Editor")]
	public class FormulaFunctionsTests
	{
		[Fact]
		public void ADefinitionWrittenByTheEditorIsLoadedByInitializeAndComputes()
		{
			string data = AppDomain.CurrentDomain.BaseDirectory + "EsData";
			string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EsDataSample");
			if (Directory.Exists(data)) Directory.Delete(data, true);
			foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(data, file.Substring(sample.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			using (App.Highlighting.MainForm editor = new App.Highlighting.MainForm())
			{
				editor.Show();
				System.Windows.Forms.Application.DoEvents();
				editor.WriteFunctionFiles();
			}

			AppContext.Initialize();
			// prc_Average's first line is "ld_Sum(@1@, close()) / @1@" with @1@ = 5
			CachedFormula average = (CachedFormula)AppContext.IndicatorSet.FindColumnByName("prc_Average_1");
			ScheduleBuilder bars = FormulaTests.Bars(9004);
			Assert.Equal((102 + 101 + 105 + 107 + 104) / 5.0, bars.GetOrCreateLevel(5).GetIndicatorValue(average), 9);
			// an oscillator is drawn in its own pane only, not among the price chart's columns
			Assert.DoesNotContain(AppContext.IndicatorSet.FindColumnByName("osc_Momentum_1"), AppContext.IndicatorSet.GetSelectableColumns());
		}
	}
}
