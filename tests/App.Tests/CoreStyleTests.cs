using System;
using System.Drawing;
using System.IO;
using App.Core;
using Xunit;

namespace App.Tests
{
	[Collection("Settings files")]
	public class CoreStyleTests
	{
		[Fact]
		public void ChartColourSavedComesBackOnLoad()
		{
			string dir = Path.Combine(Path.GetTempPath(), "core-style-" + Guid.NewGuid().ToString("N"));
			AppSettings.AppPaths.ConfigDirectory = dir;
			try {
				SettingsWriter.LoadConfigFiles();
				Assert.Equal(Color.Black.ToArgb(), SettingsWriter.MainConfig.BackColorSetting.Color.ToArgb());
				Color[] colors = new Color[13];
				for (int i = 0; i < colors.Length; i++) {
					colors[i] = Color.FromArgb(10 * i, 20, 30);
				}
				SettingsWriter.MainConfig.ApplyValues("Arial", 10f, colors, 80, 3);
				SettingsWriter.SaveConfigFiles();

				SettingsWriter.LoadConfigFiles();
				Assert.Equal(colors[1].ToArgb(), SettingsWriter.MainConfig.BackColorSetting.Color.ToArgb());
				Assert.Equal(colors[12].ToArgb(), SettingsWriter.MainConfig.VwapLine.Color.ToArgb());
				Assert.Equal(3, SettingsWriter.MainConfig.CandleSpan);
			} finally {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
		}
	}
}
