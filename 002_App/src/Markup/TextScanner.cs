using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Markup {
    partial class TextScanner {
        static Regex attributePattern = new Regex(@"([^\s=]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""']+)))?");

        /// <summary>
        /// Reads the source from the start into a flat list of nodes in document order: first a
        /// "root" node holding the text before the first tag, then one node per tag. A tag's node
        /// is named in lower case ("small", and "/small" for its closing tag), holds its attributes
        /// and the text up to the next tag. A comment becomes a node named CommentPrefix followed
        /// by the comment.
        /// </summary>
        public ArrayList Parse() {
            ArrayList nodes = new ArrayList();
            HtmlNode node = new HtmlNode();
            nodes.Add(node);
            position = 0;
            while(position < source.Length) {
                int tagStart = IndexOrEnd('<');
                node.Text = source.Substring(position, tagStart - position).Trim();
                if(tagStart == source.Length)
                    break;
                if(String.CompareOrdinal(source, tagStart, "<!--", 0, 4) == 0) {
                    int commentEnd = IndexOrEnd("-->", tagStart + 4);
                    node = new HtmlNode(CommentPrefix + source.Substring(tagStart + 4, commentEnd - tagStart - 4).Trim(), new Hashtable(), "");
                    position = Math.Min(commentEnd + 3, source.Length);
                }
                else {
                    int tagEnd = IndexOrEnd('>', tagStart);
                    node = ReadTag(source.Substring(tagStart + 1, tagEnd - tagStart - 1));
                    position = Math.Min(tagEnd + 1, source.Length);
                }
                nodes.Add(node);
            }
            return nodes;
        }

        /// <summary>
        /// Splits the inside of a tag into its name and attributes. An attribute without a value
        /// gets an empty one; quotes around a value are removed.
        /// </summary>
        HtmlNode ReadTag(string tag) {
            tag = tag.Trim();
            if(tag.EndsWith("/"))
                tag = tag.Substring(0, tag.Length - 1);
            int nameEnd = 1;
            while(nameEnd < tag.Length && !Char.IsWhiteSpace(tag[nameEnd]))
                nameEnd++;
            Hashtable attributes = new Hashtable();
            foreach(Match m in attributePattern.Matches(tag.Substring(Math.Min(nameEnd, tag.Length)))) {
                attributes[m.Groups[1].Value.ToLower()] = m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value;
            }
            return new HtmlNode(tag.Substring(0, Math.Min(nameEnd, tag.Length)).ToLower(), attributes, "");
        }
    }
}
