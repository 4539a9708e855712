using System.Drawing;

using App.Charts;
using TreeNode = Xml.DataNode;

namespace App.Core {
	/// <summary>
	/// One section of the settings files: read from its node when constructed, written back as a
	/// child node named SectionName by SaveConfig. The typed readers give the default when the node or
	/// the key is missing or the text does not parse.
	/// </summary>
	abstract class SettingsBase {
		/// <summary>セクション名</summary>
		protected string SectionName;

		public SettingsBase(TreeNode e, string v) {
			SectionName = v;
		}

		public abstract void SaveConfig(TreeNode e);

		protected string ReadString(TreeNode e, string v, string @as) {
			if (e == null) {
				return @as;
			}
			return e.GetValue(v, @as);
		}

		protected float ReadFloat(TreeNode e, string v, float @as) {
			float f;
			string s = ReadString(e, v, null);
			if (s != null && float.TryParse(s, out f)) {
				return f;
			}
			return @as;
		}

		protected bool ReadBool(TreeNode e, string v, bool @as) {
			return ClockHelper.bnn(ReadString(e, v, null), @as);
		}

		/// <summary>Reads a colour written by ClockHelper.bmp ("R,G,B").</summary>
		protected Color ReadColor(TreeNode e, string v, Color @as) {
			string s = ReadString(e, v, null);
			if (s == null) {
				return @as;
			}
			string[] rgb = s.Split(',');
			int r, g, b;
			if (rgb.Length == 3 && int.TryParse(rgb[0], out r) && int.TryParse(rgb[1], out g) && int.TryParse(rgb[2], out b)
				&& r >= 0 && r < 256 && g >= 0 && g < 256 && b >= 0 && b < 256) {
				return Color.FromArgb(r, g, b);
			}
			return @as;
		}

		protected int ReadInt(TreeNode e, string v, int @as) {
			return ClockHelper.bnl(ReadString(e, v, null), @as);
		}
	}
}
