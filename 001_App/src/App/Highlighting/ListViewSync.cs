/*
 * Links up to six list views so that selecting one row highlights, in every view, the rows named
 * in that row's DependencyIndex entry. AttachView stores a view in a fixed slot and hooks its
 * events. TrackItem and UntrackItem keep a shared item list and add or remove the item's
 * expressions in DependencyIndex. The selection handler reads DependencyIndex.Dependencies to
 * paint the matches. All state is static and shared by every attached view, and the _cycle flag
 * limits highlighting to one pass per user action.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using App.Controls;
using App.Items;
using DependencyTracking;

namespace App.Highlighting
{
  public static class ListViewSync
  {
    /// <summary>
    /// Has six fixed slots: AttachView's index must be 0 to 5, and the selection handler visits
    /// every slot.
    /// </summary>
    private static DragListView[] _lstLists = new DragListView[6];
    /// <summary>
    /// Set to 1 after a highlight pass and back to 0 on key up, mouse up or focus loss, so further
    /// SelectedIndexChanged events from the same action are ignored.
    /// </summary>
    private static byte _cycle = 0;
    private static bool _enabled = true;
    private static ArrayList _lstList = new ArrayList(); // ListViewItemへの参照が格納されます
    /// <summary>
    /// Maps each item name to the ListViewItem currently painted GreenYellow, so the next pass
    /// resets exactly those rows to white.
    /// </summary>
    private static Hashtable _lstUsed = new Hashtable(); // リストボックスで連動して選択されているアイテムへの参照を集約しています。


    public static void AttachView(DragListView list, int index)
    {
      _lstLists[index] = list;
      _lstLists[index].SelectedIndexChanged += new EventHandler(lst_SelectedIndexChanged);
      _lstLists[index].KeyUp += new KeyEventHandler(lst_KeyUp);
      _lstLists[index].MouseUp += new MouseEventHandler(lst_MouseUp);
      _lstLists[index].LostFocus += new EventHandler(lst_LostFocus);

      foreach (ListViewItem item in _lstLists[index].Items)
      {
        // Rows whose Tag is another ListViewItem are skipped here; only rows without such a parent
        // reference join the shared list.
        if (!(item.Tag is ListViewItem) && !_lstList.Contains(item))
        {
          _lstList.Add(item);
        }
      }
        
    }

    public static void TrackItem(ListViewItem item)
    {
      if (!_lstList.Contains(item))
      {
        _lstList.Add(item);
      }
      else
      {
        _lstList[_lstList.IndexOf(item)] = item;
      }

      // The item is tracked even when its Tag is a ListViewItem, but dependencies are recorded
      // only for tags that hold expression data. Calling TrackItem again on a tracked item records
      // its dependencies again.
      if (!(item.Tag is ListViewItem))
      {
        if (item.Tag is ItemSnapshot)
        {
          ItemSnapshot data = (ItemSnapshot)item.Tag;
          // An ItemSnapshot adds one dependency entry per expression, indexes 0 to ExpressionCount
          // - 1, all under the row's Name.
          for (int i = 0; i < data.ExpressionCount; i++)
          {
            // テーブルには拡張データへの参照を格納
            DependencyIndex.AddDependencies(item.Name, data[i]);
          }
        }
        else if (item.Tag is ItemData || item.Tag is ExtendedResultItem)
        {
          ItemData obj = (ItemData)item.Tag;
          DependencyIndex.AddDependencies(item.Name, obj.Expression2);
        }
      }
      
    }

    public static void UntrackItem(ListViewItem item)
    {
      if (_lstList.Contains(item))
      {

        // Mirrors TrackItem so the same name and expression pairs are removed; an item that was
        // never tracked is left alone.
        if (!(item.Tag is ListViewItem))
        {
          if (item.Tag is ItemSnapshot)
          {
            ItemSnapshot data = (ItemSnapshot)item.Tag;
            for (int i = 0; i < data.ExpressionCount; i++)
            {
              DependencyIndex.RemoveDependencies(item.Name, data[i]);
            }
          }
          else if (item.Tag is ItemData || item.Tag is ExtendedResultItem)
          {
            ItemData obj = (ItemData)item.Tag;
            DependencyIndex.RemoveDependencies(item.Name, obj.Expression2);
          }
        }

        _lstList.Remove(item);
      }
    }

    
    private static void lst_LostFocus(Object sender, EventArgs e)
    {
      _cycle = 0;
    }

    private static void lst_MouseUp(Object sender, MouseEventArgs e)
    {
      _cycle = 0;
    }


    private static void lst_KeyUp(Object sender, KeyEventArgs e)
    {
      _cycle = 0;
    }

    private static void lst_SelectedIndexChanged(Object sender, EventArgs e)
    {
      // Runs only for a single selection and only once per user action; a multi-selection leaves
      // the highlights as they are.
      if (_cycle < 1 && ((ListView)sender).SelectedItems.Count == 1)
      {
        Hashtable table = DependencyIndex.Dependencies;
        string sel_key = ((ListView)sender).SelectedItems[0].Name;
        if (table.Contains(sel_key))
        {
          // BeginUpdate on each view in the array suspends repainting until the matching EndUpdate
          // below.
          foreach (DragListView item in _lstLists)
          {
            item.BeginUpdate();
          }

          foreach (ListViewItem item2 in _lstList)
          {
            if (_lstUsed.ContainsKey(item2.Name))
            {
              item2.BackColor = Color.White;
              _lstUsed.Remove(item2.Name);
            }
            // table[sel_key] is a list of names, and a row is painted when its Name equals any of
            // them. For example, selecting "X" whose list holds "A" and "B" paints rows A and B.
            foreach (string key in (ArrayList)table[sel_key])
            {
              if (item2.Name.Equals(key))
              {
                item2.BackColor = Color.GreenYellow;
                _lstUsed.Add(item2.Name, item2);
                break;
              }
            }
          }

          foreach (DragListView item in _lstLists)
          {
            item.EndUpdate();
          }
        }
        else if (_lstUsed.Count > 0)
        {
          foreach (string key in _lstUsed.Keys)
          {
            ((ListViewItem)_lstUsed[key]).BackColor = Color.White;
          }

          _lstUsed.Clear();

        }
        

        
        _cycle = 1;
      }
    }
  }
}
