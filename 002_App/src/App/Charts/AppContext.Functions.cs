using System;
using App.Filters;

namespace App.Charts
{
	static partial class AppContext
	{
		/// <summary>
		/// Each file is read with the editor's reader; every definition becomes a column, and
		/// oscillators are grouped by their class into lists. A definition that does not parse is
		/// left out and the others still load.
		/// </summary>
		static partial void LoadFunctions(string folder)
		{
			if (!System.IO.Directory.Exists(folder))
			{
				return;
			}
			// タグ名はエディタの設定 (EsData/editor.cfg、無ければ既定) から: MarkupFileReader が読み込む
			Conversion.MarkupFileReader reader = new Conversion.MarkupFileReader();
			foreach (string path in System.IO.Directory.GetFiles(folder))
			{
				foreach (object entry in reader.ParseFile(path))
				{
					App.Items.ItemData item = entry as App.Items.ItemData;
					if (item == null)
					{
						continue;
					}
					CachedFormula formula;
					try
					{
						formula = IndicatorSet.AddParsedColumn(item.Expression2, new q.FormulaSource(item.Name));
					}
					catch (Exception e)
					{
						Console.Error.WriteLine(item.Name + ": " + e.Message);
						continue;
					}
					formula.Tooltip = item.Expression;
					// 描き方は一つ目の部品 (線の種類と色) から。無ければ黒の実線
					App.Items.ParameterRecord part = item.Parts[1] as App.Items.ParameterRecord;
					System.Drawing.Color color = part == null ? System.Drawing.Color.Black : System.Drawing.Color.FromName(part.ColorName);
					string style = part == null ? "" : part.StyleName;
					formula.MarkerKind = new MarkerKind(1, style == "Point" ? Priority.Dots : default(Priority), new App.Charting.LineStyle(color, style == "Dotted" ? App.Charting.LineStyle.LineMode.Line5 : App.Charting.LineStyle.LineMode.Line3), color);
					// 価格・出来高・オシレーターのどの軸に描くか (class 属性)。ユーザ関数 (ul, ulc) は
					// 他の式から呼ばれるだけで、表にもチャートにも出さない
					formula.AxisSide = item.Category == global::App.Settings.AppContext.Host.VolumeTag ? Severity.Volume : Severity.Price;
					if (item.Category != global::App.Settings.AppContext.Host.PriceTag && item.Category != global::App.Settings.AppContext.Host.VolumeTag)
					{
						formula.DrawShape = Permissions.NONE;
					}
					App.Items.ExtendedResultItem oscillator = item as App.Items.ExtendedResultItem;
					if (oscillator != null)
					{
						// オシレーターは表には出し、チャートではオシレーター欄 (OscillatorSetting) にだけ描く。
						// GRAPH を付けると価格チャートの列として欄 0 の目盛りで描かれてしまう
						formula.AxisSide = Severity.Oscillator;
						formula.DrawShape = Permissions.REAL;
						IndicatorList list = IndicatorSet.FindFormulaByName(oscillator.GroupName);
						if (list == null)
						{
							list = IndicatorList.Create();
							list.Code = oscillator.GroupName;
							list.DisplayName = oscillator.GroupName;
							IndicatorSet.AddFormula(list);
						}
						list.Add(formula);
					}
				}
			}
		}
	}
}
