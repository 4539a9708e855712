/*
 * Extends the header list view with right-button drag support and keeps per-item state in a
 * comma-separated "<Name>.eti" file under the data folder. LoadItems must run before ItemTable is
 * used. It rebuilds the table from the file and passes any extra fields on each line to
 * DependencyIndex. Dispose writes the file again from the current Items, so whatever the list
 * holds at disposal is what the next LoadItems reads.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using App.Items;
using App.Settings;
using DependencyTracking;

namespace App.Controls
{
    /// <summary>
    /// 各項目のリストビュー
    /// ドラッグアンドドロップの機能
    /// </summary>
    public class DragListView : HeaderListView
    {
        /// <summary>
        /// Maps an item name to a three-element string array {name, checked flag, dash flag} read
        /// from the .eti file; it stays null until LoadItems runs.
        /// </summary>
        private Hashtable listItemCkechable;

        public DragListView()
            : base()
        {
            // AllowDrop must be true or DragEnter is never raised for this control.
            this.AllowDrop = true;
            this.ItemDrag += new ItemDragEventHandler(BeginItemDrag);
            this.DragEnter += new DragEventHandler(HandleDragEnter);
        }

        /// <summary>
        /// Returns the live table built by LoadItems, not a copy, and null if LoadItems has not
        /// been called.
        /// </summary>
        public Hashtable ItemTable
        {
            get{ return listItemCkechable; }
        }
        #region 可変状態の変数を初期化、保存
        /// <summary>
        /// 保存している状態をロードする
        /// フォーマットは　名前.eti のカンマ区切り
        /// </summary>
        public void LoadItems()
        {
            // The table is replaced on each call, so repeated loads never merge with earlier
            // entries.
            listItemCkechable = new Hashtable();

            if (Directory.Exists(AppConstants.PathSettings.EsDataFolder))
            {
                // A missing folder or file leaves the table empty rather than failing.
                if (File.Exists(AppConstants.PathSettings.EsDataFolder + "/" + this.Name + ".eti"))
                {
                    using (FileStream fs = new FileStream(AppConstants.PathSettings.EsDataFolder + "/" + this.Name + ".eti", FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            string str;
                            while ((str = sr.ReadLine()) != null)
                            {
                                // Worked example: the line "abc,1,0,foo,bar" yields key "abc" with
                                // {"abc","1","0"} and registers {"foo","bar"} as the dependencies
                                // of "abc".
                                string[] strs = str.Split(",".ToCharArray());

                                // Lines with fewer than three fields are skipped silently.
                                if (strs != null && strs.Length > 2)
                                {
                                    string[] flag = new string[3];
                                    flag[0] = strs[0];
                                    flag[1] = strs[1];
                                    flag[2] = strs[2];

                                    // When a name repeats, only its first line is kept, including
                                    // that line's dependencies.
                                    if (!listItemCkechable.ContainsKey(strs[0]))
                                    {
                                        listItemCkechable.Add(strs[0], flag);

                                        // Fields after the third are the names this item depends
                                        // on.
                                        if (strs.Length > 3)
                                        {
                                            string[] variable = new string[strs.Length - 3];

                                            for (int i = 0; i < variable.Length; i++)
                                            {
                                                variable[i] = strs[i + 3];
                                            }

                                            DependencyIndex.AddDependencies(strs[0], variable);
                                        }                                       
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Saving happens here, so the list state at disposal becomes the next LoadItems input;
        /// FileMode.Create truncates the previous file.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            StringBuilder str = new StringBuilder();

            if (Directory.Exists(AppConstants.PathSettings.EsDataFolder))
            {
                using (FileStream fs = new FileStream(AppConstants.PathSettings.EsDataFolder + "/" + this.Name + ".eti", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        foreach (ListViewItem item in Items)
                        {
                            // Resets the shared builder so that each item gets its own line.
                            str.Length = 0;
                            // Items whose text starts with "?" are not written, so they are absent
                            // from the next load.
                            if (item.Text.StartsWith("?"))
                            {
                                continue;
                            }

                            // Writes the three fields LoadItems requires: name, "1"/"0" for
                            // Checked, then "1"/"0" for whether Text starts with "-". For example,
                            // a checked item named "abc" with text "-abc" and no tag gives
                            // "abc,1,1".
                            str.Append(item.Name  + ",");

                            if (item.Checked)
                                str.Append("1" + ",");
                            else
                                str.Append("0" + ",");

                            if (item.Text.StartsWith("-"))
                                str.Append("1");
                            else
                                str.Append("0");

                            // A tag that is itself a ListViewItem, or a tag of any other type,
                            // adds no dependency fields.
                            if (item.Tag != null && !(item.Tag is ListViewItem))
                            {
                                if (item.Tag is ItemSnapshot)
                                {
                                    ItemSnapshot data = (ItemSnapshot)item.Tag;

                                    // Every expression in the snapshot contributes its referenced
                                    // names in expression order, so the same name may appear more
                                    // than once.
                                    for (int i = 0; i < data.ExpressionCount; i++)
                                    {
                                        string[] strings = DependencyIndex.ParseReferencedNames(data[i]);
                                        if (strings != null)
                                        {
                                            foreach (string s in strings)
                                            {
                                                string variable = (string)s;
                                                str.Append(",");
                                                str.Append(variable);
                                            }
                                        }
                                    }
                                }
                                else if (item.Tag is ItemData || item.Tag is ExtendedResultItem)
                                {
                                    // For these tags, only Expression2 is scanned for referenced
                                    // names.
                                    ItemData pass = (ItemData)item.Tag;

                                    string[] strings = DependencyIndex.ParseReferencedNames(pass.Expression2);
                                    if (strings != null)
                                    {
                                        foreach (string s in strings)
                                        {
                                            string variable = (string)s;
                                            str.Append(",");
                                            str.Append(variable);
                                        }
                                    }
                                }
                            }
                            sw.WriteLine(str.ToString());
                        }
                    }
                }
            }

            // Base disposal runs after the file is written, while Items can still be read.
            base.Dispose(disposing);
        }
        #endregion
        #region デリゲートメソッド（ドラッグ時の処理）
        /// <summary>
        /// Only right-button drags start a drag, and they offer only Move, with the dragged
        /// ListViewItem as the data.
        /// </summary>
        protected virtual void BeginItemDrag(object sender, ItemDragEventArgs e)
        {
            //マウスの右クリックでItemを引っ張ったとき
            if (e.Button == MouseButtons.Right)
            {
                ((Control)sender).DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Shows the Move effect only for ListViewItem data; any other data leaves Effect as it was
        /// on entry.
        /// </summary>
        protected virtual void HandleDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }
        #endregion
    }
}
