using System;
using System.Collections;
using System.IO;
using System.Text;

using TreeNode = Tree.TreeNode;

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

		public static void LoadConfigFiles() {
			LoadMainConfig();
			Options = new PanelSettings(ReadSection("Options"), "Options");
			OptionsSection = new ColumnLayoutSettings(ReadSection("OptionsSection"), "OptionsSection");
			SettingsSection = new SettingsSectionStore(ReadSection("SettingsSection"), "SettingsSection");
		}

		public static void SaveConfigFiles() {
			SaveMainConfig();
			WriteSection("Options", Options);
			WriteSection("OptionsSection", OptionsSection);
			WriteSection("SettingsSection", SettingsSection);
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
					Xml.DataNode root = new Xml.NodeReader(reader).Read().FindChild(RootName);
					if (root == null) {
						return null;
					}
					Xml.DataNode section = root.FindChild(name);
					return section == null ? null : ToTree(section);
				}
			} catch (Exception e) {
				Log2.LogException(path, e);
				return null;
			}
		}

		static void WriteSection(string name, SettingsBase section) {
			if (section == null) {
				return;
			}
			Directory.CreateDirectory(AppSettings.AppPaths.ConfigDirectory);
			TreeNode root = new TreeNode();
			root.Name = RootName;
			section.SaveConfig(root);
			using (StreamWriter writer = new StreamWriter(FilePath(name), false, Encoding.GetEncoding(932))) {
				new Xml.NodeWriter(writer).Write(ToData(root));
			}
		}

		// Tree.TreeNode and the editor's Xml.DataNode are the same tree; the editor's reader and
		// writer work on the latter.
		static TreeNode ToTree(Xml.DataNode d) {
			TreeNode t = new TreeNode();
			t.Name = d.Name;
			t.Value = d.Text;
			foreach (DictionaryEntry a in d.Attributes) {
				t[(string)a.Key] = (string)a.Value;
			}
			foreach (Xml.DataNode c in d.Children) {
				t.bxl(ToTree(c));
			}
			return t;
		}

		static Xml.DataNode ToData(TreeNode t) {
			Xml.DataNode d = new Xml.DataNode();
			d.Name = t.Name;
			d.Text = t.Value;
			foreach (DictionaryEntry a in t.Attributes) {
				d[(string)a.Key] = (string)a.Value;
			}
			foreach (TreeNode c in t.Children) {
				d.AddNode(ToData(c));
			}
			return d;
		}
	}
}
