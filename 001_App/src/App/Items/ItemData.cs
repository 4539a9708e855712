/*
 * Extends Formula with four more editable fields and turns an item into chart-series or function
 * XML fragments. An item is built from an edit panel, a ConstantEditor or another ItemData.
 * Serialized appends the extra fields to the base string, so two items can be compared as text.
 * BuildXml produces series output for the price and volume categories and function output for
 * every other category. It emits one fragment per parameter row, or a single fragment when the
 * category name is longer than two characters.
 */
using System;
using System.Text;
using App.Highlighting;
using App.Settings;
using Names = App.Settings.AppContext.AttributeNames;

namespace App.Items
{
    /// <summary>
    /// 編集パネルの内容を保持するアイテムデータ
    /// </summary>
    public class ItemData : Formula
    {
        /// <summary>
        /// When taken from an ItemEditPanel, level holds SingleFlag (0 or 1), style holds the
        /// PrimaryFlags mask (0 to 7) and variant holds the SecondaryFlags mask (0 to 3).
        /// </summary>
        protected int level;
        protected int style;
        protected int variant;
        protected string expression2;

        public ItemData()
        {
        }

        public ItemData(ItemEditPanel panel)
            : base(panel)
        {
            level = panel.SingleFlag;
            style = panel.PrimaryFlags;
            variant = panel.SecondaryFlags;
            expression2 = panel.Expression2;
        }

        /// <summary>
        /// A ConstantEditor supplies no style or variant, so both start at zero.
        /// </summary>
        public ItemData(ConstantEditor editor)
            : base(editor)
        {
            level = editor.SingleFlag;
            style = 0;
            variant = 0;
            expression2 = editor.Expression2;
        }

        /// <summary>
        /// Copies field by field; ItemListManager.SaveItem uses this to register a renamed copy
        /// without changing the original item.
        /// </summary>
        public ItemData(ItemData other)
            : base(other)
        {
            level = other.Level;
            style = other.Style;
            variant = other.Variant;
            expression2 = other.Expression2;
        }

        public override string Serialized
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Fields are joined with "%", and a trailing "%" follows the last one. For
                // example, base "B", level 1, style 3, variant 0 and expression2 "x" give
                // "B%1%3%0%x%".
                sb.Append(base.Serialized).Append("%");
                sb.Append(level.ToString()).Append("%");
                sb.Append(style.ToString()).Append("%");
                sb.Append(variant.ToString()).Append("%");
                sb.Append(expression2).Append("%");
                return sb.ToString();
            }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public int Style
        {
            get { return style; }
            set { style = value; }
        }

        public int Variant
        {
            get { return variant; }
            set { variant = value; }
        }

        public string Expression2
        {
            get { return expression2; }
            set { expression2 = value; }
        }

        /// <summary>
        /// カテゴリに応じてシリーズ定義または関数定義のXMLを作成する
        /// </summary>
        public virtual string[] BuildXml(bool skipHidden)
        {
            string chartType = "";
            bool isFunction = false;

            // Categories other than the price and volume keys take the function branch below.
            if (category.Equals(AppConstants.ConfigKeys.PriceKey))
                chartType = Names.PriceType;
            else if (category.Equals(AppConstants.ConfigKeys.VolumeKey))
                chartType = Names.VolumeType;
            else
                isFunction = true;

            string newLine = Environment.NewLine;
            string[] result;
            string text;

            if (!isFunction)
            {
                string lineStyle;
                // style is the PrimaryFlags mask: 1 and 5 map to the secondary draw style, 2, 4
                // and 6 map to the tertiary one, and 0, 3, 7 or any other value map to the primary
                // one.
                switch (style)
                {
                    case 1:
                    case 5:
                        lineStyle = Names.StyleSecondary;
                        break;
                    case 2:
                    case 4:
                    case 6:
                        lineStyle = Names.StyleTertiary;
                        break;
                    default:
                        lineStyle = Names.StylePrimary;
                        break;
                }

                // There is one slot per parameter row, and parts is looked up by the keys 1 to
                // precision, so those rows must exist.
                result = new string[precision];
                for (int i = 1; i <= precision; i++)
                {
                    ParameterRecord part = (ParameterRecord)parts[i];
                    string styleName = part.StyleName;

                    // With skipHidden, a row whose style is "None" or whose IsActive is true
                    // leaves an empty string, so the other fragments keep their row positions.
                    if (skipHidden && (styleName.Equals("None") || part.IsActive))
                    {
                        result[i - 1] = string.Empty;
                        continue;
                    }

                    string index = i.ToString();
                    // TryBuild writes the expression text for row i into text.
                    TryBuild(i, name, expression2, out text, part, skipHidden);

                    StringBuilder xml = new StringBuilder();
                    xml.Append("<" + Names.SeriesElement + " ");
                    // For example, name "foo" at row 2 gives the name "foo_2" and a label of "2_"
                    // followed by expression.
                    xml.Append(Names.NameAttribute + "=\"" + name + "_" + index + "\" ");
                    xml.Append(Names.TypeAttribute + "=\"" + chartType + "\" ");
                    xml.Append(Names.DrawStyleAttribute + "=\"" + lineStyle + "\" >" + newLine);
                    xml.Append("  <" + Names.LabelElement + ">" + index + "_" + expression + "</" + Names.LabelElement + ">" + newLine);
                    xml.Append(CDataElement(text));
                    xml.Append("  <" + Names.AppearanceElement + " " + Names.LineStyleAttribute + "=\"" + styleName + "\" "
                        + Names.ColorAttribute + "=\"" + part.ColorName + "\"/>" + newLine);
                    xml.Append("</" + Names.SeriesElement + ">");
                    result[i - 1] = xml.ToString();
                }
                return result;
            }

            // A function category longer than two characters produces one fragment from row 0 and
            // registers the name with LookupRegistry. Shorter categories get one function per row
            // below.
            if (category.Length > 2)
            {
                ParameterRecord part = (ParameterRecord)parts[0];
                text = Render(expression2.Trim(), part, false);

                result = new string[1];
                result[0] = FunctionElement(name, text);
                LookupRegistry.Register(name, "(" + text);
                return result;
            }

            result = new string[precision];
            for (int i = 1; i <= precision; i++)
            {
                ParameterRecord part = (ParameterRecord)parts[i];
                TryBuild(i, name, expression2, out text, part, skipHidden);
                // Function names carry the row suffix, giving "foo_1" up to "foo_n" for n =
                // precision.
                result[i - 1] = FunctionElement(name + "_" + i.ToString(), text);
            }
            return result;
        }

        private static string CDataElement(string text)
        {
            // The CDATA section pads text with one space on each side.
            return "  <" + Names.ExpressionElement + "><![CDATA[ " + text + " ]]></" + Names.ExpressionElement + ">" + Environment.NewLine;
        }

        private static string FunctionElement(string elementName, string text)
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<" + Names.FunctionElement + " ");
            xml.Append(Names.NameAttribute + "=\"" + elementName + "\">" + Environment.NewLine);
            xml.Append(CDataElement(text));
            xml.Append("</" + Names.FunctionElement + ">");
            return xml.ToString();
        }
    }
}
