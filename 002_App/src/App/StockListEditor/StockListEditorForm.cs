/*
 * A fixed-size dialog for editing the watch list of stocks. It shows code, name and market in a
 * detail ListView whose items are named by code and carry their WatchItem in Tag. Every add,
 * delete, move and drag-drop changes the ListView and the static WatchList together, at the same
 * index, so the code relies on both lists keeping the same order. Loading from a file or from a
 * list of codes rebuilds the view from WatchList.Items, and saving writes WatchList to a file. OK
 * runs SheetOutput.FillRows before closing. The CSV merge calls QuoteFileHelper.MergeCsv once per
 * watch item while advancing the shared progress bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Core;
using App.Data;
using App.Grid;
using Modes;

namespace App.StockListEditor
{
    public class StockListEditorForm : Form
    {
        /// <summary>
        /// Owns the tool tip created in InitializeComponent and is released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TextBox codeTextBox;
        private Button addButton;
        /// <summary>
        /// Disposes the owned components only on an explicit dispose, not during finalization; the
        /// base class then disposes the child controls.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }
        /// <summary>
        /// Each item's Name is its code, which is what the duplicate check in AddButton_Click
        /// searches, and its Tag is the matching WatchItem.
        /// </summary>
        ListView stockListView;
        private Button openButton;

        private ColumnHeader codeColumnHeader;

        private ColumnHeader nameColumnHeader;

        private ColumnHeader marketColumnHeader;

        private Button saveButton;

        private Button upButton;

        private Button downButton;

        private Label codeLabel;

        private Button deleteButton;

        private Button okButton;

        private Label currentLabel;

        private Label countLabel;

        private Label stocksLabel;

        private Button cancelButton;

        private Button mergeCsvButton;

        private ToolTip toolTip;

        /// <summary>
        /// Builds every control and wires the button Click handlers. The list view, text box key
        /// and drag events are wired in the constructor instead. Control Name strings keep
        /// designer-style names such as "textBox1" that differ from the field names.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            this.codeTextBox = new TextBox ();
            this.addButton = new Button ();
            this.stockListView = new ListView ();
            this.codeColumnHeader = new ColumnHeader ();
            this.nameColumnHeader = new ColumnHeader ();
            this.marketColumnHeader = new ColumnHeader ();
            this.openButton = new Button ();
            this.saveButton = new Button ();
            this.upButton = new Button ();
            this.downButton = new Button ();
            this.codeLabel = new Label ();
            this.deleteButton = new Button ();
            this.okButton = new Button ();
            this.currentLabel = new Label ();
            this.countLabel = new Label ();
            this.stocksLabel = new Label ();
            this.cancelButton = new Button ();
            this.mergeCsvButton = new Button ();
            this.toolTip = new ToolTip (this.components);

            // Layout is suspended while controls are configured and resumed once at the end, so
            // positions are applied in a single pass.
            this.SuspendLayout ();
            // 
            // textBox1
            // 
            this.codeTextBox.Location = new Point (18, 21);
            this.codeTextBox.Name = "textBox1";
            this.codeTextBox.Size = new Size (115, 19);
            this.codeTextBox.TabIndex = 0;
            
            // 
            // button1
            // 
            this.addButton.Location = new Point (151, 12);
            this.addButton.Name = "button1";
            this.addButton.Size = new Size (100, 27);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "追加 (&A)";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler (this.AddButton_Click);
            // 
            // listView1
            // 
            this.stockListView.AutoArrange = false;
            // Columns are referenced later by position, so the order code, name, market must match
            // the three strings in each row array.
            this.stockListView.Columns.AddRange (new ColumnHeader[]
            {
				this.codeColumnHeader,
				this.nameColumnHeader,
				this.marketColumnHeader});
            this.stockListView.Location = new Point (18, 46);
            this.stockListView.Name = "listView1";
            this.stockListView.Size = new Size (233, 263);
            this.stockListView.TabIndex = 2;
            this.stockListView.UseCompatibleStateImageBehavior = false;
            // The Details view is required for the column headers and subitems to be visible.
            this.stockListView.View = View.Details;
            // 
            // columnHeader1
            // 
            this.codeColumnHeader.Text = "コード";
            // 
            // columnHeader2
            // 
            this.nameColumnHeader.Text = "名前";
            // 
            // columnHeader3
            // 
            this.marketColumnHeader.Text = "市場";
            // 
            // button2
            // 
            this.openButton.Location = new Point (257, 46);
            this.openButton.Name = "button2";
            this.openButton.Size = new Size (81, 27);
            // Tab order runs from the code box (0) to add, list, up, down, delete, open, save, OK,
            // cancel and merge (10).
            this.openButton.TabIndex = 6;
            this.openButton.Text = "読込み (&R)";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new EventHandler (this.OpenListFile_Click);
            // 
            // button3
            // 
            this.saveButton.Location = new Point (257, 79);
            this.saveButton.Name = "button3";
            this.saveButton.Size = new Size (81, 27);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "保存 (&S)";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler (this.SaveListFile_Click);
            // 
            // button4
            // 
            this.upButton.Location = new Point (257, 112);
            this.upButton.Name = "button4";
            this.upButton.Size = new Size (50, 42);
            this.upButton.TabIndex = 3;
            this.upButton.Text = "↑(J)";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new EventHandler (this.UpButton_Click);
            // 
            // button5
            // 
            this.downButton.Location = new Point (257, 160);
            this.downButton.Name = "button5";
            this.downButton.Size = new Size (50, 42);
            this.downButton.TabIndex = 4;
            this.downButton.Text = "↓(&N)";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new EventHandler (this.DownButton_Click);
            // 
            // label1
            // 
            this.codeLabel.AutoSize = true;
            this.codeLabel.Location = new Point (16, 6);
            this.codeLabel.Name = "label1";
            this.codeLabel.Size = new Size (32, 12);
            this.codeLabel.TabIndex = 4;
            this.codeLabel.Text = "コード";
            // 
            // button6
            // 
            this.deleteButton.Location = new Point (257, 208);
            this.deleteButton.Name = "button6";
            this.deleteButton.Size = new Size (81, 27);
            this.deleteButton.TabIndex = 5;
            this.deleteButton.Text = "削除 (&D)";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new EventHandler (this.DeleteButton_Click);
            // 
            // button7
            // 
            this.okButton.Location = new Point (170, 318);
            this.okButton.Name = "button7";
            this.okButton.Size = new Size (81, 27);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "OK (&1)";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler (this.OkButton_Click);
            // 
            // label2
            // 
            this.currentLabel.AutoSize = true;
            this.currentLabel.Location = new Point (257, 6);
            this.currentLabel.Name = "label2";
            this.currentLabel.Size = new Size (29, 12);
            this.currentLabel.TabIndex = 7;
            this.currentLabel.Text = "現在";
            // 
            // label3
            // 
            this.countLabel.AutoSize = true;
            this.countLabel.Location = new Point (292, 24);
            this.countLabel.Name = "label3";
            this.countLabel.Size = new Size (11, 12);
            this.countLabel.TabIndex = 7;
            // Starts at "0" and is rewritten from WatchList.Items.Count after every add, remove or
            // load.
            this.countLabel.Text = "0";
            // Right alignment keeps the count next to the following label as the number of digits
            // grows.
            this.countLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.stocksLabel.AutoSize = true;
            this.stocksLabel.Location = new Point (309, 24);
            this.stocksLabel.Name = "label4";
            this.stocksLabel.Size = new Size (29, 12);
            this.stocksLabel.TabIndex = 7;
            this.stocksLabel.Text = "銘柄";
            // 
            // button8
            // 
            this.cancelButton.Location = new Point (257, 318);
            this.cancelButton.Name = "button8";
            this.cancelButton.Size = new Size (81, 27);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "キャンセル (&2)";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler (this.CancelButton_Click);
            // 
            // button9
            // 
            this.mergeCsvButton.Location = new Point (18, 318);
            this.mergeCsvButton.Name = "button9";
            this.mergeCsvButton.Size = new Size (134, 27);
            this.mergeCsvButton.TabIndex = 10;
            this.mergeCsvButton.Text = "csvからデータをマージ";
            this.mergeCsvButton.UseVisualStyleBackColor = true;
            this.mergeCsvButton.Click += new EventHandler (this.MergeCsvButton_Click);
            // 
            // toolTip1
            // 
            this.toolTip.AutomaticDelay = 100;

            this.AutoScaleDimensions = new SizeF (6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size (350, 357);
            this.Controls.Add (this.mergeCsvButton);
            this.Controls.Add (this.stocksLabel);
            this.Controls.Add (this.countLabel);
            this.Controls.Add (this.currentLabel);
            this.Controls.Add (this.codeLabel);
            this.Controls.Add (this.downButton);
            this.Controls.Add (this.upButton);
            this.Controls.Add (this.saveButton);
            this.Controls.Add (this.openButton);
            this.Controls.Add (this.stockListView);
            this.Controls.Add (this.cancelButton);
            this.Controls.Add (this.okButton);
            this.Controls.Add (this.deleteButton);
            this.Controls.Add (this.addButton);
            this.Controls.Add (this.codeTextBox);
            // A fixed tool-window border stops resizing, which keeps the absolute control
            // coordinates above valid.
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "BrListEditor";
            this.Text = "EasyStock - 銘柄リストエディタ";
            // Applies the deferred layout once, now that all controls are added.
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        public StockListEditorForm ()
        {
            // Must run first, because every following line uses controls it creates.
            this.InitializeComponent ();
            this.StartPosition = FormStartPosition.CenterScreen;
            // The three widths, 60 + 110 + 60 = 230, fit inside the list view's 233-pixel width.
            this.stockListView.Columns[0].Width = 60;
            this.stockListView.Columns[1].Width = 110;
            this.stockListView.Columns[2].Width = 60;
            // Enter in the code box performs the same action as the add button.
            this.codeTextBox.KeyDown += new KeyEventHandler (this.CodeTextBox_KeyDown);
            // Without AllowDrop the DragEnter and DragDrop handlers would not be raised.
            this.stockListView.AllowDrop = true;
            this.stockListView.ItemDrag += new ItemDragEventHandler (this.StockListView_ItemDrag);
            this.stockListView.DragEnter += new DragEventHandler (this.StockListView_DragEnter);
            this.stockListView.DragDrop += new DragEventHandler (this.StockListView_DragDrop);
            this.stockListView.KeyDown += new KeyEventHandler (this.StockListView_KeyDown);

            // The hint text shown over the code box comes from AppSettings.HintMessages.
            this.toolTip.SetToolTip (this.codeTextBox, AppSettings.HintMessages.CodeInputHelp);
        }


        //DELキーで銘柄を削除
        void StockListView_KeyDown (object sender, KeyEventArgs e)
        {
            // The Delete key reuses the delete button's path, so the WatchList and the count label
            // stay in step.
            if (e.KeyCode == Keys.Delete)
            {
                DeleteButton_Click (sender, new System.EventArgs ());
            }
        }

        void CodeTextBox_KeyDown (object sender, KeyEventArgs e)
        {
            // Return only triggers an add; other keys reach the text box normally.
            if (e.KeyCode == Keys.Return)
            {
                AddButton_Click (sender, new System.EventArgs ());
            }
        }

        void AddButton_Click (object sender, System.EventArgs e)
        {
            // Surrounding spaces are dropped. Input that is empty after trimming is ignored
            // silently, and the box is left as it is.
            string strCode = this.codeTextBox.Text.Trim ();

            if (strCode.Length == 0)
            {
                return;
            }

            //同じコードが追加されていなかったら追加する
            if (this.stockListView.Items.ContainsKey (strCode) == false)
            {
                // Reached only when no list item is already named by this trimmed code; otherwise
                // the duplicate message below is shown.
                string tmp = "";
                // A null result means the lookup failed, and tmp then holds the message shown to
                // the user. The box is cleared and nothing is added.
                WatchItem mei = StockLookup.CreateItem (strCode, out tmp);
                if (mei == null)
                {
                    MessageBox.Show (tmp);
                    this.codeTextBox.Text = string.Empty;
                    return;
                }

                //アイテムを作成し、データの内容に従ってアイテムの内容をセット

                string[] ary = new string[] { mei.code, mei.name, mei.market };
                ListViewItem item = new ListViewItem (ary);
                // The item is named with the typed code, so a second entry of the same text is
                // caught by ContainsKey.
                item.Name = strCode;
                item.Tag = mei;
                //アイテムをリストビューに追加
                AddStock (item);
            }
            else
            {
                // The text box is still cleared below after this message.
                MessageBox.Show ("既に登録済みの銘柄です");
            }
            this.codeTextBox.Text = string.Empty;
        }

        void DeleteButton_Click (object sender, System.EventArgs e)
        {
            // With nothing selected, the handler does nothing.
            int iSelectedCount = this.stockListView.SelectedItems.Count;

            if (iSelectedCount > 0)
            {

                // Each selected item goes through RemoveStock, which removes it from WatchList as
                // well as from the view and refreshes the count.
                foreach (ListViewItem item in this.stockListView.SelectedItems)
                {
                    //アイテムをリストビューから削除
                    RemoveStock (item);
                }
            }
        }

        /// <summary>
        /// Moves the selected block up one row by taking the row just above it and reinserting that
        /// row just below the block. For example, with rows 0 to 4 and rows 2 and 3 selected, row 1
        /// is removed, the selection shifts to 1 and 2, and the removed row is inserted at 3. When
        /// the top row is selected, nothing moves.
        /// </summary>
        void UpButton_Click (object sender, System.EventArgs e)
        {
            int iSelectedCount = this.stockListView.SelectedItems.Count;
            if (this.stockListView.SelectedItems.Count > 0)
            {
                // Treats the first and last entries of SelectedItems as the top and bottom of the
                // block; rows in between are not checked for contiguity.
                int iSelectedTop = this.stockListView.SelectedItems[0].Index;
                if (iSelectedTop > 0)
                {
                    int iSelectedBottom = this.stockListView.SelectedItems[iSelectedCount - 1].Index;

                    //表示を更新しないようにする
                    this.stockListView.BeginUpdate ();

                    ListViewItem item = this.stockListView.Items[iSelectedTop - 1];
                    WatchItem mei = item.Tag as WatchItem;
                    //いったん削除
                    this.stockListView.Items[iSelectedTop - 1].Remove ();
                    // WatchList gets the same removal and the same insert index as the view, which
                    // keeps their orders aligned.
                    WatchList.RemoveItem (mei);
                    //選択範囲の下へ挿入する
                    this.stockListView.Items.Insert (iSelectedBottom, item);
                    WatchList.Items.Insert (iSelectedBottom, mei);


                    // Ends the BeginUpdate above, so the list repaints once after both edits.
                    this.stockListView.EndUpdate ();
                }
            }
        }

        /// <summary>
        /// Mirror of UpButton_Click. The row just below the block is removed and reinserted at the
        /// block's top index. For example, with rows 0 to 4 and rows 1 and 2 selected, row 3 moves
        /// to index 1 and the selection ends at 2 and 3. When the last row is selected, nothing
        /// moves.
        /// </summary>
        void DownButton_Click (object sender, System.EventArgs e)
        {
            int iSelectedCount = this.stockListView.SelectedItems.Count;
            if (this.stockListView.SelectedItems.Count > 0)
            {
                int iSelectedBottom = this.stockListView.SelectedItems[iSelectedCount - 1].Index;
                if (iSelectedBottom < (this.stockListView.Items.Count - 1))
                {
                    int iSelectedTop = this.stockListView.SelectedItems[0].Index;

                    //表示を更新しないようにする
                    this.stockListView.BeginUpdate ();

                    ListViewItem item = this.stockListView.Items[iSelectedBottom + 1];
                    WatchItem mei = item.Tag as WatchItem;
                    //いったん削除
                    this.stockListView.Items[iSelectedBottom + 1].Remove (); 
                    WatchList.RemoveItem (mei);
                    //選択範囲の上へ挿入する
                    this.stockListView.Items.Insert (iSelectedTop, item);
                    // Inserting at the former top index places the moved WatchItem ahead of the
                    // block in WatchList too.
                    WatchList.Items.Insert (iSelectedTop, mei);

                    this.stockListView.EndUpdate ();

                }
            }

        }

        /// <summary>
        /// Starts a move drag whose data is the dragged ListViewItem; DragDrop reads it back by
        /// that type.
        /// </summary>
        protected virtual void StockListView_ItemDrag (object sender, ItemDragEventArgs e)
        {
            ((System.Windows.Forms.Control) (sender)).DoDragDrop (e.Item, DragDropEffects.Move);
        }

        /// <summary>
        /// Only ListViewItem data gets the Move effect; any other data, such as files from outside,
        /// keeps the default effect and cannot be dropped.
        /// </summary>
        protected virtual void StockListView_DragEnter (object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent (typeof(System.Windows.Forms.ListViewItem)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Reorders by drag: the row under the drop point gives the target index, and the dragged
        /// row is then removed and reinserted there in both the view and WatchList.
        /// </summary>
        protected virtual void StockListView_DragDrop (object sender, DragEventArgs e)
        {
            //ドラッグアイテムを取得
            ListViewItem Item1 = (ListViewItem) (e.Data.GetData (typeof (ListViewItem)));
            // Data of another type yields null and the drop is ignored.
            if (Item1 != null)
            {
                //ドラッグポインタのスクリーン座標をクライアント座標に変換
                Point Point1 = ((ListView) sender).PointToClient (new Point (e.X, e.Y));
                //その位置にあるアイテムを取得
                ListViewItem Item2 = ((ListView) sender).GetItemAt (Point1.X,
                    Point1.Y);
                // Dropping onto empty space below the last row does nothing.
                if (Item2 == null)
                {
                    return;
                }

                //ドラッグアイテムを挿入するインデックスを決める
                int currentIndex = Item2.Index;

                //表示を更新しないようにする
                this.stockListView.BeginUpdate ();

                // The target index was read before the removal. Dragging row 1 onto row 3
                // therefore lands it after that row, while dragging row 3 onto row 1 lands it
                // before that row.
                WatchItem mei = Item1.Tag as WatchItem;

                //いったん削除
                this.stockListView.Items.Remove (Item1);
                WatchList.RemoveItem (mei);
                
                //ドラッグアイテムを挿入する
                this.stockListView.Items.Insert (currentIndex, Item1);
                // The same index in WatchList keeps the two orders matched after the move.
                WatchList.Items.Insert (currentIndex, mei);

                this.stockListView.EndUpdate ();
            }
        }

        /// <summary>
        /// 指定したアイテムをリストビューから削除
        /// </summary>
        public void RemoveStock (ListViewItem item)
        {
            // The Tag must hold a WatchItem, because the cast throws for any other object type.
            WatchItem mei = (WatchItem) item.Tag;
            WatchList.RemoveItem (mei);

            // The count comes from WatchList, which has already lost the item, so the label is
            // right before the view row disappears.
            this.countLabel.Text = WatchList.Items.Count.ToString ();
            //リストビューから削除
            this.stockListView.Items.Remove (item);
        }

        public void AddStock (ListViewItem item)
        {
            // The WatchItem is added to WatchList before the row is appended, and the count label
            // reflects the list after the add.
            WatchItem mei = (WatchItem) item.Tag;
            WatchList.AddItem (mei);

            this.countLabel.Text = WatchList.Items.Count.ToString ();
            //リストビューに追加
            this.stockListView.Items.Add (item);
        }

        /// <summary>
        /// Opens a list file chosen by the user, starting from the last stored path. On OK it
        /// stores the path and loads the file. Any exception from the dialog or the load clears the
        /// stored path so the next open starts fresh.
        /// </summary>
        public void OpenListFile_Click (object sender, System.EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog ();

            //存在するファイルのみ
            dialog.CheckFileExists = true;
            //初期表示ファイル設定
            if (SettingsWriter.Options.PathBrList.Length != 0)
            {
                dialog.FileName = SettingsWriter.Options.PathBrList;
            }
            dialog.CheckPathExists = true;

            dialog.Title = "銘柄リストファイルを開く";

            dialog.Filter = "銘柄リストファイル(*.elf)|*.elf";

            try
            {
                if (dialog.ShowDialog () == DialogResult.OK)
                {
                    // The path is stored before loading, so it is kept even when LoadFromFile
                    // reports failure.
                    SettingsWriter.Options.PathBrList = dialog.FileName;
                    LoadListFromPath (dialog.FileName);
                }
            }
            catch
            {
                SettingsWriter.Options.PathBrList = "";
            }
        }

        /// <summary>
        /// When WatchList.LoadFromFile returns false, the view is left untouched. Otherwise every
        /// row is rebuilt from WatchList.Items with the same Name and Tag convention used for
        /// hand-added items.
        /// </summary>
        public void LoadListFromPath (string filename)
        {
            if (WatchList.LoadFromFile (filename))
            {
                this.stockListView.BeginUpdate ();
                this.stockListView.Items.Clear ();
                // One array is refilled for each row instead of being allocated per item.
                string[] dim = new string[3];

                ListViewItem item;
                foreach (WatchItem mei in WatchList.Items)
                {
                    dim[0] = mei.code;
                    dim[1] = mei.name;
                    dim[2] = mei.market;
                    item = new ListViewItem (dim);
                    // Keyed by code, as items added by hand are.
                    item.Name = mei.code;
                    item.Tag = mei;
                    this.stockListView.Items.Add (item);
                }

                this.countLabel.Text = WatchList.Items.Count.ToString ();
                this.stockListView.EndUpdate ();
            }
        }

        /// <summary>
        /// Same rebuild as LoadListFromPath, but WatchList is filled from integer codes through
        /// LoadFromCodes. False leaves the view unchanged.
        /// </summary>
        public void LoadListFromCodes (List<int> codes)
        {
            if (WatchList.LoadFromCodes (codes))
            {
                this.stockListView.BeginUpdate ();
                this.stockListView.Items.Clear ();
                string[] dim = new string[3];

                ListViewItem item;
                foreach (WatchItem mei in WatchList.Items)
                {
                    dim[0] = mei.code;
                    dim[1] = mei.name;
                    dim[2] = mei.market;
                    item = new ListViewItem (dim);
                    item.Name = mei.code;
                    item.Tag = mei;
                    this.stockListView.Items.Add (item);
                }

                this.countLabel.Text = WatchList.Items.Count.ToString ();
                this.stockListView.EndUpdate ();
            }
        }

        public void SaveListFile_Click (object sender, System.EventArgs e)
        {
            // Emptiness is judged by the view's item count; an empty list shows a message and no
            // dialog.
            if (stockListView.Items.Count == 0)
            {
                MessageBox.Show ("リストビューにアイテムがありません");
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog ();

            dialog.CheckPathExists = true;

            //ファイルが存在しない場合でも新規作成の確認はしない
            dialog.CreatePrompt = false;

            //ユーザーが拡張子を省略したときは、拡張子を付ける
            dialog.AddExtension = true;

            dialog.Filter = "銘柄リストファイル(*.elf)|*.elf";
            //ユーザーが存在するファイル名を指定したとき
            //上書き確認メッセージが表示される
            dialog.OverwritePrompt = true;

            //フォルダ設定を復元する
            dialog.RestoreDirectory = true;

            //タイトルを設定する
            dialog.Title = "銘柄リストファイルの保存";


            // Suggests a default file name for each save; the last load path is not reused here.
            dialog.FileName = "新規銘柄リスト.elf";

            if (dialog.ShowDialog () == DialogResult.OK)
            {
                // WatchList is written only on OK, and it is written as it stands, which matches
                // the view because every edit updates both.
                WatchList.SaveToFile (dialog.FileName);
            }
        }

        /// <summary>
        /// Sets the OK result first, then runs SheetOutput.FillRows so output is filled from the
        /// edited list before the form closes.
        /// </summary>
        void OkButton_Click (object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            SheetOutput.FillRows ();
            this.Close ();
        }

        void CancelButton_Click (object sender, System.EventArgs e)
        {
            // Closes without setting DialogResult and without calling SheetOutput.FillRows, but
            // edits already made to WatchList are not undone.
            this.Close ();
        }

        /// <summary>
        /// Lets the user pick a folder, starting from the stored CSV folder. On OK it stores that
        /// folder and merges CSV data for each watch item in turn. The progress bar's maximum is
        /// set to the item count, it advances once per item, and it is reset to 0 at the end. Any
        /// exception clears the stored folder and leaves the bar where it stopped.
        /// </summary>
        void MergeCsvButton_Click (object sender, System.EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog ();
            dialog.ShowNewFolderButton = false;
            //初期フォルダ設定
            if (SettingsWriter.Options.DirCsv.Length != 0)
            {
                dialog.SelectedPath = SettingsWriter.Options.DirCsv;
            }

            //説明文を設定
            dialog.Description = AppSettings.DialogCaptions.SelectMergeFolder;

            //フォルダ選択ダイアログを表示
            try
            {
                if (dialog.ShowDialog () == DialogResult.OK)
                {
                    string strBasePath = dialog.SelectedPath;
                    SettingsWriter.Options.DirCsv = dialog.SelectedPath;
                    StatusProgress.ProgressBar.Value = 0;
                    StatusProgress.ProgressBar.Maximum = WatchList.Items.Count;
                    foreach (WatchItem mei in WatchList.Items)
                    {
                        // Each merge receives the chosen folder plus the item's order and source
                        // values.
                        QuoteFileHelper.MergeCsv (strBasePath, mei.order, mei.source);
                        StatusProgress.ProgressBar.Value += 1;
                    }
                     
                    StatusProgress.ProgressBar.Value = 0;
                }
            }
            catch
            {
                SettingsWriter.Options.DirCsv = "";
            }
        }
    }
}
