/*
 * Saves settings into a fresh temporary config folder and checks that a second load brings them
 * back. The settings covered are a grid column's width, the split ratio, the wildcard, the colours
 * and the candle span. A second test checks that ClockHelper's minute ids turn back into the same
 * time, grow from one minute to the next, and drop the seconds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using App.Charts;
using App.Core;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// Tests in one named collection run one after another, which matters because both the config
	/// folder and the sections are reached through static members.
	/// </summary>
	[Collection("Settings files")]
	public class CoreTests
	{
		[Fact]
		public void SavedSettingsComeBackOnLoad()
		{
			// A new folder for each run means the first load finds no files, so it must give the
			// defaults.
			string dir = Path.Combine(Path.GetTempPath(), "core-settings-" + Guid.NewGuid().ToString("N"));
			AppSettings.AppPaths.ConfigDirectory = dir;
			try {
				SettingsWriter.LoadConfigFiles();
				Assert.Equal("*.csv", SettingsWriter.SettingsSection.Tse1Wildcard);

				DataGridView grid = new DataGridView();
				grid.Columns.Add("cName", "名称");
				// Registering the column lets the width set next be saved and later applied to any
				// column of the same name.
				SettingsWriter.OptionsSection.ApplyOrStoreColumn(grid.Columns["cName"]);
				SettingsWriter.OptionsSection.SetWidth("cName", 123, true);
				SettingsWriter.Options.SplitRatio = 0.65;
				SettingsWriter.SettingsSection.Tse1Wildcard = "*_T1.csv";
				// Each colour has its own red value, so index 6 (the free line pen) and index 1
				// (the background) can be told apart after the reload.
				Color[] colors = new Color[13];
				for (int i = 0; i < colors.Length; i++) {
					colors[i] = Color.FromArgb(10 * i, 20, 30);
				}
				// the free line pen drawn before the dialog's OK takes its new colour
				Assert.NotNull(SettingsWriter.MainConfig.FLineSolidStyle);
				// The last argument, 3, is the value that comes back as CandleSpan.
				SettingsWriter.MainConfig.ApplyValues("Arial", 10f, colors, 80, 3);
				Assert.Equal(colors[6].ToArgb(), SettingsWriter.MainConfig.FLineSolidStyle.Color.ToArgb());
				SettingsWriter.SaveConfigFiles();

				// A second load reads back what SaveConfigFiles has just written.
				SettingsWriter.LoadConfigFiles();
				Assert.Equal(0.65, SettingsWriter.Options.SplitRatio, 5);
				Assert.Equal("*_T1.csv", SettingsWriter.SettingsSection.Tse1Wildcard);
				Assert.Equal(colors[1].ToArgb(), SettingsWriter.MainConfig.BackColorSetting.Color.ToArgb());
				Assert.Equal(3, SettingsWriter.MainConfig.CandleSpan);
				DataGridView fresh = new DataGridView();
				fresh.Columns.Add("cName", "名称");
				SettingsWriter.OptionsSection.ApplyOrStoreColumn(fresh.Columns["cName"]);
				Assert.Equal(123, fresh.Columns["cName"].Width);
			} finally {
				// The folder is removed even when an assertion fails.
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void MinuteIdRoundTripsAndGrows()
		{
			DateTime t = new DateTime(2026, 12, 11, 9, 31, 0);
			// The seconds are dropped: the time plus 59 seconds gives the same id, and the time
			// plus one minute gives a larger one.
			int id = ClockHelper.ToInt(t);
			Assert.Equal(t, ClockHelper.FromInt(id));
			Assert.True(ClockHelper.ToInt(t.AddMinutes(1)) > id);
			Assert.Equal(id, ClockHelper.ToInt(t.AddSeconds(59)));
		}
	}
}
