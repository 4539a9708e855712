/*
 * Edits items that may belong to an oscillator class. The constructor creates the
 * FileItemListController that loads and lists the items, takes the expression and description
 * boxes and the class combo from the group, and fills the combo from the class tree's top-level
 * oscillator nodes. Save, duplicate and delete requests build an ExtendedResultItem from the
 * page's values and pass it to that controller. Remark holds a serialized baseline, set at
 * construction and on each save through this page, which Validate and OnValueChanged compare
 * against to detect edits.
 */
using System;
using System.Windows.Forms;
using App.Controls;

namespace App.Items
{
    /// <summary>
    /// オシレータ所属アイテムの入力欄を操作するクラス
    /// </summary>
    public class OscillatorEditor : ItemEditPanel
    {
        private ClassEditor classEditor_;
        private ComboBox classSelect_;
        private TextBox expressionText_;
        private TextBox descriptionText_;
        private FileItemListController itemList_;

        public OscillatorEditor( GroupBox group , DragListView listView , String nameSpaceOfUnitAndControl , ClassEditor classEditor ) :
                base( group , nameSpaceOfUnitAndControl ){
            classEditor_ = classEditor;
            // The controller is built before the controls are found. Its loading registers items
            // with editTab false, so no editor field is touched yet, while the class tree it fills
            // is read further down.
            itemList_ = new FileItemListController( listView , nameSpaceOfUnitAndControl , this , classEditor );
            foreach( Control c in group.Controls ){
                if( c is TextBox ){
                    // Every TextBox in the group needs a string Tag. "4" marks the expression box
                    // and "5" the description box, and both are made read-only.
                    string tag = ( string )c.Tag;
                    if( tag.Equals( "4" ) ){ // 式
                        expressionText_ = ( TextBox )c;
                        expressionText_.ReadOnly = true;
                    }else if( tag.Equals( "5" ) ){ // 説明
                        descriptionText_ = ( TextBox )c;
                        descriptionText_.ReadOnly = true;
                    }
                }else if( c is ComboBox ){
                    classSelect_ = ( ComboBox )c;
                    classSelect_.SelectedIndexChanged += new EventHandler( OnClassSelectionChanged );
                }
            }
            // クラスツリーにあるオシレータクラスをリストアップ
            foreach( TreeNode node in classEditor.ClassTree.Tree.Nodes ){
                // Only root nodes whose Tag is an OscillatorItem are listed.
                if( node.Tag is OscillatorItem ){
                    classSelect_.Items.Add( ( ( OscillatorItem )node.Tag ).Name );
                }
            }
            // Sorted is set after adding, so the combo shows the names in alphabetical order.
            classSelect_.Sorted = true;
            Remark = new ExtendedResultItem( this ).Serialized;
        }

        public override ItemListController ListFor( string category ){
            return itemList_;
        }

        /// <summary>
        /// 選択中のクラス名
        /// </summary>
        public string SelectedClass{
            get{
                return ( string )classSelect_.SelectedItem;
            }
            set{
                // FindStringExact matches the whole text while ignoring case. An unknown name
                // falls back to index 0, which needs the combo to hold at least one entry.
                if( classSelect_.FindStringExact( value ) > -1 ){
                    classSelect_.SelectedIndex = classSelect_.FindStringExact( value );
                }else{
                    classSelect_.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// クラスの追加
        /// </summary>
        /// <param name="className"></param>
        public void AddClass( string className ){
            // Names already present are skipped, so the combo holds each class only once.
            if( classSelect_.Items.Contains( className ) ) return;
            classSelect_.Items.Add( className );
            classSelect_.Sorted = true;
        }

        #region デリゲート関数
        /// <summary>
        /// クラス選択が変更された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnClassSelectionChanged( object sender , EventArgs e ){
            string selected = ( string )classSelect_.SelectedItem;
            // "----" is the entry for no class. It shows a fixed note in place of a class's
            // expression and description.
            if( !selected.Equals( "----" ) ){
                int index = classEditor_.ClassTree.Tree.Nodes.IndexOfKey( selected );
                // A name missing from the tree leaves both boxes showing their previous text.
                if( index > -1 ){
                    TreeNode node = classEditor_.ClassTree.Tree.Nodes[ index ];
                    OscillatorItem oscillator = ( OscillatorItem )node.Tag;
                    expressionText_.Text = oscillator.Expression;
                    descriptionText_.Text = oscillator.Description;
                }
            }else{
                expressionText_.Text = "所属無し";
                descriptionText_.Text = "オシレータクラスに所属していません。";
            }
        }

        protected void OnPageActivated( object sender , EventArgs e ){
        }

        protected void OnPageDeactivated( object sender , EventArgs e ){
        }
        #endregion

        #region 操作関数
        /// <summary>
        /// 編集中のアイテムが変更されていれば保存を確認
        /// </summary>
        /// <returns></returns>
        public override bool Validate(){
            ExtendedResultItem item = new ExtendedResultItem( this );
            string serialized = item.Serialized;
            // Answering Yes saves under the current name and updates Remark; answering No keeps
            // Remark and discards the edits. Either way, true is returned, so the caller goes on.
            if( !string.Equals( Remark , serialized ) ){
                if( DialogResult.Yes == MessageBox.Show( "現在編集中のアイテムは変更されています。保存しますか？" + Environment.NewLine + "なお、ここで保存しないと編集した内容は破棄されます。" ,
                    "確認" ,
                    MessageBoxButtons.YesNo ,
                    MessageBoxIcon.Question ,
                    MessageBoxDefaultButton.Button1 ) ){
                    Remark = serialized;
                    // editTab is false, so the save does not reload this item into the editor.
                    itemList_.SaveItem( item , 1 , false );
                }
            }
            return true;
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnValueChanged( object sender , EventArgs e ){
            if( FirstValue.Length == 0 || SecondValue.Length == 0 || Description.Length == 0 ){
                MessageBox.Show( "必須入力項目が入力されていません。\n[名前,表示名,説明]のどれか" );
            }else{
                ExtendedResultItem item = new ExtendedResultItem( this );
                string serialized = item.Serialized;
                // Nothing is saved when the values match Remark, so an unchanged .etd file is not
                // rewritten.
                if( !string.Equals( Remark , serialized ) ){
                    Remark = serialized;
                    itemList_.SaveItem( item , 1 , true );
                }else{
                    MessageBox.Show( "各項目が変更されていません" );
                }
            }
        }

        /// <summary>
        /// 複製して登録
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnCommitted( object sender , EventArgs e ){
            // Duplicating also requires Expression2, unlike a plain save. Mode 2 gives the copy a
            // new name when an item with this name exists, and Remark is left unchanged.
            if( FirstValue.Length == 0 || SecondValue.Length == 0 || Description.Length == 0 || Expression2.Length == 0 ){
                MessageBox.Show( "必須入力項目が入力されていません。\n[名前,表示名,説明]のどれか" );
            }else{
                ExtendedResultItem item = new ExtendedResultItem( this );
                itemList_.SaveItem( item , 2 , true );
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnCancelled( object sender , EventArgs e ){
            ExtendedResultItem item = new ExtendedResultItem( this );
            // The row's index is read before archiving, because the row is gone afterwards; it is
            // -1 if no row has this name.
            int index = itemList_.ListControl.Items.IndexOfKey( FirstValue );
            itemList_.ArchiveItem( item );
            // 削除したアイテムより下にアイテムがあったら選択状態にする
            if( index > itemList_.ListControl.Items.Count - 1 )
                index = itemList_.ListControl.Items.Count - 1;
            // Example: deleting the last of five rows, at index 4, leaves four rows, so index 3 is
            // selected. Deleting the only row leaves -1, and nothing is selected.
            if( index > -1 )
                itemList_.ListControl.Items[ index ].Selected = true;
        }
        #endregion
    }
}
