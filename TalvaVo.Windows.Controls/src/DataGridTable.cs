/*
 * A Windows Forms data grid is bound to one DataTable through its own DataView, and the filter,
 * sort and row-state settings are exposed as properties that act on that view. The grid keeps a
 * snapshot of selected view rows in a hashtable. A row-header click or a move to another row
 * stores the current selection. A column-header click, which re-sorts the view, re-selects the
 * stored rows at their new positions. Mouse-down hit tests are raised as caption, column-header
 * and row-header events and are remembered until mouse-up, which picks the keep or restore step.
 * Row events from the bound table are filtered by action and raised again as table row events.
 */
using System;



namespace TalvaVo.Windows.Controls
  {

  /// <summary>
  /// Through this class's setters, only a DataTable, or a DataSet with a table name, is accepted as
  /// data, and the grid itself is bound to dataViewVar rather than to the table.
  /// </summary>
  public class DataGridTable : System.Windows.Forms.DataGrid
    {
    
    #region Private Members

    /// <summary>
    /// When true, SetDataTable rebuilds TableStyles from the table's columns on each bind; when
    /// false, TableStyles are left as they are.
    /// </summary>
    private bool                    autoTableStyleVar;
    private System.Data.DataTable   dataTableVar;
    /// <summary>
    /// Created once in the constructor and reused for every table, so the Allow*, Sort and
    /// RowStateFilter settings carry over when the table changes.
    /// </summary>
    private System.Data.DataView    dataViewVar;
    /// <summary>
    /// Cell seen at the previous CurrentCellChanged, compared with the new cell to tell row moves
    /// from column moves.
    /// </summary>
    private System.Windows.Forms.DataGridCell   
                                    lastCellVar;
    /// <summary>
    /// Hit-test result of the last MouseDown, read at MouseUp to decide whether to keep or restore
    /// the selection.
    /// </summary>
    private System.Windows.Forms.DataGrid.HitTestInfo
                                    lastHitInfoVar;
    /// <summary>
    /// Kept selection: keys are DataRowView entries of dataViewVar, values are always 1, and only
    /// key membership is ever checked.
    /// </summary>
    private System.Collections.Hashtable
                                    selectionHTabVar;

    /// <summary>
    /// Initial capacity for each new selection hashtable; the table grows past it as needed.
    /// </summary>
    private const int               SELECTION_CAPACITY_DEF = 64;

    /// <summary>
    /// Handler fields behind the custom event accessors at the end of the class; they are null
    /// while nothing is subscribed, so each raise checks for null first.
    /// </summary>
    private TalvaVo.Windows.Controls.DataGridTableEventHandler
                                    eventCaptionMouseDownVar;
    private TalvaVo.Windows.Controls.DataGridTableEventHandler
                                    eventColumnHeaderMouseDownVar;
    private System.EventHandler     eventCurrentColumnChangedVar;
    private System.EventHandler     eventCurrentRowChangedVar;
    private TalvaVo.Windows.Controls.DataGridTableEventHandler
                                    eventRowHeaderMouseDownVar;
    private System.EventHandler     eventSelectionKeptVar;
    private System.Data.DataRowChangeEventHandler
                                    eventTableRowAddedVar;
    private System.Data.DataRowChangeEventHandler
                                    eventTableRowChangedVar;
    private System.Data.DataRowChangeEventHandler
                                    eventTableRowChangingVar;
    private System.Data.DataRowChangeEventHandler
                                    eventTableRowDeletingVar;
                                    
    #endregion
    
    #region Public Properties

    /// <summary>
    /// Record permissions live on the view, not the grid, so they persist across SetDataTable
    /// calls.
    /// </summary>
    public bool AllowRecordDelete
      {
      get { return dataViewVar.AllowDelete; }
      set { dataViewVar.AllowDelete = value; }
      }

    public bool AllowRecordEdit
      {
      get { return dataViewVar.AllowEdit; }
      set { dataViewVar.AllowEdit = value; }
      }

    public bool AllowRecordNew
      {
      get { return dataViewVar.AllowNew; }
      set { dataViewVar.AllowNew = value; }
      }
      
    public new bool AllowSorting
      {
      get { return base.AllowSorting; }
      set { base.AllowSorting = true; } // not settable in grid - filling error
      }

    public bool AutoTableStyle
      {
      get { return autoTableStyleVar; }
      set { autoTableStyleVar = value; }
      }

    /// <summary>
    /// Reads back dataViewVar (or null), not the DataTable that was assigned; setting accepts only
    /// null or a DataTable.
    /// </summary>
    public new object DataSource
      {
      get { return base.DataSource; }
      set { SetDataSource(value); }
      }

    public System.Data.DataTable DataTable
      {
      get { return dataTableVar; }
      set { SetDataTable(value); }
      }
      
    public new System.Drawing.Color SelectionBackColor
      {
      get { return base.SelectionBackColor; }
      set { SetSelectionBackColor(value); }
      }
      
    public new System.Drawing.Color SelectionForeColor
      {
      get { return base.SelectionForeColor; }
      set { SetSelectionForeColor(value); }
      }
      
    /// <summary>
    /// Filter expression in DataView.RowFilter syntax; it is reset to no filter whenever a new
    /// table is set.
    /// </summary>
    public string TableRowFilter
      {
      get { return dataViewVar.RowFilter; }
      set { dataViewVar.RowFilter = value; }
      }
      
    public System.Data.DataViewRowState TableRowStateFilter
      {
      get { return dataViewVar.RowStateFilter; }
      set { dataViewVar.RowStateFilter = value; }
      }

    /// <summary>
    /// Sort expression on the view; unlike TableRowFilter it is not reset by SetDataTable.
    /// </summary>
    public string TableSort
      {
      get { return dataViewVar.Sort; }
      set { dataViewVar.Sort = value; }
      }
    
    /// <summary>
    /// Counts rows in the kept snapshot, not the grid's live selection, so it changes only on keep,
    /// clear or rebind.
    /// </summary>
    public int TableSelectionCount
      {
      get { return selectionHTabVar.Count; }
      }

    /// <summary>
    /// Rows visible after filtering, which can be fewer than the table's row count.
    /// </summary>
    public int TableViewRowCount
      {
      get { return dataViewVar.Count; }
      }
    #endregion

    #region Public Methods
    
    /// <summary>
    /// The grid listens to its own cell and mouse events to drive the keep and restore cycle; no
    /// table is bound until DataSource, DataTable or SetDataBinding is used.
    /// </summary>
    public DataGridTable() : base()
      {
      base.AllowSorting = true;
      this.CaptionBackColor = System.Drawing.SystemColors.Control;
      this.CaptionForeColor = System.Drawing.SystemColors.ControlText;
      this.CurrentCellChanged += 
        new System.EventHandler(this.base_CurrentCellChanged);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.base_MouseDown);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.base_MouseUp);
      autoTableStyleVar = true;
      dataTableVar = null;
      dataViewVar = new System.Data.DataView();
      // Starting at row 0 means the first move onto row 0 is not reported as a row change.
      lastCellVar = new System.Windows.Forms.DataGridCell(0,0);
      lastHitInfoVar = null;
      selectionHTabVar = new System.Collections.Hashtable(SELECTION_CAPACITY_DEF);
      }


    /// <summary>
    /// Swaps in a new empty hashtable without raising SelectionKept; rows highlighted in the grid
    /// stay highlighted.
    /// </summary>
    public void ClearTableSelection()
      {
      selectionHTabVar = new System.Collections.Hashtable(SELECTION_CAPACITY_DEF);
      }
      
    /// <summary>
    /// The index is a position in the filtered, sorted view, so row 0 is the first row shown, not
    /// the table's first row.
    /// </summary>
    public System.Data.DataRow GetTableViewRow(int row)
      {
      return dataViewVar[row].Row;
      }
      
    /// <summary>
    /// Rebuilds the snapshot from scratch by asking the grid which view positions are selected, so
    /// rows deselected since the last call drop out. SelectionKept fires unless the snapshot was
    /// empty both before and after: 2 rows before and 0 after still raises it, 0 and 0 does not.
    /// </summary>
    public void KeepTableSelection()
      {
      int lengthSelectionPrev = selectionHTabVar.Count;
      ClearTableSelection();
      int lengthView = dataViewVar.Count;
      for(int i = 0; i < lengthView; i++)
        {
        if(IsSelected(i))
          {
          selectionHTabVar.Add(dataViewVar[i], 1);
          }
        }
      if(lengthSelectionPrev > 0 || selectionHTabVar.Count > 0)
        {
        if(eventSelectionKeptVar != null)
          {
          eventSelectionKeptVar(this, new System.EventArgs());
          }
        }
      }


    /// <summary>
    /// Walks every view position, selecting it if its view entry is in the snapshot and unselecting
    /// it otherwise, so after a re-sort the same records are highlighted at their new indexes; the
    /// snapshot itself is not changed.
    /// </summary>
    public void RestoreTableSelection()
      {
      int lengthView = dataViewVar.Count;
      for(int i = 0; i < lengthView; i++)
        {
        if(this.selectionHTabVar.ContainsKey(this.dataViewVar[i]))
          {
          this.Select(i);
          }
        else
          {
          this.UnSelect(i);
          }
        }
      }


    /// <summary>
    /// Hides the base method. A DataTable is bound directly and dataMember is ignored; a DataSet
    /// binds the table named by dataMember, and a name it lacks yields a null table, which unbinds
    /// the grid. The type checks are exact, so a class derived from DataTable or DataSet reaches
    /// the throw branch.
    /// </summary>
    public void SetDataBinding(object dataSource, string dataMember)
      {
      if(dataSource.GetType() == typeof(System.Data.DataTable))
        {
        this.SetDataTable((System.Data.DataTable)dataSource);
        }
      else
        {
        if(dataSource.GetType() == typeof(System.Data.DataSet))
          {
          System.Data.DataSet dataSet = (System.Data.DataSet)dataSource;
          this.SetDataTable(dataSet.Tables[dataMember]);
          }
        else
          {
          throw new System.Exception("Akceptuje tylko DataTable jako DataSource/DataMember!");
          }
        }
      }
      
    #endregion
    
    #region Private Methods

    /// <summary>
    /// Runs at mouse-up after a column-header press, once the grid has re-sorted, to highlight the
    /// kept rows again.
    /// </summary>
    private void AfterColumnHeaderClick()
      {
      this.RestoreTableSelection();
      }
      
    /// <summary>
    /// Runs at mouse-up after a row-header press so the newly selected row enters the snapshot.
    /// </summary>
    private void AfterRowHeaderClick()
      {
      this.KeepTableSelection();
      }


    /// <summary>
    /// Row changes are checked before column changes, and a row change first stores the selection,
    /// then raises CurrentRowChanged. Example: moving from (0,0) to (3,0) keeps the selection and
    /// raises only CurrentRowChanged; moving from (3,0) to (3,2) raises only CurrentColumnChanged.
    /// </summary>
    private void base_CurrentCellChanged(object sender, System.EventArgs ea)
      {
      System.Windows.Forms.DataGridCell currentCell = this.CurrentCell;
      if(currentCell.RowNumber != lastCellVar.RowNumber)
        {
        this.KeepTableSelection();
        if(eventCurrentRowChangedVar != null) 
          {
          eventCurrentRowChangedVar(this, ea);
          }
        }
      // Read again so the column check sees the cell as it is after the row-change handlers ran.
      currentCell = this.CurrentCell;
      if(currentCell.ColumnNumber != this.lastCellVar.ColumnNumber) 
        {
        if(eventCurrentColumnChangedVar != null) 
          {
          eventCurrentColumnChangedVar(this, ea);
          }
        }
      // Saved after both checks so the next change compares against this cell.
      this.lastCellVar = this.CurrentCell;      
      }


    /// <summary>
    /// Every hit is stored, including presses on cells or empty space, so MouseUp acts on the most
    /// recent press; only the three header areas raise events, each with the mouse args and hit
    /// info.
    /// </summary>
    private void base_MouseDown(object sender, System.Windows.Forms.MouseEventArgs ea)
      {
      System.Windows.Forms.DataGrid.HitTestInfo hitInfo = this.HitTest(ea.X, ea.Y);
      this.lastHitInfoVar = hitInfo;
      switch(hitInfo.Type) 
        {
        case System.Windows.Forms.DataGrid.HitTestType.ColumnHeader:
          if(this.eventColumnHeaderMouseDownVar != null) 
            {
            this.eventColumnHeaderMouseDownVar(sender, new TalvaVo.Windows.Controls.DataGridTableEventArgs(ea, hitInfo));
            }
          break;
        case System.Windows.Forms.DataGrid.HitTestType.RowHeader:
          if(this.eventRowHeaderMouseDownVar != null) 
            {
            this.eventRowHeaderMouseDownVar(sender, new TalvaVo.Windows.Controls.DataGridTableEventArgs(ea, hitInfo));
            }
          break;
        case System.Windows.Forms.DataGrid.HitTestType.Caption:
          if(this.eventCaptionMouseDownVar != null) 
            {
            this.eventCaptionMouseDownVar(sender, new TalvaVo.Windows.Controls.DataGridTableEventArgs(ea, hitInfo));
            }
          break;
        }
      }


    /// <summary>
    /// Acts on where the button went down, not where it came up, so a press on a column header
    /// released elsewhere still restores the selection.
    /// </summary>
    private void base_MouseUp(object sender, System.Windows.Forms.MouseEventArgs ea)
      {
      if(this.lastHitInfoVar != null)
        {
        switch(lastHitInfoVar.Type) 
          {
          case System.Windows.Forms.DataGrid.HitTestType.ColumnHeader:
            this.AfterColumnHeaderClick();
            break;
          case System.Windows.Forms.DataGrid.HitTestType.RowHeader:
            this.AfterRowHeaderClick();
            break;
          default:
            break;
          }
        }
      }


    /// <summary>
    /// Unsubscribes the three handlers so the old table stops forwarding row events to this grid.
    /// </summary>
    private void ClearDataTable()
      {
      if(dataTableVar != null)
        {
        dataTableVar.RowChanged -= new System.Data.DataRowChangeEventHandler(dataTableVar_RowChanged);
        dataTableVar.RowChanging -= new System.Data.DataRowChangeEventHandler(dataTableVar_RowChanging);
        dataTableVar.RowDeleting -= new System.Data.DataRowChangeEventHandler(dataTableVar_RowDeleting);
        dataTableVar = null;
        }
      }
      

    /// <summary>
    /// Copies the permission, default-sort and row-state settings only; Table, Sort and RowFilter
    /// are not copied.
    /// </summary>
    private static void CopyDataView(System.Data.DataView dstDataView, 
      System.Data.DataView srcDataView)
      {
      dstDataView.AllowDelete = srcDataView.AllowDelete;
      dstDataView.AllowEdit = srcDataView.AllowEdit;
      dstDataView.AllowNew = srcDataView.AllowNew;
      dstDataView.ApplyDefaultSort = srcDataView.ApplyDefaultSort;
      dstDataView.RowStateFilter = srcDataView.RowStateFilter;
      }
      

    /// <summary>
    /// Splits RowChanged by action: Change goes to TableRowChanged, Add goes to TableRowAdded, and
    /// other actions such as Commit or Delete are not forwarded. The table's sender is passed on
    /// unchanged.
    /// </summary>
    private void dataTableVar_RowChanged(object sender, 
      System.Data.DataRowChangeEventArgs ea)
      {
      if(ea.Action == System.Data.DataRowAction.Change)
        {
        if(this.eventTableRowChangedVar != null)
          {
          this.eventTableRowChangedVar(sender, ea);
          }
        }
      else
        {
        if(ea.Action == System.Data.DataRowAction.Add)
          {
          if(this.eventTableRowAddedVar != null)
            {
            this.eventTableRowAddedVar(sender, ea);
            }
          }
        }
      }
      

    /// <summary>
    /// Only Change actions reach TableRowChanging; additions and other actions are dropped.
    /// </summary>
    private void dataTableVar_RowChanging(object sender, 
      System.Data.DataRowChangeEventArgs ea)
      {
      if(ea.Action == System.Data.DataRowAction.Change)
        {
        if(this.eventTableRowChangingVar != null)
          {
          this.eventTableRowChangingVar(sender, ea);
          }
        }
      }


    /// <summary>
    /// Forwarded for every deletion, with no check on the action.
    /// </summary>
    private void dataTableVar_RowDeleting(object sender, 
      System.Data.DataRowChangeEventArgs ea)
      {
      if(eventTableRowDeletingVar != null)
        {
        this.eventTableRowDeletingVar(sender, ea);
        }
      }


    /// <summary>
    /// Needs dataTableVar to be set. Discards all existing table styles and builds one text-box
    /// column per data column, mapped and titled by column name, with selection colors copied from
    /// the grid. Example: a string column is left aligned, while an int or DateTime column is right
    /// aligned.
    /// </summary>
    private void ReCreateTableStyle()
      {
      this.TableStyles.Clear();
      System.Windows.Forms.DataGridTableStyle tableStyle = 
        new System.Windows.Forms.DataGridTableStyle();
      tableStyle.MappingName = dataTableVar.TableName;
      tableStyle.SelectionBackColor = this.SelectionBackColor;
      tableStyle.SelectionForeColor = this.SelectionForeColor;
      System.Data.DataColumnCollection dataColumns = dataTableVar.Columns;
      for(int i = 0; i < dataColumns.Count; i++)
        {
        System.Windows.Forms.DataGridColumnStyle colStyle = 
          new System.Windows.Forms.DataGridTextBoxColumn();
        colStyle.HeaderText = dataColumns[i].ColumnName;
        colStyle.MappingName = dataColumns[i].ColumnName;
        if(dataColumns[i].DataType == typeof(string))
          {
          colStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
          }
        else
          {
          colStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
          }
        tableStyle.GridColumnStyles.Add(colStyle);
        }
      this.TableStyles.Add(tableStyle);
      }


    /// <summary>
    /// Null unbinds, and only an exact DataTable is accepted; anything else throws.
    /// </summary>
    private void SetDataSource(object dataSource)
      {
      if(dataSource == null)
        {
        SetDataTable(null);
        }
      else if(dataSource.GetType() == typeof(System.Data.DataTable))
        {
        SetDataTable((System.Data.DataTable)dataSource);
        }
      else
        {
        throw new System.Exception("Akceptuje tylko DataTable jako DataSource");
        }
      }
      
      
    /// <summary>
    /// Order matters: the old table is released first and the filter is cleared so an expression
    /// for the old columns is not applied to the new ones. Then events are wired, the view is
    /// pointed at the table and the grid is bound to the view.
    /// </summary>
    private void SetDataTable(System.Data.DataTable dataTable)
      {
      ClearDataTable();
      dataViewVar.RowFilter = "";
    
      if(dataTable != null)
        {
        dataTableVar = dataTable;
        dataTableVar.RowChanged += 
          new System.Data.DataRowChangeEventHandler(dataTableVar_RowChanged);
        dataTableVar.RowChanging += 
          new System.Data.DataRowChangeEventHandler(dataTableVar_RowChanging);
        dataTableVar.RowDeleting += 
          new System.Data.DataRowChangeEventHandler(dataTableVar_RowDeleting);
        dataViewVar.Table = dataTableVar;
        if(autoTableStyleVar)
          {
          // The grid is detached before its table styles are replaced, then bound again below.
          base.DataSource = null;
          ReCreateTableStyle();
          }
        // The grid shows the view, so TableRowFilter and TableSort apply to what is displayed.
        base.DataSource = dataViewVar;
        }
      else
        {
        base.DataSource = null;
        } 
      // Kept rows belong to the previous view contents, so the snapshot is emptied after every
      // rebind, including unbinding.
      ClearTableSelection();
      }
      

    /// <summary>
    /// Pushes the color into every table style as well as the grid, so styles made by
    /// ReCreateTableStyle or added by callers show it too.
    /// </summary>
    private void SetSelectionBackColor(System.Drawing.Color color)
      {
      base.SelectionBackColor = color;
      for(int i = 0; i < this.TableStyles.Count; i++)
        {
        TableStyles[i].SelectionBackColor = color;
        }
      }
      

    /// <summary>
    /// Same as SetSelectionBackColor, for the text color.
    /// </summary>
    private void SetSelectionForeColor(System.Drawing.Color color)
      {
      base.SelectionForeColor = color;
      for(int i = 0; i < this.TableStyles.Count; i++)
        {
        TableStyles[i].SelectionForeColor = color;
        }
      }
      
    #endregion
    
    #region Event Definitions

    /// <summary>
    /// These explicit accessors store handlers in the private fields above, which the private
    /// handlers invoke directly after a null check.
    /// </summary>
    public event TalvaVo.Windows.Controls.DataGridTableEventHandler CaptionMouseDown
      {
      add
        {
        eventCaptionMouseDownVar += value;
        }
      remove
        {
        eventCaptionMouseDownVar -= value;
        }
      }

    public event TalvaVo.Windows.Controls.DataGridTableEventHandler ColumnHeaderMouseDown
      {
      add
        {
        eventColumnHeaderMouseDownVar += value;
        }
      remove
        {
        eventColumnHeaderMouseDownVar -= value;
        }
      }

    public event System.EventHandler CurrentColumnChanged
      {
      add
        {
        eventCurrentColumnChangedVar += value;
        }
      remove
        {
        eventCurrentColumnChangedVar -= value;
        }
      }

    public event System.EventHandler CurrentRowChanged
      {
      add
        {
        eventCurrentRowChangedVar += value;
        }
      remove
        {
        eventCurrentRowChangedVar -= value;
        }
      }

    public event TalvaVo.Windows.Controls.DataGridTableEventHandler RowHeaderMouseDown
      {
      add
        {
        eventRowHeaderMouseDownVar += value;
        }
      remove
        {
        eventRowHeaderMouseDownVar -= value;
        }
      }

    public event System.EventHandler SelectionKept
      {
      add
        {
        eventSelectionKeptVar += value;
        }
      remove
        {
        eventSelectionKeptVar -= value;
        }
      }

    public event System.Data.DataRowChangeEventHandler TableRowAdded
      {
      add
        {
        eventTableRowAddedVar += value;
        }
      remove
        {
        eventTableRowAddedVar -= value;
        }
      }

    public event System.Data.DataRowChangeEventHandler TableRowChanged
      {
      add
        {
        eventTableRowChangedVar += value;
        }
      remove
        {
        eventTableRowChangedVar -= value;
        }
      }

    public event System.Data.DataRowChangeEventHandler TableRowChanging
      {
      add
        {
        eventTableRowChangingVar += value;
        }
      remove
        {
        eventTableRowChangingVar -= value;
        }
      }

    public event System.Data.DataRowChangeEventHandler TableRowDeleting
      {
      add
        {
        eventTableRowDeletingVar += value;
        }
      remove
        {
        eventTableRowDeletingVar -= value;
        }
      }
      
    #endregion
    }
  }
