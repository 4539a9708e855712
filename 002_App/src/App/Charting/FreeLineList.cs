/*
 * Keeps free lines in one ArrayList and serves them by instrument code and bar layout. Add stamps
 * a line with the instrument's Code and the layout, and Find and the remove methods filter on
 * those stamps. Load and Save convert the whole list to and from one comma-separated "free-lines"
 * value of a settings node. Load appends to whatever the list already holds and numbers each
 * loaded line from the shared FreeLine.NextId counter, while Add keeps whatever Id the caller set.
 */
namespace App.Charting {
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;
    using App.Charts;
    using App.Data;
    using TreeNode = Xml.DataNode;

    /// <summary>フリー罫線管理クラス</summary>
    internal class FreeLineList {
        /// <summary>フリー罫線格納用</summary>
        private ArrayList lines;

        /// <summary>コンストラクタ</summary>
        public FreeLineList() {
            this.lines = new ArrayList();
        }

        public int Count {
            get
            {
                return this.lines.Count;
            }
        }

        /// <summary>追加</summary>
        public void Add(Instrument instrument, Layout frequency, FreeLine line) {
            // Find and RemoveRow compare against this Row stamp, so lines added for the same code
            // and layout come back together.
            line.Row = instrument.Code;    // 行位置
            line.frequency = frequency;    // 参照元バー
            // Add resets isLooped to false whatever the caller set; in this class only Load sets
            // it to true.
            line.isLooped = false;

            // 追加処理
            this.lines.Add(line);


            return;
        }

        /// <summary>対象範囲情報から該当する罫線情報を返す</summary>
        /// <param name="instrument">銘柄</param>
        /// <param name="frequency">バーのタイプ</param>
        /// <returns>該当するフリー罫線</returns>
        public FreeLine[] Find(Instrument instrument, Layout frequency) {
            ArrayList found = new ArrayList();

            // 行とバーのタイプが一致してる罫線だけ列挙
            foreach(FreeLine line in this.lines) {
                if (line.Row == instrument.Code && line.frequency == frequency) {
                    found.Add(line);
                }
            }

            // The result is a new array in insertion order; with no match it is empty, not null.
            return (FreeLine[])found.ToArray(typeof(FreeLine));
        }

        /// <summary>フリー罫線をすべて削除</summary>
        public void Clear() {
            this.lines.Clear();
        }

        /// <summary>指定銘柄の罫線情報をすべて削除</summary>
        /// <param name="instrument">銘柄</param>
        public void RemoveRow(Instrument instrument) {
            // A new list of the lines whose Row differs replaces the old one, so every line for
            // the code is dropped whatever its layout.
            ArrayList remaining = new ArrayList();
            foreach(FreeLine line in this.lines) {
                if (line.Row != instrument.Code) {
                    remaining.Add(line);
                }
            }

            this.lines = remaining;
        }

        /// <summary>指定番号のフリー罫線を削除</summary>
        /// <param name="id">識別番号</param>
        public void RemoveById(int id) {
            // Only the first line with a matching Id is removed; an unknown Id leaves the list
            // unchanged.
            for (int i = 0; i < this.lines.Count; i++) {
                FreeLine line = (FreeLine)this.lines[i];
                if (line.Id == id) {
                    this.lines.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>設定を読み込みます</summary>
        public void Load(TreeNode node) {
            // 設定から、フリー罫線設定を読み出し
            string value = node["free-lines"];
            if (String.IsNullOrEmpty(value)) {
                // 入ってなければなにもしない
                return;
            }

            FreeLine line;
            // Each comma-separated entry has six colon-separated fields in the order Save writes
            // them: row, layout code, stepSize, stepRate, level and amount. An entry with fewer
            // fields or a non-numeric number throws and ends the load, and the entries before it
            // stay added.
            foreach(string entry in value.Split(',')) {
                line = new FreeLine();
                string[] fields = entry.Split(':');

                line.Row = Int32.Parse(fields[0]);
                // The layout code is D, W or M for daily, weekly or monthly, and a trailing L
                // marks a looped line; any other code leaves frequency and isLooped at their
                // default values.
                switch(fields[1]) {
                    case "D":
                        line.frequency = Layout.Daily;
                        line.isLooped = false;
                        break;
                    case "W":
                        line.frequency = Layout.Weekly;
                        line.isLooped = false;
                        break;
                    case "M":
                        line.frequency = Layout.Monthly;
                        line.isLooped = false;
                        break;
                    case "DL":
                        line.frequency = Layout.Daily;
                        line.isLooped = true;
                        break;
                    case "WL":
                        line.frequency = Layout.Weekly;
                        line.isLooped = true;
                        break;
                    case "ML":
                        line.frequency = Layout.Monthly;
                        line.isLooped = true;
                        break;
                }

                line.stepSize = Int32.Parse(fields[2]);
                line.stepRate = Double.Parse(fields[3], CultureInfo.InvariantCulture);
                line.level = Int32.Parse(fields[4]);
                line.amount = Double.Parse(fields[5], CultureInfo.InvariantCulture);
                // Ids follow load order and continue from the counter's current value across
                // loads.
                line.Id = FreeLine.NextId++; // 識別番号を割り当て
                this.lines.Add(line);
            }
        }

        /// <summary>設定を保存します</summary>
        public void Save(TreeNode node) {
            // Because ',' is added only between entries, an empty list saves an empty string,
            // which Load then skips.
            StringBuilder builder = new StringBuilder();
            String frequency;
            foreach(FreeLine line in this.lines) {
                if (builder.Length > 0) {
                    // 区切り文字
                    builder.Append(",");
                }

                // Any layout other than daily, weekly or monthly is saved as D, so it loads back
                // as daily.
                switch(line.frequency) {
                    case Layout.Daily:
                        frequency = "D";
                        break;
                    case Layout.Weekly:
                        frequency = "W";
                        break;
                    case Layout.Monthly:
                        frequency = "M";
                        break;
                    default:
                        frequency = "D";
                        break;
                }

                if (line.isLooped) {
                    frequency += "L";
                }

                // The rates are saved with two decimals, so finer values are rounded on the next
                // load. Formatting and parsing both use the invariant culture, so the decimal point is never the ',' that separates entries.
                builder.Append(String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3:F2}:{4}:{5:F2}",
                    line.Row, frequency, line.stepSize, line.stepRate, line.level, line.amount));
            }

            // Example: row 1301, weekly, looped, stepSize 5, stepRate 1.5, level 2 and amount 0.25
            // are saved as 1301:WL:5:1.50:2:0.25. The whole value is replaced, so lines removed
            // from the list also disappear from the setting.
            node["free-lines"] = builder.ToString();
        }
    }
}
