/*
 * List view that intercepts WM_NOTIFY (0x4E). When a header column resize starts on a column whose
 * ColumnWidths entry is positive, it refuses the resize; every other message goes to the base
 * ListView.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace App.Controls
{
	/// <summary>
	/// Excelライクな縦横の罫線表示が可能な、リストビューコントロールクラス
	/// </summary>
	public partial class HeaderListView : ListView
	{
		#region プロパティ

		/// <summary>
		/// サブアイテムの幅を強制設定
		/// </summary>
		public int[] ColumnWidths
		{
			get { return columnWidths; }
			// Null becomes an empty array, so ProcessNotify can index without a null check; an
			// empty array locks no column.
			set { columnWidths = ( value == null ) ? new int[0] : value ; }
		}

		#endregion

		#region コード

		private int[]	columnWidths = new int[0];

		/// <summary>
		/// Sequential layout makes Marshal.PtrToStructure read the fields in declaration order from
		/// the block that LParam points to.
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		private struct HeaderNotify
		{
			public IntPtr	hWndFrom;
			public int		idFrom;
			public int		code;
			public int		item;
			public HeaderFormat	format;
			public IntPtr	data;


			public HeaderNotify(int i)
			{
				hWndFrom = data = IntPtr.Zero;
				item = code = idFrom = 0;
				format = HeaderFormat.IsString;
			}
			
		}

		private enum HeaderFormat
		{
			IsString	= 0,
			IsNumber	= 1,
			IsOwnerDraw	= 2,
		}

		#endregion

		protected override void WndProc( ref Message m )
		{
			if( m.Msg == 0x4E )
			{
				if( ProcessNotify( ref m ) ) return;	
			}
			base.WndProc (ref m);
		}

		/// <summary>
		/// ヘッダの列幅変更開始 (HDN_BEGINTRACK A/W) を、ColumnWidths で幅を固定した列では止める。
		/// </summary>
		private bool ProcessNotify( ref Message m )
		{
			HeaderNotify nm = ( HeaderNotify )Marshal.PtrToStructure( m.LParam, typeof( HeaderNotify ) );
			// Example: ColumnWidths {0, 120} locks only column 1, and an item index past the end
			// of the array is never locked.
			if( ( nm.code == -306 || nm.code == -326 ) && nm.item >= 0 && nm.item < columnWidths.Length && columnWidths[ nm.item ] > 0 )
			{
				// A non-zero result cancels the resize, and returning true keeps base.WndProc from
				// handling the message.
				m.Result = ( IntPtr )1;
				return true;
			}
			return false;
		}

        public	HeaderListView():base()
        {
        }
	}
}
