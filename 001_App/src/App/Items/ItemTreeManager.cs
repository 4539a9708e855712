/*
 * Maintains the class tree for one item type. The constructor loads every .etd file in
 * EsData/<type> as a top-level OscillatorItem node, placed after a "----" placeholder node;
 * oscillators (ExtendedResultItem) hang under their class node as children. AddNode and SaveItem
 * add or replace class nodes and write their files. DeleteItem and ArchiveItem remove a childless
 * class node and move its file to the backup folder. RegisterItem and RemoveNode attach and detach
 * oscillators. Selecting a node pushes its fields into the owning ClassEditor and lists its
 * oscillators in DragItemList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using App.Controls;
using App.Highlighting;
using App.Settings;

namespace App.Items
{
    public class ItemTreeManager
    {
        private ClassEditor mainForm;
        private DragTreeView trvExpressions;
        private string expressionsType;
        /// <summary>
        /// Key and text of the placeholder node that collects oscillators with no class; its length
        /// of 4 is what OnTreeAfterSelect tests against.
        /// </summary>
        private string dir_delimiter = "----";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_treeView">ツリービュー</param>
        /// <param name="_type">種別</param>
        /// <param name="_parent">親画面</param>
        public ItemTreeManager(DragTreeView _treeView, string _type, ClassEditor _parent)
        {
            this.mainForm = _parent;

            // 初期化
            this.trvExpressions  = _treeView;
            this.expressionsType = _type;
            trvExpressions.AfterSelect += new TreeViewEventHandler(this.OnTreeAfterSelect);

            {
                string type = expressionsType;
                string targetDir = AppConstants.PathSettings.EsDataFolder + "/" + type;

                // GetFiles throws if the type folder is missing; sorting only fixes the load
                // order, because AddNode re-sorts the tree anyway.
                string[] files = Directory.GetFiles(targetDir, "*.etd");
                Array.Sort(files);

                // The placeholder goes in first, with an empty expression and description and the
                // open-close key as its category.
                OscillatorItem expression = new OscillatorItem();
                expression.Name = dir_delimiter;
                expression.Category = AppConstants.ConfigKeys.OpenCloseKey;
                expression.Period = 0;
                expression.Expression = "";
                expression.Description = "";

                AddNode(expression, false);

                foreach (var f in files)
                {
                    using (var fs     = new FileStream(f, FileMode.Open, FileAccess.Read))    // <- ファイルを開く
                    using (var reader = new StreamReader(fs))                                 // <- ファイルを読み込む為のリーダを開く
                    {
                        OscillatorItem member = new OscillatorItem();
                        // Reads the five header lines in the order SaveItem writes them: mode,
                        // name, expression, description and period.
                        member.Mode = Convert.ToInt32(reader.ReadLine());
                        member.Name = reader.ReadLine();
                        // The category is the part of the name before the first underscore, e.g.
                        // "abc_def" gives "abc".
                        member.Category = member.Name.Split("_".ToCharArray())[0];
                        member.Expression = reader.ReadLine();
                        member.Description = reader.ReadLine();
                        member.Period = Convert.ToInt32(reader.ReadLine());

                        // With _add false, the node is added without a prompt and without the
                        // duplicate check.
                        AddNode(member, false);
                    }
                }
            }
        }

        public DragTreeView Tree
        {
            get { return trvExpressions; }
        }

        /// <summary>
        /// TreeNodeを追加する
        /// </summary>
        /// <param name="_obj"></param>
        /// <param name="_add"></param>
        /// <returns>実際に追加されたときのTreeNodeのName</returns>
        public virtual string AddNode(object _obj, bool _add)
        {
            Formula targetObj = (Formula)_obj;
            string expKey = targetObj.Name;
            // リストに対象が存在しているかのチェック
            string expName;
            // The display text drops the category and the character after it, e.g. name "abc_def"
            // with category "abc" shows "def"; the name must be at least one character longer than
            // its category, or Substring throws.
            if (expKey.Equals(dir_delimiter))
            {
                expName = dir_delimiter;
            }
            else
            {
                expName = expKey.Substring(targetObj.Category.Length + 1);
            }
            

            // An existing key with _add set gets no prompt: a node tagged OscillatorItem takes the
            // new object as its tag and keeps its text, and any other node makes the method return
            // an empty string.
            if (_add && trvExpressions.Nodes.ContainsKey(expKey))
            {
                // 新規の時は名前などが重複していたらダメ
                object obj = ((TreeNode)trvExpressions.Nodes[trvExpressions.Nodes.IndexOfKey(expKey)]).Tag;
                if (obj is OscillatorItem)
                {
                    ((TreeNode)trvExpressions.Nodes[trvExpressions.Nodes.IndexOfKey(expKey)]).Tag = _obj;
                    return ((OscillatorItem)_obj).Name;
                }
                return String.Empty;
            }
            else
            {
                // 存在している場合（表示を更新するかと聞かれたとき）
                bool confirm = !_add;
                bool createFlag = false;
                if (_add)
                {
                    if (MessageBox.Show(expKey  + " を新規に追加しますか？", "アイテムの新規追加", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        confirm = true;
                        createFlag = true;
                    }
                }

                if (confirm)
                {
                    // 更新処理
                    this.trvExpressions.BeginUpdate();
                    TreeNode tn = new TreeNode();

                    tn.Name = expKey;
                    tn.Text = expName;
                    tn.Tag = _obj;
                    tn.BackColor = System.Drawing.Color.LightBlue;
                    // New nodes are light blue, the color RemoveNode restores when a class loses
                    // its last oscillator, and the tree is re-sorted after every add.
                    trvExpressions.Nodes.Add(tn);
                    trvExpressions.Sort();
                    this.trvExpressions.EndUpdate();
                    return expKey;
                }
                else
                {
                    return String.Empty;
                }
            }
        }


        /// <summary>
        /// オシレータを所属クラスのノードの下に登録（クラスが無ければ "----" の下）。
        /// </summary>
        public virtual string RegisterItem(object _obj, bool _add)
        {
            ExtendedResultItem item = (ExtendedResultItem)_obj;
            // A group that is null, empty or not a top-level key falls back to the "----" node
            // created by the constructor.
            string group = trvExpressions.Nodes.ContainsKey(item.GroupName ?? "") ? item.GroupName : dir_delimiter;
            TreeNode parent = trvExpressions.Nodes[group];
            // An oscillator already under that class is reused, so registering the same name twice
            // only replaces its tag.
            TreeNode tn = parent.Nodes.ContainsKey(item.Name) ? parent.Nodes[item.Name] : parent.Nodes.Add(item.Name, item.Name);
            tn.Tag = item;
            // Pink marks a class that holds oscillators.
            parent.BackColor = System.Drawing.Color.LightPink;
            return item.Name;
        }

        public virtual bool CanEdit(object _obj)
        {
            return false;
        }
        

        public virtual string DeleteItem(object _obj)
        {
            Formula targetObj = (Formula)_obj;
            string expKey = targetObj.Name;

            // 対象が子供を持っているか否かをチェック
            if (trvExpressions.Nodes.ContainsKey(expKey))
            {
                TreeNode tn = trvExpressions.Nodes[trvExpressions.Nodes.IndexOfKey(expKey)];
                // Only a class node with no oscillator children can be deleted, and only after the
                // user confirms; the returned key tells ArchiveItem which file to move.
                if (tn.Tag is OscillatorItem && (tn.Nodes == null || tn.Nodes.Count == 0))
                {
                    if (MessageBox.Show(expKey + " を削除しますか？", "アイテムの削除", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        tn.Remove();
                        return expKey;
                    }
                }
                MessageBox.Show(expKey + " は削除できません。所属済オシレータが存在する可能性があります。");

            }

            return String.Empty;
        }
        public virtual string RemoveNode(object _obj)
        {
            ExtendedResultItem targetObj = (ExtendedResultItem)_obj;
            string expKey = targetObj.Name;
            string expName = targetObj.GroupName;
            // If the group node exists, the oscillator is removed from under it; otherwise a
            // top-level node with the oscillator's name is removed. The result is always null.
            if (trvExpressions.Nodes.ContainsKey(expName))
            {
                TreeNode tn = trvExpressions.Nodes[expName];
                if (tn.Nodes.ContainsKey(expKey))
                {
                    tn.Nodes[expKey].Remove();

                    if (tn.Nodes.Count == 0)
                    {
                        tn.BackColor = System.Drawing.Color.LightBlue;
                    }
                }
            }
            else
            {
                if (trvExpressions.Nodes.ContainsKey(expKey))
                {
                    trvExpressions.Nodes[expKey].Remove();
                }
            }
            trvExpressions.Sort();
            return null;

        }


        public bool SaveItem(object _obj, int mode)
        {
            object targetObj = _obj;
            string expKey;
            string expName;
            int i;
            // Mode above 1 saves under a new copy name when the name is taken: "abc_x" becomes
            // "abc_x_Copy", then "abc_x_Copy2", "abc_x_Copy3" and so on, and the copy keeps every
            // other field.
            if (mode > 1)
            {
                expName = ((Formula)_obj).Name;
                if (trvExpressions.Nodes.ContainsKey(expName))
                {
                    expKey = expName + "_Copy";
                    i = 2;
                    while (trvExpressions.Nodes.ContainsKey(expKey))
                    {
                        expKey = expName + "_Copy" + i.ToString();
                        i++;
                    }
                    targetObj = new OscillatorItem((OscillatorItem)_obj);
                    ((OscillatorItem)targetObj).Name = expKey;
                }
            }

            // Treeへ登録する
            string key = AddNode(targetObj, true);
            // An empty key means the user declined, or the key exists on a node not tagged
            // OscillatorItem; in either case no file is written.
            if (!System.String.Equals(key, String.Empty))
            {
                
                // The file is overwritten in place, and the class is added to the editor's
                // oscillator page before its five lines are written.
                using (System.IO.FileStream fs     = new System.IO.FileStream(AppConstants.PathSettings.EsDataFolder + "/" + expressionsType + "/" + key + ".etd", System.IO.FileMode.Create, System.IO.FileAccess.Write))	// <- ファイルを開く
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fs))              // <- ファイルに書き込む為のライターを開く
                {
                    OscillatorItem expression = (OscillatorItem)targetObj;
                    mainForm.OscillatorPage.AddClass(expression.Name);

                    writer.WriteLine(expression.Mode.ToString());
                    writer.WriteLine(expression.Name);
                    writer.WriteLine(expression.Expression);
                    writer.WriteLine(expression.Description);
                    writer.WriteLine(expression.Period);
                }

                if (ConfigLoader.TertiaryOption) ActionButtonHolder.SaveEt3Book();
            }

        
            // Returns true whether or not anything was saved.
            return true;
        }

        /// <summary>
        /// TreeView を確定する
        /// </summary>
        /// <param name="_obj"></param>
        /// <returns></returns>
        public bool ShowItemDetails(object _obj)
        {
            OscillatorItem exp = (OscillatorItem)_obj;
            mainForm.FirstValue = exp.Name;
            mainForm.KeyPrefix = exp.Category;
            mainForm.SecondValue = exp.Expression;
            ((ParameterPanelBase)mainForm).Description = exp.Description;
            mainForm.SelectedMode = exp.Period;
            ((ParameterPanelBase)mainForm).Comment = exp.Serialized;

            return true;
        }
        /// <summary>
        /// TreeViewから選択されたアイテムを削除する。
        /// 削除に成功した場合：true、失敗した場合：false
        /// </summary>
        /// <returns></returns>
        public virtual bool ArchiveItem(object _obj)
        {
            string targetKey = "";

            // The node is already gone from the tree before the file moves, so a failed move
            // returns false with the node still removed.
            targetKey = DeleteItem(_obj);
            if (!System.String.Equals(targetKey, String.Empty))
            {
                string from = AppConstants.PathSettings.EsDataFolder + "/" + expressionsType + "/" + targetKey + ".etd";
                string back = AppConstants.PathSettings.EsDataFolder + "/backup/" + targetKey + ".etd";
                try
                {
                    //バックアップ領域に既に同名のファイルがある時は、先に削除しておく
                    if (System.IO.File.Exists(back))
                    {
                        System.IO.File.Delete(back);
                    }

                    // File.Move throws when the source is missing or the target exists; any
                    // failure in the delete or the move returns false.
                    System.IO.File.Move( from , back);
                }
                catch (Exception)
                {
                    return false;
                }


                return true;
            }
            return false;

        }
      
        public void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeView nd = (TreeView)sender;
            TreeNode node = nd.SelectedNode;
            if (node != null)
            {
                if (node.Tag is OscillatorItem)
                {
                    // Names of four characters or fewer, "----" included, show a placeholder entry
                    // in the editor instead of the node's own fields.
                    if (((OscillatorItem)node.Tag).Name.Length > 4)
                        ShowItemDetails(node.Tag);
                    else
                    {
                        OscillatorItem dummy = new OscillatorItem();
                        dummy.Name = "";
                        dummy.Expression = "所属無";
                        dummy.Description = "ここに所属するオシレータは表示できません。";
                        ShowItemDetails(dummy);

                    }

                    if (node.Nodes != null)
                    {
                        mainForm.DragItemList.BeginUpdate();
                        mainForm.DragItemList.Items.Clear();
                        // Only children tagged ExtendedResultItem are listed; each row holds name,
                        // expression and description and is tagged with its tree node.
                        foreach (TreeNode tnn in node.Nodes)
                        {
                            if (tnn.Tag is ExtendedResultItem)
                            {
                                ExtendedResultItem oscillator = (ExtendedResultItem)tnn.Tag;
                                ListViewItem item = new ListViewItem();
                                item.Name = oscillator.Name;
                                item.Text = oscillator.Name;
                                item.SubItems.Add(oscillator.Expression);
                                item.SubItems.Add(oscillator.Description);

                                item.Tag = tnn;
                                mainForm.DragItemList.Items.Add(item);
                            }
                        }
                        mainForm.DragItemList.EndUpdate();
                    }
                }
            }
        }
    }
}
