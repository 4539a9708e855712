/*
 * Holds the single shared StyleRuleList that is used for syntax highlighting across the process.
 */
using App.Controls;

namespace App.Highlighting
{
    public static class StyleRegistry
    {
        private static StyleRuleList registeredRules = new StyleRuleList();
        public static StyleRuleList SyntaxHighlighter { get { return registeredRules; } }
    }
}
