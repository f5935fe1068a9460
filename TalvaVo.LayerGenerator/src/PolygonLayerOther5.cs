/*
 * Builds a polygon layer by merging source polygons that share the same ADR_FOR and NR_DZ values,
 * in three stages that report progress. MakeLayer keeps the records whose STATUS is 1 and sorts
 * them. It writes them to a temporary layer so that each group's records sit together, and it
 * records where each group ends. That layer and those boundaries go to Aggregate with a native
 * progress callback, and DivideMultiparts turns the aggregated layer into the destination layer.
 * One ProgressChangeEventArgs instance is reused by every stage, while the private helpers regroup
 * small polygons with touching neighbours and split a polygon along a shifted line using the
 * SplitPoly native library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvaVo.Logging;
using TalvaVo.ShpLib;
using System.Runtime.InteropServices;
using System.IO;
using TalvaVo.Events;

namespace TalvaVo.LayerGenerator
{
	public class PolygonLayerOther5 : PolygonLayer
	{
		/// <summary>
		/// Shared by all three stages and by the native progress callback; only ProgressValue and
		/// ProgressInfo change, so subscribers always receive this same instance.
		/// </summary>
		private ProgressChangeEventArgs progress; 
		/// <summary>
		/// Backing delegate for LayerCreateProgressChange, kept as a field so it can be invoked
		/// directly and passed to DivideMultiparts.
		/// </summary>
		private ProgressChangeEventHandler progressChanged;
		
		/// <summary>
		/// Wydarzenie postępu postępowania
		/// </summary>
		public override event ProgressChangeEventHandler LayerCreateProgressChange 
		{
		  add { this.progressChanged += value; }
		  remove { this.progressChanged -= value; }
		}
		
		#region Biblioteki C++
		/// <summary>
		/// Takes the polygon's vertex coordinates with their count, its part start indices with
		/// their count, and a cut line as coordinate arrays. The left and right pieces are then
		/// read back through the getters below.
		/// </summary>
		[DllImport("SplitPoly.dll", ExactSpelling = true)]
		protected static extern bool SplitPoly(double[] xPL, double[] yPL, int vPL, int[] pPL, int ppPL,
		  	double[] xL, double[] yL, int vL);
		[DllImport("SplitPoly.dll")]
		public static extern void GetLEFTParts(int[] val); 
		[DllImport("SplitPoly.dll")]
		public static extern int GetLEFTPartsCount(); 
		[DllImport("SplitPoly.dll")]
		public static extern int GetLEFTVerticesCount(); 
		[DllImport("SplitPoly.dll")]
		public static extern void GetLEFTVerticesX(double[] val); 
		[DllImport("SplitPoly.dll")]
		public static extern void GetLEFTVerticesY(double[] val); 
		[DllImport("SplitPoly.dll")]
		public static extern void GetRIGHTParts(int[] val); 
		[DllImport("SplitPoly.dll")]
		public static extern int GetRIGHTPartsCount(); 
		[DllImport("SplitPoly.dll")]
		public static extern int GetRIGHTVerticesCount(); 
		[DllImport("SplitPoly.dll")]
		public static extern void GetRIGHTVerticesX(double[] val); 
		[DllImport("SplitPoly.dll")]
		public static extern void GetRIGHTVerticesY(double[] val);
		
		/// <summary>
		/// The three strings are marshalled as null-terminated ANSI pointers, and progress comes
		/// back through pc, whose delegate must stay referenced for the whole call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("PolygonClipper.dll", ExactSpelling = true)]
	  	protected static extern int ClipLayers(
	  	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] 
	  	System.String src1,     /* first input layer */
	  	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] 
	  	System.String src2,     /* second input layer */
	  	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
	  	System.String dest,     /* name of the resulting layer */
	  	int startPercent, /* start percent */
		int stopPercent, /* stop percent */
		int freq,          /* progress frequency */
	DerLayer.ProgressCallbackDelegate pc    /* progress bar handler function */);
		#endregion
		
		/// <summary>
		/// Holds ProgressCallbackHandler only while Aggregate runs in MakeDzialZr; the field keeps
		/// the delegate referenced while native code may call it.
		/// </summary>
		private event DerLayer.ProgressCallbackDelegate callback;
		
		public PolygonLayerOther5() 
		{
			progress = new ProgressChangeEventArgs(100);
		}
		
		/// <summary>
		/// Receives native progress values and raises the event with whatever ProgressInfo the
		/// current stage set.
		/// </summary>
		private void ProgressCallbackHandler(System.Int32 val)
		{
			progress.ProgressValue = val;
			
			if(progressChanged != null)
				progressChanged(this, progress);
		}
		
		/// <summary>
		/// Tworzenie warstwy
		/// </summary>
		/// <returns>True jeśli operacja zakończyła się pomyślnie, w przeciwnym wypadku false</returns>
		public override bool MakeLayer()
		{
			return MakeDzialZr(baseLayerName, layerName);
		}
		
		private bool MakeDzialZr(String pasZrebName, String destName)
		{
			// Stage 1: selects, sorts and regroups the source records into a temporary layer.
			progress.ProgressInfo = progressInfo + " - etap 1/3";
			progress.ProgressValue = 0;
			if (progressChanged != null)
				progressChanged(this, progress);
			SHPHandle h = shpLib.SHPOpen(pasZrebName, FileMode.Open, FileAccess.Read);

			if (h == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + pasZrebName);
				return false;
			}
			DBFHandle newDBF = shpLib.DBFOpen(pasZrebName, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (newDBF == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + pasZrebName);
				shpLib.SHPClose(h);
				return false;
			}
			double[] MinBounds = new double[4];
			double[] MaxBounds = new double[4];
			int nEntities = 0;
			int n1 = 0;
			// Only nEntities is used afterwards; the loop below reads the shape and the DBF row
			// with the same index j.
			shpLib.SHPGetInfo(h, ref nEntities, ref n1, ref MinBounds, ref MaxBounds);
			int ADR_FORField = -1;
			int NR_DZField = -1;
			int STATUSField = -1;
			String name = "";
			int pnWidth = 0;
			int pnDecimals = 0;
			int i, len;
			// Field names are matched case-insensitively by upper-casing them; if two fields match
			// one name, the later index wins.
			for (i = 0, len = shpLib.DBFGetFieldCount(newDBF); i < len; i++)
			{
				shpLib.DBFGetFieldInfo(newDBF, i, ref name, ref pnWidth, ref pnDecimals);
				if (name.ToUpper().CompareTo("ADR_FOR") == 0) ADR_FORField = i;
				if (name.ToUpper().CompareTo("NR_DZ") == 0) NR_DZField = i;
				if (name.ToUpper().CompareTo("STATUS") == 0) STATUSField = i;
			}
			// All three fields are required, and every handle opened so far is closed before
			// returning false.
			if (ADR_FORField == -1 || NR_DZField == -1 || STATUSField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + pasZrebName);
				shpLib.SHPClose(h); shpLib.DBFClose(newDBF);
				return false;
			}
			List<SHPObjectExt> polys = new List<SHPObjectExt>();
			Int32 nrDZ;
			String adrFor = "";
			SHPObject shpRet = null;
			for (int j = 0; j < nEntities; j++)
			{
				// Only records with STATUS equal to 1 are kept; the others are not copied at all.
				if (shpLib.DBFReadIntegerAttribute(newDBF, j, STATUSField) == 1)
				{
					nrDZ = shpLib.DBFReadIntegerAttribute(newDBF, j, NR_DZField);
					adrFor = shpLib.DBFReadStringAttribute(newDBF, j, ADR_FORField);
					shpRet = shpLib.SHPReadObject(h, j);
					polys.Add(new SHPObjectExt(shpRet, adrFor, "", nrDZ));
				}
			}
			
			// Sets the static comparison mode of SHPObjectExt before sorting; the grouping below
			// depends on records with equal keys being adjacent.
			SHPObjectExt.CmpByStr = true;
			polys.Sort();
			
			// tworzymy pliki tymczasowe
			String tempName = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + "_.shp";
			// The working layer sits in the temp directory and is named after the destination plus
			// an underscore, so destination parcels gives parcels_.shp; stage 2 writes
			// parcels__.shp.
			SHPHandle newh2 = shpLib.SHPCreate(tempName, (int)ShapeType.SHPT_POLYGON);
			if (newh2 == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + tempName);
				shpLib.SHPClose(h); shpLib.DBFClose(newDBF);
				return false;
			}
			DBFHandle newDBF2 = shpLib.DBFCreate(tempName);
			if (newDBF2 == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + tempName);
				shpLib.SHPClose(newh2); shpLib.SHPClose(h); shpLib.DBFClose(newDBF);
				return false;
			}
			// Columns 0 to 2 of the working DBF hold a 1-based sequential id and the address and
			// number copied from the source.
			shpLib.DBFAddField(newDBF2, "ID_OB", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(newDBF2, "ADR_FOR", DBFFieldType.FTString, 50, 0);
			shpLib.DBFAddField(newDBF2, "NR_DZ", DBFFieldType.FTInteger, 10, 0);
			
			// Returning here also guards the polys[0] accesses that follow.
			if (polys.Count == 0) {
				Logger.Error("Brak obiektów z pliku " + pasZrebName);
				shpLib.SHPClose(newh2);
				shpLib.DBFClose(newDBF2);
				shpLib.SHPClose(h);
				shpLib.DBFClose(newDBF);
				return false;
			}
			// The group key joins Str and Num with "@", so two records fall in one group only when
			// both values match.
			String curr = polys[0].Str + "@" + polys[0].Num;
			
			// indxs2 holds cumulative record counts at group boundaries, starting with 0. For
			// example, keys A, A, B give [0, 2, 3], so group g covers records indxs2[g] to
			// indxs2[g+1]-1.
			List<Int32> indxs2 = new List<int>();
			indxs2.Add(0);
			
			List<SHPObjectExt> currObKand = new List<SHPObjectExt>();
			Int32 kk = 0;
			currObKand.Add(polys[0]);
			
			for (i = 1; i < polys.Count; i++)
			{
				// When the key changes, the buffered group is flushed and its end is recorded. The
				// buffer then restarts with the current record.
				if (curr != polys[i].Str + "@" + polys[i].Num)
				{
					foreach (SHPObjectExt ss in currObKand) {
						shpLib.SHPWriteObject(newh2, -1, ss.SHP);
						shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 0, kk + 1);
						shpLib.DBFWriteStringAttribute(newDBF2, kk, 1, ss.Str);
						shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 2, ss.Num);
						shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 3, 0);
						kk++;
					}
					
					indxs2.Add(kk);
					curr = polys[i].Str + "@" + polys[i].Num;
					
					currObKand.Clear();
					currObKand.Add(polys[i]);
					
				} else {
					currObKand.Add(polys[i]);
				}
				
				// Integer percentage of records scanned; for example, record 25 of 50 reports 50.
				progress.ProgressValue = i * 100 / polys.Count;
				if ((progressChanged != null) && (progress.ProgressValue <= 100))
					progressChanged(this, progress);
			}

			// The last group is never flushed inside the loop, so it is written here and closes
			// indxs2.
			foreach (SHPObjectExt ss in currObKand) {
				shpLib.SHPWriteObject(newh2, -1, ss.SHP);
				shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 0, kk + 1);
				shpLib.DBFWriteStringAttribute(newDBF2, kk, 1, ss.Str);
				shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 2, ss.Num);
				shpLib.DBFWriteIntegerAttribute(newDBF2, kk, 3, 0);
				kk++;
			}
			indxs2.Add(kk);
			
			progress.ProgressValue = 100;
			if (progressChanged != null) progressChanged(this, progress);
			// Every handle is closed here so that stage 2 can open the working layer again by its
			// file name.
			shpLib.SHPClose(newh2);
			shpLib.DBFClose(newDBF2);
			shpLib.SHPClose(h);
			shpLib.DBFClose(newDBF);
			
			
			progress.ProgressInfo = progressInfo + " - etap 2/3";
			progress.ProgressValue = 0;
			if (progressChanged != null) progressChanged(this, progress);
			
			// wykonanie agregacji
			Int32 result = 0;
			String destei = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + "__.shp";
			
			try {
				callback += new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
				// Passes the working layer, the group boundaries and their count. The returned
				// value is later replaced by the outcome of stage 3.
				result = Aggregate(tempName, destei, indxs2.ToArray(), indxs2.Count, 0, callback);
			} catch (System.DllNotFoundException e) {
				Logger.Error("Brak biblioteki PolygonClipper", e);
				throw new LayerGeneratorException("Brak biblioteki PolygonClipper", e);
			} catch (System.Exception e) {
				Logger.Error("Błąd biblioteki PolygonClipper", e);
				throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", e);
			} finally {
				// Runs whether or not aggregation succeeded. Removing a newly created delegate
				// works because delegates with the same target and method compare equal.
				DeleteLayer(tempName);
				// usuwanie handlera
				callback -= new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
			}
			
			indxs2 = null; GC.Collect(); GC.WaitForPendingFinalizers();
			
			progress.ProgressInfo = progressInfo + " - etap 3/3";
			progress.ProgressValue = 0;
			if (progressChanged != null) progressChanged(this, progress);
			
			// podział multipartów
			if (DivideMultiparts(destei, destName, progress, progressChanged)) result = 1;
			else {
				result = 0;
				Logger.Error("Błąd dzielenia multipartów");
			}
			
			// The intermediate aggregated layer is deleted in both outcomes.
			DeleteLayer(destei);

			return result > 0;
		}
		
		/// <summary>
		/// Fits Predicate&lt;SHPObjectExt&gt; for list searches. The caller must first store the
		/// wanted string in predicateStringFinderComparer, a static field shared by every instance
		/// and call.
		/// </summary>
		private static bool PredicateStringFinder(SHPObjectExt obj)
		{
			return obj.Str == predicateStringFinderComparer;
		}
		
		private static string predicateStringFinderComparer = "";
		
		/// <summary>
		/// Writes polys into the open working layer so that each polygon not listed in
		/// smallPolysIndices is followed by the small polygons touching it, then appends a
		/// boundary. For example, P0, P1, P2 with small index 1 touching P0 gives boundaries
		/// counter+2 and counter+3. counter carries record numbering in and out.
		/// </summary>
		private bool MakeAdvancedPoly(SHPHandle newh2, DBFHandle newDBF2, List<SHPObjectExt> polys, List<int> smallPolysIndices, ref int counter, ref List<int> indexesToAggregate)
		{
			
			for (int u = 0; u < smallPolysIndices.Count; u++)
			{
				// Extra stays "free" until a neighbour claims the polygon and sets it to "busy",
				// so each small polygon is written only once.
				polys[smallPolysIndices[u]].Extra = "free";
			}
			
			for (int i3 = 0; i3 < polys.Count; i3++)
			{
				
				// Contains scans the whole index list, so each polygon costs one pass over
				// smallPolysIndices.
				if (!smallPolysIndices.Contains(i3)) {
					
					shpLib.SHPWriteObject(newh2, -1, polys[i3].SHP);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[i3].Str);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[i3].Num);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
					counter++;
					
					
					for (int j3 = 0; j3 < smallPolysIndices.Count; j3++)
					{
						if (polys[smallPolysIndices[j3]].Extra == "free")
						{
							// Distance is taken in both argument orders and the smaller one is
							// used, with zero meaning touching. A small polygon joins the first
							// large polygon in list order that it touches.
							if (Math.Min(Geom.GetDist(polys[i3].SHP, polys[smallPolysIndices[j3]].SHP), Geom.GetDist(polys[smallPolysIndices[j3]].SHP, polys[i3].SHP)) == 0)
							{
								polys[smallPolysIndices[j3]].Extra = "busy";
								shpLib.SHPWriteObject(newh2, -1, polys[smallPolysIndices[j3]].SHP);
								shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
								shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[smallPolysIndices[j3]].Str);
								shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[smallPolysIndices[j3]].Num);
								shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
								counter++;
							}
						}
					}
					indexesToAggregate.Add(counter);
				}
			}
			
			// Small polygons that touch no large polygon are written last, each as a group of its
			// own.
			for (int k3 = 0; k3 < smallPolysIndices.Count; k3++)
			{
				if (polys[smallPolysIndices[k3]].Extra == "free")
				{
					shpLib.SHPWriteObject(newh2, -1, polys[smallPolysIndices[k3]].SHP);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[smallPolysIndices[k3]].Str);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[smallPolysIndices[k3]].Num);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
					counter++;
					indexesToAggregate.Add(counter);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Moves the segment parallel by shift, extends it, cuts wydzBl with the native library and
		/// compares each side's area with desiredAreaL and desiredAreaR. If both differences exceed
		/// lastLDist and lastRDist, it returns the pieces; otherwise it stores them and recurses
		/// with shift+1. For example, differences 5,5 then 3,3 then 4,4 stop on the third call.
		/// </summary>
		private bool SplitPoly(	double segm_x1, double segm_y1, double segm_x2, double segm_y2, double segm_m, double segm_n,
		double ostLine_x, double ostLine_y, double ostLine_m, double ostLine_n, double minDist,  
		double scale, double desiredAreaL, double desiredAreaR, double shift, SHPObject wydzBl, out SHPObject poly1, out SHPObject poly2,
		ref double lastLDist, ref double lastRDist,
		int iii)
		{
			double new_x1 = 0;
			double new_y1 = 0;
			double new_x2 = 0;
			double new_y2 = 0;
			
			Geom.MoveParallelByDistance(	segm_x1, segm_y1, segm_x2, segm_y2, segm_m, segm_n,
					shift, ostLine_m, ostLine_n,
					ref new_x1, ref new_y1, ref new_x2, ref new_y2, ostLine_x, ostLine_y, minDist);
			
			double new_x1_scaled = 0;
			double new_y1_scaled = 0;
			// The incoming scale is overwritten with 100 times the bounding-box diagonal divided
			// by the moved segment's length. For example, a diagonal of 50 and a segment of 10
			// give 500.
			scale = 100 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(new_x1, new_y1, new_x2, new_y2);
			Geom.ScaleSegment(ref new_x1, ref new_y1, ref new_x2, ref new_y2, scale, ref new_x1_scaled, ref new_y1_scaled);
			
			// podział powierzchni
			double[] xm = new double[2];
			// These are the coordinates after ScaleSegment has updated them by reference.
			xm[0] = new_x1;
			xm[1] = new_x2;
			double[] ym = new double[2];
			ym[0] = new_y1;
			ym[1] = new_y2;
			
			double[] xOutR = null;
			double[] yOutR = null;
			int[] Rpart = null;
			int[] LpartsG = null;
			int[] RpartsG = null;
			
			// The vertices and part starts are copied so that the native call receives arrays
			// separate from those of wydzBl.
			double[] xPolylineRingPolygonLayerFinal = new double[wydzBl.nVertices];
			double[] yPolylineRingPolygonLayerFinal = new double[wydzBl.nVertices];
			System.Array.Copy(wydzBl.padfX, xPolylineRingPolygonLayerFinal, wydzBl.nVertices);
			System.Array.Copy(wydzBl.padfY, yPolylineRingPolygonLayerFinal, wydzBl.nVertices);
			
			int[] Lpart = new int[wydzBl.nParts];
			System.Array.Copy(wydzBl.panPartStart, Lpart, wydzBl.nParts);
			
			SplitPoly(xPolylineRingPolygonLayerFinal, yPolylineRingPolygonLayerFinal, xPolylineRingPolygonLayerFinal.Length, Lpart, Lpart.Length, xm, ym, xm.Length);
			// The counts are read first because they size the arrays that the getters fill.
			Int32 newLvertices = GetLEFTVerticesCount();
			Int32 newLparts = GetLEFTPartsCount();
			double partLArea = 0;
			if (newLvertices > 0 && newLparts > 0)
			{
				xPolylineRingPolygonLayerFinal = new double[newLvertices];
				yPolylineRingPolygonLayerFinal = new double[newLvertices];
				Lpart = new int[newLparts];
				LpartsG = new int[newLparts];
				for (int i = 0; i < newLparts; i++)
				{
					LpartsG[i] = 5; // SHP_POLYGON
				}
				
				GetLEFTVerticesX(xPolylineRingPolygonLayerFinal);
				GetLEFTVerticesY(yPolylineRingPolygonLayerFinal);
				GetLEFTParts(Lpart);
				
				// Computed over the whole vertex array in one call and divided by 10000, so the
				// desired areas must use that unit; a side with no vertices keeps area 0.
				partLArea = Geom.RingArea_2d(xPolylineRingPolygonLayerFinal.Length, xPolylineRingPolygonLayerFinal, yPolylineRingPolygonLayerFinal) / 10000;
			}

			
			System.Int32 newRvertices = GetRIGHTVerticesCount();
			System.Int32 newRparts = GetRIGHTPartsCount();
			double partRArea = 0;
			if (newRvertices > 0 && newRparts > 0)
			{
				xOutR = new double[newRvertices];
				yOutR = new double[newRvertices];
				Rpart = new int[newRparts];
				RpartsG = new int[newRparts];
				for (int i = 0; i < newRparts; i++)
				{
					RpartsG[i] = 5; // SHP_POLYGON
				}
	
				GetRIGHTVerticesX(xOutR);
				GetRIGHTVerticesY(yOutR);
				GetRIGHTParts(Rpart);
		
				partRArea = Geom.RingArea_2d(xOutR.Length, xOutR, yOutR) / 10000;
			}
			
			// Both differences must have grown, so the search continues while either side's
			// difference stays level or shrinks, with one recursive call per unit of shift.
			if (lastLDist < Math.Abs(partLArea - desiredAreaL) && lastRDist < Math.Abs(partRArea - desiredAreaR)) {
				poly1 = shpLib.SHPCreateObject((int)ShapeType.SHPT_POLYGON, -1, Lpart.Length, Lpart, LpartsG, newLvertices, xPolylineRingPolygonLayerFinal, yPolylineRingPolygonLayerFinal, null, null);
				poly2 = shpLib.SHPCreateObject((int)ShapeType.SHPT_POLYGON, -1, Rpart.Length, Rpart, RpartsG, newRvertices, xOutR, yOutR, null, null);
				
				return true;
			} else {
				lastLDist = Math.Abs(partLArea - desiredAreaL);
				lastRDist = Math.Abs(partRArea - desiredAreaR);
				return SplitPoly(segm_x1, segm_y1, segm_x2, segm_y2, segm_m, segm_n,
					ostLine_x, ostLine_y, ostLine_m, ostLine_n, minDist,
					scale, desiredAreaL, desiredAreaR, shift + 1, wydzBl, out poly1, out poly2,
					ref lastLDist, ref lastRDist, iii);
			}
		}
	}
}
