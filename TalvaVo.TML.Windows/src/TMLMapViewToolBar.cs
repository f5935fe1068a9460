/*
 * A top-docked toolbar that sets a TMLMapView's tool mode and, when they are attached, a
 * TMLLayerInfoViewer's identify mode and a TMLMapExtentExplorer's previous and next extent
 * history. The three references are linked: assigning the viewer or the explorer also adopts its
 * map view, and drops the other companion if that one is bound to a different map view. Each
 * setter moves event subscriptions from the old object to the new one, then recomputes button
 * visibility and enabling through the EnableBy methods. Clicks are dispatched by button image
 * index, and mode-change events push the button that matches the current mode, so the toolbar
 * follows mode changes made elsewhere.
 */
namespace TalvaVo.TML.Windows 
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
	using System.ComponentModel;
	
    /// <summary>
    /// ToolBar of TMLMapView.
    /// </summary>
    public class TMLMapViewToolBar : UserControl 
	{
		/// <summary>
		/// Number of items in each extent drop-down; the item at index i steps i+1 extents, so the
		/// menus offer steps 1 to 8.
		/// </summary>
		private const int EXTENTS_MENU_ITEMS_COUNT_DEF = 8;

		private IContainer components;
		private ToolBar mapViewToolBar;
		private ImageList mapViewImageList;
		private ToolBarButton arrowToolBarButton;
		private ToolBarButton panToolBarButton;
		private ToolBarButton zoomInToolBarButton;
		private ToolBarButton zoomOutToolBarButton;
		private ToolBarButton centerViewToolBarButton;
		private ToolBarButton separator1ToolBarButton;
		private ToolBarButton idToolBarButton;
		private ToolBarButton separator2ToolBarButton;
		private ToolBarButton toPrevExtentToolBarButton;
		private ToolBarButton toNextExtentToolBarButton;
		private ContextMenu toPrevExtentContextMenu;
		private ContextMenu toNextExtentContextMenu;
		/// <summary>
		/// The single button currently shown pushed; only SetMapViewToolBarButton changes it.
		/// </summary>
		private ToolBarButton lastMapViewToolBarButton;

		private TMLLayerInfoViewer layerInfoViewer;
		private TMLMapView         mapView;
		private ToolBarButton      fullExtentToolBarButton;
		private TMLMapExtentExplorer mapExtentExplorer;

		public TMLMapViewToolBar()  : base()
		{
			InitializeComponent();

			lastMapViewToolBarButton = null;
			layerInfoViewer          = null;
			mapExtentExplorer        = null;
			mapView                  = null;

			this.Dock = DockStyle.Top;

			// Labels "&1" to "&8" make each digit the item's access key; the loops in
			// EnableByMapExtentsChanged index up to this same count minus one.
			for (int i = 0; i < EXTENTS_MENU_ITEMS_COUNT_DEF; i++) {
                string str = "&" + (i + 1);

				// Create the preview menuitems:
				toPrevExtentContextMenu.MenuItems.Add(str, new EventHandler(toPrevExtentMenuItem_Click));

				// Create the next menuitems:
				toNextExtentContextMenu.MenuItems.Add(str, new EventHandler(toNextExtentMenuItem_Click));
			}

			// Enable controls by MapView:
			EnableByMapView();
		}

		[DefaultValue(null)]
		public TMLLayerInfoViewer LayerInfoViewer {
			get { 
				return layerInfoViewer;
			}
			set { 
				SetLayerInfoViewer(value);
			}
		}

		[DefaultValue(null)]
		public TMLMapExtentExplorer MapExtentExplorer {
			get { 
				return mapExtentExplorer;
			}
			set { 
				SetMapExtentExplorer(value);
			}
		}

		/// <summary>
		/// Assigning MapView directly does not detach a viewer or explorer that is bound to another
		/// map view; only the other two setters do that check.
		/// </summary>
		[DefaultValue(null)]
		public TMLMapView MapView {
			get { 
				return mapView;
			}
			set { 
				SetMapView(value);
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The identify button is enabled only while there is an active vector layer, so an index
		/// of -1 disables it.
		/// </summary>
		private void EnableByActiveVectorLayerChanged() {
			if (mapView != null) {
				idToolBarButton.Enabled = mapView.ActiveVectorLayerIndex >= 0;
			}
		}

		/// <summary>
		/// Visibility is set first, and enabling is refreshed only when the group is shown.
		/// </summary>
		private void EnableByLayerInfoViewer() {
			// Enable toolbarButtons if layerInfoViewer not null:
			bool state = (mapView != null && layerInfoViewer != null); 
			separator1ToolBarButton.Visible = state;
			idToolBarButton.Visible         = state;

			if (state) {
				EnableByActiveVectorLayerChanged();
			}
		}

		private void EnableByMapExtentExplorer() {

			// Enable/Disable Controls when explorer not null:
			bool state = (mapExtentExplorer != null && mapView != null); 

			separator2ToolBarButton.Visible   = state;
			toPrevExtentToolBarButton.Visible = state;
			toNextExtentToolBarButton.Visible = state;

			if (state) {
				EnableByMapExtentsChanged();
			}
		}

		/// <summary>
		/// The first menu item (step 1) is never hidden; item i stays visible while i &lt; count.
		/// For example, 3 previous extents leave steps 1, 2 and 3 visible. With a count of 0 the
		/// button is disabled.
		/// </summary>
		private void EnableByMapExtentsChanged() {
			if (mapExtentExplorer != null) {

				// Previous extents:
				int prevExtCount = mapExtentExplorer.PreviousExtentsCount;
				toPrevExtentToolBarButton.Enabled = (prevExtCount > 0);

				if (prevExtCount > 0) {

					// Update menuitems:
					for (int i = 1; i < EXTENTS_MENU_ITEMS_COUNT_DEF; i++) {
						toPrevExtentContextMenu.MenuItems[i].Visible = (i < prevExtCount);
					}

					toPrevExtentToolBarButton.DropDownMenu = toPrevExtentContextMenu;
				}
				else {
					// The drop-down menu is replaced by an empty one when there is nothing to step
					// to (Mono does not accept null), so its arrow offers no list of stale steps.
					toPrevExtentToolBarButton.DropDownMenu = new ContextMenu();
				}

				// Next extents:
				int nextExtCount = mapExtentExplorer.NextExtentsCount;
				toNextExtentToolBarButton.Enabled = (nextExtCount > 0);

				if (nextExtCount > 0) {
					
					// Update menuitems:
					for (int i = 1; i < EXTENTS_MENU_ITEMS_COUNT_DEF; i++) {
						toNextExtentContextMenu.MenuItems[i].Visible = (i < nextExtCount);
					}

					toNextExtentToolBarButton.DropDownMenu = toNextExtentContextMenu;
				}
				else {
					toNextExtentToolBarButton.DropDownMenu = new ContextMenu();
				}
			}
		}

		/// <summary>
		/// Called from the constructor and SetMapView; it cascades into the explorer and viewer
		/// groups, so one call refreshes every button state.
		/// </summary>
		private void EnableByMapView() {
			bool state = (mapView != null);
			arrowToolBarButton.Enabled      = state;
			panToolBarButton.Enabled        = state;
			zoomInToolBarButton.Enabled     = state;
			zoomOutToolBarButton.Enabled    = state;
			centerViewToolBarButton.Enabled = state;

			// Enable toolbar by mapExtentExplorer and layerInfoViewer:
			EnableByMapExtentExplorer();
			EnableByLayerInfoViewer();
		}

		private void SetLayerInfoViewer(TMLLayerInfoViewer infoViewer) {
			// Returning early on the same reference ends the mutual calls when SetLayerInfoViewer
			// and SetMapExtentExplorer clear each other. Removing a newly built delegate works
			// because delegates compare equal by target and method.
			if (layerInfoViewer != infoViewer) {
				if (layerInfoViewer != null) {
					layerInfoViewer.InfoViewerModeChanged -= new System.EventHandler(this.layerInfoViewer_InfoViewerModeChanged);
				}

				layerInfoViewer = infoViewer;
				if (layerInfoViewer != null) {
                    layerInfoViewer.InfoViewerModeChanged += new System.EventHandler(this.layerInfoViewer_InfoViewerModeChanged);
				}

				// Try to set MapView:
				if (layerInfoViewer != null && layerInfoViewer.MapView != null) {
					SetMapView(layerInfoViewer.MapView);

					// Clear mapExtentExplorer if not with the same mapview:
					if (mapExtentExplorer != null && mapExtentExplorer.MapView != null && mapExtentExplorer.MapView != layerInfoViewer.MapView) {
						SetMapExtentExplorer(null);
					}

				}

				// Enable by layerInfoViewer
				EnableByLayerInfoViewer();
			}
		}

		private void SetMapExtentExplorer(TMLMapExtentExplorer extentExplorer) {
			if (mapExtentExplorer != extentExplorer) {
				if (mapExtentExplorer != null) {
					mapExtentExplorer.ExtentListChanged -= new EventHandler(this.mapExtentExplorer_ExtentListChanged);
				}

				mapExtentExplorer = extentExplorer;
				if (mapExtentExplorer != null) {
                    mapExtentExplorer.ExtentListChanged += new EventHandler(this.mapExtentExplorer_ExtentListChanged);
				}

				// Try to set MapView:
				if (mapExtentExplorer != null && mapExtentExplorer.MapView != null) {
					SetMapView(mapExtentExplorer.MapView);

					// Clear layerInfoViewer if not with the same mapview:
					if (layerInfoViewer != null && layerInfoViewer.MapView != null && layerInfoViewer.MapView != mapExtentExplorer.MapView) {
						SetLayerInfoViewer(null);
					}

				}

				// Enable by mapExtentExplorer
				EnableByMapExtentExplorer(); // 激活 extentExplorer
			}
		}

		private void SetMapView(TMLMapView mapViewCtrl) {
			if (mapView != mapViewCtrl) {
				// Unsubscribing before the reference is overwritten stops the old view's events
				// from updating this toolbar.
				if (mapView != null) {
					// Update events connector:
					mapView.ActiveVectorLayerIndexChanged -= new EventHandler(this.mapView_ActiveVectorLayerIndexChanged);
					mapView.MapToolModeChanged            -= new EventHandler(this.mapView_MapToolModeChanged);

				}

				mapView = mapViewCtrl;
				if (mapView != null) {
					// Update events connector:
                    mapView.ActiveVectorLayerIndexChanged += new EventHandler(this.mapView_ActiveVectorLayerIndexChanged);
                    mapView.MapToolModeChanged            += new EventHandler(this.mapView_MapToolModeChanged);
                }

				EnableByMapView();
			}
		}

		/// <summary>
		/// Works like a radio group: the previous button is released before the new one is pushed,
		/// and passing null releases all.
		/// </summary>
		private void SetMapViewToolBarButton(ToolBarButton button) {
			if (lastMapViewToolBarButton != button) {
				if (lastMapViewToolBarButton != null) {
					lastMapViewToolBarButton.Pushed = false;
				}

				lastMapViewToolBarButton = button;

				if (lastMapViewToolBarButton != null) {
					lastMapViewToolBarButton.Pushed = true;
				}
			}
		}

		private void UpdateMapViewToolBarButton() {
			// The map tool mode takes priority; when it is None, the identify button is pushed if
			// the viewer has a mode, otherwise the arrow. A mode that none of the cases names
			// leaves the pushed button unchanged.
			if (mapView != null && mapView.MapToolMode != TMLMapToolMode.None) {
				switch (mapView.MapToolMode) {
					case TMLMapToolMode.Pointer:
						SetMapViewToolBarButton(arrowToolBarButton);
						break;

					case TMLMapToolMode.PanView:
						SetMapViewToolBarButton(panToolBarButton);
						break;

					case TMLMapToolMode.ZoomIn:
						SetMapViewToolBarButton(zoomInToolBarButton);
						break;

					case TMLMapToolMode.ZoomOut:
						SetMapViewToolBarButton(zoomOutToolBarButton);
						break;

					case TMLMapToolMode.CenterView:
						SetMapViewToolBarButton(centerViewToolBarButton);
						break;
				} 
			}
			else if (layerInfoViewer != null && layerInfoViewer.InfoViewerMode != TMLLayerInfoViewerMode.None) {
				SetMapViewToolBarButton(idToolBarButton);
			}
			else {
				SetMapViewToolBarButton(arrowToolBarButton);
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLMapViewToolBar));
			this.mapViewToolBar = new System.Windows.Forms.ToolBar();
			this.arrowToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.panToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.zoomInToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.zoomOutToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.centerViewToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.fullExtentToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator1ToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.idToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator2ToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toPrevExtentToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toNextExtentToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.mapViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.toPrevExtentContextMenu = new System.Windows.Forms.ContextMenu();
			this.toNextExtentContextMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// mapViewToolBar
			// 
			this.mapViewToolBar.AutoSize = false;
			this.mapViewToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							  this.arrowToolBarButton,
																							  this.panToolBarButton,
																							  this.zoomInToolBarButton,
																							  this.zoomOutToolBarButton,
																							  this.centerViewToolBarButton,
																							  this.fullExtentToolBarButton,
																							  this.separator1ToolBarButton,
																							  this.idToolBarButton,
																							  this.separator2ToolBarButton,
																							  this.toPrevExtentToolBarButton,
																							  this.toNextExtentToolBarButton});
			this.mapViewToolBar.ButtonSize = new System.Drawing.Size(23, 23);
			this.mapViewToolBar.DropDownArrows = true;
			this.mapViewToolBar.ImageList = this.mapViewImageList;
			this.mapViewToolBar.Location = new System.Drawing.Point(0, 0);
			this.mapViewToolBar.Name = "mapViewToolBar";
			this.mapViewToolBar.ShowToolTips = true;
			this.mapViewToolBar.Size = new System.Drawing.Size(552, 29);
			this.mapViewToolBar.TabIndex = 0;
			this.mapViewToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mapViewToolBar_ButtonClick);
			// 
			// arrowToolBarButton
			// 
			this.arrowToolBarButton.ImageIndex = 0;
			// 
			// panToolBarButton
			// 
			this.panToolBarButton.ImageIndex = 1;
			// 
			// zoomInToolBarButton
			// 
			this.zoomInToolBarButton.ImageIndex = 2;
			// 
			// zoomOutToolBarButton
			// 
			this.zoomOutToolBarButton.ImageIndex = 3;
			// 
			// centerViewToolBarButton
			// 
			this.centerViewToolBarButton.ImageIndex = 4;
			// 
			// fullExtentToolBarButton
			// 
			this.fullExtentToolBarButton.ImageIndex = 5;
			// 
			// separator1ToolBarButton
			// 
			this.separator1ToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// idToolBarButton
			// 
			this.idToolBarButton.Enabled = false;
			this.idToolBarButton.ImageIndex = 6;
			// 
			// separator2ToolBarButton
			// 
			this.separator2ToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toPrevExtentToolBarButton
			// 
			this.toPrevExtentToolBarButton.Enabled = false;
			this.toPrevExtentToolBarButton.ImageIndex = 7;
			this.toPrevExtentToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// toNextExtentToolBarButton
			// 
			this.toNextExtentToolBarButton.Enabled = false;
			this.toNextExtentToolBarButton.ImageIndex = 8;
			this.toNextExtentToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// mapViewImageList
			// 
			this.mapViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mapViewImageList.ImageStream")));
			this.mapViewImageList.TransparentColor = System.Drawing.Color.Teal;
			// 
			// TMLMapViewToolBar
			// 
			this.Controls.Add(this.mapViewToolBar);
			this.Name = "TMLMapViewToolBar";
			this.Size = new System.Drawing.Size(552, 32);
			this.ResumeLayout(false);

		}

		private void mapViewToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			if (mapView != null) {
				// Actions are keyed by ImageIndex, so reordering images in the list changes what
				// each button does; every click is ignored while no map view is set.
				switch (e.Button.ImageIndex) {
					case 0: // "箭头"
						mapView.MapToolMode = TMLMapToolMode.Pointer;

						// "b_102_identify"
						if (layerInfoViewer != null) {
							layerInfoViewer.InfoViewerMode = TMLLayerInfoViewerMode.None;
						}
						break;

					case 1: // "上下左右箭头"
						mapView.MapToolMode = TMLMapToolMode.PanView;
						break;

					case 2: // "放大镜 +"
						mapView.MapToolMode = TMLMapToolMode.ZoomIn;
						break;

					case 3: // "放大镜 -"
						mapView.MapToolMode = TMLMapToolMode.ZoomOut;
						break;

					case 4: // "放大镜"
						mapView.MapToolMode = TMLMapToolMode.CenterView;
						break;

					case 5: // "world"
                        TMLRectangle rect = mapView.MapExtent; // refreshMap
						// The view is reset to the full extent only when the current extent has
						// nonzero height and width.
						if (rect.Height != 0 && mapView.MapExtent.Width != 0 ) {// 如果为空则不刷新
							mapView.Map.SetExtent(mapView.Map.GetFullExtent());
							mapView.RedrawMapView();
						}
						
						break;

					case 6: // "?"
						if (layerInfoViewer != null) {
							layerInfoViewer.InfoViewerMode = TMLLayerInfoViewerMode.IdLayerObject;
						}
						break;

					case 7: // Inverse back
						if (mapExtentExplorer != null) {
							// A button click always steps one extent; larger steps come from the
							// drop-down items.
							mapExtentExplorer.ToPreviousExtent(1);
						}
						break;

					case 8: // Inverse
						if (mapExtentExplorer != null) {
							mapExtentExplorer.ToNextExtent(1);
						}
						break;
				} 
			}
		}

		private void mapExtentExplorer_ExtentListChanged(object sender, EventArgs e) {
			EnableByMapExtentsChanged();
		}

		/// <summary>
		/// Only acts while a viewer is attached, because the identify button is hidden otherwise.
		/// </summary>
		private void mapView_ActiveVectorLayerIndexChanged(object sender, EventArgs e) {
			if (layerInfoViewer != null) {
				EnableByActiveVectorLayerChanged();
			}
		}

		private void mapView_MapToolModeChanged(object sender, EventArgs e) {
			UpdateMapViewToolBarButton();
		}

		private void toNextExtentMenuItem_Click(object sender, System.EventArgs e) {
			MenuItem menuItem = sender as MenuItem;
			// The item's position gives the step size, so the item at index 2 moves 3 extents.
			int step = menuItem.Index + 1;
			mapExtentExplorer.ToNextExtent(step);
		}

		private void toPrevExtentMenuItem_Click(object sender, System.EventArgs e) {
			MenuItem menuItem = sender as MenuItem;
			int step = menuItem.Index + 1;

			mapExtentExplorer.ToPreviousExtent(step);
		}

		private void layerInfoViewer_InfoViewerModeChanged(object sender, System.EventArgs e) {
			UpdateMapViewToolBarButton();
		}
    }
}
