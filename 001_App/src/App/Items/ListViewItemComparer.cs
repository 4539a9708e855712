/*
 * Orders ListView rows so that each child row, one whose Tag holds another ListViewItem, sorts
 * right beside that parent. Rows are compared by the parent's Name, or by their own Name when they
 * have no parent, and the order is reversed for descending. Ties put the parent first, then the
 * children by name length and then by name.
 */
using System.Collections;
using System.Windows.Forms;

namespace App.Items
{
  public class ListViewItemComparer : IComparer
  {
    #region private メンバー変数

    SortOrder _sortOrder;

    #endregion

    #region   コンストラクター
    public ListViewItemComparer()
    {
      _sortOrder = SortOrder.Ascending;
    }
    #endregion

    #region public プロパティ

    /// <summary>
    /// ソート順
    /// </summary>
    public SortOrder Order
    {
      get { return _sortOrder; }
      set { _sortOrder = value; }
    }

    #endregion

    #region IComparer メンバ

    public int Compare(object x, object y)
    {
      ListViewItem li = (ListViewItem)x;
      ListViewItem ri = (ListViewItem)y;
      ListViewItem l0 = li;
      ListViewItem r0 = ri;

      bool bLIsAncestor = li.Tag is ListViewItem;
      bool bRIsAncestor = ri.Tag is ListViewItem;

      if (bLIsAncestor) l0 = (ListViewItem)li.Tag;
      if (bRIsAncestor) r0 = (ListViewItem)ri.Tag;

      int ret;
      // 昇順か降順かを調べて、それに従ってx,y を比較
      if (_sortOrder == SortOrder.Ascending)
      {
        ret = string.Compare(l0.Name, r0.Name);
      }
      else
      {
        ret = string.Compare(r0.Name, l0.Name);
      }

      // Tie-breaks ignore Order. For parent "A" and a child "A-1" tagged with it, both compare as
      // "A", so the child gets 1 and follows. Children "A-10" and "A-2" are ordered by length, so
      // "A-2" comes first.
      if (ret == 0)
      {
        if (bLIsAncestor && bRIsAncestor)
        { //どちらも内包アイテムならば
          ret = li.Name.Length - ri.Name.Length;
          if (ret == 0) ret = string.Compare(li.Name, ri.Name);
        }
        else if (bLIsAncestor)
        {
          ret = 1;
        }
        else if (bRIsAncestor)
        {
          ret = -1;
        }
      }

      return ret;
    }

    #endregion
  }
}
