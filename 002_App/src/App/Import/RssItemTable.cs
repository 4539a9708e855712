namespace App.Import {
    using System.Collections.Generic;

    /// <summary>
    /// The DDE item names the board asks the quote server for (QuoteSheet.Initialize's cell keys),
    /// numbered in a fixed order. The number is CellBinding.sourceId, which the market log (.esb)
    /// stores per record, so the order must stay the same for logs to replay.
    /// </summary>
    internal class RssItemTable {
        private readonly string[] codes;

        public RssItemTable() {
            List<string> names = new List<string>(new string[] {
                "現在値", "始値", "高値", "安値", "出来高", "出来高加重平均", "前日終値", "単位株数",
                "前場始値", "前場高値", "後場高値", "前場安値", "後場安値", "銘柄名称", "市場名称" });
            string[] levels = { "１", "２", "３", "４", "５", "６", "７", "８" };
            foreach (string level in levels) {
                names.Add("最良売気配値" + level);
                names.Add("最良売気配数量" + level);
                names.Add("最良売気配件数" + level);
                names.Add("最良買気配値" + level);
                names.Add("最良買気配数量" + level);
                names.Add("最良買気配件数" + level);
            }
            this.codes = names.ToArray();
        }

        /// <summary>番号順の項目名</summary>
        public string[] Codes {
            get
            {
                return this.codes;
            }
        }

        /// <summary>項目名の番号（表にない項目名は -1）</summary>
        public int GetId(string key) {
            return System.Array.IndexOf(this.codes, key);
        }
    }
}
