/*
 * Fetches web pages over HTTP and holds markup as node objects. PageDownloader decodes a text
 * response with the charset named in its Content-Type, or Shift-JIS when none is given. It reports
 * success only when the text contains a closing html tag, and it counts a non-text response as
 * success with no text. TextScanner keeps a source string and a read position, with search helpers
 * that return the string's end instead of -1. HtmlNode holds a tag name, an attribute table,
 * cleaned text and a list of child nodes.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Markup {
    public class PageDownloader : IDisposable {
        /// <summary>
        /// Matched against the downloaded text to set completed; each letter is a two-case class,
        /// so &lt;/HTML&gt; and &lt;/Html&gt; also match.
        /// </summary>
        Regex htmlEndPattern = new Regex(@"\<\/[Hh][Tt][Mm][Ll]\>");
        Regex spanPattern = new Regex(@"\<\/{0,1}[Ss][Pp][Aa][Nn]\>");
        /// <summary>
        /// Splitting on these characters turns "text/html; charset=UTF-8" into "text/html", "",
        /// "charset" and "UTF-8", so the entry after "charset" is the encoding name.
        /// </summary>
        private char[] contentTypeSeparators = { ' ', '=', ';' };

        /// <summary>
        /// Result of the latest TryDownload: true only when the decoded text contained a closing
        /// html tag.
        /// </summary>
        private bool completed;
        private WebResponse response = null;
        private Stream responseStream = null;
        private StreamReader reader = null;

        /// <summary>
        /// Same as the three-argument overload with appendHtml set to false.
        /// </summary>
        public bool TryDownload(string url, ref string html_text) {
            return this.TryDownload(url, ref html_text, false);
        }
        /// <summary>
        /// Closes any streams left from an earlier call first. Returns false on a network or I/O
        /// failure and leaves html_text untouched. Otherwise it returns completed, so a page cut
        /// off before its closing tag returns false while html_text still holds what was read.
        /// </summary>
        public bool TryDownload(string url, ref string html_text, bool appendHtml) {
            if(reader!=null)
                reader.Close();
            if(responseStream!=null)
                responseStream.Close();
            if(response!=null)
                response.Close();
            reader = null;
            responseStream = null;
            response = null;

            this.completed = false;

            try {					// シスオペ通信障害; 接続不可能
                // create request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // A request that exceeds this 3000 ms timeout surfaces as WebException and yields
                // false.
                request.Timeout = 3000;

                // creaet response
                response = request.GetResponse();
                responseStream = response.GetResponseStream();

                if(response.ContentType.ToLower().StartsWith("text/")) {
                    String[] contentTypes = response.ContentType.Split(contentTypeSeparators);
                    String textCode = "";
                    int strLen = contentTypes.Length;
                    // There is no break, so if charset appears more than once the last one wins; a
                    // charset entry with nothing after it is ignored.
                    for(int i = 0; i < strLen; i++) {
                        if(String.Equals(contentTypes[i].ToLower(), "charset") && i < strLen - 1) {
                            textCode = contentTypes[i + 1];
                        }
                    }

                    if(textCode.Length > 0) {
                        if(textCode.ToLower().Equals("shift-jis") ||
                            textCode.ToLower().Equals("windows-31j")) {
                            reader = new System.IO.StreamReader(responseStream, System.Text.Encoding.GetEncoding(932)); // Shift-Jis
                        }
                        else {
                            // An unknown charset name makes GetEncoding throw ArgumentException,
                            // which neither catch below handles, so it reaches the caller after
                            // the finally block has closed the streams.
                            reader = new System.IO.StreamReader(responseStream, System.Text.Encoding.GetEncoding(textCode)); // text code
                        }
                    }
                    else {
                        reader = new System.IO.StreamReader(responseStream, System.Text.Encoding.GetEncoding(932)); // Shift-Jis
                    }
                    html_text = reader.ReadToEnd();

                    if(this.htmlEndPattern.IsMatch(html_text)) {
                        this.completed = true;
                    }
                }
                else {
                    // Non-text content is not read; returning true with null text lets callers
                    // tell it apart from a failed fetch.
                    html_text = null;
                    return true;  // image, audio, video ...
                }
            }
            catch(System.Net.WebException) {
                return false;
            }
            catch(System.IO.IOException) {
                return false;
            }
            finally {
                // always executed
                if(reader != null) {
                    // This closing runs on every exit, including the early return for non-text
                    // content; the fields keep the closed objects until the next call.
                    reader.Close();
                }
                if(responseStream != null) {
                    responseStream.Close();
                }
                if(response != null) {
                    response.Close();
                }
            }
            return this.completed;
        }

        /// <summary>
        /// The file is written by WebClient.DownloadFile; any failure comes out as an exception
        /// from that call, so a normal return is always true.
        /// </summary>
        public bool DownloadToFile(string url, string fileName, bool deleteFlag) {
            WebClient webClient = new WebClient();

            webClient.DownloadFile(url, fileName);

            return true;
        }

        public void Dispose(bool disposing) {
            if(reader != null) {
                reader.Close();
            }
            if(responseStream != null) {
                responseStream.Close();
            }
            if(response != null) {
                response.Close();
            }
        }

        /// <summary>
        /// Closes the same three objects as Dispose, in the same order: reader, then stream, then
        /// response.
        /// </summary>
        public void CloseStreams() {
            if(reader != null) {
                reader.Close();
            }
            if(responseStream != null) {
                responseStream.Close();
            }
            if(response != null) {
                response.Close();
            }
        }

        public void Dispose() {
            if(reader != null) {
                reader.Close();
            }
            if(responseStream != null) {
                responseStream.Close();
            }
            if(response != null) {
                response.Close();
            }
        }
    }

    /**
     * Yahooの株価検索で取得されたHTML文書を検査する。
     * */
    partial class TextScanner {
        const string CommentPrefix = "COMMENT ";
        string source;
        int position;

        /// <summary>
        /// Scanning starts at the beginning of srcStr.
        /// </summary>
        public TextScanner(String srcStr) {
            this.source = srcStr;
            this.position = 0;
        }
        /// <summary>
        /// The IndexOrEnd overloads return the first match at or after the start index, or the
        /// string's length when there is none, so the result can be used directly as an exclusive
        /// end. Example: in "ab&lt;c", IndexOrEnd('&lt;', 0) gives 2 and IndexOrEnd('&gt;', 0)
        /// gives 4.
        /// </summary>
        int IndexOrEnd(String srcStr, String fromStr, int strFromIdx) {
            int retIdx = srcStr.IndexOf(fromStr, strFromIdx);
            if(retIdx < 0)
                return srcStr.Length;
            else
                return retIdx;
        }
        int IndexOrEnd(string srcStr, char fromStr, int strFromIdx) {
            int retIdx = srcStr.IndexOf(fromStr, strFromIdx);
            if(retIdx < 0)
                return srcStr.Length;
            else
                return retIdx;
        }
        /// <summary>
        /// This overload and the char one below search source from a given index; the
        /// single-argument overloads start at position instead.
        /// </summary>
        int IndexOrEnd(String fromStr, int strFromIdx) {
            int retIdx = source.IndexOf(fromStr, strFromIdx);
            if(retIdx < 0)
                return source.Length;
            else
                return retIdx;
        }
        int IndexOrEnd(char fromStr, int strFromIdx) {
            int retIdx = source.IndexOf(fromStr, strFromIdx);
            if(retIdx < 0)
                return source.Length;
            else
                return retIdx;
        }
        int IndexOrEnd(String fromStr) {
            int retIdx = source.IndexOf(fromStr, position);
            if(retIdx < 0)
                return source.Length;
            else
                return retIdx;
        }
        int IndexOrEnd(char fromStr) {
            int retIdx = source.IndexOf(fromStr, position);
            if(retIdx < 0)
                return source.Length;
            else
                return retIdx;
        }
    }

    /// <summary>
    /// One markup element: its tag name, its attribute table, its text and an ordered list of child
    /// nodes.
    /// </summary>
    class HtmlNode {
        String name = null;
        Hashtable attributes = null;
        String text = null;
        ArrayList children = new ArrayList(); // 子要素

        /// <summary>
        /// Builds a root node named "root" with an empty attribute table and empty text.
        /// </summary>
        public HtmlNode()
            : this("root", new Hashtable(), "") {
        }

        public HtmlNode(String name, Hashtable para, String attr) {
            this.name = name;
            this.attributes = para;
            this.text = attr.Trim();
            this.text = this.text.Replace("　", "<s>");
        }

        public String Name {
            set { name = value; }
            get { return name; }
        }

        public Hashtable Attributes {
            set { attributes = value; }
            get { return attributes; }
        }

        public string Text {
            set { text = value; }
            get { return text; }
        }

        public ArrayList Children {
            set { children = value; }
            get { return children; }
        }
    }
}
