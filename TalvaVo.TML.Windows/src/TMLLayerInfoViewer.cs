namespace TalvaVo.TML.Windows
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using TalvaVo.TML.Windows.Forms;

    /// <summary>
    /// Provides a display information about the layer.
    /// </summary>
    [Category("Component")]
    public class TMLLayerInfoViewer : Component
    {
        /// <summary>
        /// Default coordinate number format
        /// </summary>
        public const string DefaultCoordinateNumberFormat = "0.00";
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Current active layer in MapView
        /// </summary>
        private TMLVectorLayerBase activeVectorLayer;
        /// <summary>
        /// Coordinate number format
        /// </summary>
        private string coordinateNumberFormat;
        /// <summary>
        /// Information viewer mode
        /// </summary>
        private TMLLayerInfoViewerMode infoViewerMode;
        /// <summary>
        /// Form displays information about the layer
        /// </summary>
        private TMLLayerRecordInfoForm layerRecordInfoForm;
        /// <summary>
        /// Map view
        /// </summary>
        private TMLMapView mapView;
        /// <summary>
        /// Search distance
        /// </summary>
        private int searchDistance;

        /// <summary>
        /// Occurs when the information viewer mode has been changed.
        /// </summary>
        public event EventHandler InfoViewerModeChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="TMLLayerInfoViewer"/> class.
        /// </summary>
        public TMLLayerInfoViewer()
        {
            this.InitializeComponent();
            this.activeVectorLayer = null;
            this.coordinateNumberFormat = DefaultCoordinateNumberFormat;
            this.infoViewerMode = TMLLayerInfoViewerMode.None;
            this.layerRecordInfoForm = null;
            this.mapView = null;
            // Default search distance of 4, matching the DefaultValue attribute on SearchDistance.
            this.searchDistance = 4;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TMLLayerInfoViewer"/> class.
        /// </summary>
        /// <param name="container">Parent container.</param>
        public TMLLayerInfoViewer(System.ComponentModel.IContainer container) : this()
		{
			//Required for Windows.Forms Class Composition Designer support
			container.Add(this);
        }
        
        /// <summary>
        /// Gets or sets coordinate number format.
        /// Default value is "0.00".
        /// </summary>
        /// <remarks>
        /// This property does not support the expression of some digits after the comma e.g. "#.###"
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">The exception that is thrown an attempt to assign a null value.</exception>
        public string CoordinateNumberFormat
        {
            get
            {
                return this.coordinateNumberFormat;
            }
            set
            {
                // A null format is rejected; an empty string is still accepted.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                if (coordinateNumberFormat != value)
                {
                    this.coordinateNumberFormat = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets Information viewer mode for MapView.
        /// Default value is TMLLayerInfoViewerMode.None (off)
        /// </summary>
        [DefaultValue(TMLLayerInfoViewerMode.None)]
        public TMLLayerInfoViewerMode InfoViewerMode
        {
            get
            {
                return this.infoViewerMode;
            }
            set
            {
                this.SetInfoViewerMode(value);
            }
        }
        /// <summary>
        /// Gets or sets MapView.
        /// </summary>
        [DefaultValue(null)]
        public TMLMapView MapView
        {
            get
            {
                return this.mapView;
            }
            set
            {
                this.SetTMLMapView(value);
            }
        }
        /// <summary>
        /// Gets or sets search distance for the IdLayerObject mode
        /// </summary>
        [DefaultValue(4)]
        public int SearchDistance
        {
            get
            {
                return this.searchDistance;
            }
            set
            {
                // Zero is allowed and is passed to the form as is.
                if (value < 0)
                {
                    throw new ArgumentException("The search distance can not be less than zero!");
                }
                if (searchDistance != value)
                {
                    searchDistance = value;
                }
            }
        }
        
        /// <summary>
        /// Releases all resources used by this <see cref="TMLLayerInfoViewer"/>.
        /// </summary>
        /// <param name="disposing">Indicates whether the managed resources to be disposed. This parameter is "true" if the called method Dispose(); or False, if the method is called from the destructor defaults</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (layerRecordInfoForm != null)
                {
                    try
                    {
                        // The finally block clears the reference even if closing throws, so a
                        // failed close is not retried on a later Dispose.
                        CloseLayerInfoForm();
                    }
                    finally
                    {
                        layerRecordInfoForm = null;
                    }
                }
                SetTMLMapView(null);
                if ( components != null )
                {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Raises the <see cref="InfoViewerModeChanged"/> event.
        /// </summary>
		protected virtual void OnInfoViewerModeChanged(EventArgs e)
		{
			if (InfoViewerModeChanged != null)
            {
				InfoViewerModeChanged(this, e);
            }
		}

        /// <summary>
        /// Closes the info viewer form. Its release. Disus ownership between anchor and the form owner.
        /// </summary>
        private void CloseLayerInfoForm()
        {
            if (layerRecordInfoForm != null)
            {
                // The Closing handler cancels every close. It has to be detached first or Close()
                // here would only hide the form.
                this.layerRecordInfoForm.Closing -= this.layerRecordInfoForm_Closing;
                this.layerRecordInfoForm.Close();
                // Clearing Owner unlinks the form from the owner window, so the owner no longer
                // holds it.
                this.layerRecordInfoForm.Owner = null;
                this.layerRecordInfoForm = null;
            }
        }
        /// <summary>
        /// Sets the item information viewer mode for the map.
        /// </summary>
        private void SetInfoViewerMode(TMLLayerInfoViewerMode mode)
        {
            if (infoViewerMode != mode)
            {
                this.infoViewerMode = mode;
                if (this.infoViewerMode != TMLLayerInfoViewerMode.None)
                {
                    if (this.mapView != null)
                    {
                        // Info mode and a map tool are exclusive. Turning the tool off raises
                        // MapToolModeChanged, but that handler acts only when a tool is on, so
                        // this causes no recursion.
                        this.mapView.MapToolMode = TMLMapToolMode.None;
                    }
                }
                else 
                {
                    if (layerRecordInfoForm != null)
                    {
                        // The form is hidden, not closed, so a later click can reuse it.
                        this.layerRecordInfoForm.Hide();
                    }
                }
                this.OnInfoViewerModeChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Assigns a TMLMapView the mapView variable.
        /// </summary>
        /// <param name="mapViewCtrl">Associated map view</param>
        private void SetTMLMapView(TMLMapView mapViewCtrl)
        {
            if (mapView != mapViewCtrl)
            {
                if (mapView != null)
                {
                    mapView.ActiveVectorLayerIndexChanged -= mapView_ActiveVectorLayerIndexChanged;
                    mapView.MapToolModeChanged -= mapView_MapViewModeChanged;
                    mapView.MapViewMouseDown -= mapView_MapViewMouseDown;
                }
                mapView = mapViewCtrl;
                if (mapView != null)
                {
                    mapView.ActiveVectorLayerIndexChanged += mapView_ActiveVectorLayerIndexChanged;
                    mapView.MapToolModeChanged += mapView_MapViewModeChanged;
                    mapView.MapViewMouseDown += mapView_MapViewMouseDown;
                }
                // The info form belongs to the old map view, so it is closed on every change of
                // view.
                UpdateByMapView();
            }
        }
        /// <summary>
        /// Create, if this is necessary, and displays the form with information about a layer in mode anchor. 
        /// </summary>
        /// <param name="x">Horizontal coordinate.</param>
        /// <param name="y">Vertical coordinate.</param>
        private void ShowLayerInfoForm(int x, int y)
        {
            if (mapView != null)
            {
                if (layerRecordInfoForm == null)
                {
                    layerRecordInfoForm = new TMLLayerRecordInfoForm();
                    layerRecordInfoForm.Closing += this.layerRecordInfoForm_Closing;
                    // Owner is the map view's form, so the info form stays above it and is
                    // minimized with it. FindForm can return null if the view is not yet on a
                    // form.
                    layerRecordInfoForm.Owner = mapView.FindForm();
                    layerRecordInfoForm.MapView = mapView;
                }
                // The format is copied on every show, so a change to CoordinateNumberFormat takes
                // effect on the next click.
                layerRecordInfoForm.CoordinateNumberFormat = coordinateNumberFormat;
                layerRecordInfoForm.ShowParams(x ,y, searchDistance);
            }
        }
        /// <summary>
        /// Update the object state in accordance with the state of the item - the current layer.
        /// </summary>
        private void UpdateByActiveVectorLayer()
        {
            if (mapView != null)
            {
                int activeVectorLayerIndex = mapView.ActiveVectorLayerIndex;
                // Index -1 means no active layer; the previous activeVectorLayer is then left
                // unchanged.
                if ((mapView != null) && (activeVectorLayerIndex != -1))
                {
                    this.activeVectorLayer = mapView.Map.GetVectorLayer(activeVectorLayerIndex);
                }
            }
            else
            {
                activeVectorLayer = null;
            }
        }
        /// <summary>
        /// Update the object state in accordance with the state of <see cref="TMLMapView"/>.
        /// </summary>
        private void UpdateByMapView()
        {
            CloseLayerInfoForm();
            UpdateByActiveVectorLayer();
        }

        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
		
        #region Events
        /// <summary>
        /// Occurs when the user closes the layer information form. Closing the form is not possible, hide only.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void layerRecordInfoForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            layerRecordInfoForm.ClearVectorLayer();
            layerRecordInfoForm.Visible = false;
            // Cancelling keeps the form alive so it can be shown again. Only CloseLayerInfoForm,
            // which detaches this handler, really closes it.
            e.Cancel = true;
        }
        /// <summary>
        /// Occurs when the vector layer is activated.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void mapView_ActiveVectorLayerIndexChanged(object sender, System.EventArgs e)
        {
            UpdateByActiveVectorLayer();
        }
        /// <summary>
        /// Occurs when the user clicks the MapView.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void mapView_MapViewMouseDown(object sender, MouseEventArgs e)
        {
            // Only left clicks in IdLayerObject mode open the info form; all other clicks are
            // ignored here.
            if ((this.infoViewerMode == TMLLayerInfoViewerMode.IdLayerObject) && (e.Button == MouseButtons.Left))
            {
                ShowLayerInfoForm(e.X, e.Y);
            }
        }
        /// <summary>
        /// Occurs when mode of a <see cref="TMLMapView"/> object is changed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void mapView_MapViewModeChanged(object sender, EventArgs e)
        {
            // Selecting any map tool turns info mode off, which also hides the info form.
            if (mapView.MapToolMode != TMLMapToolMode.None)
            {
                SetInfoViewerMode(TMLLayerInfoViewerMode.None);
            }
        }
        #endregion
    }
}
