/*
 * A modal dialog for editing one vector layer's legend. The caller loads settings with
 * SetLayerSymbol and SetLayerRenderer, shows the form, checks IsAccepted, then copies the edits
 * back with GetLayerSymbol and GetLayerRenderer. The Symbol tab stacks the single, value and range
 * editors at one spot, and the radio buttons choose which one is visible. The label, scale and
 * optional select tabs each hold their own editor. prvRendererNr records the renderer enabled at
 * load and actRendererNr the one written back, so IsRendererChanged is meaningful after
 * GetLayerRenderer has run.
 */
namespace TalvaVo.MapLegend.Control
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for MapLegendEditor.
	/// </summary>
	public class MapLegendEditor : System.Windows.Forms.Form
	{
		private bool isAcceptedVar;
		private bool isLayerChangedVar;
		private bool isRendererChangedVar;
		/// <summary>
		/// Renderer number enabled when settings were loaded, coded like RendererNr (1 single, 2
		/// value, 3 range); it stays 1 unless an enabled value or range renderer is passed to
		/// SetLayerRenderer.
		/// </summary>
		private short prvRendererNr;
		/// <summary>
		/// Set only when GetLayerRenderer writes back a value or range renderer whose radio button
		/// is checked; otherwise it keeps its earlier value, starting at 1.
		/// </summary>
		private short actRendererNr;
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.TabPage tabPageSymbol;
		private System.Windows.Forms.TabPage tabPageLabels;
		private System.Windows.Forms.TabPage tabPageScale;
		private System.Windows.Forms.TabPage tabPageSelect;
		private System.Windows.Forms.GroupBox groupBoxRendType;
		private System.Windows.Forms.Panel panelCmds;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.RadioButton rbRendRange;
		private System.Windows.Forms.RadioButton rbRendValue;
		private System.Windows.Forms.RadioButton rbRendSingle;
		private TalvaVo.MapLegend.Control.RangeRendererEditor rangeRendererEditor;
		private ValueRendererEditor valueRendererEditor;
		private LabelRendererEditor labelRendererEditor;
		private ScaleRendererEditor scaleRendererEditor;
		/// <summary>
		/// Created with the other controls but placed on a tab only by AddSelectTabPage.
		/// </summary>
		private SymbolEditor selectRendererEditor;
		private SymbolEditor layerSymbolEditor;
		private System.ComponentModel.Container components = null;

		public MapLegendEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			isLayerChangedVar = false;
			isRendererChangedVar = false;
			prvRendererNr = 1;
			actRendererNr = 1;
		}

		[
		System.ComponentModel.Browsable(false)
		]
		public TalvaVo.MapLegend.Core.FillSymbolStyle[] AllowedFillSymbolStyles
		{
			get
			{
				return layerSymbolEditor.AllowedFillSymbolStyles;
			}
			// Pushes the same style list to both symbol editors, so the layer and selection
			// symbols offer the same choices; the getter reads only the layer editor.
			set
			{
				layerSymbolEditor.AllowedFillSymbolStyles = value;
				selectRendererEditor.AllowedFillSymbolStyles = value;
			}
		}

		[
		System.ComponentModel.Browsable(false)
		]
		public TalvaVo.MapLegend.Core.LineSymbolStyle[] AllowedLineSymbolStyles
		{
			get
			{
				return layerSymbolEditor.AllowedLineSymbolStyles;
			}
			set
			{
				layerSymbolEditor.AllowedLineSymbolStyles = value;
				selectRendererEditor.AllowedLineSymbolStyles = value;
			}
		}

		[
		System.ComponentModel.Browsable(false)
		]
		public TalvaVo.MapLegend.Core.PointSymbolStyle[] AllowedPointSymbolStyles
		{
			get
			{
				return layerSymbolEditor.AllowedPointSymbolStyles;
			}
			set
			{
				layerSymbolEditor.AllowedPointSymbolStyles = value;
				selectRendererEditor.AllowedPointSymbolStyles = value;
			}
		}

		public bool AllowLabelBackgroundColor
		{
			get
			{
				return labelRendererEditor.AllowLabelBackgroundColor;
			}
			set
			{
				labelRendererEditor.AllowLabelBackgroundColor = value;
			}
		}

		/// <summary>
		/// Tabs map to 1 symbol, 2 labels, 3 select and 4 scale; the getter returns 1 for an
		/// unmatched tab, and the setter selects the Symbol tab for any value outside 1 to 4.
		/// </summary>
		public int PageNr
		{
			get
			{
				if (this.tabMain.SelectedTab == tabPageSymbol)
					return 1;
				else if (this.tabMain.SelectedTab == tabPageLabels)
					return 2;
				else if (this.tabMain.SelectedTab == tabPageSelect)
					return 3;
				else if (this.tabMain.SelectedTab == tabPageScale)
					return 4;
				else
					return 1;
			}
			set
			{
				if (value == 1)
					this.tabMain.SelectedTab = tabPageSymbol;
				else if (value == 2)
					this.tabMain.SelectedTab = tabPageLabels;
				else if (value == 3)
					this.tabMain.SelectedTab = tabPageSelect;
				else if (value == 4)
					this.tabMain.SelectedTab = tabPageScale;
				else
					this.tabMain.SelectedTab = tabPageSymbol;
			}
		}

		/// <summary>
		/// Coded 1 single, 2 value, 3 range; the getter reports 3 whenever neither single nor value
		/// is checked, and the setter maps every value except 1 and 2, such as 0 or 7, to range.
		/// Checking a button raises its CheckedChanged handler, which swaps the visible editor.
		/// </summary>
		public int RendererNr
		{
			get
			{
				if (rbRendSingle.Checked)
					return 1;
				else if (rbRendValue.Checked)
					return 2;
				else 
					return 3;
			}

			set
			{
				if (value == 1)
					rbRendSingle.Checked = true;
				else if (value == 2)
					rbRendValue.Checked = true;
				else 
					rbRendRange.Checked = true;
			}

		}

		public void SetLayerSymbol(TalvaVo.MapLegend.Core.MapLegendSymbol mapSymbol)
		{
			layerSymbolEditor.SetSymbolSettings(mapSymbol);
		}

		public void GetLayerSymbol(TalvaVo.MapLegend.Core.MapLegendSymbol mapSymbol)
		{
			layerSymbolEditor.GetSymbolSettings(mapSymbol);
		}

		/// <summary>
		/// Each case casts the renderer to the class matching its RendererType. Value and range
		/// select their radio button and set prvRendererNr only when enabled, so a layer with
		/// neither enabled stays on single (1). The select tab is added only for an enabled select
		/// renderer.
		/// </summary>
		public void SetLayerRenderer(TalvaVo.MapLegend.Core.VectorLayer vectorLayer, TalvaVo.MapLegend.Core.MapLegendRenderer renderer)
		{
			switch (renderer.RendererType)
			{
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Value:
					valueRendererEditor.SetRendererSettings(vectorLayer, (TalvaVo.MapLegend.Core.ValueRenderer)renderer);
					if (renderer.RendererEnabled)
					{
						rbRendValue.Checked = true;
						prvRendererNr = 2;
					}
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Range:
					rangeRendererEditor.SetRendererSettings(vectorLayer, (TalvaVo.MapLegend.Core.RangeRenderer)renderer);
					if (renderer.RendererEnabled)
					{
						rbRendRange.Checked = true;
						prvRendererNr = 3;
					}
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Label:
					labelRendererEditor.SetRendererSettings(vectorLayer, (TalvaVo.MapLegend.Core.LabelRenderer)renderer);
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Scale:
					scaleRendererEditor.SetRendererSettings(vectorLayer, (TalvaVo.MapLegend.Core.ScaleRenderer)renderer);
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Select:
					selectRendererEditor.SetSymbolSettings(((TalvaVo.MapLegend.Core.SelectRenderer)renderer).GetSymbol());
					if (renderer.RendererEnabled)
						AddSelectTabPage();
					break;
			}
		}

		/// <summary>
		/// The radio buttons decide the value and range cases: the checked one receives its
		/// editor's settings and is enabled, while the other is only disabled and keeps its old
		/// settings. Label, scale and select always copy their settings and leave RendererEnabled
		/// untouched.
		/// </summary>
		public void GetLayerRenderer(TalvaVo.MapLegend.Core.MapLegendRenderer renderer)
		{
			switch (renderer.RendererType)
			{
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Value:
					if (rbRendValue.Checked)
					{
						valueRendererEditor.GetRendererSettings((TalvaVo.MapLegend.Core.ValueRenderer)renderer);
						renderer.RendererEnabled = true;
						actRendererNr = 2;
					}
					else
						renderer.RendererEnabled = false;
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Range:
					if (rbRendRange.Checked)
					{
						rangeRendererEditor.GetRendererSettings((TalvaVo.MapLegend.Core.RangeRenderer)renderer);
						renderer.RendererEnabled = true;
						actRendererNr = 3;
					}
					else
						renderer.RendererEnabled = false;
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Label:
					labelRendererEditor.GetRendererSettings((TalvaVo.MapLegend.Core.LabelRenderer)renderer);
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Scale:
					scaleRendererEditor.GetRendererSettings((TalvaVo.MapLegend.Core.ScaleRenderer)renderer);
					break;
				case TalvaVo.MapLegend.Core.MapLegendRendererType.Select:
					selectRendererEditor.GetSymbolSettings(((TalvaVo.MapLegend.Core.SelectRenderer)renderer).GetSymbol());
					break;
			}
		}

		public bool IsAccepted
		{
			get
			{
				return isAcceptedVar;
			}
		}

		public bool IsLayerChanged
		{
			get
			{
				// Reads the layer editor's flag on every call; the field only caches the latest
				// answer.
				isLayerChangedVar = layerSymbolEditor.IsChanged;
				return isLayerChangedVar;
			}
		}

		public bool IsRendererChanged
		{
			get
			{
				// True if the renderer choice moved, e.g. loaded as value (2) and written back as
				// range (3), or if any editor reports a change, including the single-symbol
				// editor.
				isRendererChangedVar = 
					(prvRendererNr != actRendererNr) ||
					valueRendererEditor.IsChanged ||
					rangeRendererEditor.IsChanged ||
					selectRendererEditor.IsChanged ||
					scaleRendererEditor.IsChanged ||
					labelRendererEditor.IsChanged ||
					layerSymbolEditor.IsChanged;
				return isRendererChangedVar;
			}
		}

		/// <summary>
		/// Builds the select tab at run time with the same size and offsets as the designed pages
		/// and moves selectRendererEditor onto it; each call creates a new TabPage.
		/// </summary>
		private void AddSelectTabPage()
		{
			tabPageSelect = new TabPage("Selekcja");
			tabPageSelect.Controls.AddRange(new System.Windows.Forms.Control[] { selectRendererEditor });
			tabPageSelect.Size = new System.Drawing.Size(288, 310);
			tabPageSelect.Location = new System.Drawing.Point(4, 22);
			selectRendererEditor.Size = new System.Drawing.Size(272, 256);
			selectRendererEditor.Location = new System.Drawing.Point(8, 48);
			tabMain.TabPages.Add(tabPageSelect);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabMain = new System.Windows.Forms.TabControl();
			this.tabPageSymbol = new System.Windows.Forms.TabPage();
			this.layerSymbolEditor = new TalvaVo.MapLegend.Control.SymbolEditor();
			this.valueRendererEditor = new TalvaVo.MapLegend.Control.ValueRendererEditor();
			this.rangeRendererEditor = new TalvaVo.MapLegend.Control.RangeRendererEditor();
			this.groupBoxRendType = new System.Windows.Forms.GroupBox();
			this.rbRendRange = new System.Windows.Forms.RadioButton();
			this.rbRendValue = new System.Windows.Forms.RadioButton();
			this.rbRendSingle = new System.Windows.Forms.RadioButton();
			this.tabPageLabels = new System.Windows.Forms.TabPage();
			this.labelRendererEditor = new LabelRendererEditor();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleRendererEditor = new ScaleRendererEditor();
			this.panelCmds = new System.Windows.Forms.Panel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.selectRendererEditor = new SymbolEditor();
			this.tabMain.SuspendLayout();
			this.tabPageSymbol.SuspendLayout();
			this.groupBoxRendType.SuspendLayout();
			this.tabPageLabels.SuspendLayout();
			this.tabPageScale.SuspendLayout();
			this.panelCmds.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.tabPageSymbol);
			this.tabMain.Controls.Add(this.tabPageLabels);
			this.tabMain.Controls.Add(this.tabPageScale);
			this.tabMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabMain.Location = new System.Drawing.Point(0, 0);
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(296, 336);
			this.tabMain.TabIndex = 2;
			// 
			// tabPageSymbol
			// 
			this.tabPageSymbol.Controls.Add(this.layerSymbolEditor);
			this.tabPageSymbol.Controls.Add(this.valueRendererEditor);
			this.tabPageSymbol.Controls.Add(this.rangeRendererEditor);
			this.tabPageSymbol.Controls.Add(this.groupBoxRendType);
			this.tabPageSymbol.Location = new System.Drawing.Point(4, 22);
			this.tabPageSymbol.Name = "tabPageSymbol";
			this.tabPageSymbol.Size = new System.Drawing.Size(288, 310);
			this.tabPageSymbol.TabIndex = 0;
			this.tabPageSymbol.Text = "Symbol      ";
			// 
			// layerSymbolEditor
			// 
			this.layerSymbolEditor.Location = new System.Drawing.Point(8, 48);
			this.layerSymbolEditor.Name = "layerSymbolEditor";
			this.layerSymbolEditor.Size = new System.Drawing.Size(272, 256);
			this.layerSymbolEditor.TabIndex = 6;
			// 
			// valueRendererEditor
			// 
			this.valueRendererEditor.BackColor = System.Drawing.SystemColors.Control;
			this.valueRendererEditor.Location = new System.Drawing.Point(8, 48);
			this.valueRendererEditor.Name = "valueRendererEditor";
			this.valueRendererEditor.Size = new System.Drawing.Size(272, 256);
			this.valueRendererEditor.TabIndex = 5;
			this.valueRendererEditor.Visible = false;
			// 
			// rangeRendererEditor
			// 
			this.rangeRendererEditor.BackColor = System.Drawing.SystemColors.Control;
			this.rangeRendererEditor.Location = new System.Drawing.Point(8, 48);
			this.rangeRendererEditor.Name = "rangeRendererEditor";
			this.rangeRendererEditor.Size = new System.Drawing.Size(272, 256);
			this.rangeRendererEditor.TabIndex = 4;
			this.rangeRendererEditor.Visible = false;
			// 
			// groupBoxRendType
			// 
			this.groupBoxRendType.Controls.Add(this.rbRendRange);
			this.groupBoxRendType.Controls.Add(this.rbRendValue);
			this.groupBoxRendType.Controls.Add(this.rbRendSingle);
			this.groupBoxRendType.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBoxRendType.Location = new System.Drawing.Point(0, 0);
			this.groupBoxRendType.Name = "groupBoxRendType";
			this.groupBoxRendType.Size = new System.Drawing.Size(288, 40);
			this.groupBoxRendType.TabIndex = 0;
			this.groupBoxRendType.TabStop = false;
			// 
			// rbRendRange
			// 
			this.rbRendRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.rbRendRange.Location = new System.Drawing.Point(192, 16);
			this.rbRendRange.Name = "rbRendRange";
			this.rbRendRange.Size = new System.Drawing.Size(88, 16);
			this.rbRendRange.TabIndex = 2;
			this.rbRendRange.Text = "Przedziały";
			this.rbRendRange.CheckedChanged += new System.EventHandler(this.rbRendRange_CheckedChanged);
			// 
			// rbRendValue
			// 
			this.rbRendValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.rbRendValue.Location = new System.Drawing.Point(112, 16);
			this.rbRendValue.Name = "rbRendValue";
			this.rbRendValue.Size = new System.Drawing.Size(88, 16);
			this.rbRendValue.TabIndex = 1;
			this.rbRendValue.Text = "Wartości";
			this.rbRendValue.CheckedChanged += new System.EventHandler(this.rbRendValue_CheckedChanged);
			// 
			// rbRendSingle
			// 
			this.rbRendSingle.Checked = true;
			this.rbRendSingle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.rbRendSingle.Location = new System.Drawing.Point(16, 16);
			this.rbRendSingle.Name = "rbRendSingle";
			this.rbRendSingle.Size = new System.Drawing.Size(88, 16);
			this.rbRendSingle.TabIndex = 0;
			this.rbRendSingle.TabStop = true;
			this.rbRendSingle.Text = "Pojedynczy";
			this.rbRendSingle.CheckedChanged += new System.EventHandler(this.rbRendSingle_CheckedChanged);
			// 
			// tabPageLabels
			// 
			this.tabPageLabels.Controls.Add(this.labelRendererEditor);
			this.tabPageLabels.Location = new System.Drawing.Point(4, 22);
			this.tabPageLabels.Name = "tabPageLabels";
			this.tabPageLabels.Size = new System.Drawing.Size(288, 310);
			this.tabPageLabels.TabIndex = 1;
			this.tabPageLabels.Text = "Opis        ";
			// 
			// labelRendererEditor
			// 
			this.labelRendererEditor.Location = new System.Drawing.Point(8, 8);
			this.labelRendererEditor.Name = "labelRendererEditor";
			this.labelRendererEditor.Size = new System.Drawing.Size(272, 256);
			this.labelRendererEditor.TabIndex = 5;
			// 
			// tabPageScale
			// 
			this.tabPageScale.Controls.Add(this.scaleRendererEditor);
			this.tabPageScale.Location = new System.Drawing.Point(4, 22);
			this.tabPageScale.Name = "tabPageScale";
			this.tabPageScale.Size = new System.Drawing.Size(288, 310);
			this.tabPageScale.TabIndex = 2;
			this.tabPageScale.Text = "Widoczność";
			// 
			// scaleRendererEditor
			// 
			this.scaleRendererEditor.Location = new System.Drawing.Point(8, 8);
			this.scaleRendererEditor.Name = "scaleRendererEditor";
			this.scaleRendererEditor.Size = new System.Drawing.Size(272, 256);
			this.scaleRendererEditor.TabIndex = 0;
			// 
			// panelCmds
			// 
			this.panelCmds.Controls.Add(this.buttonCancel);
			this.panelCmds.Controls.Add(this.buttonOK);
			this.panelCmds.Location = new System.Drawing.Point(0, 336);
			this.panelCmds.Name = "panelCmds";
			this.panelCmds.Size = new System.Drawing.Size(296, 32);
			this.panelCmds.TabIndex = 4;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(220, 6);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(56, 22);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(150, 6);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(56, 22);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// selectRendererEditor
			// 
			this.selectRendererEditor.Location = new System.Drawing.Point(0, 0);
			this.selectRendererEditor.Name = "selectRendererEditor";
			this.selectRendererEditor.Size = new System.Drawing.Size(272, 256);
			this.selectRendererEditor.TabIndex = 0;
			// 
			// MapLegendEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 370);
			this.Controls.Add(this.panelCmds);
			this.Controls.Add(this.tabMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapLegendEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edytor Legendy";
			this.tabMain.ResumeLayout(false);
			this.tabPageSymbol.ResumeLayout(false);
			this.groupBoxRendType.ResumeLayout(false);
			this.tabPageLabels.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.panelCmds.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A checked value or range renderer must be generated, and a label field must be selected
		/// whichever tab is in use. A failing check shows a message and returns, so the dialog
		/// stays open and isAcceptedVar keeps its value.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (rbRendValue.Checked)
			{
				if (!valueRendererEditor.IsGenerated)
				{
					MessageBox.Show("Renderer 'Wartości' nie został wygenerowany");
					return;
				}
			}
			else if (rbRendRange.Checked)
			{
				if (!rangeRendererEditor.IsGenerated)
				{
					MessageBox.Show("Renderer 'Przedziały' nie został wygenerowany");
					return;
				}
			}

			if (!this.labelRendererEditor.IsFieldSelected)
			{
				MessageBox.Show("Pole etykiety nie zostało wybrane");
				return;
			}
			
			isAcceptedVar = true;
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            
			// isAcceptedVar becomes true only in buttonOK_Click, so closing the window any other
			// way also leaves it false.
			isAcceptedVar = false;
			this.Close();
		}

		/// <summary>
		/// The three editors share one location on the Symbol tab, so each handler shows exactly
		/// one of them and hides the other two.
		/// </summary>
		private void rbRendSingle_CheckedChanged(object sender, System.EventArgs e)
		{
			layerSymbolEditor.Visible = true;
			valueRendererEditor.Visible = false;
			rangeRendererEditor.Visible = false;
		}

		private void rbRendValue_CheckedChanged(object sender, System.EventArgs e)
		{
			valueRendererEditor.Visible = true;
			layerSymbolEditor.Visible = false;
			rangeRendererEditor.Visible = false;			
		}

		private void rbRendRange_CheckedChanged(object sender, System.EventArgs e)
		{
			rangeRendererEditor.Visible = true;
			layerSymbolEditor.Visible = false;
			valueRendererEditor.Visible = false;			
		}
	}
}
