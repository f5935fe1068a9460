/*
 * A tool window that shows the attributes and bounding extent of the vector-layer shape nearest a
 * clicked point on a map view. ShowParams turns the click and a pixel radius into map units,
 * stores them in searchPoint and searchRange, and takes the map view's active vector layer. When
 * that layer differs from the current one, RefreshLayerStaticData rebuilds one attribute row per
 * field and then calls RefreshLayerDynamicData. Otherwise only RefreshLayerDynamicData runs,
 * finding the nearest shape, filling the value columns and optionally flashing the shape. MapView
 * must be assigned before ShowParams is called.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalvaVo.TML.Windows.Forms;

namespace TalvaVo.TML.Windows.Forms
{
	internal class TMLLayerRecordInfoForm : System.Windows.Forms.Form
	{
    /// <summary>
    /// Window title used while no vector layer is set.
    /// </summary>
    private const string NO_VECTOR_LAYER_TITLE = "<BRAK WARSTWY>";

    private System.ComponentModel.Container components;
    private System.Windows.Forms.Button closeButton;
    private System.Windows.Forms.TabControl mainTabControl;
    private System.Windows.Forms.TabPage attributesTabPage;
    private System.Windows.Forms.TabPage geometryTabPage;
    private System.Windows.Forms.ListView attributesListView;
    private System.Windows.Forms.ColumnHeader fieldNameColumnHeader;
    private System.Windows.Forms.ColumnHeader fieldValueColumnHeader;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.ListView geometryListView;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private TextBox recordIdTextBox;
    private Panel recordInfoPanel;
    private Label recordIdLabel;
    /// <summary>
    /// Shown in a value cell when the record's attribute is null.
    /// </summary>
    private const string NULL_STRING = "<NULL>";

    /// <summary>
    /// Format passed to double.ToString for the four extent values; with "0.00", 12.3456 shows as
    /// "12.35". An empty string means default formatting.
    /// </summary>
    private string coordinateNumberFormat = "0.00";
	  /// <summary>
	  /// When true, a found shape is flashed on the map view, first white and then black.
	  /// </summary>
	  private bool flashOnClick = true;
	  private TMLMapView mapView = null;
	  private bool showCloseButton = true;
	  /// <summary>
	  /// Search point and tolerance in map units, written by ShowParams and read by
	  /// RefreshLayerDynamicData. Until the first ShowParams they hold the zero point and a zero
	  /// range.
	  /// </summary>
	  private TMLPoint searchPoint = TMLPoint.Zero;
	  private double searchRange = 0;
	  /// <summary>
	  /// Layer whose fields are listed. Null means no layer, and ShowParams compares against it to
	  /// decide whether the rows must be rebuilt.
	  /// </summary>
	  private TMLVectorLayerBase vectorLayer = null;

		public TMLLayerRecordInfoForm()
		{
			InitializeComponent();
      // With no layer yet, this sets the no-layer title and clears both lists.
      this.RefreshLayerStaticData();
    }

    /// <summary>
    /// Forgets the layer; the rebuild then sets the no-layer title, removes all attribute rows and
    /// blanks the geometry values.
    /// </summary>
    public void ClearVectorLayer()
    {
      vectorLayer = null;
      RefreshLayerStaticData();
    }

    #region Properties

    public string CoordinateNumberFormat
    {
      get { return this.coordinateNumberFormat; }
      // A new format is only used at the next refresh; values already shown keep their old
      // formatting.
      set
      {
        if (this.coordinateNumberFormat != value)
        {
          this.coordinateNumberFormat = value;
        }
      }
    }

    public bool FlashOnClick
    {
      get { return flashOnClick; }
      set { flashOnClick = value; }
    }

    public TMLMapView MapView
    {
      get { return mapView; }
      set
      {
        if (this.mapView != value)
        {
          this.mapView = value;
          // Dropping the layer makes the next ShowParams treat any layer as new and rebuild the
          // field rows.
          this.vectorLayer = null;
        }
      }
    }

    public bool ShowCloseButton
    {
      get { return showCloseButton; }
      set
      {
        if (showCloseButton != value)
        {
          showCloseButton = value;
          // Hiding the panel hides the close button inside it, so the window can then only be
          // closed from its frame.
          buttonPanel.Visible = showCloseButton;
        }
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// x and y are a screen point in pixels and rangeRadius a pixel distance. Returns true when the
    /// form was filled and shown.
    /// </summary>
    public bool ShowParams(int x, int y, int rangeRadius)
    {
      TMLVectorLayerBase l = null;
      // MapView must be set before this is called. A negative index means no active vector layer,
      // so the form is left as it was and false is returned.
      int activeIndex = this.mapView.ActiveVectorLayerIndex;
      if (activeIndex < 0)
      {
        return false;
      }
      l = this.mapView.Map.GetVectorLayer(activeIndex);

      // The pixel radius is converted in both axes and averaged into one map-unit tolerance, e.g.
      // a converted size of (10, 14) gives a search range of 12.
      TMLPoint p = this.mapView.Map.ScreenToRealSize(rangeRadius, rangeRadius);
      this.searchRange = (p.X + p.Y)/2;
      // The click position is converted to map coordinates as the point the shape search is
      // measured from.
      this.searchPoint = this.mapView.Map.ScreenToRealPoint(x, y);

      // A new or missing layer rebuilds the field rows, which also refreshes the values; the same
      // layer only re-reads the values into the existing rows.
      if ((this.vectorLayer == null) || (l == null) || (!this.vectorLayer.Equals(l)))
      {
        this.vectorLayer = l;
        this.RefreshLayerStaticData();
      }
      else
      {
        this.RefreshLayerDynamicData();
      }

      // Activate after Show brings the window forward and focuses it even when it was already
      // visible.
      this.Show();
      this.Activate();
      return true;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Disposes the designer's component container along with the form.
    /// </summary>
    protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
          components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

    /// <summary>
    /// Looks up the shape nearest the last search point and fills the value columns. When there is
    /// no layer or no hit (index -1), it blanks both lists and disables them.
    /// </summary>
    private void RefreshLayerDynamicData()
    {
      recordIdTextBox.Text  = string.Empty;
      if (this.vectorLayer != null)
      {
        int recordIndex = -1;
        // Returns the index of the shape found within searchRange of searchPoint, or -1 when there
        // is none.
        recordIndex = this.vectorLayer.FindShapeIndex(searchPoint, searchRange, true);
        if (recordIndex != -1)
        {
          recordIdTextBox.Text = recordIndex.ToString();
          // The geometry is only needed while filling this record, so it is released in the
          // finally block below.
          TMLGGeometry g = this.vectorLayer.GetShape(recordIndex);
          try
          {
            // Only the bounding rectangle of the shape is shown on the geometry tab.
            TMLRectangle ext = g.Extent;
            // An empty format falls back to the default double formatting. The four geometry rows
            // come from the designer in the order XMin, XMax, YMin, YMax.
            if (coordinateNumberFormat.Length == 0)
            {
              geometryListView.Items[0].SubItems[1].Text = ext.XMin.ToString();
              geometryListView.Items[1].SubItems[1].Text = ext.XMax.ToString();
              geometryListView.Items[2].SubItems[1].Text = ext.YMin.ToString();
              geometryListView.Items[3].SubItems[1].Text = ext.YMax.ToString();
            }
            else
            {
              geometryListView.Items[0].SubItems[1].Text = ext.XMin.ToString(coordinateNumberFormat);
              geometryListView.Items[1].SubItems[1].Text = ext.XMax.ToString(coordinateNumberFormat);
              geometryListView.Items[2].SubItems[1].Text = ext.YMin.ToString(coordinateNumberFormat);
              geometryListView.Items[3].SubItems[1].Text = ext.YMax.ToString(coordinateNumberFormat);
            }

            // Lists are re-enabled here because a previous miss may have disabled them.
            attributesListView.Enabled = true;
            geometryListView.Enabled = true;

            // Row i belongs to field index i, because RefreshLayerStaticData added the rows in
            // field order.
            for (int i = 0; i < attributesListView.Items.Count; i++)
            {
              if (this.vectorLayer.ReadIsNullAttribute(recordIndex, i))
              {
                attributesListView.Items[i].SubItems[1].Text = NULL_STRING;
              }
              else
              {
                // The field type decides which typed read is used and how its value is turned into
                // text.
                TMLFieldType ft = this.vectorLayer.GetField(i).FieldType;
                switch (ft)
                {
                  case TMLFieldType.String:
                    attributesListView.Items[i].SubItems[1].Text = vectorLayer.ReadStringAttribute(recordIndex, i);
                    break;
                  case TMLFieldType.Integer:
                    attributesListView.Items[i].SubItems[1].Text = vectorLayer.ReadIntegerAttribute(recordIndex, i).ToString();
                    break;
                  case TMLFieldType.Double:
                    int decimals = 0;
                    TMLField f = this.vectorLayer.GetField(i);
                    string format = "0";

                    if (f is TMLDbfField)
                    {
                      // Only DBF fields carry a decimal count. For any other field, or zero
                      // decimals, the format stays "0" and the value is rounded to a whole number;
                      // 3 decimals gives "0.000".
                      decimals = (f as TMLDbfField).FieldDecimals;
                    }

                    if (decimals > 0)
                    {
                      format = "0." + new string('0', decimals);
                    }

                    attributesListView.Items[i].SubItems[1].Text =
                      vectorLayer.ReadDoubleAttribute(recordIndex, i).ToString(format);
                    break;
                  default:
                    // For other field types the type name is shown in place of a value.
                    attributesListView.Items[i].SubItems[1].Text = ft.ToString();
                    break;
                }
              }
            }

            if (flashOnClick)
            {
              // Two short flashes in contrasting colours, 100 each, so the shape stands out on
              // light and dark backgrounds.
              mapView.FlashShape(g, Color.White, 100);
              mapView.FlashShape(g, Color.Black, 100);
            }
          }
          finally
          {
            // The geometry is disposed even if formatting or flashing throws.
            g.Dispose();
          }
        }
        else
        {
          // No shape in range: the field names stay listed, but every value is blanked and both
          // lists are disabled.
          for (int i = 0; i < geometryListView.Items.Count; i++)
          {
            geometryListView.Items[i].SubItems[1].Text = string.Empty;
          }
          for (int i = 0; i < attributesListView.Items.Count; i++)
          {
            attributesListView.Items[i].SubItems[1].Text = string.Empty;
          }
          attributesListView.Enabled = false;
          geometryListView.Enabled = false;
        }
      }
      else
      {
        // No layer: the attribute list is already empty when reached from RefreshLayerStaticData,
        // so this mainly blanks the geometry values.
        for (int i = 0; i < geometryListView.Items.Count; i++)
        {
          geometryListView.Items[i].SubItems[1].Text = string.Empty;
        }
        for (int i = 0; i < attributesListView.Items.Count; i++)
        {
          attributesListView.Items[i].SubItems[1].Text = string.Empty;
        }
        attributesListView.Enabled = false;
        geometryListView.Enabled = false;
      }
    }

    /// <summary>
    /// Builds one attribute row per field, in field order, so that row i always matches field index
    /// i in RefreshLayerDynamicData. It ends by filling in the values for the current search point.
    /// </summary>
    private void RefreshLayerStaticData()
    {
      // Rows from the previous layer are removed before the new field list is built.
      attributesListView.Items.Clear();
      if (this.vectorLayer == null)
      {
        Text = NO_VECTOR_LAYER_TITLE;
      }
      else
      {
        // The title combines the layer name and its shape type in square brackets.
        Text = string.Format("{0} [{1}]", this.vectorLayer.GetName(), 
          vectorLayer.GetShapeType().ToString());
        // One row per field, named after the field, with an empty value cell that
        // RefreshLayerDynamicData fills later.
        int fc = vectorLayer.GetFieldsCount();
        ListViewItem[] items = new ListViewItem[fc];
        for (int i = 0; i < fc; i++)
        {
          items[i] = new ListViewItem(vectorLayer.GetField(i).FieldName);
          items[i].SubItems.Add("");
        }
        // A layer with no fields adds no rows, leaving the attribute list empty.
        if (items.Length > 0)
        {
          attributesListView.Items.AddRange(items);
        }
      }

      // Values are filled for the stored search point, which is the zero point with a zero range
      // when called from the constructor.
      this.RefreshLayerDynamicData();
    }
    #endregion


    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLLayerRecordInfoForm));
      this.buttonPanel = new System.Windows.Forms.Panel();
      this.closeButton = new System.Windows.Forms.Button();
      this.mainTabControl = new System.Windows.Forms.TabControl();
      this.attributesTabPage = new System.Windows.Forms.TabPage();
      this.attributesListView = new System.Windows.Forms.ListView();
      this.fieldNameColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.fieldValueColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.geometryTabPage = new System.Windows.Forms.TabPage();
      this.geometryListView = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.recordInfoPanel = new System.Windows.Forms.Panel();
      this.recordIdTextBox = new System.Windows.Forms.TextBox();
      this.recordIdLabel = new System.Windows.Forms.Label();
      this.buttonPanel.SuspendLayout();
      this.mainTabControl.SuspendLayout();
      this.attributesTabPage.SuspendLayout();
      this.geometryTabPage.SuspendLayout();
      this.recordInfoPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonPanel
      // 
      this.buttonPanel.Controls.Add(this.closeButton);
      resources.ApplyResources(this.buttonPanel, "buttonPanel");
      this.buttonPanel.Name = "buttonPanel";
      // 
      // closeButton
      // 
      resources.ApplyResources(this.closeButton, "closeButton");
      this.closeButton.Name = "closeButton";
      this.closeButton.TabStop = false;
      this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
      // 
      // mainTabControl
      // 
      this.mainTabControl.Controls.Add(this.attributesTabPage);
      this.mainTabControl.Controls.Add(this.geometryTabPage);
      resources.ApplyResources(this.mainTabControl, "mainTabControl");
      this.mainTabControl.Name = "mainTabControl";
      this.mainTabControl.SelectedIndex = 0;
      // 
      // attributesTabPage
      // 
      this.attributesTabPage.Controls.Add(this.attributesListView);
      resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
      this.attributesTabPage.Name = "attributesTabPage";
      this.attributesTabPage.UseVisualStyleBackColor = true;
      // 
      // attributesListView
      // 
      resources.ApplyResources(this.attributesListView, "attributesListView");
      this.attributesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fieldNameColumnHeader,
            this.fieldValueColumnHeader});
      this.attributesListView.Name = "attributesListView";
      this.attributesListView.UseCompatibleStateImageBehavior = false;
      this.attributesListView.View = System.Windows.Forms.View.Details;
      // 
      // fieldNameColumnHeader
      // 
      resources.ApplyResources(this.fieldNameColumnHeader, "fieldNameColumnHeader");
      // 
      // fieldValueColumnHeader
      // 
      resources.ApplyResources(this.fieldValueColumnHeader, "fieldValueColumnHeader");
      // 
      // geometryTabPage
      // 
      this.geometryTabPage.Controls.Add(this.geometryListView);
      resources.ApplyResources(this.geometryTabPage, "geometryTabPage");
      this.geometryTabPage.Name = "geometryTabPage";
      this.geometryTabPage.UseVisualStyleBackColor = true;
      // 
      // geometryListView
      // 
      resources.ApplyResources(this.geometryListView, "geometryListView");
      this.geometryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
      this.geometryListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("geometryListView.Items"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("geometryListView.Items1"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("geometryListView.Items2"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("geometryListView.Items3")))});
      this.geometryListView.Name = "geometryListView";
      this.geometryListView.UseCompatibleStateImageBehavior = false;
      this.geometryListView.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // columnHeader2
      // 
      resources.ApplyResources(this.columnHeader2, "columnHeader2");
      // 
      // recordInfoPanel
      // 
      this.recordInfoPanel.Controls.Add(this.recordIdTextBox);
      this.recordInfoPanel.Controls.Add(this.recordIdLabel);
      resources.ApplyResources(this.recordInfoPanel, "recordInfoPanel");
      this.recordInfoPanel.Name = "recordInfoPanel";
      // 
      // recordIdTextBox
      // 
      resources.ApplyResources(this.recordIdTextBox, "recordIdTextBox");
      this.recordIdTextBox.Name = "recordIdTextBox";
      this.recordIdTextBox.ReadOnly = true;
      this.recordIdTextBox.TabStop = false;
      // 
      // recordIdLabel
      // 
      resources.ApplyResources(this.recordIdLabel, "recordIdLabel");
      this.recordIdLabel.Name = "recordIdLabel";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.mainTabControl);
      this.Controls.Add(this.buttonPanel);
      this.Controls.Add(this.recordInfoPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "TMLLayerRecordInfoForm";
      this.ShowInTaskbar = false;
      this.buttonPanel.ResumeLayout(false);
      this.mainTabControl.ResumeLayout(false);
      this.attributesTabPage.ResumeLayout(false);
      this.geometryTabPage.ResumeLayout(false);
      this.recordInfoPanel.ResumeLayout(false);
      this.recordInfoPanel.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Closes the window; because it was opened with Show and not as a dialog, closing it also
    /// disposes it.
    /// </summary>
    private void closeButton_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }
    #endregion



  }
}
