/*
 * Keeps an ordered list of HighlightStyle rules. Each Add overload builds one rule from a keyword
 * table plus whichever of font style, fore colour and back colour it is given, and appends that
 * rule.
 */
using System.Collections.Generic;
using System.Drawing;

namespace App.Controls
{
    /// <summary>
    /// 強調表示ルールの一覧
    /// </summary>
    public class StyleRuleList
    {
        public int Count
        {
            get
            {
                return rules.Count;
            }
        }

        public void Add(Dictionary<string, int> keywords, FontStyle fontStyle, Color foreColor, Color backColor)
        {
            HighlightStyle rule = new HighlightStyle(keywords, fontStyle, foreColor, backColor);
            // Rules are appended, so they keep insertion order and duplicates are allowed.
            rules.Add(rule);
        }

        public void Add(Dictionary<string, int> keywords, Color foreColor, Color backColor)
        {
            HighlightStyle rule = new HighlightStyle(keywords, foreColor, backColor);
            rules.Add(rule);
        }

        public void Add(Dictionary<string, int> keywords, Color foreColor)
        {
            HighlightStyle rule = new HighlightStyle(keywords, foreColor);
            rules.Add(rule);
        }

        public void Add(Dictionary<string, int> keywords, FontStyle fontStyle, Color foreColor)
        {
            HighlightStyle rule = new HighlightStyle(keywords, fontStyle, foreColor);
            rules.Add(rule);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it also change Count.
        /// </summary>
        public List<HighlightStyle> Rules
        {
            get
            {
                return rules;
            }
        }

        private List<HighlightStyle> rules = new List<HighlightStyle>();

        public StyleRuleList()
        {
        }
    }
}
