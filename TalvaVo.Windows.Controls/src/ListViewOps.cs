/*
 * Wraps one ListView and offers bulk check, select and remove operations, stepping to the next or
 * previous item, and a cached count of checked items. Most operations run inside
 * BeginUpdate/EndUpdate within try/finally, so the list redraws once. The ListView's CheckedItems
 * and CheckedIndices are used only when CheckBoxes is on; otherwise each item's Checked flag is
 * scanned. The ItemCheck handler marks the cached count stale, and reading CheckedItemsCount
 * recomputes it under a lock.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace TalvaVo.Windows.Controls
{
	public class ListViewOps
	{
		private int checkedItemsCountVar;
		private ListView lvwVar;
		/// <summary>
		/// Set only by the ItemCheck handler; adding or removing items does not set it, so call
		/// RecalculateCheckedItemsCount after those.
		/// </summary>
		private bool calculateRequiredVar;

		public int CheckedItemsCount 
    { 
      get
      {
        // The lock makes the check and the recount a single step against
        // RecalculateCheckedItemsCount, which takes the same lock; the recount runs only if a
        // check state changed since the last count.
        lock(this)
        {
          if(calculateRequiredVar)
          {
            CalculateCheckedItemsCount();
            calculateRequiredVar = false;
          }
          return checkedItemsCountVar; 
        }
      }
    }
    
    public int SelectedItemsCount 
    { 
      get
      {
        return lvwVar.SelectedItems.Count;
      } 
    }
    
		public ListViewOps(ListView lvw)
		{
			lvwVar = lvw;
			// Counts once at construction, then starts listening for check changes.
			CalculateCheckedItemsCount();
      calculateRequiredVar = false;
			lvwVar.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvwVar_ItemCheck);
		}

    public void CheckAll()
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      lvwVar.BeginUpdate();
      try
      {
        CheckListViewItemList(lvwItemColl, true);
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }

    public void CheckAll(bool checkedVal)
    {
      if(checkedVal)
        CheckAll();
      else
        UncheckAll();
    }

    public void CheckSelected()
    {
      CheckSelected(true);
    }
    
    public void CheckSelected(bool checkedVal)
    {
      ListView.SelectedListViewItemCollection lvwItemColl = lvwVar.SelectedItems;
      lvwVar.BeginUpdate();
      try
      {
        CheckListViewItemList(lvwItemColl, checkedVal);
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }

    public void DeselectAll()
    {
      ListView.SelectedListViewItemCollection lvwItemColl = lvwVar.SelectedItems;
      lvwVar.BeginUpdate();
      try
      {
        SelectListViewItemList(lvwItemColl, false);
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }
    
    public void DeselectChecked()
    {
      SelectChecked(false);
    }
    
    public int[] GetCheckedIndices()
    {
      IList chkIndexList;
      if(lvwVar.CheckBoxes)
      {
        chkIndexList = lvwVar.CheckedIndices;
      }
      else
      {
        chkIndexList = new ArrayList();
        ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
        for(int i=0; i < lvwItemColl.Count; i++)
        {
          if (lvwItemColl[i].Checked) chkIndexList.Add(i);
        }
      }
      
      // The IList is copied into a new int array, unboxing each index.
      int[] retArray = new int[chkIndexList.Count];
      for(int i=0; i<chkIndexList.Count; i++)
      {
        retArray[i] = (int)chkIndexList[i];
      }

      return retArray;
    }

    public int[] GetSelectedCheckedIndices()
    {
      ListView.SelectedListViewItemCollection lvwItemColl = lvwVar.SelectedItems;
      IList selCheckIndexList = new ArrayList();
      for(int i=0; i < lvwItemColl.Count; i++)
      {
        if (lvwItemColl[i].Checked) selCheckIndexList.Add(i);
      }
      int[] retArray = new int[selCheckIndexList.Count];
      if (retArray.Length > 0)
      {
        selCheckIndexList.CopyTo(retArray, 0);
      }
      return retArray;
    }

    public int[] GetSelectedIndices()
    {
      ListView.SelectedIndexCollection lvwItemIndexColl = lvwVar.SelectedIndices;
      int[] retArray = new int[lvwItemIndexColl.Count];
      // Returns a copy, so later selection changes do not alter the array.
      lvwItemIndexColl.CopyTo(retArray, 0);
      return retArray;
    }

    public void RecalculateCheckedItemsCount()
    {
      lock(this)
      {
        CalculateCheckedItemsCount();
        calculateRequiredVar = false;
      }
    }

    public void RemoveChecked()
    {
      RemoveChecked(true);
    }
    
    public void RemoveChecked(bool checkedVal)
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      lvwVar.BeginUpdate();
      try
      {
        // Walks backwards so that a removal does not shift indices still to be visited. Example:
        // if items 1 and 2 both match, item 2 goes first, then item 1, still at its original
        // index.
        for(int i = lvwItemColl.Count-1; i >= 0; i--)
        {
          if(lvwItemColl[i].Checked == checkedVal)
          {
            lvwItemColl.RemoveAt(i);
          }
        }
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }
    
    public void RemoveDeselected()
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      lvwVar.BeginUpdate();
      try
      {
        for(int i = lvwItemColl.Count-1; i >= 0; i--)
        {
          if(!(lvwItemColl[i].Selected))
          {
            lvwItemColl.RemoveAt(i);
          }
        } 
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }

    public void RemoveSelected()
    {
      ListView.SelectedIndexCollection lvwIndexColl = lvwVar.SelectedIndices;
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      lvwVar.BeginUpdate();
      try
      {
        // Removes from the highest selected index down so the lower selected indices stay valid.
        // Example: selected items 1, 4 and 6 are removed in the order 6, 4, 1.
        for(int i = lvwIndexColl.Count-1; i >= 0; i--)
        {
          lvwItemColl.RemoveAt(lvwIndexColl[i]);
        }
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }
    
    public void RemoveSelected(bool selectedVal)
    {
      if(selectedVal)
        RemoveSelected();
      else
        RemoveDeselected();
    }

    public void RemoveUnchecked()
    {
      RemoveChecked(false);
    }
    
    public void SelectAll()
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      lvwVar.BeginUpdate();
      try
      {
        SelectListViewItemList(lvwItemColl, true);
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }

    public void SelectAll(bool selectedVal)
    {
      if(selectedVal)
        SelectAll();
      else
        DeselectAll();
    }

    public void SelectChecked()
    {
      SelectChecked(true);
    }
    
    public void SelectChecked(bool selectedVal)
    {
      lvwVar.BeginUpdate();
      try
      {
        // Either branch affects only checked items; unchecked items keep their selection.
        if (lvwVar.CheckBoxes)
        {
          ListView.CheckedListViewItemCollection lvwItemColl = lvwVar.CheckedItems;
          SelectListViewItemList(lvwItemColl, selectedVal);    
        }
        else
        {
          SelectListViewItemCollection(lvwVar.Items, selectedVal, true);
        }
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }
    
    public void SelectNextCheckedItem(bool checkedVal)
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      if(lvwItemColl.Count > 0)
      {
        // Starts after the last selected item, or at 0 when nothing is selected, and clears the
        // current selection first. Example: with 5 items and item 4 selected, the start becomes 5,
        // which wraps to 0.
        int i = -1;
        ListView.SelectedListViewItemCollection selLvwItemColl = lvwVar.SelectedItems;
        if(selLvwItemColl.Count > 0)
        {
          i = selLvwItemColl[selLvwItemColl.Count-1].Index;
          try
          {
            SelectListViewItemList(selLvwItemColl, false);
          }
          finally
          {
          }
        }
        i++;
        if(i == lvwItemColl.Count)
        {
          i = 0;
        }
        // -1 means no item has the requested check state, so nothing is left selected.
        i = FindNearestNextCheckedIndex(lvwItemColl, i, checkedVal);
        if(i != -1)
        {
          lvwItemColl[i].Selected = true;
        }
      }
    }

    public void SelectNextItem()
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      if(lvwItemColl.Count > 0)
      {
        int i = -1;
        ListView.SelectedListViewItemCollection selLvwItemColl = lvwVar.SelectedItems;
        if(selLvwItemColl.Count > 0)
        {
          i = selLvwItemColl[selLvwItemColl.Count-1].Index;
          lvwVar.BeginUpdate();
          try
          {
            SelectListViewItemList(selLvwItemColl, false);
          }
          finally
          {
            lvwVar.EndUpdate();
          }
        }

        // Same wrap as above: from the last item, selection moves to item 0.
        i++;
        if(i == lvwItemColl.Count)
        {
          i = 0;
        }
        lvwItemColl[i].Selected = true;
      }
    }
    
    public void SelectPrevCheckedItem(bool checkedVal)
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      if(lvwItemColl.Count > 0)
      {
        // After the decrement, the start is Count - 1 when nothing is selected; otherwise it is
        // just before the first selected item, wrapping from 0 to the end.
        int i = lvwItemColl.Count;
        ListView.SelectedListViewItemCollection selLvwItemColl = lvwVar.SelectedItems;
        if(selLvwItemColl.Count > 0)
        {
          i = selLvwItemColl[0].Index;
          lvwVar.BeginUpdate();
          try
          {
            SelectListViewItemList(selLvwItemColl, false);
          }
          finally
          {
            lvwVar.EndUpdate();
          }
        }
        i--;
        if(i == -1)
        {
          i = lvwItemColl.Count-1;
        }
        i = FindNearestPrevCheckedIndex(lvwItemColl, i, checkedVal);
        if(i != -1)
        {
          lvwItemColl[i].Selected = true;
        }
      }
    }

    public void SelectPrevItem()
    {
      ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
      if(lvwItemColl.Count > 0)
      {
        int i = lvwItemColl.Count;
        ListView.SelectedListViewItemCollection selLvwItemColl = lvwVar.SelectedItems;
        if(selLvwItemColl.Count > 0)
        {
          i = selLvwItemColl[0].Index;
          lvwVar.BeginUpdate();
          try
          {
            SelectListViewItemList(selLvwItemColl, false);
          }
          finally
          {
            lvwVar.EndUpdate();
          }
        }
        i--;
        if(i == -1)
        {
          i = lvwItemColl.Count-1;
        }
        lvwItemColl[i].Selected = true;
      }
    }

    public void UncheckAll()
    {
      lvwVar.BeginUpdate();
      try
      {
        if (lvwVar.CheckBoxes)
        {
          // With check boxes on, only the currently checked items need to be touched.
          ListView.CheckedListViewItemCollection lvwItemColl = lvwVar.CheckedItems;
          CheckListViewItemList(lvwItemColl, false);
        }
        else
        {
          ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
          CheckListViewItemList(lvwItemColl, false);
        }
      }
      finally
      {
        lvwVar.EndUpdate();
      }
    }

    public void UncheckSelected()
    {
      // Returns early because nothing is checked, so there is nothing to uncheck.
      if(lvwVar.CheckBoxes && lvwVar.CheckedItems.Count == 0)
        return;
        
      ListView.SelectedListViewItemCollection lvwItemColl = lvwVar.SelectedItems;
      lvwVar.BeginUpdate();
      try
      {
        CheckListViewItemList(lvwItemColl, false);
      }
      finally
      {
       lvwVar.EndUpdate();
      }
    }

    #region Support Methods
    private void CalculateCheckedItemsCount()
    {
      if (lvwVar.CheckBoxes)
      {
        checkedItemsCountVar = lvwVar.CheckedItems.Count;
      }
      else
      {
        checkedItemsCountVar = 0;
        ListView.ListViewItemCollection lvwItemColl = lvwVar.Items;
        for(int i=0; i < lvwItemColl.Count; i++)
        {
          if (lvwItemColl[i].Checked) checkedItemsCountVar++;
        }
      }
    }

    /// <summary>
    /// Iterates backwards because the list may be a live CheckedItems collection that shrinks as
    /// items are unchecked; only items whose state differs are set.
    /// </summary>
    private static void CheckListViewItemList(IList lvwItemList, bool checkedVal)
    {
      for(int i = lvwItemList.Count-1; i >= 0; i--)
      {
        ListViewItem item = (ListViewItem)lvwItemList[i];
        if(item.Checked != checkedVal)
        {
          item.Checked = checkedVal;
        }
      }
    }

    /// <summary>
    /// Searches forward from startIndex to the end, then wraps from 0 up to startIndex - 1.
    /// Example: checked states [F,T,F,F], startIndex 2 and checkedVal true: 2, 3 and 0 fail, so 1
    /// is returned.
    /// </summary>
    private static int FindNearestNextCheckedIndex(ListView.ListViewItemCollection lvwItemColl, int startIndex, bool checkedVal)
    {
      for(int i=startIndex; i < lvwItemColl.Count; i++)
      {
        if(lvwItemColl[i].Checked == checkedVal)
        {
          return i;
        }
      }
      for(int i=0; i < startIndex; i++)
      {
          if(lvwItemColl[i].Checked == checkedVal)
          {
            return i;
          }
      }
      return -1;
    }

    /// <summary>
    /// Mirror of the forward search: from startIndex down to 0, then from the end down to
    /// startIndex + 1; returns -1 when no item matches.
    /// </summary>
    private static int FindNearestPrevCheckedIndex(ListView.ListViewItemCollection lvwItemColl, int startIndex, bool checkedVal)
    {
      for(int i=startIndex; i >= 0; i--)
      {
        if(lvwItemColl[i].Checked == checkedVal)
        {
          return i;
        }
      }
      for(int i=lvwItemColl.Count-1; i > startIndex; i--)
      {
          if(lvwItemColl[i].Checked == checkedVal)
          {
            return i;
          }
      }
      return -1;
    }

    /// <summary>
    /// Backwards for the same reason as CheckListViewItemList: deselecting items of a live
    /// SelectedItems collection removes them from it.
    /// </summary>
    private static void SelectListViewItemList(IList lvwItemList, bool selectedVal)
    {
      for(int i = lvwItemList.Count-1; i >= 0; i--)
      {
        ListViewItem item = (ListViewItem)lvwItemList[i];
        if(item.Selected != selectedVal)
        {
          item.Selected = selectedVal;
        }
      }
    }
    
    /// <summary>
    /// A forward loop is fine here because Items does not change when selection changes.
    /// </summary>
    private static void SelectListViewItemCollection(ListView.ListViewItemCollection lvwItemColl, bool selectedVal, bool checkedVal)
    {
      for(int i = 0; i < lvwItemColl.Count; i++)
      {
        ListViewItem item = lvwItemColl[i];
        if(item.Checked == checkedVal)
        {
          if(item.Selected != selectedVal)
          {
            item.Selected = selectedVal;
          }
        }
      }
    }
    
    #endregion

    #region Event Handlers
    private void lvwVar_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs ea)
    {
      // Only marks the count stale; the recount happens on the next read of CheckedItemsCount.
      calculateRequiredVar = true;
    }

    #endregion
	}
}
