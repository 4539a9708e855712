/*
 * Tree view whose drag-enter handler accepts only dragged TreeNode data, and allows every drop
 * effect for it.
 */
using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Explorer風ツリービューデータ登録、削除、更新処理のインタフェース
	/// </summary>
	public class DragTreeView : DragTreeView2
	{
		// ドラッグ動作時のデータ確認
		protected override void OnDragEnter(object sender, DragEventArgs e)
		{
			// Any other payload leaves Effect as the event delivered it.
			if(e.Data.GetDataPresent( typeof( TreeNode ) ) ) e.Effect = DragDropEffects.All;
		}


        public DragTreeView():base()
        {
        }
	}
}
