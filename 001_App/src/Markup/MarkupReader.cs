/*
 * Tokenizes markup text on top of MarkupScanner's cursor. ReadText returns the text up to the next
 * '<', or returns null for a tag after ReadTag has parsed it into Fragment and the attribute
 * children. The caller must then call ReadElement to take a copy before the next ReadText, because
 * ReadTag clears the children each time. Closing tags keep their slash in the name, so
 * "</indicator>" yields an element named "/indicator", which is what callers compare against.
 */
using System;

namespace Markup
{
  public class MarkupReader : MarkupScanner
  {
    /// <summary>
    /// 外包要素エレメント～内包要素エレメントまでを格納
    /// </summary>
    /// <returns></returns>
    public MarkupElement ReadElement()
    {
      MarkupElement map = new MarkupElement();
      // 外包要素名を記録
      map.Name = Fragment;

      // 内包要素を記録
      foreach (MarkupAttribute el in Children)
      { // copy
        map.AddChild((MarkupAttribute)el.Clone());
       }

      return map;
    }

    /// <summary>
    ///  読み込んだタグを文字列に戻して返す。
    /// </summary>
    /// <returns></returns>
    public string ToTagString()
    {
      string s = "<";

      // 外包要素
      s += Fragment;

      int i = 0;
      while (this[i] != null)
      {
        s += ' ';
        // An attribute with a null value is written bare, and quoted if a quote character was
        // recorded; others are written as name=value with the value quoted.
        if (this[i].Value == null)
        {
          if (this[i].Quote != 0) s += this[i].Quote;
          s += this[i].Name;
          if (this[i].Quote != 0) s += this[i].Quote;
        }
        else
        {
          s += this[i].Name;
          if (this[i].Value != null)
          {
            s += '=';
            if (this[i].Quote != 0) s += this[i].Quote;
            s += this[i].Value;
            if (this[i].Quote != 0) s += this[i].Quote;
          }
        }
        i++;
      }
      s += '>';
      return s;
    }

    /// <summary>
    /// 外包要素の始まり、終わり内包要素(key, value または key=value, '内包要素'の場合はvalueを格納しない
    ///  key, value=attr, attr+'内包要素'+attr)
    /// をリストにもつ。 <!-- ～ --> は読み飛ばす。
    /// </summary>
    protected void ReadTag()
    {
      // Fragment and the children are reset first so nothing from the previous tag carries into
      // this one. A comment leaves Fragment empty, giving an element named "".
      Fragment = "";

      ClearChildren(); // 内包要素の削除
      
      // <!-- で始まる場合
      if (Peek() == '!' && PeekAt(1) == '-' && PeekAt(2) == '-')
      { // コメント
        while (!AtEnd())
        {
          if (Peek() == '-' && PeekAt(1) == '-' && PeekAt(2) == '>')
          {
            break;
          }
          else
          {
            if (Peek().ToString() != Environment.NewLine)
              Advance();
          }
        }
        // The three Advance calls step over "-->".
        Advance();
        Advance();
        Advance();
      } // FULL Element TAG ”< O >”
      else
      { // 外包要素 < e.g. !indi_class_list_begin name = "Values">
        while (!AtEnd())
        {

          // The name runs to the first whitespace or '>', so for "<visualstyle type=...>" Fragment
          // is "visualstyle".
          if (MarkupScanner.IsWhiteSpace(Peek()) || Peek() == '>')
          {
            break;
          }
          else
          {
            Fragment += Peek();
            Advance();
          }
        }

        SkipWhitespace();

        // 内包要素 
        while (!AtEnd() && !(Peek() == '>'))
        {
          // Word, ValueText and QuoteChar are cleared for each attribute, so a value-less
          // attribute does not inherit the previous value.
          Word = "";
          ValueText = "";
          QuoteChar = '\0';
          ReadWord();// 内包要素
          // An attribute followed directly by '>' has no value and is recorded before the loop
          // ends.
          if (Peek() == '>')
          {
            ParseeSkip();
            break;
          }
          ReadValue();
          // スペースを飛ばす
          ParseeSkip();

        }
        // Consumes the closing '>'.
        Advance();
      }
    }
    /// <summary>
    /// 読み込んだ内包要素を記録し、続く空白を飛ばす。
    /// </summary>
    protected void ParseeSkip()
    {
      // Empty words, for example from stray spacing, are not recorded.
      if (Word.Length > 0) SetAttribute(Word, ValueText, QuoteChar.ToString());
      SkipWhitespace();
    }

    /// <summary>
    /// Readerに渡された文字列を解析し、要素を１つ取り出す。
    /// 外包要素の始まりまたは終わり
    /// </summary>
    /// <returns></returns>
    public string ReadText()
    {
      int c_start, _string_length;
      string s;
      if (Peek() == '<' )
      {
        // CDATA content is returned as is, without the markers; without "]]>" the rest of the
        // text is returned.
        if ( Position + 9 < Text.Length && Text.Substring(Position, 9).Equals("<![CDATA[") ) {
          c_start = Text.IndexOf("]]>",Position);
          if (c_start < 0) { s = Text.Substring(Position + 9); Position = Text.Length; return s; }
          s = Text.Substring(Position + 9, c_start - Position - 9);
          Position = c_start + 3;
          return s;
        } else {
          // After the '<', a letter, '!' or '/' starts a tag. Anything else, as in "a < 3", is
          // returned as text without the '<', up to the next '<'.
          Advance();
          char c = Char.ToUpper(Peek());
          if (c >= 'A' && c <= 'Z' || c == '!' || c == '/')
          {
            ReadTag();
            return null;
          }
          else
          {
            s = "";
            _string_length = Text.IndexOf('<',Position);
            if ( _string_length < 0 ) _string_length = Text.Length;
            s = Text.Substring(Position, _string_length - Position);
            Position = _string_length;
            return s;
          }
        }

      }// ここからは整形せずにデータを返してます
      else
      {
        s = "";

        _string_length = Text.IndexOf('<', Position);
        if (_string_length < 0) _string_length = Text.Length;
        s = Text.Substring(Position, _string_length - Position);
        Position = _string_length;
        return s;
      }
      
    }
  }
}
