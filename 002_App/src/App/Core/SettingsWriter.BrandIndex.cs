/*
 * Keeps BrandIndex as a BrandIndexStore loaded from and saved to the "BrandIndex" section; the
 * store maps each stock code to a MarketInfo built from its child node's Name, Market and Kind.
 */
using System.Collections.Generic;

using App.Data;
using TreeNode = Xml.DataNode;

namespace App.Core {
	static partial class SettingsWriter {
		/// <summary>銘柄インデックス（BrandIndex.xml）</summary>
		public static BrandIndexStore BrandIndex;

		static partial void LoadBrandIndex() {
			BrandIndex = new BrandIndexStore(ReadSection("BrandIndex"), "BrandIndex");
		}

		static partial void SaveBrandIndex() {
			WriteSection("BrandIndex", BrandIndex);
		}
	}

	/// <summary>
	/// Every stock the board has loaded, by code, with its name, market and kind
	/// (InstrumentCache.Refresh adds them; WatchList.LoadFromCodes rebuilds a list from them).
	/// </summary>
	class BrandIndexStore : SettingsBase {
		public Dictionary<int, MarketInfo> Stocks = new Dictionary<int, MarketInfo>();

		public BrandIndexStore(TreeNode e, string v) : base(e, v) {
			if (e != null) {
				foreach (TreeNode n in e.Children) {
					int code = ReadInt(n, "Code", -1);
					// Children without a readable Code (default -1) are skipped, and a repeated
					// code keeps its first entry.
					if (code >= 0 && !Stocks.ContainsKey(code)) {
						Stocks.Add(code, new MarketInfo(ReadString(n, "Name", ""), code, ReadString(n, "Market", ""), ReadString(n, "Kind", "")));
					}
				}
			}
		}

		public override void SaveConfig(TreeNode e) {
			TreeNode v = new TreeNode();
			v.Name = SectionName;
			// Each MarketInfo becomes one Stock child with the four keys the constructor reads
			// back.
			foreach (MarketInfo info in Stocks.Values) {
				TreeNode n = new TreeNode();
				n.Name = "Stock";
				n["Code"] = info.code.ToString();
				n["Name"] = info.name;
				n["Market"] = info.market;
				n["Kind"] = info.kind;
				v.AddNode(n);
			}
			e.AddNode(v);
		}
	}
}
