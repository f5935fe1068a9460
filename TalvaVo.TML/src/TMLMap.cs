using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvaVo.TML
{
    /// <summary>
    /// Represents a map. A map may contain not only layers, but some property too.
    /// </summary>
    public class TMLMap : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TMLMap"/> class.
        /// </summary>
        public TMLMap()
        {
            mapPtr = IntPtr.Zero;
            project = null;
        }

        #region DLL-methods

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern System.IntPtr TMLMapAddImageLayer(
            IntPtr mapPtr,            // map pointer of an already existing TMLMap object
            string dirPath,     // the path to a directory where a file with specified fileName is placed
            string fileName,    // the name of the raster map file
            double minScale,     // the minimum scale value at w which the layer displays
            double maxScale);     // the maximum scale value at w which the layer displays

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr TMLMapAddImageLayerSingleImage(
            IntPtr mapPtr,            // map pointer of an already existing TMLMap object
            string imageFilePath,    // the full image path
            double xMin,
            double yMin,
            double xMax,
            double yMax,
            double minScale,     // the minimum scale value at w which the layer displays
            double maxScale);     // the maximum scale value at w which the layer displays

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr TMLMapAddImageLayerSingleImageWithWorldFile(
            IntPtr mapPtr,      // map pointer of an already existing TMLMap object
            string filePath,    // file path
            double minScale,     // the minimum scale value at w which the layer displays
            double maxScale);     // the maximum scale value at w which the layer displays

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern System.IntPtr TMLMapAddImageLayerWithScale(
            IntPtr mapPtr,            // map pointer of an already existing TMLMap object
            string dirPath,     // the path to a directory where a file with specified fileName is placed
            string fileName,    // the name of the raster map file
            string scaleFileName); // the name of the ".tab" file with min/max scale params

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern System.IntPtr TMLMapAddVectorLayerMemory(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int shapeType);      // the type of vector shape

        [DllImport("tmldll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern System.IntPtr TMLMapAddVectorLayerShapefile(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            string filePath);     // the path to the SHP-file

        [DllImport("tmldll.dll")]
        private static extern int TMLMapAttachWindow(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            IntPtr hWnd);         // the handle to a window to which the map is tied

        [DllImport("tmldll.dll")]
        private static extern int TMLMapCenterView(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int x,             // x of the screen point, around which to center the view
            int y);            // y of the screen point, around which to center the view

        [DllImport("tmldll.dll")]
        private static extern int TMLMapDrawAsBitmap(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            System.IntPtr hdc,     // the handle to the device context to which to draw
            int x,             // x of the upper left corner of the view meat part
            int y);            // y of the upper left corner of the view meat part

        [DllImport("tmldll.dll")]
        private static extern int TMLMapDrawOnHdc(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            System.IntPtr hdc,     // the handle to the device context to which to draw
            double drawScale,       // the draw scale. It is a ratio between the size of the 
            // max extent in device coords (pixels) and max extent in the world coords (map units)
            int drawXOffset,     // x of the upper left corner of the view meat part in the device coords (pixels)
            int drawYOffset);    // y of the upper left corner of the view meat part in the device coords (pixels)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapDrawObject(
            IntPtr mapPtr,           // map pointer of an already existing TMLMap object
            System.IntPtr hdc,         // the handle to the device context to which to draw
            System.IntPtr shapePtr,    // shape pointer of an already existing TMLShape object
            int color);               // the object symbol. color (as RGB) of the object to draw

        [DllImport("tmldll.dll")]
        private static extern int TMLMapDrawEditedPoint(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            System.IntPtr hdc,     // the handle to the device context to which to draw
            double x,              // x-coord of the edited point
            double y);             // y-coord of the edited point

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetActiveLayerIndex(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out int layerIndex); // the index of the active vector layer is returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetExtent(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out double xMin,
            out double yMin,
            out double xMax,
            out double yMax);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetFullExtent(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out double xMin,
            out double yMin,
            out double xMax,
            out double yMax);

        [DllImport("tmldll.dll")]
        private static extern System.IntPtr TMLMapGetLayer(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex,   // the index of the layer
            int layerType);    // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetLayersCount(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerType,    // the type of layers (Vector - 0; Image - 1), to count
            out int layersCount);// count of layers of specified type are returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetLayerSelectionColor(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out int color);      // the color is returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetMapUnits(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out int mapUnits);// map units are returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetMapUnitPerPixel(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out double mapUnitPerPixel);// "map unit per pixel" value is returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetScale(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out double mapScale);// map scale value is returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetScaleBarDrawMode(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out int drawMode);   // draw mode ( None - 0; Draw - 1; DrawIfNotVisible - 2; DrawExclusively - 3; DrawIfNotVisibleExclusively - 4) is returned here

        [DllImport("tmldll.dll")]
        private static extern int TMLMapGetWindowSize(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            out double width,
            out double heigth);

        [DllImport("tmldll.dll")]
        private static extern System.IntPtr TMLMapInitialize(
            int width,            // width of the map in screen coords (pixels)
            int height);          // height of the map in screen coords (pixels)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapMoveLayer(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int fromLayerIndex,  // original index of a layer
            int toLayerIndex,    // new index of a layer
            int layerType);      // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapMoveLayerToBottom(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex,      // index of a layer
            int layerType);      // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapMoveLayerToTop(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex,      // index of a layer
            int layerType);      // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapPanView(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int x,             // x-offset how much the view was moved to the right
            int y);            // y-offset how much the view was moved to the bottom

        [DllImport("tmldll.dll")]
        private static extern int TMLMapReal2ScreenCoords(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            double xReal,
            double yReal,
            out double xScreen,
            out double yScreen);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapReal2ScreenSize(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            double widthReal,
            double heightReal,
            out double widthScreen,
            out double heightScreen);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapRemoveAllLayers(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerType);    // the type of layers (Vector - 0; Image - 1), to remove

        [DllImport("tmldll.dll")]
        private static extern int TMLMapRemoveLayer(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex,    // the index of the layer to remove
            int layerType);    // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapScreen2RealCoords(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int xScreen,
            int yScreen,
            out double xReal,
            out double yReal);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapScreen2RealSize(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int widthScreen,
            int heightScreen,
            out double widthReal,
            out double heightReal);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetActiveLayerIndex(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex);     // the index of the vector layer to make active in this map

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetDirty(
            IntPtr mapPtr);      // map pointer of an already existing TMLMap object

        [DllImport("tmldll.dll")]
         private static extern int TMLMapSetScaleBarDrawMode(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int drawMode);       // draw mode ( None - 0; Draw - 1; DrawIfNotVisible - 2; DrawExclusively - 3; DrawIfNotVisibleExclusively - 4)

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetExtent(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            double xMin,
            double yMin,
            double xMax,
            double yMax);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetLayerSelectionColor(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int color);      // TML format color to set for layer selection symbol

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetMapUnits(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int mapUnits);       // map units to set

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetScale(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            double scale);       // map scale to set

        [DllImport("tmldll.dll")]
        private static extern int TMLMapSetWindowSize(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int width,           // new window width
            int height);         // new window height

        [DllImport("tmldll.dll")]
        private static extern int TMLMapZoomIn2xView(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int x,             // x of the screen point, around which to zoom in
            int y);            // y of the screen point, around which to zoom in

        [DllImport("tmldll.dll")]
        private static extern int TMLMapZoomInView(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int x1,
            int y1,
            int x2,
            int y2);

        [DllImport("tmldll.dll")]
        private static extern int TMLMapZoom(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            double zoomFactor);  // zooming factor

        [DllImport("tmldll.dll")]
        private static extern int TMLMapZoomOut2xView(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int x,             // x of the screen point, around which to zoom out
            int y);            // y of the screen point, around which to zoom out

        [DllImport("tmldll.dll")]
        private static extern int TMLMapZoomToLayerExtent(
            IntPtr mapPtr,       // map pointer of an already existing TMLMap object
            int layerIndex,      // index of the layer, to whose whole extent to zoom
            int layerType);      // the type of the layer (Vector - 0; Image - 1)

        [DllImport("tmldll.dll")]
        private static extern System.IntPtr TMLProjectInitialize(
            System.IntPtr mapPtr);   // map pointer of an already existing TMLMap object
        
        #endregion

        /// <summary>
        /// Initial value of DefaultScaleFileName. Because the setter changes a static field, a new
        /// name applies to every TMLMap in the process, not just one instance.
        /// </summary>
        const string DEFAULT_SCALE_FILE_NAME = "scale.tab";

        static string defaultScaleFileName = DEFAULT_SCALE_FILE_NAME;

        /// <summary>
        /// Handle of the native map object. It stays IntPtr.Zero until Initialize succeeds, and it
        /// is reset to zero by Dispose; Initialized and GetProject test it against zero.
        /// </summary>
        IntPtr mapPtr;

        /// <summary>
        /// Lazily created by GetProject and owned by this map, which disposes it in Dispose.
        /// </summary>
        TMLProject project;

        /// <summary>
        /// Gets the pointer.
        /// </summary>
        /// <value>The pointer.</value>
        protected IntPtr MapPtr
        {
            get { return mapPtr; }
        }

        /// <summary>
        /// Adds the image layer.
        /// </summary>
        /// <param name="filePathName">Name of the file path.</param>
        /// <param name="minScale">The min scale.</param>
        /// <param name="maxScale">The max scale.</param>
        /// <returns></returns>
        public TMLImageLayer AddImageLayer(string filePathName, double minScale, double maxScale)
        {
            return AddImageLayer(filePathName, minScale, maxScale, true);
        }

        /// <summary>
        /// Adds the image layer.
        /// </summary>
        /// <param name="filePathName">Name of the file path.</param>
        /// <param name="minScale">The min scale.</param>
        /// <param name="maxScale">The max scale.</param>
        /// <param name="loadScaleFileIfExists">if set to <c>true</c> [load scale file if exists].</param>
        /// <returns></returns>
        public TMLImageLayer AddImageLayer(string filePathName, double minScale, double maxScale, bool loadScaleFileIfExists)
        {
            // Fails fast in managed code with a FileNotFoundException, so a missing raster file
            // never reaches the native layer call.
            if (!File.Exists(filePathName))
                throw new FileNotFoundException("There is no file with specified path!");

            string dirPath = Path.GetDirectoryName(filePathName);
            // The scale file is looked up only in the raster's own directory, under the current
            // static DefaultScaleFileName. If that file is absent, the call quietly falls back to
            // the explicit minScale/maxScale instead of failing.
            if (loadScaleFileIfExists && !File.Exists(Path.Combine(dirPath, DefaultScaleFileName)))
                loadScaleFileIfExists = false;

            string fileName = Path.GetFileName(filePathName);
            IntPtr imageLayerPtr;
            // When the scale file is used, the minScale and maxScale arguments are ignored
            // entirely; the native call reads the scale range from that file instead.
            if (!loadScaleFileIfExists)
                imageLayerPtr = TMLMapAddImageLayer(mapPtr, dirPath, fileName, minScale, maxScale);
            else
                imageLayerPtr = TMLMapAddImageLayerWithScale(mapPtr, dirPath, fileName, DefaultScaleFileName);

            // A zero pointer is the native library's only failure signal for layer creation, so it
            // is turned into a TMLException rather than being wrapped into a layer object.
            if (imageLayerPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLImageLayer.FromPointer(imageLayerPtr);
        }

        public TMLImageLayer AddImageLayerSingleImage(string imageFilePath, TMLRectangle imageExtent, double minScale, double maxScale)
        {
            // Unlike AddImageLayer, this method does not check for the file in managed code; a
            // missing file or a bad extent only shows up as a zero pointer from the native call.
            IntPtr imageLayerPtr = TMLMapAddImageLayerSingleImage(mapPtr, imageFilePath, imageExtent.XMin, imageExtent.YMin,
                                                                  imageExtent.XMax, imageExtent.YMax, minScale, maxScale);

            if (imageLayerPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLImageLayer.FromPointer(imageLayerPtr);
        }

        public TMLImageLayer AddImageLayerSingleImageWithWorldfile(string imageFilePath, double minScale, double maxScale)
        {
            IntPtr imageLayerPtr = TMLMapAddImageLayerSingleImageWithWorldFile(mapPtr, imageFilePath, minScale, maxScale);

            if (imageLayerPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLImageLayer.FromPointer(imageLayerPtr);
        }

        public TMLVectorLayerMemory AddVectorLayerMemory(TMLGGeometryType shapeType)
        {
            IntPtr vectorLayerPtr = TMLMapAddVectorLayerMemory(mapPtr, (int)shapeType);

            if (vectorLayerPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorLayerMemory.FromPointer(vectorLayerPtr);
        }

        public TMLVectorLayerShapefile AddVectorLayerShapefile(string filePath)
        {
            IntPtr vectorLayerPtr = TMLMapAddVectorLayerShapefile(mapPtr, filePath);

            if (vectorLayerPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorLayerShapefile.FromPointer(vectorLayerPtr);
        }

        public TMLVectorLayerShapefile AddVectorLayerShapefile(string filePath, double minScale, double maxScale)
        {
            // Both scale bounds are checked here before any native call, so an invalid range never
            // creates a layer. Equal bounds pass both checks.
            if(minScale < 0.0 || maxScale < 0.0)
                throw new ArgumentException("The scale can not be less than zero!");

            if(minScale > maxScale)
                throw new ArgumentException("The max scale can not be less tha min scale!");

            // The layer is created first and its scale range set second. If SetMinMaxScale throws,
            // the layer stays in the map without a range.
            TMLVectorLayerShapefile vectorLayerPtr = AddVectorLayerShapefile(filePath);
            vectorLayerPtr.SetMinMaxScale(minScale, maxScale);

            return vectorLayerPtr;
        }

        /// <summary>
        /// Attaches the window.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        public void AttachWindow(IntPtr hWnd)
        {
            int result = TMLMapAttachWindow(mapPtr, hWnd);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Centers the view.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void CenterView(int x, int y)
        {
            int result = TMLMapCenterView(mapPtr, x, y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Gets or sets the default name of the scale file.
        /// </summary>
        /// <value>The default name of the scale file.</value>
        public static string DefaultScaleFileName
        {
            get { return defaultScaleFileName; }
            set
            {
                // Throws instead of storing null, because AddImageLayer passes the name to
                // Path.Combine and to the native call.
                if(value == null)
                    throw new ArgumentNullException();

                // The value is trimmed before validation and before storing, so "  scale.tab " is
                // stored as "scale.tab", and a string of only spaces is rejected as empty.
                value = value.Trim();
                if(value.Length == 0)
                    throw new ArgumentException("A DefaultScaleFileName can not be an empty string!");

                // Splitting on the invalid path characters gives more than one piece exactly when
                // the name contains at least one of them. For example, "a|b" splits into two
                // pieces and is rejected. Only path characters are checked here, so file-name-only
                // characters such as a backslash still pass.
                if (value.Split(Path.GetInvalidPathChars()).Length > 1)
                    throw new ArgumentException("A DefaultScaleFileName can not contain an InvalidFileNameChars!");

                defaultScaleFileName = value;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public virtual void Dispose()
        {
            // The lock serializes Dispose with GetProject, so a project cannot be created on a map
            // that is being released at the same time.
            lock (this)
            {
                // Makes Dispose idempotent, because a second call sees the zero handle and does
                // nothing. An instance that was never initialized releases nothing, including its
                // project.
                if (mapPtr != IntPtr.Zero)
                {
                    // The native map is released before the project that was initialized from it.
                    TMLDll.ObjectDispose(mapPtr);
                    // Zeroing the handle right after release keeps Initialized and GetProject from
                    // using a freed pointer.
                    mapPtr = IntPtr.Zero;

                    if (project != null)
                    {
                        project.Dispose();
                        project = null;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the bitmap on bitmap.
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void DrawBitmapOnBitmap(Bitmap bmp, int x, int y)
        {
            using (Graphics gr = Graphics.FromImage(bmp))
            {
                // The HDC obtained from the Graphics must be released before the Graphics can be
                // used or disposed again. The finally block releases it even when the native draw
                // throws.
                IntPtr hdc = gr.GetHdc();
                try
                {
                    DrawBitmapOnHdc(hdc, x, y);
                }
                finally
                {
                    gr.ReleaseHdc(hdc);
                }
            }
        }

        /// <summary>
        /// Draws the bitmap on HDC.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void DrawBitmapOnHdc(IntPtr hdc, int x, int y)
        {
            int result = TMLMapDrawAsBitmap(mapPtr, hdc, x, y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Draws the map on HDC.
        /// </summary>
        /// <param name="hdc">The HDC.</param>
        /// <param name="drawScale">The draw scale.</param>
        /// <param name="drawXOffset">The draw x offset.</param>
        /// <param name="drawYOffset">The draw y offset.</param>
        public void DrawOnHdc(IntPtr hdc, double drawScale, int drawXOffset, int drawYOffset)
        {
            int result = TMLMapDrawOnHdc(mapPtr, hdc, drawScale, drawXOffset, drawYOffset);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Draws a shape to HDC with specified color
        /// </summary>
        /// <param name="hdc">a device context to draw on</param>
        /// <param name="shape">a TMLGGeometry instance to draw</param>
        /// <param name="color">a System.Drawing.Color instance to define the shape color</param>
        public void DrawShape(IntPtr hdc, TMLGGeometry shape, Color color)
        {
            // System.Drawing.Color is converted to the library's own integer color format before
            // it crosses into native code.
            int tmlColor = TMLSymbol.ToTMLColor(color);
            // The shape's native pointer is handed over directly, so the shape must stay
            // undisposed until this call returns.
            int result = TMLMapDrawObject(mapPtr, hdc, shape.GeometryPtr, tmlColor);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Draw edited point to HDC with specified color
        /// </summary>
        /// <param name="hdc">a device context to draw on</param>
        /// <param name="x">X-coord of the edited point</param>
        /// <param name="y">Y-coord of the edited point</param>
        public void DrawEditedPoint(IntPtr hdc, double x, double y)
        {
            int result = TMLMapDrawEditedPoint(mapPtr, hdc, x, y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Gets the active layer.
        /// </summary>
        /// <returns></returns>
        public TMLVectorLayerBase GetActiveLayer()
        {
            int index = GetActiveLayerIndex();
            // A negative index from the native call means there is no active vector layer, and
            // this is reported as null instead of as an exception.
            if (index >= 0)
                return GetVectorLayer(index);

            return null;
        }

        /// <summary>
        /// Gets the index of the active vector layer.
        /// </summary>
        /// <returns></returns>
        public int GetActiveLayerIndex()
        {
            // The -1 here is only an initial value; the out parameter is overwritten by the native
            // call.
            int layerIndex = -1;
            int result = TMLMapGetActiveLayerIndex(mapPtr, out layerIndex);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return layerIndex;
        }

        /// <summary>
        /// Gets the extent.
        /// </summary>
        /// <returns></returns>
        public TMLRectangle GetExtent()
        {
            // TMLRectangle is filled in place through out parameters on its fields. This works
            // only because the fields are passed by reference to a local copy, which is then
            // returned.
            TMLRectangle result = TML.TMLRectangle.Zero;

            GetExtent(out result.XMin, out result.YMin, 
                      out result.XMax, out result.YMax);

            return result;
        }

        /// <summary>
        /// Gets the extent.
        /// </summary>
        /// <param name="xMin">The x min.</param>
        /// <param name="yMin">The y min.</param>
        /// <param name="xMax">The x max.</param>
        /// <param name="yMax">The y max.</param>
        public void GetExtent(out double xMin, out double yMin, out double xMax, out double yMax)
        {
            int result = TMLMapGetExtent(mapPtr, out xMin, out yMin, out xMax, out yMax);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Gets the full extent that has all layers displayed.
        /// </summary>
        /// <returns></returns>
        public TMLRectangle GetFullExtent()
        {
            TMLRectangle extent = TMLRectangle.Zero;
            int result = TMLMapGetFullExtent(mapPtr, out extent.XMin, out extent.YMin, out extent.XMax, out extent.YMax);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return extent;
        }

        /// <summary>
        /// Gets the full extent that has all layers displayed.
        /// </summary>
        /// <param name="xMin">The x min of the full extent.</param>
        /// <param name="yMin">The y min of the full extent.</param>
        /// <param name="xMax">The x max of the full extent.</param>
        /// <param name="yMax">The y max of the full extent.</param>
        public void GetFullExtent(out double xMin, out double yMin, out double xMax, out double yMax)
        {
            int result = TMLMapGetFullExtent(mapPtr, out xMin, out yMin, out xMax, out yMax);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Gets the image layer.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        /// <returns></returns>
        public TMLImageLayer GetImageLayer(int layerIndex)
        {
            IntPtr imageLayer = GetImageLayerPtr(layerIndex);
            return TMLImageLayer.FromPointer(imageLayer);
        }

        protected IntPtr GetImageLayerPtr(int layerIndex)
        {
            // Layer type 1 selects image layers in every native call of this class, and 0 selects
            // vector layers.
            IntPtr imageLayer = TMLMapGetLayer(mapPtr, layerIndex, 1);
            if (imageLayer == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return imageLayer;
        }

        /// <summary>
        /// Gets the number of image layers in this map object.
        /// </summary>
        /// <returns></returns>
        public int GetImageLayersCount()
        {
            int res = -1;
            int result = TMLMapGetLayersCount(mapPtr, 1, out res);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return res;
        }

        /// <summary>
        /// Gets a value of the color used for showing selected vector layer features.
        /// </summary>
        /// <returns></returns>
        public Color GetLayerSelectionColor()
        {
            int tmlColor;
            int result = TMLMapGetLayerSelectionColor(mapPtr, out tmlColor);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return TMLSymbol.FromTMLColor(tmlColor);
        }

        /// <summary>
        /// Gets the map units of the map.
        /// </summary>
        /// <returns></returns>
        public TMLMapUnits GetMapUnits()
        {
            int outMapUnits;
            int result = TMLMapGetMapUnits(mapPtr, out outMapUnits);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return (TMLMapUnits)outMapUnits;
        }

        /// <summary>
        /// Gets the map unit per pixel.
        /// </summary>
        /// <returns></returns>
        public double GetMapUnitPerPixel()
        {
            double mapUnitPerPixel;
            int result = TMLMapGetMapUnitPerPixel(mapPtr, out mapUnitPerPixel);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return mapUnitPerPixel;
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <returns></returns>
        public TMLProject GetProject()
        {
            // Returns null on an uninitialized map rather than passing a zero handle to
            // TMLProjectInitialize.
            if (mapPtr == System.IntPtr.Zero) return null;

            lock (this)
            {
                // The project is created once and cached. Later calls return the same instance
                // until Dispose clears it.
                if (project == null)
                {
                    IntPtr projectPtr = TMLProjectInitialize(mapPtr);
                    // A failed native initialization returns null without caching anything, so the
                    // next call tries again.
                    if (projectPtr == IntPtr.Zero)
                        return null;

                    project = TMLProject.FromPointer(projectPtr);
                }

                return project;
            }
        }

        /// <summary>
        /// Gets the current scale.
        /// </summary>
        /// <returns></returns>
        public double GetScale()
        {
            double scale;
            int result = TMLMapGetScale(mapPtr, out scale);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return scale;
        }

        /// <summary>
        /// Gets the draw mode of the scale bar.
        /// </summary>
        /// <returns></returns>
        public TMLScaleBarDrawMode GetScaleBarDrawMode()
        {
            int outMode;
            int result = TMLMapGetScaleBarDrawMode(mapPtr, out outMode);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return (TMLScaleBarDrawMode)outMode;
        }

        /// <summary>
        /// Gets the size of the attached window.
        /// </summary>
        /// <returns></returns>
        public TMLPoint GetWindowSize()
        {
            TMLPoint result = TMLPoint.Zero;
            int error = TMLMapGetWindowSize(mapPtr, out result.X, out result.Y);
            if (error != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// Gets the size of the attached window.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void GetWindowSize(out double width, out double height)
        {
            int result = TMLMapGetWindowSize(mapPtr, out width, out height);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Gets the vector layer.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        /// <returns></returns>
        public TMLVectorLayerBase GetVectorLayer(int layerIndex)
        {
            IntPtr vectorLayer = GetVectorLayerPtr(layerIndex);
            // GetVectorLayerPtr already throws on a zero pointer, so this check never fires on the
            // shown path.
            if (vectorLayer == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return TMLVectorLayerBase.FromPointer(vectorLayer);
        }

        protected IntPtr GetVectorLayerPtr(int layerIndex)
        {
            IntPtr vectorLayer = TMLMapGetLayer(mapPtr, layerIndex, 0);
            if (vectorLayer == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return vectorLayer;
        }

        /// <summary>
        /// Gets the number of vector layers in this map object.
        /// </summary>
        /// <returns></returns>
        public int GetVectorLayersCount()
        {
            int res = -1;
            int result = TMLMapGetLayersCount(mapPtr, 0, out res);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Gets the version info.
        /// </summary>
        /// <returns></returns>
        public TMLVersionInfo GetVersionInfo()
        {
            return TMLDll.GetVersionInfo();
        }

        /// <summary>
        /// Initializes map
        /// </summary>
        /// <param name="width">map width in screen coords (in pixels)</param>
        /// <param name="height">map height in screen coords (in pixels)</param>
        public void Initialize(int width, int height)
        {
            // Calling Initialize again while the map already exists is a no-op; the new width and
            // height are ignored. The native result is stored unchecked, so a zero result leaves
            // Initialized false.
            if (mapPtr == IntPtr.Zero)
                mapPtr = TMLMapInitialize(width, height);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:TMLMap"/> is initialized.
        /// </summary>
        /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
        public bool Initialized
        {
            get { return (mapPtr != IntPtr.Zero); }
        }

        /// <summary>
        /// Moves the image layer.
        /// </summary>
        /// <param name="fromLayerIndex">From layer index.</param>
        /// <param name="toLayerIndex">To layer index.</param>
        public void MoveImageLayer(int fromLayerIndex, int toLayerIndex)
        {
            int result = TMLMapMoveLayer(mapPtr, fromLayerIndex, toLayerIndex, 1);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Moves the image layer to bottom.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void MoveImageLayerToBottom(int layerIndex)
        {
            int result = TMLMapMoveLayerToBottom(mapPtr, layerIndex, 1);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Moves the image layer to top.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void MoveImageLayerToTop(int layerIndex)
        {
            int result = TMLMapMoveLayerToTop(mapPtr, layerIndex, 1);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Moves the vector layer.
        /// </summary>
        /// <param name="fromLayerIndex">From layer index.</param>
        /// <param name="toLayerIndex">To layer index.</param>
        public void MoveVectorLayer(int fromLayerIndex, int toLayerIndex)
        {
            int result = TMLMapMoveLayer(mapPtr, fromLayerIndex, toLayerIndex, 0);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Moves the vector layer to bottom.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void MoveVectorLayerToBottom(int layerIndex)
        {
            int result = TMLMapMoveLayerToBottom(mapPtr, layerIndex, 0);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Moves the vector layer to top.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void MoveVectorLayerToTop(int layerIndex)
        {
            int result = TMLMapMoveLayerToTop(mapPtr, layerIndex, 0);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Pans the view.
        /// </summary>
        /// <param name="xScreen">The screen X.</param>
        /// <param name="yScreen">The screen Y.</param>
        public void PanView(int xScreen, int yScreen)
        {
            int result = TMLMapPanView(mapPtr, xScreen, yScreen);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Transforms a real point to a screen point
        /// </summary>
        /// <param name="xReal">a real map coordinate X</param>
        /// <param name="yReal">a real map coordinate Y</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint RealToScreenPoint(double xReal, double yReal)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapReal2ScreenCoords(mapPtr, xReal, yReal, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a real point to a screen point
        /// </summary>
        /// <param name="realPoint">a real map coordinate X and Y</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint RealToScreenPoint(TMLPoint realPoint)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapReal2ScreenCoords(mapPtr, realPoint.X, realPoint.Y, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a real point to a screen point
        /// </summary>
        /// <param name="xReal">a real map coordinate X</param>
        /// <param name="yReal">a real map coordinate Y</param>
        /// <param name="xScreen">the screen coordinate X</param>
        /// <param name="yScreen">the screen coordinate Y</param>
        public void RealToScreenPoint(double xReal, double yReal, out double xScreen, out double yScreen)
        {
            int result = TMLMapReal2ScreenCoords(mapPtr, xReal, yReal, out xScreen, out yScreen);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Transforms a real size to a screen size
        /// </summary>
        /// <param name="widthReal">a real width</param>
        /// <param name="heightReal">a real height</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint RealToScreenSize(double widthReal, double heightReal)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapReal2ScreenSize(mapPtr, widthReal, heightReal, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a real size to a screen size
        /// </summary>
        /// <param name="realSize">a real  width and height</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint RealToScreenSize(TMLPoint realSize)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapReal2ScreenSize(mapPtr, realSize.X, realSize.Y, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a real size to a screen size
        /// </summary>
        /// <param name="widthReal">a real width</param>
        /// <param name="heightReal">a real height</param>
        /// <param name="widthScreen">the screen width</param>
        /// <param name="heightScreen">the screen height</param>
        public void RealToScreenSize(double widthReal, double heightReal, out double widthScreen, out double heightScreen)
        {
            int result = TMLMapReal2ScreenSize(mapPtr, widthReal, heightReal, out widthScreen, out heightScreen);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Removes all image layers from this map object.
        /// </summary>
        public void RemoveAllImageLayers()
        {
            // Removes layers always at index 0 and asks for the count again on each pass, because
            // each removal shifts the remaining indexes down. With 3 layers, index 0 is removed
            // three times, and the loop ends when the count reaches 0.
            while (GetImageLayersCount() > 0)
                RemoveImageLayer(0);
        }

        /// <summary>
        /// Removes all vector layers from this map object.
        /// </summary>
        public void RemoveAllVectorLayers()
        {
            while (GetVectorLayersCount() > 0)
                RemoveVectorLayer(0);
        }

        /// <summary>
        /// Removes the image layer by its index.
        /// </summary>
        /// <param name="layerIndex"></param>
        public void RemoveImageLayer(int layerIndex)
        {
            // The managed wrapper of the image layer is disposed first. The finally block then
            // removes the layer from the native map even if Dispose throws, so the map never keeps
            // a layer whose wrapper is half-released.
            TMLImageLayer layer = GetImageLayer(layerIndex);
            try
            {
                layer.Dispose();
            }
            finally
            {
                // An exception thrown here replaces any exception from layer.Dispose.
                int result = TMLMapRemoveLayer(mapPtr, layerIndex, 1);
                if (result != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Removes the vector layer by its index.
        /// </summary>
        /// <param name="layerIndex">the index of the layer to be removed</param>
        public void RemoveVectorLayer(int layerIndex)
        {
            // Unlike RemoveImageLayer, no managed layer wrapper is fetched or disposed; only the
            // native removal is requested.
            int result = TMLMapRemoveLayer(mapPtr, layerIndex, 0);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Transforms a screen point to a real point
        /// </summary>
        /// <param name="xScreen">a screen point X</param>
        /// <param name="yScreen">a screen point Y</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint ScreenToRealPoint(int xScreen, int yScreen)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapScreen2RealCoords(mapPtr, xScreen, yScreen, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a screen point to a real point
        /// </summary>
        /// <param name="xScreen">a screen point X</param>
        /// <param name="yScreen">a screen point Y</param>
        /// <param name="xReal">the real coordinate X</param>
        /// <param name="yReal">the real coordinate Y</param>
        public void ScreenToRealPoint(int xScreen, int yScreen, out double xReal, out double yReal)
        {
            int result = TMLMapScreen2RealCoords(mapPtr, xScreen, yScreen, out xReal, out yReal);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Transforms a screen size to a real size
        /// </summary>
        /// <param name="widthScreen">a screen width</param>
        /// <param name="heightScreen">a screen height</param>
        /// <returns>a corresponding TMLPoint object</returns>
        public TMLPoint ScreenToRealSize(int widthScreen, int heightScreen)
        {
            TMLPoint res = TMLPoint.Zero;
            int result = TMLMapScreen2RealSize(mapPtr, widthScreen, heightScreen, out res.X, out res.Y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return res;
        }

        /// <summary>
        /// Transforms a screen size to a real size
        /// </summary>
        /// <param name="widthScreen">a screen width</param>
        /// <param name="heightScreen">a screen height</param>
        /// <param name="widthReal">the real width</param>
        /// <param name="heightReal">the real height</param>
        public void ScreenToRealSize(int widthScreen, int heightScreen, out double widthReal, out double heightReal)
        {
            int result = TMLMapScreen2RealSize(mapPtr, widthScreen, heightScreen, out widthReal, out heightReal);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the index of the active vector layer.
        /// </summary>
        /// <param name="layerIndex">the index of the vector layer to make active in this map</param>
        public void SetActiveLayerIndex(int layerIndex)
        {
            int result = TMLMapSetActiveLayerIndex(mapPtr, layerIndex);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// The method should be called each time when map view should be redrawn.
        /// </summary>
        public void SetDirty()
        {
            int result = TMLMapSetDirty(mapPtr);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the extent.
        /// </summary>
        /// <param name="xMin">The x min.</param>
        /// <param name="yMin">The y min.</param>
        /// <param name="xMax">The x max.</param>
        /// <param name="yMax">The y max.</param>
        public void SetExtent(double xMin, double yMin, double xMax, double yMax)
        {
            int result = TMLMapSetExtent(mapPtr, xMin, yMin, xMax, yMax);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the extent.
        /// </summary>
        /// <param name="extent">The extent.</param>
        public void SetExtent(TMLRectangle extent)
        {
            int result = TMLMapSetExtent(mapPtr, extent.XMin, extent.YMin, extent.XMax, extent.YMax);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets a value of the color used for showing selected vector layer features.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetLayerSelectionColor(Color color)
        {
            int result = TMLMapSetLayerSelectionColor(mapPtr, TMLSymbol.ToTMLColor(color));
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the map units.
        /// </summary>
        /// <param name="mapUnits">The map units.</param>
        public void SetMapUnits(TMLMapUnits mapUnits)
        {
            int result = TMLMapSetMapUnits(mapPtr, (int)mapUnits);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the scale.
        /// </summary>
        /// <param name="scale">The scale.</param>
        public void SetScale(double scale)
        {
            int result = TMLMapSetScale(mapPtr, scale);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the draw mode of the map's scale bar.
        /// </summary>
        /// <param name="drawMode">The draw mode.</param>
        public void SetScaleBarDrawMode(TMLScaleBarDrawMode drawMode)
        {
            int result = TMLMapSetScaleBarDrawMode(mapPtr, (int)drawMode);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Sets the size of the attached window.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void SetWindowSize(int width, int height)
        {
            int result = TMLMapSetWindowSize(mapPtr, width, height);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Zooms the view with specified factor.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor.</param>
        public void ZoomByFactor(double zoomFactor)
        {
            // Zooming is done in managed code by rebuilding the current extent around its own
            // center, not by the native TMLMapZoom.
            TMLRectangle extent = GetExtent();
            TMLPoint center = extent.Center;

            // A factor greater than 1 shrinks the extent, which zooms in, and a factor between 0
            // and 1 enlarges it. A factor of 0 divides to infinity, so no check stops it before
            // SetExtent.
            double width = extent.Width / zoomFactor;
            double height = extent.Height / zoomFactor;

            // Halving gives the distances from the center to each edge. For example, an extent
            // from 0 to 100 zoomed by a factor of 2 gives a width of 50 and a half-width of 25, so
            // the new extent runs from 25 to 75.
            width /= 2;
            height /= 2;
            extent.XMin = center.X - width;
            extent.XMax = center.X + width;
            extent.YMin = center.Y - height;
            extent.YMax = center.Y + height;

            SetExtent(extent);
        }

        /// <summary>
        /// Zooms inside the view in two times.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void ZoomIn2xView(int x, int y)
        {
            int result = TMLMapZoomIn2xView(mapPtr, x, y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Zooms the view to the area corresponding to the new size
        /// </summary>
        /// <param name="x1">the x coordinate of the first corner of the new view</param>
        /// <param name="y1">the y coordinate of the first corner of the new view</param>
        /// <param name="x2">the x coordinate of the second corner of the new view</param>
        /// <param name="y2">the y coordinate of the second corner of the new view</param>
        public void ZoomInView(int x1, int y1, int x2, int y2)
        {
            int result = TMLMapZoomInView(mapPtr, x1, y1, x2, y2);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Zooms outside the view in two times.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void ZoomOut2xView(int x, int y)
        {
            int result = TMLMapZoomOut2xView(mapPtr, x, y);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Zooms to the image layer extent.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void ZoomToImageLayerExtent(int layerIndex)
        {
            int result = TMLMapZoomToLayerExtent(mapPtr, layerIndex, 1);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Zooms to the vector layer extent.
        /// </summary>
        /// <param name="layerIndex">Index of the layer.</param>
        public void ZoomToVectorLayerExtent(int layerIndex)
        {
            int result = TMLMapZoomToLayerExtent(mapPtr, layerIndex, 0);
            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }
    }
}
