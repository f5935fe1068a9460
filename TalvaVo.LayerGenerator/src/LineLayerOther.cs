/*
 * Builds a polyline shapefile of direction segments for polygon units, each record carrying the
 * unit's key fields and a small-area flag. MakeLayer runs either GenerateAutomatic, which derives
 * directions from parcel-part centroids and from neighbouring units in four stages, or
 * GenerateFromExistingFile2, which runs GenerateAutomatic into a temporary file, then takes
 * directions from an input line layer and falls back to that file. Per-unit state lives in
 * SHPObjectExt.Extra: empty means pending, and a stored scaledX text marks a unit that can lend
 * its direction to others. The static predicate comparers and the static SHPObjectExt.CmpByStr
 * must be set before each search or sort.
 */
using System;
using System.IO;
using System.Collections;
using TalvaVo.ShpLib;
using TalvaVo.Events;
using System.Collections.Generic;
using TalvaVo.Logging;

namespace TalvaVo.LayerGenerator
{
	/// <summary>
	/// Description of LineLayerOther.
	/// </summary>
	public class LineLayerOther: DerLayer
	{
		#region Interface implementation
        /// <summary>
        /// The public event only forwards to the private ProgressChange, so subscribers see every
        /// stage of whichever generation path MakeLayer picks.
        /// </summary>
        public override event ProgressChangeEventHandler LayerCreateProgressChange
        {
            // Handlers are stored on the private event, so a subscriber added before MakeLayer
            // receives every stage, including the automatic stages that run inside line mode.
            add { ProgressChange += value; }
            remove { ProgressChange -= value; }
        }
		/// <summary>
		/// Path of the parcel layer. MakeLayer passes it as oddzFile in both modes, and
		/// GenerateAutomatic requires its NR_OST, ADR_LES and ID_ADRES fields.
		/// </summary>
		string oddzLayerName = "";
		public string OddzLayerName { set { oddzLayerName = value; } }
		/// <summary>
		/// Path of the input line layer. It is read only when GenerateAuto is false, and only the
		/// first two vertices of each of its shapes matter.
		/// </summary>
		string lineLayerName = "";
		public string LineLayerName { set { lineLayerName = value; } }
	
		/// <summary>
		/// With the default true, MakeLayer runs the four-stage automatic mode. Setting
		/// GenerateAuto to false switches to line mode, which still runs the automatic mode first
		/// into a temporary file.
		/// </summary>
		bool generateAuto = true;
		public bool GenerateAuto { set { generateAuto = value; } }
		/// <summary>
		/// Units whose polygon area is at or below this value get IS_TINY = 1 in the output. The
		/// comparison is inclusive, so a unit of exactly 20000.0 counts as tiny.
		/// </summary>
		double tinyArea = 20000.0;
		/// <summary>
		/// MakeLayer hands this value to both generation methods, which compare it with
		/// Geom.GetSHPArea of each unit whose record they write.
		/// </summary>
		public double TinyArea { set { tinyArea = value; } }
		
		#endregion
		
		#region Progress bar
		/// <summary>
		/// Shared by every stage and by ProgressCallbackHandler. Because it is one object, each
		/// raise overwrites the values a subscriber saw in the previous one.
		/// </summary>
		ProgressChangeEventArgs progress;
		/// <summary>
		/// Every progress report goes through this private event, and each raise checks it for null
		/// because it has no subscribers until LayerCreateProgressChange adds one.
		/// </summary>
		private event ProgressChangeEventHandler ProgressChange;
		/// <summary>
		/// The constructor subscribes ProgressCallbackHandler here, so invoking callback with a
		/// percentage updates progress and raises ProgressChange.
		/// </summary>
		private event ProgressCallbackDelegate callback;
		#endregion
		
		#region Predicates
		/// <summary>
		/// These statics hold the value that PredicateNumFinder, PredicateStringFinder and
		/// PredicateStringFinderFilled compare against. Each must be set right before the
		/// Array.FindAll call that uses it, because the predicates take no argument.
		/// </summary>
		private static int predicateNumFinderComparer = 0;
        /// <summary>
        /// Static, so every instance shares it, and both PredicateStringFinder and
        /// PredicateStringFinderFilled read it. Each assignment in this class is followed directly
        /// by the Array.FindAll that depends on it, and a new search must keep that order.
        /// </summary>
        private static string predicateStringFinderComparer = "";
        #endregion
		
		#region Constructors
		public LineLayerOther()
		{
			// One reusable event-args object. Every stage overwrites its ProgressInfo and
			// ProgressValue before raising ProgressChange.
			progress = new ProgressChangeEventArgs(100);
			// Wires the private callback to ProgressCallbackHandler once for each instance.
			callback += new ProgressCallbackDelegate(ProgressCallbackHandler);
		}
		#endregion
		
		/// <summary>
		/// Only the value changes here. ProgressInfo keeps whatever text the current stage last
		/// set, so a callback report appears under that stage.
		/// </summary>
		private void ProgressCallbackHandler(int val)
		{
			progress.ProgressValue = val;
			if (ProgressChange != null)
				ProgressChange(this, progress);
		}
		
		/// <summary>
		/// Builds direction segments by crossing the line layer with each unit. It first runs
		/// GenerateAutomatic into a temporary file, so any unit that no line crosses can still take
		/// its segment from that output. Returns false and closes every handle opened so far if an
		/// input cannot be opened or lacks a required field.
		/// </summary>
		private bool GenerateFromExistingFile2(string lineFile, string ostFile, string oddzFile,
		                                       string destFile, int steps, double tinyArea)
		{
			//Create or open crossdirs layer
            string crossDirsTmpPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(destFile));
			// The automatic run reports stages 1 to 4 of 5, which is why this method announces
			// only stage 5 itself.
			if(!GenerateAutomatic(ostFile, oddzFile, crossDirsTmpPath, 5, tinyArea)) {
				// Nothing has been opened by this method before this point, so returning here
				// needs no handle cleanup.
				Logger.Error("Błąd automatycznego generowania kierunków");
				return false;
			}
			// progressInfo comes from the DerLayer base. Stage 5 restarts the bar at 0 after the
			// automatic run left it at 100.
			progress.ProgressInfo = progressInfo + " - etap 5/5";
			progress.ProgressValue = 0;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			//Open input lines layer
        	SHPHandle oLine = shpLib.SHPOpen(lineFile, FileMode.Open, FileAccess.Read);
        	if (oLine == null) {
        		Logger.Error("Błąd otwarcia pliku SHP "+lineFile);
        		return false;
        	}
			
        	DBFHandle dLine = shpLib.DBFOpen(lineFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dLine == null) {
        		Logger.Error("Błąd otwarcia pliku DBF "+lineFile);
        		// From here on every failure branch closes all handles opened before it. A new
        		// open step needs matching closes in every later branch.
        		shpLib.SHPClose(oLine);
        		return false;
        	}
        	
        	// Scratch outputs for SHPGetInfo, reused for every layer this method opens. Only the
        	// record counts and shape types are kept in variables.
        	double[] minBounds = new double[4];
			double[] maxBounds = new double[4];
			int lineType = 0;
			int lineRecordCount = 0;
			// lineRecordCount sizes both line arrays. With zero lines the crossing loop does
			// nothing, and every unit goes to the automatic fallback.
			shpLib.SHPGetInfo(oLine, ref lineRecordCount, ref lineType, ref minBounds, ref maxBounds);
        	// Every line shape is read into memory and sorted before use. Only the first two
        	// vertices of each line are used later.
        	SHPObject[] oLineShaps = new SHPObject[lineRecordCount];
        	for (int i=0; i<lineRecordCount; i++) {
        		oLineShaps[i] = shpLib.SHPReadObject(oLine, i);
        	}
        	// The order comes from SHPObject's own comparison. Because the crossing loop breaks at
        	// the first line that yields a segment, this order decides which line a unit takes
        	// when several qualify.
        	Array.Sort<SHPObject>(oLineShaps);
        	// The wrappers give each line an empty key and the number -1. The crossing rules
        	// overwrite Extra as they match.
        	SHPObjectExt[] oLineObjects = new SHPObjectExt[lineRecordCount];
        	for (int i=0; i<lineRecordCount; i++) {
        		// Extra starts as "" for each line. It is set to "1", "2" or "3" below to record
        		// which crossing rule matched that line.
        		oLineObjects[i] = new SHPObjectExt(oLineShaps[i], "", "-1", -1);
        	}
        	// Drops the plain array. The shapes stay reachable through oLineObjects.
        	oLineShaps = null;
        	//Open input OST layer
        	SHPHandle oOst = shpLib.SHPOpen(ostFile, FileMode.Open, FileAccess.Read);
			if (oOst == null) {
        		Logger.Error("Błąd tworzenia pliku SHP "+ostFile);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
        		return false;
			}
			
        	DBFHandle dOst = shpLib.DBFOpen(ostFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dOst == null) {
        		Logger.Error("Błąd tworzenia pliku DBF "+ostFile);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
				shpLib.SHPClose(oOst);
        		return false;
        	}
        	
        	int ostType = 0;
        	int ostRecordCount = 0;
        	// The bounds are scratch again. ostRecordCount sizes lineShp and the per-unit loop.
        	shpLib.SHPGetInfo(oOst, ref ostRecordCount, ref ostType, ref minBounds, ref maxBounds);
        	
        	int ostNrFieldIndex = -1;
        	int ostSubNrFieldIndex = -1;
        	int ostRodzOstFieldIndex = -1;
        	string fieldName = "";
        	int tmpFieldWidth = 0;
        	int tmpFieldDec = 0;
        	// Names are matched case-insensitively through ToUpper. If a name occurs twice, the
        	// later field index wins.
        	int fieldsCount = shpLib.DBFGetFieldCount(dOst);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dOst, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                	ostNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
                {
                	ostSubNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
                {
                	ostRodzOstFieldIndex = i;
                }
            }
            
            // All three key fields are needed, because each output record copies them by index
            // from the unit layer.
            if (ostNrFieldIndex == -1 || ostSubNrFieldIndex == -1 || ostRodzOstFieldIndex == -1) {
            	Logger.Error("Brak wymaganych pól w pliku DBF "+ostFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
            	return false;
            }
            
            //Open crossdirs layer
        	SHPHandle oCd = shpLib.SHPOpen(crossDirsTmpPath, FileMode.Open, FileAccess.Read);
        	// GenerateAutomatic closed this file before returning, so it can be reopened read-only
        	// here.
        	if (oCd == null) {
        		Logger.Error("Błąd otwarcia pliku SHP "+crossDirsTmpPath);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
        		return false;
        	}
			
        	DBFHandle dCd = shpLib.DBFOpen(crossDirsTmpPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dCd == null) {
        		Logger.Error("Błąd otwarcia pliku DBF "+crossDirsTmpPath);
				shpLib.SHPClose(oCd);
				shpLib.SHPClose(oOst);
				shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
				shpLib.DBFClose(dLine);
        		return false;
        	}
#region Obsługa pliku prj
			// The temporary layer was written by GenerateAutomatic. It carries the unit fields
			// plus IS_TINY, and all four are required here.
			int cdRecordCount = 0;
			// ostType and the bounds are scratch again, and only cdRecordCount is used.
			shpLib.SHPGetInfo(oCd, ref cdRecordCount, ref ostType, ref minBounds, ref maxBounds);
        	int cdNrFieldIndex = -1;
          	int cdSubNrFieldIndex = -1;
        	int cdRodzOstFieldIndex = -1;
        	int cdTinyFieldIndex = -1;
        	fieldsCount = shpLib.DBFGetFieldCount(dCd);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dCd, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                	cdNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
                {
                	cdSubNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
                {
                	cdRodzOstFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("IS_TINY") == 0)
                {
                	cdTinyFieldIndex = i;
                }
            }
            
            // IS_TINY is required too, because the fallback copies it from the temporary layer
            // instead of computing it again.
            if (cdNrFieldIndex == -1 || cdSubNrFieldIndex == -1 || cdRodzOstFieldIndex == -1 || cdTinyFieldIndex == -1) {
            	Logger.Error("Brak wymaganych pól w pliku DBF "+crossDirsTmpPath);
				shpLib.SHPClose(oCd);
				shpLib.DBFClose(dCd);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
            	return false;
            }
            
            // One entry per record of the temporary layer. GenerateAutomatic can write several
            // records for one unit, for example as a neighbour of more than one unit in its stage
            // 2. A key can therefore occur more than once, and the exactly-one test in the
            // fallback rejects such keys.
            SHPObjectExt[] crossDirs = new SHPObjectExt[cdRecordCount];
  
            for (int i = 0; i < cdRecordCount; i++) {
            	// The key is NR_OST@NR_OST_ADD@NR_OBR, and IS_TINY is stored in Num. A fallback
            	// segment therefore keeps the tiny flag that GenerateAutomatic computed.
            	crossDirs[i] = new SHPObjectExt(
            		shpLib.SHPReadObject(oCd, i),
            		shpLib.DBFReadIntegerAttribute(dCd, i, cdNrFieldIndex).ToString()+"@"+
            		shpLib.DBFReadIntegerAttribute(dCd, i, cdSubNrFieldIndex).ToString()+"@"+
            		shpLib.DBFReadIntegerAttribute(dCd, i, cdRodzOstFieldIndex).ToString(),
            		"",
            		shpLib.DBFReadIntegerAttribute(dCd, i, cdTinyFieldIndex)
            	);
            }
            // CmpByStr is a static switch on SHPObjectExt that changes how every later Array.Sort
            // orders these objects. It must be set to true again before sorting by key.
            SHPObjectExt.CmpByStr = true;
            // FindAll still scans every element, so the sort only fixes the order in which matches
            // come back.
            Array.Sort<SHPObjectExt>(crossDirs);
#endregion
            //Create crossdirs layer
            SHPHandle oDestF = shpLib.SHPCreate(destFile, 3);
        	// Shape type 3 is PolyLine in the shapefile format, so each output record is a line.
        	if (oDestF == null) {
        		Logger.Error("Błąd tworzenia pliku SHP "+destFile);
				shpLib.SHPClose(oCd);
				shpLib.DBFClose(dCd);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
				shpLib.DBFClose(dLine);
        		return false;
        	}
        	
        	DBFHandle dDestF = shpLib.DBFCreate(destFile);
        	// The DBF sits beside the new shapefile under the same base path. Its row numbers must
        	// follow the shape records.
        	if (dDestF == null) {
        		Logger.Error("Błąd tworzenia pliku DBF "+destFile);
				shpLib.SHPClose(oCd);
				shpLib.DBFClose(dCd);
				shpLib.SHPClose(oDestF);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
				shpLib.DBFClose(dLine);
        		return false;
        	}
        	
        	// The output has fixed columns in this order: NR_OST, NR_OST_ADD, NR_OBR, IS_TINY. The
        	// DBFWriteIntegerAttribute calls below address them as fields 0 to 3.
        	shpLib.DBFAddField(dDestF,"NR_OST",DBFFieldType.INTEGERFIELD, 10, 0);
        	shpLib.DBFAddField(dDestF,"NR_OST_ADD",DBFFieldType.INTEGERFIELD, 10, 0);
        	shpLib.DBFAddField(dDestF,"NR_OBR",DBFFieldType.INTEGERFIELD, 10, 0);
        	// Width 1 fits the 0 or 1 written below.
        	shpLib.DBFAddField(dDestF,"IS_TINY",DBFFieldType.INTEGERFIELD, 1, 0);
			
			// p1 and p2 hold the raw first two vertices of the current line. The ref calls never
			// change them, so each rule can restart from them.
			PointX p1 = new PointX();
			PointX p2 = new PointX();
			// Refilled from each unit's own bounding box before PointInPoly, which receives it as
			// the polygon extent.
			BBox polyBounds = new BBox();
			// Reused for each unit and cleared first, so keys from the previous unit cannot leak
			// in.
			Hashtable dictionary = new Hashtable();
			
        	// Shapes are appended with id -1 and attributes go to row nextId. The two stay paired
        	// only because every write pair is followed by exactly one increment.
        	int nextId = 0;
			double cdX1, cdY1, cdX2, cdY2, scaledX, scaledY;
			cdX1 = cdY1 = cdX2 = cdY2 = scaledX = scaledY = 0.0;
			
			#region Dodaj brakujace dla przeciec z liniami
			// Kept for each unit for the fallback key, which adds NR_OST_ADD to the two values in
			// the unit wrapper's own key.
			int tmpNr = -1;
			int tmpSubNr = -1;
			int tmpRodzOst = -1;
			SHPObject tmpPolyShape = null;
			SHPObjectExt[] segments = null;
			// Not sorted, so lineShp[i] and DBF row i of the unit layer describe the same unit.
			// The attribute copies below rely on that.
			SHPObjectExt[] lineShp = new SHPObjectExt[ostRecordCount];
			
			// Each unit is tested against the lines in sorted order until one rule writes a
			// segment.
			for (int i=0;i<ostRecordCount;i++) {
				tmpPolyShape = shpLib.SHPReadObject(oOst, i);
				tmpNr = shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex);
				tmpRodzOst = shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex);
				tmpSubNr = shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex);
				// Extra stays "" until a segment is written for this unit. The fallback after the
				// line loop tests for exactly that.
				lineShp[i] = new SHPObjectExt(tmpPolyShape, tmpNr+"@"+tmpRodzOst,
				                          "", -1);
				polyBounds.Xmin = tmpPolyShape.dfXMin;
				polyBounds.Ymin = tmpPolyShape.dfYMin;
				polyBounds.Xmax = tmpPolyShape.dfXMax;
				polyBounds.Ymax = tmpPolyShape.dfYMax;
				dictionary.Clear();
				// The dictionary holds the index of the last vertex of every part, so PointInPoly
				// knows where each ring ends. For example, parts starting at 0, 10 and 25 in a
				// 40-vertex shape give the keys 39, 9 and 24.
				dictionary.Add(tmpPolyShape.nVertices-1, tmpPolyShape.nVertices-1);
				// With a single part this loop does not run, and only nVertices-1 is a key.
				// Hashtable.Add throws ArgumentException on a repeated key, so two parts ending at
				// the same index would raise it.
				for (int j=1;j<tmpPolyShape.nParts;j++) {
					dictionary.Add(tmpPolyShape.panPartStart[j]-1, tmpPolyShape.panPartStart[j]-1);
				}
				// Vertices 0 and 1 are read without a length check, so every line shape needs at
				// least two vertices.
				for (int j=0;j<lineRecordCount;j++) {
					p1.X = oLineObjects[j].SHP.padfX[0];p1.Y = oLineObjects[j].SHP.padfY[0];
					p2.X = oLineObjects[j].SHP.padfX[1];p2.Y = oLineObjects[j].SHP.padfY[1];
					// The ref calls below overwrite cdX1 to cdY2, so each rule starts again from
					// p1 and p2.
					cdX1 = p1.X;cdY1 = p1.Y;cdX2 = p2.X;cdY2 = p2.Y;
					// Rule 1 applies only when neither line endpoint lies strictly inside the
					// unit, that is, when PointInPoly returns something other than 1.
					if (Geom.PointInPoly(p1, tmpPolyShape.padfX, tmpPolyShape.padfY, polyBounds,
					                     tmpPolyShape.nVertices, dictionary) != 1) {
						// p2 is tested only after p1 is known not to lie strictly inside.
						if (Geom.PointInPoly(p2, tmpPolyShape.padfX, tmpPolyShape.padfY, polyBounds,
						                     tmpPolyShape.nVertices, dictionary) != 1) {
							// Extra is marked on the line as soon as a rule's condition holds,
							// even when no segment follows, and a later unit or rule can overwrite
							// it.
							oLineObjects[j].Extra = "1";
							// The segment is stretched relative to twice the larger side of the
							// unit's bounding box. For a 400 x 250 box and a 100-long line, the
							// factor is 2*400/100 = 8.
							double scaleFactor = 2.0*Math.Max(tmpPolyShape.dfYMax-tmpPolyShape.dfYMin,
							                                  tmpPolyShape.dfXMax-tmpPolyShape.dfXMin)/
								Geom.Distance2D(cdX1, cdY1, cdX2, cdY2);
							// If the two vertices coincide the distance is 0, and the division
							// gives an infinite or NaN factor, leaving the outcome to
							// ScaleSegment. ScaleSegment rewrites the endpoints by ref and returns
							// scaledX, which is stored later. When it returns false, this rule
							// writes nothing.
							if (Geom.ScaleSegment(ref cdX1, ref cdY1, ref cdX2, ref cdY2, scaleFactor, ref scaledX, ref scaledY)) {
								// A segment is written only when the stretched line crosses the
								// unit boundary exactly twice.
								if (Geom.CrossSegmentAgainstPoly(ref cdX1, ref cdY1, ref cdX2, ref cdY2, tmpPolyShape) == 2) {
									// The two-vertex polyline uses the endpoints as the stretch
									// and the crossing test left them in cdX1 to cdY2.
									shpLib.SHPWriteObject(oDestF, -1,
									                      shpLib.SHPCreateSimpleObject(3, 2,
									                                                    new double[]{cdX1, cdX2},
									                                                    new double[]{cdY1, cdY2},
									                                                    null));
									// The key fields are read again from row i rather than taken
									// from tmpNr and the other locals, which hold the same values.
									shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
						   			// The area is computed again for each write. Only one of the
						   			// three rules can write for a unit, because each write ends
						   			// with break.
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 3, ((Geom.GetSHPArea(tmpPolyShape) <= tinyArea) ? 1 : 0));
						   			nextId++;
						   			// Any double formats to a non-empty text, so this reliably
						   			// marks the unit as done for the fallback test.
						   			lineShp[i].Extra = scaledX.ToString();
						   			lineShp[i].Num = 0;
						   			// The break stops at the first line that yields a segment, so
						   			// each unit gets at most one segment from the line layer.
						   			break;
								}
							}
						}
					}
					// Rule 2 tests the line's own crossing count. It is not nested under rule 1,
					// so it runs whenever rule 1 did not write a segment.
					cdX1 = p1.X;cdY1 = p1.Y;cdX2 = p2.X;cdY2 = p2.Y;
					// The scale factor below uses the endpoints as this crossing test left them.
					if (Geom.CrossSegmentAgainstPoly(ref cdX1, ref cdY1, ref cdX2, ref cdY2, tmpPolyShape) == 2) {
							oLineObjects[j].Extra = "2";
							double scaleFactor = 2.0*Math.Max(tmpPolyShape.dfYMax-tmpPolyShape.dfYMin,
							                                  tmpPolyShape.dfXMax-tmpPolyShape.dfXMin)/
								Geom.Distance2D(cdX1, cdY1, cdX2, cdY2);
							// As in rule 1, a false result from ScaleSegment lets the loop go on
							// to rule 3 for the same line.
							if (Geom.ScaleSegment(ref cdX1, ref cdY1, ref cdX2, ref cdY2, scaleFactor, ref scaledX, ref scaledY)) {
								if (Geom.CrossSegmentAgainstPoly(ref cdX1, ref cdY1, ref cdX2, ref cdY2, tmpPolyShape) == 2) {
									shpLib.SHPWriteObject(oDestF, -1,
									                      shpLib.SHPCreateSimpleObject(3, 2,
									                                                    new double[]{cdX1, cdX2},
									                                                    new double[]{cdY1, cdY2},
									                                                    null));
									shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 3, ((Geom.GetSHPArea(tmpPolyShape) <= tinyArea) ? 1 : 0));
						   			nextId++;
						   			lineShp[i].Extra = scaledX.ToString();
						   			lineShp[i].Num = 0;
						   			break;
								}
							}
					}
					// Reset again so that rule 3 tests the raw line.
					cdX1 = p1.X;cdY1 = p1.Y;cdX2 = p2.X;cdY2 = p2.Y;
					//Jezeli przecina polygon dokladnie w jednym punkcie (12), przeciecie do tego punktu z przesunieciem
					if ((Geom.CrossSegmentAgainstPoly(ref cdX1, ref cdY1, ref cdX2, ref cdY2, tmpPolyShape) == 1) &&
					    	((Geom.Distance2D(p1.X, p1.Y, cdX1, cdY1) / Geom.Distance2D(p1.X, p1.Y, p2.X, p2.Y)) >= 0.5)) {
						// To get here the raw line crosses the unit once, and that crossing, read
						// back from cdX1 and cdY1, lies at least half the line length from p1. For
						// a 100-long line a crossing 60 from p1 gives 0.6 and passes, and one 30
						// from p1 gives 0.3 and does not.
						oLineObjects[j].Extra = "3";
						// The segment is rebuilt to run from the line's first endpoint to the
						// crossing point, and is then stretched like the others.
						cdX2 = cdX1; cdY2 = cdY1;
						// Example: p1 at (0,0) and a crossing at (60,0) give the segment
						// (0,0)-(60,0), which ScaleSegment then stretches.
						cdX1 = p1.X; cdY1 = p1.Y;
						double scaleFactor = 2.0*Math.Max(tmpPolyShape.dfYMax-tmpPolyShape.dfYMin,
						                                  tmpPolyShape.dfXMax-tmpPolyShape.dfXMin)/
														  Geom.Distance2D(cdX1, cdY1, cdX2, cdY2);
						if (Geom.ScaleSegment(ref cdX1, ref cdY1, ref cdX2, ref cdY2, scaleFactor, ref scaledX, ref scaledY)) {
							// Rule 3 also demands exactly two crossings after stretching.
							if (Geom.CrossSegmentAgainstPoly(ref cdX1, ref cdY1, ref cdX2, ref cdY2, tmpPolyShape) == 2) {
								shpLib.SHPWriteObject(oDestF, -1,
								                      shpLib.SHPCreateSimpleObject(3, 2,
								                                                    new double[]{cdX1, cdX2},
								                                                    new double[]{cdY1, cdY2},
								                                                    null));
								shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
					   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
					   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
					   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 3, ((Geom.GetSHPArea(tmpPolyShape) <= tinyArea) ? 1 : 0));
					   			nextId++;
					   			lineShp[i].Extra = scaledX.ToString();
					   			lineShp[i].Num = 0;
					   			break;
							}
						}
					}
				}
				// No line produced a segment for this unit. The automatic result is used only when
				// exactly one record there has the same NR_OST@NR_OST_ADD@NR_OBR key. Zero or
				// several matches leave the unit without a segment.
				if (lineShp[i].Extra == "") {
					// The parts are joined in the order NR_OST, NR_OST_ADD, NR_OBR, which matches
					// the keys built from the temporary layer.
					predicateStringFinderComparer = tmpNr.ToString()+"@"+tmpSubNr.ToString()+"@"+tmpRodzOst.ToString();
					segments = Array.FindAll<SHPObjectExt>(crossDirs, new Predicate<SHPObjectExt>(PredicateStringFinder));
					// FindAll returns an empty array, not null, when nothing matches, so the
					// length test decides.
					if (segments != null && segments.Length == 1) {
						// The automatic shape is copied unchanged, because that run already
						// stretched it and tested it against the unit.
						shpLib.SHPWriteObject(oDestF, -1, segments[0].SHP);
						shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
			   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
			   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
			   			// IS_TINY comes from the temporary layer's Num, which was computed there
			   			// with the same tinyArea value this method received.
			   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 3, segments[0].Num);
			   			nextId++;
					}
				}
				
				// i runs from 0 to count-1, so this stays below 100. Stage 5 is closed explicitly
				// with 100 after the loop.
				progress.ProgressValue = i*100/ostRecordCount;
				// With zero units the loop never runs, so the division by ostRecordCount is not
				// reached.
				if(ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
			}
			// Closes stage 5 at 100, whatever value the last unit reported.
			progress.ProgressValue = 100;
			if(ProgressChange != null) ProgressChange(this, progress);
#endregion
			// The temporary handles are closed before DeleteLayer removes the files they point to.
			shpLib.SHPClose(oCd);
        	shpLib.DBFClose(dCd);
			shpLib.SHPClose(oDestF);
        	shpLib.DBFClose(dDestF);
			shpLib.SHPClose(oOst);
        	shpLib.DBFClose(dOst);
			shpLib.SHPClose(oLine);
			shpLib.DBFClose(dLine);
            
            // The temporary automatic layer is removed only on this success path.
            DeleteLayer(crossDirsTmpPath);
			// true means all files opened and the output was written. Units left without a segment
			// do not count as a failure.
			return true;
		}
		
		/// <summary>
		/// Older variant of the line-layer path. It takes segment directions from parcel centroids
		/// and propagates them to neighbouring and same-key units. Unlike
		/// GenerateFromExistingFile2, it writes no IS_TINY column.
		/// </summary>
		private bool GenerateFromExistingFile(string lineFile, string ostFile, string oddzFile,
		                                      string destFile)
		{
			// This method announces stages 1, 3, 4 and 5. Stage 1 covers opening the inputs and
			// building the keyed arrays.
			progress.ProgressInfo = progressInfo + " - etap 1/5";
			progress.ProgressValue = 0;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			//Open input lines layer
        	SHPHandle oLine = shpLib.SHPOpen(lineFile, FileMode.Open, FileAccess.Read);
        	if (oLine == null) {
        		Logger.Error("Błąd otwarcia pliku SHP "+lineFile);
        		return false;
        	}
			
        	DBFHandle dLine = shpLib.DBFOpen(lineFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dLine == null) {
        		Logger.Error("Błąd otwarcia pliku DBF "+lineFile);
        		shpLib.SHPClose(oLine);
        		return false;
        	}
        	
        	double[] minBounds = new double[4];
			double[] maxBounds = new double[4];
			int lineType = 0;
			int lineRecordCount = 0;
			shpLib.SHPGetInfo(oLine, ref lineRecordCount, ref lineType, ref minBounds, ref maxBounds);
        	SHPObject[] oLineShaps = new SHPObject[lineRecordCount];
        	for (int i=0; i<lineRecordCount; i++) {
        		oLineShaps[i] = shpLib.SHPReadObject(oLine, i);
        	}
        	Array.Sort<SHPObject>(oLineShaps);
        	SHPObjectExt[] oLineObjects = new SHPObjectExt[lineRecordCount];
        	for (int i=0; i<lineRecordCount; i++) {
        		oLineObjects[i] = new SHPObjectExt(oLineShaps[i], "", "-1", -1);
        	}
        	oLineShaps = null;
        	//Open input OST layer
        	SHPHandle oOst = shpLib.SHPOpen(ostFile, FileMode.Open, FileAccess.Read);
			if (oOst == null) {
        		Logger.Error("Błąd otwarcia pliku SHP "+ostFile);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
        		return false;
			}
			
        	DBFHandle dOst = shpLib.DBFOpen(ostFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dOst == null) {
        		Logger.Error("Błąd otwarcia pliku DBF "+ostFile);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
				shpLib.SHPClose(oOst);
        		return false;
        	}
        	
        	int ostType = 0;
        	int ostRecordCount = 0;
        	shpLib.SHPGetInfo(oOst, ref ostRecordCount, ref ostType, ref minBounds, ref maxBounds);
        	
        	int ostNrFieldIndex = -1;
        	int ostSubNrFieldIndex = -1;
        	int ostRodzOstFieldIndex = -1;
        	string fieldName = "";
        	int tmpFieldWidth = 0;
        	int tmpFieldDec = 0;
        	int fieldsCount = shpLib.DBFGetFieldCount(dOst);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dOst, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                	ostNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
                {
                	ostSubNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
                {
                	ostRodzOstFieldIndex = i;
                }
            }
            
            if (ostNrFieldIndex == -1 || ostSubNrFieldIndex == -1 || ostRodzOstFieldIndex == -1) {
            	Logger.Error("Brak wymaganych pól w pliku DBF "+ostFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
            	return false;
            }

            //Open LAYER_PERSEL layer
        	SHPHandle oParcels = shpLib.SHPOpen(oddzFile, FileMode.Open, FileAccess.Read);
			// The parcel layer must have NR_OST, ADR_LES and ID_ADRES. ADR_LES is read as text and
			// the others as integers.
			if (oParcels == null) {
        		Logger.Error("Błąd otwarcia pliku SHP "+oddzFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
        		return false;
			}
			
        	DBFHandle dParcels = shpLib.DBFOpen(oddzFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        	if (dParcels == null) {
        		Logger.Error("Błąd otwarcia pliku DBF "+oddzFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
				shpLib.SHPClose(oParcels);
        		return false;
        	}
        	
        	int parcelsType = 0;
        	int parcelsRecordCount = 0;
        	shpLib.SHPGetInfo(oParcels, ref parcelsRecordCount, ref parcelsType, ref minBounds, ref maxBounds);
        	
        	int pNrFieldIndex = -1;
        	int pSubNrFieldIndex = -1;
        	int pIdAdresFieldIndex = -1;
			//Pola
        	fieldsCount = shpLib.DBFGetFieldCount(dParcels);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dParcels, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                	pNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("ADR_LES") == 0)
                {
                	pSubNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("ID_ADRES") == 0)
                {
                	pIdAdresFieldIndex = i;
                }
            }
            
            if (pNrFieldIndex == -1 || pSubNrFieldIndex == -1 || pIdAdresFieldIndex == -1) {
            	Logger.Error("Brak wymaganych pól w pliku DBF "+oddzFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
        		shpLib.DBFClose(dLine);
				shpLib.SHPClose(oParcels);
        		shpLib.DBFClose(dParcels);
            	return false;
            }
            
            int pIdAdres = -1;
            int pNumer = -1;
            int tmpRodzOst = -1;
            string pAdrLes = "";
            SHPObject pShape = null;
            SHPObjectExt[] parcels = new SHPObjectExt[parcelsRecordCount];
  
            // Extra keeps the full ADR_LES text and Num holds ID_ADRES. Only the key is used for
            // matching.
            for (int i = 0; i < parcelsRecordCount; i++) {
            	pShape = shpLib.SHPReadObject(oParcels, i);
            	pNumer = shpLib.DBFReadIntegerAttribute(dParcels, i, pNrFieldIndex);
            	pAdrLes = shpLib.DBFReadStringAttribute(dParcels, i, pSubNrFieldIndex);
            	pIdAdres = shpLib.DBFReadIntegerAttribute(dParcels, i, pIdAdresFieldIndex);
            	// The parcel key is NR_OST@ followed by the piece of ADR_LES that GetStringDataAt
            	// returns for index 3 and separator "-". It has to equal a unit's NR_OST@NR_OBR
            	// key for the parcel to be matched.
            	parcels[i] = new SHPObjectExt(pShape,
            	                              pNumer.ToString()+"@"+GetStringDataAt(pAdrLes, 3, "-"), pAdrLes, pIdAdres);
            }
            // Key order groups the parcels of one unit together, though FindAll still scans the
            // whole array.
            SHPObjectExt.CmpByStr = true;
            Array.Sort<SHPObjectExt>(parcels);

            //Create crossdirs layer
            SHPHandle oDestF = shpLib.SHPCreate(destFile, 3);
        	if (oDestF == null) {
        		Logger.Error("Błąd tworzenia pliku SHP "+destFile);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
				shpLib.DBFClose(dLine);
				shpLib.SHPClose(oParcels);
				shpLib.DBFClose(dParcels);
        		return false;
        	}
        	
        	DBFHandle dDestF = shpLib.DBFCreate(destFile);
        	if (dDestF == null) {
        		Logger.Error("Błąd tworzenia pliku DBF "+destFile);
				shpLib.SHPClose(oDestF);
				shpLib.SHPClose(oOst);
        		shpLib.DBFClose(dOst);
				shpLib.SHPClose(oLine);
				shpLib.DBFClose(dLine);
				shpLib.SHPClose(oParcels);
				shpLib.DBFClose(dParcels);
        		return false;
        	}
        	
        	// Unlike the other two methods, this output has only these three columns.
        	shpLib.DBFAddField(dDestF,"NR_OST",DBFFieldType.INTEGERFIELD, 10, 0);
        	shpLib.DBFAddField(dDestF,"NR_OST_ADD",DBFFieldType.INTEGERFIELD, 10, 0);
        	shpLib.DBFAddField(dDestF,"NR_OBR",DBFFieldType.INTEGERFIELD, 10, 0);
			
        	int nextId = 0;
			double p1X, p1Y, p1Area, p2X, p2Y, p2Area, scaledX, scaledY;
			p1X = p1Y = p1Area = p2X = p2Y = p2Area = scaledX = scaledY = 0.0;
			
			SHPObjectExt[] ostShp = new SHPObjectExt[ostRecordCount];
			for (int i = 0; i < ostRecordCount; i++) {
				pShape = shpLib.SHPReadObject(oOst, i);
				pNumer = shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex);
				tmpRodzOst = shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex);
				// The unit key is NR_OST@NR_OBR and Num holds NR_OST. Extra is the per-unit state:
				// "" means not done, "ONE" means a single parcel part, and a number is the scaledX
				// of the written segment.
				ostShp[i] = new SHPObjectExt(pShape, pNumer+"@"+tmpRodzOst, "", pNumer);
			}
			SHPObjectExt.CmpByStr = true;
			// Sorting puts units with equal keys next to each other.
			Array.Sort<SHPObjectExt>(ostShp);
			
			// Stage 3 tries each unit that has two or more parcel parts.
			progress.ProgressInfo = progressInfo + " - etap 3/5";
			progress.ProgressValue = 0;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			SHPObjectExt[] segments = null;
			// The stretch length uses the extent of the whole parcel layer, not of one unit, so
			// every segment is long enough to span any unit.
			double boundsWidth = oParcels.adBoundsMax[0] - oParcels.adBoundsMin[0];
			// Index 0 of the bounds arrays is X and index 1 is Y. For a layer spanning 5000 by
			// 3000, a segment between centroids 250 apart gets a factor of 2*5000/250 = 40.
			double boundsHeight = oParcels.adBoundsMax[1] - oParcels.adBoundsMin[1];

			for (int i = 0; i < ostRecordCount; i++) {
				// At this point every Extra is still "", so each unit is processed.
				if (ostShp[i].Extra == "") {
					predicateStringFinderComparer = ostShp[i].Str;
					segments = Array.FindAll<SHPObjectExt>(parcels, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (segments != null && segments.Length >= 2) {
						// The matched parts are re-sorted with CmpByStr false, and the segment
						// runs from the centroid of the first part to the centroid of the last
						// one. The centroid order therefore depends on that non-key comparison.
						SHPObjectExt.CmpByStr = false;
						// CmpByStr stays false afterwards. Every key sort in this method has
						// already run, so nothing later depends on it.
						Array.Sort<SHPObjectExt>(segments);
						// Only a PolyCentroid result of 0 lets the code continue. The second if
						// has no braces and is the body of the first, so both centroids must
						// succeed.
						if (Geom.PolyCentroid(segments[0].SHP.padfX, segments[0].SHP.padfY,
						                      segments[0].SHP.nVertices,
						                      ref p1X, ref p1Y, ref p1Area) == 0)
						if (Geom.PolyCentroid(segments[segments.Length - 1].SHP.padfX, segments[segments.Length - 1].SHP.padfY,
						                      segments[segments.Length - 1].SHP.nVertices,
						                      ref p2X, ref p2Y, ref p2Area) == 0)
						{
							// Two parts with the same centroid make the distance 0, and the factor
							// infinite or NaN.
							double scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth)/Geom.Distance2D(p1X,
								                                  p1Y,
								                                  p2X,
								                                  p2Y);
							// When ScaleSegment or the crossing test fails, Extra stays "" and
							// only stage 5 retries the unit.
							if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY)) {
								// Here two or more crossings are accepted, whereas
								// GenerateFromExistingFile2 requires exactly two.
								if(Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2) {
									shpLib.SHPWriteObject(oDestF, -1,
									                      shpLib.SHPCreateSimpleObject(3, 2,
									                                                    new double[]{p1X, p2X},
									                                                    new double[]{p1Y, p2Y},
									                                                    null));
									shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
						   			nextId++;
						   			// From here on this unit can lend its direction in stages 4
						   			// and 5.
						   			ostShp[i].Extra = scaledX.ToString();
								}
							}
						}
					}
					// A unit with a single parcel part has no second centroid. It is marked "ONE"
					// and handled from a neighbour in the next stage.
					if (segments != null && segments.Length == 1) {
						// segments here is still the parcel match list. A unit with no parcel part
						// keeps "" and is retried only in stage 5.
						ostShp[i].Extra = "ONE";
					}
					progress.ProgressValue = i*100/ostRecordCount;
					if(ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
				}
			}
			progress.ProgressValue = 100;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			progress.ProgressInfo = progressInfo + " - etap 4/5";
			progress.ProgressValue = 0;
			if(ProgressChange != null) ProgressChange(this, progress);
			// Stage 4 gives each single-part unit the direction of its nearest unit that already
			// has a segment.
			for (int i = 0; i < ostRecordCount; i++) {
				if(ostShp[i].Extra == "ONE") {
					// MaxValue lets the first eligible neighbour pass the extent filter.
					double minDist = double.MaxValue;
					double dist = double.MinValue;
					double dist2 = double.MinValue;
					int closestIndex = -1;

					for (int j = 0; j < ostRecordCount; j++) {
						// Only units that already have a segment can lend a direction. Pending
						// "ONE" units and units with no result are skipped.
						if(i != j && (ostShp[j].Extra != "ONE") && (ostShp[j].Extra != "")) {
							// The cheap extent distance is a filter applied before the exact
							// GetDist. The test uses <=, so on equal distances the later unit
							// wins.
							dist2 = Math.Min(Geom.GetExtentsDistance(ostShp[i].SHP, ostShp[j].SHP),
							                 Geom.GetExtentsDistance(ostShp[j].SHP, ostShp[i].SHP));
							// Example: if the best exact distance so far is 12, a candidate whose
							// extents are 15 apart is skipped without calling GetDist.
							if(dist2 <= minDist) {
								// The smaller result of the two argument orders is used.
								dist = Math.Min(Geom.GetDist(ostShp[i].SHP, ostShp[j].SHP),
								                Geom.GetDist(ostShp[j].SHP, ostShp[i].SHP));
								if (dist <= minDist) {
									minDist = dist;
									closestIndex = j;
								}
								// A touching neighbour cannot be beaten, so the search stops
								// there.
								if (dist == 0.0)
									break;
							}
						}
					}
					// All three conditions must hold: a neighbour was found, this unit's centroid
					// succeeded, and GetSegment built a segment from the centroid using the
					// neighbour's scaledX. double.Parse reads back text that ToString produced
					// under the same current culture. The last argument is the unit's bounding-box
					// diagonal, which is 500 for a 300 by 400 box.
					if (closestIndex != -1 && (Geom.PolyCentroid(ostShp[i].SHP.padfX, ostShp[i].SHP.padfY,
					                                            ostShp[i].SHP.nVertices,
					                                            ref p1X, ref p1Y, ref p1Area) == 0) &&
					    Geom.GetSegment(ref p1X, ref p1Y, ref p2X, ref p2Y,
					                    double.Parse(ostShp[closestIndex].Extra),
					                    Geom.Distance2D(ostShp[i].SHP.dfXMin, ostShp[i].SHP.dfYMin,
					                                    ostShp[i].SHP.dfXMax, ostShp[i].SHP.dfYMax)))
					{
						double scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth)/Geom.Distance2D(p1X,
							                                  p1Y,
							                                  p2X,
							                                  p2Y);
						if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY)) {
							if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2) {
								shpLib.SHPWriteObject(oDestF, -1,
								                      shpLib.SHPCreateSimpleObject(3, 2,
								                                                    new double[]{p1X, p2X},
								                                                    new double[]{p1Y, p2Y},
								                                                    null));
								shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
					   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
					   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
					   			nextId++;
					   			// The loop tests Extra as it goes, so a unit finished here can
					   			// already serve as a neighbour for later units in this stage.
					   			ostShp[i].Extra = scaledX.ToString();
							}
						}
					}
				}
				// Unlike stage 3, this stage reports progress for every unit, done or not.
				progress.ProgressValue = i*100/ostRecordCount;
				if(ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
			}
			// "ONE" units that still got no segment are reset to "" so that stage 5 retries them
			// by key.
			for (int i = 0; i < ostRecordCount; i++) {
				if(ostShp[i].Extra == "ONE") {
					ostShp[i].Extra = "";
				}
			}
			progress.ProgressValue = 100;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			progress.ProgressInfo = progressInfo + " - etap 5/5";
			progress.ProgressValue = 0;
			if(ProgressChange != null) ProgressChange(this, progress);
			// Stage 5 handles every unit still at "": units with no parcel part, units whose
			// centroid attempt failed, and single-part units that stage 4 could not finish.
			for (int i = 0; i < ostRecordCount; i++) {
				if(ostShp[i].Extra == "") {
					predicateStringFinderComparer = ostShp[i].Str;
					// Stage 5 copies the direction of the first already-done unit that shares this
					// unit's key.
					segments = Array.FindAll<SHPObjectExt>(ostShp, new Predicate<SHPObjectExt>(PredicateStringFinderFilled));
					// The unit itself has Extra "" and so is never among the matches. One finished
					// unit with the same key is enough.
					if (segments != null && segments.Length >= 1) {
						if (Geom.PolyCentroid(ostShp[i].SHP.padfX, ostShp[i].SHP.padfY,
						                      ostShp[i].SHP.nVertices,
						                      ref p1X, ref p1Y, ref p1Area) == 0)
						if (Geom.GetSegment(ref p1X, ref p1Y, ref p2X, ref p2Y,
						                    double.Parse(segments[0].Extra),
						                    Geom.Distance2D(ostShp[i].SHP.dfXMin, ostShp[i].SHP.dfYMin,
						                                    ostShp[i].SHP.dfXMax, ostShp[i].SHP.dfYMax)))
						{
							double scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth)/Geom.Distance2D(p1X,
								                                  p1Y,
								                                  p2X,
								                                  p2Y);
							if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY)) {
								if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2) {
									shpLib.SHPWriteObject(oDestF, -1,
									                      shpLib.SHPCreateSimpleObject(3, 2,
									                                                    new double[]{p1X, p2X},
									                                                    new double[]{p1Y, p2Y},
									                                                    null));
									shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 0, shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 1, shpLib.DBFReadIntegerAttribute(dOst, i, ostSubNrFieldIndex));
						   			shpLib.DBFWriteIntegerAttribute(dDestF, nextId, 2, shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex));
						   			nextId++;
						   			// Units finished here can lend their direction to later
						   			// same-key units in this stage.
						   			ostShp[i].Extra = scaledX.ToString();
								}
							}
						}
					}
					progress.ProgressValue = i*100/ostRecordCount;
					if(ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
				}
			}
			progress.ProgressValue = 100;
			if(ProgressChange != null) ProgressChange(this, progress);
			
			// No temporary file is involved, so closing the eight handles ends the method.
			shpLib.SHPClose(oDestF);
        	shpLib.DBFClose(dDestF);
			shpLib.SHPClose(oLine);
			shpLib.DBFClose(dLine);
			shpLib.SHPClose(oOst);
        	shpLib.DBFClose(dOst);
			shpLib.SHPClose(oParcels);
        	shpLib.DBFClose(dParcels);
			return true;
		}
		
		/// <summary>
		/// The C# string == operator compares ordinally and is case-sensitive, so key texts must
		/// match exactly.
		/// </summary>
		private static bool PredicateStringFinder(SHPObjectExt obj)
        {
            return obj.Str == predicateStringFinderComparer;
        }
		
		/// <summary>
		/// Any non-empty Extra passes, including "ONE". Both callers reset "ONE" to "" before using
		/// this predicate, so only units with a stored scaledX remain.
		/// </summary>
		private static bool PredicateStringFinderFilled(SHPObjectExt obj)
        {
            return obj.Str == predicateStringFinderComparer && obj.Extra != "";
        }
		
        /// <summary>
        /// Reads predicateNumFinderComparer, which is set just before each FindAll in stage 1 of
        /// GenerateAutomatic.
        /// </summary>
        private static bool PredicateNumFinder(SHPObjectExt obj)
        {
            return obj.Num == predicateNumFinderComparer;
        }
		
		/// <summary>
		/// Automatic mode reports 4 stages. Line mode reports 5, with the automatic run supplying
		/// stages 1 to 4 and GenerateFromExistingFile2 stage 5.
		/// </summary>
		public override bool MakeLayer() {
			// baseLayerName is the unit layer and layerName the output, both from the DerLayer
			// base. The chosen method's boolean result is returned unchanged.
			if(generateAuto) return GenerateAutomatic(baseLayerName, oddzLayerName, layerName, 4, tinyArea);
			else return GenerateFromExistingFile2(lineLayerName, baseLayerName, oddzLayerName,
			                                     layerName, 5, tinyArea);
		}

        /// <summary>
        /// Writes one segment per unit where possible. The output copies every unit field and adds
        /// IS_TINY after them. steps only sets the denominator in the progress text.
        /// </summary>
        private bool GenerateAutomatic(string ostFile, string oddzFile, string destFile, int steps, double tinyArea)
        {
            // steps is 4 when MakeLayer calls this method and 5 when line mode does. It changes
            // only the progress text.
            progress.ProgressInfo = progressInfo + " - etap 1/" + steps.ToString();
            progress.ProgressValue = 0;
            if (ProgressChange != null) ProgressChange(this, progress);

            //Open input OST layer
            SHPHandle oOst = shpLib.SHPOpen(ostFile, FileMode.Open, FileAccess.Read);
            if (oOst == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd otwarcia pliku SHP " + ostFile);
                return false;
            }

            DBFHandle dOst = shpLib.DBFOpen(ostFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (dOst == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd otwarcia pliku DBF " + ostFile);
                shpLib.SHPClose(oOst);
                return false;
            }

            double[] minBounds = new double[4];
            double[] maxBounds = new double[4];

            int ostType = 0;
            int ostRecordCount = 0;
            shpLib.SHPGetInfo(oOst, ref ostRecordCount, ref ostType, ref minBounds, ref maxBounds);

            // Only NR_OST and NR_OBR are required here. NR_OST_ADD needs no lookup because
            // RewriteDBFRecord copies every unit field.
            int ostNrFieldIndex = -1;            
            int ostRodzOstFieldIndex = -1;
            string fieldName = "";
            int tmpFieldWidth = 0;
            int tmpFieldDec = 0;
            int fieldsCount = shpLib.DBFGetFieldCount(dOst);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dOst, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                    ostNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
                {
                    ostRodzOstFieldIndex = i;
                }
            }

            if (ostNrFieldIndex == -1 || ostRodzOstFieldIndex == -1)
            {
                TalvaVo.Logging.Logger.Error("Brak wymaganych pól w pliku DBF " + ostFile);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                return false;
            }

            //Open LAYER_PERSEL layer
            SHPHandle oParcels = shpLib.SHPOpen(oddzFile, FileMode.Open, FileAccess.Read);
            if (oParcels == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd otwarcia pliku SHP " + oddzFile);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                return false;
            }

            DBFHandle dParcels = shpLib.DBFOpen(oddzFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (dParcels == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd otwarcia pliku DBF " + oddzFile);
                shpLib.SHPClose(oParcels);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                return false;
            }

            int parcelsType = 0;
            int parcelsRecordCount = 0;
            // Only the parcel record count is kept. The parcel extent used for stretching is read
            // later from the handle's bounds.
            shpLib.SHPGetInfo(oParcels, ref parcelsRecordCount, ref parcelsType, ref minBounds, ref maxBounds);

            int pNrFieldIndex = -1;
            int pSubNrFieldIndex = -1;
            int pIdAdresFieldIndex = -1;

            fieldsCount = shpLib.DBFGetFieldCount(dParcels);
            for (int i = 0; i < fieldsCount; i++)
            {
                shpLib.DBFGetFieldInfo(dParcels, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
                {
                    pNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("ADR_LES") == 0)
                {
                    pSubNrFieldIndex = i;
                }
                if (fieldName.ToUpper().CompareTo("ID_ADRES") == 0)
                {
                    pIdAdresFieldIndex = i;
                }
            }

            if (pNrFieldIndex == -1 || pSubNrFieldIndex == -1 || pIdAdresFieldIndex == -1)
            {
                TalvaVo.Logging.Logger.Error("Brak wymaganych pól w pliku DBF " + oddzFile);
                shpLib.SHPClose(oParcels);
                shpLib.DBFClose(dParcels);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                return false;
            }

            #region Create an empty result layer file
            //Create the result layer file
            SHPHandle oDestF = shpLib.SHPCreate(destFile, 3);
            if (oDestF == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd tworzenia pliku SHP " + destFile);
                shpLib.SHPClose(oParcels);
                shpLib.DBFClose(dParcels);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                return false;
            }

            DBFHandle dDestF = shpLib.DBFCreate(destFile);
            if (dDestF == null)
            {
                TalvaVo.Logging.Logger.Error("Błąd tworzenia pliku DBF " + destFile);
                shpLib.SHPClose(oParcels);
                shpLib.DBFClose(dParcels);
                shpLib.SHPClose(oOst);
                shpLib.DBFClose(dOst);
                shpLib.SHPClose(oDestF);
                return false;
            }

            // The unit fields are copied in their original order, so IS_TINY lands at index
            // DBFGetFieldCount(dOst). The writes below use that index.
            for (int i = 0; i < shpLib.DBFGetFieldCount(dOst); i++)
            {
                // DBFGetFieldInfo returns the field type and fills in the name, width and
                // decimals, so each source column is recreated with the same definition.
                DBFFieldType shpFileType = shpLib.DBFGetFieldInfo(dOst, i, ref fieldName, ref tmpFieldWidth, ref tmpFieldDec);
                shpLib.DBFAddField(dDestF, fieldName, shpFileType, tmpFieldWidth, tmpFieldDec);
            }
            // Added last, after all copied fields, so its index is known without a lookup.
            shpLib.DBFAddField(dDestF, "IS_TINY", DBFFieldType.INTEGERFIELD, 1, 0);            
            #endregion
            int tmpNr = -1;
            int tmpRodzOst = -1;
            SHPObjectExt[] ostShp = new SHPObjectExt[ostRecordCount];
            SHPObject ostObj;
            for (int i = 0; i < ostRecordCount; i++)
            {
                // Read in file order. After the sort, the shape's nShapeId is the link back to its
                // DBF row.
                ostObj = shpLib.SHPReadObject(oOst, i);
                tmpNr = shpLib.DBFReadIntegerAttribute(dOst, i, ostNrFieldIndex);
                tmpRodzOst = shpLib.DBFReadIntegerAttribute(dOst, i, ostRodzOstFieldIndex);
                // Num holds NR_OST. Stage 1 uses it to detect unit numbers that occur more than
                // once.
                ostShp[i] = new SHPObjectExt(ostObj, tmpNr + "@" + tmpRodzOst, "", tmpNr);
            }
            SHPObjectExt.CmpByStr = true;
            Array.Sort<SHPObjectExt>(ostShp);

            int parcelIdAdres = -1;
            int parcelNumer = -1;
            string parcelAdrLes = "";
            SHPObjectExt[] parcelsShp = new SHPObjectExt[parcelsRecordCount];
            SHPObject parcelObj;
            for (int i = 0; i < parcelsRecordCount; i++)
            {
                parcelObj = shpLib.SHPReadObject(oParcels, i);
                parcelNumer = shpLib.DBFReadIntegerAttribute(dParcels, i, pNrFieldIndex);
                parcelAdrLes = shpLib.DBFReadStringAttribute(dParcels, i, pSubNrFieldIndex);
                parcelIdAdres = shpLib.DBFReadIntegerAttribute(dParcels, i, pIdAdresFieldIndex);
                // This is the same parcel key as in line mode: NR_OST@ followed by the
                // GetStringDataAt piece of ADR_LES.
                parcelsShp[i] = new SHPObjectExt(parcelObj,
                                              parcelNumer.ToString() + "@" + GetStringDataAt(parcelAdrLes, 3, "-"),
                                              parcelAdrLes, parcelIdAdres);
            }
            SHPObjectExt.CmpByStr = true;
            Array.Sort<SHPObjectExt>(parcelsShp);

            SHPObjectExt[] segments = null;
            // Counts output records. Shapes are appended with id -1 and attributes go to row
            // shpCount, so every shape write is paired with one increment.
            int shpCount = 0;
            double p1X, p1Y, p1Area, p2X, p2Y, p2Area, scaledX, scaledY, scaleFactor;
            p1X = p1Y = p1Area = p2X = p2Y = p2Area = scaledX = scaledY = scaleFactor = 0.0;
            // The stretch length depends on the parcel layer's extent, so every stretched segment
            // spans any unit in that layer.
            double boundsWidth = oParcels.adBoundsMax[0] - oParcels.adBoundsMin[0];
            double boundsHeight = oParcels.adBoundsMax[1] - oParcels.adBoundsMin[1];
            // Counts units marked "ONE" in stage 1. Stage 2 runs only when this equals the unit
            // count.
            int notDone = 0;
            for (int i = 0; i < ostRecordCount; i++) //ost Loop
            {
                // The search includes the unit itself, so the result has at least one element.
                // Example: NR_OST 15 on two units gives two matches, and both units become "ONE".
                predicateNumFinderComparer = ostShp[i].Num;
                segments = Array.FindAll<SHPObjectExt>(ostShp, new Predicate<SHPObjectExt>(PredicateNumFinder));
                // The centroid method is tried only when NR_OST appears on exactly one unit.
                // Shared numbers go straight to the neighbour stages as "ONE".
                if (segments != null && segments.Length == 1) //Unique number
                {
                    // Only now is the unit's own key used, to collect the parcel parts of this
                    // unit.
                    predicateStringFinderComparer = ostShp[i].Str;
                    segments = Array.FindAll<SHPObjectExt>(parcelsShp, new Predicate<SHPObjectExt>(PredicateStringFinder)); //Find parcel parts
                    if (segments != null && segments.Length >= 2) //at least 2 parcel parts
                    {
                        SHPObjectExt.CmpByStr = false;
                        // The parts are ordered by the non-key comparison, and the first and last
                        // parts become the centroid pair.
                        Array.Sort<SHPObjectExt>(segments);
                        if (Geom.PolyCentroid(segments[0].SHP.padfX, segments[0].SHP.padfY,
                                              segments[0].SHP.nVertices,
                                              ref p1X, ref p1Y, ref p1Area) == 0) //First segment centroid
                            if (Geom.PolyCentroid(segments[segments.Length - 1].SHP.padfX, segments[segments.Length - 1].SHP.padfY,
                                                  segments[segments.Length - 1].SHP.nVertices, //Last segment centroid
                                                  ref p2X, ref p2Y, ref p2Area) == 0)
                            {
                                scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth) / Geom.Distance2D(p1X,
                                                  p1Y,
                                                  p2X,
                                                  p2Y);
                                // ScaleSegment rewrites p1X to p2Y by ref and returns scaledX,
                                // which is stored as the unit's direction.
                                if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY)) //Connecting line between arbitrary centroids
                                {
                                    if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2) //Cross polygon at least in 2 points
                                    {
                                        // The shape and its attribute row are written as a pair
                                        // under shpCount.
                                        shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p1X, p2X },
                                                                                            new double[] { p1Y, p2Y },
                                                                                            null));
                                        // The segment takes the attributes of the unit's own
                                        // record, found by nShapeId. The records must match
                                        // because the array was re-sorted by key.
                                        RewriteDBFRecord(dOst, dDestF, ostShp[i].SHP.nShapeId, shpCount);
                                        // The extra column's index equals the unit layer's field
                                        // count. With five unit fields, IS_TINY is field 5.
                                        shpLib.DBFWriteIntegerAttribute(dDestF, shpCount,
                                                                        shpLib.DBFGetFieldCount(dOst),
                                                                        ((Geom.GetSHPArea(ostShp[i].SHP) <= tinyArea) ? 1 : 0));
                                        shpCount++;
                                        // This unit can now lend its direction in stages 3 and 4.
                                        ostShp[i].Extra = scaledX.ToString();
                                    }
                                }
                            }
                    }
                    // At this point segments still holds the parcel matches. A unit with zero
                    // parcel parts keeps Extra "" and is left to stage 4.
                    if (segments != null && segments.Length == 1) //its single parcel part
                    {
                        // A unit with two or more parts whose centroid segment failed keeps "" and
                        // is not counted. In that case stage 2 is skipped for the whole layer.
                        ostShp[i].Extra = "ONE";
                        notDone++;
                    }
                }
                else //Number shared by more than one part
                {
                        ostShp[i].Extra = "ONE";
                        notDone++;
                }
                
                progress.ProgressValue = i * 100 / ostRecordCount; //Progress bar
                if (ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
            }
            progress.ProgressValue = 100;
            if (ProgressChange != null) ProgressChange(this, progress);

            progress.ProgressInfo = progressInfo + " - etap 2/" + steps.ToString();
            progress.ProgressValue = 0;
            if (ProgressChange != null) ProgressChange(this, progress);

            #region connect single parts by their neighbours
            // Neighbour pairing runs only when every unit was left as "ONE". If even one unit got
            // a centroid segment, stage 3 takes its direction from those units instead.
            if (notDone == ostRecordCount)
            {
                int closest1Index;
                int minDiff;
                int diff;
                for (int i = 0; i < ostRecordCount; i++)
                {
                    // A new candidate list for each unit. It stays empty when unit i is no longer
                    // "ONE", for example because an earlier iteration wrote it as a neighbour.
                    List<int> closestIndexList = new List<int>();
                    closest1Index = -1;
                    // Neighbours are not filtered by state, so a unit that already has a record
                    // can be picked and receive another one.
                    for (int j = 0; j < ostRecordCount; j++)
                    {
                        // Candidates are units whose edges lie within 5.0 map units of this one.
                        if (i != j && ostShp[i].Extra == "ONE" && Geom.TouchWithEdge(ostShp[i].SHP, ostShp[j].SHP, 5.0)) //walk-around proximity edge distance in meters
                        {
                            closestIndexList.Add(j);
                        }
                    }
                    // With no unit within 5.0, this unit stays "ONE" and moves on to stage 3.
                    if (closestIndexList.Count > 0)
                    {
                        minDiff = int.MaxValue;
                        // Num holds NR_OST.
                        int ostCat = ostShp[i].Num;
                        for (int j = 0; j < closestIndexList.Count; j++)
                        {
                            // Among touching neighbours, the one whose absolute NR_OST is closest
                            // wins. Because of <=, ties go to the later candidate.
                            diff = Math.Abs(Math.Abs(ostCat) - Math.Abs(ostShp[closestIndexList[j]].Num)); //closest neighbour with minimal diff
                            // Example: for unit 12 with neighbours 7 and 14, the differences are 5
                            // and 2, so 14 is chosen.
                            if (diff <= minDiff)
                            {
                                minDiff = diff;
                                closest1Index = closestIndexList[j];
                            }
                        }
                        bool swapon = false;
                        // The segment is written from the lower to the higher absolute NR_OST. For
                        // units 12 and 7, it runs from 7's centroid to 12's.
                        if (Math.Abs(ostCat) > Math.Abs(ostShp[closest1Index].Num)) swapon = true;
                        // Both centroids must succeed. The segment runs from this unit's centroid
                        // toward the neighbour's centroid before stretching.
                        if (Geom.PolyCentroid(ostShp[i].SHP.padfX, ostShp[i].SHP.padfY,
                                                    ostShp[i].SHP.nVertices,
                                                    ref p1X, ref p1Y, ref p1Area) == 0)
                            if (Geom.PolyCentroid(ostShp[closest1Index].SHP.padfX, ostShp[closest1Index].SHP.padfY,
                        ostShp[closest1Index].SHP.nVertices,
                        ref p2X, ref p2Y, ref p2Area) == 0)
                            {
                                scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth) / Geom.Distance2D(p1X,
                                                                  p1Y,
                                                                  p2X,
                                                                  p2Y);
                                if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY))
                                {
                                    // Keeps the stretched endpoints, because the ref crossing test
                                    // for this unit may change them and the neighbour's test needs
                                    // the same stretched segment.
                                    double sX1 = p1X, sY1 = p1Y, sX2 = p2X, sY2 = p2Y;
                                    // Each side of the pair is written only if the stretched
                                    // segment crosses that unit at least twice, so one, both or
                                    // neither may get a record.
                                    if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2)
                                    {
                                        // swapon only reverses the written vertex order, and the
                                        // geometry stays the same.
                                        if (!swapon)
                                        {
                                            shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p1X, p2X },
                                                                                            new double[] { p1Y, p2Y },
                                                                                            null));
                                        }
                                        else
                                        {
                                            shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p2X, p1X },
                                                                                            new double[] { p2Y, p1Y },
                                                                                            null));
                                        }
                                        RewriteDBFRecord(dOst, dDestF, ostShp[i].SHP.nShapeId, shpCount);

                                        shpLib.DBFWriteIntegerAttribute(dDestF, shpCount,
                                                                        shpLib.DBFGetFieldCount(dOst),
                                                                        ((Geom.GetSHPArea(ostShp[i].SHP) <= tinyArea) ? 1 : 0));
                                        shpCount++;
                                        ostShp[i].Extra = scaledX.ToString();
                                    }
                                    // The same segment may also be written for the neighbour. That
                                    // record takes the neighbour's attributes and uses the
                                    // neighbour's area for IS_TINY.
                                    p1X = sX1; p1Y = sY1; p2X = sX2; p2Y = sY2;
                                    if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[closest1Index].SHP) >= 2)
                                    {
                                        if (!swapon)
                                        {
                                            shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p1X, p2X },
                                                                                            new double[] { p1Y, p2Y },
                                                                                            null));
                                        }
                                        else
                                        {
                                            shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p2X, p1X },
                                                                                            new double[] { p2Y, p1Y },
                                                                                            null));
                                        }
                                        RewriteDBFRecord(dOst, dDestF, ostShp[closest1Index].SHP.nShapeId, shpCount);

                                        shpLib.DBFWriteIntegerAttribute(dDestF, shpCount,
                                                                        shpLib.DBFGetFieldCount(dOst),
                                                                        ((Geom.GetSHPArea(ostShp[closest1Index].SHP) <= tinyArea) ? 1 : 0));
                                        shpCount++;
                                        // The neighbour leaves "ONE", so if its turn comes later
                                        // in this loop it finds no candidates. It can also lend
                                        // its direction in stage 3.
                                        ostShp[closest1Index].Extra = scaledX.ToString();
                                    }
                                }
                            }
                    }
                    // Progress is reported here only when stage 2 runs. Otherwise the bar jumps
                    // straight to 100.
                    progress.ProgressValue = i * 100 / ostRecordCount;
                    if (ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
                }
            }
            #endregion
            progress.ProgressValue = 100;
            if (ProgressChange != null) ProgressChange(this, progress);

            progress.ProgressInfo = progressInfo + " - etap 3/" + steps.ToString();
            progress.ProgressValue = 0;
            if (ProgressChange != null) ProgressChange(this, progress);
            // Stage 3 repeats the nearest-neighbour search of line mode's stage 4, with
            // GetSegment2 in place of GetSegment.
            int closestIndex;
            double minDist;
            double dist;
            double dist2;
            for (int i = 0; i < ostRecordCount; i++)
            {
                if (ostShp[i].Extra == "ONE")
                {
                    minDist = double.MaxValue;
                    dist = double.MinValue;
                    dist2 = double.MinValue;
                    closestIndex = -1;

                    for (int j = 0; j < ostRecordCount; j++)
                    {
                        if (i != j && (ostShp[j].Extra != "ONE") && (ostShp[j].Extra != ""))
                        {   //exclude self and single parts
                            // The extent distance, the smaller of both orders, filters candidates
                            // before the exact GetDist. Through <=, ties go to the later unit.
                            dist2 = Math.Min(Geom.GetExtentsDistance(ostShp[i].SHP, ostShp[j].SHP),
                                           Geom.GetExtentsDistance(ostShp[j].SHP, ostShp[i].SHP));
                            if (dist2 <= minDist)
                            {
                                dist = Math.Min(Geom.GetDist(ostShp[i].SHP, ostShp[j].SHP),
                                                Geom.GetDist(ostShp[j].SHP, ostShp[i].SHP));
                                if (dist <= minDist)
                                {
                                    minDist = dist;
                                    closestIndex = j;
                                }
                                // A distance of 0 cannot be beaten, so the search ends there.
                                if (dist == 0.0)
                                    break;
                            }
                        }
                    }
                    // GetSegment2 builds a segment through this unit's centroid using the
                    // neighbour's stored scaledX. Its length comes from the unit's bounding-box
                    // diagonal.
                    if (closestIndex != -1 && (Geom.PolyCentroid(ostShp[i].SHP.padfX, ostShp[i].SHP.padfY,
                                                                ostShp[i].SHP.nVertices,
                                                                ref p1X, ref p1Y, ref p1Area) == 0) &&
                        Geom.GetSegment2(ref p1X, ref p1Y, ref p2X, ref p2Y,
                                        double.Parse(ostShp[closestIndex].Extra),
                                        Geom.Distance2D(ostShp[i].SHP.dfXMin, ostShp[i].SHP.dfYMin,
                                                        ostShp[i].SHP.dfXMax, ostShp[i].SHP.dfYMax)))
                    {
                        scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth) / Geom.Distance2D(p1X,
                                                                  p1Y,
                                                                  p2X,
                                                                  p2Y);
                        if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY))
                        {
                            if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2)
                            {
                                shpLib.SHPWriteObject(oDestF, -1,
                                                      shpLib.SHPCreateSimpleObject(3, 2,
                                                                                    new double[] { p1X, p2X },
                                                                                    new double[] { p1Y, p2Y },
                                                                                    null));
                                RewriteDBFRecord(dOst, dDestF, ostShp[i].SHP.nShapeId, shpCount);

                                shpLib.DBFWriteIntegerAttribute(dDestF, shpCount,
                                                                shpLib.DBFGetFieldCount(dOst),
                                                                ((Geom.GetSHPArea(ostShp[i].SHP) <= tinyArea) ? 1 : 0));
                                shpCount++;
                                // A unit finished here can lend its direction to later "ONE" units
                                // in this same loop, since Extra is tested as the loop goes.
                                ostShp[i].Extra = scaledX.ToString();
                            }
                        }
                    }
                }
                progress.ProgressValue = i * 100 / ostRecordCount;
                if (ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
            }
            // "ONE" units without a segment go back to "" so that stage 4 can inherit a direction
            // from a same-key unit.
            for (int i = 0; i < ostRecordCount; i++)
            {
                if (ostShp[i].Extra == "ONE")
                {
                    ostShp[i].Extra = "";
                }
            }
            progress.ProgressValue = 100;
            if (ProgressChange != null) ProgressChange(this, progress);

            progress.ProgressInfo = progressInfo + " - etap 4/" + steps.ToString();
            progress.ProgressValue = 0;
            if (ProgressChange != null) ProgressChange(this, progress);

            // Stage 4 covers units at "", including units with no parcel part and the "ONE" units
            // reset just above.
            for (int i = 0; i < ostRecordCount; i++)
            {
                if (ostShp[i].Extra == "")
                {
                    predicateStringFinderComparer = ostShp[i].Str;
                    // PredicateStringFinderFilled matches units with the same NR_OST@NR_OBR key
                    // that already have a segment. The first such unit supplies the direction.
                    segments = Array.FindAll<SHPObjectExt>(ostShp, new Predicate<SHPObjectExt>(PredicateStringFinderFilled));
                    // The unit itself never matches, because its own Extra is "". The first
                    // same-key unit in key-sorted order supplies the direction.
                    if (segments != null && segments.Length >= 1)
                    {
                        if (Geom.PolyCentroid(ostShp[i].SHP.padfX, ostShp[i].SHP.padfY,
                                              ostShp[i].SHP.nVertices,
                                              ref p1X, ref p1Y, ref p1Area) == 0)
                            if (Geom.GetSegment2(ref p1X, ref p1Y, ref p2X, ref p2Y,
                                            double.Parse(segments[0].Extra),
                                            Geom.Distance2D(ostShp[i].SHP.dfXMin, ostShp[i].SHP.dfYMin,
                                                            ostShp[i].SHP.dfXMax, ostShp[i].SHP.dfYMax)))
                            {
                                scaleFactor = 2.0 * Math.Max(boundsHeight, boundsWidth) / Geom.Distance2D(p1X,
                                                                  p1Y,
                                                                  p2X,
                                                                  p2Y);
                                if (Geom.ScaleSegment(ref p1X, ref p1Y, ref p2X, ref p2Y, scaleFactor, ref scaledX, ref scaledY))
                                {
                                    if (Geom.CrossSegmentAgainstPoly(ref p1X, ref p1Y, ref p2X, ref p2Y, ostShp[i].SHP) >= 2)
                                    {
                                        shpLib.SHPWriteObject(oDestF, -1,
                                                              shpLib.SHPCreateSimpleObject(3, 2,
                                                                                            new double[] { p1X, p2X },
                                                                                            new double[] { p1Y, p2Y },
                                                                                            null));
                                        // Attributes come from the unit's own DBF row, found
                                        // through nShapeId.
                                        RewriteDBFRecord(dOst, dDestF, ostShp[i].SHP.nShapeId, shpCount);

                                        shpLib.DBFWriteIntegerAttribute(dDestF, shpCount,
                                                                        shpLib.DBFGetFieldCount(dOst),
                                                                        ((Geom.GetSHPArea(ostShp[i].SHP) <= tinyArea) ? 1 : 0));
                                        shpCount++;
                                        // Later same-key units in this loop can then inherit from
                                        // this one.
                                        ostShp[i].Extra = scaledX.ToString();
                                    }
                                }
                            }
                    }
                    progress.ProgressValue = i * 100 / ostRecordCount;
                    if (ProgressChange != null && progress.ProgressValue <= 100) ProgressChange(this, progress);
                }
            }
            progress.ProgressValue = 100;
            if (ProgressChange != null) ProgressChange(this, progress);
            // Returns true once the layer is written, and units still at "" get no record. Line
            // mode reopens this file after these closes, so the closing must happen before
            // returning.
            shpLib.SHPClose(oParcels);
            shpLib.DBFClose(dParcels);
            shpLib.SHPClose(oDestF);
            shpLib.DBFClose(dDestF);
            shpLib.DBFClose(dOst);
            shpLib.SHPClose(oOst);
            return true;
        }
	}
}
