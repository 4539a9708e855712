/*
 * Loads and saves three settings sections, each in its own file named after the section, with the
 * section node placed under a "Config" root. LoadConfigFiles calls LoadMainConfig first and
 * LoadBrandIndex last, and builds each section from its node or from null. SaveConfigFiles writes
 * in the same order.
 */
using System;
using System.IO;
using System.Text;

using TreeNode = Xml.DataNode;

namespace App.Core {
	/// <summary>
	/// The settings sections and their files under AppSettings.AppPaths.ConfigDirectory, in the
	/// editor's tree format (Xml.NodeReader / NodeWriter, Shift_JIS). A missing or unreadable file
	/// gives the section's defaults.
	/// </summary>
	static partial class SettingsWriter {
		/// <summary>パネル配置・ファイルパス（Options.xml）</summary>
		public static PanelSettings Options;
		/// <summary>ランキング列の表示状態（OptionsSection.xml）</summary>
		public static ColumnLayoutSettings OptionsSection;
		/// <summary>CSV 検索条件（SettingsSection.xml）</summary>
		public static SettingsSectionStore SettingsSection;

		const string RootName = "Config";

		static partial void LoadMainConfig();
		static partial void SaveMainConfig();
		static partial void LoadBrandIndex();
		static partial void SaveBrandIndex();

		public static void LoadConfigFiles() {
			LoadMainConfig();
			Options = new PanelSettings(ReadSection("Options"), "Options");
			OptionsSection = new ColumnLayoutSettings(ReadSection("OptionsSection"), "OptionsSection");
			SettingsSection = new SettingsSectionStore(ReadSection("SettingsSection"), "SettingsSection");
			LoadBrandIndex();
		}

		public static void SaveConfigFiles() {
			SaveMainConfig();
			WriteSection("Options", Options);
			WriteSection("OptionsSection", OptionsSection);
			WriteSection("SettingsSection", SettingsSection);
			SaveBrandIndex();
		}

		static string FilePath(string name) {
			return Path.Combine(AppSettings.AppPaths.ConfigDirectory, name + ".xml");
		}

		/// <summary>The section's node from its file, or null when the file is missing or unreadable.</summary>
		static TreeNode ReadSection(string name) {
			string path = FilePath(name);
			if (!File.Exists(path)) {
				return null;
			}
			try {
				using (StreamReader reader = new StreamReader(path, Encoding.GetEncoding(932))) {
					TreeNode root = new Xml.NodeReader(reader).Read().FindChild(RootName);
					// The node is found by the path Config, then name. A file without either node
					// gives null, so the section falls back to its defaults.
					return root == null ? null : root.FindChild(name);
				}
			} catch (Exception e) {
				// A read or parse error is logged with the file's path and then treated like a
				// missing file.
				Log2.LogException(path, e);
				return null;
			}
		}

		static void WriteSection(string name, SettingsBase section) {
			// A section that was never loaded is skipped, so its file is left as it was.
			if (section == null) {
				return;
			}
			// This creates the directory on the first save; if the directory already exists, it
			// does nothing.
			Directory.CreateDirectory(AppSettings.AppPaths.ConfigDirectory);
			// Each file gets a fresh root, and SaveConfig adds the section under it. This gives
			// the Config, then name shape that ReadSection looks for.
			TreeNode root = new TreeNode();
			root.Name = RootName;
			section.SaveConfig(root);
			// With append set to false, the whole file is replaced.
			using (StreamWriter writer = new StreamWriter(FilePath(name), false, Encoding.GetEncoding(932))) {
				new Xml.NodeWriter(writer).Write(root);
			}
		}
	}
}
