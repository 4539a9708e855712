/*
 * Keeps the library catalog: entries keyed by attribute name, each holding a code, a label and
 * details. The constructor fills it from a DataNode's attributes whose values read
 * "code,label,details". Resolve writes the entries back as a child node named by fallback.
 * AppContext exposes the catalog and the indicator settings read-only; MainForm checks Catalog for
 * null before use.
 */
using System;
using System.Collections;

using Xml;

namespace App.Settings {
	///////////////////////////////////
	// ライブラリ保存クラス
	///////////////////////////////////
	class ItemCatalog : BaseResolver {
		public Hashtable Entries = null;
		public void AddEntry(String key, String code, String label, String details) {
			// Hashtable.Add throws when the key is already present.
			Entries.Add(key, new CatalogEntry(code, label, details));
		}
		public String GetName(String key) {
			if (Entries.Contains(key)) {
				CatalogEntry entry = (CatalogEntry)Entries[key];
				return entry.Code;
			}
			// An unknown key gives an empty result rather than an exception.
			return "";
		}

		public ItemCatalog(DataNode node, string name) : base(node, name) {
			Entries = new Hashtable();
			if (node != null) {
				Hashtable attributes = node.Attributes;
				foreach (String key in attributes.Keys) {
					String value = (String)node[key];
					if (value != null) {
					// Values are "code,label,details". Fewer than three parts are dropped, and
					// details keep any further commas, e.g. "a,b,c,d" keeps details "c,d".
					String[] parts = value.Split(",".ToCharArray(), 3);
					if (parts.Length > 2) {
						CatalogEntry entry = new CatalogEntry(parts[0], parts[1], parts[2]);
						Entries.Add(key, entry);
					}
					}
				}
			}
		}
		public override void Resolve(DataNode parent) {
			DataNode child = new DataNode();
			child.Name = this.fallback;
			// Hashtable order is unspecified, so the written attributes need not follow the order
			// they were read in.
			foreach (String key in Entries.Keys) {
				CatalogEntry entry = (CatalogEntry)Entries[key];
				// ToString rejoins the fields with commas; details that hold commas are read back
				// whole after a reload.
				child[key] = entry.ToString();
			}
			parent.AddNode(child);
		}
		
		internal class CatalogEntry {
			public String Code;
			public String Label;
			public String Details;
			public CatalogEntry(String code, String label, String details) {
				Code = code;
				Label = label;
				Details = details;
			}
			public override string ToString() {
				// Commas inside Code or Label would shift the fields on reload, because the
				// constructor splits at the first two commas.
				return Code + "," + Label + "," + Details;
			}
		}
	}

	///////////////////////////////////
	// XMLコンフィグファイル
	///////////////////////////////////
	static partial class AppContext {
		private static IndicatorSettings settings = null;
		private static ItemCatalog catalog = null;
		public static void Reset() { /*nop*/ }		
		// 情報アクセス定義
		public static IndicatorSettings Host {
			get { return AppContext.settings; }
		}
		// ライブラリファイルアクセス定義
		public static ItemCatalog Catalog {
			get { return AppContext.catalog; }
		}
		private static String lastPath = "";
	}
}
