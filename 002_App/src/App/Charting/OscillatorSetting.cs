/*
 * Holds one oscillator slot as an enabled flag and a formula name parsed from "enabled,name" text,
 * and resolves that name against the application's registered indicator set. ToSettingString
 * writes the pair back and gives false,none whenever no formula is resolved.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using App.Charts;
using App.Filters;

namespace App.Charting {
	partial class OscillatorSetting {
		IndicatorList indicator;
		string name;
		bool enabled;
		public const int ParamCount = 2;
		public OscillatorSetting(string e) {
			string[] v = e.Split(',');
			enabled = ClockHelper.bnn(v[0], false);
			name = v.Length > 1 ? v[1] : "none";
			anr();
		}
		public string Name { get { return name; } }
		/// <summary>
		/// A null indicator is looked up again by name on every read, so a formula registered later
		/// is still found; assigning null keeps the old name, so the next read looks that name up
		/// again.
		/// </summary>
		public IndicatorList Indicator {
			get {
				if (indicator == null) {
					anr();
				}
				return indicator;
			}
			set {
				indicator = value;
				if (indicator != null) {
					name = value.Code;
				}
			}
		}
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public bool HasIndicator { get { return indicator != null; } }

		public string ToSettingString() {
			if (indicator == null) {
				return string.Format("{0},{1}", false.ToString(), "none");
			}
			return string.Format("{0},{1}", enabled.ToString(), indicator.Code);
		}
		/// <summary>名前の計算式リストを登録済みのものから探す(なければnull)</summary>
		void anr() {
			indicator = App.Charts.AppContext.IndicatorSet.FindFormulaByName(name);
		}
		public void ClearIndicator() {
			indicator = null;
		}
	}
}
