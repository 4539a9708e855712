/*
 * Builds and updates the stock list grid. Setup creates eleven fixed columns plus one column per
 * display indicator; FillRows adds one row per watch-list item and caches every cell; the setters
 * write numbers through those caches. Each column keeps parallel arrays of last values and last
 * formatted texts, so a cell is written only when its number changes and, in a formatted column,
 * only when its shown text changes too. Setup must run before FillRows, and FillRows before any
 * setter, because the per-row arrays are created only there.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using App.Core;
using App.Filters;
using Modes;

namespace App.Grid {
	static class SheetOutput {
		/// <summary>
		/// Fixed column indexes; they match positions in the cols and colnames lists built in
		/// Setup.
		/// </summary>
		public const int PerChangeColumn = 3;
		public const int NowColumn = 4;
		public const int OpenColumn = 5;
		public const int HighColumn = 6;
		public const int LowColumn = 7;
		public const int VwapColumn = 8;
		public const int VolumeColumn = 9;
		public const int TurnoverColumn = 10;
		static DataGridView grid;
		static int reservedRow;
		static int reservedColumn;
		static DataGridViewRow selectedRow;
		/// <summary>
		/// Index of the first indicator column, set to 11 by Setup.
		/// </summary>
		public static int FixedColumnCount;
		//DataGR高速化
		static DataGridViewCell[][] cells;
		/// <summary>
		/// Last value written per cell. It starts at 0, so a first write of 0 is skipped and that
		/// cell keeps its empty value.
		/// </summary>
		static double[][] values;
		/// <summary>
		/// Last formatted text per cell. With F2, writing 1.231 and then 1.234 gives "1.23" both
		/// times, so the second write updates only values and leaves the cell alone.
		/// </summary>
		static string[][] texts;
		static string[] formats;
		static ChartStyle chartStyle;

		public static void Setup(DataGridView e) {
            grid = e;
            grid.Columns.Clear();

			//エラーハンドラー
			grid.DataError += new DataGridViewDataErrorEventHandler(OnDataError);

			grid.DefaultCellStyle.WrapMode = DataGridViewTriState.False;

			//銘柄表示
			FixedColumnCount = 11;// 固定列カウント
			// cols and colnames are parallel: index i gives the name and header of column i.
			string[] cols = ("cNo,cCode,cName,cPerCh,cNow,cOpen,cHigh,cLow,cVwap,cVol,cTurnover").Split(",".ToCharArray());
			string[] colnames = ("No,コード,名称,騰落率,現在値,始値,高値,安値,VWAP,出来高,売買高").Split(",".ToCharArray());
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            grid.AutoSize = false;

            //マウスホイールが使えない現象対処
            grid.MouseMove += new MouseEventHandler(OnMouseMove);

			//選択状態の表示変更
            grid.SelectionChanged += new EventHandler(OnSelectionChanged);

			//カラム追加
			grid.Columns.Add(cols[0], colnames[0]);
			grid.Columns.Add(cols[1], colnames[1]);
			grid.Columns.Add(cols[2], colnames[2]);

			grid.Columns[0].ValueType = typeof(int);
			grid.Columns[1].ValueType = typeof(string);
			grid.Columns[2].ValueType = typeof(string);

			// Freezing column 2 also keeps columns 0 and 1 in view when the grid scrolls sideways.
			grid.Columns[2].Frozen = true;

            for (int i = PerChangeColumn; i <= TurnoverColumn; ++i) {
				grid.Columns.Add(cols[i], colnames[i]);
                grid.Columns[i].ValueType = typeof(double);
            }

			//オシレーター対応
			Indicator[] oss = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
						// Indicator columns start right after the fixed ones, at index
						// FixedColumnCount.
						int cnt = FixedColumnCount;

			foreach (Indicator v in oss) {
				// Caption becomes the column name and Name the header text; SetColumnHeader later
				// sets the header again.
				grid.Columns.Add(v.Caption, v.Name);
				grid.Columns[cnt].ValueType = typeof(double);
				++cnt;
			}

			SetColumnHeader(grid.Columns[0], colnames[0], "",  DataGridViewContentAlignment.MiddleRight, Color.WhiteSmoke, 25);
			SetColumnHeader(grid.Columns[1], colnames[1], "",  DataGridViewContentAlignment.MiddleLeft,  Color.WhiteSmoke, 45);
			SetColumnHeader(grid.Columns[2], colnames[2], "",  DataGridViewContentAlignment.MiddleLeft,  Color.WhiteSmoke, 80);
			SetColumnHeader(grid.Columns[PerChangeColumn], colnames[PerChangeColumn], "F2", DataGridViewContentAlignment.MiddleRight, Color.WhiteSmoke, 50);
            for (int i = NowColumn; i <= TurnoverColumn; ++i) {
				SetColumnHeader(grid.Columns[i], colnames[i], "", DataGridViewContentAlignment.MiddleRight, Color.WhiteSmoke, 70);
            }
			// The VWAP column's empty format from the loop above is replaced with one decimal.
			grid.Columns[VwapColumn].DefaultCellStyle.Format = "F1";
            
			//オシレーター
			int pos = FixedColumnCount;
			string val;
			Color textColor;
			foreach (Indicator v in oss) {
				// The column's Tag holds the indicator. A non-empty FormulaText becomes the number
				// format, otherwise F2 is used, and the marker color, when there is one, becomes
				// the text color.
				grid.Columns[pos].Tag = v;
				val = "F2";
				textColor = Color.White;
				if(v.MarkerKind != null) {
					textColor = v.MarkerKind.Color;
				}

				if (v.FormulaText.Length > 0) {
					val = v.FormulaText;
				}
                SetColumnHeader(grid.Columns[pos], v.Name, val, DataGridViewContentAlignment.MiddleRight, textColor, 70);
				++pos;
			}
			//高速化
			cells = new DataGridViewCell[grid.Columns.Count][];
			values = new double[grid.Columns.Count][];
			texts = new string[grid.Columns.Count][];
			formats = new string[grid.Columns.Count];
			for (int i = 0; i < grid.Columns.Count; ++i) {
				formats[i] = grid.Columns[i].DefaultCellStyle.Format;
			}

			// Only the reference is kept; bull and bear colors are read from it on each update, so
			// later color changes on this object show up.
			chartStyle = SettingsWriter.MainConfig;//計算用SideData取得
			valueSetter = new ValueSetter(SetCellValueInternal);
			coloredValueSetter = new ColoredValueSetter(SetCellValueWithColorInternal);
        }
		/// <summary>
		/// Gives the row of the first selected cell a 1-pixel divider and removes it from the
		/// previously marked row, so only one row carries it.
		/// </summary>
		static void OnSelectionChanged(object e, EventArgs v) {
			if (grid.SelectedCells.Count > 0) {
				int row = grid.SelectedCells[0].RowIndex;
				if (selectedRow != grid.Rows[row]) {
                    grid.Rows[row].DividerHeight = 1;
                    if (selectedRow != null) {
                        selectedRow.DividerHeight = 0;
                    }
                    selectedRow = grid.Rows[row];
                }
            }
		}
		//見出し変更
		static void SetColumnHeader(DataGridViewColumn e, string v, string val, DataGridViewContentAlignment aln, Color clr, int wdth) {
			e.HeaderText = v;
			e.DefaultCellStyle.Format = val;
            e.DefaultCellStyle.Alignment = aln;
			e.DefaultCellStyle.ForeColor = clr;
            e.Width = wdth;
        }
        /// <summary>
        /// Shows the exception's stack trace in a message box for each grid data error.
        /// </summary>
        static void OnDataError(object e, DataGridViewDataErrorEventArgs v) {
			MessageBox.Show(v.Exception.StackTrace);
        }
		static void OnMouseMove(object e, System.Windows.Forms.MouseEventArgs v) {
			// Focus moves to the grid only when the pointer is within its bounds and the grid is
			// not already focused, so the wheel scrolls it without a click first.
			Point maus = grid.PointToClient(Cursor.Position);
			if (!grid.Focused
			 && maus.X >= 0 && maus.Y >= 0
			 && maus.X <= grid.Width && maus.Y <= grid.Height) {
				grid.Focus();
			}
		}
		/// <summary>
		/// Only columns 3 and 4 are colored: column 3 by the sign of the value, column 4 by
		/// comparison with the last stored value. Zero or an equal value leaves the color as it is,
		/// and a color is assigned only when the inherited color differs. Because stored values
		/// start at 0, the first positive price written to column 4 always turns bull.
		/// </summary>
		public static void SetCellValueWithColor(int rowindex, int colindex, double value) {
			if (value != values[colindex][rowindex]) {
				double prev;
				string newstr;
				int foreArgb = cells[colindex][rowindex].InheritedStyle.ForeColor.ToArgb();

				switch (colindex) {
				case 3://上昇下降
					if (value > 0) {
						if (foreArgb != chartStyle.BullColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BullColorSetting.Color;
						}
					} else if(value < 0) {
						if (foreArgb != chartStyle.BearColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BearColorSetting.Color;
						}
					}
					break;
				case 4://上昇下降
					// prev must be read before values is updated below; otherwise the comparison
					// would always be against the new value itself.
					prev = (double)values[colindex][rowindex];
					if (value > prev) {
						if (foreArgb != chartStyle.BullColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BullColorSetting.Color;
						}
					} else if (value < prev) {
						if (foreArgb != chartStyle.BearColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BearColorSetting.Color;
						}
					}
					break;
				}

				values[colindex][rowindex] = value;
				if (formats[colindex].Length > 0) {
					newstr = value.ToString(formats[colindex]);
					if (!string.Equals(texts[colindex][rowindex], newstr)) {
						cells[colindex][rowindex].Value = value;
						texts[colindex][rowindex] = newstr;
					}
				} else {
					cells[colindex][rowindex].Value = value;
				}
            }
        }

		/// <summary>
		/// Same steps as SetCellValueWithColor; coloredValueSetter wraps this method.
		/// </summary>
		static void SetCellValueWithColorInternal(int rowindex, int colindex, double value) {
			if (value != values[colindex][rowindex]) {
				double prev;
				string newstr;
				int foreArgb = cells[colindex][rowindex].InheritedStyle.ForeColor.ToArgb();

				switch (colindex) {
				case 3://上昇下降
					if (value > 0) {
						if (foreArgb != chartStyle.BullColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BullColorSetting.Color;
						}
					} else if(value < 0) {
						if (foreArgb != chartStyle.BearColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BearColorSetting.Color;
						}
					}
					break;
				case 4://上昇下降
					prev = (double)values[colindex][rowindex];
					if (value > prev) {
						if (foreArgb != chartStyle.BullColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BullColorSetting.Color;
						}
					} else if (value < prev) {
						if (foreArgb != chartStyle.BearColorSetting.Color.ToArgb()) {
							cells[colindex][rowindex].Style.ForeColor = chartStyle.BearColorSetting.Color;
						}
					}
					break;
				}

				values[colindex][rowindex] = value;
				if (formats[colindex].Length > 0) {
					newstr = value.ToString(formats[colindex]);
					if (!string.Equals(texts[colindex][rowindex], newstr)) {
						cells[colindex][rowindex].Value = value;
						texts[colindex][rowindex] = newstr;
					}
				} else {
					cells[colindex][rowindex].Value = value;
				}
			}
		}
		//ランキング対応
		public static void SetVwapAndTurnover(int rowindex, double count, double value) {
			SetCellValue(rowindex, VwapColumn, value);

			// Turnover is count divided by 1000 times value, truncated to int. For example, count
			// 25000 and value 1200.5 give 25 × 1200.5 = 30012.5, stored as 30012.
			int sum = (int)((count / 1000) * value);
			SetCellValue(rowindex, TurnoverColumn, sum);
		}
		//ランキング対応
		public static void SetCellValue(int rowindex, int colindex, double value) {
			if (value != values[colindex][rowindex]) {
				values[colindex][rowindex] = value;
				if (formats[colindex].Length > 0) {
					string newstr = value.ToString(formats[colindex]);
					if (!string.Equals(texts[colindex][rowindex], newstr)) {
						cells[colindex][rowindex].Value = value;
						texts[colindex][rowindex] = newstr;
					}
				} else {
					cells[colindex][rowindex].Value = value;
				}
			}
		}
		delegate void ValueSetter(int rowindex, int colindex, double value);
		static ValueSetter valueSetter;
		//ランキング対応
		static void SetCellValueInternal(int rowindex, int colindex, double value) {
			if (value != values[colindex][rowindex]) {
				values[colindex][rowindex] = value;
				if (formats[colindex].Length > 0) {
					string newstr = value.ToString(formats[colindex]);
					if (!string.Equals(texts[colindex][rowindex], newstr)) {
						cells[colindex][rowindex].Value = value;
						texts[colindex][rowindex] = newstr;
					}
				} else {
					cells[colindex][rowindex].Value = value;
				}
			}
		}
		//再初期化
		public static void FillRows() {
			// With an empty watch list the caches are not rebuilt, so setters must wait for the
			// next non-empty fill.
			grid.Rows.Clear();
			if (WatchList.Items.Count > 0) {
				grid.Rows.Add(WatchList.Items.Count);
				// Row height is the height of "XX銘柄" in the grid font plus 5 pixels: a cell draws its
				// text in the row less the selected row's divider, its border and 3 pixels, and Mono
				// draws no line taller than that box; the names' kana/kanji may come from a taller
				// fallback font.
				Size size = TextRenderer.MeasureText("XX銘柄", grid.DefaultCellStyle.Font);
	            size.Height += 5;

                int curPos = 0;
				foreach (WatchItem v in WatchList.Items) {
					// Column 0 shows the 1-based row position.
					grid[0, curPos].Value = curPos + 1;
					grid[1, curPos].Value = v.code;
					grid[2, curPos].Value = v.name;
					grid.Rows[curPos].Height = size.Height;
					++curPos;
				}

				//高速化用にセルのアドレス保存
				int rows = WatchList.Items.Count;
				for (int i = 0; i < grid.Columns.Count; ++i) {
					cells[i] = new DataGridViewCell[rows];
					values[i] = new double[rows];
					texts[i] = new string[rows];
					for (int j = 0; j < grid.Rows.Count; ++j) {
						cells[i][j] = grid[i, j];
					}
				}
			}
		}
		public static void HideGrid() {
			grid.Visible = false;
		}
		public static void ShowGrid() {
			grid.Visible = true;
		}
		public static void SuspendDrawing() {
			grid.SuspendLayout();
		}
		public static void ResumeDrawing() {
			grid.ResumeLayout();
		}
		delegate void ColoredValueSetter(int rowindex, int colindex, double value);
		static ColoredValueSetter coloredValueSetter;
	}
}
