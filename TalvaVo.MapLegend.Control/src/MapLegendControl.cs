using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using TalvaVo.MapLegend.Core;


namespace TalvaVo.MapLegend.Control
{
	/// <summary>
	/// C# map legend control.
	/// </summary>
	public class MapLegendControl : UserControl
	{
		#region Variables

		private short activeLayerIndexVar = -1;


		private MapLegendTree mapLegendTreeVar;
		private MapLegendTreeOps mapLegendTreeOpsVar;
		private TreeNodeType selectedNodeTypeVar;


		private short selectedRendererIndexVar = -1;
		private short selectedSymbolIndexVar = -1;


		private SymbolImageGenerator symbolImgGenVar;
		private ImageListWorker imageListWorkerVar;
		private System.Windows.Forms.ImageList imageListDefaultVar;			// default images
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private MapLegendLayers mapLegendLayersVar;			// all map legend layers

		
		private FillSymbolStyle[] allowedFillSymbolStyles;	// allowed fill symbol styles
		private LineSymbolStyle[] allowedLineSymbolStyles;	// allowed line symbol styles
		private PointSymbolStyle[] allowedPointSymbolStyles;// allowed point symbol styles
		private bool allowLabelBackgroundColor;				// allow label background color
		private bool invertLayersOrder;						// invert layers order before
			// drowing on the map

		
		private MouseButtons mouseBtnVar;
		private int mouseDeltaVar;
		private int mouseXVar;
		private int mouseYVar;
		private bool visibilityToggledVar;


		#endregion
		/// <summary>
		/// MapLegendControl constructor.
		/// </summary>
		public MapLegendControl() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// init symbol styles
			allowedFillSymbolStyles = 
				(FillSymbolStyle[])Enum.GetValues(typeof(FillSymbolStyle));
			// Every enum value is allowed until a caller narrows these lists.
			allowedLineSymbolStyles = 
				(LineSymbolStyle[])Enum.GetValues(typeof(LineSymbolStyle));
			allowedPointSymbolStyles = 
				(PointSymbolStyle[])Enum.GetValues(typeof(PointSymbolStyle));
			
			// init properties
			allowLabelBackgroundColor = false;
			invertLayersOrder = true;

			// create map legend layers
			mapLegendLayersVar = new MapLegendLayers();

			// create map legend tree operations
			mapLegendTreeOpsVar = new MapLegendTreeOps(mapLegendTreeVar);

			// create symbol image generator
			symbolImgGenVar = new SymbolImageGenerator(imageListWorkerVar.ImageList);

			// assign default image list to map legend tree
			mapLegendTreeVar.ImageList = imageListWorkerVar.ImageList;
		}
		#region Public properties
		/// <summary>
		/// Returns selected layer nr.
		/// </summary>
		[Browsable(false)]
		public short ActiveLayerIndex
		{
			get
			{
				// The value is -1 when no node is selected.
				return activeLayerIndexVar;
			}
		}
		/// <summary>
		/// Event for handling changes in ActiveLayerIndexProperty.
		/// </summary>
		public event EventHandler ActiveLayerIndexChanged = null;

		/// <summary>
		/// Add vector layer.
		/// </summary>
		/// <param name="pVectorLayer">Vector layer</param>
		public void AddLayer(VectorLayer pVectorLayer)
		{
			AddLayer((MapLegendLayer)pVectorLayer);
		}
		/// <summary>
		/// Add raster layer.
		/// </summary>
		/// <param name="pRasterLayer">Raster layer</param>
		public void AddLayer(RasterLayer pRasterLayer)
		{
			AddLayer((MapLegendLayer)pRasterLayer);
		}
		/// <summary>
		/// Add map legend layer.
		/// </summary>
		private void AddLayer(MapLegendLayer pMapLegendLayer)
		{							
			MapLegendTreeNode lTreeNode = new MapLegendTreeNode(pMapLegendLayer);
		
			// for the vector layer, render the default symbol image
			if(pMapLegendLayer.LayerType == MapLegendLayerType.VectorLayer)
			{
				Image lImage = symbolImgGenVar.GenerateImage(pMapLegendLayer.Symbol);
				int lImageIndex = imageListWorkerVar.AddImage(lImage);
							
				lTreeNode.Nodes.Add(new MapLegendTreeNode(lImageIndex));
			}
			
			mapLegendTreeVar.BeginUpdate();
			if(mapLegendTreeVar.Nodes.Count!=0)
				mapLegendTreeVar.Nodes.Insert(0, lTreeNode);
			else
				mapLegendTreeVar.Nodes.Add(lTreeNode);
			mapLegendTreeVar.EndUpdate();

			// New tree nodes always go to the top of the tree. With inversion the layer is
			// appended to the list, so list index i maps to tree node Count - i - 1. Without
			// inversion both go to position 0 and the indices coincide. Example: after adding A,
			// B, C with inversion, the list is A, B, C and the tree shows C, B, A.
			if(mapLegendLayersVar.Count!=0 && !invertLayersOrder)
				mapLegendLayersVar.Insert(0, pMapLegendLayer);
			else
				mapLegendLayersVar.Add(pMapLegendLayer);

			FindSelection();							

			// draw layer renderers
			if(pMapLegendLayer.LayerType == MapLegendLayerType.VectorLayer)
			{
				for (short i=0; i<((VectorLayer)pMapLegendLayer).Renderers.Count; i++)
				{
					if(((VectorLayer)pMapLegendLayer).Renderers[i].RendererEnabled == true)
					{
						// draw all renderer nodes
						if(!invertLayersOrder)
							UpdateRenderersNodes(0);
						else
							UpdateRenderersNodes((short)(mapLegendLayersVar.Count - 1));
				
						break;
					}
				}
			}
		}
		/// <summary>
		/// Sets/gets allowed fill symbol styles.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FillSymbolStyle[] AllowedFillSymbolStyles
		{
			get
			{
				// The getter returns a copy, and the setter stores a copy of its input, so a
				// caller cannot change the stored array afterwards.
				FillSymbolStyle[] lSymbolStyles = 
					new FillSymbolStyle[allowedFillSymbolStyles.Length];
				Array.Copy(allowedFillSymbolStyles, lSymbolStyles, lSymbolStyles.Length);
				return lSymbolStyles;
			}

			set
			{
				// A null array throws, while an empty array is accepted and allows no style.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				allowedFillSymbolStyles = new FillSymbolStyle[value.Length];
				if(value.Length > 0)
				{
					Array.Copy(value, allowedFillSymbolStyles, allowedFillSymbolStyles.Length);
				}
			}
		}
		/// <summary>
		/// Sets/gets allowed line symbol styles.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LineSymbolStyle[] AllowedLineSymbolStyles
		{
			get
			{
				LineSymbolStyle[] lSymbolStyles = 
					new LineSymbolStyle[allowedLineSymbolStyles.Length];
				Array.Copy(allowedLineSymbolStyles, lSymbolStyles, lSymbolStyles.Length);
				return lSymbolStyles;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				allowedLineSymbolStyles = new LineSymbolStyle[value.Length];
				if(value.Length > 0)
				{
					Array.Copy(value, allowedLineSymbolStyles, allowedLineSymbolStyles.Length);
				}
			}
		}
		/// <summary>
		/// Sets/gets allowed point symbol styles.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointSymbolStyle[] AllowedPointSymbolStyles
		{
			get
			{
				PointSymbolStyle[] lSymbolStyles = 
					new PointSymbolStyle[allowedPointSymbolStyles.Length];
				Array.Copy(allowedPointSymbolStyles, lSymbolStyles, lSymbolStyles.Length);
				return lSymbolStyles;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				allowedPointSymbolStyles = new PointSymbolStyle[value.Length];
				if(value.Length > 0)
				{
					Array.Copy(value, allowedPointSymbolStyles, allowedPointSymbolStyles.Length);
				}
			}
		}
		/// <summary>
		/// Sets/gets information whether or not the label background is allowed
		/// in draw map legend.
		/// </summary>
		[DefaultValue(false)]
		public bool AllowLabelBackgroundColor
		{
			get
			{
				return allowLabelBackgroundColor;
			}
			set
			{
				if(allowLabelBackgroundColor!=value)
				{
					allowLabelBackgroundColor = value;
				}
			}
		}
		/// <summary>
		/// Sets/gets information whether or not the map legend layers order is
		/// inverted.
		/// </summary>
		[DefaultValue(true)]
		public bool InvertLayersOrder
		{
			get
			{
				return invertLayersOrder;
			}
			set
			{
				// Layers already added keep the positions given under the old value. Every later
				// index conversion reads the new value.
				invertLayersOrder = value;
			}
		}
		/// <summary>
		/// Gets layers.
		/// </summary>
		[Browsable(false)]
		public MapLegendLayers Layers
		{
			get
			{
				return mapLegendLayersVar;
			}
		}
		/// <summary>
		/// Event for handling changes in layer renderer.
		/// </summary>
		public event MapLegendEventHandler LayerRendererChanged = null;
		/// <summary>
		/// Event for handling changes in layer symbol.
		/// </summary>
		public event MapLegendEventHandler LayerSymbolChanged = null;
		/// <summary>
		/// Event for handling changes in layer visible.
		/// </summary>
		public event MapLegendEventHandler LayerVisibleChanged = null;
		/// <summary>
		/// Gets map legend background color.
		/// </summary>
		public Color MapLegendBackColor
		{
			get
			{
				return mapLegendTreeVar.BackColor;
			}
			set
			{
				if(mapLegendTreeVar.BackColor!=value)
				{
					mapLegendTreeVar.BackColor = value;
					this.BackColor = value;
				}
			}
		}
		/// <summary>
		/// Moves a layer from original to new location in the map legend.
		/// </summary>
		/// <param name="fromIndex">Original location index of the layer to move.</param>
		/// <param name="toIndex">New location index of the layer.</param>
		public void MoveLayer(short fromIndex, short toIndex)
		{
			if (fromIndex != toIndex)
			{						
				// reallocate layers
				mapLegendLayersVar.Move(fromIndex, toIndex);

				// The list is moved with the caller's indices, and then the indices are mirrored
				// for the tree. Example: with 5 layers, moving list index 0 to 3 moves tree node 4
				// to 1.
				if(invertLayersOrder)
				{
					int lLastIndex = mapLegendTreeVar.Nodes.Count;
					fromIndex = (short)(lLastIndex - fromIndex - 1);
					toIndex = (short)(lLastIndex - toIndex - 1);
				}
					
				// find last selected node and then select it again
				TreeNode lLastSelectedNode = mapLegendTreeVar.SelectedNode;
			
				// move tree node
				mapLegendTreeOpsVar.MoveNode(mapLegendTreeVar.Nodes, fromIndex, toIndex);

				// select last selected node
				if(lLastSelectedNode != null)
				{
					// Moving a node can change the tree's selection, so the node that was selected
					// before the move is selected again.
					mapLegendTreeVar.SelectedNode = lLastSelectedNode;
					FindSelection();
				}
			}
			
			// This runs even when nothing moved, so ActiveLayerIndex is recomputed after every
			// call. After a move it reflects the layer's new list index.
			FindSelection();
		}
		/// <summary>
		/// Remove layer.
		/// </summary>
		public void RemoveLayer(short layerIndex)
		{
			// The node is fetched while the tree still holds it. Its child images are freed before
			// the node leaves the tree.
			TreeNode lTreeNode = GetLayerTreeNode(layerIndex);

			mapLegendLayersVar.Remove(layerIndex);

			// remove node images
			RemoveNodeImages(lTreeNode);

			// remove tree node
			lTreeNode.Remove();

			FindSelection();
		}
		/// <summary>
		/// Updates the layer node.
		/// </summary>
		public void UpdateLayerNode(short layerIndex)
		{
			// Child 0 is the default symbol node that AddLayer creates for vector layers.
			MapLegendTreeNode lMapLegendTreeNode = GetLayerTreeNode(layerIndex);
			
			// set new default symbol image
			MapLegendTreeNode lSymbolNode = 
				lMapLegendTreeNode.Nodes[0] as MapLegendTreeNode;
			// remove previous symbol image
			imageListWorkerVar.RemoveImage(lSymbolNode.ImageIndex);
			// The old image is removed before the new one is added, and the new index can differ,
			// so both image indices are set again.
			Image lImage = symbolImgGenVar.GenerateImage(mapLegendLayersVar[layerIndex].Symbol);
			int lImageIndex = imageListWorkerVar.AddImage(lImage);
			lSymbolNode.ImageIndex = lImageIndex;
			lSymbolNode.SelectedImageIndex = lImageIndex;
		}
		/// <summary>
		/// Updates renderers nodes.
		/// </summary>
		public void UpdateRenderersNodes(short layerIndex)
		{
			MapLegendTreeNode lMapLegendTreeNode = GetLayerTreeNode(layerIndex);

			// EndUpdate sits in finally so that a failure while building nodes does not leave the
			// tree with painting suspended.
			mapLegendTreeVar.BeginUpdate();
			try
			{					
				// delete all nodes because new one might be inserted
				// but keep node number 0 (node with default symbol)
				if(lMapLegendTreeNode.Nodes.Count>1)
				{
					// The loop walks backwards so that removing a node does not shift the indices
					// still to be visited. It stops at 1, which keeps the default symbol node at
					// 0.
					for (short i=(short)(lMapLegendTreeNode.Nodes.Count-1); i>0; i--)
					{
						// remove node images
						RemoveNodeImages(lMapLegendTreeNode.Nodes[i]);

						// remove tree node
						lMapLegendTreeNode.Nodes[i].Remove();
					}
				}

				// for the vector layer, below renderers node,
				// find the existing renderers and generate appropriate nodes
				VectorLayer lVectorLayer = mapLegendLayersVar[layerIndex] as VectorLayer;
				if(lVectorLayer!=null)
				{
					// Nodes are added only for enabled renderers, in renderer order. FindSelection
					// relies on this order when it maps a renderer node back to its renderer.
					for (short i=0; i<lVectorLayer.Renderers.Count; i++)
					{
						MapLegendRenderer lMapLegendRenderer = lVectorLayer.Renderers[i];
						if(lMapLegendRenderer.RendererEnabled == true)
						{
							// set renderer node
							MapLegendTreeNode lMapLegendRendererNode = 
								this.GenerateRendererNode(lMapLegendRenderer);						

							// add renderer node
							lMapLegendTreeNode.Nodes.Add(lMapLegendRendererNode);
						}
					}
				}
			}
			finally
			{
				mapLegendTreeVar.EndUpdate();
			}	
		}
		#endregion
		#region Protected methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Raises ActiveLayerIndexChanged event.
		/// </summary>
		/// <param name="e">Raised event args</param>
		protected virtual void OnActiveLayerIndexChanged(EventArgs e)
		{
			if (ActiveLayerIndexChanged != null)
				ActiveLayerIndexChanged(this, e);
		}
		/// <summary>
		/// Raises BackColorChanged event of the MapLegendControl.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data</param>
		protected override void OnBackColorChanged(EventArgs e) 
		{
			base.OnBackColorChanged(e);
			// Setting MapLegendBackColor assigns this.BackColor again, which re-enters this
			// method. The recursion stops because the setter acts only when the tree's color
			// differs.
			MapLegendBackColor = this.BackColor;
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Finds selection of tree nodes and determines layer, symbol
		/// and renderer on which is selection made.
		/// </summary>
		private void FindSelection()
		{
			MapLegendTreeNode lMapLegendTreeNode = mapLegendTreeVar.SelectedNode as MapLegendTreeNode;
			
			// reset old selection
			selectedRendererIndexVar = -1;
			selectedSymbolIndexVar = -1;

			//if mapLegendTreeVar.SelectedNode is not defined, return
			if(lMapLegendTreeNode == null)
			{
				// With no selected node the active layer becomes -1, and the symbol and renderer
				// indices stay -1.
				SetActiveLayerIndex(-1);
				return;
			}
					
			// set last selected tree node type 
			selectedNodeTypeVar = lMapLegendTreeNode.LegendNodeType;

			short lLayerIndex = -1;
			MapLegendTreeNode lCurrentNode = lMapLegendTreeNode;
			do
			{
				switch(lCurrentNode.LegendNodeType)
				{
					case TreeNodeType.RasterLayerNode:
						lLayerIndex = (short)lCurrentNode.Index;
						break;
					case TreeNodeType.VectorLayerNode:
						lLayerIndex = (short)lCurrentNode.Index;
						break;
					case TreeNodeType.VectorLayerSymbolNode:
						selectedSymbolIndexVar = 0;
						break;
					case TreeNodeType.RendererNode:
						short rendNo = (-1);
						short layerIndex = SelectedLayerIndex(lCurrentNode);
						// Only enabled renderers get a tree node, and child 0 of a layer node is
						// the default symbol node, so the node's position is matched against a
						// count of enabled renderers only. Example: renderers [enabled, disabled,
						// enabled] and a renderer node at index 2 give Index - 1 = 1. Renderer 0
						// counts as 0, renderer 1 is skipped, and renderer 2 matches, so
						// selectedRendererIndexVar becomes 2.
						for (short i=0; i<((VectorLayer)mapLegendLayersVar[layerIndex]).Renderers.Count; i++)
						{
							MapLegendRenderer lMapLegendRenderer = ((VectorLayer)mapLegendLayersVar[layerIndex]).Renderers[i];
							if(((VectorLayer)mapLegendLayersVar[layerIndex]).Renderers[i].RendererEnabled == true)
							{
								if(lCurrentNode.Index - 1 == rendNo + 1)
								{
									selectedRendererIndexVar = i;
									break;
								}
								rendNo++;
							}
						}
						break;
					case TreeNodeType.RendererSymbolNode:
						selectedSymbolIndexVar = (short)lCurrentNode.Index;
						break;
				}

				// The walk goes up to the root. The layer index comes from the root node, and the
				// symbol and renderer indices come from the nodes on the way.
				lCurrentNode = (MapLegendTreeNode)lCurrentNode.Parent;

			} while(lCurrentNode != null);

			if(lLayerIndex >= 0)			
			{				
				// because layer order is inverted in the MapLegendTree
					
				if(invertLayersOrder)
				{
					// Here tree positions run opposite to list positions. Example: with 4 root
					// nodes, tree index 0 is layer 3 and tree index 3 is layer 0.
					int lLastIndex = mapLegendTreeVar.Nodes.Count;
					lLayerIndex = (short)(lLastIndex - lLayerIndex - 1);				
				}				
			}
						
			SetActiveLayerIndex(lLayerIndex);
		}
		/// <summary>
		/// Generates renderer node.
		/// </summary>
		/// <param name="renderer">Map legend renderer</param>
		private MapLegendTreeNode GenerateRendererNode(MapLegendRenderer renderer)
		{				
			MapLegendTreeNode lMapLegendRendererNode = 
				new MapLegendTreeNode(renderer);

			for (short i=0; i<renderer.SymbolCount; i++)
			{
				MapLegendSymbol lMapLegendSymbol = renderer.Symbol(i);

				Image lImage = symbolImgGenVar.GenerateImage(lMapLegendSymbol);
				int imageIndex = imageListWorkerVar.AddImage(lImage);

				MapLegendTreeNode lMapLegendRendererSymbolNode = 
					new MapLegendTreeNode(imageIndex, renderer.SymbolName(i));

				lMapLegendRendererNode.Nodes.Add(lMapLegendRendererSymbolNode);
			}

			return lMapLegendRendererNode;
		}
		/// <summary>
		/// GetLayerTreeNode.
		/// </summary>
		private MapLegendTreeNode GetLayerTreeNode(short layerIndex)
		{
			if(!invertLayersOrder)
				return mapLegendTreeVar.Nodes[layerIndex] as MapLegendTreeNode;
			else
				return mapLegendTreeVar.Nodes[mapLegendTreeVar.Nodes.Count - layerIndex - 1] as MapLegendTreeNode;
		}
		/// <summary>
		/// Removes node images.
		/// </summary>
		private void RemoveNodeImages(TreeNode treeNode)
		{
			TreeNodeCollection lTreeNodeCollection = treeNode.Nodes;
			
			for(int i=0; i < lTreeNodeCollection.Count; i++)
			{
				int imageIndex = lTreeNodeCollection[i].ImageIndex;
				// remove image
				if(imageListDefaultVar == null || imageIndex >= imageListDefaultVar.Images.Count)
				{
					imageListWorkerVar.RemoveImage(imageIndex);
				}

				// remove child nodes images
				RemoveNodeImages(lTreeNodeCollection[i]);
			}
		}
		/// <summary>
		/// Selects layer index.
		/// </summary>
		/// <param name="mapLegendTreeNode">Last selected map legend tree node.</param>
		/// <returns>Layer index.</returns>
		private short SelectedLayerIndex(MapLegendTreeNode mapLegendTreeNode)
		{
			MapLegendTreeNode lMapLegendTreeNode = mapLegendTreeNode;

			while(lMapLegendTreeNode.Parent!=null)
			{
				lMapLegendTreeNode = (MapLegendTreeNode)lMapLegendTreeNode.Parent;
			}

			// The root position is converted to a list index in the same way as in FindSelection.
			if(!invertLayersOrder)
				return (short)lMapLegendTreeNode.Index;
			else
				return (short)(mapLegendTreeVar.Nodes.Count - lMapLegendTreeNode.Index - 1);
		}
		/// <summary>
		/// Sets the active layer index.
		/// </summary>
		/// <param name="index">Active layer index.</param>
		private void SetActiveLayerIndex(short index)
		{
			// The event is raised only when the index actually changes.
			if (activeLayerIndexVar != index)
			{
				activeLayerIndexVar = index;
				OnActiveLayerIndexChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// Updates renderer node.
		/// </summary>
		private void UpdateRendererNode(short layerIndex, short renderIndex)
		{
			MapLegendTreeNode lMapLegendTreeNode = this.GetLayerTreeNode(layerIndex);
			// Child 0 is the default symbol node, so renderer n sits at child n + 1. This holds
			// only when every renderer before it is enabled and has a node.
			MapLegendTreeNode lMapLegendRendererNode = 
				(MapLegendTreeNode)lMapLegendTreeNode.Nodes[renderIndex + 1];
			
			MapLegendRenderer lMapLegendRenderer = 
				((VectorLayer)mapLegendLayersVar[layerIndex]).Renderers[renderIndex];

			mapLegendTreeVar.BeginUpdate();

			try
			{
				// first remove previous renderer node
				// remove node images
				RemoveNodeImages(lMapLegendRendererNode);

				// remove tree node
				lMapLegendRendererNode.Remove();
			
				if(lMapLegendRenderer.RendererEnabled == true)
				{
					// set renderer node
					lMapLegendRendererNode = 
						this.GenerateRendererNode(lMapLegendRenderer);						

					if(renderIndex == 0)
						lMapLegendTreeNode.Nodes.Add(lMapLegendRendererNode);
					else
						lMapLegendTreeNode.Nodes.Insert(renderIndex + 1, lMapLegendRendererNode);
				}

			}
			finally
			{
				mapLegendTreeVar.EndUpdate();
			}
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = 
				new System.Resources.ResourceManager(typeof(MapLegendControl));
			this.imageListDefaultVar = new System.Windows.Forms.ImageList(this.components);
			this.mapLegendTreeVar = new TalvaVo.MapLegend.Control.MapLegendTree();
			this.imageListWorkerVar = new ImageListWorker();
			this.SuspendLayout();
			// 
			// imageListDefaultVar
			// 
			this.imageListDefaultVar.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListDefaultVar.ImageSize = new System.Drawing.Size(27, 16);
			this.imageListDefaultVar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDefaultVar.ImageStream")));
			this.imageListDefaultVar.TransparentColor = System.Drawing.Color.Teal;
			// 
			// mapLegendTreeVar
			// 
			this.mapLegendTreeVar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mapLegendTreeVar.HideSelection = false;
			this.mapLegendTreeVar.ImageIndex = -1;
			this.mapLegendTreeVar.Name = "mapLegendTreeVar";
			this.mapLegendTreeVar.SelectedImageIndex = -1;
			this.mapLegendTreeVar.ShowPlusMinus = false;
			this.mapLegendTreeVar.ShowRootLines = false;
			this.mapLegendTreeVar.Size = new System.Drawing.Size(168, 248);
			this.mapLegendTreeVar.TabIndex = 0;
			this.mapLegendTreeVar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mapLegendTreeVar_MouseDown);
			this.mapLegendTreeVar.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.mapLegendTreeVar_AfterExpand);
			this.mapLegendTreeVar.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.mapLegendTreeVar_AfterCollapse);
			this.mapLegendTreeVar.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mapLegendTreeVar_AfterSelect);
			this.mapLegendTreeVar.Click += new System.EventHandler(this.mapLegendTreeVar_Click);
			this.mapLegendTreeVar.DoubleClick += new System.EventHandler(this.mapLegendTreeVar_DoubleClick);
			// 
			// imageListWorkerVar
			// 
			this.imageListWorkerVar.DefaultImageList = this.imageListDefaultVar;
			this.imageListWorkerVar.ImageSize = new System.Drawing.Size(27, 16);
			this.imageListWorkerVar.TransparentColor = System.Drawing.Color.Teal;
			// 
			// MapLegendControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.mapLegendTreeVar});
			this.Name = "MapLegendControl";
			this.Size = new System.Drawing.Size(168, 248);
			this.ResumeLayout(false);

		}
		#endregion
		#region Map legend tree methods
		/// <summary>
		/// Handles the MouseDown event of the mapLegendTreeVar control.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void mapLegendTreeVar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// These are stored because Click and AfterSelect carry no mouse position, and their
			// hit tests read these fields.
			mouseBtnVar = e.Button;
			mouseDeltaVar = e.Delta;			
			mouseXVar = e.X;
			mouseYVar = e.Y;
			visibilityToggledVar = false;
		}
		/// <summary>
		/// Handles the AfterSelect event of the mapLegendTree control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event arguments.</param>
		private void mapLegendTreeVar_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			FindSelection();
			
			// handle user selection (layer visibility, symbology or renderer)
			MapLegendTreeNode lMapLegendTreeNode = 
				(MapLegendTreeNode)mapLegendTreeVar.SelectedNode;

			// Only selection made with the mouse toggles visibility. Keyboard or code changes of
			// SelectedNode only update the selection state.
			if(lMapLegendTreeNode != null && e.Action == TreeViewAction.ByMouse)
			{
				switch(lMapLegendTreeNode.LegendNodeType)
				{
					case TreeNodeType.RasterLayerNode:
					case TreeNodeType.VectorLayerNode:
						int xp = lMapLegendTreeNode.Bounds.Left - 29;
						int yp = lMapLegendTreeNode.Bounds.Top + 2;
						// A 10 by 10 pixel area, 29 pixels left of the node bounds and 2 pixels
						// below its top, toggles visibility. Example: Bounds.Left 40 and Top 20
						// give xp 11 and yp 22, so x from 12 to 20 and y from 23 to 32 hit. The
						// coordinates come from the last MouseDown.
						if(mouseXVar > xp && mouseXVar < xp + 10 && mouseYVar > yp && mouseYVar <= yp + 10)
						{
							// determine on which layer is user selection 
							// and set layer visibility

							short layerIndex = SelectedLayerIndex(lMapLegendTreeNode);
							if(layerIndex >= 0)
							{
								visibilityToggledVar = true;
								mapLegendLayersVar[layerIndex].Visible = 
									!mapLegendLayersVar[layerIndex].Visible;

								// update image
								lMapLegendTreeNode.RefreshLayerImage(
									mapLegendLayersVar[layerIndex]);

								// raise event
								if(LayerVisibleChanged != null)
								{
									MapLegendEventArgs args = 
										new MapLegendEventArgs(lMapLegendTreeNode.Text, layerIndex);
									LayerVisibleChanged(this, args);
								}
							}
						}

						break;
					default:
						break;
				}
			}
		}
		private void mapLegendTreeVar_Click(object sender, System.EventArgs e)
		{
			// handle user selection (layer visibility, symbology or renderer)
			MapLegendTreeNode lMapLegendTreeNode = 
				(MapLegendTreeNode)mapLegendTreeVar.SelectedNode;

			if(lMapLegendTreeNode != null && !visibilityToggledVar)
			{
				switch(lMapLegendTreeNode.LegendNodeType)
				{
					case TreeNodeType.RasterLayerNode:
					case TreeNodeType.VectorLayerNode:
						int xp = lMapLegendTreeNode.Bounds.Left - 29;
						int yp = lMapLegendTreeNode.Bounds.Top + 2;
						// Click also fires when the selection does not change, which AfterSelect
						// does not. The hit area and the mouse coordinates are the same as in
						// AfterSelect.
						if(mouseXVar > xp && mouseXVar < xp + 10 && mouseYVar > yp && mouseYVar <= yp + 10)
						{
							// determine on which layer is user selection 
							// and set layer visibility

							short layerIndex = SelectedLayerIndex(lMapLegendTreeNode);
							if(layerIndex >= 0)
							{
								mapLegendLayersVar[layerIndex].Visible = 
									!mapLegendLayersVar[layerIndex].Visible;

								// update image
								lMapLegendTreeNode.RefreshLayerImage(
									mapLegendLayersVar[layerIndex]);

								// raise event
								if(LayerVisibleChanged != null)
								{
									MapLegendEventArgs args = 
										new MapLegendEventArgs(lMapLegendTreeNode.Text, layerIndex);
									LayerVisibleChanged(this, args);
								}
							}
						}

						break;
					default:
						break;
				}
			}
		}
		/// <summary>
		/// Handles the DoubleClick event of the MapLegendTree control.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void mapLegendTreeVar_DoubleClick(object sender, System.EventArgs e)
		{
			// This refreshes selectedRendererIndexVar, which the RendererSymbolNode case below
			// reads.
			FindSelection();

			MapLegendTreeNode lMapLegendTreeNode = 
				(MapLegendTreeNode)mapLegendTreeVar.SelectedNode;
			if(lMapLegendTreeNode == null)
				return;

			MapLegendEditor lMapLegendEditor = new MapLegendEditor();
			// activate modified symbol styles
			lMapLegendEditor.AllowedFillSymbolStyles = this.allowedFillSymbolStyles;
			lMapLegendEditor.AllowedLineSymbolStyles = this.allowedLineSymbolStyles;
			lMapLegendEditor.AllowedPointSymbolStyles = this.allowedPointSymbolStyles;

			bool lPageVisible = false;

			short layerIndex = this.SelectedLayerIndex(lMapLegendTreeNode);
			MapLegendLayer lMapLegendLayer = mapLegendLayersVar[layerIndex];

			// Only a vector layer symbol node or a renderer symbol node opens the dialog. Any
			// other node leaves lPageVisible false, and nothing is shown.
			switch(lMapLegendTreeNode.LegendNodeType)
			{
				case TreeNodeType.VectorLayerSymbolNode:
					lMapLegendEditor.PageNr = 1;
					lMapLegendEditor.RendererNr = 1;
					lPageVisible = true;
					break;
				case TreeNodeType.RendererSymbolNode:
					// The editor page follows the renderer type, and RendererNr is set only for
					// the page that takes it.
					switch(((VectorLayer)lMapLegendLayer).Renderers[selectedRendererIndexVar].RendererType)
					{
						case MapLegendRendererType.BasicLayerRenderer:
							lMapLegendEditor.PageNr = 1;
							lMapLegendEditor.RendererNr = 2;
							lPageVisible = true;
							break;
						case MapLegendRendererType.BasicRenderer:
							lMapLegendEditor.PageNr = 1;
							lMapLegendEditor.RendererNr = 3;
							lPageVisible = true;
							break;
						case MapLegendRendererType.ChartRenderer:
							lMapLegendEditor.PageNr = 4;
							lPageVisible = true;
							break;
						case MapLegendRendererType.RangeRenderer:
							lMapLegendEditor.PageNr = 3;
							lPageVisible = true;
							break;
						case MapLegendRendererType.UniqueValueRenderer:
							lMapLegendEditor.PageNr = 2;
							lPageVisible = true;
							break;
						default:
							lMapLegendEditor.PageNr = 1;
							lMapLegendEditor.RendererNr = 1;
							lPageVisible = true;
							break;
					}

					break;
			}						

			if(lPageVisible == true)
			{
				// set map legend dialog
				lMapLegendEditor.SetLayerSymbol(mapLegendLayersVar[layerIndex].Symbol);
				if(lMapLegendLayer.LayerType == MapLegendLayerType.VectorLayer)
				{
					for (short i=0; i<((VectorLayer)lMapLegendLayer).Renderers.Count; i++)
					{
						lMapLegendEditor.SetLayerRenderer((VectorLayer)lMapLegendLayer, 
							((VectorLayer)lMapLegendLayer).Renderers[i]);
					}
				}
			
				lMapLegendEditor.ShowDialog();

				// get map legend dialog
				if(lMapLegendEditor.IsAccepted == true)
				{				
					lMapLegendEditor.GetLayerSymbol(mapLegendLayersVar[layerIndex].Symbol);
					for (short i=0; i<((VectorLayer)lMapLegendLayer).Renderers.Count; i++)
					{
						lMapLegendEditor.GetLayerRenderer(
							((VectorLayer)lMapLegendLayer).Renderers[i]);
					}
				
					// A renderer change rebuilds the layer node and all renderer nodes and raises
					// only LayerRendererChanged. LayerSymbolChanged is raised only when the
					// renderers are unchanged.
					if(lMapLegendEditor.IsRendererChanged == true)
					{
						// update layer node
						this.UpdateLayerNode(layerIndex);
						// update renderers nodes
						this.UpdateRenderersNodes(layerIndex);

						// raise event
						if(LayerRendererChanged != null)
						{
							MapLegendEventArgs args = 
								new MapLegendEventArgs(lMapLegendTreeNode.Text, layerIndex);
							LayerRendererChanged(this, args);
						}
					}
					else if(lMapLegendEditor.IsLayerChanged == true)
					{
						// update layer node
						this.UpdateLayerNode(layerIndex);
								
						// raise event
						if(LayerSymbolChanged != null)
						{
							MapLegendEventArgs args = 
								new MapLegendEventArgs(lMapLegendTreeNode.Text, layerIndex);     
							LayerSymbolChanged(this, args);
						}
					}
				}
			}			
		}
		/// <summary>
		/// Handles the AfterCollapse event of the mapLegendTree control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="ea">The event arguments.</param>
		private void mapLegendTreeVar_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs ea)
		{
			// Renderer nodes whose image index is 1 keep it. Other renderer nodes switch to image
			// 2 when collapsed.
			MapLegendTreeNode lMapLegendTreeNode = 
				(MapLegendTreeNode)ea.Node;

			// if renderer is collapsed, and if there is more than default symbol image, 
			if(lMapLegendTreeNode.LegendNodeType == TreeNodeType.RendererNode && 
				ea.Node.ImageIndex != 1)
			{
				// change image in closed state
				ea.Node.ImageIndex = 2;
				ea.Node.SelectedImageIndex = 2;
			}
		}
		/// <summary>
		/// Handles the AfterExpand event of the mapLegendTree control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="ea">The event arguments.</param>
		private void mapLegendTreeVar_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs ea)
		{
			// Renderer nodes whose image index is 1 keep it. Other renderer nodes switch to image
			// 3 when expanded.
			MapLegendTreeNode lMapLegendTreeNode = 
				(MapLegendTreeNode)ea.Node;

			if(lMapLegendTreeNode.LegendNodeType == TreeNodeType.RendererNode && 
				ea.Node.ImageIndex != 1)
			{
				ea.Node.ImageIndex = 3;
				ea.Node.SelectedImageIndex = 3;
			}
		}
		#endregion
	}
}
