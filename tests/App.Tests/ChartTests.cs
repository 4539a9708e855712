/*
 * Draws a chart canvas from a day file that the tests write themselves, then checks its pixels,
 * mouse-made annotations and the saving of free lines. WriteDayFile writes BarDay's minute bars
 * for the board's sessions. DayFileInstrument reads them back through ScheduleBuilder as of Today.
 * LoadedCanvas combines the two with a fresh MainConfig style on a 600x400 canvas. State shared
 * across tests includes SettingsWriter.MainConfig, the static ChartSeriesRenderer.FreeLines list
 * and the day files by code, so each test uses its own code. OscillatorPaneTests reuses the same
 * helpers with two oscillator panes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using App.Charting;
using App.Charts;
using App.Core;
using App.Data;
using TreeNode = Xml.DataNode;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The "Settings files" collection makes xUnit run these tests one at a time with the other
	/// classes of that collection, since these tests replace SettingsWriter.MainConfig and the
	/// config directory.
	/// </summary>
	[Collection("Settings files")]
	public class ChartTests
	{
		// A Wednesday; the bars are written for the business day before it, which the chart shows
		// as the last finished day.
		static readonly DateTime Today = new DateTime(2026, 12, 9, 9, 0, 0);
		/// <summary>
		/// Only BarDay.Date is used when writing, so its 9:00 time of day has no effect.
		/// </summary>
		static readonly DateTime BarDay = new DateTime(2026, 12, 8, 9, 0, 0);

		/// <summary>An instrument whose bars are its day file, loaded as of Today.</summary>
		internal class DayFileInstrument : Instrument
		{
			public DayFileInstrument(int code) : base("test", code, Group.Daily, null) { }

			public override IndicatorBase CreateIndicator()
			{
				ScheduleBuilder bars = new ScheduleBuilder();
				// A new builder is made on each call, so every load reads the day file as it
				// stands then.
				bars.Update(this, Today);
				return bars;
			}
		}

		/// <summary>
		/// Exposes the canvas's protected mouse handlers, so tests can feed events without a
		/// window; Press and Release pass one click, Drag passes none.
		/// </summary>
		internal class TestCanvas : ChartCanvas
		{
			public void Press(MouseButtons button, int x, int y) { OnMouseDown(new MouseEventArgs(button, 1, x, y, 0)); }
			public void Drag(MouseButtons button, int x, int y) { OnMouseMove(new MouseEventArgs(button, 0, x, y, 0)); }
			public void Release(MouseButtons button, int x, int y) { OnMouseUp(new MouseEventArgs(button, 1, x, y, 0)); }
		}

		/// <summary>
		/// Writes BarDay's minute bars (every minute of the board's sessions) in the 44-byte record
		/// layout of ScheduleBuilder.Save: flat at 1000 with volume 10, except a bull bar at 14:57 and
		/// a bear bar at 14:58. Returns the day's minute index of the bull bar.
		/// </summary>
		internal static int WriteDayFile(int code)
		{
			// The written minutes follow the board's session opens and closes, so the bar count
			// and the bull index depend on that schedule.
			TradingSchedule sessions = App.Charts.AppContext.BoardReader;
			int bull = -1;
			int index = 0;
			using (BinaryWriter writer = new BinaryWriter(File.Create(AppSettings.AppPaths.DayFilePath(code))))
			{
				for (int s = 0; s < sessions.SessionCount; s++)
				{
					// Each minute runs from the session's open up to, but not including, its
					// close. The index runs on across sessions, so bull is a position in the whole
					// day rather than within one session.
					for (DateTime minute = BarDay.Date + sessions.SessionOpens[s].TimeOfDay; minute < BarDay.Date + sessions.SessionCloses[s].TimeOfDay; minute = minute.AddMinutes(1), index++)
					{
						float open = 1000, close = 1000;
						int volume = 10;
						// The bull bar goes 1000 to 1100, so high 1100 and low 1000; the bear bar
						// at 14:58 goes back down. If no session covers 14:57, bull stays -1.
						if (minute.Hour == 14 && minute.Minute == 57) { close = 1100; volume = 5000; bull = index; }
						if (minute.Hour == 14 && minute.Minute == 58) { open = 1100; volume = 5000; }
						// One record is an int time, four float prices, an int volume, four zero
						// ints and a zero float: 4 + 16 + 4 + 16 + 4 = 44 bytes.
						writer.Write(ClockHelper.ToInt(minute));
						writer.Write(open);
						writer.Write(Math.Max(open, close));
						writer.Write(Math.Min(open, close));
						writer.Write(close);
						writer.Write(volume);
						writer.Write(0);
						writer.Write(0);
						writer.Write(0);
						writer.Write(0);
						writer.Write(0f);
					}
				}
			}
			return bull;
		}

		static TestCanvas LoadedCanvas(int code, out int bull)
		{
			// Set before the canvas is made, so it draws with default colours and not with a style
			// left by an earlier test.
			SettingsWriter.MainConfig = new ChartStyle(null, "MainConfig");
			// The file is written before LoadBrand, so the instrument's builder reads these bars.
			bull = WriteDayFile(code);
			TestCanvas canvas = new TestCanvas();
			canvas.Size = new Size(600, 400);
			canvas.LoadBrand(new DayFileInstrument(code));
			canvas.SetPeriod(Interval.B1);
			return canvas;
		}

		/// <summary>
		/// A pixel counts only when its ARGB matches the colour exactly, so blended edge shades are
		/// left out.
		/// </summary>
		static int[] RowsOf(Bitmap bitmap, int x, Color color)
		{
			return Enumerable(bitmap.Height, y => bitmap.GetPixel(x, y).ToArgb() == color.ToArgb());
		}

		/// <summary>
		/// Returns, in ascending order, each index from 0 to count-1 that keep accepts; it is used
		/// both for pixel rows and for columns.
		/// </summary>
		internal static int[] Enumerable(int count, Func<int, bool> keep)
		{
			System.Collections.Generic.List<int> rows = new System.Collections.Generic.List<int>();
			for (int i = 0; i < count; i++)
			{
				if (keep(i)) rows.Add(i);
			}
			return rows.ToArray();
		}

		[Fact]
		public void PanelPaintsTheBarsCandleBodiesAndVolumeInTheStyleColours()
		{
			int bullIndex;
			TestCanvas canvas = LoadedCanvas(9101, out bullIndex);
			ChartStyle style = SettingsWriter.MainConfig;
			Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
			canvas.DrawToBitmap(bitmap, new Rectangle(0, 0, canvas.Width, canvas.Height));

			// Bar indexes are made relative to the first visible bar before being turned into
			// pixels; the bear bar is the next index.
			int bullX = canvas.BarToPixelCentered(bullIndex - canvas.FirstVisibleIndex);
			int bearX = canvas.BarToPixelCentered(bullIndex + 1 - canvas.FirstVisibleIndex);
			int priceBottom = canvas.MaxY - canvas.TopMargin;

			int[] bull = RowsOf(bitmap, bullX + 2, style.BullColorSetting.Color);
			int[] bear = RowsOf(bitmap, bearX + 2, style.BearColorSetting.Color);
			Assert.True(bull.Length > 20, "bull body");
			Assert.True(bear.Length > 20, "bear body");
			// The bull body must end above the bottom of the price area, and the bear bar's column
			// must hold no bull colour.
			Assert.True(bull[bull.Length - 1] < priceBottom);
			Assert.Empty(RowsOf(bitmap, bearX + 2, style.BullColorSetting.Color));

			int[] volume = RowsOf(bitmap, bullX + 2, style.VolumeColorSetting.Color);
			Assert.True(volume.Length > 20, "volume bar");
			// Volume pixels start below the bull body's lowest row and stay within MaxY.
			Assert.True(volume[0] > bull[bull.Length - 1] && volume[volume.Length - 1] <= canvas.MaxY);
		}

		[Fact]
		public void RightDragAddsAFreeLineThatOutlivesARedraw()
		{
			int bullIndex;
			TestCanvas canvas = LoadedCanvas(9102, out bullIndex);
			canvas.Press(MouseButtons.Right, 100, 80);
			canvas.Drag(MouseButtons.Right, 300, 150);
			canvas.Release(MouseButtons.Right, 300, 150);

			Assert.Equal(1, canvas.Renderer.AnnotationCount);
			// The lookup uses a new DayFileInstrument of the same code, so the test expects lines
			// to be matched by the instrument's values rather than by reference.
			FreeLine[] saved = ChartSeriesRenderer.FreeLines.Find(new DayFileInstrument(9102), Layout.Daily);
			Assert.Single(saved);

			// The annotation count must survive the renderer resetting its bounds.
			canvas.Renderer.ResetBounds();
			Assert.Equal(1, canvas.Renderer.AnnotationCount);
		}

		[Fact]
		public void FreeLinesGoToAndComeFromTheSettingsFiles()
		{
			// A fresh temporary directory keeps this save and load away from other tests' settings
			// files.
			AppSettings.AppPaths.ConfigDirectory = Path.Combine(Path.GetTempPath(), "chart-settings-" + Guid.NewGuid().ToString("N"));
			SettingsWriter.LoadConfigFiles();
			// The empty list is saved and loaded first, so the count checks that loading brings
			// nothing extra back.
			ChartSeriesRenderer.FreeLines.Clear();
			SettingsWriter.SaveConfigFiles();
			SettingsWriter.LoadConfigFiles();
			Assert.Equal(0, ChartSeriesRenderer.FreeLines.Count);

			FreeLine line = new FreeLine();
			// 1250.25 is exact in binary, so the exact double comparison after the round trip is
			// meaningful.
			line.amount = 1250.25;
			ChartSeriesRenderer.FreeLines.Add(new DayFileInstrument(9104), Layout.Daily, line);
			SettingsWriter.SaveConfigFiles();
			SettingsWriter.LoadConfigFiles();
			FreeLine back = Assert.Single(ChartSeriesRenderer.FreeLines.Find(new DayFileInstrument(9104), Layout.Daily));
			Assert.Equal(1250.25, back.amount);
			Directory.Delete(AppSettings.AppPaths.ConfigDirectory, true);
		}

		[Fact]
		public void FreeLinesSavedUnderACommaDecimalCultureLoadBack()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// The de-DE culture writes 1234.5 as "1234,5" when formatting uses the current
				// culture; the values must still load back unchanged.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				FreeLineList lines = new FreeLineList();
				FreeLine line = new FreeLine();
				line.stepRate = 1234.5;
				line.amount = 1250.25;
				lines.Add(new DayFileInstrument(9103), Layout.Daily, line);
				TreeNode node = new TreeNode();
				lines.Save(node);

				FreeLineList loaded = new FreeLineList();
				loaded.Load(node);
				FreeLine back = loaded.Find(new DayFileInstrument(9103), Layout.Daily)[0];
				Assert.Equal(1234.5, back.stepRate);
				Assert.Equal(1250.25, back.amount);
			}
			finally
			{
				// Restored in finally, so later tests on this thread do not run under the comma
				// culture.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}

	/// <summary>
	/// Shares the editor's collection: it loads the sample EsData's oscillators (AppContext.Initialize),
	/// which the boards that the settings-file tests keep open are not sized for.
	/// </summary>
	[Collection("Editor")]
	public class OscillatorPaneTests
	{
		[Fact]
		public void BothOscillatorPanesScaleToTheirWindowAndEachShowsItsLabel()
		{
			UiTests.WriteSampleFunctions();
			// Runs after the sample functions are written, so that Initialize loads them.
			App.Charts.AppContext.Initialize();
			SettingsWriter.MainConfig = new ChartStyle(null, "MainConfig");
			SettingsWriter.MainConfig.Oscillators[0] = new OscillatorSetting("True,ocl_Trend");
			SettingsWriter.MainConfig.Oscillators[1] = new OscillatorSetting("True,ocl_Range");
			// 1-minute candles, so many that the day's last bar needs no scroll
			SettingsWriter.MainConfig.CandleSpan = 1;
			SettingsWriter.MainConfig.CandleCount = 405;
			ChartTests.WriteDayFile(9105);
			ChartTests.TestCanvas canvas = new ChartTests.TestCanvas();
			canvas.Size = new Size(600, 400);
			canvas.LoadBrand(new ChartTests.DayFileInstrument(9105));

			// momentum (close less the 10-minute low) is 0 but for the bull bar's 100
			double top = ((double[])typeof(ChartSeriesRenderer).GetField("oscillatorMax", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(canvas.Renderer))[0];
			Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
			canvas.DrawToBitmap(bitmap, new Rectangle(0, 0, canvas.Width, canvas.Height));
			// The second pane's top is MaxY less its height. The label is looked for in the 20
			// columns from x = 1, over LabelHeight rows starting two pixels below that top.
			int secondPane = canvas.MaxY - canvas.SeriesHeightList[1];
			Color font = SettingsWriter.MainConfig.FontColor;
			// the later board tests start from the default style
			SettingsWriter.MainConfig = new ChartStyle(null, "MainConfig");
			// 100 is the bull bar's momentum: its close of 1100 less the 1000 low.
			Assert.Equal(100, top);
			Assert.NotEmpty(ChartTests.Enumerable(canvas.LabelHeight, y => ChartTests.Enumerable(20, x => bitmap.GetPixel(x + 1, secondPane + 2 + y).ToArgb() == font.ToArgb()).Length > 0));
		}
	}
}
