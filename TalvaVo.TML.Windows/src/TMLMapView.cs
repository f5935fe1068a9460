/*
 * Shows a TMLMap as a Windows Forms user control and sends left-button mouse input to a swappable
 * map tool. RedrawMapView has the map draw into the off-screen bitmap mapViewBmp, and both picture
 * boxes display that bitmap. During a pan, the hidden pan box is laid over the map box and moved
 * through the internal PanImage and PanImageMove members. Units, scale-bar mode, extent and scale
 * are cached on the control and reach the map only once Initialize has sized it and attached the
 * control's handle. Every redraw re-reads the extent and scale and raises change events when they
 * differ.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows
{
    public class TMLMapView : System.Windows.Forms.UserControl
    {
        #region Constants

        private const int MINIMUM_ZOOM_TRACKING_SIZE = 6;

        #endregion

        #region Fields

        /// <summary>
        /// Docked to fill the control, so it receives the mouse, paint and drag events that drive
        /// the tools and the public MapView events.
        /// </summary>
        private PictureBox mapViewPictureBox;
        /// <summary>
        /// Hidden except during a pan, when it shows the same bitmap and is moved over the map box
        /// to preview the shifted view.
        /// </summary>
        private PictureBox panPictureBox;
        /// <summary>
        /// Tool that receives left-button mouse input and paints overlays; null when MapToolMode is
        /// None.
        /// </summary>
        private MapTool	mapTool;
        /// <summary>
        /// Edit tool kept alive across switches to navigation tools, so its overlay keeps painting;
        /// null outside edit tools.
        /// </summary>
        private MapTool	mapEditTool;
        /// <summary>
        /// Cached copy of the map's active layer index, -1 until UpdateActiveVectorLayerIndex reads
        /// a value from an initialized map.
        /// </summary>
        private int	activeVectorLayerIndex;
        private bool editMode = false;
        private System.ComponentModel.IContainer components;
        private event EventHandler ActiveVectorLayerIndexChangedEvent;
        private event EventHandler EditModeChangedEvent;
        private event EventHandler MapExtentChangedEvent;
        private event EventHandler MapToolModeChangedEvent;
        private event DragEventHandler MapViewDragDropEvent;
        private event DragEventHandler MapViewDragEnterEvent;
        private event EventHandler MapViewDragLeaveEvent;
        private event MouseEventHandler MapViewMouseDownEvent;
        private event MouseEventHandler MapViewMouseMoveEvent;
        private event MouseEventHandler MapViewMouseUpEvent;
        private event PaintEventHandler MapViewPaintEvent;
        private event EventHandler ScaleBarDrawModeChangedEvent;
        /// <summary>
        /// Cached scale-bar mode; Initialize pushes it to the map if it was set before the map
        /// existed.
        /// </summary>
        private TMLScaleBarDrawMode scaleBarDrawMode = TMLScaleBarDrawMode.None;
        private TMLMap map;
        /// <summary>
        /// Last extent read from the map, compared in UpdateMapExtent to decide whether
        /// MapExtentChanged fires.
        /// </summary>
        private TMLRectangle mapExtent;
        private float mapImageResolutionInDpi = 72;
        /// <summary>
        /// Scale cached together with the extent, so MapScale can be read without asking the map.
        /// </summary>
        private double mapScale = 0;
        private TMLMapUnits mapUnits = TMLMapUnits.Unknown;
        /// <summary>
        /// Off-screen bitmap that the map renders into, shared by both picture boxes; replaced only
        /// when the client size changes.
        /// </summary>
        private Bitmap mapViewBmp;
        private Point mouseDownPoint;
        private Point mouseMovePoint;
        private TMLMouseScrollZoomMode mouseScrollZoomMode;
        /// <summary>
        /// Master tracking pen; UpdateMapToolTrackingPen copies its color, dash style and width
        /// into the current tool's own pen.
        /// </summary>
        private Pen trackingPen;

        #endregion

        #region Contructors

        /// <summary>
        /// InitializeComponent must run first because the following lines use the picture boxes it
        /// creates. The view starts with an empty map, a zero extent, a black dashed tracking pen
        /// and the pointer tool.
        /// </summary>
        public TMLMapView()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Map and tracking pen initialization.
            this.activeVectorLayerIndex = -1;
            this.map = new TMLMap();
            this.mapExtent = TMLRectangle.Zero;
            this.trackingPen = new Pen(Color.Black);
            this.trackingPen.DashStyle = DashStyle.Dash;

            // This is a call to request paint operation.
            this.mapViewPictureBox.Paint += new PaintEventHandler(this.mapViewPictureBox_Paint);

            // Standard UI proprieties initiallization.
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;

            // Setting initial tools.
            this.mapTool = new MapToolPointer(this);
            this.mapEditTool = null;
        }

        #endregion

        #region Properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ActiveVectorLayerIndex
        {
            set
            {
                // A negative value is not sent to the map, but the cached index is still re-read
                // from the map.
                if (value >= 0)
                {
                    this.map.SetActiveLayerIndex(value);
                }
                UpdateActiveVectorLayerIndex();
            }

            get
            {
                return this.activeVectorLayerIndex;
            }
        }

        /// <summary>
        /// The map box covers the whole control, so drops land on it; the flag is therefore copied
        /// to it as well as to the base control.
        /// </summary>
        [DefaultValue(false)]
        public override System.Boolean AllowDrop
        {
            set
            {
                if (this.AllowDrop != value)
                {
                    base.AllowDrop = value;
                    this.mapViewPictureBox.AllowDrop = value;
                }
            }

            get
            {
                return base.AllowDrop;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            // Only the two picture boxes are colored, and the getter reads the map box. The
            // designer's BackColor assignment goes through here after both boxes exist.
            set
            {
                this.mapViewPictureBox.BackColor = value;
                this.panPictureBox.BackColor = value;
            }
            get
            {
                return this.mapViewPictureBox.BackColor;
            }
        }

        [DefaultValue(BorderStyle.None)]
        public new BorderStyle BorderStyle
        {
            set
            {
                base.BorderStyle = value;
            }
            get
            {
                return base.BorderStyle;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditMode
        {
            set
            {
                // Turning edit mode on selects the select-object edit tool. Turning it off under
                // the instance lock first switches to the pointer if the edit tool is active, so
                // mapTool never refers to a disposed tool. It then disposes and clears the edit
                // tool.
                if (editMode != value)
                {
                    editMode = value;
                    if (editMode)
                    {
                        this.MapToolMode = TMLMapToolMode.EditSelectObject;
                    }
                    else
                    {
                        lock (this)
                        {
                            if (mapEditTool != null)
                            {
                                if (mapEditTool == mapTool)
                                {
                                    // Switching to Pointer keeps mapEditTool, because the pointer
                                    // is not an edit tool, so the explicit dispose below is the
                                    // only one.
                                    this.MapToolMode = TMLMapToolMode.Pointer;
                                }
                                this.mapEditTool.Dispose();
                                this.mapEditTool = null;
                            }
                        }
                    }
                    OnEditModeChanged(EventArgs.Empty);
                }
            }

            get
            {
                return this.editMode;
            }
        }

        [Browsable(false)]
        public bool Initialized
        {
            get
            {
                return this.map.Initialized;
            }
        }

        [Browsable(false)]
        public TMLMap Map
        {
            get
            {
                return this.map;
            }
        }

        public MapTool MapEditTool
        {
            get
            {
                return this.mapEditTool;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TMLRectangle MapExtent
        {
            // Ignored until the map is initialized; SetMapExtent validates the value and redraws.
            set
            {
                if (this.Initialized)
                {
                    SetMapExtent(value);
                }
            }

            get
            {
                return this.mapExtent;
            }
        }

        public float MapImageResolutionInDpi
        {
            set
            {
                // Values up to and including 1 are rejected: 1 throws, 1.5 is stored.
                if (value <= 1)
                {
                    throw new System.ArgumentException("The resolution must be greater than one!");
                }
                this.mapImageResolutionInDpi = value;
            }

            get
            {
                return this.mapImageResolutionInDpi;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MapScale
        {
            set
            {
                // Ignored until the map is initialized; SetMapScale rejects values of zero or
                // less.
                if (this.Initialized)
                {
                    SetMapScale(value);
                }
            }

            get
            {
                return this.mapScale;
            }
        }

        public MapTool MapTool
        {
            get
            {
                return this.mapTool;
            }
        }

        [DefaultValue(TMLMapToolMode.Pointer)]
        public TMLMapToolMode MapToolMode
        {
            set
            {
                // The previous edit tool is remembered so that it can be disposed if a different
                // edit tool replaces it. Each mode gets its own independent test. A value with no
                // branch here, such as Custom, leaves the tool unchanged but still refreshes and
                // raises MapToolModeChanged.
                if (this.MapToolMode != value)
                {
                    MapTool prevMapEditTool = this.mapEditTool;

                    // Navigation and measure tools replace mapTool but leave mapEditTool alone, so
                    // an edit tool stays alive and keeps painting in the background.
                    if (value == TMLMapToolMode.None)
                    {
                        this.mapTool = null;
                    }
                    if (value == TMLMapToolMode.CenterView)
                    {
                        this.mapTool = new MapToolCenterView(this);
                    }
                    if (value == TMLMapToolMode.Pointer)
                    {
                        this.mapTool = new MapToolPointer(this);
                    }
                    if (value == TMLMapToolMode.PanView)
                    {
                        this.mapTool = new MapToolPan(this);
                    }
                    if (value == TMLMapToolMode.ZoomIn)
                    {
                        this.mapTool = new MapToolZoomIn(this);
                    }
                    if (value == TMLMapToolMode.ZoomOut)
                    {
                        this.mapTool = new MapToolZoomOut(this);
                    }
                    if (value == TMLMapToolMode.MeasureLength)
                    {
                        this.mapTool = new MapToolMeasureLength(this);
                    }
                    if (value == TMLMapToolMode.MeasureArea)
                    {
                        this.mapTool = new MapToolMeasureArea(this);
                    }
                    if (value == TMLMapToolMode.EditWriteAttributes)
                    {
                        this.mapTool = new MapToolWriteAttributes(this);
                    }

                    // An edit tool of the requested type is reused instead of being recreated, so
                    // its in-progress state survives a detour through a navigation tool. The
                    // chosen tool also becomes mapEditTool.
                    if (value == TMLMapToolMode.EditAddPoint)
                    {
                        if (mapEditTool != null && mapEditTool is MapToolEditAddPoint)
                        {
                            this.mapTool = mapEditTool;
                        }
                        else
                        {
                            this.mapTool = new MapToolEditAddPoint(this);
                        }
                        this.mapEditTool = this.mapTool;
                    }
                    if (value == TMLMapToolMode.EditSelectObject)
                    {
                        if (mapEditTool != null && mapEditTool is MapToolEditSelectObject)
                        {
                            this.mapTool = mapEditTool;
                        }
                        else
                        {
                            this.mapTool = new MapToolEditSelectObject(this);
                        }
                        this.mapEditTool = this.mapTool;
                    }
                    if (value == TMLMapToolMode.EditMovePoint)
                    {
                        if (mapEditTool != null && mapEditTool is MapToolEditMovePoint)
                        {
                            this.mapTool = mapEditTool;
                        }
                        else
                        {
                            this.mapTool = new MapToolEditMovePoint(this);
                        }
                        this.mapEditTool = this.mapTool;
                    }
                    if (value == TMLMapToolMode.EditMoveObject)
                    {
                        if (mapEditTool != null && mapEditTool is MapToolEditMoveObject)
                        {
                            this.mapTool = mapEditTool;
                        }
                        else
                        {
                            this.mapTool = new MapToolEditMoveObject(this);
                        }
                        this.mapEditTool = this.mapTool;
                    }

                    // An edit tool is disposed only when another edit tool has taken its place;
                    // switching to a navigation tool keeps it.
                    if ((prevMapEditTool != null) && (prevMapEditTool != this.mapEditTool))
                    {
                        prevMapEditTool.Dispose();
                    }

                    // A newly created tool gets the control's pen settings before the refresh
                    // repaints its overlay.
                    UpdateMapToolTrackingPen();
                    this.mapViewPictureBox.Refresh();
                    OnMapToolModeChanged(EventArgs.Empty);
                }
            }

            get
            {
                // Tools are matched by type in this order. If one tool class derives from another,
                // the first test that matches decides the mode. Any tool type not listed reports
                // Custom.
                if (this.mapTool == null)
                {
                    return TMLMapToolMode.None;
                }
                if (this.mapTool is MapToolCenterView)
                {
                    return TMLMapToolMode.CenterView;
                }
                if (this.mapTool is MapToolPan)
                {
                    return TMLMapToolMode.PanView;
                }
                if (this.mapTool is MapToolZoomIn)
                {
                    return TMLMapToolMode.ZoomIn;
                }
                if (this.mapTool is MapToolZoomOut)
                {
                    return TMLMapToolMode.ZoomOut;
                }
                if (this.mapTool is MapToolEditAddPoint)
                {
                    return TMLMapToolMode.EditAddPoint;
                }
                if (this.mapTool is MapToolEditSelectObject)
                {
                    return TMLMapToolMode.EditSelectObject;
                }
                if (this.mapTool is MapToolEditMovePoint)
                {
                    return TMLMapToolMode.EditMovePoint;
                }
                if (this.mapTool is MapToolEditMoveObject)
                {
                    return TMLMapToolMode.EditMoveObject;
                }
                if (this.mapTool is MapToolWriteAttributes)
                {
                    return TMLMapToolMode.EditWriteAttributes;
                }
                if (this.mapTool is MapToolPointer)
                {
                    return TMLMapToolMode.Pointer;
                }
                if (this.mapTool is MapToolMeasureLength)
                {
                    return TMLMapToolMode.MeasureLength;
                }
                if (this.mapTool is MapToolMeasureArea)
                {
                    return TMLMapToolMode.MeasureArea;
                }
                else
                {
                    return TMLMapToolMode.Custom;
                }
            }
        }

        [DefaultValue(TMLMapUnits.Unknown)]
        public TMLMapUnits MapUnits
        {
            set
            {
                // The units are always cached. They are pushed to the map only when it exists, and
                // the cached scale is then re-read because the scale depends on the units. Before
                // initialization, Initialize applies them.
                if (this.mapUnits != value)
                {
                    this.mapUnits = value;
                    if (this.map.Initialized)
                    {
                        this.map.SetMapUnits(this.mapUnits);
                        this.mapScale = this.map.GetScale();
                    }
                }
            }

            get
            {
                return this.mapUnits;
            }
        }

        [Browsable(false)]
        public Rectangle MapViewClientRectangle
        {
            // Because the map box fills the control, this is the drawing area in view pixels.
            get
            {
                return this.mapViewPictureBox.ClientRectangle;
            }
        }

        [DefaultValue(TMLMouseScrollZoomMode.None)]
        public TMLMouseScrollZoomMode MouseScrollZoomMode
        {
            set
            {
                // Only cached here; OnMouseWheel reads it to decide whether, and in which
                // direction, the wheel zooms.
                if (this.mouseScrollZoomMode != value)
                {
                    this.mouseScrollZoomMode = value;
                }
            }

            get
            {
                return this.mouseScrollZoomMode;
            }
        }

        [DefaultValue(TMLScaleBarDrawMode.None)]
        public TMLScaleBarDrawMode ScaleBarDrawMode
        {
            set
            {
                // SetScaleBarDrawMode caches the value, forwards it to an initialized map,
                // redraws, and raises the change event.
                SetScaleBarDrawMode(value);
            }

            get
            {
                return this.scaleBarDrawMode;
            }
        }

        public Color TrackingPenColor
        {
            set
            {
                // Each pen setter changes the master pen and then copies it into the current
                // tool's pen.
                if (this.TrackingPenColor != value)
                {
                    this.trackingPen.Color = value;
                    UpdateMapToolTrackingPen();
                }
            }

            get
            {
                return this.trackingPen.Color;
            }
        }

        [DefaultValue(DashStyle.Dash)]
        public DashStyle TrackingPenDashStyle
        {
            set
            {
                if (this.TrackingPenDashStyle != value)
                {
                    this.trackingPen.DashStyle = value;
                    UpdateMapToolTrackingPen();
                }
            }

            get
            {
                return this.trackingPen.DashStyle;
            }
        }

        [DefaultValue(1.0f)]
        public float TrackingPenWidth
        {
            set
            {
                // Widths of zero or less throw; for example 0 throws and 0.5 is accepted.
                if (value <= 0)
                {
                    throw new ArgumentException("The width of tracing pen can not be less or equal zero!");
                }
                if (this.trackingPen.Width != value)
                {
                    this.trackingPen.Width = value;
                    UpdateMapToolTrackingPen();
                }
            }

            get
            {
                return this.trackingPen.Width;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Each add and remove accessor is marked Synchronized, so subscriptions lock on the
        /// control instance.
        /// </summary>
        public event EventHandler ActiveVectorLayerIndexChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ActiveVectorLayerIndexChangedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ActiveVectorLayerIndexChangedEvent -= value;
            }
        }

        /// <summary>
        /// Returns false when no layer is active. Otherwise the selection is cleared before the
        /// layer starts a new shape.
        /// </summary>
        public bool AddNewShape()
        {
            TMLVectorLayerBase layer = this.map.GetActiveLayer();
            if (layer == null)
            {
                return false;
            }

            layer.ClearSelection();
            layer.AddNewShape();

            return true;
        }

        public void ClearTracking()
        {
            // Repaints only when a tracking start point is set; afterwards both points are empty.
            if (!this.mouseDownPoint.IsEmpty)
            {
                this.mouseDownPoint = Point.Empty;
                this.mouseMovePoint = Point.Empty;
                this.mapViewPictureBox.Refresh();
            }
        }

        /// <summary>
        /// Returns false only when no layer is active, and true even when nothing was selected. The
        /// selected indexes are copied before the selection is cleared. They are sorted and deleted
        /// from the highest down, so if a deletion shifts later shapes, the indexes still to be
        /// deleted are unaffected. Example: a selection of 5, 2 and 7 is sorted to 2, 5, 7 and
        /// deleted as 7, 5, 2.
        /// </summary>
        public bool DeleteShape()
        {
            TMLVectorLayerBase layer = this.map.GetActiveLayer();
            if (layer == null)
            {
                return false;
            }

            System.Collections.ArrayList shapeIndexes = new System.Collections.ArrayList();
            int shapesCount = layer.GetSelectionCount();
            if (shapesCount > 0)
            {
                for (int shapeIdx = 0; shapeIdx < shapesCount; shapeIdx++)
                {
                    int selectionShapeIndex = layer.GetSelectionShapeIndex(shapeIdx);
                    shapeIndexes.Add(selectionShapeIndex);
                }

                layer.ClearSelection();
                shapeIndexes.Sort();

                for (int shapeIdx = shapesCount - 1; shapeIdx >= 0; shapeIdx--)
                {
                    layer.DeleteShape((int)(shapeIndexes[shapeIdx]));
                }
            }

            return true;
        }

        public event EventHandler EditModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EditModeChangedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EditModeChangedEvent -= value;
            }
        }

        /// <summary>
        /// Only the first selected shape is edited. Returns false when no layer is active, nothing
        /// is selected, or the first index is negative. bTopology chooses the layer's
        /// topology-aware edit, and the map is redrawn with forced re-rendering.
        /// </summary>
        public bool EditShape(bool bTopology)
        {
            TMLVectorLayerBase layer = this.map.GetActiveLayer();
            if (layer == null)
            {
                return false;
            }

            if (layer.GetSelectionCount() == 0)
            {
                return false;
            }

            int shapeiIndex = layer.GetSelectionShapeIndex(0);
            if (shapeiIndex >= 0)
            {
                layer.ClearSelection();
                if (bTopology)
                {
                    layer.EditShapeWithTopology(shapeiIndex);
                }
                else
                {
                    layer.EditShape(shapeiIndex);
                }
                RedrawMapView(true);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void FlashShape(TMLGGeometry shape, Color flashColor)
        {
            // Uses the default flash time of 200 milliseconds.
            FlashShape(shape, flashColor, 200);
        }

        public void FlashShape(TMLGGeometry shape, Color flashColor, int flashMilis)
        {
            // The shape is drawn straight onto the screen through a GDI device context, not into
            // mapViewBmp. The device context is released and the Graphics disposed even if drawing
            // throws.
            Graphics g = this.mapViewPictureBox.CreateGraphics();
            try
            {
                IntPtr hdc = g.GetHdc();
                try
                {
                    this.map.DrawShape(hdc, shape, flashColor);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
            }
            finally
            {
                g.Dispose();
            }

            // Sleeping blocks the calling thread for the flash time; the refresh then repaints the
            // bitmap over the flash. With zero or a negative time, the flash stays until the next
            // repaint.
            if (flashMilis > 0)
            {
                System.Threading.Thread.Sleep(flashMilis);
                this.mapViewPictureBox.Refresh();
            }
        }

        public int GetSelectionCount()
        {
            // Counts the selection of the active layer only, or returns 0 when no layer is active.
            TMLVectorLayerBase layer = this.map.GetActiveLayer();
            if (layer != null)
            {
                return layer.GetSelectionCount();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs once: an initialized map is left alone. Sizing the map to the client area and
        /// attaching the window handle are wrapped so that failures do not throw to the caller. A
        /// library exception colors the map box orange, and any other exception colors it red. The
        /// cached units and scale-bar mode are pushed afterwards even when initialization failed.
        /// </summary>
        public void Initialize()
        {
            if (!this.map.Initialized)
            {
                Size mapViewSize = this.ClientSize;

                try
                {
                    this.map.Initialize(mapViewSize.Width, mapViewSize.Height);
                    this.map.AttachWindow(this.Handle);
                }
                catch (TMLException)
                {
                    this.mapViewPictureBox.BackColor = Color.Orange;
                }
                catch (Exception)
                {
                    this.mapViewPictureBox.BackColor = Color.Red;
                }
                this.map.SetMapUnits(mapUnits);
                this.map.SetScaleBarDrawMode(scaleBarDrawMode);
            }
        }

        public event EventHandler MapExtentChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapExtentChangedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapExtentChangedEvent -= value;
            }
        }

        public event EventHandler MapToolModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapToolModeChangedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapToolModeChangedEvent -= value;
            }
        }

        public event DragEventHandler MapViewDragDrop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewDragDropEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewDragDropEvent -= value;
            }
        }

        public event DragEventHandler MapViewDragEnter
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewDragEnterEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewDragEnterEvent -= value;
            }
        }

        public event EventHandler MapViewDragLeave
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewDragLeaveEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewDragLeaveEvent -= value;
            }
        }

        public event MouseEventHandler MapViewMouseDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewMouseDownEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewMouseDownEvent -= value;
            }
        }

        public event MouseEventHandler MapViewMouseMove
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewMouseMoveEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewMouseMoveEvent -= value;
            }
        }

        public event MouseEventHandler MapViewMouseUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewMouseUpEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewMouseUpEvent -= value;
            }
        }

        public event PaintEventHandler MapViewPaint
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MapViewPaintEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MapViewPaintEvent -= value;
            }
        }

        public void RedrawMapView()
        {
            RedrawMapView(false);
        }

        /// <summary>
        /// Does nothing until the map is initialized. The instance lock serializes redraws with the
        /// edit-mode switch. forceMapDirty marks the map dirty before drawing, for callers such as
        /// tools that changed map content.
        /// </summary>
        public void RedrawMapView(bool forceMapDirty)
        {
            if (map.Initialized)
            {
                lock (this)
                {
                    Bitmap oldMapViewBmp = this.mapViewBmp;
                    System.Drawing.Size iMapViewClientSize = this.ClientSize;

                    // && binds tighter than ||, so a missing bitmap is always created, while an
                    // existing one is replaced only when the size changed and both dimensions are
                    // positive. For example, shrinking the control to zero width keeps the old
                    // bitmap.
                    if ((this.mapViewBmp == null) ||
                        (this.mapViewBmp.Size != iMapViewClientSize) &&
                        (iMapViewClientSize.Width > 0 && iMapViewClientSize.Height > 0))
                    {
                        // Reached with a zero dimension only when no bitmap exists yet; the zero
                        // is raised to 1, so a 0x0 client area yields a 1x1 bitmap.
                        if (iMapViewClientSize.Width == 0)
                        {
                            iMapViewClientSize.Width = 1;
                        }
                        if (iMapViewClientSize.Height == 0)
                        {
                            iMapViewClientSize.Height = 1;
                        }
                        // 32 bpp: under Mono a 24 bpp bitmap is not displayed.
                        this.mapViewBmp = new Bitmap(iMapViewClientSize.Width, iMapViewClientSize.Height, PixelFormat.Format32bppRgb);
                        // A new size is passed to the map and the handle is attached again, so the
                        // map renders at the bitmap's dimensions.
                        this.map.SetWindowSize(iMapViewClientSize.Width, iMapViewClientSize.Height);
                        this.map.AttachWindow(this.Handle);
                    }

                    if (forceMapDirty)
                    {
                        map.SetDirty();
                    }

                    map.DrawBitmapOnBitmap(this.mapViewBmp, 0, 0);
                    mapViewPictureBox.Image = this.mapViewBmp;
                    // The pan box gets the bitmap only while it is visible, that is, during a pan.
                    panPictureBox.Image = panPictureBox.Visible ? mapViewBmp : null;
                    // A reused bitmap changed in place, so an explicit Refresh repaints it. A new
                    // bitmap has just been assigned to both boxes, so the old one can be disposed
                    // without either box still displaying it.
                    if (this.mapViewBmp == oldMapViewBmp)
                    {
                        this.mapViewPictureBox.Refresh();
                    }
                    else if (oldMapViewBmp != null)
                    {
                        oldMapViewBmp.Dispose();
                    }

                    // Each redraw re-reads the extent and scale and raises MapExtentChanged when
                    // they changed.
                    UpdateMapExtent();
                }
            }
        }

        public void RefreshMapView()
        {
            // Repaints the current bitmap and tool overlays without asking the map to render
            // again.
            this.mapViewPictureBox.Refresh();
        }

        public event EventHandler ScaleBarDrawModeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ScaleBarDrawModeChangedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ScaleBarDrawModeChangedEvent -= value;
            }
        }

        /// <summary>
        /// Ignored before initialization. The map's resulting index is read back, and the change
        /// event fires only when it differs from the cache.
        /// </summary>
        public void SetActiveVectorLayerIndex(int index)
        {
            if (this.map.Initialized)
            {
                this.map.SetActiveLayerIndex(index);
                UpdateActiveVectorLayerIndex();
            }
        }

        public void ShowTMLInfoDialog(IWin32Window owner)
        {
            // Builds the library information text from the version data returned by TMLDll. The
            // Polish text is used only when the current culture name is exactly pl-PL, and English
            // otherwise. The box is shown modally over owner.
            TMLVersionInfo versionInfo = TMLDll.GetVersionInfo();

            string sMessage, title;
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "pl-PL")
            {
                sMessage = "Melvavan Map Library - TML" + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "Prawa autorskie © 2005-2008 TalvaVo Sp. z o.o." + System.Environment.NewLine +
                        "http://www.talvavo.example" + System.Environment.NewLine +
                        "Polska, Warszawa" + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "Wersja = " + versionInfo.VersionId + System.Environment.NewLine +
                        "Data kompilacji = " + versionInfo.DllReleaseDate.ToShortDateString() + System.Environment.NewLine +
                        "Indeks kompilacji = " + versionInfo.DllReleaseIndex + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "Wersja OS: " + System.Environment.OSVersion.ToString();
                title = "Informacja o bibliotece TML";

            }
            else
            {
                sMessage = "Melvavan Map Library - TML" + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "Copyright © 2005-2008 TalvaVo Sp. z o.o." + System.Environment.NewLine +
                        "http://www.talvavo.example" + System.Environment.NewLine +
                        "Poland, Warsaw" + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "Version Id = " + versionInfo.VersionId + System.Environment.NewLine +
                        "Release Date = " + versionInfo.DllReleaseDate.ToShortDateString() + System.Environment.NewLine +
                        "Release Index = " + versionInfo.DllReleaseIndex + System.Environment.NewLine +
                        System.Environment.NewLine +
                        "OS Version: " + System.Environment.OSVersion.ToString();
                title = "TML Library Information";
            }

            MessageBox.Show(owner, sMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Resyncs the cached index from the map and raises ActiveVectorLayerIndexChanged only on a
        /// real change.
        /// </summary>
        public void UpdateActiveVectorLayerIndex()
        {
            if (this.map.Initialized)
            {
                int index = this.map.GetActiveLayerIndex();
                if (this.activeVectorLayerIndex != index)
                {
                    this.activeVectorLayerIndex = index;
                    OnActiveVectorLayerIndexChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Pulls the map's current mode into the cache. When the mode differs, SetScaleBarDrawMode
        /// sends it back to the map, redraws and raises the change event.
        /// </summary>
        public void UpdateScaleBarDrawMode()
        {
            if (this.map.Initialized)
            {
                TMLScaleBarDrawMode localScaleBarDrawMode = this.map.GetScaleBarDrawMode();
                SetScaleBarDrawMode(localScaleBarDrawMode);
            }
        }

        /// <summary>
        /// The extent and scale are cached together, and MapExtentChanged fires only when the
        /// extent differs from the last one seen.
        /// </summary>
        public void UpdateMapExtent()
        {
            if (map.Initialized)
            {
                TMLRectangle iMapExtentNew = map.GetExtent();
                if (!this.mapExtent.Equals(iMapExtentNew))
                {
                    this.mapExtent = iMapExtentNew;
                    this.mapScale = this.map.GetScale();
                    OnMapExtentChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each On... method raises its event only when there are subscribers, with the control as
        /// sender.
        /// </summary>
        protected virtual void OnActiveVectorLayerIndexChanged(EventArgs e)
        {
            if (this.ActiveVectorLayerIndexChangedEvent != null)
            {
                this.ActiveVectorLayerIndexChangedEvent(this, e);
            }
        }

        /// <summary>
        /// The map box covers the control, so the cursor must be copied to it to be seen.
        /// </summary>
        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
            this.mapViewPictureBox.Cursor = this.Cursor;
        }

        protected virtual void OnEditModeChanged(EventArgs e)
        {
            if (this.EditModeChangedEvent != null)
            {
                this.EditModeChangedEvent(this, e);
            }
        }

        protected virtual void OnMapExtentChanged(EventArgs e)
        {
            if (this.MapExtentChangedEvent != null)
            {
                this.MapExtentChangedEvent(this, e);
            }
        }

        protected virtual void OnMapToolModeChanged(EventArgs e)
        {
            if (this.MapToolModeChangedEvent != null)
            {
                this.MapToolModeChangedEvent(this, e);
            }
        }

        protected virtual void OnMapViewDragDrop(DragEventArgs e)
        {
            if (this.MapViewDragDropEvent != null)
            {
                this.MapViewDragDropEvent(this, e);
            }
        }

        protected virtual void OnMapViewDragEnter(DragEventArgs e)
        {
            if (this.MapViewDragEnterEvent != null)
            {
                this.MapViewDragEnterEvent(this, e);
            }
        }

        protected virtual void OnMapViewDragLeave(EventArgs e)
        {
            if (this.MapViewDragLeaveEvent != null)
            {
                this.MapViewDragLeaveEvent(this, e);
            }
        }

        protected virtual void OnMapViewMouseDown(MouseEventArgs e)
        {
            if (this.MapViewMouseDownEvent != null)
            {
                this.MapViewMouseDownEvent(this, e);
            }
        }

        protected virtual void OnMapViewMouseMove(MouseEventArgs e)
        {
            if (this.MapViewMouseMoveEvent != null)
            {
                this.MapViewMouseMoveEvent(this, e);
            }
        }

        protected virtual void OnMapViewMouseUp(MouseEventArgs e)
        {
            if (this.MapViewMouseUpEvent != null)
            {
                this.MapViewMouseUpEvent(this, e);
            }
        }

        protected virtual void OnMapViewPaint(PaintEventArgs e)
        {
            if (this.MapViewPaintEvent != null)
            {
                this.MapViewPaintEvent(this, e);
            }
        }

        /// <summary>
        /// Any wheel movement clears an active length or area measurement first, even when wheel
        /// zoom is off; both measure tools are cast to MapToolMeasure.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            if ((mapTool is MapToolMeasureArea) || (mapTool is MapToolMeasureLength))
            {
                ((MapToolMeasure)mapTool).ClearMeasure();
            }

            if ((this.Initialized) && (this.mouseScrollZoomMode != TMLMouseScrollZoomMode.None))
            {
                int IMouseDelta = e.Delta;
                // There is no wheel zoom once the scale is below 2. The direction flips with the
                // mode. With ZoomInForward, a negative delta gives Xor(true, true) = false and a
                // factor of 0.667, while a positive delta gives Xor(false, true) = true and 1.5.
                // In any other non-None mode, a negative delta gives 1.5.
                if ((IMouseDelta != 0) && (this.MapScale >= 2))
                {
                    if (Xor((IMouseDelta < 0), (this.mouseScrollZoomMode == TMLMouseScrollZoomMode.ZoomInForward)))
                    {
                        this.map.ZoomByFactor(1.5);
                    }
                    else
                    {
                        this.map.ZoomByFactor(0.667);
                    }

                    RedrawMapView();
                }
            }
        }

        protected virtual void OnScaleBarDrawModeChanged(EventArgs e)
        {
            if (this.ScaleBarDrawModeChangedEvent != null)
            {
                this.ScaleBarDrawModeChangedEvent(this, e);
            }
        }

        #endregion

        #region Private methods

        private void InitializeComponent()
        {
            this.mapViewPictureBox = new System.Windows.Forms.PictureBox();
            this.panPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.mapViewPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mapViewPictureBox
            // 
            this.mapViewPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapViewPictureBox.Location = new System.Drawing.Point(0, 0);
            this.mapViewPictureBox.Name = "mapViewPictureBox";
            this.mapViewPictureBox.Size = new System.Drawing.Size(226, 221);
            this.mapViewPictureBox.TabIndex = 0;
            this.mapViewPictureBox.TabStop = false;
            this.mapViewPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mapViewPictureBox_MouseMove);
            this.mapViewPictureBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.mapViewPictureBox_DragDrop);
            this.mapViewPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mapViewPictureBox_MouseDown);
            this.mapViewPictureBox.DragLeave += new System.EventHandler(this.mapViewPictureBox_DragLeave);
            this.mapViewPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mapViewPictureBox_MouseUp);
            this.mapViewPictureBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.mapViewPictureBox_DragEnter);
            // 
            // panPictureBox
            // 
            this.panPictureBox.Location = new System.Drawing.Point(8, 8);
            this.panPictureBox.Name = "panPictureBox";
            this.panPictureBox.Size = new System.Drawing.Size(226, 221);
            this.panPictureBox.TabIndex = 1;
            this.panPictureBox.TabStop = false;
            this.panPictureBox.Visible = false;
            this.panPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panPictureBox_MouseMove);
            this.panPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panPictureBox_MouseUp);
            // 
            // TMLMapView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panPictureBox);
            this.Controls.Add(this.mapViewPictureBox);
            this.Name = "TMLMapView";
            this.Size = new System.Drawing.Size(226, 221);
            ((System.ComponentModel.ISupportInitialize)(this.mapViewPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        // MapViewControl PictureBox mouse event handlers

        private void mapViewPictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button reaches the tool, and clicking gives the control focus. The
            // tool's return value tells the redraw whether the map must re-render. The public
            // event is raised for every button.
            if (e.Button == MouseButtons.Left)
            {
                this.Select();
                if (this.mapTool != null)
                {
                    bool bMapDirty = this.mapTool.MouseDown(new Point(e.X, e.Y));
                    this.RedrawMapView(bMapDirty);
                }
            }
            OnMapViewMouseDown(e);
        }

        private void mapViewPictureBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The tool gets moves only while the left button is held, and the view is redrawn on
            // each such move.
            if (e.Button == MouseButtons.Left)
            {
                if (this.mapTool != null)
                {
                    bool bMapDirty = this.mapTool.MouseMove(new Point(e.X, e.Y));
                    this.RedrawMapView(bMapDirty);
                }
            }
            OnMapViewMouseMove(e);
        }

        private void mapViewPictureBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.mapTool != null)
                {
                    bool bMapDirty = this.mapTool.MouseUp(new Point(e.X, e.Y));
                    this.RedrawMapView(bMapDirty);
                }
            }
            OnMapViewMouseUp(e);
        }

        // Under Mono the mouse events of a pan drag reach the pan box once it covers the map box;
        // they are passed on to the map box's handlers in the map box's coordinates.

        private void panPictureBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Both boxes are children of the control and the map box sits at 0,0, so adding the
            // pan box's position converts its coordinates to map-box coordinates. For example, a
            // point 10,5 in a pan box at -30,20 becomes -20,25.
            mapViewPictureBox_MouseMove(sender, new MouseEventArgs(e.Button, e.Clicks, e.X + panPictureBox.Left, e.Y + panPictureBox.Top, e.Delta));
        }

        private void panPictureBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mapViewPictureBox_MouseUp(sender, new MouseEventArgs(e.Button, e.Clicks, e.X + panPictureBox.Left, e.Y + panPictureBox.Top, e.Delta));
        }

        private void mapViewPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The active tool paints first. A different background edit tool paints next, so its
            // overlay stays visible under navigation tools. Nothing is painted by either tool when
            // mapTool is null.
            if (this.mapTool != null)
            {
                this.mapTool.Paint(e.Graphics);
                if ((this.mapEditTool != null) && (this.mapEditTool != this.mapTool))
                {
                    this.mapEditTool.Paint(e.Graphics);
                }
            }
            OnMapViewPaint(e);
        }

        private void mapViewPictureBox_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            OnMapViewDragDrop(e);
        }

        private void mapViewPictureBox_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            OnMapViewDragEnter(e);
        }

        private void mapViewPictureBox_DragLeave(object sender, System.EventArgs e)
        {
            OnMapViewDragLeave(e);
        }

        private void SetScaleBarDrawMode(TMLScaleBarDrawMode drawMode)
        {
            // The cache and the event are updated even before initialization; the map and the
            // redraw are only touched once it exists.
            if (this.scaleBarDrawMode != drawMode)
            {
                this.scaleBarDrawMode = drawMode;
                if (this.Initialized)
                {
                    this.map.SetScaleBarDrawMode(this.scaleBarDrawMode);
                    this.RedrawMapView();
                }
                OnScaleBarDrawModeChanged(EventArgs.Empty);
            }
        }

        private void SetMapExtent(TMLRectangle extent)
        {
            // Only an extent with both width and height zero is rejected; a zero width with a
            // nonzero height is accepted.
            if (extent.Width == 0 && extent.Height == 0)
            {
                throw new System.ArgumentException("The map extent can not be a point!");
            }

            // Compared with the map's own extent, not the cache, so an unchanged value causes no
            // redraw.
            if (!this.map.GetExtent().Equals(extent))
            {
                this.map.SetExtent(extent);
                this.RedrawMapView(false);
            }
        }

        private void SetMapScale(double scale)
        {
            if (scale <= 0)
            {
                throw new System.ArgumentException("The map scale can not be less or equal zero!");
            }

            double oldMapScale = this.map.GetScale();
            if (oldMapScale != scale)
            {
                this.map.SetScale(scale);
                this.RedrawMapView(false);
            }
        }

        /// <summary>
        /// Copies the master pen's settings into the pen owned by the current tool; with no tool,
        /// nothing is copied.
        /// </summary>
        private void UpdateMapToolTrackingPen()
        {
            if (this.mapTool != null)
            {
                Pen mapToolTrackingPen = this.mapTool.TrackingPen;
                mapToolTrackingPen.Color = this.trackingPen.Color;
                mapToolTrackingPen.DashStyle = this.trackingPen.DashStyle;
                mapToolTrackingPen.Width = this.trackingPen.Width;
            }
        }

        /// <summary>
        /// Returns true when exactly one argument is true: true,false and false,true give true, and
        /// true,true and false,false give false.
        /// </summary>
        private bool Xor(bool first, bool second)
        {
            if (first)
            {
                return !second;
            }
            else
            {
                return second;
            }
        }

        internal bool PanImage
        {
            set
            {
                // When panning starts, the pan box takes the map box's bounds and image. The show
                // and hide order keeps one of the two boxes visible at every moment: when
                // starting, the pan box is shown before the map box is hidden, and when ending,
                // the map box is shown first.
                if (value)
                {
                    this.panPictureBox.Bounds = this.mapViewPictureBox.Bounds;
                    if (this.panPictureBox.Image != this.mapViewPictureBox.Image)
                    {
                        this.panPictureBox.Image = this.mapViewPictureBox.Image;
                    }
                }
                if (value)
                {
                    this.panPictureBox.Visible = value;
                    this.mapViewPictureBox.Visible = !value;
                }
                else
                {
                    this.mapViewPictureBox.Visible = !value;
                    this.panPictureBox.Visible = value;
                }
            }
        }

        internal Point PanImageMove
        {
            set
            {
                // Update paints the moved box at once instead of waiting for the message loop, so
                // the preview follows the mouse during the drag.
                if (this.panPictureBox.Location != value)
                {
                    this.panPictureBox.Location = value;
                    this.panPictureBox.Update();
                }
            }
        }

        /// <summary>
        /// Exposes the map box, the surface that receives the mouse input and paint events.
        /// </summary>
        public PictureBox DrawPictureBox
        {
            get
            {
                return this.mapViewPictureBox;
            }
        }

        #endregion

        public void x()
        {
        }
    }
}
