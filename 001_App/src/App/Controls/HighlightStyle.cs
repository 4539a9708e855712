/*
 * Bundles the look for highlighted ListView rows: a string-to-int table plus a font style and fore
 * and back colors, all fixed at construction and exposed read-only. Four constructor overloads
 * each set a different subset of these. Whatever an overload leaves out keeps its field default,
 * so FontStyle.Regular and Color.Empty mean "not specified".
 */
using System.Collections.Generic;
using System.Drawing;

namespace App.Controls
{
  /// <summary>
  /// ListView特定行のスタイルを指定するオブジェクト。
  /// </summary>
  public class HighlightStyle
  {
    Dictionary<string,int> _lookup_table;
    FontStyle _font_style = FontStyle.Regular;
    /// <summary>
    /// Stays Color.Empty when an overload omits it; Color.Empty can be told apart from any set
    /// color, black included, through IsEmpty.
    /// </summary>
    Color _font_color = Color.Empty;
    Color _back_color = Color.Empty;

    public HighlightStyle( Dictionary<string,int> look_table, FontStyle font_style, Color font_color, Color back_color )
    {
      // The dictionary is stored by reference, so later changes made by the caller show through
      // KeywordIndexes.
      _lookup_table = look_table;
      _font_style = font_style;
      _font_color = font_color;
      _back_color = back_color;
    }

    public HighlightStyle(Dictionary<string, int> look_table, Color font_color, Color back_color)
    {
      _lookup_table = look_table;
      _font_color = font_color;
      _back_color = back_color;
    }

    public HighlightStyle(Dictionary<string, int> look_table, Color font_color)
    {
      _lookup_table = look_table;
      _font_color = font_color;
    }

    public HighlightStyle(Dictionary<string, int> look_table, FontStyle font_style, Color font_color)
    {
      _lookup_table = look_table;
      _font_style = font_style;
      _font_color = font_color;
    }

    public Dictionary<string, int> KeywordIndexes { get { return _lookup_table; } }
    public FontStyle Font { get { return _font_style; } }
    public Color ForeColor { get { return _font_color; } }
    public Color BackColor { get { return _back_color; } }
  }
}
