/*
 * Makes sure the Functions folder exists, then reads up to three lines of config.txt in the data
 * folder using code page 932. Each line sets one flag, which is true unless the trimmed line is
 * "0". Without the file, the flags keep their earlier values, false at first.
 */
using System;
using System.Text;
using System.IO;

using App.Settings;
	
namespace App.Highlighting {
	////////////////////////////////////
	// 検証エンジンの情報
	////////////////////////////////////
	public static class ConfigLoader {
		
		private static Boolean primaryOption = false;
		private static Boolean secondaryOption = false;
		private static Boolean tertiaryOption = false;

		// コンフィグファイルの読み込み
		public static void LoadConfig() {
			String currentDir = Directory.GetCurrentDirectory();

			// 「検証エンジンのライブラリ」フォルダ
			if (!Directory.Exists(AppConstants.PathSettings.FunctionsFolder)) Directory.CreateDirectory(AppConstants.PathSettings.FunctionsFolder);

			// タスクの実行環境設定がある場合は、その処理に従う
			if (File.Exists(AppConstants.PathSettings.EsDataFolder + "/config.txt")) {
				using (FileStream fs = new FileStream(AppConstants.PathSettings.EsDataFolder + "/config.txt", FileMode.Open, FileAccess.Read))
				using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding(932))) {
					String line = null;
					// Once the file exists, each flag defaults to true, so a line missing from a
					// short file leaves it true. E.g. a file holding "0" and "1" gives false,
					// true, true.
					primaryOption = true;
					// The EndOfStream check leaves line null past the end instead of reading
					// further.
					if (sr.EndOfStream == false) line = sr.ReadLine();
					if (line != null && line.Trim().Equals("0")) primaryOption = false;
					
					secondaryOption = true;
					line = null;
					if (sr.EndOfStream == false) line = sr.ReadLine();
					if (line != null && line.Trim().Equals("0")) secondaryOption = false;

					tertiaryOption = true;
					line = null;
					if (sr.EndOfStream == false) line = sr.ReadLine();
					if (line != null && line.Trim().Equals("0")) tertiaryOption = false;
				}			
			}
		}

		/////////////////////////////////
		//	実装
		/////////////////////////////////

		public static Boolean PrimaryOption {
			get {
				return primaryOption;
			}
		}
		public static Boolean SecondaryOption {
			get {
				return secondaryOption;
			}
		}
		public static Boolean TertiaryOption {
			get {
				return tertiaryOption;
			}
		}

	}

}
