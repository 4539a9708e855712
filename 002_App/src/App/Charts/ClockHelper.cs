using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Charts {
	/// <summary>
	/// Colour, parse and time helpers shared by every part of the board. The exchange tick and
	/// price-limit members are in another part of this class.
	/// </summary>
	static partial class ClockHelper {
		/// <summary>
		/// Origin of the time encoding. ToInt, ToSeconds and BaseTime count seconds from here, so
		/// their values are positive and grow with time.
		/// </summary>
		static readonly DateTime Origin = new DateTime(2000, 1, 1);

		//*********************************************************
		//	色・文字列
		//*********************************************************
		/// <summary>Colour as saved in the settings: "R,G,B".</summary>
		public static string bmp(Color c) {
			return c.R + "," + c.G + "," + c.B;
		}

		/// <summary>The lighter colour that the grid lines take from their axis colour.</summary>
		public static Color bmm(Color c) {
			return ControlPaint.Light(c);
		}

		/// <summary>The configured default line width (appSettings "LineWidth"), or null.</summary>
		public static string bmr() {
			return System.Configuration.ConfigurationSettings.AppSettings["LineWidth"];
		}

		/// <summary>
		/// The number of stocks the licence allows, as text (MarketDataClient.AddGroup). No licence
		/// comes with this code, so there is none, and AddGroup's own fallback holds: it adds no
		/// stock beyond those it has. This limit stays in force; nothing here raises it.
		/// </summary>
		public static string bms() {
			return null;
		}

		/// <summary>A count from its text; missing or not a number gives the default.</summary>
		public static int bnc(string s, int @as) {
			int n;
			if (s != null && int.TryParse(s.Trim(), out n)) {
				return n;
			}
			return @as;
		}

		/// <summary>A positive width from its text; anything else gives the default.</summary>
		public static int bnd(string s, int @as) {
			int n = bnc(s, @as);
			return n > 0 ? n : @as;
		}

		/// <summary>An int from its text; missing or not a number gives the default.</summary>
		public static int bnl(string s, int @as) {
			return bnc(s, @as);
		}

		/// <summary>A bool from "True"/"False" (any case), or 1/0; anything else gives the default.</summary>
		public static bool bnn(string s, bool @as) {
			if (s == null) {
				return @as;
			}
			s = s.Trim();
			bool b;
			if (bool.TryParse(s, out b)) {
				return b;
			}
			if (s == "1") {
				return true;
			}
			if (s == "0") {
				return false;
			}
			return @as;
		}

		public static bool bnn(string s) {
			return bnn(s, false);
		}

		//*********************************************************
		//	日付・時刻
		//*********************************************************
		/// <summary>
		/// Minute id of the day files: seconds since Origin, with the seconds of the minute
		/// dropped. FromInt gives the same minute back.
		/// </summary>
		public static int ToInt(DateTime t) {
			return ToSeconds(new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0));
		}

		public static DateTime FromInt(int id) {
			return Origin.AddSeconds(id);
		}

		/// <summary>Seconds since Origin, on the same scale as ToInt.</summary>
		public static int ToSeconds(DateTime t) {
			return (int)((t.Ticks - Origin.Ticks) / TimeSpan.TicksPerSecond);
		}

		/// <summary>A bar's time (ToInt) as a date and time.</summary>
		public static DateTime ToDateTime(int time) {
			return FromInt(time);
		}

		/// <summary>The minute id of a CSV row's date and time, as the day files store it.</summary>
		public static int BaseTime(DateTime t) {
			return ToInt(t);
		}

		/// <summary>The date id written at the head of a market log: the minute id of its day.</summary>
		public static int bmv(DateTime d) {
			return ToInt(d.Date);
		}

		/// <summary>The day that a market log's date id stands for.</summary>
		public static DateTime DateFromId(int id) {
			return FromInt(id).Date;
		}

		//*********************************************************
		//	タイマー分解能
		//*********************************************************
		static int timerResolution;

		[DllImport("winmm.dll")]
		static extern uint timeBeginPeriod(uint uPeriod);
		[DllImport("winmm.dll")]
		static extern uint timeEndPeriod(uint uPeriod);

		/// <summary>The timer resolution in milliseconds set by SetTimerResolution, 0 when none is.</summary>
		public static int GetTimerResolution() {
			return timerResolution;
		}

		/// <summary>
		/// Releases the resolution in force (current) and asks for the new one. Where the system
		/// has no multimedia timer (winmm), the default resolution stays.
		/// </summary>
		public static void SetTimerResolution(int current, int resolution) {
			try {
				if (current > 0) {
					timeEndPeriod((uint)current);
				}
				timeBeginPeriod((uint)resolution);
				timerResolution = resolution;
			} catch (DllNotFoundException) {
			} catch (EntryPointNotFoundException) {
			}
		}
	}
}
