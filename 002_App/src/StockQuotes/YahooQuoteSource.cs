/*
 * Fetches a quote page for a given code and picks three text fields out of it by position. The
 * page is downloaded with PageDownloader and scanned into a flat list of HtmlNode. After a fixed
 * marker text, the fifth, eighth and eleventh nodes give the name, last price and change, and the
 * search stops at the first closing small tag.
 */
using System;
using System.Collections;
using System.Net.Sockets;

using Markup;

namespace StockQuotes {
	internal class YahooQuoteSource : QuoteSourceBase {
		/// <summary>
		/// Set by TryFetchQuote and never reset, so a field that is not found on a later fetch
		/// keeps its earlier value.
		/// </summary>
		public string StockName = "";
		public string PriceChange = "";
		public string LastPrice = "";

		public YahooQuoteSource() {
            // 検索URL: 設定ファイル appSettings の QuoteBaseUrl、無ければ既定値
            baseUrl = System.Configuration.ConfigurationSettings.AppSettings["QuoteBaseUrl"] ?? "http://quote.yahoo.co.jp/q?s=";
        }

        /// <summary>
        /// Returns true whenever the download reports success, even if the marker or the fields
        /// were not found.
        /// </summary>
        public override bool TryFetchQuote(string inputName)
        {
            bool startKeywordFlag = false;
            String seachStr = baseUrl + inputName;
            PageDownloader downloader = new PageDownloader();
            string srcbuf = "";
            if (downloader.TryDownload(seachStr, ref srcbuf)) {
                TextScanner scanner = new TextScanner(srcbuf);
                ArrayList body = scanner.Parse();
                // Counts every node after the marker, not only spans: if the marker is node k,
                // node k+5 gives StockName, node k+8 gives LastPrice and node k+11 gives
                // PriceChange.
                int spanCount = 0;
                foreach (HtmlNode obj in body) {
                    if (!startKeywordFlag) {
                        if (obj.Text.Length > 0 && obj.Text.Equals("関連情報")) {
                            startKeywordFlag = true;
                            spanCount = 0;
                        }
                    }
                    else {
                        spanCount++;
                        // A closing small tag ends the search even when it comes before the
                        // eleventh node, leaving the later fields unchanged.
                        if (String.Equals(obj.Name, "/small")) {
                            // 検索終了
                            break;
                        }
                        else if (spanCount == 5) {
                            String tmpStr = obj.Text.Trim();
                            if (tmpStr.Length > 0) {
                                StockName = tmpStr;
                            }
                        }
                        else if (spanCount == 8) {
                            String tmpStr = obj.Text.Trim();
                            if (tmpStr.Length > 0) {
                                LastPrice = tmpStr;
                            }
                        }
                        else if (spanCount == 11) {
                            String tmpStr = obj.Text.Trim();
                            if (tmpStr.Length > 0) {
                                PriceChange = tmpStr;
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }
	}
}
