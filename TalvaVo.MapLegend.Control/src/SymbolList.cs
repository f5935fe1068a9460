/*
 * A list control that shows legend symbols, one row per symbol with an image, a name and a value.
 * It keeps a parallel ArrayList of SymbolListItem objects, so each row, its image and its item
 * share one index. Double-clicking a row opens OneSymbolEditor; an accepted edit updates the item,
 * its image and the row text. Renaming a row in place renames the item. Either kind of edit sets
 * IsChanged, and nothing here resets it.
 */
namespace TalvaVo.MapLegend.Control
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for SymbolList.
	/// </summary>
	public class SymbolList : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ColumnHeader colHeadSymbolName;
		private System.Windows.Forms.ColumnHeader colHeadSymbolValue;
		private System.Windows.Forms.ImageList ilsSymbolImage;

		private System.Windows.Forms.ListView lvwSymbolList;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private bool isChangedVar;
		/// <summary>
		/// Holds one SymbolListItem per ListView row at the same index as the row and its image;
		/// AddSymbolItem and ClearSymbolList keep the three in step.
		/// </summary>
		private System.Collections.ArrayList tabSymbolList = new System.Collections.ArrayList();

		public bool IsChanged
		{
			get
			{
				return isChangedVar;
			}
		}

		/// <summary>
		/// MultiSelect is off, so at most one row is selected; returns -1 when there is none.
		/// </summary>
		public short SelectedSymbolIndex
		{
			get
			{
				if (lvwSymbolList.SelectedIndices.Count!=0)
					return (short)lvwSymbolList.SelectedIndices[0];
				else
					return -1;
			}
		}

		public SymbolList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			isChangedVar = false;

		}

		public void AddSymbolItem(TalvaVo.MapLegend.Core.MapLegendSymbol symbol, string symbolName, string symbolValue)
		{
			SymbolListItem symbolListItem = new SymbolListItem(symbol, symbolName, symbolValue);
			AddSymbolItem(symbolListItem);
		}

		public void AddSymbolItem(SymbolListItem symbolItem)
		{
			string[] lvwTextItems = new string[2];
			lvwTextItems[0] = symbolItem.Name;
			lvwTextItems[1] = symbolItem.Value;

			// Each added symbol appends exactly one image, so the new row's image index is
			// Count-1: the third symbol added gets image 2.
			SymbolImageGenerator symbolImageGenerator = new SymbolImageGenerator(ilsSymbolImage);
			ilsSymbolImage.Images.Add(symbolImageGenerator.GenerateImage(symbolItem.Symbol));
			ListViewItem lvwItem = new ListViewItem(lvwTextItems, ilsSymbolImage.Images.Count-1); 
			lvwSymbolList.Items.Add(lvwItem);
			tabSymbolList.Add(symbolItem);
		}

		public SymbolListItem GetSymbolItem(short symbolIndex)
		{
			return this[symbolIndex];
		}

		public SymbolListItem this[short index]
		{
			get
			{
				// Indexes tabSymbolList directly, so an index outside 0 to Count-1 makes ArrayList
				// throw ArgumentOutOfRangeException.
				return (SymbolListItem)tabSymbolList[index];
			}
		}

		public void ClearSymbolList()
		{
			// Rows and images are cleared together, then the item list, so the next added symbol
			// starts again at index 0; IsChanged is left as it was.
			lvwSymbolList.BeginUpdate();
			lvwSymbolList.Items.Clear();
			ilsSymbolImage.Images.Clear();
			lvwSymbolList.EndUpdate();
			tabSymbolList.Clear();
		}

		public short SymbolItemsCount
		{
			get
			{
				return (short)lvwSymbolList.Items.Count;
			}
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lvwSymbolList = new System.Windows.Forms.ListView();
			this.colHeadSymbolValue = new System.Windows.Forms.ColumnHeader();
			this.colHeadSymbolName = new System.Windows.Forms.ColumnHeader();
			this.ilsSymbolImage = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// lvwSymbolList
			// 
			this.lvwSymbolList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.colHeadSymbolValue,
																							 this.colHeadSymbolName});
			this.lvwSymbolList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwSymbolList.FullRowSelect = true;
			this.lvwSymbolList.GridLines = true;
			this.lvwSymbolList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvwSymbolList.HideSelection = false;
			this.lvwSymbolList.LabelEdit = true;
			this.lvwSymbolList.LabelWrap = false;
			this.lvwSymbolList.MultiSelect = false;
			this.lvwSymbolList.Name = "lvwSymbolList";
			this.lvwSymbolList.Size = new System.Drawing.Size(258, 176);
			this.lvwSymbolList.SmallImageList = this.ilsSymbolImage;
			this.lvwSymbolList.TabIndex = 0;
			this.lvwSymbolList.View = System.Windows.Forms.View.Details;
			this.lvwSymbolList.DoubleClick += new System.EventHandler(this.lvwSymbolList_DoubleClick);
			this.lvwSymbolList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvwSymbolList_AfterLabelEdit);
			// 
			// colHeadSymbolValue
			// 
			this.colHeadSymbolValue.Text = "Opis";
			this.colHeadSymbolValue.Width = 138;
			// 
			// colHeadSymbolName
			// 
			this.colHeadSymbolName.Text = "Wartość";
			this.colHeadSymbolName.Width = 100;
			// 
			// ilsSymbolImage
			// 
			this.ilsSymbolImage.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.ilsSymbolImage.ImageSize = new System.Drawing.Size(27, 16);
			this.ilsSymbolImage.TransparentColor = System.Drawing.Color.Teal;
			// 
			// SymbolList
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.lvwSymbolList});
			this.Name = "SymbolList";
			this.Size = new System.Drawing.Size(258, 176);
			this.SizeChanged += new System.EventHandler(this.MOLegendSymbolList_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion


		private void lvwSymbolList_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs ea)
		{
			// A null Label means the edit was cancelled, so the name and IsChanged stay unchanged;
			// the editable label is the first column, which shows Name.
			if (ea.Label == null)
				return;
			this[(short)ea.Item].Name = ea.Label;
			isChangedVar = true;
		}

		/// <summary>
		/// Only the name and the symbol are copied back from the dialog; the value is shown but
		/// never written back.
		/// </summary>
		private void lvwSymbolList_DoubleClick(object sender, System.EventArgs ea)
		{
			short symbolIndex = this.SelectedSymbolIndex;
			if (symbolIndex >= 0)
			{
				OneSymbolEditor oneSymbolEditor = new OneSymbolEditor();
				oneSymbolEditor.SymbolName = ((SymbolListItem)tabSymbolList[symbolIndex]).Name;
				oneSymbolEditor.SymbolValue = ((SymbolListItem)tabSymbolList[symbolIndex]).Value;
				oneSymbolEditor.SetSymbol(((SymbolListItem)tabSymbolList[symbolIndex]).Symbol);					
				oneSymbolEditor.ShowDialog();
				if (oneSymbolEditor.IsAccepted)
				{
                    SymbolListItem symbolItem = this[symbolIndex];
					symbolItem.Name = oneSymbolEditor.SymbolName;
					oneSymbolEditor.GetSymbol(symbolItem.Symbol);

					SymbolImageGenerator symbolImageGenerator = new SymbolImageGenerator(ilsSymbolImage);
						// Replacing the image at the row's own index keeps the row's existing
						// image index valid.
						ilsSymbolImage.Images[symbolIndex] = symbolImageGenerator.GenerateImage(symbolItem.Symbol);

					ListViewItem lvwItem = lvwSymbolList.Items[symbolIndex]; 
					lvwItem.Text = oneSymbolEditor.SymbolName;
					
					this.isChangedVar = true;
				}
			}
		}

		private void MOLegendSymbolList_SizeChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
