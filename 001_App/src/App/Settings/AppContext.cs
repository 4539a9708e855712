/*
 * Loads the editor configuration from a code page 932 (Shift_JIS) file in the data folder and
 * builds the tag settings and the item catalog from its "editor" node. When nothing is read and
 * the folder exists, it writes the defaults back out. It also maps the XML element and attribute
 * names used for indicator definitions onto tag names held by Host.
 */
using System;
using System.IO;
using Xml;

namespace App.Settings {
	///////////////////////////////////
	// XMLコンフィグファイル（読込み）
	///////////////////////////////////
	static partial class AppContext {
		// エディタの設定ファイル（NodeReader形式）
		public static string ConfigPath {
			// The path is joined by string concatenation with a forward slash.
			get { return AppConstants.PathSettings.EsDataFolder + "/editor.cfg"; }
		}

		/// <summary>
		/// Reads the tag names ("tags") and the library catalog ("library") under the "editor" node
		/// of the config file.
		/// A missing file gives the built-in defaults and is written out once with them.
		/// </summary>
		public static void LoadEditorConfig() {
			DataNode root = null;
			// lastPath records the path that this load reads from or writes to.
			lastPath = ConfigPath;
			if (File.Exists(lastPath)) {
				// The file is read with the same code page that is used to write it below, so the
				// saved defaults load back unchanged.
				using (StreamReader sr = new StreamReader(lastPath, System.Text.Encoding.GetEncoding(932))) {
					root = new NodeReader(sr).Read().FindChild("editor");
				}
			}
			// Both objects are rebuilt on every call, and a null node is passed whenever no
			// "editor" node was read.
			settings = new IndicatorSettings(root == null ? null : root.FindChild("tags"), "tags");
			catalog = new ItemCatalog(root == null ? null : root.FindChild("library"), "library");
			// Defaults are written only when nothing was read and the data folder exists; without
			// the folder no file is created, and each load starts from defaults again.
			if (root == null && Directory.Exists(AppConstants.PathSettings.EsDataFolder)) {
				DataNode config = new DataNode();
				config.Name = "editor";
				// settings and then catalog each fill the new "editor" node through Resolve before
				// it is written.
				settings.Resolve(config);
				catalog.Resolve(config);
				// Append is false, so any existing file at lastPath is replaced.
				using (StreamWriter sw = new StreamWriter(lastPath, false, System.Text.Encoding.GetEncoding(932))) {
					new NodeWriter(sw).Write(config);
				}
			}
		}

		/// <summary>
		/// XML vocabulary of the indicator definitions: each name is the tag that Host holds, so
		/// what BuildXml writes is what ItemParser reads back.
		/// </summary>
		internal static class AttributeNames {
			/// <summary>
			/// Several properties in pairs return the same Host tag; for example, SeriesElement and
			/// ParamElement are both IndicatorTag, so changing one Host tag renames both in the
			/// XML.
			/// </summary>
			public static string SeriesElement { get { return Host.IndicatorTag; } }
			public static string ParamElement { get { return Host.IndicatorTag; } }
			public static string FunctionElement { get { return Host.UserFunctionTag; } }
			public static string NameAttribute { get { return Host.NameTag; } }
			public static string Name { get { return Host.NameTag; } }
			public static string TypeAttribute { get { return Host.ClassTag; } }
			public static string PriceType { get { return Host.PriceTag; } }
			public static string VolumeType { get { return Host.VolumeTag; } }
			public static string ParamType { get { return Host.OscillatorTag; } }
			public static string ArgumentAttribute { get { return Host.IndicatorOscillatorClassTag; } }
			/// <summary>
			/// DrawStyleAttribute and ValueAttribute share OnTag, so they cannot be told apart by
			/// name.
			/// </summary>
			public static string DrawStyleAttribute { get { return Host.OnTag; } }
			public static string ValueAttribute { get { return Host.OnTag; } }
			public static string StylePrimary { get { return Host.FullTag; } }
			public static string DefaultApp { get { return Host.FullTag; } }
			public static string StyleSecondary { get { return Host.ChartTag; } }
			public static string AboveColorApp { get { return Host.ChartTag; } }
			public static string StyleTertiary { get { return Host.ValueTag; } }
			public static string MiddleColorApp { get { return Host.ValueTag; } }
			public static string LabelElement { get { return Host.TitleTag; } }
			public static string TypeElement { get { return Host.TitleTag; } }
			public static string ExpressionElement { get { return Host.ExpressionTag; } }
			public static string ClassElement { get { return Host.ExpressionTag; } }
			public static string AppearanceElement { get { return Host.VisualStyleTag; } }
			public static string ArrayItemElement { get { return Host.VisualStyleTag; } }
			public static string LineStyleAttribute { get { return Host.StyleTypeTag; } }
			public static string ItemNameAttribute { get { return Host.StyleTypeTag; } }
			public static string ColorAttribute { get { return Host.ColorTag; } }
			public static string TextAttribute { get { return Host.ColorTag; } }
			public static string Expression { get { return Host.OscillatorTitleTag; } }
			/// <summary>
			/// PeriodType1 to PeriodType4 follow the same order as the "1-0", "1-1", "V-0-V" and
			/// "V-0" entries of the period combo box on the signal program tab.
			/// </summary>
			public static string Period { get { return Host.RangeTag; } }
			public static string PeriodType1 { get { return Host.Range10Tag; } }
			public static string PeriodType2 { get { return Host.Range11Tag; } }
			public static string PeriodType3 { get { return Host.RangeV0VTag; } }
			public static string PeriodType4 { get { return Host.RangeV0Tag; } }
		}
	}
}
