/*
 * Loads, holds and saves the chart's look: font, palette colors, axis and overlay line styles,
 * volume display switches, candle count and span, and two oscillator slots. The constructor reads
 * each value from a settings node with a default, ApplyValues replaces the same set from a color
 * array, and SaveConfig writes it back under the section name unless SkipSave is set. Fonts and
 * the F line styles are built lazily: changes mark the fonts dirty or null the cached styles, and
 * the next getter rebuilds them. Loading also replaces the shared free-line list of
 * ChartSeriesRenderer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using App.Charting;
using App.Charts;
using App.Filters;
using TreeNode = Xml.DataNode;

namespace App.Core {
	class ChartStyle : SettingsBase{
		GdiColorSet fontColor;
		LineStyle fontLine;
		GdiColorSet backColor;
		GdiColorSet volumeColor;
		GdiColorSet bearColor;
		GdiColorSet bullColor;
		LineStyle vwapLine;
		LineStyle countRateLine;
		LineStyle volumeRateLine;

		LineStyle axisXLine;
		LineStyle axisXSubLine;
		LineStyle axisXTickLine;
		LineStyle trackingLine;
		LineStyle axisYLine;
		LineStyle axisY2Line;
		LineStyle axisYGridLine;
		LineStyle axisYSubLine;
		
		Color fLineColor;
		/// <summary>
		/// Set whenever name, size or style changes; every font getter checks it and calls
		/// CreateFonts, which clears it.
		/// </summary>
		bool fontDirty;
		Font font;
		Font fontAlt;
		/// <summary>
		/// HFONT handles taken from the current Font objects by CreateFonts and replaced on each
		/// rebuild.
		/// </summary>
		IntPtr fontHandle;
		IntPtr fontHandleAlt;
		/// <summary>
		/// Cached F line styles, built on first read from fLineColor and reset to null whenever
		/// that color changes.
		/// </summary>
		LineStyle fLineSolid;
		LineStyle fLineDash;

		string fontName;
		float fontSize;
		FontStyle fontStyle;

		public string FontName {
			get { return fontName; }
			set { 
				fontName = value;
				fontDirty = true;
			}
		}
		public float FontSize {
			get { return fontSize; }
			set { 
				fontSize = value;
				fontDirty = true;
			}
		}
		public FontStyle FontStyle {
			get { return fontStyle; }
			set { 
				fontStyle = value;
				fontDirty = true;
			}
		}
		public Color FontColor {
			get { return fontColor.Color; }
		}
		public Color PresetColor1 {
			get { return Color.FromArgb(System.Convert.ToInt32(16517194)); }
		}
		public Color PresetColor2 {
			get { return Color.FromArgb(System.Convert.ToInt32(16518336)); }
		}
		public Color PresetColor3 {
			get { return Color.FromArgb(System.Convert.ToInt32(16518208)); }
		}
		public int DefaultLineWidth {
			get {
				// Zero means not yet computed: the first read fills the field from ClockHelper and
				// later reads reuse it. If that call itself yields zero, every read repeats it.
				if (defaultLineWidth == 0) {
					defaultLineWidth = ClockHelper.bnd(ClockHelper.bmr(), 1);
				}
				return defaultLineWidth;
			}
		}
		public uint FontColorValue {
			get { return fontColor.RegularWidth; }
		}
		public GdiColorSet FontColorSetting {
			get { return fontColor; }
		}
		public GdiColorSet BackColorSetting {
			get { return backColor; }
		}
		public GdiColorSet BearColorSetting {
			get { return bearColor; }
		}
		public GdiColorSet BullColorSetting {
			get { return bullColor; }
		}
		public GdiColorSet VolumeColorSetting {
			get { return volumeColor; }
		}
		public LineStyle VolumeRateLine {
			get { return volumeRateLine; }
		}
		public LineStyle CountRateLine {
			get { return countRateLine; }
		}
		public LineStyle VwapLine {
			get { return vwapLine; }
		}

		public LineStyle AxisXLine {
			get { return axisXLine; }
		}
		public LineStyle AxisXSubLine {
			get { return axisXSubLine; }
		}
		public LineStyle AxisXTickLine {
			get { return axisXTickLine; }
		}
		public LineStyle TrackingLine {
			get { return trackingLine; }
		}
		public LineStyle AxisYLine {
			get { return axisYLine; }
		}
		public LineStyle AxisY2Line {
			get { return axisY2Line; }
		}
		public LineStyle AxisYGridLine {
			get { return axisYGridLine; }
		}
		public LineStyle AxisYSubLine {
			get { return axisYSubLine; }
		}

		Switch chartType;
		public Switch ChartType { get { return chartType; } }

		/// <summary>
		/// When true, SaveConfig still appends the section node but writes nothing into it.
		/// </summary>
		bool skipSave;
		int candleCount;
		int candleSpan;
		int defaultLineWidth;
		bool withPreStart;
		bool showVolume;//出来高の表示非表示
		bool showVolumeRate;//売買高割合の表示スイッチ
		bool showCountRate;//株数割合の表示スイッチ
		bool showVwap;//VWAPの表示スイッチ
		 
		public bool LayoutDirty {
			get { return layoutDirty; }
			set { layoutDirty = value; }
		}
		public bool ShowVolume {
			get { return showVolume; }
			set { showVolume = value; }
		}
		public bool ShowVolumeRate {
			get { return showVolumeRate; }
			set { showVolumeRate = value; }
		}
		public bool ShowCountRate {
			get { return showCountRate; }
			set { showCountRate = value; }
		}
		public bool ShowVwap {
			get { return showVwap; }
			set { showVwap = value; }
		}
		public int CandleCount {
			get { return candleCount; }
			set { candleCount = value; }
		}
		public int CandleSpan {
			get { return candleSpan; }
			set { candleSpan = value; }
		}
		public bool WithPreStart {
			get { return withPreStart; }
			set { withPreStart = value; }
		}
		public Color FLineColor {
			get { return fLineColor; }
			set {
				// Nulling both cached styles makes the next FLineSolidStyle or FLineDashStyle read
				// rebuild them in the new color.
				fLineColor = value;
				fLineSolid = null;
				fLineDash = null;
			}
		}
		//FLINE Color
		public LineStyle FLineSolidStyle {
			get {
				if (fLineSolid == null) {
					fLineSolid = new LineStyle(fLineColor, LineStyle.LineMode.Line3);
				}
				return fLineSolid;
			}
		}
		public LineStyle FLineDashStyle {
			get {
				if (fLineDash == null) {
					fLineDash = new LineStyle(fLineColor, LineStyle.LineMode.Line4);
				}
				return fLineDash;
			}
		}
		OscillatorSetting[] oscillators;
		public OscillatorSetting[] Oscillators { get { return oscillators; } }
		bool layoutDirty;
		public bool SkipSave {
			get { return skipSave; }
			set { skipSave = value; }
		}
		/// <summary>
		/// Every value falls back to its default when its key is absent; when e is null, the shared
		/// free-line list is left as it was.
		/// </summary>
		public ChartStyle(TreeNode e, string v) : base(e, v) {
			//フォントまわり
			fontName = ReadString(e, "FontName", "MS UI Gothic");
			fontSize = ReadFloat(e, "FontSize", 9);
			// A stored size below 1, such as 0 or a negative number, falls back to 9 points, so
			// CreateFonts never receives a size under 1.
			if (fontSize < 1) {
				fontSize = 9;
			}
			// Forces the first font getter to build the fonts.
			fontDirty = true;

			//色
			fontColor = new GdiColorSet(ReadColor(e, "Color_Font", Color.White));
			backColor = new GdiColorSet(ReadColor(e, "Color_Back", Color.Black));
			bearColor = new GdiColorSet(ReadColor(e, "Color_Bear", Color.ForestGreen));
			bullColor = new GdiColorSet(ReadColor(e, "Color_Bull", Color.Firebrick));
			volumeColor = new GdiColorSet(ReadColor(e, "Color_Volume", Color.DarkSlateBlue));
			// The chart type is neither read nor saved; it starts as Full every time.
			chartType = Switch.Full;
			trackingLine = new LineStyle(ReadColor(e, "Color_Tracking", Color.LawnGreen), LineStyle.LineMode.Line4);
			// Only the color is kept here; the solid and dash F line styles are built from it on
			// first use.
			fLineColor = ReadColor(e, "Color_FLine", Color.Pink);
			fontLine = new LineStyle(fontColor.Color, LineStyle.LineMode.Line3);
			layoutDirty = true;
			//
			axisXLine = new LineStyle(ReadColor(e, "Color_AxisX", Color.FromArgb(0x20, 0x20, 0x20)), LineStyle.LineMode.Line4);
			// The X sub and tick lines reuse the X axis color with other line modes, so they have
			// no keys of their own.
			axisXSubLine = new LineStyle(axisXLine.Color, LineStyle.LineMode.Line3);
			axisXTickLine = new LineStyle(axisXLine.Color, LineStyle.LineMode.Line5);
			//
			axisYLine = new LineStyle(ReadColor(e, "Color_AxisY", Color.FromArgb(0x20, 0x20, 0x20)), LineStyle.LineMode.Line4);
			axisY2Line = new LineStyle(ReadColor(e, "Color_AxisY2", Color.DarkGoldenrod), LineStyle.LineMode.Line3);
			// The grid line color is derived from the Y axis color through ClockHelper.bmm and has
			// no key of its own.
			axisYGridLine = new LineStyle(ClockHelper.bmm(axisYLine.Color), LineStyle.LineMode.Line3);
			axisYSubLine = new LineStyle(axisYLine.Color, LineStyle.LineMode.Line3);

			//出来高の色
			volumeRateLine = new LineStyle(ReadColor(e, "Color_VolumeRate", Color.PaleVioletRed), LineStyle.LineMode.Line3);
			countRateLine = new LineStyle(ReadColor(e, "Color_CountRate", Color.PaleGreen), LineStyle.LineMode.Line3);
			vwapLine = new LineStyle(ReadColor(e, "Color_Vwap", Color.Khaki), LineStyle.LineMode.Line3);
			//出来高表示スイッチ
			withPreStart = ReadBool(e, "WithPreStart", true);
			showVolume = ReadBool(e, "Visible_Volume", true);
			showVolumeRate = ReadBool(e, "Visible_VolumeRate", true);
			showCountRate = ReadBool(e, "Visible_CountRate", true);
			showVwap = ReadBool(e, "Visible_Vwap", true);

			//ローソク足
			candleCount = ReadInt(e, "Candle_Count", 60);
			candleSpan = ReadInt(e, "Candle_Span", 5);


			// Two slots, saved as Oscillator_0 and Oscillator_1. A missing key gives "None", which
			// has no comma, so that slot's name becomes "none".
			oscillators = new OscillatorSetting[2];
			for (int i = 0; i < oscillators.Length; ++i) {
				oscillators[i] = new OscillatorSetting(ReadString(e, "Oscillator_" + i, "None"));
			}
			//フリー罫線（読み直しは置き換え）
			if (e != null) {
				ChartSeriesRenderer.FreeLines.Clear();
				ChartSeriesRenderer.FreeLines.Load(e);
			}
		}
		/// <summary>
		/// Returns the fallback when there is no node; otherwise hands the stored text, or an empty
		/// string for a missing key, to ParamParser with the same fallback.
		/// </summary>
		Priority ReadPriority(TreeNode e, string v, Priority @as) {
			if (e == null) {
				return @as;
			}

			return ParamParser.ParsePriority(e.GetValue(v, ""), @as);
		}
		/// <summary>
		/// Always appends a node named after the section to e. An empty node under SkipSave still
		/// marks the section as present.
		/// </summary>
		public override void SaveConfig(TreeNode e) {
			//ここでは保存のみを行い
			//読み込みは初期化時に行う。

			TreeNode v = new TreeNode();
			v.Name = SectionName;

			if (skipSave == false) {//オリジナルパラメータ作成時のみ
				v["FontName"] = fontName;
				v["FontSize"] = fontSize.ToString();

				// Colors are written through ClockHelper.bmp. The sub, tick, grid and font lines
				// are not written, because loading rebuilds them from the saved axis and font
				// colors.
				v["Color_Font"] = ClockHelper.bmp(fontColor.Color);
				v["Color_Back"] = ClockHelper.bmp(backColor.Color);
				v["Color_Bear"] = ClockHelper.bmp(bearColor.Color);
				v["Color_Bull"] = ClockHelper.bmp(bullColor.Color);
				v["Color_Volume"] = ClockHelper.bmp(volumeColor.Color);
				v["Color_VolumeRate"] = ClockHelper.bmp(volumeRateLine.Color);
				v["Color_CountRate"] = ClockHelper.bmp(countRateLine.Color);
				v["Color_Vwap"] = ClockHelper.bmp(vwapLine.Color);
				v["Color_Tracking"] = ClockHelper.bmp(trackingLine.Color);
				v["Color_FLine"] = ClockHelper.bmp(fLineColor);
				v["Color_AxisX"] = ClockHelper.bmp(axisXLine.Color);
				
				v["Color_AxisY"] = ClockHelper.bmp(axisYLine.Color);
				v["Color_AxisY2"] = ClockHelper.bmp(axisY2Line.Color);
				v["Candle_Count"] = candleCount.ToString();
				v["Candle_Span"] = candleSpan.ToString();
				v["WithPreStart"] = withPreStart.ToString();
				v["Visible_Volume"] = showVolume.ToString();
				v["Visible_Vwap"] = showVwap.ToString();
				v["Visible_CountRate"] = showCountRate.ToString();
				v["Visible_VolumeRate"] = showVolumeRate.ToString();
				// A slot whose formula is unresolved is written as false,none, so its name is not
				// kept in the saved text.
				for (int i = 0; i < oscillators.Length; ++i) {
					v["Oscillator_" + i] = oscillators[i].ToSettingString();
				}
				// Free lines are saved inside this same section, which is the node the constructor
				// loads them from.
				ChartSeriesRenderer.FreeLines.Save(v);
			}

			e.AddNode(v);
		}

		public void ApplyValues	(string e, float v, Color[] @as, int by, int ch) {
			fontName = e;
			fontSize = v;
			fontDirty = true;

			fontColor = new GdiColorSet(@as[0]);
			backColor = new GdiColorSet(@as[1]);
			bearColor = new GdiColorSet(@as[2]);
			bullColor = new GdiColorSet(@as[3]);
			volumeColor = new GdiColorSet(@as[4]);

			trackingLine = new LineStyle(@as[5], LineStyle.LineMode.Line4);
			// The cached F line styles are cleared here, as in the FLineColor setter.
			fLineColor = @as[6];
			fLineSolid = null;
			fLineDash = null;
			fontLine = new LineStyle(fontColor.Color, LineStyle.LineMode.Line3);
			layoutDirty = true;

			axisXLine = new LineStyle(@as[7], LineStyle.LineMode.Line4);
			axisXSubLine = new LineStyle(axisXLine.Color, LineStyle.LineMode.Line3);
			axisXTickLine = new LineStyle(axisXLine.Color, LineStyle.LineMode.Line5);

			axisYLine = new LineStyle(@as[8], LineStyle.LineMode.Line4);
			axisY2Line = new LineStyle(@as[9], LineStyle.LineMode.Line3);
			axisYGridLine = new LineStyle(axisYLine.Color, LineStyle.LineMode.Line3);
			axisYSubLine = new LineStyle(axisYLine.Color, LineStyle.LineMode.Line3);

			volumeRateLine = new LineStyle(@as[10], LineStyle.LineMode.Line3);
			countRateLine = new LineStyle(@as[11], LineStyle.LineMode.Line3);
			vwapLine = new LineStyle(@as[12], LineStyle.LineMode.Line3);
			
			candleCount = by;
            candleSpan = ch;
		}
		/// <summary>
		/// All four font getters share one dirty flag and rebuild both fonts together, so reading
		/// any of them refreshes the others too.
		/// </summary>
		public IntPtr FontHandle {
			get {
				if (fontDirty) {
					CreateFonts();
				}
				return fontHandle;
			}
		}
		public Font Font {
			get {
				if (fontDirty) {
					CreateFonts();
				}
				return font;
			}
		}
		public IntPtr FontHandleAlt {
			get {
				if (fontDirty) {
					CreateFonts();
				}
				return fontHandleAlt;
			}
		}
		public Font FontAlt {
			get {
				if (fontDirty) {
					CreateFonts();
				}
				return fontAlt;
			}
		}

		//*********************************************************
		//	フォント情報
		//
		//	返値	：	なし
		//*********************************************************
		void CreateFonts() {
			// Both fonts use the current name and size with Regular style. The handles are taken
			// from these new fonts, and clearing fontDirty lets later getters return the cached
			// objects.
			font = new Font(fontName, fontSize, FontStyle.Regular);
			fontAlt = new Font(fontName, fontSize, FontStyle.Regular);
			fontHandle = font.ToHfont();
			fontHandleAlt = fontAlt.ToHfont();
			fontDirty = false;
		}
		/// <summary>
		/// Drops each slot's resolved indicator; the slot keeps its name, so the next Indicator
		/// read looks the formula up again.
		/// </summary>
		public void ResetOscillators() {
			for (int i = 0; i < oscillators.Length; ++i) {
				oscillators[i].ClearIndicator();
			}
		}
		Toggle ReadToggle(TreeNode e, string v, Toggle @as) {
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
					return Toggle.Off;
				case 1:
					return Toggle.On;
				default:
					return @as;
				}
			}
			return @as;
		}
	}
}
