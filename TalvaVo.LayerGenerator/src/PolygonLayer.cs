/*
 * Prepares polygon shapefiles for derived layers. LoadData reads every shape with its ADRES text
 * and ARODES_INT number. FindAndSaveDuplicates walks that array, cuts it into runs of equal keys
 * and hands each run to MakePoly. MakePoly looks up area, type name or division number in two
 * DataTables and writes the run's shapes and attributes to a new temporary layer.
 * FindAndSaveDuplicates also returns the run boundaries. DivideMultiparts rewrites a layer so each
 * output polygon has one outer ring and its holes, using PrepareComplexSHP; AddShapes does the
 * reverse, merging shapes into one multipart object. A native Aggregate routine is imported with a
 * progress callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;

using TalvaVo.ShpLib;
using TalvaVo.Logging;
using TalvaVo.Events;

namespace TalvaVo.LayerGenerator
{
    public class PolygonLayer : DerLayer
    {
       
        #region Pola prywatne

        /// <summary>
        /// Second query text, exposed through Query2; not read by the methods here.
        /// </summary>
        protected string query2;

        /// <summary>
        /// Native import. The ProgressCallbackDelegate passed as pc must stay referenced by managed
        /// code for the whole call, or the garbage collector may free it while native code still
        /// calls it.
        /// </summary>
        [DllImport("PolygonClipper.dll", ExactSpelling = true)]
        protected static extern int Aggregate(string src, string dest, int[] indexes, int len, int startPercent, ProgressCallbackDelegate pc);

       
        #endregion

        #region Zdarzenia

        /// <summary>
        /// Overrides the base event with its own subscriber list, so handlers added through a
        /// DerLayer reference to this object land here too.
        /// </summary>
        public override event ProgressChangeEventHandler LayerCreateProgressChange;

        #endregion

        #region Konstruktory i inicjalizery
        public PolygonLayer() { }

        #endregion

        #region Właściwości

        public string Query2
        {
            set { query2 = value; }
            get { return query2; }
        }
        #endregion

        #region Metody wirtualne
        /// <summary>
        /// Returns true without building anything.
        /// </summary>
        public override bool MakeLayer()
        { return true; }
        #endregion

        #region Metody prywatne

        /// <summary>
        /// Parses the first dash-separated piece, subtracts val, and if the result is positive
        /// replaces the first two characters with it, zero-padded to two digits. For example,
        /// "05-12-a" with val 2 becomes "03-12-a". A parse failure counts as 0, so the address
        /// stays unchanged. A result of zero or below also leaves it unchanged: "12-3" with val 12
        /// stays as is.
        /// </summary>
        protected static void DecreaseAdress(ref string adres, int val)
        {
            if (adres == null || adres.Length < 2)
                return;

            string firstNum = GetStringDataAt(adres, 1, "-");
            int i = 0;

            try { i = Int32.Parse(firstNum); }
            catch { }

            i -= val;
            if (i > 0)
                adres = (i < 10 ? string.Format("0{0}", i) : string.Format("{0}", i)) + adres.Substring(2, adres.Length - 2);
        }

        /// <summary>
        /// Returns false with shpObject null if either file cannot be opened or the DBF lacks ADRES
        /// or ARODES_INT; every opened handle is closed on each return path. Shape i is paired with
        /// DBF record i. The shapes read here are not destroyed; MakePoly destroys them after
        /// writing, so the array is meant to be saved only once.
        /// </summary>
        protected bool LoadData(string file, out SHPObjectExt[] shpObject)
        {
            shpObject = null;
            SHPHandle shpTemp = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
            if (shpTemp == null)
            {
                Logger.Error("Błąd otwarcia pliku SHP " + file);
                return false;
            }

            DBFHandle dbfTemp = shpLib.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (dbfTemp == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + file);
                shpLib.SHPClose(shpTemp);
                return false;
            }

            double[] padfMinBound = new double[4];
            double[] padfMaxBound = new double[4];
            int shpType = 0, nRecordCount = 0;
            // Only nRecordCount is used; it sets the array size and the number of records read.
            shpLib.SHPGetInfo(shpTemp, ref nRecordCount, ref shpType, ref padfMinBound, ref padfMaxBound);

            int adresIndex = -1;
            int aRodesIntIndex = -1;

            string szAttrName = "";
            int ntWidth = 0, ntInvalid = 0;

            int nFieldCount = shpLib.DBFGetFieldCount(dbfTemp);
            for (int i = 0; i < nFieldCount; i++)
            {
                shpLib.DBFGetFieldInfo(dbfTemp, i, ref szAttrName, ref ntWidth, ref ntInvalid);

                // Field names match case-insensitively; if a name repeats, the last matching field
                // wins.
                if (szAttrName.ToUpper().CompareTo("ADRES") == 0)
                    adresIndex = i;

                if (szAttrName.ToUpper().CompareTo("ARODES_INT") == 0)
                    aRodesIntIndex = i;
            }

            if ((adresIndex == -1) || (aRodesIntIndex == -1))
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + file);
                shpLib.SHPClose(shpTemp);
                shpLib.DBFClose(dbfTemp);
                return false;
            }


            shpObject = new SHPObjectExt[nRecordCount];

            SHPObject shp;
            string val = "";
            int num = 0;
            for (int i = 0; i < nRecordCount; i++)
            {
                shp = shpLib.SHPReadObject(shpTemp, i);

                val = shpLib.DBFReadStringAttribute(dbfTemp, i, adresIndex);
                num = shpLib.DBFReadIntegerAttribute(dbfTemp, i, aRodesIntIndex);

                shpObject[i] = new SHPObjectExt(shp, val, "", num);

            }

            shpLib.SHPClose(shpTemp);
            shpLib.DBFClose(dbfTemp);

            return true;
        }

        /// <summary>
        /// The input must already be ordered so that equal keys are adjacent, since only
        /// consecutive runs are grouped. The key is Num for WYDZ_POL and Str for every other layer.
        /// Records are written in input order, so the temp layer's record numbers match array
        /// positions. indexes holds 0, then the start of every new run, then len: keys A,A,B,C,C
        /// give [0,2,3,5]. An empty or null array returns false before any file is created.
        /// </summary>
        protected bool FindAndSaveDuplicates(string tempLayer, SHPObjectExt[] shpObject, out int[] indexes, string layer, DataTable t, DataTable t2)
        {
            indexes = null;
            int len = 0;
            if (shpObject == null || (len = shpObject.Length) <= 0)
                return false;

            SHPHandle shpTemp = shpLib.SHPCreate(tempLayer, 5);
            if (shpTemp == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + tempLayer);
                return false;
            }

            DBFHandle dbfTemp = shpLib.DBFCreate(tempLayer);
            if (dbfTemp == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + tempLayer);
                shpLib.SHPClose(shpTemp);
                return false;
            }

            // OST_POL has its own layout: ID_OB, NR_OST, NR_OBR, RYS. All other layers start with
            // ID_OB, ID_ADRES and ADR_LES, then take layer-specific fields, then RYS. WYDZ_POL
            // matches no case, so it gets only the common fields. MakePoly writes by field
            // position, so this order must match its writes.
            if (layer.ToUpper() == "OST_POL")
            {
                shpLib.DBFAddField(dbfTemp, "ID_OB", DBFFieldType.FTInteger, 9, 0);
                shpLib.DBFAddField(dbfTemp, "NR_OST", DBFFieldType.FTInteger, 9, 0);
                shpLib.DBFAddField(dbfTemp, "NR_OBR", DBFFieldType.FTInteger, 9, 0);
                shpLib.DBFAddField(dbfTemp, "RYS", DBFFieldType.FTInteger, 9, 0);
            }
            else
            {
                shpLib.DBFAddField(dbfTemp, "ID_OB", DBFFieldType.FTInteger, 9, 0);
                shpLib.DBFAddField(dbfTemp, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
                shpLib.DBFAddField(dbfTemp, "ADR_LES", DBFFieldType.FTString, 25, 0);

                switch (layer.ToUpper())
                {
                    case "ODDZ_POL":
                        {
                            shpLib.DBFAddField(dbfTemp, "NR_OST", DBFFieldType.FTInteger, 9, 0);
                            shpLib.DBFAddField(dbfTemp, "POW", DBFFieldType.FTDouble, 9, 2);
                            break;
                        }
                    case "LES_POL":
                        {
                            shpLib.DBFAddField(dbfTemp, "NZW_LES", DBFFieldType.FTString, 30, 0);
                            shpLib.DBFAddField(dbfTemp, "POW", DBFFieldType.FTDouble, 9, 2);
                            break;
                        }
                    case "OBRL_POL":
                        {
                            shpLib.DBFAddField(dbfTemp, "NZW_OBR", DBFFieldType.FTString, 30, 0);
                            shpLib.DBFAddField(dbfTemp, "POW", DBFFieldType.FTDouble, 9, 2);
                            break;
                        }
                    case "NADL_POL":
                        {
                            shpLib.DBFAddField(dbfTemp, "NZW_NADL", DBFFieldType.FTString, 30, 0);
                            shpLib.DBFAddField(dbfTemp, "POW", DBFFieldType.FTDouble, 9, 2);
                            break;
                        }
                }
                shpLib.DBFAddField(dbfTemp, "RYS", DBFFieldType.FTInteger, 9, 0);
            }

            string s = "";
            if(layer.ToUpper() == "WYDZ_POL")
            {
                int obrIntNum = shpObject[0].Num;
                s = obrIntNum.ToString();
            }
            else
                s = shpObject[0].Str;

            ArrayList lyst = new ArrayList();
            ArrayList ind = new ArrayList();
            ind.Add(0);
            SHPObjectExt p = shpObject[0];
            lyst.Add(p);

            // counter numbers the output records across all runs. nr_ost_minus supplies decreasing
            // placeholder division numbers across all runs; both are passed by ref so MakePoly
            // keeps advancing them.
            int counter = 0;
            string curVal = "";
            int nr_ost_minus = -1;
            for (int i = 1; i < len; i++)
            {

                p = shpObject[i];
                if (layer.ToUpper() == "WYDZ_POL")
                    curVal = p.Num.ToString();
                else
                    curVal = p.Str;
                // Equality uses culture-aware CompareTo returning 0. A key change flushes the
                // finished run before starting the next one.
                if (curVal.CompareTo(s) == 0)
                {
                    lyst.Add(p);
                }
                else
                {
                    MakePoly(shpTemp, dbfTemp, lyst, ref counter, layer, t, t2, ref nr_ost_minus);
                    ind.Add(i);
                    lyst.Clear();
                    lyst.Add(p);
                    s = curVal;
                }

            }
            // The list always holds at least element 0 or the last run here, so the final run is
            // flushed and indexes always ends with len.
            if (lyst.Count > 0)
            {
                MakePoly(shpTemp, dbfTemp, lyst, ref counter, layer, t, t2, ref nr_ost_minus);
                ind.Add(len);
            }

            indexes = new int[ind.Count];
            ind.CopyTo(indexes);

            ind = null;
            lyst = null;

            shpLib.SHPClose(shpTemp);
            shpLib.DBFClose(dbfTemp);
            return true;
        }

        /// <summary>
        /// All objects in a run share one key, so the table lookups happen once and every record in
        /// the run gets the same attributes. Each shape is appended to h and then destroyed, and
        /// its DBF row number is counter, which matches the shape index only because the target
        /// file starts empty.
        /// </summary>
        protected void MakePoly(SHPHandle h, DBFHandle hDBF, ArrayList lyst, ref int counter, string layer, DataTable t, DataTable t2, ref int nr_ost_minus)
        {

            int len = 0;
            if (lyst == null || (len = lyst.Count) <= 0)
                return;

            SHPObjectExt[] objects = new SHPObjectExt[len];
            lyst.CopyTo(objects);

            int num = objects[0].Num;
            string s = objects[0].Str;

            double area = 0;
            string rodzaj = "";
            int nr_ost = -1;
            DataRow[] rows = null;

            if (layer.ToUpper() != "WYDZ_POL" && layer.ToUpper() != "OST_POL")
            {
                // For every layer except ODDZ_POL the first three characters of the key are
                // dropped before matching ADRES, so those keys must be at least three characters
                // long. Quotes are doubled for the DataTable filter syntax. The area comes from
                // column 1 of the first match and is parsed with the current culture's number
                // format.
                rows = t.Select(string.Format("ADRES = '{0}'", (layer.ToUpper() != "ODDZ_POL" ? s.Substring(3) : s).Replace("'", "''")));

                if (rows != null && rows.Length > 0 && !rows[0].IsNull(1))
                    area = Double.Parse(rows[0].ItemArray[1].ToString(), System.Globalization.NumberStyles.Number);
            }

            if (layer.ToUpper() != "WYDZ_POL" && layer.ToUpper() != "ODDZ_POL" && layer.ToUpper() != "OST_POL")
            {
                // For LES_POL, OBRL_POL and NADL_POL, the name is looked up in t2 by
                // ARODES_INT_NUM, and column 1 of the first match is re-encoded by
                // IsoLatin2ToWindows1250.
                rows = t2.Select(string.Format("ARODES_INT_NUM = {0}", num));

                if (rows != null && rows.Length > 0 && !rows[0].IsNull(1))
                    rodzaj = IsoLatin2ToWindows1250(rows[0].ItemArray[1].ToString());
            }

            if (layer.ToUpper() == "ODDZ_POL")
            {
                // For ODDZ_POL, the division number is column 2 of the t2 row whose ADRES equals
                // the whole key; it stays -1 when there is no match or the value is null.
                rows = t2.Select(string.Format("ADRES = '{0}'", s.Replace("'", "''")));

                if (rows != null && rows.Length > 0 && !rows[0].IsNull(2))
                    nr_ost = Int32.Parse(rows[0].ItemArray[2].ToString(), System.Globalization.NumberStyles.Number);
            }

            rows = null;
            for (int i = 0; i < len; i++)
            {
                SHPObject shape = objects[i].SHP;

                shpLib.SHPWriteObject(h, -1, shape);
                shpLib.SHPDestroyObject(shape);
                shpLib.DBFWriteIntegerAttribute(hDBF, counter, 0, counter);

                switch (layer.ToUpper())
                {
                    case "OST_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            // NR_OBR is the second "@"-separated piece of the key: "12@34" gives
                            // 34. A key without a second piece gives an empty string, and
                            // Int32.Parse throws.
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 2, Int32.Parse(GetStringDataAt(s, 2, "@"), System.Globalization.NumberStyles.Integer));
                            break;
                        }
                    case "WYDZ_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 2, s);
                            break;
                        }
                    case "ODDZ_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 2, s);
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 3,
                                    nr_ost != -1 ? nr_ost : nr_ost_minus--);
                            shpLib.DBFWriteDoubleAttribute(hDBF, counter, 4, area);
                            break;
                        }
                    case "LES_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 2, s);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 3, rodzaj);
                            shpLib.DBFWriteDoubleAttribute(hDBF, counter, 4, area);
                            break;
                        }
                    case "OBRL_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 2, s);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 3, rodzaj);
                            shpLib.DBFWriteDoubleAttribute(hDBF, counter, 4, area);
                            break;
                        }
                    case "NADL_POL":
                        {
                            shpLib.DBFWriteIntegerAttribute(hDBF, counter, 1, num);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 2, s);
                            shpLib.DBFWriteStringAttribute(hDBF, counter, 3, rodzaj);
                            shpLib.DBFWriteDoubleAttribute(hDBF, counter, 4, area);
                            break;
                        }
                }
                counter++;
            }
        }

        /// <summary>
        /// Builds one polygon with outerShape as part 0 and the inner shapes chosen by indexes as
        /// the following parts, all vertices stored back to back. iPartVertexCount holds the last
        /// filled position, so each hole starts one past it. An outer ring of 5 vertices with holes
        /// of 4 and 6 gives partStart [0,5,9] and 15 vertices. innerShapes is read but not changed.
        /// </summary>
        protected SHPObject PrepareComplexSHP(SHPObject outerShape, ref List<SHPObject> innerShapes, List<int> indexes)
        {
            int[] partStart = new int[1 + indexes.Count];
            int[] partType = new int[1 + indexes.Count];

            int iPartVertexCount = 0;

            int nVertexCount = outerShape.nVertices;
            int i;
            for (i = 0; i < indexes.Count; i++)
                nVertexCount += innerShapes[indexes[i]].nVertices;

            double[] padfX = new double[nVertexCount];
            double[] padfY = new double[nVertexCount];

            partType[0] = 5;
            partStart[0] = 0;
            Array.Copy(outerShape.padfX, padfX, outerShape.nVertices);
            Array.Copy(outerShape.padfY, padfY, outerShape.nVertices);
            iPartVertexCount = outerShape.nVertices - 1;

            for (int j = 0; j < indexes.Count; j++)
            {
                partType[j + 1] = 5;
                partStart[j + 1] = iPartVertexCount + 1;
                Array.Copy(innerShapes[indexes[j]].padfX, 0, padfX, iPartVertexCount + 1, innerShapes[indexes[j]].nVertices);
                Array.Copy(innerShapes[indexes[j]].padfY, 0, padfY, iPartVertexCount + 1, innerShapes[indexes[j]].nVertices);
                iPartVertexCount += innerShapes[indexes[j]].nVertices;
            }

            return shpLib.SHPCreateObject(5, -1, 1 + indexes.Count, partStart, partType, nVertexCount, padfX, padfY, null, null);
        }

        /// <summary>
        /// Merges all parts of all shapes into one object. Within each shape the parts are taken
        /// from last to first, and each part runs from its start to the start of the next part, or
        /// to the vertex count for the last part. A shape with parts at 0 and 4 and 10 vertices
        /// contributes vertices 4..9 first, then 0..3. The input shapes are not destroyed.
        /// </summary>
        protected SHPObject AddShapes(List<SHPObject> shapes)
        {
            GISShapeLib shpLib = new GISShapeLib();
            int totalParts = 0;
            int totalVert = 0;
            int i;
            for (i = 0; i < shapes.Count; i++)
            {
                totalParts += (shapes[i].nParts);
                totalVert += (shapes[i].nVertices);
            }

            int[] indexPart = new int[totalParts];
            int[] partType = new int[totalParts];
            double[] tmpVX = new double[totalVert];
            double[] tmpVY = new double[totalVert];

            int lastIndex = 0;
            int tIndex = 0;

            for (i = 0; i < shapes.Count; i++)
            {
                int thisVert = shapes[i].nVertices;

                for (int j = shapes[i].nParts - 1; j >= 0; j--)
                {
                    int size = thisVert - shapes[i].panPartStart[j];
                    Array.Copy(shapes[i].padfX, shapes[i].panPartStart[j], tmpVX, lastIndex, size);
                    Array.Copy(shapes[i].padfY, shapes[i].panPartStart[j], tmpVY, lastIndex, size);
                    indexPart[tIndex] = (tIndex == 0 ? 0 : lastIndex);
                    partType[tIndex] = 5;
                    thisVert = shapes[i].panPartStart[j];
                    lastIndex += (size);
                    tIndex++;
                }

            }

            return shpLib.SHPCreateObject(5, -1, totalParts, indexPart, partType, totalVert, tmpVX, tmpVY, null, null);
        }

        /// <summary>
        /// Copies a layer to destName so that single-part shapes pass through unchanged. A
        /// multipart shape becomes one output polygon per outer ring, each carrying the holes found
        /// inside it. Every output record gets a copy of the source record's attribute tuple, so
        /// one input record can produce several output records. Every return path closes the
        /// handles it opened.
        /// </summary>
        protected bool DivideMultiparts(string fileName, string destName, ProgressChangeEventArgs progress, ProgressChangeEventHandler progChangeHandler)
        {
            SHPHandle hShp = shpLib.SHPOpen(fileName, FileMode.Open, FileAccess.Read);

            if (hShp == null)
            {
                Logger.Error("Błąd otwarcia pliku SHP " + fileName);
                return false;
            }


            DBFHandle hDBF = shpLib.DBFOpen(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            if (hDBF == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + fileName);
                shpLib.SHPClose(hShp);
                return false;
            }

            double[] padfMinBound = new double[4];
            double[] padfMaxBound = new double[4];
            int shpType = 0, nEntities = 0;
            shpLib.SHPGetInfo(hShp, ref nEntities, ref shpType, ref padfMinBound, ref padfMaxBound);

            SHPHandle hSHP = shpLib.SHPCreate(destName, shpType);
            if (hSHP == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + destName);
                shpLib.SHPClose(hShp);
                shpLib.DBFClose(hDBF);
                return false;
            }

            // The destination DBF gets the source's field layout with no records, so source tuples
            // can be written into it unchanged.
            DBFHandle hDBF2 = shpLib.DBFCloneEmpty(hDBF, destName);
            if (hDBF2 == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + destName);
                shpLib.SHPClose(hShp);
                shpLib.DBFClose(hDBF);
                shpLib.SHPClose(hSHP);
                return false;
            }

            SHPObject shape;
            int ii = 0;
            for (int i = 0; i < nEntities; i++)
            {
                shape = shpLib.SHPReadObject(hShp, i);
                int nVert = shape.nVertices;

                if (shape.nParts == 1)
                {
                    shpLib.SHPWriteObject(hSHP, -1, shape);
                    shpLib.DBFWriteTuple(hDBF2, ii++, shpLib.DBFReadTuple(hDBF, shape.nShapeId));
                }
                else
                {
                    List<SHPObject> outer = new List<SHPObject>();
                    List<SHPObject> inner = new List<SHPObject>();

                    // Parts are walked from last to first; each part ends where the previously
                    // visited part began, which nVert tracks.
                    for (int j = shape.nParts - 1; j >= 0; j--)
                    {
                        int num = nVert - shape.panPartStart[j];

                        double[] partX = new double[num];
                        double[] partY = new double[num];
                        Array.Copy(shape.padfX, shape.panPartStart[j], partX, 0, num);
                        Array.Copy(shape.padfY, shape.panPartStart[j], partY, 0, num);

                        // The sign of the ring area from RingArea_2d decides the role: positive
                        // rings become outer rings, all others holes.
                        if (Geom.RingArea_2d(num, partX, partY) > 0)
                            outer.Add(shpLib.SHPCreateSimpleObject(5, num, partX, partY, null));
                        else
                            inner.Add(shpLib.SHPCreateSimpleObject(5, num, partX, partY, null));

                        nVert = shape.panPartStart[j];
                    }

                    for (int j = 0; j < outer.Count; j++)
                    {
                        List<int> inds = new List<int>();
                        for (int k = 0; k < inner.Count; k++)
                            if (inner[k] != null && Geom.PointInPoly(new PointX(inner[k].padfX[0], inner[k].padfY[0]), outer[j].padfX, outer[j].padfY, new BBox(outer[j].dfXMin, outer[j].dfYMin, outer[j].dfXMax, outer[j].dfYMax), outer[j].nVertices, (Hashtable)null) == 0)
                                inds.Add(k);

                        SHPObject newShp = this.PrepareComplexSHP(outer[j], ref inner, inds);
                        // Clearing the used holes keeps any hole from being attached to two outer
                        // rings; holes never matched are left out of the output.
                        for (int k = 0; k < inds.Count; k++)
                            inner[inds[k]] = null;

                        shpLib.SHPWriteObject(hSHP, -1, newShp);
                        shpLib.SHPDestroyObject(newShp);
                        shpLib.DBFWriteTuple(hDBF2, ii++, shpLib.DBFReadTuple(hDBF, shape.nShapeId));
                    }
                }
                // Progress is computed before i advances, so it stays below 100 inside the loop.
                // With 0 entities the loop does not run and no division happens. The final report
                // below always sends 100.
                progress.ProgressValue = (i * 100) / nEntities;

                if (progChangeHandler != null && progress.ProgressValue <= 100)
                    progChangeHandler(this, progress);
            }

            progress.ProgressValue = 100;
            if (progChangeHandler != null)
                progChangeHandler(this, progress);

            shpLib.SHPClose(hSHP);
            shpLib.DBFClose(hDBF2);

            shpLib.DBFClose(hDBF);
            shpLib.SHPClose(hShp);

            return true;
        }



        #endregion

    }
}
