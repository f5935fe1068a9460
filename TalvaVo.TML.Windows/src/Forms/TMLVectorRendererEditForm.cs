/*
 * Lets the user replace a vector layer's renderer and edit its symbols. Setting VectorLayer
 * rebuilds the field menu and the symbol list. The create button opens a menu of renderer kinds.
 * Simple is created at once. Range and Unique store the kind in rendererType and then open the
 * field menu, whose click creates the renderer, fills its symbols from that field's data and
 * refreshes the list. Double-clicking a row or pressing the default symbol button opens the shared
 * symbol dialog. Every creation or accepted edit sets wasModified, which OnClosed turns into
 * DialogResult.OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows.Forms
{
	internal class TMLVectorRendererEditForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.GroupBox rendererSymbolsGroupBox;
		private System.Windows.Forms.ListView rendererSymbolsListView;
		private System.Windows.Forms.ColumnHeader rendererValueColumnHeader;
		private System.Windows.Forms.ContextMenu createNewContextMenu;
		private System.Windows.Forms.ContextMenu layerFieldsContextMenu;
		private System.Windows.Forms.Label rendererTypeLabel;
		private System.Windows.Forms.Label fieldNameLabel;
		private System.Windows.Forms.MenuItem miCreateSimpleRenderer;
		private System.Windows.Forms.MenuItem miCreateUniqueRenderer;
		private System.Windows.Forms.MenuItem miCreateRangeRenderer;
		private System.Windows.Forms.Button createNewRendererButton;
		private System.Windows.Forms.Button editDefaultSymbolButton;
		private System.Windows.Forms.Label labelRendererLabel;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// Holds the kind picked in the first menu until a field is picked in the second; the field
		/// menu is only shown after Range or Unique is chosen.
		/// </summary>
		private TMLRendererType rendererType;
		/// <summary>
		/// One dialog instance serves every symbol edit; its Symbol is reassigned before each
		/// ShowDialog.
		/// </summary>
		private TMLSymbolEditDialog symbolEditDialog;
		private TMLVectorLayerBase vectorLayer;
		/// <summary>
		/// Set by renderer creation and accepted symbol edits and never cleared in this form, so
		/// one change is enough for OnClosed to report OK.
		/// </summary>
		private bool wasModified;

		public TMLVectorRendererEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			rendererType = TMLRendererType.Simple;
			symbolEditDialog = new TMLSymbolEditDialog();
			vectorLayer = null;
			wasModified = false;

			// don't show icon
			this.ShowIcon = false;
		}

		/// <summary>
		/// The setter rebuilds the menus and list only when a different reference is assigned, so
		/// assigning the same layer again changes nothing. Null clears the labels and disables the
		/// controls.
		/// </summary>
		public TMLVectorLayerBase VectorLayer
		{
			get
			{
				return vectorLayer;
			}
			set
			{
				if (vectorLayer != value)
				{
					vectorLayer = value;
					RefreshVectorLayer();
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			// DialogResult is set to OK after any change, even when the form closes through the
			// close button.
			if (wasModified)
			{
				this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// The renderer is created by field name but filled by field index. wasModified is set
		/// before generation, so a failed field summary still counts as a change, leaving a range
		/// renderer with no ranges.
		/// </summary>
		private void CreateRangeRenderer(int fieldIndex)
		{
			string fieldName = vectorLayer.GetField(fieldIndex).FieldName;
			TMLVectorRangeRenderer rangeRenderer = vectorLayer.CreateVectorRangeRenderer(fieldName);
			wasModified = true;
			// The ranges are always split into five equal-width bands.
			GenerateRangeValues(rangeRenderer, fieldIndex, 5);
			RefreshVectorRenderer();
		}

		private void CreateSimpleRenderer()
		{
			vectorLayer.CreateVectorSimpleRenderer();
			wasModified = true;
			RefreshVectorRenderer();
		}

		/// <summary>
		/// Same steps as CreateRangeRenderer, with one symbol per distinct non-null value of the
		/// field.
		/// </summary>
		private void CreateUniqueRenderer(int fieldIndex)
		{
			string fieldName = vectorLayer.GetField(fieldIndex).FieldName;
			TMLVectorUniqueRenderer uniqueRenderer = vectorLayer.CreateVectorUniqueRenderer(fieldName);
			wasModified = true;
			GenerateUniqueValues(uniqueRenderer, fieldIndex);
			RefreshVectorRenderer();
		}

		private void EditSelectedRendererSymbol()
		{
			// Callers must ensure there is a selection; the list row index matches the renderer's
			// symbol index because the list is built in that order.
			int index = rendererSymbolsListView.SelectedIndices [0];
			TMLVectorRenderer renderer = vectorLayer.GetVectorRenderer();
			// Anything other than Range is treated as Unique; a Simple renderer shows no rows, so
			// it never gets here.
			if (renderer.GetRendererType() == TMLRendererType.Range)
			{
				TMLVectorRangeRenderer rangeRenderer = renderer as TMLVectorRangeRenderer;
				symbolEditDialog.Symbol = rangeRenderer.GetSymbol(index);
			}
			else
			{
				TMLVectorUniqueRenderer uniqueRenderer = renderer as TMLVectorUniqueRenderer;
				symbolEditDialog.Symbol = uniqueRenderer.GetSymbol(index);
			}
			// Only wasModified changes after the dialog; the list is not rebuilt because its rows
			// show bounds or keys, not symbol styles.
			if (symbolEditDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				wasModified = true;
			}
		}

		/// <summary>
		/// Splits [min, max] of the field into rangesCount bands of width (max - min) / rangesCount
		/// and adds one symbol per band, shaded from dark to light gray.
		/// </summary>
		private void GenerateRangeValues(TMLVectorRangeRenderer rangeRenderer, int fieldIndex, int rangesCount)
		{
			int count;
			double min, max;
			// A count of -1 means the summary failed; 0 means nothing to split, so no symbols are
			// added.
			count = vectorLayer.CalculateFieldSummarize(fieldIndex, out min, out max);
			if (count == -1)
			{
				MessageBoxUtils.ShowWarningMessage(this, "Calculating of the field properties returns an error!");
				return;
			}
			if (count > 0)
			{
				// Multipolyline layers get Line symbols, Polygon layers Fill symbols, and any
				// other geometry type Point symbols.
				TMLSymbolType symbolType = TMLSymbolType.Point;
				if (vectorLayer.GetShapeType() == TMLGGeometryType.Multipolyline)
				{
					symbolType = TMLSymbolType.Line;
				}
				else if (vectorLayer.GetShapeType() == TMLGGeometryType.Polygon)
				{
					symbolType = TMLSymbolType.Fill;
				}
				double d = max - min;
				int i;
				TMLLineSymbol symbol;
				for (i = 1; i <= rangesCount; i++)
				{
					if (i < rangesCount)
					{
						// Bounds are min + d*(i-1)/n to min + d*i/n; with min 0, max 10 and 5
						// ranges the first is 0 to 2 and the second 2 to 4.
						symbol = rangeRenderer.AddSymbol((min + (d * (i - 1)) / rangesCount), (min + (d * i) / (rangesCount)), symbolType) as TMLLineSymbol;
					}
					else
					{
						// The last range ends at max + |max| instead of max, so the maximum value itself
						// falls inside it.
						symbol = rangeRenderer.AddSymbol((min + (d * (i - 1)) / rangesCount), (max + Math.Abs(max)), symbolType) as TMLLineSymbol;
					}
					// Gray level rises with the range index: with 5 ranges it goes 89, 115, 140,
					// 166, 192, staying inside 64..192.
					int d4 = (64 + 128 * i / (rangesCount));
					// Fill symbols are colored through FillColor and every other symbol through
					// LineColor, with the same gray level either way.
					if (symbol is TMLPolygonSymbol)
					{
						(symbol as TMLPolygonSymbol).FillColor = Color.FromArgb(d4, d4, d4);
					}
					else
					{
						symbol.LineColor = Color.FromArgb(d4, d4, d4);
					}
				}
			}
		}

		/// <summary>
		/// Collects the distinct string values of one field over all shapes and adds a symbol with
		/// a random light color for each.
		/// </summary>
		private void GenerateUniqueValues(TMLVectorUniqueRenderer uniqueRenderer, int fieldIndex)
		{
			int shapesCount = vectorLayer.GetShapesCount();
			// shapesCount/4 is only the initial capacity, and the table grows past it. With no
			// shapes the loop never runs and no symbols are added.
			Hashtable valuesTable = new Hashtable(shapesCount/4);
			int i;
			string value;
			for (i = 0; i < shapesCount; i++)
			{
				// Null attributes are skipped, so they get no symbol of their own.
				if (!vectorLayer.ReadIsNullAttribute(i, fieldIndex))
				{
					// Values are read as strings whatever the field type, so numeric values become
					// keys in their string form.
					value = vectorLayer.ReadStringAttribute(i, fieldIndex);
					// The hashtable acts as a set, so each distinct string yields exactly one
					// symbol.
					if (!valuesTable.Contains(value))
					{
						valuesTable.Add(value, null);
					}
				}
			}
			TMLSymbolType symbolType = TMLSymbolType.Point;
			if (vectorLayer.GetShapeType() == TMLGGeometryType.Multipolyline)
			{
				symbolType = TMLSymbolType.Line;
			}
			else if (vectorLayer.GetShapeType() == TMLGGeometryType.Polygon)
			{
				symbolType = TMLSymbolType.Fill;
			}
			// A new Random on each call, so every generated unique renderer gets fresh colors.
			Random random = new Random();
			TMLLineSymbol symbol;
			// Hashtable key order is not the order of the shapes, so the symbol order is
			// arbitrary.
			foreach (string v in valuesTable.Keys)
			{
				symbol = uniqueRenderer.AddSymbol(v, symbolType) as TMLLineSymbol;
				// Each channel lies in 128..255, which keeps the random colors light; they differ
				// between runs.
				Color color = Color.FromArgb(128+random.Next(128), 128+random.Next(128), 128+random.Next(128));
				if (symbol is TMLPolygonSymbol)
				{
					(symbol as TMLPolygonSymbol).FillColor = color;
				}
				else
				{
					symbol.LineColor = color;
				}
			}
		}

		/// <summary>
		/// Rebuilds the field menu from the current layer, with one item per field in field order,
		/// then refreshes the renderer display. It runs again whenever VectorLayer changes.
		/// </summary>
		private void RefreshVectorLayer()
		{
			MenuItem newItem;
			// Handlers are detached before items are removed, so a rebuild never leaves a field
			// item clicked twice.
			while (layerFieldsContextMenu.MenuItems.Count > 0)
			{
				newItem = layerFieldsContextMenu.MenuItems [0];
				newItem.Click -= new EventHandler(this.miLayerFieldItem_Click);
				layerFieldsContextMenu.MenuItems.RemoveAt(0);
			}
			if (vectorLayer != null)
			{
				TMLField tmlField;
				int fieldsCount = vectorLayer.GetFieldsCount();
				for (int i = 0; i < fieldsCount; i++)
				{
					tmlField = vectorLayer.GetField(i);
					// Each item's Index equals its field index, which the click handler passes on
					// as the field to use.
					newItem = layerFieldsContextMenu.MenuItems.Add(tmlField.FieldName);
					TMLFieldType fieldType = tmlField.FieldType;
					// The check mark flags numeric fields, the ones that suit a range renderer;
					// other fields stay selectable.
					newItem.Checked = fieldType == TMLFieldType.Double || fieldType == TMLFieldType.Integer;
					newItem.Click += new EventHandler(this.miLayerFieldItem_Click);
				}
			}
			RefreshVectorRenderer();
		}

		/// <summary>
		/// Rebuilds the symbol list from the layer's current renderer. It also updates the type and
		/// field labels and checks the create-menu item matching the renderer kind. The list order
		/// follows the renderer's symbol indices, which EditSelectedRendererSymbol depends on.
		/// </summary>
		private void RefreshVectorRenderer()
		{
			rendererSymbolsListView.Items.Clear();
			ListViewItem[] items;
			int count;
			if (vectorLayer != null)
			{
				TMLVectorRenderer renderer = vectorLayer.GetVectorRenderer();
				TMLRendererType rendererType = renderer.GetRendererType();
				// Shows the enum member name, such as Range, as the renderer type.
				rendererTypeLabel.Text = rendererType.ToString();
				miCreateRangeRenderer.Checked = (rendererType == TMLRendererType.Range);
				miCreateSimpleRenderer.Checked = (rendererType == TMLRendererType.Simple);
				miCreateUniqueRenderer.Checked = (rendererType == TMLRendererType.Unique);
				if (rendererType == TMLRendererType.Range)
				{
					TMLVectorRangeRenderer rangeRenderer = renderer as TMLVectorRangeRenderer;
					fieldNameLabel.Text = rangeRenderer.GetFieldName();
					count = rangeRenderer.GetCount();
					items = new ListViewItem [count];
					for (int i = 0; i < count; i++)
					{
						// The label shows a half-open interval, lower bound excluded and upper
						// included.
						items [i] = new ListViewItem(string.Format("({0} ... {1}]", rangeRenderer.GetMinimum(i), rangeRenderer.GetMaximum(i)));
					}
				}
				else if (rendererType == TMLRendererType.Unique)
				{
					TMLVectorUniqueRenderer uniqueRenderer = renderer as TMLVectorUniqueRenderer;
					fieldNameLabel.Text = uniqueRenderer.GetFieldName();
					count = uniqueRenderer.GetCount();
					items = new ListViewItem [count];
					for (int i = 0; i < count; i++)
					{
						items [i] = new ListViewItem(string.Format("'{0}'", uniqueRenderer.GetKey(i)));
					}
				}
				else
				{
					fieldNameLabel.Text = string.Empty;
					items = new ListViewItem [0];
				}
				// Empty arrays, as for a Simple renderer, are not added, so the list stays
				// cleared.
				if (items.Length > 0)
				{
					rendererSymbolsListView.Items.AddRange(items);
				}
			}
			else
			{
				rendererTypeLabel.Text = string.Empty;
				fieldNameLabel.Text = string.Empty;
			}
			// Without a layer the list and the create and edit buttons are disabled, because their
			// handlers use the layer.
			bool hasVectorLayer = vectorLayer != null;
			rendererSymbolsListView.Enabled = hasVectorLayer;
			createNewRendererButton.Enabled = hasVectorLayer;
			editDefaultSymbolButton.Enabled = hasVectorLayer;
		}

		/// <summary>
		/// Designer-built setup; positions, sizes and texts come from the resource file through
		/// ApplyResources. The field menu starts empty here and is filled by RefreshVectorLayer.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLVectorRendererEditForm));
			this.buttonsPanel = new System.Windows.Forms.Panel();
			this.editDefaultSymbolButton = new System.Windows.Forms.Button();
			this.createNewRendererButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.rendererSymbolsGroupBox = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.fieldNameLabel = new System.Windows.Forms.Label();
			this.rendererTypeLabel = new System.Windows.Forms.Label();
			this.labelRendererLabel = new System.Windows.Forms.Label();
			this.rendererSymbolsListView = new System.Windows.Forms.ListView();
			this.rendererValueColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.createNewContextMenu = new System.Windows.Forms.ContextMenu();
			this.miCreateSimpleRenderer = new System.Windows.Forms.MenuItem();
			this.miCreateRangeRenderer = new System.Windows.Forms.MenuItem();
			this.miCreateUniqueRenderer = new System.Windows.Forms.MenuItem();
			this.layerFieldsContextMenu = new System.Windows.Forms.ContextMenu();
			this.buttonsPanel.SuspendLayout();
			this.rendererSymbolsGroupBox.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// buttonsPanel
			//
			this.buttonsPanel.AccessibleDescription = null;
			this.buttonsPanel.AccessibleName = null;
			resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
			this.buttonsPanel.BackgroundImage = null;
			this.buttonsPanel.Controls.Add(this.editDefaultSymbolButton);
			this.buttonsPanel.Controls.Add(this.createNewRendererButton);
			this.buttonsPanel.Controls.Add(this.closeButton);
			this.buttonsPanel.Font = null;
			this.buttonsPanel.Name = "buttonsPanel";
			//
			// editDefaultSymbolButton
			//
			this.editDefaultSymbolButton.AccessibleDescription = null;
			this.editDefaultSymbolButton.AccessibleName = null;
			resources.ApplyResources(this.editDefaultSymbolButton, "editDefaultSymbolButton");
			this.editDefaultSymbolButton.BackgroundImage = null;
			this.editDefaultSymbolButton.Font = null;
			this.editDefaultSymbolButton.Name = "editDefaultSymbolButton";
			this.editDefaultSymbolButton.Click += new System.EventHandler(this.editDefaultSymbolButton_Click);
			//
			// createNewRendererButton
			//
			this.createNewRendererButton.AccessibleDescription = null;
			this.createNewRendererButton.AccessibleName = null;
			resources.ApplyResources(this.createNewRendererButton, "createNewRendererButton");
			this.createNewRendererButton.BackgroundImage = null;
			this.createNewRendererButton.Font = null;
			this.createNewRendererButton.Name = "createNewRendererButton";
			this.createNewRendererButton.Click += new System.EventHandler(this.createNewRendererButton_Click);
			//
			// closeButton
			//
			this.closeButton.AccessibleDescription = null;
			this.closeButton.AccessibleName = null;
			resources.ApplyResources(this.closeButton, "closeButton");
			this.closeButton.BackgroundImage = null;
			this.closeButton.Font = null;
			this.closeButton.Name = "closeButton";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			//
			// rendererSymbolsGroupBox
			//
			this.rendererSymbolsGroupBox.AccessibleDescription = null;
			this.rendererSymbolsGroupBox.AccessibleName = null;
			resources.ApplyResources(this.rendererSymbolsGroupBox, "rendererSymbolsGroupBox");
			this.rendererSymbolsGroupBox.BackgroundImage = null;
			this.rendererSymbolsGroupBox.Controls.Add(this.panel1);
			this.rendererSymbolsGroupBox.Controls.Add(this.rendererSymbolsListView);
			this.rendererSymbolsGroupBox.Font = null;
			this.rendererSymbolsGroupBox.Name = "rendererSymbolsGroupBox";
			this.rendererSymbolsGroupBox.TabStop = false;
			//
			// panel1
			//
			this.panel1.AccessibleDescription = null;
			this.panel1.AccessibleName = null;
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackgroundImage = null;
			this.panel1.Controls.Add(this.fieldNameLabel);
			this.panel1.Controls.Add(this.rendererTypeLabel);
			this.panel1.Controls.Add(this.labelRendererLabel);
			this.panel1.Font = null;
			this.panel1.Name = "panel1";
			//
			// fieldNameLabel
			//
			this.fieldNameLabel.AccessibleDescription = null;
			this.fieldNameLabel.AccessibleName = null;
			resources.ApplyResources(this.fieldNameLabel, "fieldNameLabel");
			this.fieldNameLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.fieldNameLabel.Name = "fieldNameLabel";
			//
			// rendererTypeLabel
			//
			this.rendererTypeLabel.AccessibleDescription = null;
			this.rendererTypeLabel.AccessibleName = null;
			resources.ApplyResources(this.rendererTypeLabel, "rendererTypeLabel");
			this.rendererTypeLabel.Name = "rendererTypeLabel";
			//
			// labelRendererLabel
			//
			this.labelRendererLabel.AccessibleDescription = null;
			this.labelRendererLabel.AccessibleName = null;
			resources.ApplyResources(this.labelRendererLabel, "labelRendererLabel");
			this.labelRendererLabel.Font = null;
			this.labelRendererLabel.Name = "labelRendererLabel";
			//
			// rendererSymbolsListView
			//
			this.rendererSymbolsListView.AccessibleDescription = null;
			this.rendererSymbolsListView.AccessibleName = null;
			resources.ApplyResources(this.rendererSymbolsListView, "rendererSymbolsListView");
			this.rendererSymbolsListView.BackgroundImage = null;
			this.rendererSymbolsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									   this.rendererValueColumnHeader});
			this.rendererSymbolsListView.Font = null;
			this.rendererSymbolsListView.GridLines = true;
			this.rendererSymbolsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.rendererSymbolsListView.HideSelection = false;
			this.rendererSymbolsListView.Name = "rendererSymbolsListView";
			this.rendererSymbolsListView.View = System.Windows.Forms.View.Details;
			this.rendererSymbolsListView.DoubleClick += new System.EventHandler(this.rendererSymbolsListView_DoubleClick);
			//
			// rendererValueColumnHeader
			//
			resources.ApplyResources(this.rendererValueColumnHeader, "rendererValueColumnHeader");
			//
			// createNewContextMenu
			//
			this.createNewContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.miCreateSimpleRenderer,
																								  this.miCreateRangeRenderer,
																								  this.miCreateUniqueRenderer});
			resources.ApplyResources(this.createNewContextMenu, "createNewContextMenu");
			//
			// miCreateSimpleRenderer
			//
			resources.ApplyResources(this.miCreateSimpleRenderer, "miCreateSimpleRenderer");
			this.miCreateSimpleRenderer.Index = 0;
			this.miCreateSimpleRenderer.RadioCheck = true;
			this.miCreateSimpleRenderer.Click += new System.EventHandler(this.miCreateSimpleRenderer_Click);
			//
			// miCreateRangeRenderer
			//
			resources.ApplyResources(this.miCreateRangeRenderer, "miCreateRangeRenderer");
			this.miCreateRangeRenderer.Index = 1;
			this.miCreateRangeRenderer.RadioCheck = true;
			this.miCreateRangeRenderer.Click += new System.EventHandler(this.miCreateRangeRenderer_Click);
			//
			// miCreateUniqueRenderer
			//
			resources.ApplyResources(this.miCreateUniqueRenderer, "miCreateUniqueRenderer");
			this.miCreateUniqueRenderer.Index = 2;
			this.miCreateUniqueRenderer.RadioCheck = true;
			this.miCreateUniqueRenderer.Click += new System.EventHandler(this.miCreateUniqueRenderer_Click);
			//
			// layerFieldsContextMenu
			//
			resources.ApplyResources(this.layerFieldsContextMenu, "layerFieldsContextMenu");
			//
			// TMLVectorRendererEditForm
			//
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.rendererSymbolsGroupBox);
			this.Controls.Add(this.buttonsPanel);
			this.Font = null;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TMLVectorRendererEditForm";
			this.ShowInTaskbar = false;
			this.buttonsPanel.ResumeLayout(false);
			this.rendererSymbolsGroupBox.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The renderer-kind menu opens at the top-left corner of the create button.
		/// </summary>
		private void createNewRendererButton_Click(object sender, System.EventArgs e)
		{
			createNewContextMenu.Show(createNewRendererButton, new Point(0, 0));
		}

		private void miLayerFieldItem_Click(object sender, EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			// The renderer kind comes from the menu item clicked just before this field menu,
			// which stores it in rendererType.
			if (rendererType == TMLRendererType.Range)
			{
				CreateRangeRenderer(mi.Index);
			}
			else 
			{
				CreateUniqueRenderer(mi.Index);
			}
		}

		private void miCreateSimpleRenderer_Click(object sender, EventArgs e)
		{
			CreateSimpleRenderer();
		}

		/// <summary>
		/// The button is disabled while no layer is set, so vectorLayer is present whenever this
		/// handler runs.
		/// </summary>
		private void editDefaultSymbolButton_Click(object sender, EventArgs e)
		{
			symbolEditDialog.Symbol = vectorLayer.GetVectorRenderer().GetDefaultSymbol();
			if (symbolEditDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				wasModified = true;
			}
		}

		/// <summary>
		/// Closing goes through OnClosed, which sets DialogResult to OK if anything changed.
		/// </summary>
		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The kind must be stored before the field menu appears, since miLayerFieldItem_Click
		/// reads it.
		/// </summary>
		private void miCreateRangeRenderer_Click(object sender, EventArgs e)
		{
			rendererType = TMLRendererType.Range;
			layerFieldsContextMenu.Show(createNewRendererButton, new Point(0, 0));
		}

		/// <summary>
		/// Same as the range item, but the field click will build a unique-value renderer.
		/// </summary>
		private void miCreateUniqueRenderer_Click(object sender, EventArgs e)
		{
			rendererType = TMLRendererType.Unique;
			layerFieldsContextMenu.Show(createNewRendererButton, new Point(0, 0));
		}

		/// <summary>
		/// The selection check meets EditSelectedRendererSymbol's need for a selected row; a
		/// double-click on empty space does nothing.
		/// </summary>
		private void rendererSymbolsListView_DoubleClick(object sender, EventArgs e)
		{
			if (rendererSymbolsListView.SelectedIndices.Count > 0)
			{
				EditSelectedRendererSymbol();
			}
		}
	}
}
