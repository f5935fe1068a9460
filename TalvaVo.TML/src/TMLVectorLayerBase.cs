/*
 * Wraps a native vector layer from tmldll.dll in managed methods for shapes, selection, fields,
 * attributes, renderers and shape editing. Each method passes the LayerPtr handle inherited from
 * TMLLayer to one imported function and converts the answer. A nonzero status code becomes a
 * TMLException with the shared WRONG_RESULT message. A returned pointer is wrapped in a managed
 * object, or becomes null where having no object is a normal state. The only managed state is the
 * layer kind fixed at construction; selection, edit state and attribute data stay on the native
 * side, and the static FromPointer reads the kind there to build the matching subclass.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Base of the concrete vector layer wrappers; its constructor is protected, so instances come
    /// from subclasses such as the memory layer, usually reached through FromPointer.
    /// </summary>
    public class TMLVectorLayerBase : TMLLayer
    {
        #region DLL functions wrappers
        /// <summary>
        /// Every import takes the native layer handle first. Those returning int report success as
        /// 0 and hand back results through out or ref parameters, while those returning IntPtr give
        /// a native object or zero.
        /// </summary>
        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseAddNewShape(IntPtr layerPtr, double x, double y);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseAddNewEmptyShape(IntPtr layerPtr);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseAddSelection(IntPtr layerPtr, int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseAddSelectionByRectangle(IntPtr layerPtr, double xMin, double yMin, double xMax, double yMax);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseBuildSpatialIndex(IntPtr layerPtr, bool forceBuild);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseCalculateFieldSummarize(IntPtr layerPtr, int fieldIndex, ref double minValue, ref double maxValue, out int notNullCount);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseCancelUpdateShape(IntPtr layerPtr, out bool result);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseClearSelection(IntPtr layerPtr);

        /// <summary>
        /// CharSet.Unicode marshals the field name as a UTF-16 string; the other string-taking
        /// imports marked this way do the same, while the AsAnsi imports exchange raw bytes.
        /// </summary>
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr TMLVectorLayerBaseCreateLabelRenderer(IntPtr layerPtr, string fieldName);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseCreateSelectionVectorRenderer(IntPtr layerPtr);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr TMLVectorLayerBaseCreateVectorRangeRenderer(IntPtr layerPtr, string fieldName);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseCreateVectorSimpleRenderer(IntPtr layerPtr);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr TMLVectorLayerBaseCreateVectorUniqueRenderer(IntPtr layerPtr, string fieldName);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseDeleteShape(IntPtr layerPtr, int shapeIndex, out bool result);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseEditShape(IntPtr layerPtr, int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseEditShapeWithTopology(IntPtr layerPtr, int shapeIndex);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorLayerBaseFindFieldIndex(IntPtr layerPtr, string fieldName, out int fieldIndex);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseFindShapeIndex(IntPtr layerPtr, double x, double y, double searchDistance, bool findNearest, out int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetEditableShape(IntPtr layerPtr);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetEditableShapeIndex(IntPtr layerPtr, out int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetEditMode(IntPtr layerPtr, out int editMode);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetField(IntPtr layerPtr, int fieldIndex);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetFieldsCount(IntPtr layerPtr, out int fieldsCount);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetLabelRenderer(IntPtr layerPtr);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetSelectionShapeIndex(IntPtr layerPtr, int selIndex, out int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetSelectionVectorRenderer(IntPtr layerPtr);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetShape(IntPtr layerPtr, int shapeIndex);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetSelectionCount(IntPtr layerPtr, out int shapesCount);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetShapesCount(IntPtr layerPtr, out int shapesCount);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetShapeType(IntPtr layerPtr, out int shapeType);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseGetVectorLayerType(IntPtr layerPtr, out int vectorLayerType);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerBaseGetVectorRenderer(IntPtr layerPtr);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseMovePointInEdition(IntPtr layerPtr, int iPart, int iPoint, double x, double y);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseReadDoubleAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, out double attribute);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseReadIntegerAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, out int attribute);
        
        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseReadIsNullAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, out bool isNull);

        /// <summary>
        /// The native side fills the StringBuilder, and bufferLength tells it how much room that
        /// builder has.
        /// </summary>
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorLayerBaseReadStringAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, StringBuilder attributeBuffer, int bufferLength);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseReadStringAttributeAsAnsi(IntPtr layerPtr, int recordIndex, int fieldIndex, byte[] attributeBuffer, int bufferLength);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseUpdateShape(IntPtr layerPtr, out bool resultOk);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseWriteDoubleAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, double attribute, out bool result);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseWriteIntegerAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, int attribute, out bool result);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseWriteIsNullAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, out bool result);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorLayerBaseWriteStringAttribute(IntPtr layerPtr, int recordIndex, int fieldIndex, string attributeBuffer, out bool result);

        /// <summary>
        /// The byte array goes across as a pointer to its first element with no length beside it,
        /// so the text's end is marked only by the zero byte EncodeStringToBytes appends.
        /// </summary>
        [DllImport("tmldll.dll")]
        static extern int TMLVectorLayerBaseWriteStringAttributeAsAnsi(IntPtr layerPtr, int recordIndex, int fieldIndex, [MarshalAs(UnmanagedType.LPArray)]byte[] attributeBuffer, out bool result);
        #endregion

        /// <summary>
        /// Kind given by the subclass constructor; VectorLayerType returns it without asking the
        /// native layer again.
        /// </summary>
        TMLVectorLayerType vectorLayerType;

        /// <summary>
        /// Registers the handle with TMLLayer as a vector layer and keeps the kind the subclass
        /// passes, e.g. Memory for the memory layer.
        /// </summary>
        protected TMLVectorLayerBase(IntPtr layerPtr, TMLVectorLayerType vectorLayerType)
            : base(layerPtr, TMLLayerType.VectorLayer)
        {
            this.vectorLayerType = vectorLayerType;
        }

        /// <summary>
        /// Asks the native layer for a new shape starting at (x, y) and wraps the geometry it
        /// returns. Unlike EditShape, a zero pointer gives null rather than an exception, so
        /// callers must test the result.
        /// </summary>
        public TMLGGeometry AddNewShape(double x, double y)
        {
            IntPtr ptr = TMLVectorLayerBaseAddNewShape(LayerPtr, x, y);
            if (ptr == IntPtr.Zero)
                return null;

            // The false flag matches the one GetEditableShape uses for the layer's editable
            // geometry.
            return TMLGGeometry.FromPointer(ptr, false);
        }

        /// <summary>
        /// Same as the overload above, except the native shape is created with no starting point;
        /// null again means nothing came back.
        /// </summary>
        public TMLGGeometry AddNewShape()
        {
            IntPtr ptr = TMLVectorLayerBaseAddNewEmptyShape(LayerPtr);
            if (ptr == IntPtr.Zero)
                return null;

            return TMLGGeometry.FromPointer(ptr, false);
        }

        /// <summary>
        /// Adds the shape at shapeIndex to the native selection set; any nonzero status throws.
        /// </summary>
        public void AddSelection(int shapeIndex)
        {
            int result = TMLVectorLayerBaseAddSelection(LayerPtr, shapeIndex);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        public void AddSelectionByRectangle(TMLRectangle rect)
        {
            // The bounds are copied to locals because the native function takes four separate
            // doubles, in the order xMin, yMin, xMax, yMax.
            double xMin = rect.XMin;
            double yMin = rect.YMin;
            double xMax = rect.XMax;
            double yMax = rect.YMax;

            int result = TMLVectorLayerBaseAddSelectionByRectangle(LayerPtr, xMin, yMin, xMax, yMax);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        public void BuildSpatialIndex(bool forceBuild)
        {
            // forceBuild is passed through unchanged; whether an existing index gets rebuilt is
            // decided natively.
            int result = TMLVectorLayerBaseBuildSpatialIndex(LayerPtr, forceBuild);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Returns how many records of the field are not null and delivers the field's minimum and
        /// maximum through the out parameters.
        /// </summary>
        public int CalculateFieldSummarize(int fieldIndex, out double minValue, out double maxValue)
        {
            // The native call takes these by ref, so they need values first; if it leaves them as
            // they are, the caller receives minValue 1.0 and maxValue -1.0.
            minValue = 1.0;
            maxValue = -1.0;

            int notNullCount;
            int result;
            result = TMLVectorLayerBaseCalculateFieldSummarize(LayerPtr, fieldIndex, ref minValue, ref maxValue, out notNullCount);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            return notNullCount;
        }

        /// <summary>
        /// Two outcomes are kept apart: a nonzero status throws, while the native boolean is
        /// returned as is, so false does not raise an exception.
        /// </summary>
        public bool CancelUpdateShape()
        {
            bool result;
            int res = TMLVectorLayerBaseCancelUpdateShape(LayerPtr, out result);

            if (res != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// Empties the native selection set that AddSelection and AddSelectionByRectangle add to.
        /// </summary>
        public void ClearSelection()
        {
            int result = TMLVectorLayerBaseClearSelection(LayerPtr);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Creates a label renderer for the named field; unlike GetLabelRenderer, a zero pointer
        /// here counts as failure and throws.
        /// </summary>
        public TMLLabelRenderer CreateLabelRenderer(string fieldName)
        {
            IntPtr ptr = TMLVectorLayerBaseCreateLabelRenderer(LayerPtr, fieldName);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            // The label renderer wrapper is built from the pointer alone, while the vector
            // renderer wrappers below also receive this layer.
            return TMLLabelRenderer.FromPointer(ptr);
        }

        /// <summary>
        /// Like every Create method here, a zero pointer throws, whereas the matching Get methods
        /// return null.
        /// </summary>
        public TMLVectorRenderer CreateSelectionVectorRenderer()
        {
            IntPtr ptr = TMLVectorLayerBaseCreateSelectionVectorRenderer(LayerPtr);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorRenderer.FromPointer(this, ptr);
        }

        /// <summary>
        /// Range and unique renderers take a field name, sent as UTF-16; the simple and selection
        /// renderers take none.
        /// </summary>
        public TMLVectorRangeRenderer CreateVectorRangeRenderer(string fieldName)
        {
            IntPtr ptr = TMLVectorLayerBaseCreateVectorRangeRenderer(LayerPtr, fieldName);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorRangeRenderer.FromPointer(this, ptr);
        }

        public TMLVectorRenderer CreateVectorSimpleRenderer()
        {
            IntPtr ptr = TMLVectorLayerBaseCreateVectorSimpleRenderer(LayerPtr);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorRenderer.FromPointer(this, ptr);
        }

        public TMLVectorUniqueRenderer CreateVectorUniqueRenderer(string fieldName)
        {
            IntPtr ptr = TMLVectorLayerBaseCreateVectorUniqueRenderer(LayerPtr, fieldName);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLVectorUniqueRenderer.FromPointer(this, ptr);
        }

        /// <summary>
        /// Deletes the shape at shapeIndex; the native boolean is returned and only a nonzero
        /// status throws.
        /// </summary>
        public bool DeleteShape(int shapeIndex)
        {
            bool result;
            int res = TMLVectorLayerBaseDeleteShape(LayerPtr, shapeIndex, out result);

            if (res != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// Forwards shapeIndex to the native edit call and throws when no geometry comes back, so a
        /// returned value is never null.
        /// </summary>
        public TMLGGeometry EditShape(int shapeIndex)
        {
            IntPtr ptr = TMLVectorLayerBaseEditShape(LayerPtr, shapeIndex);

            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLGGeometry.FromPointer(ptr, false);
        }

        /// <summary>
        /// Same contract as EditShape, through a separate native entry point.
        /// </summary>
        public TMLGGeometry EditShapeWithTopology(int shapeIndex)
        {
            IntPtr ptr = TMLVectorLayerBaseEditShapeWithTopology(LayerPtr, shapeIndex);

            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLGGeometry.FromPointer(ptr, false);
        }

        /// <summary>
        /// Turns a zero-terminated ASCII buffer, as filled by ReadStringAttributeAsAnsi, into a
        /// string; being virtual, a subclass may decode differently.
        /// </summary>
        public virtual string EncodeBytesToString(byte[] bytes)
        {
            // length starts at the whole array, so a buffer containing no zero byte is decoded in
            // full.
            int length = (int)bytes.Length;
            for (int i = 0; i < bytes.Length; i++)
            {
                // The first zero byte ends the text and later bytes are ignored. Example: {0x41,
                // 0x42, 0x00, 0x43} stops at i = 2 and gives "AB".
                if (bytes[i] == 0)
                {
                    length = i;
                    break;
                }
            }
            if (length == -1)
                return null;
            // A new byte[] is all zeros, so a buffer the native side did not write to decodes to
            // String.Empty without calling the encoder.
            if (length == 0)
                return String.Empty;

            // Encoding.ASCII decodes any byte above 127 as '?', so characters outside ASCII do not
            // survive.
            return Encoding.ASCII.GetString(bytes, 0, length);
        }

        /// <summary>
        /// Builds the zero-terminated byte form that WriteStringAttributeAsAnsi sends; virtual,
        /// like its decoding counterpart.
        /// </summary>
        public virtual byte[] EncodeStringToBytes(string dbfString)
        {
            int charCount = dbfString.Length;
            // One extra byte holds the terminator: "AB" has 2 chars and gives a 3-byte buffer
            // {0x41, 0x42, 0x00}.
            int byteCount = charCount + 1;
            byte[] buffer = new byte[byteCount];

            // Encoding.ASCII writes one byte per char and replaces any char above 127 with '?'; a
            // null dbfString already throws at .Length above.
            Encoding.ASCII.GetBytes(dbfString, 0, charCount, buffer, 0);

            buffer[charCount] = 0;
            return buffer;
        }

        /// <summary>
        /// Looks up a field by name, sent as UTF-16; the index returned is what GetField and the
        /// Read and Write attribute methods take.
        /// </summary>
        public int FindFieldIndex(string fieldName)
        {
            int fieldIndex;
            int result = TMLVectorLayerBaseFindFieldIndex(LayerPtr, fieldName, out fieldIndex);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return fieldIndex;
        }

        /// <summary>
        /// Asks the native layer for a shape around (x, y) within searchDistance, with findNearest
        /// passed through. Only a nonzero status throws, so whatever index the native side reports
        /// when it finds nothing is returned as is.
        /// </summary>
        public int FindShapeIndex(double x, double y, double searchDistance, bool findNearest)
        {
            int shapeIndex;
            int result = TMLVectorLayerBaseFindShapeIndex(LayerPtr, x, y, searchDistance, findNearest, out shapeIndex);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return shapeIndex;
        }

        /// <summary>
        /// Convenience overload that unpacks the point's X and Y.
        /// </summary>
        public int FindShapeIndex(TMLPoint point, double searchDistance, bool findNearest)
        {
            return FindShapeIndex(point.X, point.Y, searchDistance, findNearest);
        }

        /// <summary>
        /// Factory for callers holding only a native handle: it reads the kind natively, then
        /// delegates to the matching subclass's FromPointer.
        /// </summary>
        public static TMLVectorLayerBase FromPointer(IntPtr layerPtr)
        {
            TMLVectorLayerType type = GetVectorLayerType(layerPtr);
            if (type == TMLVectorLayerType.Memory)
                return TMLVectorLayerMemory.FromPointer(layerPtr);
            if (type == TMLVectorLayerType.Shapefile)
                return TMLVectorLayerShapefile.FromPointer(layerPtr);

            // Any other kind ends here, including an unnamed value that ToVectorLayerType cast
            // from an unexpected integer.
            throw new TMLException("The specified vector layer has an unknown type!");
        }

        public TMLGGeometry GetEditableShape()
        {
            IntPtr ptr = TMLVectorLayerBaseGetEditableShape(LayerPtr);

            if (ptr == IntPtr.Zero)
                return null; // no shape is being edited; the edit tools test for null

            return TMLGGeometry.FromPointer(ptr, false); // don't auto-destroy it because it's the editable geometry of the layer
        }

        /// <summary>
        /// Index of the shape in edit as the native side reports it; only a nonzero status throws.
        /// </summary>
        public int GetEditableShapeIndex()
        {
            int shapeIndex;
            int result = TMLVectorLayerBaseGetEditableShapeIndex(LayerPtr, out shapeIndex);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return shapeIndex;

        }

        /// <summary>
        /// The raw integer goes through ToEditMode, a plain cast.
        /// </summary>
        public TMLVectorLayerEditMode GetEditMode()
        {
            int editMode;
            int result = TMLVectorLayerBaseGetEditMode(LayerPtr, out editMode);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return ToEditMode(editMode);
        }

        /// <summary>
        /// Wraps the field at fieldIndex together with this layer; an index that yields no native
        /// field throws.
        /// </summary>
        public TMLField GetField(int fieldIndex)
        {
            IntPtr ptr = TMLVectorLayerBaseGetField(LayerPtr, fieldIndex);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLField.FromPointer(this, ptr);
        }

        public int GetFieldsCount()
        {
            int fieldsCount;
            int result = TMLVectorLayerBaseGetFieldsCount(LayerPtr, out fieldsCount);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return fieldsCount;
        }

        public TMLLabelRenderer GetLabelRenderer()
        {
            IntPtr ptr = TMLVectorLayerBaseGetLabelRenderer(LayerPtr);
            if (ptr == IntPtr.Zero)
                return null; // not exception if no label renderer

            return TMLLabelRenderer.FromPointer(ptr);
        }

        /// <summary>
        /// Pair with GetSelectionShapeIndex to walk the selected shapes.
        /// </summary>
        public int GetSelectionCount()
        {
            int shapesCount;
            int result = TMLVectorLayerBaseGetSelectionCount(LayerPtr, out shapesCount);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return shapesCount;
        }

        /// <summary>
        /// Maps a position within the selection to the shape's index in the layer, which GetShape
        /// and the attribute methods take.
        /// </summary>
        public int GetSelectionShapeIndex(int selIndex)
        {
            int shapeIndex;
            int result = TMLVectorLayerBaseGetSelectionShapeIndex(LayerPtr, selIndex, out shapeIndex);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return shapeIndex;
        }

        /// <summary>
        /// A zero pointer is a normal state here, unlike in CreateSelectionVectorRenderer.
        /// </summary>
        public TMLVectorRenderer GetSelectionVectorRenderer()
        {
            IntPtr ptr = TMLVectorLayerBaseGetSelectionVectorRenderer(LayerPtr);
            if (ptr == IntPtr.Zero)
                return null; // not exception if no renderer

            return TMLVectorRenderer.FromPointer(this, ptr);
        }

        /// <summary>
        /// Unlike GetEditableShape, a missing geometry is an error here: an index that yields no
        /// native shape throws.
        /// </summary>
        public TMLGGeometry GetShape(int shapeIndex)
        {
            IntPtr ptr = TMLVectorLayerBaseGetShape(LayerPtr, shapeIndex);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLGGeometry.FromPointer(ptr, false);
        }

        public int GetShapesCount()
        {
            int shapesCount;
            int result = TMLVectorLayerBaseGetShapesCount(LayerPtr, out shapesCount);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return shapesCount;
        }

        /// <summary>
        /// The native integer is converted by TMLGGeometry.ToGeometryType.
        /// </summary>
        public TMLGGeometryType GetShapeType()
        {
            int shapeType;
            int result = TMLVectorLayerBaseGetShapeType(LayerPtr, out shapeType);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLGGeometry.ToGeometryType(shapeType);
        }

        /// <summary>
        /// Static because FromPointer needs the kind before any wrapper exists; it reads whatever
        /// handle it is given, not this instance's LayerPtr.
        /// </summary>
        public static TMLVectorLayerType GetVectorLayerType(IntPtr layerPtr)
        {
            int vectorLayerType;
            int result = TMLVectorLayerBaseGetVectorLayerType(layerPtr, out vectorLayerType);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            TMLVectorLayerType layerType = ToVectorLayerType(vectorLayerType);

            return layerType;
        }

        public TMLVectorRenderer GetVectorRenderer()
        {
            IntPtr ptr = TMLVectorLayerBaseGetVectorRenderer(LayerPtr);
            if (ptr == IntPtr.Zero)
                return null; // not exception if no renderer

            return TMLVectorRenderer.FromPointer(this, ptr);
        }

        /// <summary>
        /// Sends new coordinates for point iPoint of part iPart of the geometry in edit.
        /// </summary>
        public void MovePointInEdition(int iPart, int iPoint, double x, double y)
        {
            TMLVectorLayerBaseMovePointInEdition(LayerPtr, iPart, iPoint, x, y);
        }

        /// <summary>
        /// Returns a plain double, so a null value can only be told apart with ReadIsNullAttribute.
        /// </summary>
        public double ReadDoubleAttribute(int recordIndex, int fieldIndex)
        {
            double attribute;
            int result = TMLVectorLayerBaseReadDoubleAttribute(LayerPtr, recordIndex, fieldIndex, out attribute);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return attribute;
        }

        public int ReadIntegerAttribute(int recordIndex, int fieldIndex)
        {
            int attribute;
            int result = TMLVectorLayerBaseReadIntegerAttribute(LayerPtr, recordIndex, fieldIndex, out attribute);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return attribute;
        }

        public bool ReadIsNullAttribute(int recordIndex, int fieldIndex)
        {
            bool isNull;
            int result = TMLVectorLayerBaseReadIsNullAttribute(LayerPtr, recordIndex, fieldIndex, out isNull);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return isNull;
        }

        /// <summary>
        /// Default capacity of 256 UTF-16 chars.
        /// </summary>
        public string ReadStringAttribute(int recordIndex, int fieldIndex)
        {
            return ReadStringAttribute(recordIndex, fieldIndex, 256);
        }

        /// <summary>
        /// bufferLength serves as both the StringBuilder capacity and the length given to the
        /// native call, so the two always agree.
        /// </summary>
        public string ReadStringAttribute(int recordIndex, int fieldIndex, int bufferLength)
        {
            StringBuilder strBuilder = new StringBuilder(bufferLength);
            int result = TMLVectorLayerBaseReadStringAttribute(LayerPtr, recordIndex, fieldIndex, strBuilder, bufferLength);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            String attribute = strBuilder.ToString();

            return attribute;
        }

        /// <summary>
        /// Default of 255 bytes; decoding keeps everything before the first zero byte, or all 255
        /// bytes if there is none.
        /// </summary>
        public string ReadStringAttributeAsAnsi(int recordIndex, int fieldIndex)
        {
            return ReadStringAttributeAsAnsi(recordIndex, fieldIndex, 256 - 1);
        }

        public string ReadStringAttributeAsAnsi(int recordIndex, int fieldIndex, int bufferLength)
        {
            // The buffer holds bufferLength bytes and the same length is passed to the native
            // call.
            byte[] buffer = new byte[bufferLength];
            ReadStringAttributeAsAnsi(recordIndex, fieldIndex, buffer, bufferLength);
            // Decoding goes through the virtual EncodeBytesToString, so a subclass override
            // changes every ANSI read that uses this overload.
            return EncodeBytesToString(buffer);
        }

        /// <summary>
        /// Low-level form that fills a caller-owned buffer; only the number bufferLength reaches
        /// the native side, so it must not exceed attributeBuffer.Length.
        /// </summary>
        public void ReadStringAttributeAsAnsi(int recordIndex, int fieldIndex, byte[] attributeBuffer, int bufferLength)
        {
            int result = TMLVectorLayerBaseReadStringAttributeAsAnsi(LayerPtr, recordIndex, fieldIndex, attributeBuffer, bufferLength);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Plain cast: any integer becomes an enum value, named or not, with no check.
        /// </summary>
        public static TMLVectorLayerEditMode ToEditMode(int editMode)
        {
            return (TMLVectorLayerEditMode)editMode;
        }

        /// <summary>
        /// Same unchecked cast; an unnamed value is caught only later, by the exception in
        /// FromPointer.
        /// </summary>
        public static TMLVectorLayerType ToVectorLayerType(int vectorLayerType)
        {
            return (TMLVectorLayerType)vectorLayerType;
        }

        /// <summary>
        /// Asks the native layer to apply the current shape edit; its boolean is returned and only
        /// a nonzero status throws.
        /// </summary>
        public bool UpdateShape()
        {
            bool resultOk;
            int result = TMLVectorLayerBaseUpdateShape(LayerPtr, out resultOk);

            if (result != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return resultOk;
        }
        
        public TMLVectorLayerType VectorLayerType
        {
            get { return vectorLayerType; }
        }

        /// <summary>
        /// Each Write method returns the native boolean result; a nonzero status code still throws.
        /// </summary>
        public bool WriteDoubleAttribute(int recordIndex, int fieldIndex, double attribute)
        {
            bool result;
            int resCode = TMLVectorLayerBaseWriteDoubleAttribute(LayerPtr, recordIndex, fieldIndex, attribute, out result);

            if (resCode != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        public bool WriteIntegerAttribute(int recordIndex, int fieldIndex, int attribute)
        {
            bool result;
            int resCode = TMLVectorLayerBaseWriteIntegerAttribute(LayerPtr, recordIndex, fieldIndex, attribute, out result);

            if (resCode != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// Marks the attribute as null, so no value argument is needed.
        /// </summary>
        public bool WriteIsNullAttribute(int recordIndex, int fieldIndex)
        {
            bool result;
            int resCode = TMLVectorLayerBaseWriteIsNullAttribute(LayerPtr, recordIndex, fieldIndex, out result);

            if (resCode != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// The string is marshalled as UTF-16; the AsAnsi overloads below send single bytes
        /// instead.
        /// </summary>
        public bool WriteStringAttribute(int recordIndex, int fieldIndex, string attribute)
        {
            bool result;
            int resCode = TMLVectorLayerBaseWriteStringAttribute(LayerPtr, recordIndex, fieldIndex, attribute, out result);

            if (resCode != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        /// <summary>
        /// Sends the caller's bytes unchanged and without a length, so the buffer has to carry its
        /// own zero terminator, as EncodeStringToBytes output does.
        /// </summary>
        public bool WriteStringAttributeAsAnsi(int recordIndex, int fieldIndex, byte[] attributeBuffer)
        {
            bool result;
            int resCode = TMLVectorLayerBaseWriteStringAttributeAsAnsi(LayerPtr, recordIndex, fieldIndex, attributeBuffer, out result);

            if (resCode != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return result;
        }

        public bool WriteStringAttributeAsAnsi(int recordIndex, int fieldIndex, string attribute)
        {
            // Encodes through the virtual EncodeStringToBytes, e.g. "AB" is sent as {0x41, 0x42,
            // 0x00}; a null string throws before any native call.
            return WriteStringAttributeAsAnsi(recordIndex, fieldIndex, EncodeStringToBytes(attribute));
        }
    }
}
