namespace TalvaVo.TML.Windows
{
    using System;
    using System.Collections;
    using System.ComponentModel;
   
    /// <summary>
    /// Encapsulates and manages map extents history for <see cref="TMLMapView"/>. 
    /// It enables the forward, backward and cleanup of all extensions history.
    /// </summary>
    [Category("Component")]
    public class TMLMapExtentExplorer : Component
    {
        /// <summary>
        /// Maximum history capacity of the default list of extents.
        /// </summary>
        private const int MAXIMUM_CAPACITY_DEF = 12;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Current index in extent list
        /// </summary>
        private int currentExtentIndex;
        /// <summary>
        /// List of extents
        /// </summary>
        private ArrayList extentList;
        /// <summary>
        /// Associated <see cref="TMLMapView"/>
        /// </summary>
        private TMLMapView mapView;
        /// <summary>
        /// Map extents history capacity.
        /// </summary>
        private int extentListCapacity;

        /// <summary>
        /// Occurs when the extent history of the map has been changed.
        /// </summary>
        public event EventHandler ExtentListChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="TMLMapExtentExplorer"/> class.
        /// </summary>
        public TMLMapExtentExplorer()
        {
            this.InitializeComponent();
            // -1 means the history is empty; CurrentExtent returns TMLRectangle.Zero and
            // PreviousExtentsCount returns 0 while it holds.
            currentExtentIndex = -1;
            this.extentListCapacity = MAXIMUM_CAPACITY_DEF;
            // The list starts with room for twice the default capacity, so adding one extent past
            // the limit and trimming it back does not grow the list.
            this.extentList = new ArrayList(MAXIMUM_CAPACITY_DEF * 2);
            this.mapView = null;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TMLMapExtentExplorer"/> class.
        /// </summary>
        /// <param name="container">Parent container.</param>
        public TMLMapExtentExplorer(System.ComponentModel.IContainer container) : this()
		{
			//Required for Windows.Forms Class Composition Designer support
			container.Add(this);
        }
        
        /// <summary>
        /// A current extent of the associated map.
        /// If the MapView property is not set, the property returns the TMLRectangle.Zero.
        /// </summary>
        [Browsable(false)]
        public TMLRectangle CurrentExtent
        {
            get
            {
                // An index of -1 means the history is empty, so there is no entry to read.
                if (currentExtentIndex < 0) return TMLRectangle.Zero;
                return (TMLRectangle) extentList[currentExtentIndex];
            }
        }
        /// <summary>
        /// Index of the current extent in the list of the map extents. 
        /// If the MapView property is not set, the property returns the -1.
        /// </summary>
        [Browsable(false)]
        public int CurrentExtentIndex
        {
            get
            {
                return currentExtentIndex;
            }
        }

        /// <summary>
        /// Gets or sets map extents history capacity. The default value is 12.
        /// </summary>
        [DefaultValue(MAXIMUM_CAPACITY_DEF)]
        public int ExtentListCapacity
        {
            get
            {
                return this.extentListCapacity;
            }
            set
            {
                // A capacity of 0 would let UpdateToExtentListCapacity remove every entry, leaving
                // currentExtentIndex pointing past the end of the list.
                if (value < 1)
                {
                    throw new ArgumentException("Wartość nie może być mniejsza od 1!");
                }
				if (extentListCapacity != value)
				{
					this.extentListCapacity = value;
					// Lowering the capacity trims the history at once; raising it restores nothing
					// that was already dropped.
					this.UpdateToExtentListCapacity();
				}
            }
        }
        /// <summary>
        /// Current number of extents in the list of the map extents.
        /// </summary>
        [Browsable(false)]
        public int ExtentsCount
        {
            get
            {
                return extentList.Count;
            }
        }
        /// <summary>
        /// Gets or sets associated map view.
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
        /// Number of extents on the next in the list of the map extents. 
        /// If the MapView property is not set, the property returns the 0.
        /// </summary>
        [Browsable(false)]
        public int NextExtentsCount
        {
            get
            {
                // With an empty history the index is -1, so this gives 0 - 0 = 0. With 5 entries
                // and index 2 it gives 5 - 3 = 2.
                return extentList.Count - (this.currentExtentIndex + 1);
            }
        }
        /// <summary>
        /// Number of extents on the previouse in the list of the map extents.
        /// If the MapView property is not set, the property returns the 0.
        /// </summary>
        [Browsable(false)]
        public int PreviousExtentsCount
        {
            get
            {
                if (currentExtentIndex < 0) return 0;
                return this.currentExtentIndex;
            }
        }

        /// <summary>
        /// Clears the entire extent history of the map.
        /// </summary>
        public void Clear()
        {
            this.ClearAllExtents();
            // Without a map view there is no extent to seed the history with, so it stays empty
            // and the index stays -1.
            if (this.mapView != null)
            {
                this.AddCurrentExtent();
            }
            this.OnExtentListChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Changes the extents of the map and changes the current ExtentIndex on next in the extent list of the map.
        /// </summary>
        public void ToNextExtent()
        {
            ToNextExtent(1);
        }
        /// <summary>
        /// Changes the extents of the map and changes the current ExtentIndex on designated by the nextNumber of extents in the extent list of the map.
        /// </summary>
        /// <param name="nextNumber">Specifies how many extents to move forward. It must be: 1 &lt;= next &lt;= NextExtentsCount</param>
        public void ToNextExtent(int nextNumber)
        {
            // Zero or negative steps are rejected, so the backward direction is reached only
            // through ToPreviousExtent.
            if (nextNumber <= 0) throw new ArgumentException("Liczba powinna być większa od zera!", "nextNumber");
            if (nextNumber > this.NextExtentsCount) throw new ArgumentOutOfRangeException("nextNumber");
            // Without a map view the arguments are still checked but nothing moves, and no event
            // is raised.
            if (mapView != null)
            {
                currentExtentIndex += nextNumber;
                // Setting the extent raises MapExtentChanged. Detaching first stops
                // AddCurrentExtent from recording the revisited extent and cutting off the forward
                // history.
                mapView.MapExtentChanged -= mapView_MapExtentChanged;
                try
                {
                    mapView.Map.SetExtent(this.CurrentExtent);
                    mapView.RedrawMapView();
                }
                finally
                {
                    // The handler is reattached even if SetExtent or RedrawMapView throws, so
                    // later user changes are still recorded.
                    mapView.MapExtentChanged += mapView_MapExtentChanged;
                }
                this.OnExtentListChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Changes the extents of the map and changes the current ExtentIndex on previous in the extent list of the map.
        /// </summary>
        public void ToPreviousExtent()
        {
            ToPreviousExtent(1);
        }
        /// <summary>
        /// Changes the extents of the map and changes the current ExtentIndex on designated by the prevNumber of extents in the extent list of the map.
        /// </summary>
        /// <param name="prevNumber">Specifies how many extents to move backward. It must be: 1 &lt;= next &lt;= PreviousExtentsCount</param>
        public void ToPreviousExtent(int prevNumber)
        {
            if (prevNumber <= 0) throw new ArgumentException("Liczba powinna być większa od zera!", "prevNumber");
            // The index cannot go below 0; for example, with index 3 at most 3 steps back are
            // allowed.
            if (prevNumber > this.PreviousExtentsCount) throw new ArgumentOutOfRangeException("prevNumber");
			if (mapView != null)
			{
                currentExtentIndex -= prevNumber;
                // Detached for the same reason as in ToNextExtent: navigating back must not be
                // recorded as a new extent.
                mapView.MapExtentChanged -= mapView_MapExtentChanged;
                try
                {
                    mapView.Map.SetExtent(this.CurrentExtent);
                    mapView.RedrawMapView();
                }
                finally
                {
                    mapView.MapExtentChanged += mapView_MapExtentChanged;
                }
                this.OnExtentListChanged(EventArgs.Empty);
			}
        }

        /// <summary>
        /// Releases all resources used by this <see cref="TMLMapExtentExplorer"/>.
        /// </summary>
        /// <param name="disposing">Indicates whether the managed resources to be disposed. This parameter is "true" if the called method Dispose(); or False, if the method is called from the destructor defaults</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks MapExtentChanged so the map view keeps no reference to this component
                // after disposal.
                this.SetTMLMapView(null);
                if ( components != null )
                {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Raises the <see cref="ExtentListChanged"/> event.
        /// </summary>
		protected virtual void OnExtentListChanged(EventArgs e)
		{
			if (ExtentListChanged != null)
            {
				ExtentListChanged(this, e);
            }
		}
		
        /// <summary>
        /// Creates, before the current list of the map extents, new list of the map extents moved to the next. The index of the current extent points to the last extent in the list of extents.
        /// </summary>
        private void AddCurrentExtent()
        {
            TMLRectangle newExtent = this.mapView.MapExtent;
            // An extent whose width and height are both zero is not recorded.
            if (newExtent.Width != 0 || newExtent.Height != 0)
            {
                // Repeating the current extent is ignored, so the same extent never appears twice
                // in a row.
                if (currentExtentIndex < 0 || !this.CurrentExtent.Equals(newExtent))
                {
                    if (currentExtentIndex >= 0)
                    {
                        // A new extent recorded after moving back discards every forward entry, as
                        // browser history does.
                        while (NextExtentsCount > 0)
                        {
                            extentList.RemoveAt(currentExtentIndex + 1);
                        }
                    }
                    extentList.Add(newExtent);
                    currentExtentIndex++;
                    // Trimming runs after the append so the new entry is counted; it can shift
                    // currentExtentIndex down.
                    this.UpdateToExtentListCapacity();
                    // This event fires here, and Clear raises it a second time when it seeds the
                    // history.
                    OnExtentListChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Clears the entire extent list of the map. Sets the initial value for the current ExtentIndex.
        /// </summary>
        private void ClearAllExtents()
        {
            extentList.Clear();
            currentExtentIndex = -1;
        }
        /// <summary>
        /// Assigns a TMLMapView the mapView variable.
        /// </summary>
        /// <param name="mapViewCtrl">Associated map view</param>
        private void SetTMLMapView(TMLMapView mapViewCtrl)
        {
            if (this.mapView != mapViewCtrl)
            {
                if (this.mapView != null)
                {
                    this.mapView.MapExtentChanged -= this.mapView_MapExtentChanged;
                }
                this.mapView = mapViewCtrl;
                if (this.mapView != null)
                {
                    this.mapView.MapExtentChanged += this.mapView_MapExtentChanged;
                }
                // Any change of map view, including to null, resets the history so extents from
                // different views are never mixed.
                this.UpdateByTMLMapView();
            }
        }
        /// <summary>
        /// Update the object state in accordance with the state of <see cref="TMLMapView"/>.
        /// </summary>
        private void UpdateByTMLMapView()
        {
            this.Clear();
        }
        /// <summary>
        /// Deletes items in the extent list of the current map until the current number of items in extent list will be equal to the ExtentListCapacity. ExtentListCapacity Property determines the maximum number of extents of the extents list.
        /// </summary>
        private void UpdateToExtentListCapacity()
        {
            while (extentList.Count > extentListCapacity)
            {
                // Old entries are dropped from the front while the current entry is not the first.
                // With capacity 12, 13 entries and index 12, entry 0 is removed and the index
                // becomes 11.
                if (currentExtentIndex > 0)
                {
                    extentList.RemoveAt(0);
                    currentExtentIndex--;
                }
                else
                {
                    // Once the current entry is first, entries are dropped from the end, so the
                    // current entry itself is never removed.
                    extentList.RemoveAt(extentList.Count - 1);
                }
            }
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
        /// Occurs when the extent of the associated map has been changed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void mapView_MapExtentChanged(object sender, EventArgs e)
        {
            // Fires for every extent change except those made during ToNextExtent or
            // ToPreviousExtent, which detach this handler.
            this.AddCurrentExtent();
        }
        #endregion		
    }
}
