/*
 * Drives one item list in the editor's left-hand tab. Each parent row's Tag is the item (a
 * Formula); it may be followed by child rows for its parameters, whose Tag is the parent row.
 * RegisterItem adds or refreshes a parent row and registers the item's name for syntax
 * highlighting and completion. DeleteItem undoes both after asking the user, and ArchiveItem
 * deletes and then moves the item's .etd file to the backup folder. A bold "+" label marks a
 * collapsed row and a regular "-" label an expanded one; ToggleRow switches between them by
 * inserting or removing the child rows directly below the parent. Subclasses supply SaveItem and
 * LoadItem.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using App.Controls;
using App.Highlighting;
using App.Settings;

namespace App.Items
{
    /// <summary>
    /// エディタ画面の左側のタブの操作を定義
    /// </summary>
    public abstract partial class ItemListController
    {

        /// <summary>
        /// 抽象クラスの構築
        /// </summary>
        /// <param name="listView"></param>
        /// <param name="nameSpaceOfUnitAndControl"></param>
        /// <param name="edit"></param>
        public ItemListController( DragListView listView , String nameSpaceOfUnitAndControl , ParameterPanelBase edit )
        {
            // The list's stored items are loaded before any handler is attached, so that load
            // raises none of the handlers below.
            Category = nameSpaceOfUnitAndControl;
            ListView = listView;
            ListView.LoadItems();
            Page = edit;
            ListView = listView;
            ListView.ColumnClick       += new ColumnClickEventHandler( OnColumnClick );
            ListView.SelectedIndexChanged  += new EventHandler( OnSelectionChanged );
            ListView.PreviewKeyDown    += new PreviewKeyDownEventHandler( OnPreviewKeyDown );
            ListView.DoubleClick       += new EventHandler( OnDoubleClick );
            ListView.MouseDown         += new MouseEventHandler( OnMouseDown );
        }
        /// <summary>
        /// 
        /// </summary>
        public DragListView ListControl{
            get{
                return ListView;
            }
        }

        /// <summary>
        /// item をドラッグしてきてアイテムリストに入れた時の処理
        /// </summary>
        /// <param name="item"></param>
        public virtual bool CanAcceptDrop( object item ){
            // Refuses every drop unless a subclass overrides it.
            return false;
        }
        /// <summary>
        /// 指定したアイテムの削除
        /// </summary>
        /// <param name="item"></param>
        public virtual string DeleteItem( object item )
        {
            Formula p = ( Formula )item;
            String name = p.Name;
            if( ListView.Items.ContainsKey( name ) ){
                // The dialog defaults to No (Button2), so pressing Enter keeps the item.
                String res =  System.Windows.Forms.MessageBox.Show( name + " を削除しますか？",
                    "アイテムの削除",
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Exclamation,
                    System.Windows.Forms.MessageBoxDefaultButton.Button2).ToString();
                // Only a Yes answer deletes. sname is the name without the category and one
                // separator character; for example, category "ul" with name "ul_abc" gives "abc".
                // A name shorter than the category plus one character throws.
                if( res.Equals("Yes") ){
                    // 削除処理
                    string sname = name.Substring(p.Category.Length+1);
                    // The highlight rule follows the same choice RegisterItem makes: 4 for
                    // categories starting with "u" that are under three characters, 5 for longer
                    // ones, and 3 for the price, volume and oscillator keys. For any other
                    // category, only the full-name completion entry below is removed.
                    if( p.Category.StartsWith( "u" ) ){
                        // ユニット削除
                        if( p.Category.Length < 3 ){
                            if( StyleRegistry.SyntaxHighlighter.Rules[ 4 ].KeywordIndexes.ContainsKey( name ) )
                                StyleRegistry.SyntaxHighlighter.Rules[ 4 ].KeywordIndexes.Remove( name );
                            CompletionHost.Completion.Unregister( sname, name );
                        } else {
                            if( StyleRegistry.SyntaxHighlighter.Rules[ 5 ].KeywordIndexes.ContainsKey( name ) )
                                StyleRegistry.SyntaxHighlighter.Rules[ 5 ].KeywordIndexes.Remove( name );
                            CompletionHost.Completion.Unregister( sname, name );
                        }
                        
                    }else if( p.Category.Equals( AppConstants.ConfigKeys.PriceKey ) ){
                        // パラメータ削除
                        if( StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.ContainsKey( name ) )
                            StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.Remove( name );
                        CompletionHost.Completion.Unregister( sname, name );
                    }else if( p.Category.Equals( AppConstants.ConfigKeys.VolumeKey ) ){
                        // バリアブル削除
                        if( StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.ContainsKey( name ) )
                            StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.Remove( name );
                        CompletionHost.Completion.Unregister( sname, name );
                    }else if( p.Category.Equals( AppConstants.ConfigKeys.OscillatorKey ) ){
                        // オシレータ削除
                        if( StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.ContainsKey( name ) )
                            StyleRegistry.SyntaxHighlighter.Rules[ 3 ].KeywordIndexes.Remove( name );
                        CompletionHost.Completion.Unregister( sname, name );
                    }
                    // The full-name completion key is dropped for every category.
                    CompletionHost.Completion.Unregister( name, name );
                    // 表示削除
                    ListView.BeginUpdate();
                    int delIndex = ListView.Items.IndexOfKey( name );
                    // Child rows are the rows right after the parent whose Tag is a ListViewItem.
                    // They are removed first, so the parent's index stays valid for the final
                    // removal.
                    while( delIndex < ListView.Items.Count - 1 && ListView.Items[ delIndex + 1 ].Tag is ListViewItem ){
                        ListView.Items.RemoveAt( delIndex + 1 ); // 子アイテムの削除
                    }
                    // The row is untracked in ListViewSync before it leaves the list, pairing the
                    // TrackItem call in RegisterItem.
                    ListViewSync.UntrackItem( ListView.Items[ delIndex ] );
                    ListView.Items[ delIndex ].Remove();
                    ListView.EndUpdate();

                    // The returned name tells ArchiveItem and overriding classes that the deletion
                    // went ahead; an empty string means it did not.
                    return name;
                }
            }else {
                System.Windows.Forms.MessageBox.Show( name + " は存在しません。",
                    "アイテムの削除");
            }
            return string.Empty;
        }
        /// <summary>
        /// 行の追加または更新。"+" 印付きの行にして .eti の状態を適用し、強調表示と補完に登録する。
        /// 登録した行の名前を返す。
        /// </summary>
        public virtual string RegisterItem( object item , bool editTab ){
            Formula p = ( Formula )item;
            // Requires the name to start with the category plus one separator character, as in
            // DeleteItem.
            string sname = p.Name.Substring( p.Category.Length + 1 );
            ListViewItem l;
            ListView.BeginUpdate();
            // An existing row is reused in place: its children go and it is untracked, then
            // re-tracked below, so it ends up collapsed with the new item in its Tag.
            if( ListView.Items.ContainsKey( p.Name ) ){
                l = ListView.Items[ p.Name ];
                while( l.Index < ListView.Items.Count - 1 && ListView.Items[ l.Index + 1 ].Tag is ListViewItem )
                    ListView.Items.RemoveAt( l.Index + 1 ); // 子アイテムの削除
                ListViewSync.UntrackItem( l );
            }else{
                l = ListView.Items.Add( p.Name , "" , 0 );
                // For a new row, the check box is set from the second field of the stored table
                // entry, which is an array of strings keyed by item name; "1" means checked.
                if( ListView.ItemTable != null && ListView.ItemTable.ContainsKey( p.Name ) )
                    l.Checked = ( ( string[] )ListView.ItemTable[ p.Name ] )[ 1 ].Equals( "1" );
            }
            l.Text = "+" + sname;
            // Bold is what ToggleRow reads as collapsed, and it goes with the "+" label.
            l.Font = new Font( ListView.Font , FontStyle.Bold );
            l.Tag = item;
            ListView.EndUpdate();
            // 強調表示のグループ: ul は 4、ulc は 5、その他は 3（MainForm の登録順）
            int group = p.Category.StartsWith( "u" ) ? ( p.Category.Length < 3 ? 4 : 5 ) : 3;
            // Example: category "ul" gives 4, "ulc" gives 5, and any category not starting with
            // "u" gives 3. The step is skipped if the highlighter has no rule at that index, and
            // an existing keyword is not added twice.
            if( StyleRegistry.SyntaxHighlighter.Count > group && !StyleRegistry.SyntaxHighlighter.Rules[ group ].KeywordIndexes.ContainsKey( p.Name ) )
                StyleRegistry.SyntaxHighlighter.Rules[ group ].KeywordIndexes.Add( p.Name , 1 );
            string tip = p.Expression + System.Environment.NewLine + p.Description;
            // The completion entry is registered under both the short and the full name, with the
            // expression and description as its tip.
            CompletionHost.Completion.Register( sname , p.Name , tip );
            CompletionHost.Completion.Register( p.Name , p.Name , tip );
            ListViewSync.TrackItem( l );
            // 読込み時に展開されていた行は展開して戻す
            if( ListView.ItemTable != null && ListView.ItemTable.ContainsKey( p.Name ) && ( ( string[] )ListView.ItemTable[ p.Name ] )[ 2 ].Equals( "1" ) ){
                // The entry's third field marks a row that was expanded. The entry is removed
                // before expanding, so this restore happens only on the first registration of that
                // name.
                ListView.ItemTable.Remove( p.Name );
                ToggleRow( l );
            }
            // With editTab, the item is loaded into the editor and its row is scrolled into view.
            if( editTab ){
                LoadItem( item );
                l.EnsureVisible();
            }
            return p.Name;
        }

        /// <summary>
        /// etdファイルへ登録
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dupMode"></param>
        /// <param name="editTab"></param>
        /// <returns></returns>
        public virtual bool SaveItem( object item , int dupMode , bool editTab ){
            // The base never saves and reports false; subclasses that store items override it.
            return false;
        }

        /// <summary>
        /// 入力情報の編集エディターへの反映
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool LoadItem( object item ){
            // The base loads nothing and reports false.
            return false;
        }
        /// <summary>
        /// アイテムを削除してファイルをバックアップへ移動
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool ArchiveItem( object item ){
            String res;
            res = DeleteItem( item );
            // The file step runs only if DeleteItem removed the row, that is, only if the user
            // confirmed.
            if( !String.Equals( res , string.Empty ) ){
                // ファイル名を作成
                String filePath = AppConstants.PathSettings.EsDataFolder + "/" + Category + "/" + res + ".etd";
                String backupPath = AppConstants.PathSettings.EsDataFolder + "/backup/" + res + ".etd";
                try{
                    // An existing backup of the same name is deleted first, because File.Move
                    // fails when its destination exists.
                    if( File.Exists( backupPath ) )
                        File.Delete( backupPath );
                    File.Move( filePath , backupPath );
                }catch( Exception ){
                    // Any file error returns false, but by then the row, the highlight keyword and
                    // the completion entries have already been removed.
                    return false;
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// マウスの左ﾎﾞﾀﾝがマウスされた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDown( object sender , MouseEventArgs e ){
            // Only selections that follow a left click, or an Up/Down key in OnPreviewKeyDown,
            // load the editor; OnSelectionChanged clears the flag once it loads.
            if( e.Button == MouseButtons.Left )
                IsLeftButtonDown = true;
        }

        /// <summary>
        /// 選択項目の編集エディターへの作成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSelectionChanged( object sender , EventArgs e ){
            int selectCount = ( ( DragListView )sender ).SelectedItems.Count;
            // Multi-selections load nothing, and the flag stays set through them, since it is
            // cleared only after a load.
            if( IsLeftButtonDown && selectCount == 1 ){
                // The page's Validate runs only when this list's category is the active tab. If it
                // returns false, the selection does not load.
                if( !Category.Equals( SessionHolder.Session.GetActiveTabKey() ) || Page.Validate() ){
                    ListViewItem l = ( ( DragListView )sender ).SelectedItems[ 0 ];
                    // For a child row, the item comes from its parent row's Tag.
                    if( l.Tag is ListViewItem )
                        LoadItem( ( ( ListViewItem )l.Tag ).Tag );
                    else
                        LoadItem( l.Tag );

                    // The parent of Page.Group is the tab page, and that page's parent must be a
                    // TabControl. When the page is not focused, its tab is selected by name.
                    if( !Page.Group.Parent.Focused ){
                        ( ( TabControl )Page.Group.Parent.Parent ).SelectTab( Page.Group.Parent.Name );
                        l.Focused = true;
                    }
                    IsLeftButtonDown = false;
                }
            }
        }

        public void OnColumnClick( object sender , ColumnClickEventArgs e ){
        
            // ソート順を反転
            ListView.ListViewItemSorter = new ListViewItemComparer();

            // A new comparer is made on each click, and its Order is set from the flipped
            // SortDirection. Because the field starts at Ascending, the first click sorts
            // descending.
            if( SortDirection == SortOrder.Ascending ){
                (( ListViewItemComparer )ListView.ListViewItemSorter).Order = SortOrder.Descending;
                SortDirection = SortOrder.Descending;
            } else {
                (( ListViewItemComparer )ListView.ListViewItemSorter).Order = SortOrder.Ascending;
                SortDirection = SortOrder.Ascending;
            }

            ListView.Sort();

            // The sorter is cleared after one sort because a ListView with a sorter set re-sorts
            // as rows are added, which would reorder rows inserted later, such as child rows.
            ListView.ListViewItemSorter = null;
            ListView.Sorting = SortOrder.None;
        }

        public void OnPreviewKeyDown( object sender , PreviewKeyDownEventArgs e ){

            // アイテムを削除
            if( e.Alt ){
                if( e.KeyCode == Keys.D ){
                    if( ListView.SelectedItems.Count > 0 ){
                        ListView.BeginUpdate();
                        // The first selected index is kept so that, after the deletions, the row
                        // now at that position can be selected. The index is clamped to the new
                        // last row, and an empty list gives -1, so nothing is selected.
                        int delIndex = ListView.SelectedIndices[ 0 ];
                        foreach( object o in ListView.SelectedItems  ){
                        
                            ListViewItem l = ( ListViewItem )o;
                            // A child row's parameter number is the suffix after the last
                            // underscore; for example, "ul_abc_3" gives 3. Its StyleName becomes
                            // "None" so that ToggleRow no longer shows it, a change held only in
                            // the in-memory item until it is saved. Parent rows go through
                            // ArchiveItem, which asks for confirmation.
                            if( l.Tag is ListViewItem ){
                                // 子アイテムの削除
                                Formula p = (Formula)((ListViewItem)l.Tag).Tag;
                                String[] strlist = l.Name.Split("_".ToCharArray());
                                int id = System.Convert.ToInt32( strlist[ strlist.Length-1] );
                                ((ParameterRecord)p.Parts[id]).StyleName = "None";
                                l.Remove();
                            }
                            else{
                                // 親アイテムの削除
                                ArchiveItem( l.Tag );
                            }
                            
                        }
                        // 削除したアイテムより下にアイテムがあったら選択状態にする
                        if( delIndex > ListView.Items.Count - 1 )
                            delIndex = ListView.Items.Count - 1;
                        if( delIndex > -1 )
                            ListView.Items[ delIndex ].Selected = true;
                        
                        ListView.EndUpdate();
                    }
                }else if( e.KeyCode == Keys.Q ){
                    if( ListView.SelectedItems.Count > 0 ){
                        ListView.BeginUpdate();
                        int delIndex = ListView.SelectedIndices[ 0 ];
                        foreach( object o in ListView.SelectedItems  ){
                            ListViewItem l = ( ListViewItem )o;
                            // Alt+Q saves each selected parent in duplicate mode with editTab set.
                            // FileItemListController then gives it a "_Copy" name if the name is
                            // taken and loads it into the editor.
                            if( !( l.Tag is ListViewItem ) ){
                                // 親アイテムの登録
                                SaveItem( l.Tag , 2 , true );
                            }
                            l.Selected = false;
                        }

                        ListView.EndUpdate();
                    }
                }
            }
            // アイテムの入力情報の取得
            if( e.KeyCode == Keys.Return || ( e.Control && e.KeyCode == Keys.Tab ) ){
                ToggleGroupExpansion();
            }else if( e.KeyCode == Keys.Down || e.KeyCode == Keys.Up ){
                // Arrow keys set the flag so that the selection change they cause loads the editor
                // like a click.
                IsLeftButtonDown = true;
            }
        }


        public void OnDoubleClick( object sender , EventArgs e ){
         
            ToggleGroupExpansion();
        }


        /// <summary>
        /// アイテムvaribale表示
        /// </summary>
        protected virtual void ToggleGroupExpansion(){
            if( ListView.SelectedItems.Count > 0 ){
                ListView.BeginUpdate();
                foreach( ListViewItem l in ListView.SelectedItems ) ToggleRow( l );
                ListView.EndUpdate();
            }
        }

        /// <summary>
        /// 1行の展開／折りたたみ
        /// </summary>
        protected void ToggleRow( ListViewItem l ){
                    // Bold means collapsed, so expanding switches the label to "-" and the font to
                    // regular, then inserts the children.
                    if( l.Font.Bold ){
                        l.Text = "-"+ l.Text.Substring( 1 );
                        l.Font = new Font( l.Font, FontStyle.Regular );
                        Formula tag = ( Formula )l.Tag;
                        int addCount = 1;
                        int index = l.Index;
                        // labelName is the name without the category prefix and is used in the
                        // child labels.
                        string labelName = l.Name.Substring( tag.Category.Length + 1 );

                        // Parameter rows 2 through Precision are candidates; row 1 never gets a
                        // child. Example: with Precision 3, rows 2 and 3 are checked, and any of
                        // them whose StyleName is "None" is skipped.
                        for( int i = 1 ; i < tag.Precision ; ++i ){
                            if( !( ( ParameterRecord )tag.Parts[ i+1 ] ).StyleName.Equals( "None" ) ){
                                ListViewItem m = new ListViewItem();

                                // A child's name is the parent name plus "_" and the row number,
                                // which OnPreviewKeyDown parses back. Its Tag points at the parent
                                // row.
                                m.Name = l.Name + "_" + ( i+1 ).ToString();
                                m.Text = "   " +labelName + "_" + ( i+1 ).ToString();
                                m.Tag  = l;
                                // Any active parameter among the shown ones checks the parent row.
                                if( ( ( ParameterRecord )tag.Parts[ i +1 ] ).IsActive )
                                    l.Checked = true;
                                // addCount places each child after the ones already inserted,
                                // keeping the parameter order.
                                ListView.Items.Insert( index + addCount , m );
                                ++addCount;
                            }
                        }
                    }else{
                        // A regular-font row whose label does not start with "-" is left as it is.
                        if( l.Text.StartsWith("-") ){
                            // 子アイテムを削除
                            l.Text = "+" + l.Text.Substring( 1 );
                            l.Font = new Font( l.Font, FontStyle.Bold );
                            int delIndex = l.Index;
                            while( delIndex < ListView.Items.Count - 1 && ListView.Items[ delIndex + 1 ].Tag is ListViewItem ){
                                ListView.Items.RemoveAt( delIndex + 1 ); // 子アイテムの削除
                            }
                        }
                    }
        }

        
        /// <summary>
        /// Every handler and row operation in this class works on this list.
        /// </summary>
        protected DragListView ListView;
        // エディター
        protected ParameterPanelBase Page;
        protected int SortColumn = 0;
        // アイテムのカテゴリ(保存フォルダ名)
        protected String Category;
        // ソート順
        protected SortOrder SortDirection = SortOrder.Ascending;
        // マウスイベント
        protected bool IsLeftButtonDown = false;
    }


}
