/*
 * Tree view that lets the user move a node under another node by dragging it. ItemDrag starts a
 * move that carries the node, DragEnter accepts only TreeNode data, and DragDrop adds a copy under
 * the target node and removes the original.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
	public class DragTreeView2 : TreeView
	{
		public DragTreeView2()
		{
			AllowDrop = true;
			this.ItemDrag += new System.Windows.Forms.ItemDragEventHandler( this.OnItemDrag );
			this.DragEnter += new System.Windows.Forms.DragEventHandler( this.OnDragEnter );
			this.DragDrop += new System.Windows.Forms.DragEventHandler( this.OnDragDrop );
		}

		protected virtual void OnItemDrag( object sender, System.Windows.Forms.ItemDragEventArgs e )
		{
			((Control)sender).DoDragDrop( e.Item, DragDropEffects.Move );
		}

		protected virtual void OnDragEnter( object sender, System.Windows.Forms.DragEventArgs e )
		{
			// ドラッグされているデータがTreeNodeか調べる
			if ( e.Data.GetDataPresent( typeof( System.Windows.Forms.TreeNode ) ) )
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		protected virtual void OnDragDrop( object sender, System.Windows.Forms.DragEventArgs e )
		{
			// ドロップされたデータ（TreeNode）を取得
			TreeNode tn = (TreeNode)e.Data.GetData( typeof( System.Windows.Forms.TreeNode ) );

			// e.X and e.Y are screen coordinates, so they are converted to client coordinates
			// before GetNodeAt hit-tests them.
			Point p = ( (TreeView)sender ).PointToClient( new Point( e.X, e.Y ) );

			// ドロップ先のTreeNodeを取得
			TreeNode target_tn = ( (TreeView)sender ).GetNodeAt( p );

			if ( tn == target_tn )
			{
				// 同じなら何もしない
				return;
			}

			// Dropping on empty space gives no target node, so nothing moves.
			if ( target_tn == null )
			{
				return;
			}

			// Refuses to move a node into its own subtree.
			if ( IsAncestor( tn, target_tn ) )
			{
				return;
			}

			// コピーを追加する
			target_tn.Nodes.Add( (TreeNode)tn.Clone() );
			// 追加されたノードを表示する
			target_tn.Expand();
			// もとのを削除
			tn.Remove();
		}

		// ドロップ先が自分より上位にないか探す
		protected static bool IsAncestor( TreeNode from_treenode, TreeNode to_treenode )
		{
			// Walks up from the target's parent; for A > B > C, dropping A on C finds A at
			// C.Parent.Parent and returns true.
			for ( TreeNode tn = to_treenode.Parent; tn != null; tn = tn.Parent )
			{
				if ( tn == from_treenode )
				{
					return true;
				}
			}

			return false;
		}
	}
}
