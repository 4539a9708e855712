/*
 * Holds the CSV search settings section. The constructor reads one wildcard per market (default
 * "*.csv"), two flags, and per-stock entries from the node's children, and SaveConfig writes them
 * back as a new child of the given parent. Every value goes through the SettingsBase readers, so a
 * missing node gives all defaults and an empty StockEntries.
 */
using System.Collections.Generic;

using TreeNode = Xml.DataNode;

namespace App.Core {
	/// <summary>
	/// CSV search settings: the file-name wildcard of each market ("*" stands for the 4-digit
	/// code), whether the search uses them and all markets, and per-stock wildcards (StockEntries).
	/// </summary>
	class SettingsSectionStore : SettingsBase {
		/// <summary>A stock with its own CSV file-name wildcard.</summary>
		public class StockEntry {
			public int Code;
			public string Name;
			public string Market;
			/// <summary>
			/// Stays empty unless the child node has a FileWildcard value.
			/// </summary>
			public string FileWildcard = "";

			public StockEntry(int code, string name, string market) {
				Code = code;
				Name = name;
				Market = market;
			}
		}

		public string Tse1Wildcard;
		public string Tse2Wildcard;
		public string Ose1Wildcard;
		public string Ose2Wildcard;
		public string JasdaqWildcard;
		public string HerculesWildcard;
		public string MothersWildcard;
		public bool UseCustomSearchPath;
		public bool SearchAllMarkets;
		public Dictionary<int, StockEntry> StockEntries = new Dictionary<int, StockEntry>();

		public SettingsSectionStore(TreeNode e, string v) : base(e, v) {
			Tse1Wildcard = ReadString(e, "Tse1", "*.csv");
			Tse2Wildcard = ReadString(e, "Tse2", "*.csv");
			Ose1Wildcard = ReadString(e, "Ose1", "*.csv");
			Ose2Wildcard = ReadString(e, "Ose2", "*.csv");
			JasdaqWildcard = ReadString(e, "Jasdaq", "*.csv");
			HerculesWildcard = ReadString(e, "Hercules", "*.csv");
			MothersWildcard = ReadString(e, "Mothers", "*.csv");
			UseCustomSearchPath = ReadBool(e, "UseCustomSearchPath", false);
			SearchAllMarkets = ReadBool(e, "SearchAllMarkets", false);
			// Every child is read, whatever its name, though SaveConfig names them Stock.
			if (e != null) {
				// 銘柄ごとの設定は子ノード（Code, Name, Market, FileWildcard）
				foreach (TreeNode n in e.Children) {
					int code = ReadInt(n, "Code", -1);
					// A child with no readable Code gets -1 and is skipped; for a repeated code
					// only the first child is kept.
					if (code >= 0 && !StockEntries.ContainsKey(code)) {
						StockEntry entry = new StockEntry(code, ReadString(n, "Name", ""), ReadString(n, "Market", ""));
						entry.FileWildcard = ReadString(n, "FileWildcard", "");
						StockEntries.Add(code, entry);
					}
				}
			}
		}

		/// <summary>
		/// Writes every field, defaults included, with the flags as bool.ToString text, which
		/// ReadBool accepts, and one Stock child per entry in the order StockEntries enumerates
		/// them.
		/// </summary>
		public override void SaveConfig(TreeNode e) {
			TreeNode v = new TreeNode();
			v.Name = SectionName;
			v["Tse1"] = Tse1Wildcard;
			v["Tse2"] = Tse2Wildcard;
			v["Ose1"] = Ose1Wildcard;
			v["Ose2"] = Ose2Wildcard;
			v["Jasdaq"] = JasdaqWildcard;
			v["Hercules"] = HerculesWildcard;
			v["Mothers"] = MothersWildcard;
			v["UseCustomSearchPath"] = UseCustomSearchPath.ToString();
			v["SearchAllMarkets"] = SearchAllMarkets.ToString();
			foreach (StockEntry entry in StockEntries.Values) {
				TreeNode n = new TreeNode();
				n.Name = "Stock";
				n["Code"] = entry.Code.ToString();
				n["Name"] = entry.Name;
				n["Market"] = entry.Market;
				n["FileWildcard"] = entry.FileWildcard;
				v.AddNode(n);
			}
			e.AddNode(v);
		}
	}
}
