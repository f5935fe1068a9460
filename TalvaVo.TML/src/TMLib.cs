using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using TalvaVo.ShpLib;

namespace TalvaVo.TML
{
	/// <summary>
	/// Describes the type of the geometry in the various geometry classes.
	/// </summary>
	public enum TMLGGeometryType
	{
		//! Unsupported geometry type.
		Unsupported = 256,
		//! Null value.
		Null = 0,
		//! For 2D space
		Point = 1,
		//! For 2D space
		Line = 3,
		//! For 2D space
		Polygon = 5,
		// Spellings used by callers.
		geomtPoint = Point,
		geomtPolygon = Polygon,
		Multipolyline = Line
	}

	/// <summary>
	/// Map Units
	/// </summary>
	public enum TMLMapUnits
	{
		//! The degress.
		Degrees = 0,
		//! The meters.
		Meters = 1,
		//! Units not set.
		Unknown = -1
	}

	/// <summary>
	/// Describes the type of the renderer in this class.
	/// </summary>
	public enum TMLRendererType
	{
		//! The simple renderer type.
		Simple = 0,
		//! The unique values renderer type.
		Unique = 1,
		//! The range values renderer type.
		Range = 2
	}

	/// <summary>
	/// Kind of data a map layer holds.
	/// </summary>
	public enum TMLLayerType
	{
		VectorLayer = 0,
		ImageLayer = 1,
		Vector = VectorLayer
	}

	/// <summary>
	/// Where a vector layer's shapes are stored.
	/// </summary>
	public enum TMLVectorLayerType
	{
		Unknown = 0,
		Shapefile = 1,
		Memory = 2,
	}

	/// <summary>
	/// Describes the edit mode that is used when editing a vector.
	/// </summary>
	public enum TMLVectorLayerEditMode
	{
		/// <summary>
		/// None means no edit is in progress.
		/// </summary>
		None = 0,
		EditShape = 1,
		AddNewShape = 2,
		// Spellings used by callers.
		NoEdition = None,
		editModeView = None
	}

	/// <summary>
	/// Describes the draw mode for a map scalebar.
	/// </summary>
	public enum TMLScaleBarDrawMode
	{
		//! Don't draw the scalebar.
		None = 0,
		//! Draw in left top corder of the map.
		LeftTop = 1,
		//! Draw in left bottom corder of the map.
		LeftBottom = 2,
		//! Draw in right top corder of the map.
		RightTop = 3,
		//! Draw in right bottom corder of the map.
		RightBottom = 4
	}

	/// <summary>
	/// Describes the point style for a TMLSymbol class.
	/// </summary>
	public enum TMLSymbolPointStyle
	{
		//! Circle point symbol.
		Circle = 0,
		//! Triangle point symbol.
		Triangle = 1,
		//! Rectangle point symbol.
		Rectangle = 2,
		//! No symbol.
		None = 3,
		//! Slash point symbol.
		Slash = 4,
		//! Star point symbol.
		psStar = 5,
		// Spellings used by callers.
		PointStyleNoPoint = None,
		Round = Circle,
		psEllipse = Circle,
		psRectangle = Rectangle
	}

	/// <summary>
	/// Describes the line style for a TMLSymbol class.
	/// </summary>
	public enum TMLSymbolLineStyle
	{
		//! No line symbol.
		Null = 5,
		//! Solid line symbol.
		Solid = 0,
		//! Dashed line symbol.
		Dash = 1,
		//! Dotted line symbol.
		Dot = 2,
		// Spellings used by callers.
		LineStyleSolid = Solid,
		lsSolid = Solid,
		LineStyleDash = Dash,
		NoLine = Null,
		lsNull = Null,
		lsDotted = Dot
	}

	/// <summary>
	/// Describes the fill style for a TMLSymbol class.
	/// </summary>
	public enum TMLSymbolFillStyle
	{
		//! No fill symbol.
		Transparent = -1,
		//! Solid fill symbol.
		Solid = 0,
		//! Diagonal hatch fill symbol.
		PatternDiagonal = 1,
		// Spellings used by callers.
		NoFill = Transparent,
		fsSolid = Solid
	}

	/// <summary>
	/// Describes the type of a TMLSymbol class.
	/// </summary>
	public enum TMLSymbolType
	{
		//! The symbol is for representation of polygon shapes.
		Polygon = 0,
		//! The symbol is for representation of line shapes.
		Line = 1,
		//! The symbol is for representation of point shapes.
		Point = 2,
		//! The symbol is one character from a Ttf font
		Font = 3,
		//! The symbol is one image
		Icon = 4,
		// Spellings used by callers.
		smbtPolygon = Polygon,
		tsPolygon = Polygon,
		Fill = Polygon,
		smbtLine = Line,
		tsLine = Line,
		tsPoint = Point,
		tsFont = Font
	}

	/// <summary>
	/// Describes the types of endings at the start and end of a line shape
	/// </summary>
	public enum TMLLineEndingType
	{
		//! The no line endings type.
		None = 0,
		//! The arrow line endings type.
		Arrow = 1,
		//! The circle line endings type.
		Circle = 2,
		EndingArrow = Arrow
	}

	/// <summary>
	/// Describes the type of a field in a vector layer.
	/// </summary>
	public enum TMLFieldType 
	{
		// Unknown (not loaded) type
		Unknown = 0,
		// No type (empty)
		None = 10,
		// String type
		String = 11,
		// Date type
		Date = 12,
		// Double type
		Double = 13,
		// Integer type
		Integer = 14,
		// Boolean type
		Boolean = 15,
		// Character type (not given by DBF fields)
		Character = 16
	}

	/// <summary>
	/// Describes the source type of the field in a vector layer.
	/// </summary>
	public enum TMLFieldSource
	{
		// Unknown (not loaded) type
		Unknown = 0,
		// DBF
		Dbf = 1,
		// From data base or other file type
		Foreign = 10
	}

	/// <summary>
	/// Geometry class which is a base class for all geometry classes. Supports 2D points, lines and polygons.
	/// </summary>
	public class TMLGGeometry : IDisposable
	{
		/// <summary>
		/// Private field for the constructors.
		/// </summary>
		private bool m_allowDispose;
		/// <summary>
		/// Private field for the constructors.
		/// </summary>
		private IntPtr m_geometryPtr;
		/// <summary>
		/// Private field for the constructors.
		/// </summary>
		private TMLGGeometryType m_geometryType;

		/// <summary>
		/// Adds a part.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryAddPart")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryAddPart (IntPtr geometryPtr, double x, double y, out bool resultOk);

		/// <summary>
		/// Adds a point to a geometry multipart or point/multipoint.
		/// </summary>
		/// <param name="partIndex">The index of the geometry part. This parameter is ignored if the shape is point or multipoint.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryAddPoint")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryAddPoint (IntPtr geometryPtr, int partIndex, double x, double y, out bool resultOk);

		/// <summary>
		/// Clones.
		/// </summary>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryClone")]
		private static extern IntPtr TMLGGeometryClone (IntPtr geometryPtr);
		     
		/// <summary>
		/// Gets the distance from a point to this geometry.
		/// </summary>
		/// <param name="distance">The distance.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryDistanceTo")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryDistanceTo (IntPtr geometryPtr, double x, double y, out double distance, out double xNearest, out double yNearest);

		/// <summary>
		/// Gets the distance from a point to this geometry points.
		/// </summary>
		/// <param name="distance">The distance.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryDistanceToPoints")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryDistanceToPoints (IntPtr geometryPtr, double x, double y, out double distance, out double xNearest, out double yNearest);
		     
		/// <summary>
		/// Finds the nearest part and point.
		/// </summary>
		/// <param name="partIndex">Index of the part.</param>
		/// <param name="pointIndex">Index of the point.</param>
		/// <param name="distance">The distance.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryFindNearestPartAndPoint")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryFindNearestPartAndPoint (IntPtr geometryPtr, double x, double y, out int partIndex, out int pointIndex, out double distance);
		     
		/// <summary>
		/// Finds the nearest part and segment.
		/// </summary>
		/// <param name="partIndex">Index of of the part.</param>
		/// <param name="segmentIndex">Index of the segment.</param>
		/// <param name="distance">The distance.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryFindNearestPartAndSegment")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryFindNearestPartAndSegment (IntPtr geometryPtr, double x, double y, out int partIndex, out int segmentIndex, out double distance);
		     
		/// <summary>
		/// Gets the attribute value as char *.
		/// </summary>
		/// <param name="attributeValue">The attribute value.</param>
		/// <param name="bufferLength">Length of the buffer.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetAttributeValueAsAnsi")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetAttributeValueAsAnsi (IntPtr geometryPtr, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1)] byte[] attributeValue, int bufferLength);
		     
		/// <summary>
		/// Gets the centroid coordinates of the geometry.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetCentroid")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetCentroid (IntPtr geometryPtr, out double x, out double y);
		     
		/// <summary>
		/// Gets the extent.
		/// </summary>
		/// <param name="xMin">The x min.</param>
		/// <param name="yMin">The y min.</param>
		/// <param name="xMax">The x max.</param>
		/// <param name="yMax">The y max.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetExtent")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetExtent (IntPtr geometryPtr, out double xMin, out double yMin, out double xMax, out double yMax);
		     
		/// <summary>
		/// Gets the type of the geometry.
		/// </summary>
		/// <param name="geometryType">Type of the geometry.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetGeometryType")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetGeometryType (IntPtr geometryPtr, out int geometryType);
		     
		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <param name="id">The id.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetId")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetId (IntPtr geometryPtr, out int id);

		/// <summary>
		/// Gets the area.
		/// </summary>
		/// <param name="area">The area.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetArea")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetArea (IntPtr geometryPtr, out double area);
		
		/// <summary>
		/// Gets the label value.
		/// </summary>
		/// <param name="attributeValue">The attribute value.</param>
		/// <param name="bufferLength">Length of the buffer.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetLabelValue", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetLabelValue (IntPtr geometryPtr, StringBuilder attributeValue, int bufferLength);
		     
		/// <summary>
		/// Gets the parts count.
		/// </summary>
		/// <param name="partsCount">The parts count.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetPartsCount")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetPartsCount (IntPtr geometryPtr, out int partsCount);
		     
		/// <summary>
		/// Gets the points count.
		/// </summary>
		/// <param name="partIndex">The index of the geometry part. This parameter is ignored and should be zero if the shape is point or multipoint.</param>
		/// <param name="pointsCount">The points count.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetPointsCount")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetPointsCount (IntPtr geometryPtr, int partIndex, out int pointsCount);
		     
		/// <summary>
		/// Gets the coordinates of a point of a multipart, point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">The index of of the geometry part. This parameter is ignored and should be zero if the shape is point or multipoint.</param>
		/// <param name="pointIndex">The index of the point.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryGetPointCoords")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryGetPointCoords (IntPtr geometryPtr, int partIndex, int pointIndex, out double x, out double y);
		     
		/// <summary>
		/// Inserts a point.
		/// </summary>
		/// <param name="partIndex">Index of the part.</param>
		/// <param name="pointIndex">Index of the point.</param>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryInsertPoint")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryInsertPoint (IntPtr geometryPtr, int partIndex, int pointIndex, double x, double y, out bool resultOk);
		     
		/// <summary>
		/// Determines whether this instance is multipart shape.
		/// </summary>
		/// <param name="testResult">if set to <c>true</c> [test result].</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryIsMultipartShape")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryIsMultipartShape (IntPtr geometryPtr, out bool testResult);
	     
		/// <summary>
		/// Determines whether this instance is multipoint shape.
		/// </summary>
		/// <param name="testResult">if set to <c>true</c> [test result].</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryIsMultipointShape")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryIsMultipointShape (IntPtr geometryPtr, out bool testResult);
	    
		/// <summary>
		/// Moves the shape.
		/// </summary>
		/// <param name="xOffset">The x offset.</param>
		/// <param name="yOffset">The y offset.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryMoveShape")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryMoveShape (IntPtr geometryPtr, double xOffset, double yOffset);
		     
		/// <summary>
		/// Removes the part.
		/// </summary>
		/// <param name="partIndex">Index of the part.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryRemovePart")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryRemovePart (IntPtr geometryPtr, int partIndex, out bool resultOk);
	     
		/// <summary>
		/// Removes the point.
		/// </summary>
		/// <param name="partIndex">The index of the geometry part. This parameter is ignored if the shape is point or multipoint.</param>
		/// <param name="pointIndex">The index of the point.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometryRemovePoint")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometryRemovePoint (IntPtr geometryPtr, int partIndex, int pointIndex, out bool resultOk);
	    
		/// <summary>
		/// Sets the value of the vector geometry label.
		/// </summary>
		/// <param name="attributeValue">The attribute value.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometrySetLabelValue", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometrySetLabelValue (IntPtr geometryPtr, string attributeValue);
	     
		/// <summary>
		/// Sets the value that is used in the renderer.
		/// </summary>
		/// <param name="attributeValue">The attribute value.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometrySetRenderValue", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometrySetRenderValue (IntPtr geometryPtr, string attributeValue);
	     
		/// <summary>
		/// Sets the coordinates of a point of a multipart, point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">The geometry part index. This parameter is ignored and should be zero if the shape is point or multipoint.</param>
		/// <param name="pointIndex">The point index.</param>
		[DllImport("tmldll.dll", EntryPoint = "TMLGGeometrySetPointCoords")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLGGeometrySetPointCoords (IntPtr geometryPtr, int partIndex, int pointIndex, double x, double y);
	
		/// <summary>
		/// Constructor. Create a new geometry object from a pointer.
		/// </summary>
		/// <param name="geometryPtr">C++ pointer to the geometry object.</param>
		private TMLGGeometry(IntPtr geometryPtr, bool allowDispose)
		{
			// A zero pointer is rejected before any native call is made with it.
			if (geometryPtr == IntPtr.Zero)
			{
				throw new ArgumentException("The pointer can not be a null value!");
			}

			m_allowDispose = allowDispose;
			// The native type is read before the pointer is stored. If that query fails, the
			// TMLException leaves no half-built wrapper behind.
			m_geometryType = GetGeometryType(geometryPtr);

			m_geometryPtr = geometryPtr;
		}

		/// <summary>
		/// Constructor. Create a new geometry object from a pointer and geometry type.
		/// </summary>
		/// <param name="geometryPtr">C++ pointer to the geometry object.</param>
		/// <param name="geometryType">Geometry type.</param>
		/// <param name="allowDispose">If set to <c>true</c> the object will be deleted when the Dispose method is called.</param>
		protected TMLGGeometry (IntPtr geometryPtr, TMLGGeometryType geometryType, bool allowDispose)
		{
			// A zero pointer is rejected first, so the type check below never queries a null
			// object.
			if (geometryPtr == IntPtr.Zero)
			{
				throw new ArgumentException("The pointer can not be a null value!", "geometryPtr");
			}

			// A derived wrapper must declare the same type the native object reports. A mismatch
			// throws before any field is set.
			if (geometryType != GetGeometryType(geometryPtr))
			{
				throw new TMLException("The type of geometry and geometryType are not the same!");
			}

			m_allowDispose = allowDispose;

			m_geometryPtr = geometryPtr;
			m_geometryType = geometryType;
		}

		/// <summary>
		/// Adds a part.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>True if the part was added.</returns>
		public bool AddPart (TMLPoint point)
		{
			bool resultOk;
			// A nonzero hRes means the native call itself failed and throws. resultOk false means
			// the call ran but did not add the part.
			int hRes = TMLGGeometryAddPart(m_geometryPtr, point.X, point.Y, out resultOk);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return resultOk;
		}

		/// <summary>
		/// Adds a point to a geometry multipart or point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">
		/// The index of the geometry part. This parameter is ignored if the shape is point or multipoint.
		/// </param>
		/// <param name="point">The point</param>
		/// <returns>True if the point was added. False if the operation is not executed because of a wrong parameter.</returns>
		public bool AddPoint (int partIndex, TMLPoint point)
		{
			bool resultOk;
			// As with the other edit calls, an exception signals a native failure. A false return
			// signals a rejected part index or point.
			int hRes = TMLGGeometryAddPoint(m_geometryPtr, partIndex, point.X, point.Y, out resultOk);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return resultOk; 
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>The cloned TMLGGeometry object.</returns>
		public TMLGGeometry Clone()
		{
			IntPtr ptr = TMLGGeometryClone(m_geometryPtr);
			// A zero pointer from the native clone call is treated as a failure, and no wrapper is
			// created for it.
			if (ptr == IntPtr.Zero) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			// The cloned native object is owned by the new wrapper, so disposing the clone frees
			// it without touching this instance.
			return TMLGGeometry.FromPointer(ptr, true);
		}

		/// <summary>
		/// Exports the shape to a shapefile object.
		/// </summary>
		/// <returns>The created SHPObject instance</returns>
		public SHPObject CreateShpObject()
		{
			GISShapeLib shplib = new GISShapeLib();

			// A geometry with zero parts gives empty arrays and zero vertices, so both loops are
			// skipped.
			int numParts = GetPartsCount();
			int[] arrStarts = new int[numParts];
			int[] arrParts = new int[numParts];

			// Calculate number of vertices
			int numVertices = 0;
			for (int i = 0; i < numParts; i++)
			{
				// Each part's start is the running total of the points in the parts before it. For
				// example, parts with 4 and 3 points give starts 0 and 4 and a total of 7
				// vertices.
				arrStarts[i] = numVertices;
                numVertices += GetPointsCount(i);
				arrParts[i] = 5;
			}

			double[] arrX = new double[numVertices];
			double[] arrY = new double[numVertices];
			int index=0;
            
			// This loop writes the points in the same part order the first loop counted them. So
			// index ends at numVertices only if the point counts have not changed between the two
			// loops.
			for (int i = 0; i < numParts; i++)
			{
				for (int j = 0; j < GetPointsCount(i); j++)
				{
					TMLPoint point = GetPointCoords(i, j);
					arrX[index] = point.X;
					arrY[index] = point.Y;
					index ++;
				}
			}
			// GeometryType is passed as its integer enum value, which matches the codes
			// ToGeometryType reads (0, 1, 3, 5). Parts and vertices use the arrays built above. No
			// Z or M arrays are supplied.
			return shplib.SHPCreateObject((int)GeometryType, -1, numParts, arrStarts, arrParts, numVertices, arrX, arrY, null, null);
		}
	
		/// <summary>
		/// Releases all the resources used by this instance.
		/// </summary>
		public void Dispose ()
		{
			// Only wrappers created with allowDispose free the native object; borrowed pointers
			// are left alone. The pointer is checked again inside the lock and then set to zero,
			// so a second or concurrent Dispose call frees nothing twice.
			if ((m_allowDispose == true) && (m_geometryPtr != IntPtr.Zero)) { lock (this) { if (m_geometryPtr != IntPtr.Zero) { TMLDll.ObjectDispose(m_geometryPtr); m_geometryPtr = IntPtr.Zero; } } }
		}
	
		/// <summary>
		/// Returns the smallest distance from the given point to the geometry.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>The distance.</returns>
		public double DistanceTo (TMLPoint point)
		{
			double distance;
			TMLPoint resultPoint;
			// The nearest point is required by the native signature but not needed here. It is
			// filled into a local and dropped.
			int hRes = TMLGGeometryDistanceTo(m_geometryPtr, point.X, point.Y, out distance, out resultPoint.X, out resultPoint.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Returns the smallest distance from the given point to the geometry.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="nearestPoint">The point on the geometry that is the shortest point to the given point.</param>
		/// <returns>The distance.</returns>
		public double DistanceTo (TMLPoint point, ref TMLPoint nearestPoint)
		{
			double distance;
			// nearestPoint is overwritten by the native call. Its incoming value is not read.
			int hRes = TMLGGeometryDistanceTo(m_geometryPtr, point.X, point.Y, out distance, out nearestPoint.X, out nearestPoint.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Returns the smallest distance from the given point to the geometry's points.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>The distance.</returns>
		public double DistanceToPoints (TMLPoint point)
		{
			double distance;
			TMLPoint nearestPoint;
			// This version measures only to the vertices, so the result can be larger than
			// DistanceTo for the same point.
			int hRes = TMLGGeometryDistanceToPoints(m_geometryPtr, point.X, point.Y, out distance, out nearestPoint.X, out nearestPoint.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Returns the smallest distance from the given point to the geometry's points.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="nearestPoint">The point on the geometry that is the shortest point to the given point.</param>
		/// <returns>The distance.</returns>
		public double DistanceToPoints (TMLPoint point, ref TMLPoint nearestPoint)
		{
			double distance;
			int hRes = TMLGGeometryDistanceToPoints(m_geometryPtr, point.X, point.Y, out distance, out nearestPoint.X, out nearestPoint.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Gets the extent of the object.
		/// </summary>
		/// <value>The extent.</value>
		public TMLRectangle Extent
		{
			get
			{
				// The fields start at zero and are then overwritten by the native extent on
				// success.
				TMLRectangle extent = TMLRectangle.Zero;
				int hRes = TMLGGeometryGetExtent(m_geometryPtr, out extent.XMin, out extent.YMin, out extent.XMax, out extent.YMax);
				if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
				return extent;
			}
		}

		/// <summary>
		/// Find the nearest part and point from a specified location.
		/// </summary>
		/// <param name="point">The test point.</param>
		/// <param name="partIndex">The index of the geometry part that has the nearest point to the given point parameter.</param>
		/// <param name="pointIndex">The index of the point that is the nearest to the given point parameter.</param>
		/// <returns>The distance between the given point and the nearest result point.</returns>
		public double FindNearestPartAndPoint (TMLPoint point, out int partIndex, out int pointIndex)
		{
			double distance;
			// partIndex and pointIndex are only meaningful when hRes is zero. On failure the
			// exception is thrown before they are returned.
			int hRes = TMLGGeometryFindNearestPartAndPoint(m_geometryPtr, point.X, point.Y, out partIndex, out pointIndex, out distance);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Find the nearest part and segment from a specified location.
		/// </summary>
		/// <param name="point">The test point.</param>
		/// <param name="partIndex">The index of the geometry part that has the nearest segment (line between two points) to the given point parameter.</param>
		/// <param name="segmentIndex">The index of the segment that is the nearest to the given point parameter.</param>
		/// <returns>The distance between the given point and the nearest result point.</returns>
		public double FindNearestPartAndSegment (TMLPoint point, out int partIndex, out int segmentIndex)
		{
			double distance;
			// segmentIndex counts the lines between consecutive points, so a part with n points
			// has n-1 segments.
			int hRes = TMLGGeometryFindNearestPartAndSegment(m_geometryPtr, point.X, point.Y, out partIndex, out segmentIndex, out distance);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }

			return distance;
		}

		/// <summary>
		/// Creates a new instance of this class from an existing pointer.
		/// </summary>
		/// <param name="geometryPtr">C++ pointer to the geometry object.</param>
		/// <param name="allowDispose">If set to <c>true</c> the object will be deleted when the Dispose method is called.</param>
		/// <returns>The geometry instance.</returns>
		public static TMLGGeometry FromPointer(IntPtr geometryPtr, bool allowDispose)
		{
			TMLGGeometryType geometryType = GetGeometryType(geometryPtr);
			// The constructor reads the geometry type itself and throws ArgumentException for a
			// zero pointer.
			return new TMLGGeometry(geometryPtr, allowDispose);
		}

		/// <summary>
		/// Gets the geometry type.
		/// </summary>
		/// <value>The type of this geometry</value>
		public TMLGGeometryType GeometryType
		{
			get { return m_geometryType; }
		}

		/// <summary>
		/// Gets the attributes value as ansi which is dependent by a parent shape file (shx).
		/// </summary>
		/// <param name="vectorLayer">The vector layer used to decode the value.</param>
		/// <returns>Value of the attribute as a string.</returns>
		public string GetAttributeValueAsAnsi (TMLVectorLayerBase vectorLayer)
		{
			// The buffer holds 256 bytes, but only 255 are offered to the native call, which
			// leaves one byte spare. The raw bytes are turned into text by the layer's own
			// encoding, not by the marshaller.
			byte[] value = new byte[256-1+1];
			int hRes = TMLGGeometryGetAttributeValueAsAnsi(m_geometryPtr, value, 255);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return vectorLayer.EncodeBytesToString(value);
		}

		/// <summary>
		/// Gets the centroid coordinates of the geometry.
		/// </summary>
		/// <returns>The centroid point.</returns>
		public TMLPoint GetCentroid ()
		{
			double x, y;
			int hRes = TMLGGeometryGetCentroid(m_geometryPtr, out x, out y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return new TMLPoint(x, y);
		}

		/// <summary>
		/// Gets the extent of the object.
		/// </summary>
		public virtual void GetExtent (out double xMin, out double yMin, out double xMax, out double yMax)
		{
			int hRes = TMLGGeometryGetExtent(m_geometryPtr, out xMin, out yMin, out xMax, out yMax);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		/// <summary>
		/// Gets the Id of the geometry. In SHP files all ids are unique, counting begins from 1.
		/// </summary>
		/// <returns>Geometry id.</returns>
		public int GetId ()
		{
			int id;
			// Ids from SHP files start at 1, so zero is not a valid file record id.
			int hRes = TMLGGeometryGetId(m_geometryPtr, out id);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return id;
		}

		/// <summary>
		/// Gets the area of the geometry object.
		/// </summary>
		/// <returns>The area.</returns>
		public double GetArea ()
		{
			double area;
			int hRes = TMLGGeometryGetArea(m_geometryPtr, out area);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return area;
		}

		/// <summary>
		/// Gets the value of the vector geometry attribute label.
		/// </summary>
		/// <returns>The label value of the geometry.</returns>
		public string GetLabelValue ()
		{
			StringBuilder labelValue = new StringBuilder();
			// The capacity is one larger than the 255 characters offered to the native call, which
			// leaves room for the terminating character.
			labelValue.Capacity = 255+1;
			int hRes = TMLGGeometryGetLabelValue(m_geometryPtr, labelValue, 255);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return labelValue.ToString();
		}

		/// <summary>
		/// Gets the parts count.
		/// </summary>
		/// <returns>The number of parts.</returns>
		public int GetPartsCount ()
		{
			int partsCount;
			int hRes = TMLGGeometryGetPartsCount(m_geometryPtr, out partsCount);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return partsCount;
		}

		/// <summary>
		/// Gets the coordinates of a point of a multipart, point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">
		/// The index of of the geometry part. This parameter is ignored
		/// and should be zero if the shape is point or multipoint.
		/// </param>
		/// <param name="pointIndex">The index of the point.</param>
		/// <returns>The coordinates a the point as a result.</returns>
		public TMLPoint GetPointCoords (int partIndex, int pointIndex)
		{
			TMLPoint point = TMLPoint.Zero;
			int hRes = TMLGGeometryGetPointCoords(m_geometryPtr, partIndex, pointIndex, out point.X, out point.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return point;
		}
     
		/// <summary>
		/// Gets the coordinates of a point of a multipart, point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">
		/// The index of of the geometry part. This parameter is ignored
		/// and should be zero if the shape is point or multipoint.
		/// </param>
		/// <param name="pointIndex">The index of the point.</param>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		public void GetPointCoords (int partIndex, int pointIndex, out double x, out double y)
		{
			int hRes = TMLGGeometryGetPointCoords(m_geometryPtr, partIndex, pointIndex, out x, out y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		/// <summary>
		/// Gets the points count of a part.
		/// </summary>
		/// <param name="partIndex">
		/// The index of the geometry part. This parameter is ignored
		/// and should be zero if the shape is point or multipoint.
		/// </param>
		/// <returns>The number of points.</returns>
		public int GetPointsCount (int partIndex)
		{
			int pointsCount;
			// For a point or multipoint shape, call this with partIndex zero.
			int hRes = TMLGGeometryGetPointsCount(m_geometryPtr, partIndex, out pointsCount);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return pointsCount;
		}

		/// <summary>
		/// Inserts a point.
		/// </summary>
		/// <param name="partIndex">Index of the part.</param>
		/// <param name="pointIndex">Index of the point.</param>
		/// <param name="point">The point.</param>
		/// <returns>True if the point was inserted.</returns>
		public bool InsertPoint (int partIndex, int pointIndex, TMLPoint point)
		{
			bool resultOk;
			// pointIndex is the position at which the new point is placed within the part. A bad
			// index gives false, not an exception.
			int hRes = TMLGGeometryInsertPoint(m_geometryPtr, partIndex, pointIndex, point.X, point.Y, out resultOk);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return resultOk;
		}

		/// <summary>
		/// Determines whether this instance is multipart shape.
		/// </summary>
		/// <value>test result</value>
		public bool IsMultipartShape
		{
			get
			{
				bool testResult;
				int hRes = TMLGGeometryIsMultipartShape(m_geometryPtr, out testResult);
				if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
				return testResult;
			}
		}
     
		/// <summary>
		/// Determines whether this instance is multipoint shape.
		/// </summary>
		/// <value>test result</value>
		public bool IsMultipointShape
		{
			get
			{
				bool testResult;
				int hRes = TMLGGeometryIsMultipointShape(m_geometryPtr, out testResult);
				if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
				return testResult;
			}
		}
     
		/// <summary>
		/// Moves the shape.
		/// </summary>
		/// <param name="xOffset">The x offset.</param>
		/// <param name="yOffset">The y offset.</param>
		public void MoveShape (double xOffset, double yOffset)
		{
			// The offsets are added to every point, so MoveShape(0, 0) leaves the shape unchanged.
			int hRes = TMLGGeometryMoveShape(m_geometryPtr, xOffset, yOffset);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}
	
		/// <summary>
		/// Removes the part.
		/// </summary>
		/// <param name="partIndex">Index of the part.</param>
		/// <returns>True if the part was removed.</returns>
		public bool RemovePart (int partIndex)
		{
			bool resultOk;
			// Removing a part shifts the indices of later parts, so indices cached before this
			// call may no longer match.
			int hRes = TMLGGeometryRemovePart(m_geometryPtr, partIndex, out resultOk);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return resultOk;
		}	

		/// <summary>
		/// Removes the point.
		/// </summary>
		/// <param name="partIndex">
		/// The index of the geometry part. This parameter is ignored if the shape is point or multipoint.
		/// </param>
		/// <param name="pointIndex">The index of the point.</param>
		/// <returns>True if the point was removed. False if the operation is not executed because of a wrong parameter.</returns>
		public bool RemovePoint (int partIndex, int pointIndex)
		{
			bool resultOk;
			// Removing a point shifts the indices of later points in the same part down by one.
			int hRes = TMLGGeometryRemovePoint(m_geometryPtr, partIndex, pointIndex, out resultOk);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return resultOk; 
		}

		/// <summary>
		/// Sets the value of the vector geometry label.
		/// </summary>
		/// <param name="labelValue">The label value.</param>
		public void SetLabelValue (string labelValue)
		{
			// The label string is marshalled as Unicode to the native call.
			int hRes = TMLGGeometrySetLabelValue(m_geometryPtr, labelValue);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		/// <summary>
		/// Sets the value that is used in the renderer.
		/// </summary>
		/// <param name="renderValue">The render value.</param>
		public void SetRenderValue (string renderValue)
		{
			// The render value is passed as a string, even when the renderer compares it against
			// numeric ranges.
			int hRes = TMLGGeometrySetRenderValue(m_geometryPtr, renderValue);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		/// <summary>
		/// Sets the coordinates of a point of a multipart, point/multipoint shape.
		/// </summary>
		/// <param name="partIndex">
		/// The geometry part index. This parameter is ignored and should
		/// be zero if the shape is point or multipoint.
		/// </param>
		/// <param name="pointIndex">The point index.</param>
		/// <param name="point">The point</param>
		public void SetPointCoords (int partIndex, int pointIndex, TMLPoint point)
		{
			// This overwrites an existing point. For a point or multipoint shape, partIndex should
			// be zero.
			int hRes = TMLGGeometrySetPointCoords(m_geometryPtr, partIndex, pointIndex, point.X, point.Y);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		// ###########################################################################
		// ############################# Helper Methods ##############################
		// ###########################################################################

		/// <summary>
		/// Converts an integer geometry type code into an enum.
		/// </summary>
		/// <param name="tmlGGeometryType">TML geometry type.</param>
		/// <returns>The geometry type corresponding to the given integer code.</returns>
		public static TMLGGeometryType ToGeometryType (int tmlGGeometryType)
		{
			// Any code other than 0, 1, 3 or 5 maps to Unsupported. For example, 8 gives
			// Unsupported.
			switch (tmlGGeometryType)
			{
				case 0: return TMLGGeometryType.Null;
				case 1: return TMLGGeometryType.Point;
				case 3: return TMLGGeometryType.Line;
				case 5: return TMLGGeometryType.Polygon;
				default: return TMLGGeometryType.Unsupported;
			}
		}

		/// <summary>
		/// Reports the geometry type.
		/// </summary>
		/// <param name="geometryPtr">The geometry PTR.</param>
		/// <returns>The geometry type.</returns>
		protected static TMLGGeometryType GetGeometryType (IntPtr geometryPtr)
		{
			int geometryType;
			// This runs against the raw pointer before any wrapper exists, so the constructors can
			// validate the type with it.
			int hRes = TMLGGeometryGetGeometryType(geometryPtr, out geometryType);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return ToGeometryType(geometryType);
		}

		// ###########################################################################
		// ############################ Internal Methods #############################
		// ###########################################################################

		/// <summary>
		/// Gets a pointer to the internal geometry which is instance of the TMLGGeometry class.
		/// </summary>
		/// <value>A pointer to the internal geometry.</value>
		internal IntPtr GeometryPtr
		{
			// After Dispose on an owning wrapper, this property returns IntPtr.Zero.
			get { return m_geometryPtr; }
		}
	}	

	/// <summary>
	/// Represents a vector layer renderer.
	/// </summary>
	public class TMLVectorRangeRenderer : TMLVectorRenderer
	{
		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeAddSymbol", CharSet = CharSet.Unicode)]
		private static extern IntPtr TMLVectorRendererRangeAddSymbol (IntPtr renderer, double minValue, double maxValue, TMLSymbolType symbolType);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeClearSymbols", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLVectorRendererRangeClearSymbols (IntPtr renderer);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeGetCount", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLVectorRendererRangeGetCount (IntPtr renderer, out int count);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeGetFieldName", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLVectorRendererRangeGetFieldName (IntPtr renderer, StringBuilder fieldName, int bufferLength);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeGetMax", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLVectorRendererRangeGetMax (IntPtr renderer, int index, out double maxValue);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeGetMin", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int TMLVectorRendererRangeGetMin (IntPtr renderer, int index, out double minValue);

		[DllImport("tmldll.dll", EntryPoint = "TMLVectorRendererRangeGetSymbol", CharSet = CharSet.Unicode)]
		private static extern IntPtr TMLVectorRendererRangeGetSymbol (IntPtr renderer, int index);

		/// <summary>
		/// Instances are created only through FromPointer, with the renderer type fixed to Range.
		/// </summary>
		private TMLVectorRangeRenderer (TMLVectorLayerBase vectorLayerBase, IntPtr rendererPtr) : base(vectorLayerBase, rendererPtr, TMLRendererType.Range) { }

		/// <summary>
		/// Adds a symbol.
		/// </summary>
		/// <param name="minValue">Minimum value of the symbol.</param>
		/// <param name="maxValue">Maximum value of the symbol.</param>
		/// <param name="symbolType">Symbol type</param>
		/// <returns>The symbol that has been added.</returns>
		public TMLSymbol AddSymbol (double minValue, double maxValue, TMLSymbolType symbolType)
		{
			// minValue and maxValue are passed through unchanged, and their order is not checked
			// on this side.
			IntPtr symbolPtr = TMLVectorRendererRangeAddSymbol(RendererPtr, minValue, maxValue, symbolType);
			// A zero pointer here makes this method return null instead of throwing, unlike
			// GetSymbol. Callers must check for null.
			if (symbolPtr == IntPtr.Zero) { return null; }
			return TMLSymbol.FromPointer(symbolPtr);
		}

		/// <summary>
		/// Removes all symbols.
		/// </summary>
		public void ClearSymbols ()
		{
			// After clearing, GetCount should report zero, and symbol indices from before the call
			// no longer apply.
			int hRes = TMLVectorRendererRangeClearSymbols(RendererPtr);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
		}

		/// <summary>
		/// Instance class from a pointer.
		/// </summary>
		/// <param name="vectorLayer">The vector layer.</param>
		/// <param name="rendererPtr">The renderer PTR.</param>
		/// <returns>The renderer instance.</returns>
		public static TMLVectorRangeRenderer FromPointer (TMLVectorLayerBase vectorLayer, IntPtr rendererPtr)
		{
			// The pointer is wrapped as given. No native call checks it here.
			return new TMLVectorRangeRenderer(vectorLayer, rendererPtr);
		}

		/// <summary>
		/// Gets the number of symbols.
		/// </summary>
		public int GetCount ()
		{
			int count;
			// Valid symbol indices for GetMinimum, GetMaximum and GetSymbol run from 0 to count-1.
			int hRes = TMLVectorRendererRangeGetCount(RendererPtr, out count);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return count;
		}

		/// <summary>
		/// Gets the name of the field used by the renderer.
		/// </summary>
		/// <returns>The field name.</returns>
		public string GetFieldName ()
		{
			StringBuilder fieldName = new StringBuilder();
			// The buffer length passed is 30 characters, and the capacity is one more to hold the
			// terminator.
			fieldName.Capacity = 30+1;
			int hRes = TMLVectorRendererRangeGetFieldName(RendererPtr, fieldName, 30);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return fieldName.ToString();
		}

		/// <summary>
		/// Gets the maximum value of the given symbol.
		/// </summary>
		/// <param name="index">Symbol index.</param>
		/// <returns>The maximum value.</returns>
		public double GetMaximum (int index)
		{
			double value;
			int hRes = TMLVectorRendererRangeGetMax(RendererPtr, index, out value);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return value;
		}

		/// <summary>
		/// Gets the minimum value of the given symbol.
		/// </summary>
		/// <param name="index">Symbol index.</param>
		/// <returns>The minimum value.</returns>
		public double GetMinimum (int index)
		{
			double value;
			int hRes = TMLVectorRendererRangeGetMin(RendererPtr, index, out value);
			if (hRes != 0) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return value;
		}

		/// <summary>
		/// Returns the symbol.
		/// </summary>
		/// <param name="index">Symbol index.</param>
		/// <returns>The symbol.</returns>
		public TMLSymbol GetSymbol (int index)
		{
			IntPtr symbolPtr = TMLVectorRendererRangeGetSymbol(RendererPtr, index);
			// A zero symbol pointer, for example from an index outside 0..GetCount()-1, throws
			// here instead of returning null.
			if (symbolPtr == IntPtr.Zero) { throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE); }
			return TMLSymbol.FromPointer(symbolPtr);
		}
	}
}
