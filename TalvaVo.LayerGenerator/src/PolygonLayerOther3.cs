/*
 * Builds a block layer from two polygon shapefiles: the base file (baseLayerName) supplies
 * polygons with STATUS O or P, and the second file (OstPolLayerName) supplies enclosing polygons.
 * For each enclosing polygon, CreateBlocks gathers the base polygons whose test points fall inside
 * it and splits them by REBNIA into two lists. Within each list, polygons that Geom.TouchWithEdge
 * reports as touching are unioned. The merged shapes go to a new shapefile at layerName, plus a
 * "_r.dbf" table linking each output ID_OB to its source shape ids. UpdateWydzBlR later rewrites
 * such a table, reassigning chosen ID_OB values to one new value.
 */
namespace TalvaVo.LayerGenerator
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.IO;
   using TalvaVo.DBManager;
   using TalvaVo.Events;
   using TalvaVo.Logging;
   using TalvaVo.ShpLib;

   /// <summary>
   /// Set OstPolLayerName and MinBorderLen before calling MakeLayer; baseLayerName, layerName,
   /// shpLib and progressInfo come from PolygonLayer.
   /// </summary>
   public class PolygonLayerOther3 : PolygonLayer
   {
      /// <summary>
      /// Static value that PredicateStringFinder compares against; being static, it is shared by
      /// every instance.
      /// </summary>
      private static string predicateStringFinderComparer = "";

      private string ostPolLayerName = "";

      /// <summary>
      /// Passed as the third argument of Geom.TouchWithEdge when deciding whether two polygons in
      /// one list are merged; defaults to 10.0.
      /// </summary>
      private double minBorderLen = 10.0;

      /// <summary>
      /// One args object, created with 100, is mutated and re-sent for every notification, so
      /// subscribers see later values if they keep the reference.
      /// </summary>
      private ProgressChangeEventArgs progress;

      /// <summary>
      /// Backing delegate of LayerCreateProgressChange; it is null while nobody subscribes, which
      /// is why every raise checks it first.
      /// </summary>
      private ProgressChangeEventHandler p;

      /// <summary>
      /// Backing delegate of the private callback event; the constructor subscribes
      /// ProgressCallbackHandler to it.
      /// </summary>
      private DerLayer.ProgressCallbackDelegate q;

      public override event ProgressChangeEventHandler LayerCreateProgressChange
      {
         add
         {
            this.p += value;
         }

         remove
         {
            this.p -= value;
         }
      }

      public string OstPolLayerName
      {
         set
         {
            this.ostPolLayerName = value;
         }
      }

      public double MinBorderLen
      {
         set
         {
            this.minBorderLen = value;
         }
      }

      private event DerLayer.ProgressCallbackDelegate callback
      {
         add
         {
            this.q += value;
         }

         remove
         {
            this.q -= value;
         }
      }

      /// <summary>
      /// Subscribes the handler that relays integer progress values to LayerCreateProgressChange
      /// listeners.
      /// </summary>
      public PolygonLayerOther3()
      {
         this.progress = new ProgressChangeEventArgs(100);
         this.q += new DerLayer.ProgressCallbackDelegate(this.ProgressCallbackHandler);
      }

      /// <summary>
      /// Only ProgressValue is updated; ProgressInfo keeps whatever text CreateBlocks last set.
      /// </summary>
      private void ProgressCallbackHandler(int val)
      {
         this.progress.ProgressValue = val;
         if (this.p != null)
            this.p((object)this, this.progress);
      }

      /// <summary>
      /// Matches when Str equals predicateStringFinderComparer, so the comparer must be assigned
      /// before this is used as a Predicate&lt;SHPObjectExt&gt;.
      /// </summary>
      private static bool PredicateStringFinder(SHPObjectExt obj)
      {
         return obj.Str == PolygonLayerOther3.predicateStringFinderComparer;
      }

      /// <summary>
      /// Returns false when an input cannot be opened, a required field is missing, or an output
      /// cannot be created.
      /// </summary>
      public override bool MakeLayer()
      {
         return this.CreateBlocks(this.baseLayerName, this.ostPolLayerName, this.layerName, this.minBorderLen);
      }

      /// <summary>
      /// Each failure path logs the file name, closes every handle opened up to that point and
      /// returns false; the success path closes all seven handles at the end.
      /// </summary>
      private bool CreateBlocks(string wydzRebName, string ostPolFile, string destName, double minBorderLen)
      {
         // The whole run is reported as a single stage, starting from 0.
         this.progress.ProgressInfo = this.progressInfo + " - etap 1/1";
         this.progress.ProgressValue = 0;
         if (this.p != null)
            this.p((object)this, this.progress);
         SHPHandle shp1 = this.shpLib.SHPOpen(wydzRebName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
         if (shp1 == null)
         {
            Logger.Error("Błąd otwarcia pliku SHP " + wydzRebName);
            return false;
         }
         DBFHandle dbf1 = this.shpLib.DBFOpen(wydzRebName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
         if (dbf1 == null)
         {
            Logger.Error("Błąd otwarcia pliku DBF " + wydzRebName);
            this.shpLib.SHPClose(shp1);
            return false;
         }
         double[] padfMinBound1 = new double[4];
         double[] padfMaxBound1 = new double[4];
         int nEntities1 = 0;
         int nRecords1 = 0;
         // nRecords1 bounds the record loop below, and nEntities1 is passed to SHPCreate for the
         // output file.
         this.shpLib.SHPGetInfo(shp1, ref nRecords1, ref nEntities1, ref padfMinBound1, ref padfMaxBound1);
         int statusField = -1;
         int powField = -1;
         int maxPowField = -1;
         int maxSzerField = -1;
         int rebniaField = -1;
         string pszFieldName1 = "";
         int pnWidth = 0;
         int pnDecimals = 0;
         int dbfFieldCount1 = this.shpLib.DBFGetFieldCount(dbf1);
         // Names are matched case-insensitively through ToUpper; if a name occurs twice, the later
         // field index wins.
         for (int nField = 0; nField < dbfFieldCount1; ++nField)
         {
            this.shpLib.DBFGetFieldInfo(dbf1, nField, ref pszFieldName1, ref pnWidth, ref pnDecimals);
            if (pszFieldName1.ToUpper().CompareTo("REBNIA") == 0)
               rebniaField = nField;
            if (pszFieldName1.ToUpper().CompareTo("STATUS") == 0)
               statusField = nField;
            this.shpLib.DBFGetFieldInfo(dbf1, nField, ref pszFieldName1, ref pnWidth, ref pnDecimals);
            if (pszFieldName1.ToUpper().CompareTo("POW") == 0)
               powField = nField;
            this.shpLib.DBFGetFieldInfo(dbf1, nField, ref pszFieldName1, ref pnWidth, ref pnDecimals);
            if (pszFieldName1.ToUpper().CompareTo("MAX_POW") == 0)
               maxPowField = nField;
            this.shpLib.DBFGetFieldInfo(dbf1, nField, ref pszFieldName1, ref pnWidth, ref pnDecimals);
            if (pszFieldName1.ToUpper().CompareTo("MAX_SZER") == 0)
               maxSzerField = nField;
         }
         // All five fields are required; a missing one aborts before any output is created.
         if (statusField == -1 || powField == -1 || (maxPowField == -1 || maxSzerField == -1) || rebniaField == -1)
         {
            Logger.Error("Brak wymaganych pól w pliku DBF " + wydzRebName);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         List<SHPObject> shpObjectList = new List<SHPObject>();
         string status = "";
         int recordIndex = 0;
         int relationIndex = 0;
         // Only records whose STATUS is O or P, in either case, become candidates; all others are
         // left out of every block.
         for (int record = 0; record < nRecords1; ++record)
         {
            status = this.shpLib.DBFReadStringAttribute(dbf1, record, statusField);
            if (status.ToUpper() == "O" || status.ToUpper() == "P")
               shpObjectList.Add(this.shpLib.SHPReadObject(shp1, record));
         }
         // The order comes from SHPObject's own IComparable implementation.
         shpObjectList.Sort();
         SHPHandle shp2 = this.shpLib.SHPOpen(ostPolFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
         if (shp2 == null)
         {
            Logger.Error("Błąd otwarcia pliku SHP " + ostPolFile);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         DBFHandle dbf2 = this.shpLib.DBFOpen(ostPolFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
         if (dbf2 == null)
         {
            Logger.Error("Błąd otwarcia pliku DBF " + ostPolFile);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            this.shpLib.SHPClose(shp2);
            return false;
         }
         double[] padfMinBound2 = new double[4];
         double[] padfMaxBound2 = new double[4];
         int nEntities2 = 0;
         int nRecords2 = 0;
         this.shpLib.SHPGetInfo(shp2, ref nRecords2, ref nEntities2, ref padfMinBound2, ref padfMaxBound2);
         int nrOstField = -1;
         int nrOstAddField = -1;
         int nrObrField = -1;
         int dbfFieldCount2 = this.shpLib.DBFGetFieldCount(dbf2);
         // NR_OBR, NR_OST and NR_OST_ADD are looked up case-insensitively; their values are copied
         // unchanged to every block produced from that enclosing polygon.
         for (int nField = 0; nField < dbfFieldCount2; ++nField)
         {
            this.shpLib.DBFGetFieldInfo(dbf2, nField, ref pszFieldName1, ref pnWidth, ref pnDecimals);
            if (pszFieldName1.ToUpper().CompareTo("NR_OBR") == 0)
               nrObrField = nField;
            if (pszFieldName1.ToUpper().CompareTo("NR_OST") == 0)
               nrOstField = nField;
            if (pszFieldName1.ToUpper().CompareTo("NR_OST_ADD") == 0)
               nrOstAddField = nField;
         }
         if (nrOstField == -1 || nrOstAddField == -1 || nrObrField == -1)
         {
            Logger.Error("Brak wymaganych pól w pliku DBF " + ostPolFile);
            this.shpLib.SHPClose(shp2);
            this.shpLib.DBFClose(dbf2);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         SHPHandle shp3 = this.shpLib.SHPCreate(destName, nEntities1);
         if (shp3 == null)
         {
            Logger.Error("Błąd tworzenia pliku SHP " + destName);
            this.shpLib.SHPClose(shp2);
            this.shpLib.DBFClose(dbf2);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         DBFHandle dbf3 = this.shpLib.DBFCreate(destName);
         if (dbf3 == null)
         {
            Logger.Error("Błąd tworzenia pliku DBF " + destName);
            this.shpLib.SHPClose(shp2);
            this.shpLib.DBFClose(dbf2);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            this.shpLib.SHPClose(shp3);
            return false;
         }
         // Later writes address these columns by index, so the order here fixes the indices: 0
         // ID_OB, 1 NR_OST, 2 NR_OST_ADD, 3 POW, 4 MAX_POW, 5 MAX_SZER, 6 NR_OBR, 7 IS_O, 8
         // REBNIA.
         this.shpLib.DBFAddField(dbf3, "ID_OB", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf3, "NR_OST", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf3, "NR_OST_ADD", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf3, "POW", DBFFieldType.FTDouble, 16, 2);
         this.shpLib.DBFAddField(dbf3, "MAX_POW", DBFFieldType.FTDouble, 16, 2);
         this.shpLib.DBFAddField(dbf3, "MAX_SZER", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf3, "NR_OBR", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf3, "IS_O", DBFFieldType.FTInteger, 1, 0);
         this.shpLib.DBFAddField(dbf3, "REBNIA", DBFFieldType.FTString, 127, 0);
         // The relation table sits next to the output; for example, destName C:\out\blocks.shp
         // gives C:\out\blocks_r.dbf.
         string fileName = Path.Combine(Path.GetDirectoryName(destName), Path.GetFileNameWithoutExtension(destName) + "_r.dbf");
         DBFHandle dbf4 = this.shpLib.DBFCreate(fileName);
         if (dbf4 == null)
         {
            Logger.Error("Błąd tworzenia pliku DBF_R " + fileName);
            this.shpLib.SHPClose(shp2);
            this.shpLib.DBFClose(dbf2);
            this.shpLib.SHPClose(shp1);
            this.shpLib.DBFClose(dbf1);
            this.shpLib.SHPClose(shp3);
            this.shpLib.DBFClose(dbf3);
            return false;
         }
         // Each row pairs an output ID_OB (column 0) with one source shape id (column 1).
         this.shpLib.DBFAddField(dbf4, "ID_OB", DBFFieldType.FTInteger, 10, 0);
         this.shpLib.DBFAddField(dbf4, "ID_WYDZ", DBFFieldType.FTInteger, 10, 0);
         SHPObject ostPolygon = (SHPObject)null;
         BBox box1 = new BBox();
         // The hashtable and both lists are reused and cleared for each enclosing polygon rather
         // than reallocated.
         Hashtable hashtable = new Hashtable();
         PointX pointX = new PointX();
         PointX point = new PointX();
         List<SHPObjectExt> mainList = new List<SHPObjectExt>();
         List<SHPObjectExt> ivdList = new List<SHPObjectExt>();
         double dfArea = 0.0;
         int nrOst = -1;
         string rebnia = "";
         int nrOstAdd = -1;
         int nrObr = -1;
         // Each enclosing polygon is handled independently; base polygons falling in two enclosing
         // polygons are picked up by both.
         for (int ostIndex = 0; ostIndex < nRecords2; ++ostIndex)
         {
            ostPolygon = this.shpLib.SHPReadObject(shp2, ostIndex);
            nrOst = this.shpLib.DBFReadIntegerAttribute(dbf2, ostIndex, nrOstField);
            nrOstAdd = this.shpLib.DBFReadIntegerAttribute(dbf2, ostIndex, nrOstAddField);
            nrObr = this.shpLib.DBFReadIntegerAttribute(dbf2, ostIndex, nrObrField);
            mainList.Clear();
            ivdList.Clear();
            hashtable.Clear();
            box1.Xmin = ostPolygon.dfXMin;
            box1.Ymin = ostPolygon.dfYMin;
            box1.Xmax = ostPolygon.dfXMax;
            box1.Ymax = ostPolygon.dfYMax;
            // Keys are the last vertex index of each part; for example, 10 vertices with parts
            // starting at 0 and 6 give keys 9 and 5. Geom.PointInPoly receives this table.
            hashtable.Add((object)(ostPolygon.nVertices - 1), (object)(ostPolygon.nVertices - 1));
            for (int part = 1; part < ostPolygon.nParts; ++part)
               hashtable.Add((object)(ostPolygon.panPartStart[part] - 1), (object)(ostPolygon.panPartStart[part] - 1));
            foreach (SHPObject polygon in shpObjectList)
            {
               pointX.X = polygon.padfX[0];
               pointX.Y = polygon.padfY[0];
               if (pointX.X >= ostPolygon.dfXMin || pointX.X <= ostPolygon.dfXMax)
               {
                  if (pointX.Y < ostPolygon.dfYMin && pointX.Y > ostPolygon.dfYMax)
                     break;
                  // The centroid of the candidate goes into point; it is the second test point,
                  // next to the first vertex held in pointX.
                  Geom.polyCentroid(polygon.padfX, polygon.padfY, polygon.nVertices, ref point.X, ref point.Y, ref dfArea);
                  // A candidate is taken when PointInPoly returns something other than 1 for its
                  // first vertex and returns 0 for its centroid.
                  if (Geom.PointInPoly(pointX, ostPolygon.padfX, ostPolygon.padfY, box1, ostPolygon.nVertices, hashtable) != 1 && Geom.PointInPoly(point, ostPolygon.padfX, ostPolygon.padfY, box1, ostPolygon.nVertices, hashtable) == 0)
                  {
                     // REBNIA IVD or V, in either case, sends the polygon to ivdList; every other
                     // value sends it to mainList. Judging by the writes below, Str holds POW,
                     // Extra MAX_POW, Extra2 STATUS, Extra3 MAX_SZER, Extra4 REBNIA and Extra5 the
                     // source shape id.
                     rebnia = this.shpLib.DBFReadStringAttribute(dbf1, polygon.nShapeId, rebniaField);
                     if (rebnia.ToUpper() == "IVD" || rebnia.ToUpper() == "V")
                     {
                        // Values are stored as current-culture strings and parsed back with the
                        // current culture, so the round trip stays consistent within one run.
                        string pow = this.shpLib.DBFReadDoubleAttribute(dbf1, polygon.nShapeId, powField).ToString();
                        string statusValue = this.shpLib.DBFReadStringAttribute(dbf1, polygon.nShapeId, statusField);
                        string rebniaValue = this.shpLib.DBFReadStringAttribute(dbf1, polygon.nShapeId, rebniaField);
                        ivdList.Add(new SHPObjectExt(polygon, pow, "", -1, -1, -1, statusValue, -1, "", rebniaValue, -1, -1.0, -1.0, polygon.nShapeId.ToString()));
                     }
                     else
                     {
                        // Only mainList entries carry MAX_POW and MAX_SZER; ivdList entries get
                        // empty strings there and are never parsed for them.
                        string pow = this.shpLib.DBFReadDoubleAttribute(dbf1, polygon.nShapeId, powField).ToString();
                        string maxPow = this.shpLib.DBFReadDoubleAttribute(dbf1, polygon.nShapeId, maxPowField).ToString();
                        string statusValue = this.shpLib.DBFReadStringAttribute(dbf1, polygon.nShapeId, statusField);
                        string maxSzer = this.shpLib.DBFReadIntegerAttribute(dbf1, polygon.nShapeId, maxSzerField).ToString();
                        string rebniaValue = this.shpLib.DBFReadStringAttribute(dbf1, polygon.nShapeId, rebniaField);
                        mainList.Add(new SHPObjectExt(polygon, pow, maxPow, -1, -1, -1, statusValue, -1, maxSzer, rebniaValue, -1, -1.0, -1.0, polygon.nShapeId.ToString()));
                     }
                  }
               }
            }
            // Lists are ordered by ascending dfXMax before merging, so the polygon with the lower
            // index survives and absorbs the others. This sort runs before any SHP is nulled,
            // which CompareSHPByX relies on.
            if (mainList.Count > 2)
               mainList.Sort(new Comparison<SHPObjectExt>(PolygonLayerOther3.CompareSHPByX));
            if (ivdList.Count > 2)
               ivdList.Sort(new Comparison<SHPObjectExt>(PolygonLayerOther3.CompareSHPByX));
            // Each surviving i absorbs every other j that touches its current shape; because i
            // grows with each union, later j are tested against the merged outline. An absorbed j
            // is nulled and skipped from then on.
            for (int i = 0; i < mainList.Count; ++i)
            {
               if (mainList[i].SHP != null)
               {
                  for (int j = 0; j < mainList.Count; ++j)
                  {
                     if (j != i && mainList[j].SHP != null && Geom.TouchWithEdge(mainList[i].SHP, mainList[j].SHP, minBorderLen))
                     {
                        SHPObject[] shpObjects = new SHPObject[2];
                        shpObjects[0] = mainList[i].SHP;
                        shpObjects[1] = mainList[j].SHP;
                        mainList[i].SHP = AdvancedGeom.UnionPolygons(shpObjects);
                        // MAX_POW becomes the POW-weighted mean: POW 2 with MAX_POW 10 and POW 3
                        // with MAX_POW 20 give (20+60)/5 = 16. It must be computed before Str is
                        // summed, since it uses the old POW of i.
                        mainList[i].Extra = string.Format("{0}", (object)(((double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number) * double.Parse(mainList[i].Extra, System.Globalization.NumberStyles.Number) + double.Parse(mainList[j].Str, System.Globalization.NumberStyles.Number) * double.Parse(mainList[j].Extra, System.Globalization.NumberStyles.Number)) / (double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number) + double.Parse(mainList[j].Str, System.Globalization.NumberStyles.Number)))));
                        // MAX_SZER is weighted the same way and truncated by the int cast: POW 2
                        // and 3 with MAX_SZER 5 and 8 give 34/5 = 6.8, stored as 6.
                        mainList[i].Extra3 = string.Format("{0}", (object)(int)((double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number) * int.Parse(mainList[i].Extra3, System.Globalization.NumberStyles.Number) + double.Parse(mainList[j].Str, System.Globalization.NumberStyles.Number) * int.Parse(mainList[j].Extra3, System.Globalization.NumberStyles.Number)) / (double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number) + double.Parse(mainList[j].Str, System.Globalization.NumberStyles.Number))));
                        // POW is summed only after both weighted means have used the separate
                        // values.
                        mainList[i].Str = string.Format("{0}", (object)(double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number) + double.Parse(mainList[j].Str, System.Globalization.NumberStyles.Number)));
                        // The merged status is O if either side is O, otherwise X, so two P
                        // polygons merge into X.
                        mainList[i].Extra2 = string.Format("{0}", (object)(mainList[i].Extra2.ToUpper() == "O" || mainList[j].Extra2.ToUpper() == "O" ? "O" : "X"));
                        SHPObjectExt target4 = mainList[i];
                        // REBNIA values and source ids are joined with commas; REBNIA duplicates
                        // are removed when written, while the id list is split into relation rows.
                        target4.Extra4 = target4.Extra4 + "," + mainList[j].Extra4;
                        SHPObjectExt target5 = mainList[i];
                        target5.Extra5 = target5.Extra5 + "," + mainList[j].Extra5;
                        mainList[j].SHP = (SHPObject)null;
                     }
                  }
               }
            }
            // IVD/V polygons merge by the same rule, but only POW and status are combined, because
            // they carry no MAX_POW or MAX_SZER.
            for (int i = 0; i < ivdList.Count; ++i)
            {
               if (ivdList[i].SHP != null)
               {
                  for (int j = 0; j < ivdList.Count; ++j)
                  {
                     if (j != i && ivdList[j].SHP != null && Geom.TouchWithEdge(ivdList[i].SHP, ivdList[j].SHP, minBorderLen))
                     {
                        SHPObject[] shpObjects = new SHPObject[2];
                        shpObjects[0] = ivdList[i].SHP;
                        shpObjects[1] = ivdList[j].SHP;
                        ivdList[i].SHP = AdvancedGeom.UnionPolygons(shpObjects);
                        ivdList[i].Str = string.Format("{0}", (object)(double.Parse(ivdList[i].Str, System.Globalization.NumberStyles.Number) + double.Parse(ivdList[j].Str, System.Globalization.NumberStyles.Number)));
                        ivdList[i].Extra2 = string.Format("{0}", (object)(ivdList[i].Extra2.ToUpper() == "O" || ivdList[j].Extra2.ToUpper() == "O" ? "O" : "X"));
                        SHPObjectExt target4 = ivdList[i];
                        target4.Extra4 = target4.Extra4 + "," + ivdList[j].Extra4;
                        SHPObjectExt target5 = ivdList[i];
                        target5.Extra5 = target5.Extra5 + "," + ivdList[j].Extra5;
                        ivdList[j].SHP = (SHPObject)null;
                     }
                  }
               }
            }
            // recordIndex runs across all enclosing polygons, so ID_OB equals the output row
            // number in the whole file; SHPWriteObject with -1 appends a new shape.
            for (int i = 0; i < mainList.Count; ++i)
            {
               if (mainList[i].SHP != null)
               {
                  this.shpLib.SHPWriteObject(shp3, -1, mainList[i].SHP);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 0, recordIndex);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 1, nrOst);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 2, nrOstAdd);
                  this.shpLib.DBFWriteDoubleAttribute(dbf3, recordIndex, 3, double.Parse(mainList[i].Str, System.Globalization.NumberStyles.Number));
                  this.shpLib.DBFWriteDoubleAttribute(dbf3, recordIndex, 4, double.Parse(mainList[i].Extra, System.Globalization.NumberStyles.Number));
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 5, int.Parse(mainList[i].Extra3, System.Globalization.NumberStyles.Number));
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 6, nrObr);
                  // IS_O is 1 when the merged status is O, and 0 otherwise.
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 7, mainList[i].Extra2.ToUpper() == "O" ? 1 : 0);
                  this.shpLib.DBFWriteStringAttribute(dbf3, recordIndex, 8, PolygonLayerOther3.GetRidRedundancy(mainList[i].Extra4, ','));
                  // Each comma-separated source id becomes one relation row: "12,40,41" gives
                  // (recordIndex,12), (recordIndex,40), (recordIndex,41).
                  string extra5 = mainList[i].Extra5;
                  char[] chArray = new char[1] { ',' };
                  string[] strArray;
                  if ((strArray = extra5.Split(chArray)) != null)
                  {
                     for (int k = 0; k < strArray.Length; ++k)
                     {
                        this.shpLib.DBFWriteIntegerAttribute(dbf4, relationIndex, 0, recordIndex);
                        this.shpLib.DBFWriteIntegerAttribute(dbf4, relationIndex, 1, int.Parse(strArray[k], System.Globalization.NumberStyles.Number));
                        ++relationIndex;
                     }
                  }
                  ++recordIndex;
               }
            }
            // IVD/V blocks are written after the main blocks of the same enclosing polygon and
            // continue the shared numbering.
            for (int i = 0; i < ivdList.Count; ++i)
            {
               if (ivdList[i].SHP != null)
               {
                  this.shpLib.SHPWriteObject(shp3, -1, ivdList[i].SHP);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 0, recordIndex);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 1, nrOst);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 2, nrOstAdd);
                  this.shpLib.DBFWriteDoubleAttribute(dbf3, recordIndex, 3, double.Parse(ivdList[i].Str, System.Globalization.NumberStyles.Number));
                  // MAX_POW and MAX_SZER are written as 0 for these blocks.
                  this.shpLib.DBFWriteDoubleAttribute(dbf3, recordIndex, 4, 0.0);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 5, 0);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 6, nrObr);
                  this.shpLib.DBFWriteIntegerAttribute(dbf3, recordIndex, 7, ivdList[i].Extra2.ToUpper() == "O" ? 1 : 0);
                  this.shpLib.DBFWriteStringAttribute(dbf3, recordIndex, 8, PolygonLayerOther3.GetRidRedundancy(ivdList[i].Extra4, ','));
                  string extra5 = ivdList[i].Extra5;
                  char[] chArray = new char[1] { ',' };
                  string[] strArray;
                  if ((strArray = extra5.Split(chArray)) != null)
                  {
                     for (int k = 0; k < strArray.Length; ++k)
                     {
                        this.shpLib.DBFWriteIntegerAttribute(dbf4, relationIndex, 0, recordIndex);
                        this.shpLib.DBFWriteIntegerAttribute(dbf4, relationIndex, 1, int.Parse(strArray[k], System.Globalization.NumberStyles.Number));
                        ++relationIndex;
                     }
                  }
                  ++recordIndex;
               }
            }
            // Integer percentage before the increment: index 3 of 8 gives 300/8 = 37. The loop
            // never reaches 100, so 100 is sent separately after it.
            this.progress.ProgressValue = ostIndex * 100 / nRecords2;
            if (this.progress.ProgressValue <= 100 && this.p != null)
               this.p((object)this, this.progress);
         }
         this.progress.ProgressValue = 100;
         if (this.p != null)
            this.p((object)this, this.progress);
         mainList.Clear();
         ivdList.Clear();
         this.shpLib.SHPClose(shp2);
         this.shpLib.DBFClose(dbf2);
         this.shpLib.SHPClose(shp1);
         this.shpLib.DBFClose(dbf1);
         this.shpLib.SHPClose(shp3);
         this.shpLib.DBFClose(dbf3);
         this.shpLib.DBFClose(dbf4);
         GC.Collect();
         GC.WaitForPendingFinalizers();
         return true;
      }

      /// <summary>
      /// Rows whose ID_OB is listed in idOBs are moved to the end with ID_OB set to newIntOb, and
      /// all other rows are copied in order. For example, (1,10), (2,11), (3,12) with idOBs {1,3}
      /// and newIntOb 7 become (2,11), (7,10), (7,12). It returns false for a null or empty idOBs,
      /// open, field or temp-file errors, or a failed copy.
      /// </summary>
      public bool UpdateWydzBlR(string wydzBlName_R, int[] idOBs, int newIntOb)
      {
         if (idOBs == null || idOBs.Length == 0)
            return false;
         DBFHandle dbf1 = this.shpLib.DBFOpen(wydzBlName_R, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
         if (dbf1 == null)
         {
            Logger.Error("Błąd otwarcia pliku DBF_R " + wydzBlName_R);
            return false;
         }
         string pszFieldName = "";
         int pnWidth = 0;
         int pnDecimals = 0;
         int idObField = -1;
         int idWydzField = -1;
         for (int nField = 0; nField < this.shpLib.DBFGetFieldCount(dbf1); ++nField)
         {
            this.shpLib.DBFGetFieldInfo(dbf1, nField, ref pszFieldName, ref pnWidth, ref pnDecimals);
            if (pszFieldName.ToUpper().CompareTo("ID_OB") == 0)
               idObField = nField;
            if (pszFieldName.ToUpper().CompareTo("ID_WYDZ") == 0)
               idWydzField = nField;
         }
         if (idObField == -1 || idWydzField == -1)
         {
            Logger.Error("Brak wymaganych pól w pliku DBF_R " + wydzBlName_R);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         // The rewrite goes to "<name>_temp.dbf" in the system temp folder, which DBFCloneEmpty
         // gives the same field layout as the original.
         string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(wydzBlName_R) + "_temp.dbf");
         DBFHandle dbf2 = this.shpLib.DBFCloneEmpty(dbf1, fileName);
         if (dbf2 == null)
         {
            Logger.Error("Błąd tworzenia pliku tymczasowego DBF_R " + fileName);
            this.shpLib.DBFClose(dbf1);
            return false;
         }
         List<int> intList = new List<int>();
         int fields = 0;
         // The fields variable counts output rows, so kept rows are packed with no gaps where
         // matching rows were removed.
         for (int index = 0; index < this.shpLib.DBFGetRecordCount(dbf1); ++index)
         {
            int num1 = this.shpLib.DBFReadIntegerAttribute(dbf1, index, idObField);
            int num2 = this.shpLib.DBFReadIntegerAttribute(dbf1, index, idWydzField);
            if (Array.IndexOf<int>(idOBs, num1) >= 0)
               intList.Add(num2);
            else
               this.shpLib.DBFWriteTuple(dbf2, fields++, this.shpLib.DBFReadTuple(dbf1, index));
         }
         // Reassigned rows are appended after all kept rows, and only the ID_OB and ID_WYDZ
         // columns are written for them.
         for (int index = 0; index < intList.Count; ++index)
         {
            this.shpLib.DBFWriteIntegerAttribute(dbf2, fields, idObField, newIntOb);
            this.shpLib.DBFWriteIntegerAttribute(dbf2, fields, idWydzField, intList[index]);
            ++fields;
         }
         intList.Clear();
         intList = (List<int>)null;
         // Both handles are closed before the copy, so the temp file is complete and the original
         // is no longer held open.
         this.shpLib.DBFClose(dbf1);
         this.shpLib.DBFClose(dbf2);
         try
         {
            // The original is overwritten; if the copy fails, it is left as it was and false is
            // returned.
            System.IO.File.Copy(fileName, wydzBlName_R, true);
         }
         catch
         {
            Logger.Error("Błąd kopiowania pliku tymczasowego " + fileName + " do pliku " + wydzBlName_R);
            return false;
         }
         try
         {
            // A failed delete of the temp file is ignored and does not change the result.
            System.IO.File.Delete(fileName);
         }
         catch
         {
         }
         return true;
      }

      /// <summary>
      /// Orders by the right edge of the bounding box, ascending, with ties returning 0; both SHP
      /// references must be non-null.
      /// </summary>
      private static int CompareSHPByX(SHPObjectExt shp1, SHPObjectExt shp2)
      {
         if (shp1.SHP.dfXMax > shp2.SHP.dfXMax)
            return 1;
         return shp1.SHP.dfXMax < shp2.SHP.dfXMax ? -1 : 0;
      }

      /// <summary>
      /// Keeps one copy of each distinct token and rejoins them with delim, but Hashtable
      /// enumeration order is unspecified, so "A,B,A" gives A and B in either order. An empty
      /// token, as in ",A", is kept once as an empty entry.
      /// </summary>
      private static string GetRidRedundancy(string str, char delim)
      {
         string[] strArray = str.Split(delim);
         if (strArray == null || strArray.Length == 0)
            return str;
         Hashtable hashtable = new Hashtable();
         for (int index = 0; index < strArray.Length; ++index)
         {
            if (!hashtable.ContainsKey((object)strArray[index]))
               hashtable.Add((object)strArray[index], (object)strArray[index]);
         }
         string str1 = "";
         foreach (DictionaryEntry dictionaryEntry in hashtable)
            str1 = str1.Length != 0 ? str1 + delim.ToString() + dictionaryEntry.Key.ToString() : dictionaryEntry.Key.ToString();
         return str1;
      }
   }
}
