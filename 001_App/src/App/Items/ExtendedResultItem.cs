/*
 * Oscillator item data that adds a group name to the base ItemData fields. Serialized appends that
 * group after the base form. Save writes the item as a line-based .etd file. BuildXml turns each
 * parameter row, 1 through precision, into one XML fragment string.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using App.Highlighting;
using App.Settings;
using AppContext = App.Settings.AppContext;

namespace App.Items
{
    public class ExtendedResultItem : ItemData
    {
        /// <summary>
        /// Class node this oscillator sits under; the value "----" makes BuildXml return null.
        /// </summary>
        protected string groupName;



         public ExtendedResultItem()
            : base()
        { }


        public ExtendedResultItem(OscillatorEditor _from)
            : base((ItemEditPanel)_from)
        {
            // Taken from the class currently selected in the editor.
            groupName = _from.SelectedClass;
        }

        public ExtendedResultItem(ExtendedResultItem _from)
            : base(_from)
        {
            groupName = _from.GroupName;
        }


        public override string Serialized
        {
            get
            {
                System.Text.StringBuilder strX = new System.Text.StringBuilder();
                // Example: base form "X" and group "G" give "X%G%"; a null group gives "X%%".
                strX.Append(base.Serialized + "%");
                strX.Append(groupName + "%");
                return strX.ToString();
            }
        }


        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }


        // オシレータ固有の情報を書き出し
        public void Save()
        {
            // The path is EsData/<Category>/<Name>.etd; FileMode.Create overwrites an existing
            // file, and a missing category folder makes the FileStream throw.
            using (FileStream fs     = new FileStream(AppConstants.PathSettings.EsDataFolder + "/" + Category + "/" + Name + ".etd", FileMode.Create, FileAccess.Write)) // <- ファイルを開く
            using (StreamWriter writer = new StreamWriter(fs))              // <- ファイルに書き込む為のライターを開く
            {
                // Header values come first, one per line in a fixed order, so a reader must
                // consume them in the same order.
                writer.WriteLine(Mode.ToString());
                writer.WriteLine(Name);
                writer.WriteLine(Expression);
                writer.WriteLine(Description);
                writer.WriteLine(GroupName);
                writer.WriteLine(Level.ToString());
                writer.WriteLine(Style.ToString());
                writer.WriteLine(Variant.ToString());
                writer.WriteLine(Precision.ToString());
                writer.WriteLine(Width.ToString());
                foreach (ParameterRecord param in Parts.Values)
                {
                    // Each parameter becomes a "## param<n>" marker line followed by one
                    // comma-joined line of row number, three texts, style and color.
                    writer.WriteLine("## param" + param.RowNumber.ToString());
                    writer.Write(param.RowNumber.ToString() + ",");
                    writer.Write(param.FirstText.ToString() + ",");
                    writer.Write(param.SecondText.ToString() + ",");
                    writer.Write(param.ThirdText.ToString() + ",");
                    writer.Write(param.StyleName + ",");
                    writer.WriteLine(param.ColorName);
                }
                // "## pend" closes the parameter block, and the formula text sits between "##
                // expr" and "## eend".
                writer.WriteLine("## pend");
                writer.WriteLine("## expr");
                writer.WriteLine(base.Expression2);     // 式
                writer.WriteLine("## eend");
            }
        }



        /// <summary>
        /// EXCEL用の文字列を作る処理
        /// </summary>
        /// <param name="mode">都度取得かどうかを判定するフラグ</param>
        /// <returns></returns>
        public override string[] BuildXml(bool mode)
        {
            // 関数定義
            string pamType = "";
            string pamApp = AppContext.AttributeNames.DefaultApp;
            string pamCol = expression;
            string pamRow = name;
            string sign = "";
            string itemText = "";

            string exp = "";
            string groupKey = groupName;


            //　銘柄が入っていない場所は、作らない
            if (groupKey.Equals("----")) return null;

            pamType = AppContext.AttributeNames.ParamType;
            // Styles 1 and 5 use the above-color app, styles 2, 4 and 6 use the middle-color app,
            // and 0, 3 or any other value use the default.
            switch (style)
            {
                case 0:
                    pamApp = AppContext.AttributeNames.DefaultApp;
                    break;
                case 1:
                    pamApp = AppContext.AttributeNames.AboveColorApp;
                    break;
                case 2:
                    pamApp = AppContext.AttributeNames.MiddleColorApp;
                    break;
                case 3:
                    pamApp = AppContext.AttributeNames.DefaultApp;
                    break;
                case 4:
                    pamApp = AppContext.AttributeNames.MiddleColorApp;
                    break;
                case 5:
                    pamApp = AppContext.AttributeNames.AboveColorApp;
                    break;
                case 6:
                    pamApp = AppContext.AttributeNames.MiddleColorApp;
                    break;
                default:
                    pamApp = AppContext.AttributeNames.DefaultApp;
                    break;
            }


            // One slot per row: parts is read with keys 1 through precision, so row i lands in
            // slot i - 1, and a precision of 0 gives an empty array.
            string[] exprs = new string[precision];
            string error = string.Empty;
            for (int i = 1; i <= precision; i++)
            {
                ParameterRecord param = (ParameterRecord)parts[i];
                sign = param.StyleName;
                // With mode set, a row styled "None" or marked active gets an empty string instead
                // of a fragment, which keeps array positions aligned with rows.
                if (mode && (sign.Equals("None") || param.IsActive))
                {
                    exprs[i - 1] = string.Empty;
                    continue;
                }
                string index = i.ToString();

                // Example: name "osc_A", row 2 and expression "E" give the element name "osc_A_2"
                // and the type text "2_E".
                pamRow = name + "_" + index;
                pamCol = index + "_" + expression;
                itemText = param.ColorName;
                string pamBase = expression2; // ベースの値を取得する

                // 代入
                bool ret = TryBuild(i, name, pamBase, out exp, param, mode);



                System.Text.StringBuilder retExprs = new System.Text.StringBuilder();
                // Element and attribute names all come from AppContext.AttributeNames, and values
                // are inserted as they are.
                retExprs.Append("<" + AppContext.AttributeNames.ParamElement + " ");
                retExprs.Append(AppContext.AttributeNames.NameAttribute + "=\"" + pamRow + "\" ");
                retExprs.Append(AppContext.AttributeNames.TypeAttribute + "=\"" + pamType + "\" ");
                retExprs.Append(AppContext.AttributeNames.ArgumentAttribute + "=\"" + groupKey + "\" ");
                retExprs.Append(AppContext.AttributeNames.ValueAttribute + "=\"" + pamApp + "\" >" + Environment.NewLine);
                retExprs.Append("  <" + AppContext.AttributeNames.TypeElement + ">" + pamCol + "</" + AppContext.AttributeNames.TypeElement + ">" + Environment.NewLine);
                retExprs.Append("  <" + AppContext.AttributeNames.ClassElement + "><![CDATA[ " + exp + " ]]></" + AppContext.AttributeNames.ClassElement + ">" + Environment.NewLine);
                retExprs.Append("  <" + AppContext.AttributeNames.ArrayItemElement + " " + AppContext.AttributeNames.ItemNameAttribute + "=\"" + sign + "\" " + AppContext.AttributeNames.TextAttribute + "=\"" + itemText + "\"/>" + Environment.NewLine);
                retExprs.Append("</" + AppContext.AttributeNames.ParamElement + ">");

                exprs[i - 1] = retExprs.ToString();

            }


            // A non-empty error is logged once, with the item name in front.
            if (!System.String.Equals(error, String.Empty))
            {
                StatusReporter.LogError(name + error);
            }


            return exprs;
        }
    }
}
