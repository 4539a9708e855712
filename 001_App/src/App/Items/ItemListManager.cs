/*
 * Loads every saved item of one category from .etd files into the list at construction, and writes
 * an item back to its own file when it is saved. Each file holds nine header lines, then "##
 * param" markers each followed by one comma-separated ParameterRecord line. Then come a "## pend"
 * marker, an "## expr" marker, the Expression2 text and an "## eend" marker; SaveItem writes the
 * layout the constructor reads. LoadItem copies an item's fields into the edit panel.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using App.Controls;
using App.Highlighting;
using App.Settings;
using Formulas;

namespace App.Items
{
    /// <summary>
    /// パラメータ項目のリストを管理し、各項目を.etdファイルに保存・読込する
    /// </summary>
    public class ItemListManager : ItemListController
    {
        private ItemEditPanel editPanel;

        public ItemListManager(DragListView itemList, string path, ItemEditPanel panel)
            : this(itemList, path, panel, false)
        {

        }

        /// <summary>
        /// When true, the constructor also registers the items that
        /// FunctionLibrary.FindMissingItems returns for the loaded names, then sorts the list.
        /// </summary>
        private bool CheckedAdd = false;
        public ItemListManager(DragListView itemList, string path, ItemEditPanel panel, bool adda)
            : base(itemList, path, panel)
        {
            CheckedAdd = adda;
            editPanel = panel;

            ArrayList complist = new ArrayList();
            string setting = Category;
            string tagetdir = AppConstants.PathSettings.EsDataFolder + ("/" + setting);
            // The folder EsDataFolder/Category must exist, because Directory.GetFiles throws when
            // it does not.
            string[] daFiles = Directory.GetFiles(tagetdir, "*.etd");

            // Sorting by full path makes items register in file-name order.
            Array.Sort(daFiles);

            foreach (string files in daFiles)
            {
                FileStream fs = new System.IO.FileStream((string)files, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                using (StreamReader sr = new StreamReader(fs))
                {            
                    ItemData regdata = new ItemData();
                    // Header order is fixed, one value per line: mode, name, expression,
                    // description, level, style, variant, precision and width. A non-numeric value
                    // in a numeric line makes Convert.ToInt32 throw.
                    regdata.Mode = Convert.ToInt32(sr.ReadLine());
                    regdata.Name = sr.ReadLine();
                    // The category is the name up to its first underscore, so "abc_rsi" gives
                    // "abc"; a name with no underscore is its own category.
                    regdata.Category = regdata.Name.Split("_".ToCharArray())[0];
                    regdata.Expression = sr.ReadLine();
                    regdata.Description = sr.ReadLine();
                    regdata.Level = Convert.ToInt32(sr.ReadLine());
                    regdata.Style = Convert.ToInt32(sr.ReadLine());
                    regdata.Variant = Convert.ToInt32(sr.ReadLine());
                    regdata.Precision = Convert.ToInt32(sr.ReadLine());
                    regdata.Width = Convert.ToInt32(sr.ReadLine());

                    string readstr;
                    // Each "## param<n>" marker passes the seven-character test and is followed by
                    // its record line. The "## pend" marker fails the test and ends the loop,
                    // already consumed.
                    while (true)
                    {
                        readstr = sr.ReadLine();
                        if (readstr == null || readstr.Length < 7 || !readstr.Substring(0, 7).Equals("## para"))
                        {
                            break;
                        }
                        readstr = sr.ReadLine();
                        ParameterRecord para = new ParameterRecord(readstr);
                        regdata.Parts.Add(para.RowNumber, para);
                    }

                    // Skips the "## expr" marker line.
                    readstr = sr.ReadLine();
                    StringBuilder sb = new StringBuilder();
                    readstr = sr.ReadLine();
                    // Lines up to "## eend" or end of file are joined with "\n" and trailing
                    // whitespace is then removed, so a multi-line Expression2 written by SaveItem
                    // comes back without its final newline.
                    while (readstr != null && !(readstr.Length >= 7 && readstr.Substring(0, 7).Equals("## eend")))
                    {
                        sb.Append(readstr + "\n");
                        readstr = sr.ReadLine();
                    }
                    regdata.Expression2 = sb.ToString();
                    {
                        if (regdata.Expression2 !=null && regdata.Expression2.Length >0)
                        {
                            regdata.Expression2 = regdata.Expression2.TrimEnd();
                        }
                    }
                    // Loaded items are registered without taking focus.
                    base.RegisterItem(regdata, false);
                    if (CheckedAdd)
                    {
                        complist.Add(regdata.Name);
                    }
                }
            }
            if (CheckedAdd)
            {
                ArrayList lostdata = FunctionLibrary.FindMissingItems(complist);
                foreach (ItemData b in lostdata)
                {
                    base.RegisterItem(b, false);                    
                }
                ListView.Sort();
            }
        }
        public override bool SaveItem(Object asset, int replace, bool focus)
        {
            object target = asset;
            string regkey;
            string forcedel;
            int it;
            //新規登録で同名のアイテムがある場合は別名でコピーする
            if (replace > 1)
            {
                // For a new item (replace > 1) whose name is already listed, a copy is registered
                // under the first free name: "foo_Copy", then "foo_Copy2", "foo_Copy3" and so on.
                regkey = ((Formula)asset).Name;
                if (ListView.Items.ContainsKey(regkey))
                {
                    forcedel = regkey + "_Copy";
                    it = 2;
                    while (ListView.Items.ContainsKey(forcedel))
                    {
                        forcedel = regkey + "_Copy" + it.ToString();
                        it++;
                    }
                    // Copying leaves the caller's item unchanged; only the copy is renamed.
                    target = new ItemData((ItemData)asset);
                    ((Formula)target).Name = forcedel;
                }
            }
            // The returned key names the file, and an empty string means nothing is written.
            string registryfunc = base.RegisterItem(target, focus);

            //ファイルに保存
            if (!String.Equals(registryfunc, String.Empty))
            {
                // FileMode.Create replaces any earlier file for the same key.
                using (FileStream fs = new FileStream(AppConstants.PathSettings.EsDataFolder + "/" + Category + "/" + registryfunc + ".etd", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        ItemData pbase2 = (ItemData)target;
                        sw.WriteLine("" + pbase2.Mode);
                        sw.WriteLine("" + pbase2.Name);
                        sw.WriteLine("" + pbase2.Expression);
                        sw.WriteLine("" + pbase2.Description);
                        sw.WriteLine("" + pbase2.Level);
                        sw.WriteLine("" + pbase2.Style);
                        sw.WriteLine("" + pbase2.Variant);
                        sw.WriteLine("" + pbase2.Precision);
                        sw.WriteLine("" + pbase2.Width);
                        foreach (ParameterRecord pp2 in pbase2.Parts.Values)
                        {
                            // Written as "## param" plus the row number, which the reader's "##
                            // para" prefix test accepts.
                            sw.WriteLine("## param" + pp2.RowNumber);
                            sw.Write("" + pp2.RowNumber + ",");
                            sw.Write("" + pp2.FirstText + ",");
                            sw.Write("" + pp2.SecondText + ",");
                            sw.Write("" + pp2.ThirdText + ",");
                            sw.Write("" + pp2.StyleName + ",");
                            sw.WriteLine("" + pp2.ColorName);
                        }
                        sw.WriteLine("## pend");
                        sw.WriteLine("## expr");
                        // Expression2 is written in one call, so any line breaks in it become
                        // separate lines that the reader joins again.
                        sw.WriteLine("" + pbase2.Expression2);
                        sw.WriteLine("## eend");
                    }
                }
                // The action buttons are refreshed only when TertiaryOption is set, and only after
                // a write.
                if (ConfigLoader.TertiaryOption)
                {
                    ActionButtonHolder.Refresh();
                }
            }

            // Returns true whether or not anything was written.
            return true;
        }
        public override bool LoadItem(Object asset)
        {
            // Layout is suspended while every field is pushed into the panel and resumed at the
            // end, so the group is laid out once.
            editPanel.Group.SuspendLayout();

            ItemData resBase = (ItemData)asset;
            editPanel.FirstValue = resBase.Name;
            editPanel.KeyPrefix = resBase.Category;
            editPanel.SecondValue = resBase.Expression;
            editPanel.Description = resBase.Description;
            editPanel.SingleFlag = resBase.Level;
            editPanel.PrimaryFlags = resBase.Style;  
            editPanel.SecondaryFlags = resBase.Variant;
            // Setting Expression2 reapplies syntax highlighting in the panel's editor.
            editPanel.Expression2 = resBase.Expression2;
            editPanel.ChoiceIndex = resBase.Precision;
            editPanel.DisplayFlags = resBase.Width;
            editPanel.Rows = resBase.Parts;
            // Comment receives the serialized form of the loaded item.
            editPanel.Comment = resBase.Serialized;

            editPanel.Group.ResumeLayout();

            return true;
        }
    }
}
