/*
 * Edits a value-based renderer: the user picks a field of a vector layer, generates one randomly
 * coloured symbol per unique value, and can then adjust the list. SetRendererSettings loads a
 * renderer and the layer, and GetRendererSettings writes the edited state back. The generation and
 * edit flags report whether the list was generated and whether anything changed since loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control {
	public class ValueRendererEditor : System.Windows.Forms.UserControl {
		private System.Windows.Forms.Panel pnlRenderer;
		private System.Windows.Forms.Label lblRendererName;
		private System.Windows.Forms.TextBox txtRendererName;
		private System.Windows.Forms.ImageList ilsFieldType;
		private System.Windows.Forms.Button btnValueGenerate;
		private System.Windows.Forms.Label lblValueField;
		private ComboBoxImage cboImgValueField;
		private SymbolList symListValue;
		private System.ComponentModel.IContainer components;

		private VectorLayer vectorLayerVar;
		/// <summary>
		/// Set when the symbol list was filled for a chosen field, either by loading a renderer
		/// with a field or by generating one.
		/// </summary>
		private bool isGeneratedVar;
		private bool isChangedVar;

		public ValueRendererEditor() {
			InitializeComponent();
			isGeneratedVar = false;
			isChangedVar = false;
		}

		public bool IsGenerated {
			get { return isGeneratedVar; }
		}

		public bool IsChanged {
			// Edits made inside the symbol list count as well as the editor's own changes.
			get { return (isChangedVar || symListValue.IsChanged); }
		}

		#region get/set renderer's settings

		public virtual void GetRendererSettings(ValueRenderer valueRenderer) {
			valueRenderer.RendererName = txtRendererName.Text;
			// The combo index is one more than the field index, so combo index 0 stores -1.
			valueRenderer.FieldIndex = (short)(cboImgValueField.SelectedIndex - 1);
			// Values is rebuilt from scratch, so its order follows the symbol list.
			valueRenderer.Values.Clear();
			for(short i = 0; i < symListValue.SymbolItemsCount; i++) {
				ValueRendererNode valueRendererNode = new ValueRendererNode();
				valueRendererNode.Name = symListValue[i].Name;
				valueRendererNode.Value = symListValue[i].Value;
				valueRendererNode.Symbol = symListValue[i].Symbol;
				valueRenderer.Values.Add(valueRendererNode);
			}
		}

		public virtual void SetRendererSettings(VectorLayer vectorLayer, ValueRenderer valueRenderer) {
			this.txtRendererName.Text = valueRenderer.RendererName;
			RendererEditor.FillComboWithFields(vectorLayer.Fields, cboImgValueField, false);

			// The field is selected before the list is filled, because the selection-change
			// handler clears the symbol list.
			this.cboImgValueField.SelectedIndex = valueRenderer.FieldIndex + 1;
			this.symListValue.ClearSymbolList();
			for(short i = 0; i < valueRenderer.Values.Count; i++) {
				this.symListValue.AddSymbolItem(valueRenderer.Values[i].Symbol, valueRenderer.Values[i].Name, valueRenderer.Values[i].Value);
			}

			if(valueRenderer.FieldIndex >= 0) {
				isGeneratedVar = true;
			}

			// The layer is kept for btnValueGenerate_Click, so this method must run before a
			// generation.
			this.vectorLayerVar = vectorLayer;
		}

		#endregion

		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}

			base.Dispose (disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ValueRendererEditor));
			this.symListValue = new SymbolList();
			this.pnlRenderer = new System.Windows.Forms.Panel();
			this.lblRendererName = new System.Windows.Forms.Label();
			this.txtRendererName = new System.Windows.Forms.TextBox();
			this.ilsFieldType = new System.Windows.Forms.ImageList(this.components);
			this.cboImgValueField = new ComboBoxImage();
			this.btnValueGenerate = new System.Windows.Forms.Button();
			this.lblValueField = new System.Windows.Forms.Label();
			this.pnlRenderer.SuspendLayout();
			this.SuspendLayout();
			// 
			// symListValue
			// 
			this.symListValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.symListValue.Location = new System.Drawing.Point(8, 35);
			this.symListValue.Name = "symListValue";
			this.symListValue.Size = new System.Drawing.Size(258, 176);
			this.symListValue.TabIndex = 0;
			// 
			// pnlRenderer
			// 
			this.pnlRenderer.Controls.AddRange(new System.Windows.Forms.Control[] {
																																							this.lblRendererName,
																																							this.txtRendererName});
			this.pnlRenderer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlRenderer.Name = "pnlRenderer";
			this.pnlRenderer.Size = new System.Drawing.Size(272, 32);
			this.pnlRenderer.TabIndex = 1;
			// 
			// lblRendererName
			// 
			this.lblRendererName.AutoSize = true;
			this.lblRendererName.Location = new System.Drawing.Point(228, 12);
			this.lblRendererName.Name = "lblRendererName";
			this.lblRendererName.Size = new System.Drawing.Size(39, 13);
			this.lblRendererName.TabIndex = 1;
			this.lblRendererName.Text = "Nazwa";
			// 
			// txtRendererName
			// 
			this.txtRendererName.Location = new System.Drawing.Point(8, 8);
			this.txtRendererName.Name = "txtRendererName";
			this.txtRendererName.Size = new System.Drawing.Size(216, 20);
			this.txtRendererName.TabIndex = 0;
			this.txtRendererName.Text = "";
			this.txtRendererName.TextChanged += new System.EventHandler(this.txtRendererName_TextChanged);
			// 
			// ilsFieldType
			// 
			this.ilsFieldType.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.ilsFieldType.ImageSize = new System.Drawing.Size(16, 16);
			this.ilsFieldType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsFieldType.ImageStream")));
			this.ilsFieldType.TransparentColor = System.Drawing.Color.Teal;
			// 
			// cboImgValueField
			// 
			this.cboImgValueField.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cboImgValueField.DrawImagesOnly = false;
			this.cboImgValueField.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cboImgValueField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboImgValueField.ImageList = this.ilsFieldType;
			this.cboImgValueField.ItemHeight = 18;
			this.cboImgValueField.Location = new System.Drawing.Point(8, 224);
			this.cboImgValueField.Name = "cboImgValueField";
			this.cboImgValueField.ShowItemTextInToolTip = true;
			this.cboImgValueField.Size = new System.Drawing.Size(160, 24);
			this.cboImgValueField.TabIndex = 7;
			this.cboImgValueField.SelectedIndexChanged += new System.EventHandler(this.cboImgValueField_SelectedIndexChanged);
			// 
			// btnValueGenerate
			// 
			this.btnValueGenerate.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnValueGenerate.Location = new System.Drawing.Point(208, 224);
			this.btnValueGenerate.Name = "btnValueGenerate";
			this.btnValueGenerate.Size = new System.Drawing.Size(56, 23);
			this.btnValueGenerate.TabIndex = 12;
			this.btnValueGenerate.Text = "Generuj";
			this.btnValueGenerate.Click += new System.EventHandler(this.btnValueGenerate_Click);
			// 
			// lblValueField
			// 
			this.lblValueField.AutoSize = true;
			this.lblValueField.Location = new System.Drawing.Point(170, 230);
			this.lblValueField.Name = "lblValueField";
			this.lblValueField.Size = new System.Drawing.Size(27, 13);
			this.lblValueField.TabIndex = 11;
			this.lblValueField.Text = "Pole";
			// 
			// ValueRendererEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																 this.btnValueGenerate,
																																 this.lblValueField,
																																 this.cboImgValueField,
																																 this.pnlRenderer,
																																 this.symListValue});
			this.Name = "ValueRendererEditor";
			this.Size = new System.Drawing.Size(272, 256);
			this.pnlRenderer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		private void btnValueGenerate_Click(object sender, System.EventArgs e) {
			Random colorGenerator = new Random();
			string value;
			
			// Same offset as above: a combo index of 0 gives -1, and generation is skipped.
			short selectedFieldIndex = (short)(this.cboImgValueField.SelectedIndex - 1);
			this.symListValue.ClearSymbolList();
			if(selectedFieldIndex >= 0) {
				string[] uniqueValues = vectorLayerVar.Fields[selectedFieldIndex].GetUniqueValues();
				if(uniqueValues.Length > 0) {
					MapLegendSymbol symbol;
					this.txtRendererName.Text = "Wartości";
					for(int i = 0; i < uniqueValues.Length; i++) {
						value = uniqueValues[i];
						switch(vectorLayerVar.Symbol.SymbolType) {
							case MapLegendSymbolType.Fill:
								// Each value gets its own copy of the layer's symbol, so
								// recolouring it leaves the layer's symbol as it was.
								symbol = new FillSymbol((FillSymbol)vectorLayerVar.Symbol);
								break;
							case MapLegendSymbolType.Line:
								symbol = new LineSymbol((LineSymbol)vectorLayerVar.Symbol);
								break;
							case MapLegendSymbolType.Point:
								symbol = new PointSymbol((PointSymbol)vectorLayerVar.Symbol);
								break;
							default:
								throw new MapLegendException("Nieznany typ symbolu!");
						}
						// Each channel is 20 plus Next(236), a value from 0 to 235, so it falls in
						// 20 to 255.
						symbol.Color = Color.FromArgb(20 + colorGenerator.Next(236), 20 + colorGenerator.Next(236), 20 + colorGenerator.Next(236));
						this.symListValue.AddSymbolItem(symbol, value, value);
					}
					isGeneratedVar = true;
				}
				else {
					isGeneratedVar = false;
				}
			}
			else {
				isGeneratedVar = false;
			}
			// Any press counts as a change, even when nothing was generated.
			isChangedVar = true;
		}

		#region cboImgValueField_SelectedIndexChanged event

		private void cboImgValueField_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Changing the field drops the current list, and it counts as a change only if that
			// list had been generated.
			this.symListValue.ClearSymbolList();
			if(isGeneratedVar) {
				isChangedVar = true;
				isGeneratedVar = false;
			}
		}

		#endregion

		#region txtRendererName_TextChanged event

		private void txtRendererName_TextChanged(object sender, System.EventArgs e) {
			// A rename counts as a change only after a generation.
			if(isGeneratedVar) {
				isChangedVar = true;
			}
		}

		#endregion
	}
}
