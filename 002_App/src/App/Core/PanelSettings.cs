/*
 * Holds the main window's panel layout and file-path settings, reading each from a settings node
 * with a default and writing them back under the section name. Split order and orientation are
 * stored as numbers and mapped back by the two GetStartupValue overloads, which accept only 0 and
 * 1. SaveConfig also keeps the node it wrote in pendingConfig.
 */
using System.Windows.Forms;
using TreeNode = Xml.DataNode;

namespace App.Core {
	class PanelSettings : SettingsBase {
		public bool ShowInfoPanel;//パネル配置が開いた時の設定（ボタンの表示）
		public double SplitRatio;//パネル配置が開いた時の設定（位置）
		public SplitterHelper.SplitPanelOrder PanelOrder;//パネル配置が開いた時の設定（ボタンの表示）
		public Orientation SplitOrientation;//パネルの向き
		public bool ShowNavigatorAtStartup;//NaviOnパネルの表示の設定
		public string LastBoardFile = "";//XLファイルのパス
		public string PathBrList = "";//銘柄リストファイル
		public string PracticeLogFile = "";
		public string DirCsv = "";//出力用csvディレクトリ
		public bool WritePracticeLog;//通知ログ出力
		public TreeNode pendingConfig;
		public PanelSettings(TreeNode e, string v) : base(e, v) {
			SplitRatio = ReadFloat(e, "PanelDivRate", 0.3f);
			PanelOrder = GetStartupValue(e, "PanelPos", SplitterHelper.SplitPanelOrder.InfoPanelSecond);
			SplitOrientation = GetStartupValue(e, "PanelOrientation", Orientation.Vertical);
			ShowInfoPanel = ReadBool(e, "RankingPanel_On", false);
			ShowNavigatorAtStartup = ReadBool(e, "NaviOn", true);
			LastBoardFile = ReadString(e, "PathXl", "");
			PathBrList = ReadString(e, "PathBrList", "");
			PracticeLogFile = ReadString(e, "PathPractice", "");
			DirCsv = ReadString(e, "DirCsv", "");
			WritePracticeLog = ReadBool(e, "OutputLog", true);
		}
		public override void SaveConfig(TreeNode e) {
			TreeNode v = new TreeNode();
			v.Name = SectionName;
			v["RankingPanel_On"] = ShowInfoPanel.ToString();
			v["PanelDivRate"] = SplitRatio.ToString();
			// The enums are saved as their integer values; on load only 0 and 1 are mapped, and
			// any other number becomes the default.
			v["PanelPos"] = ((int)PanelOrder).ToString();
			v["PanelOrientation"] = ((int)SplitOrientation).ToString();
			v["NaviOn"] = ShowNavigatorAtStartup.ToString();
			v["PathXl"] = LastBoardFile;
			v["PathBrList"] = PathBrList;
			v["PathPractice"] = PracticeLogFile;
			v["DirCsv"] = DirCsv;
			v["OutputLog"] = WritePracticeLog.ToString();
			e.AddNode(v);
			if (v != null) {
				pendingConfig = v;
			}
		}
		//*********************************************************
		//	起動時のパネル表示位置を取得する。
		//
		//	引數	：	
		//			e		起動時のパラメータ情報
		//			name	パラメータ名
		//			list	初期値
		//	返値	：	起動時の位置情報
		//*********************************************************
		SplitterHelper.SplitPanelOrder GetStartupValue(TreeNode e, string v, SplitterHelper.SplitPanelOrder @as) {
			// Maps 0 to InfoPanelFirst and 1 to InfoPanelSecond. A missing node, an empty value, a
			// non-number or any other number keeps the default; for example, "1" gives
			// InfoPanelSecond and "7" gives @as.
			if (e == null) {
				return @as;
			}

			string val = e.GetValue(v);
			if (val == null || val.Length == 0) {
				return @as;
			}
			int num = 0;

			if (int.TryParse(val, out num)) {
				switch (num) {
				case 0:
					return SplitterHelper.SplitPanelOrder.InfoPanelFirst;
				case 1:
					return SplitterHelper.SplitPanelOrder.InfoPanelSecond;
				default:
					return @as;
				}
			}
			return @as;
		}
		//*********************************************************
		//	起動時のパネル表示位置の方向を取得する。
		//
		//	引數	：	
		//			e		起動時のパラメータ情報
		//			name	パラメータ名
		//			list	初期値
		//	返値	：	起動時の位置情報
		//*********************************************************
		Orientation GetStartupValue(TreeNode e, string v, Orientation @as) {
			// Reads 0 as Horizontal and 1 as Vertical, the same numbers those Orientation members
			// cast to on save, so a saved orientation loads back unchanged. Any other input keeps
			// the default.
			if (e == null) {
				return @as;
			}

			string val = e.GetValue(v);
			if (val == null || val.Length == 0) {
				return @as;
			}
			int num = 0;

			if (int.TryParse(val, out num)) {
				switch (num) {
				case 0:
					return Orientation.Horizontal;
				case 1:
					return Orientation.Vertical;
				default:
					return @as;
				}
			}
			return @as;
		}
	};
}
