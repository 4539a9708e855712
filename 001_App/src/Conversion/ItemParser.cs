/*
 * Turns one indicator element from the markup stream into an item appended to a caller's list.
 * ParseItem first copies the name, class, on and oscillator-class attributes of the already-read
 * start tag into a Hashtable. It then keeps pulling text and tags from the MarkupReader it shares
 * with its caller, collecting the expression, title and visual style up to the indicator's closing
 * tag. An item is built only if it reaches that closing tag and has a name, an expression and a
 * class of price, volume or oscillator. Otherwise nothing is added, and the shared reader stays
 * positioned after whatever was consumed.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

using Markup;
using App.Settings;
using AppContext = App.Settings.AppContext;
using App.Items;

namespace Conversion
{
	public class ItemParser
	{
    /// <summary>
    /// Shared with the caller, so every read here moves the caller's position too.
    /// </summary>
    private MarkupReader _xmlReader;

    public ItemParser(MarkupReader xr)
    {
      _xmlReader = xr;
    }

    public void ParseItem(MarkupElement map, ArrayList dataList)
    {
      Hashtable node = new Hashtable();
      int i = 0;
      // Attribute names are lowercased before they are used as keys, so the later lookups by tag
      // name find them. A repeated attribute makes Hashtable.Add throw.
      for (; i < map.ChildCount; i++)
      {
        if (map[i].Name.ToLower() == AppContext.Host.NameTag)
        {
          node.Add(map[i].Name.ToLower(), map[i].Value);
        }
        else if (map[i].Name.ToLower() == AppContext.Host.ClassTag)
        {
          node.Add(map[i].Name.ToLower(), map[i].Value);
        }
        else if (map[i].Name.ToLower() == AppContext.Host.OnTag)
        {
          node.Add(map[i].Name.ToLower(), map[i].Value);
        }
        else if (map[i].Name.ToLower() == AppContext.Host.IndicatorOscillatorClassTag)
        {
          node.Add(map[i].Name.ToLower(), map[i].Value);
        }
      }

      // 要素から終了タグまでのタグを取り出す
      StringBuilder sbuilder = new StringBuilder();
      bool found_indi_closing_tag = false;
      // Text pieces accumulate in sbuilder until the next tag. At each tag the buffer is trimmed,
      // its whitespace runs are collapsed to one space, and it is cleared, so txt holds only the
      // text since the previous tag. For "<expression> a +\n b </expression>" the closing tag sees
      // txt "a + b".
      while (!this._xmlReader.AtEnd())
      {
        string part = this._xmlReader.ReadText();
        if (part == null)
        {
          MarkupElement imap = this._xmlReader.ReadElement();
          string txt = sbuilder.ToString().Trim();
          txt = Regex.Replace(txt, @"\s+", " ");
          sbuilder.Length = 0;

          if (imap.Name.ToLower() == "/" + AppContext.Host.IndicatorTag + ""/* 終了タグ */)
          {
            found_indi_closing_tag = true;
            break;
          }
          if (imap.Name.ToLower() == "/" + AppContext.Host.ExpressionTag + ""/* 終了タグ */)
          {//計算式
            // A second expression, title or visual style ends the loop without setting
            // found_indi_closing_tag, so the whole item is discarded.
            if (node.ContainsKey(AppContext.Host.ExpressionTag)) break;  //もし2度目の入力だったら抜ける
            node.Add(AppContext.Host.ExpressionTag, txt);
          }
          else if (imap.Name.ToLower() == "/" + AppContext.Host.TitleTag + ""/* 終了タグ */)
          {//タイトル
            if (node.ContainsKey(AppContext.Host.TitleTag)) break; //もし2度目の入力だったら抜ける
            node.Add(AppContext.Host.TitleTag, txt);
          }
          else if (imap.Name.ToLower() == AppContext.Host.VisualStyleTag)
          {//表示スタイル
            if (node.ContainsKey(AppContext.Host.VisualStyleTag)) break; //もし2度目の入力だったら抜ける
            node.Add(AppContext.Host.VisualStyleTag, imap);
          }
        }
        else
        {
          sbuilder.Append(part);
        }
      }

      if (found_indi_closing_tag)
      { // 終了タグへはたどり着いた
        // Name, expression and class are required; title, visual style and the oscillator class
        // are optional.
        if (node.ContainsKey(AppContext.Host.NameTag) &&
            node.ContainsKey(AppContext.Host.ExpressionTag) &&
            node.ContainsKey(AppContext.Host.ClassTag))
        {
          ItemData obj;
          ParameterRecord val;
          ExtendedResultItem ext;
          // 表示スタイルの type と color (要素か属性が無ければ None, Black)
          MarkupElement style = node[AppContext.Host.VisualStyleTag] as MarkupElement;
          // Attribute lookup by name is case-insensitive; for <visualstyle type="line"
          // color="red"> look becomes "line,red".
          MarkupAttribute type = style == null ? null : style[AppContext.Host.StyleTypeTag];
          MarkupAttribute color = style == null ? null : style[AppContext.Host.ColorTag];
          string look = (type == null ? "None" : type.Value) + "," + (color == null ? "Black" : color.Value);
          // The class value is lowercased before comparing, so "PRC" matches the default "prc". A
          // class that matches none of the three branches adds nothing.
          if (((string)node[AppContext.Host.ClassTag]).ToLower().Equals(AppContext.Host.PriceTag))
          {
            obj = new ItemData();
            obj.Category = AppContext.Host.PriceTag;
            obj.Name = (string)node[AppContext.Host.NameTag];
            obj.Expression = GetTitle(node);
            obj.Description = GetDescription(node);
            obj.Style = 7;
            // Only single-digit placeholders are rewritten: "{0}*{1}" becomes "@0@*@1@", while
            // "{12}" stays as it is.
            obj.Expression2 = Regex.Replace((string)node[AppContext.Host.ExpressionTag], @"\{(?<ind>\d)\}", "@${ind}@");
            try
            {
              // A count that Convert.ToInt32 cannot parse, or that overflows, falls back to the
              // same precision of 1 as a missing count.
              obj.Precision = node.ContainsKey("count") ? Convert.ToInt32(node["count"]) : 1;
            }
            catch (Exception)
            {
              obj.Precision = 1;
            }
            int j = 0;
            // Exactly one part, keyed 1, with record "1,0,0,0,<type>,<color>" from the visualstyle element.
            for (; j < 1; j++)
            {
              val = new ParameterRecord((j + 1).ToString() + ",0,0,0," + look);
              obj.Parts.Add((j + 1), val);
            }

            dataList.Add(obj);
          }
          else if (((string)node[AppContext.Host.ClassTag]).ToLower().Equals(AppContext.Host.VolumeTag))
          {
            obj = new ItemData();
            obj.Category = AppContext.Host.VolumeTag;
            obj.Name = (string)node[AppContext.Host.NameTag];
            obj.Expression = GetTitle(node);
            obj.Description = GetDescription(node);
            obj.Style = 7;
            obj.Expression2 = Regex.Replace((string)node[AppContext.Host.ExpressionTag], @"\{(?<ind>\d)\}", "@${ind}@");
            try
            {
              obj.Precision = node.ContainsKey("count") ? Convert.ToInt32(node["count"]) : 1;
            }
            catch (Exception)
            {
              obj.Precision = 1;
            }
            int j = 0;
            for (; j < 1; j++)
            {
              val = new ParameterRecord((j + 1).ToString() + ",0,0,0," + look);
              obj.Parts.Add((j + 1), val);
            }

            dataList.Add(obj);
          }
          else if (((string)node[AppContext.Host.ClassTag]).ToLower().Equals(AppContext.Host.OscillatorTag))
          {
            ext = new ExtendedResultItem();
            ext.Category = AppContext.Host.OscillatorTag;
            ext.Name = (string)node[AppContext.Host.NameTag];
            ext.Expression = GetTitle(node);
            ext.Description = GetDescription(node);
            // Oscillators also carry a group name, which is "----" when the start tag had no
            // oscillator-class attribute.
            ext.GroupName = node.ContainsKey(AppContext.Host.IndicatorOscillatorClassTag) ? (string)node[AppContext.Host.IndicatorOscillatorClassTag] : "----";
            ext.Style = 7;
            ext.Expression2 = Regex.Replace((string)node[AppContext.Host.ExpressionTag], @"\{(?<ind>\d)\}", "@${ind}@");
            try
            {
              ext.Precision = node.ContainsKey("count") ? Convert.ToInt32(node["count"]) : 1;
            }
            catch (Exception)
            {
              ext.Precision = 1;
            }
            int j = 0;
            for (; j < 1; j++)
            {
              val = new ParameterRecord((j + 1).ToString() + ",0,0,0," + look);
              ext.Parts.Add((j + 1), val);
            }

            dataList.Add(ext);
          }
        }
      }

    }
    /// <summary>
    /// タイトルまたは名前
    /// </summary>
    /// <param name="tab"></param>
    /// <returns></returns>
    protected String GetTitle(Hashtable tab)
    {
      // タイトルがあれば
      if (tab.ContainsKey(AppContext.Host.TitleTag))
        return (string)tab[AppContext.Host.TitleTag];
      // タイトルがなければ名前
      else if (tab.ContainsKey(AppContext.Host.NameTag))
        return "不明 - " + tab[AppContext.Host.NameTag];
      // Reached only when neither a title nor a name was collected; ParseItem never gets here,
      // because it requires a name before calling.
      return "不明";
    }
    /// <summary>
    /// descriptionの有無
    /// </summary>
    /// <param name="tab"></param>
    /// <returns></returns>
    protected String GetDescription(Hashtable tab)
    {
      // Looks up the literal key "description", not a configurable tag name; without it, the same
      // fixed fallback text as GetTitle is returned.
      if (tab.ContainsKey("description"))
        return (string)tab["description"];
      return "不明";
    }
	}
}
