/*
 * Edits an oscillator class in a group box. The constructor picks the drag list, the mode combo
 * and the tree view out of the group's controls, builds an ItemTreeManager over the tree, and
 * stores a serialized snapshot in Remark. The register, duplicate and delete handlers each build
 * an OscillatorItem from the page's current values and hand it to that tree manager. Rows in the
 * drag list can be reordered by dragging them within the list.
 */
using System;
using System.Windows.Forms;
using App.Controls;


namespace App.Items
{
    /// <summary>
    /// オシレータクラスの編集
    /// </summary>
    public partial class ClassEditor : ParameterPanelBase
    {
        private ItemTreeManager classTree_;
        private DragTreeView treeView_;
        private HeaderListView dragList_;
        private ComboBox modeSelect_;
        private OscillatorEditor oscillatorPage_;

        /// <summary>
        /// 構築
        /// </summary>
        /// <param name="group"></param>
        /// <param name="nameSpaceOfUnitAndControl"></param>
        public ClassEditor( GroupBox group , String nameSpaceOfUnitAndControl ) : base( group , nameSpaceOfUnitAndControl ){
            // If the group holds more than one control of a type, the last one found is kept. The
            // lines after the loop need a ComboBox and a DragTreeView to have been found.
            foreach( Control c in group.Controls ){
                if( c is HeaderListView ){
                    dragList_ = ( HeaderListView )c;
                    // ドラッグ&ドロップ
                    dragList_.AllowDrop = true;
                    dragList_.ItemDrag += new ItemDragEventHandler( OnItemDrag );
                    dragList_.DragEnter += new DragEventHandler( OnDragEnter );
                    dragList_.DragDrop += new DragEventHandler( OnDragDrop );
                }else if( c is ComboBox ){
                    modeSelect_ = ( ComboBox )c;
                }else if( c is DragTreeView ){
                    treeView_ = ( DragTreeView )c;
                }
            }
            modeSelect_.SelectedIndex = 0;
            classTree_ = new ItemTreeManager( treeView_ , nameSpaceOfUnitAndControl , this );
            // Remark is the baseline that OnValueChanged compares against to tell whether anything
            // has been edited.
            Remark = new Formula( this ).Serialized;
        }

        public ItemTreeManager ClassTree{
            get{
                return classTree_;
            }
        }

        public HeaderListView DragItemList{
            get{
                return dragList_;
            }
        }

        public int SelectedMode{
            get{
                return modeSelect_.SelectedIndex;
            }
            set{
                modeSelect_.SelectedIndex = value;
            }
        }

        public OscillatorEditor OscillatorPage{
            get{
                return oscillatorPage_;
            }
            set{
                oscillatorPage_ = value;
            }
        }

        #region デリゲート関数
        /// <summary>
        /// 選択アイテムのドラッグ開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnItemDrag( object sender , ItemDragEventArgs e ){
            ( ( Control )sender ).DoDragDrop( dragList_.SelectedItems , DragDropEffects.Move );
        }

        /// <summary>
        /// ドラッグされたアイテムが入ってきた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnDragEnter( object sender , DragEventArgs e ){
            // Only drags that carry a ListView's selected-item collection are accepted; any other
            // data leaves the effect at None, so the drop is refused.
            if( e.Data.GetDataPresent( typeof( ListView.SelectedListViewItemCollection ) ) ){
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// ドロップされた行を、ドロップ位置の行の前へ移す（位置が行の外なら末尾へ）
        /// </summary>
        protected virtual void OnDragDrop( object sender , DragEventArgs e ){
            ListView.SelectedListViewItemCollection dropped = ( ListView.SelectedListViewItemCollection )e.Data.GetData( typeof( ListView.SelectedListViewItemCollection ) );
            // The drop point arrives in screen coordinates and is converted to the list's client
            // area. The target is null when the point falls below the last row, and the rows then
            // go to the end.
            ListViewItem target = dragList_.GetItemAt( dragList_.PointToClient( new System.Drawing.Point( e.X , e.Y ) ).X , dragList_.PointToClient( new System.Drawing.Point( e.X , e.Y ) ).Y );
            ListViewItem[] moving = new ListViewItem[ dropped.Count ];
            dropped.CopyTo( moving , 0 );
            // Dropping the selection onto one of its own rows does nothing.
            if( target != null && Array.IndexOf( moving , target ) > -1 ) return;
            dragList_.BeginUpdate();
            foreach( ListViewItem item in moving ){
                dragList_.Items.Remove( item );
                // Each row is inserted at the target's current index, which moves down as rows go
                // in before it, so the moved rows keep their order. Example: in C,D,A,B, dropping
                // A,B on D gives C,A,D,B after the first pass and C,A,B,D after the second.
                if( target == null ) dragList_.Items.Add( item ); else dragList_.Items.Insert( target.Index , item );
            }
            dragList_.EndUpdate();
        }
        #endregion

        /// <summary>
        /// Always returns true, so a caller that checks it before leaving the page is never held
        /// back.
        /// </summary>
        public override bool Validate(){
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
                OscillatorItem item = new OscillatorItem( this );
                string serialized = item.Serialized;
                // Saving happens only when the serialized form differs from Remark. Remark is then
                // updated, so a second press without edits shows the "unchanged" message.
                if( !string.Equals( Remark , serialized ) ){
                    Remark = serialized;
                    // The mode passed to ItemTreeManager.SaveItem is the only difference from
                    // OnCommitted, which passes 2.
                    classTree_.SaveItem( item , 1 );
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
            if( FirstValue.Length == 0 || SecondValue.Length == 0 || Description.Length == 0 ){
                MessageBox.Show( "必須入力項目が入力されていません。\n[名前,表示名,説明]のどれか" );
            }else{
                // Unlike OnValueChanged, Remark is neither checked nor updated here, so the same
                // values can be committed repeatedly.
                OscillatorItem item = new OscillatorItem( this );
                classTree_.SaveItem( item , 2 );
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnCancelled( object sender , EventArgs e ){
            // Deleting needs only the name to be filled in; the other required fields are not
            // checked.
            if( FirstValue.Length == 0 ){
                MessageBox.Show( "名前がありません" );
            }else{
                OscillatorItem item = new OscillatorItem( this );
                classTree_.ArchiveItem( item );
            }
        }
    }
}
