/*
 * Builds a polygon layer from a source shapefile in three stages, passing the data through two
 * temp files. MakeLayer loads and sorts the shapes, lets FindAndSaveDuplicates write temp1 along
 * with aggregation indexes, and aggregates into temp2. It then splits multiparts from temp2 back
 * into temp1 and merges nearby same-key polygons from temp1 into layerName. LoadData keys each
 * shape as "NR_OST@idhist", and JoinClosestPolygons groups by "NR_OST@NR_OBR". Progress goes out
 * through LayerCreateProgressChange using one shared ProgressChangeEventArgs. A static string
 * field carries the search key into the FindAll predicate, so every instance shares it.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

using TalvaVo.Events;
using TalvaVo.DBManager;
using TalvaVo.ShpLib;
using TalvaVo.Logging;

namespace TalvaVo.LayerGenerator
{
	/// <summary>
	/// Warstwa poligonowa budowana z pliku źródłowego SHP.
	/// </summary>
	public class PolygonLayerOther2 : PolygonLayer
	{
		/// <summary>
		/// Raised each time with the same progress object, whose ProgressInfo and ProgressValue are
		/// changed in place between raises.
		/// </summary>
		public override event ProgressChangeEventHandler LayerCreateProgressChange;
		/// <summary>
		/// Handed to Aggregate so its integer progress reaches LayerCreateProgressChange. It is
		/// subscribed in the constructor and unsubscribed in MakeLayer's finally block.
		/// </summary>
		private event DerLayer.ProgressCallbackDelegate callback;
		private ProgressChangeEventArgs progress;

		public PolygonLayerOther2()
		{										
			progress = new ProgressChangeEventArgs(100);

			// Without this subscription, Aggregate's progress values would never be forwarded to
			// listeners.
			this.callback += new DerLayer.ProgressCallbackDelegate(this.ProgressCallbackHandler);
		}
		
		/// <summary>
		/// Copies the value into the shared progress object and re-raises it, keeping the stage
		/// label already set in ProgressInfo.
		/// </summary>
		private void ProgressCallbackHandler(int val)
		{
			progress.ProgressValue = val;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);
		}		

		/// <summary>
		/// Metoda tworzy warstwę
		/// <list type="bullet">
		/// <item>agreguje poligony o jednakowej wartości &lt;nr_ost&gt; i &lt;idhist&gt;</item>
		/// <item>wszystkie multiparty są dzielone na poligony proste</item>
		/// <item>bliskie poligony o jednakowych wartościach &lt;nr_ost&gt; i &lt;nr_obr&gt; są łączone w jeden obszar (multipart)</item>
		/// </list>
		/// </summary>
		public override bool MakeLayer()
		{						
			progress.ProgressInfo = progressInfo + " - etap 1/3";

			// Both paths are fixed names in the temp directory. temp1 is written twice: first by
			// the duplicate scan, and after its deletion by DivideMultiparts.
			string tmpFile1 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp1.shp");
			string tmpFile2 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp2.shp");

			progress.ProgressValue = 10;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);

			#region Ładowanie danych
			SHPObjectExt[] shpObject;
			// A load failure or an empty result throws LayerGeneratorException instead of
			// returning false.
			if (!this.LoadData(baseLayerName, out shpObject))
			{
				Logger.Error("Błąd ładowania danych z pliku źródłowego");
				throw new LayerGeneratorException("Błąd ładowania danych z pliku źródłowego");
			}
			if (shpObject == null || shpObject.Length == 0)
			{
				Logger.Error("Brak danych z pliku źródłowego");
				throw new LayerGeneratorException("Brak danych z pliku źródłowego");
			}
			#endregion

			// CmpByStr is static, so it stays set after this sort. JoinClosestPolygons sets it
			// again before its own sort.
			SHPObjectExt.CmpByStr = true;
			Array.Sort(shpObject);
						
			#region Poszukiwanie duplikatów i skanowanie indeksów agregacji
			string layerNameUpper = System.IO.Path.GetFileNameWithoutExtension(layerName).ToUpper();
			int[] indexes = null;
			
			progress.ProgressValue = 20;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);

			// On failure the partly written temp1 is deleted before throwing.
			if (!this.FindAndSaveDuplicates(tmpFile1, shpObject, out indexes, layerNameUpper, null, null))
			{
				this.DeleteLayer(tmpFile1);
				Logger.Error("Błąd poszukiwania duplikatów warstwy przejściowej");
				throw new LayerGeneratorException("Błąd poszukiwania duplikatów warstwy przejściowej");
			}
			
			if (indexes == null)
			{
				Logger.Error("Brak indeksów agregacji");
				throw new LayerGeneratorException("Brak indeksów agregacji");
			}
			#endregion
			
			// Dropping the only reference and forcing collection lets the source array be
			// reclaimed before Aggregate runs.
			shpObject = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();

			int result = 0;

			#region Agregacja
			try
			{
				// A DllNotFoundException is reported separately from any other exception, and both
				// are wrapped in LayerGeneratorException.
				result = Aggregate(tmpFile1, tmpFile2, indexes, indexes.Length, 20, callback);
			}
			catch (DllNotFoundException dllEx)
			{
				Logger.Error("Brak biblioteki PolygonClipper", dllEx);
				throw new LayerGeneratorException("Brak biblioteki PolygonClipper", dllEx);
			}
			catch (Exception ex)
			{
				Logger.Error("Błąd biblioteki PolygonClipper", ex);
				throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", ex);
			}
			finally
			{			
			    // Runs whether Aggregate succeeded or threw, so temp1 never survives this stage.
			    // Removing the handler afterwards stops further progress forwarding from the
			    // callback.
			    this.DeleteLayer(tmpFile1);

                indexes = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

                callback -= new DerLayer.ProgressCallbackDelegate(this.ProgressCallbackHandler);
			}
			#endregion

			progress.ProgressInfo = progressInfo + " - etap 2/3";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);

			// Reads temp2 and writes temp1, reporting through the same progress object and event.
			if (this.DivideMultiparts(tmpFile2, tmpFile1, progress, LayerCreateProgressChange))
			{
				result = 1;
			}
			else
			{
				// Unlike the earlier stages, a failure here returns false rather than throwing,
				// after removing both temp files.
				result = 0;
				Logger.Error("Błąd dzielenia multipartów");
				this.DeleteLayer(tmpFile2);
				this.DeleteLayer(tmpFile1);
				return false;
			}

			// temp2 has been fully consumed by the split into temp1.
			this.DeleteLayer(tmpFile2);

			progress.ProgressInfo = progressInfo + " - etap 3/3";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);

			// Stage 2 has succeeded here, so the stage 3 outcome decides the return value; a
			// stage 2 failure has already returned false.
			if (JoinClosestPolygons(tmpFile1, layerName))
			{
				result = 1;
			}
			else
			{
				result = 0;
				Logger.Error("Błąd łączenia multipartów");
			}

			// temp1 is deleted whatever stage 3 returned.
			this.DeleteLayer(tmpFile1);

			return result > 0;
		}

		#region Reader/Writer
		/// <summary>
		/// Wczytanie danych z plików warstwy bazowej
		/// </summary>
		/// <param name="file">nazwa pliku źródłowego bez rozszerzenia (shp)</param>
		/// <param name="shpObject">poligony</param>
		/// <returns>czy powiodło się</returns>		
		private bool LoadData(string file, out SHPObjectExt[] shpObject)
		{
			// Every false return leaves shpObject null.
			shpObject = null;

			SHPHandle shpHdl = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
			if (shpHdl == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + file);
                return false;
			}
			// The DBF is opened from the same base name, so DBF record i belongs to shape i.
			DBFHandle dbfHdl = shpLib.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (dbfHdl == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + file);
				shpLib.SHPClose(shpHdl);
                return false;
			}
						
			#region Получение информации о загружаемом файле
			int shpTypeFl = 0, nShapeCount = 0;
			double[] padfMinBound = new double[4];
			double[] padfMaxBound = new double[4];			

			// Only nShapeCount is used later; the type and bounds are ignored.
			shpLib.SHPGetInfo(shpHdl, ref nShapeCount, ref shpTypeFl, ref padfMinBound, ref padfMaxBound);
			#endregion

			#region Проверка на наличие ожидаемых полей в загружаемом файле
			// iNR_obr stores the index of the NR_OST column. Matching is case-insensitive, and if
			// a name appears twice the last column found wins.
			int iAdr_les = -1, iNR_obr = -1;
			string name = "";
			int ndfWidth = 0, ndfDecimals = 0;

			DBFFieldType dftype;
			int fieldCount = shpLib.DBFGetFieldCount(dbfHdl);
			for (int i = 0; i < fieldCount; i++)
			{
				dftype = shpLib.DBFGetFieldInfo(dbfHdl, i, ref name, ref ndfWidth, ref ndfDecimals);
				if (name.ToUpper().CompareTo("ADR_LES") == 0)
					iAdr_les = i;
				else if (name.ToUpper().CompareTo("NR_OST") == 0)
					iNR_obr = i;
			}
			
			// Both columns are required; otherwise both handles are closed and false is returned.
			if (iAdr_les == -1 || iNR_obr == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku SHP " + file);
                shpLib.SHPClose(shpHdl);
                shpLib.DBFClose(dbfHdl);
				return false;
			}
			#endregion

			#region Чтение загружаемого файла
			shpObject = new SHPObjectExt[nShapeCount];

			SHPObject shpObj;
			string adr_les = "";
            int nr_ost = -1;
			int idhist = -1;
			for (int i = 0; i < nShapeCount; i++)
			{
				shpObj = shpLib.SHPReadObject(shpHdl, i);

				adr_les = shpLib.DBFReadStringAttribute(dbfHdl, i, iAdr_les);
                nr_ost = shpLib.DBFReadIntegerAttribute(dbfHdl, i, iNR_obr);
				// int.Parse throws when the segment is not an integer, and that exception is not
				// caught here. For example, NR_OST 12 and idhist 345 give the key "12@345".
				idhist = int.Parse(DerLayer.GetStringDataAt(adr_les, 3, "-"), NumberStyles.Integer);
                shpObject[i] = new SHPObjectExt(shpObj, nr_ost.ToString() + "@" + idhist.ToString(), "", nr_ost);
			}
			#endregion

			shpLib.SHPClose(shpHdl);			
			shpLib.DBFClose(dbfHdl);

			return true;
		}
		
		/// <summary>
		/// Uses its own GISShapeLib instance. The output copies every source field and adds
		/// NR_OST_ADD, which numbers the parts written for each NR_OST@NR_OBR key.
		/// </summary>
		private bool JoinClosestPolygons(string fileName, string destName)
		{
            GISShapeLib shp = new GISShapeLib();
            SHPHandle hdl = shp.SHPOpen(fileName, FileMode.Open, FileAccess.Read);
			if (hdl == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + fileName);
                return false;
			}
			DBFHandle dbfHdl = shp.DBFOpen(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (dbfHdl == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + fileName);
				shp.SHPClose(hdl);
                return false;
			}
						
			#region Получение информации о загружаемом файле
			int shpTypeFl = 0, nShapeCount = 0;
			double[] padfMinBound = new double[4];
			double[] padfMaxBound = new double[4];

            shp.SHPGetInfo(hdl, ref nShapeCount, ref shpTypeFl, ref padfMinBound, ref padfMaxBound);
			#endregion

			int iNR_ost = -1, iNR_Obr = -1;

			#region Проверка на наличие ожидаемых полей в загружаемом файле
			string name = "";
			int ndfWidth = 0, ndfDecimals = 0;

			int fieldCount = shp.DBFGetFieldCount(dbfHdl);
			for (int i = 0; i < fieldCount; i++)
			{
				shp.DBFGetFieldInfo(dbfHdl, i, ref name, ref ndfWidth, ref ndfDecimals);
				if (name.ToUpper().CompareTo("NR_OST") == 0)
					iNR_ost = i;
				else if (name.ToUpper().CompareTo("NR_OBR") == 0)
					iNR_Obr = i;
			}
			if (iNR_ost == -1 || iNR_Obr == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + fileName);
                shp.SHPClose(hdl);
                shp.DBFClose(dbfHdl);
				return false;
			}
			#endregion

            // The destination keeps the source geometry type.
            SHPHandle destShape = shp.SHPCreate(destName, shpTypeFl);
			if (destShape == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + destName);
                shp.SHPClose(hdl);
                shp.DBFClose(dbfHdl);
				return false;
			}
            DBFHandle destDBF = shp.DBFCreate(destName);
			if (destDBF == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + destName);
                shp.SHPClose(hdl);
                shp.DBFClose(dbfHdl);
				shp.SHPClose(destShape);
				return false;
			}			
			#region Создание целевых DBF-данных для нового файла
			// Fields are copied in order, so source column i equals destination column i. The
			// added NR_OST_ADD therefore gets index fieldCount, which the later
			// DBFWriteIntegerAttribute calls use.
			for (int i = 0; i < fieldCount; i++)
			{
                DBFFieldType dftype = shp.DBFGetFieldInfo(dbfHdl, i, ref name, ref ndfWidth, ref ndfDecimals);
                shp.DBFAddField(destDBF, name, dftype, ndfWidth, ndfDecimals);
			}
            shp.DBFAddField(destDBF, "NR_OST_ADD", DBFFieldType.FTInteger, 10, 0);
			#endregion

            #region Чтение загружаемого файла
            SHPObject shpObj;
			SHPObjectExt[] shpObject = new SHPObjectExt[nShapeCount];
            // Holds each distinct key once. Hashtable enumeration order is not defined, so output
            // records follow hash order rather than the sorted order.
            Hashtable t = new Hashtable();
			
			int nr_ost = -1, nr_Obr = -1;			
			for (int i = 0; i < nShapeCount; i++)
			{
                shpObj = shp.SHPReadObject(hdl, i);

                nr_ost = shp.DBFReadIntegerAttribute(dbfHdl, i, iNR_ost);
                nr_Obr = shp.DBFReadIntegerAttribute(dbfHdl, i, iNR_Obr);
				shpObject[i] = new SHPObjectExt(shpObj, nr_ost.ToString() + "@" + nr_Obr.ToString(), "", nr_ost);
				if (!t.ContainsKey(nr_ost.ToString() + "@" + nr_Obr.ToString()))
					t.Add(nr_ost.ToString() + "@" + nr_Obr.ToString(), nr_ost.ToString() + "@" + nr_Obr.ToString());
			}
            #endregion

            SHPObjectExt.CmpByStr = true;
            Array.Sort(shpObject);
            int shapePosition = 0;
			int pos = 0;

			foreach (DictionaryEntry item in t)
			{
				pos++;

				// The key travels to the predicate through the static field. Each FindAll scans
				// the whole array, so the work grows with keys times shapes.
				predicateStringFinderComparer = (string)item.Key;
                SHPObjectExt[] result = Array.FindAll(shpObject, PredicateStringFinder);
				if (result != null && result.Length > 0)
				{
					// A lone shape is written unchanged, with attributes copied from its source
					// record and NR_OST_ADD set to 1.
					if (result.Length == 1)
					{
						shp.SHPWriteObject(destShape, -1, result[0].SHP);

                        RewriteDBFRecord(dbfHdl, destDBF, result[0].SHP.nShapeId, shapePosition);
                        shp.DBFWriteIntegerAttribute(destDBF, shapePosition, fieldCount, 1);
                        shapePosition++;
					}
					else if (result.Length > 1)
					{
						#region Проверка расстояний между участком-двойником и участками-двойниками
						// Uses >= so that, on equal areas, the later shape wins; areas 5, 9, 9
						// give j = 2. Starting maxArea at MinValue makes sure some j is chosen.
						double maxArea = double.MinValue, area = double.MaxValue;
						int j = -1;
						for (int i = 0; i < result.Length; i++)
						{
							area = Geom.GetSHPArea(result[i].SHP);
							if (area >= maxArea)
							{
								maxArea = area;
								j = i;
							}
						}
						
						List<SHPObject> newPoly = new List<SHPObject>();
						List<SHPObject> oldPoly = new List<SHPObject>();

						newPoly.Add(result[j].SHP);
						for (int i = 0; i < result.Length; i++)
						{
							if (i != j)
							{
								// Both argument orders are computed and the smaller distance is
								// compared. A shape at 25 or less joins the largest shape; any
								// farther shape is written separately.
								double dist1 = Geom.GetDist(result[j].SHP, result[i].SHP);
								double dist2 = Geom.GetDist(result[i].SHP, result[j].SHP);
                                if (Math.Min(dist1, dist2) <= 25)
									newPoly.Add(result[i].SHP);
								else
									oldPoly.Add(result[i].SHP);
							}
						}

						// Numbers parts within one key: the merged shape gets 1, and each far
						// shape gets 2, 3 and so on in order.
						int idPartTmp = 1;
						
						// newPoly always holds the largest shape, so this branch always runs. The
						// merged result takes its attributes from the largest shape's record.
						if (newPoly.Count >= 1)
						{
							// Записываем в файл идентификатор и часть составляющую данный идентификатор
                            shp.SHPWriteObject(destShape, -1, AddShapes(newPoly));                            
                            RewriteDBFRecord(dbfHdl, destDBF, result[j].SHP.nShapeId, shapePosition);
                            shp.DBFWriteIntegerAttribute(destDBF, shapePosition, fieldCount, idPartTmp++);
                            shapePosition++;
						}

						foreach (SHPObject sh in oldPoly)
						{
                            shp.SHPWriteObject(destShape, -1, sh);
                            RewriteDBFRecord(dbfHdl, destDBF, sh.nShapeId, shapePosition);
                            shp.DBFWriteIntegerAttribute(destDBF, shapePosition, fieldCount, idPartTmp++);
                            shapePosition++;
						}						
						#endregion
					}

					// Integer division by the number of keys; 3 of 8 keys gives 37.
					progress.ProgressValue = pos * 100 / t.Count;
					if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
						LayerCreateProgressChange(this, progress);
				}
			}

			// Ensures listeners see completion even when the last step rounded below 100.
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
				LayerCreateProgressChange(this, progress);

			// All four handles are closed only on this path, after every key has been written.
			shp.SHPClose(destShape);
			shp.DBFClose(destDBF);						
			shp.DBFClose(dbfHdl);
			shp.SHPClose(hdl);
			return true;
		}

		/// <summary>
		/// Static, so all instances share it. It must be set just before each FindAll call that
		/// uses PredicateStringFinder.
		/// </summary>
		private static string predicateStringFinderComparer = "";
		/// <summary>
		/// Ordinal string equality against the current key.
		/// </summary>
		private static bool PredicateStringFinder(SHPObjectExt obj)
		{
			return obj.Str == predicateStringFinderComparer;
		}
		#endregion
	}
}
