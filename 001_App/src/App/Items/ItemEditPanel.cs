/*
 * Binds an edit group box's rich text box and six tagged check boxes to the item fields, and
 * saves, adds or archives items through an ItemListManager. Remark holds the serialized form of
 * the last loaded or saved item. Validate and the save handler compare it with a fresh ItemData
 * built from the controls to tell whether anything changed. The check boxes are exposed as
 * integers: one single flag, a three-bit mask and a two-bit mask, which ItemData stores as level,
 * style and variant.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace App.Items
{
    public class ItemEditPanel : ParameterPanelBase
    {
        /// <summary>
        /// flag1 to flag6 are the group's check boxes tagged "1" to "6"; each must be present in
        /// the group before the flag properties that read it are used.
        /// </summary>
        protected CheckBox flag1, flag2, flag3, flag4;
        protected CheckBox flag5, flag6;
        protected HighlightRichTextBox textEditor;
        /// <summary>
        /// The editor's size when the panel was built; RestoreSize returns the editor to this size.
        /// </summary>
        protected Size originalSize;

        private DragListView itemListView;
        private ItemListManager parameterCommon;

        /// <summary>
        /// Chains to the two-argument constructor first, so the list manager is created only after
        /// the controls are bound, and the manager receives this panel while loading the saved
        /// items.
        /// </summary>
        public ItemEditPanel(GroupBox groupBox, DragListView itemList, string path)
            : this(groupBox, path)
        {
            parameterCommon = new ItemListManager(itemList, path, this);
        }

        public ItemEditPanel( GroupBox groupBox, string path)
            : base(groupBox, path)
        {
            string check;

            //グループボックスのコンポネント取得とプロパティ設定
            foreach (Control c in groupBox.Controls)
            {
                if (c is HighlightRichTextBox)
                {
                    textEditor = (HighlightRichTextBox)c;
                    textEditor.Font = new Font("ＭＳ ゴシック", 11.25f);
                    textEditor.ImeMode = ImeMode.Disable;
                    textEditor.Leave += new EventHandler(ParseFlagTokens);
                    originalSize = textEditor.Size;
                }
                else if (c is CheckBox)
                {
                    // Each CheckBox's Tag is read as a string and matched against "1" to "6", so
                    // every CheckBox in the group needs a string Tag; boxes with other tags are
                    // ignored.
                    check = (string)c.Tag;

                    if (check.Equals("1"))
                    {
                        flag1= (CheckBox)c;
                    }
                    else if (check.Equals("2"))
                    {
                        flag2 = (CheckBox)c;
                    }
                    else if (check.Equals("3"))
                    {
                        flag3 = (CheckBox)c;
                    }
                    else if (check.Equals("4"))
                    {
                        flag4 = (CheckBox)c;
                    }
                    else if (check.Equals("5"))
                    {
                        flag5 = (CheckBox)c;
                    }
                    else if (check.Equals("6"))
                    {
                        flag6 = (CheckBox)c;
                    }
                }
            }

            //親クラスのTabIndexを設定
            AssignTabOrder(ChoiceList.TabIndex);
            // Records the serialized state of the freshly bound controls as the baseline that
            // Validate and OnValueChanged compare against.
            Remark = new ItemData(this).Serialized;
        }

        /// <summary>
        /// Reads flag1 as 1 or 0. The setter checks it for any positive value, so setting 5 reads
        /// back as 1, and zero or a negative value clears it.
        /// </summary>
        public int SingleFlag
        {
            get 
            {
                if (flag1.Checked)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (value > 0)
                {
                    flag1.Checked = true;
                }
                else
                {
                    flag1.Checked = false;
                }
            }
        }

        /// <summary>
        /// flag2, flag3 and flag4 contribute 1, 2 and 4, so flag2 and flag4 checked together give
        /// 5.
        /// </summary>
        public virtual int PrimaryFlags
        {
            get
            {
                int flag = 0;

                if (flag2.Checked)
                    flag += 1;
                if (flag3.Checked)
                    flag += 2;
                if (flag4.Checked)
                    flag += 4;

                return flag;
            }
            set
            {
                // Only the low three bits are used: value 6 clears flag2 and checks flag3 and
                // flag4, and value 9 acts like 1.
                int flag = value;
                if ((flag & 0x1) == 0x1)
                {
                    flag2.Checked = true;
                }
                else
                {
                    flag2.Checked = false;
                }

                if ((flag & 0x2) >> 1 == 0x1)
                {
                    flag3.Checked = true;
                }
                else
                {
                    flag3.Checked = false;
                }

                if ((flag & 0x4) >> 2 == 0x1)
                {
                    flag4.Checked = true;
                }
                else
                {
                    flag4.Checked = false;
                }
            }
        }

        /// <summary>
        /// flag5 contributes 1 and flag6 contributes 2, giving a value from 0 to 3.
        /// </summary>
        public virtual int SecondaryFlags
        {
            get
            {
                int flag = 0;

                if (flag5.Checked)
                    flag += 1;
                if (flag6.Checked)
                    flag += 2;

                return flag;
            }
            set
            {
                // Only the low two bits are used, so value 2 clears flag5 and checks flag6.
                int flag = value;
                if ((flag & 0x1) == 0x1)
                {
                    flag5.Checked = true;
                }
                else
                {
                    flag5.Checked = false;
                }

                if ((flag & 0x2) >> 1 == 0x1)
                {
                    flag6.Checked = true;
                }
                else
                {
                    flag6.Checked = false;
                }
            }
        }
 
        /// <summary>
        /// このパネルで category のアイテムを保存するリスト
        /// </summary>
        public virtual ItemListController ListFor(string category)
        {
            // Returns the same manager whatever category is passed.
            return parameterCommon;
        }

        public string Expression2
        {
            get { return textEditor.Text; }
            // Assigning reapplies highlighting with the shared rules from StyleRegistry, so loaded
            // text is coloured at once.
            set { textEditor.Text = value; textEditor.ApplyHighlighting(App.Highlighting.StyleRegistry.SyntaxHighlighter); }
        }

        #region イベントハンドラ
        //保存処理
        public override bool Validate()
        {
            // Compares the controls with Remark. On Yes, the item is saved in place (mode 1)
            // without moving focus, and Remark becomes the new baseline.
            ItemData ItemCurrent = new ItemData(this);
            string ItemReplace = ItemCurrent.Serialized;

            if (!String.Equals(Remark, ItemReplace))
            {
                if (DialogResult.Yes == MessageBox.Show("現在編集中のアイテムは変更されています。保存しますか？"
                    + Environment.NewLine
                    +"なお、ここで保存しないと編集した内容は破棄されます。", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    Remark = ItemReplace;

                    parameterCommon.SaveItem(ItemCurrent, 1, false);
                   
                    return true;
                }
                else
                {
                    // Answering No skips the save and leaves Remark as it was; like every path
                    // here, it returns true.
                    return true;
                }                
            }
            return true;
        }
        //保存ボタンが押された時の処理
        public override void OnValueChanged(Object sender, EventArgs e)
        {
            // Name, display name and description must be non-empty; unlike OnCommitted,
            // Expression2 is not checked here.
            if (FirstValue.Length == 0 || SecondValue.Length == 0 || Description.Length == 0)
            {
                MessageBox.Show("必須入力項目が入力されていません。\n[名前,表示名,説明]のどれか");
            }
            else
            {
                ItemData ItemCurrent = new ItemData(this);
                string replaceItem = ItemCurrent.Serialized;

                // Saves in place (mode 1) with focus only when the controls differ from Remark,
                // then makes their state the new baseline.
                if (!String.Equals(Remark, replaceItem))
                {
                    Remark = replaceItem;
                    parameterCommon.SaveItem(ItemCurrent, 1, true);
                }
                else
                {
                    MessageBox.Show("各項目が変更されていません");
                }
            }
        }
        //新規ボタンが押された時の処理
        public override void OnCommitted(Object sender, EventArgs e)
        {
            // Adds a new item with mode 2, which makes SaveItem register a "_Copy" name when the
            // name is already in the list; Remark is not updated here.
            if (FirstValue.Length == 0 || SecondValue.Length == 0 || Description.Length == 0 || Expression2.Length == 0)
            {
                MessageBox.Show("必須入力項目が入力されていません。\n[名前,表示名,説明]のどれか");
            }
            else
            {
                ItemData ItemCurrent = new ItemData(this);
                parameterCommon.SaveItem(ItemCurrent, 2, true);
            }
        }
        //削除ボタンが押された時の処理
        public override void OnCancelled(Object sender, EventArgs e)
        {
            ItemData ItemCurrent = new ItemData(this);
            // The index is taken before archiving, so the selection can move to whichever item
            // slides into the same position.
            int selectedItemIndex = parameterCommon.ListControl.Items.IndexOfKey(FirstValue);

            parameterCommon.ArchiveItem(ItemCurrent);

            // Clamps after archiving: with five items and the last one (index 4) removed, Count
            // becomes 4 and index 3 is selected.
            if (selectedItemIndex > parameterCommon.ListControl.Items.Count - 1)
            {
                selectedItemIndex = parameterCommon.ListControl.Items.Count - 1;
            }

            // An index of -1, from a name not in the list or from an emptied list, selects
            // nothing.
            if (selectedItemIndex > -1)
            {
                parameterCommon.ListControl.Items[selectedItemIndex].Selected = true;
            }
        }
        #endregion
        #region デリゲートメソッド
        /// <summary>
        /// Does nothing while the editor reports IsSuppressed. Otherwise highlighting is suspended
        /// around the resize and resumed afterwards.
        /// </summary>
        protected void RestoreSize(object sender, EventArgs e)
        {
            Control control = (Control)sender;

            if (((HighlightRichTextBox)control).IsSuppressed)
                return;

            ((HighlightRichTextBox)control).SuspendHighlighting();

            control.Size = originalSize;

            ((HighlightRichTextBox)control).ResumeHighlighting();
        }
        protected void ExpandHeight(object sender, EventArgs e)
        {
            Control control = (Control)sender;

            ((HighlightRichTextBox)control).SuspendHighlighting();

            // Height doubles on each call, for example from 120 to 240, and BringToFront lets the
            // editor overlap neighbouring controls.
            control.Size = new Size(control.Size.Width, control.Size.Height * 2);
            control.BringToFront();

            ((HighlightRichTextBox)control).ResumeHighlighting();
        }
        #endregion
    }
}
