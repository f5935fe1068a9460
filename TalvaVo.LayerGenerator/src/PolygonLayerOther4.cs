/*
 * Cuts the polygons of a block layer into numbered strips and writes the strips to a destination
 * shapefile. Each cut is a segment perpendicular to a reference line, moved across the block one
 * unit at a time until a target area or an average width is reached. MakeLayer runs
 * CutBlocksByOstLines over the whole layer, while RecutSingleBlock recuts one block the caller
 * supplies. Both write a temporary shapefile and hand it to CutBlocksFinal, which clips it against
 * a second polygon layer in native code, attaches small pieces to touching larger ones, aggregates
 * runs of records and sets IS_HAL and IS_AC from touching flagged polygons.
 * ReevaluatePasZrebAreasByLines can then reduce POW by line buffers, and AreaRecalculate moves POW
 * within each ID_ADRES group toward the group's POW1. All stages report through one shared
 * progress object with "etap n/8" labels, and the predicate helpers read static comparer fields
 * that callers set just before each search.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using TalvaVo.Events;
using TalvaVo.Logging;
using TalvaVo.ShpLib;

namespace TalvaVo.LayerGenerator
{
	/// <summary>
	/// Uses inherited members (shpLib, progressInfo, baseLayerName, layerName, CopyLayer,
	/// DeleteLayer, RewriteDBFRecord) together with the file paths set through the write-only
	/// properties below. Every stage opens shapefiles by path through shpLib, reads fields by name,
	/// and writes output fields by column position.
	/// </summary>
	public class PolygonLayerOther4 : PolygonLayer
	{
		/// <summary>
		/// Native split routine bound by its exact entry-point name. The SplitPoly calls in this
		/// class pass the long argument list and so resolve to the private managed overload further
		/// down, not to this eight-parameter declaration, because C# overload resolution matches on
		/// the arguments given.
		/// </summary>
		[DllImport("SplitPoly.dll", EntryPoint="SplitPoly", ExactSpelling=true)]
		protected static extern bool SplitPoly(double[] xPL, double[] yPL, int vPL, int[] pPL, int ppPL, double[] xL, double[] yL, int vL);
		/// <summary>
		/// The GetLEFT and GetRIGHT array getters fill an array the caller allocates. A managed
		/// int[] or double[] reaches native code as a pointer with no length, so the array must
		/// already be large enough for everything the library writes into it.
		/// </summary>
		[DllImport("SplitPoly.dll", EntryPoint="GetLEFTParts")]
		public static extern void GetLEFTParts(int[] val);
		[DllImport("SplitPoly.dll", EntryPoint="GetLEFTPartsCount")]
		public static extern int GetLEFTPartsCount();
		[DllImport("SplitPoly.dll", EntryPoint="GetLEFTVerticesCount")]
		public static extern int GetLEFTVerticesCount();
		[DllImport("SplitPoly.dll", EntryPoint="GetLEFTVerticesX")]
		public static extern void GetLEFTVerticesX(double[] val);
		[DllImport("SplitPoly.dll", EntryPoint="GetLEFTVerticesY")]
		public static extern void GetLEFTVerticesY(double[] val);
		[DllImport("SplitPoly.dll", EntryPoint="GetRIGHTParts")]
		public static extern void GetRIGHTParts(int[] val);
		[DllImport("SplitPoly.dll", EntryPoint="GetRIGHTPartsCount")]
		public static extern int GetRIGHTPartsCount();
		[DllImport("SplitPoly.dll", EntryPoint="GetRIGHTVerticesCount")]
		public static extern int GetRIGHTVerticesCount();
		[DllImport("SplitPoly.dll", EntryPoint="GetRIGHTVerticesX")]
		public static extern void GetRIGHTVerticesX(double[] val);
		[DllImport("SplitPoly.dll", EntryPoint="GetRIGHTVerticesY")]
		public static extern void GetRIGHTVerticesY(double[] val);
		/// <summary>
		/// Native clip of the first two shapefile paths into the third. It also takes a start and
		/// stop percent, a frequency and a progress delegate that native code calls back during the
		/// run. CutBlocksFinal passes 0, 100 and 5 with the callback event field as the delegate.
		/// </summary>
		[DllImport("PolygonClipper.dll", EntryPoint="ClipLayers", ExactSpelling=true)]
		protected static extern int ClipLayers(string src1, string src2, string dest, int startPercent, int stopPercent, int freq, DerLayer.ProgressCallbackDelegate pc);
		/// <summary>
		/// One args object is reused for every report. Each stage sets ProgressInfo to progressInfo
		/// plus its stage label and resets ProgressValue, while ProgressCallbackHandler changes
		/// only the value. Native progress therefore appears under the label of the stage that
		/// started the native call.
		/// </summary>
		private ProgressChangeEventArgs progress;
		/// <summary>
		/// Input and output paths for MakeLayer. Each is set only through a write-only property and
		/// stays an empty string until then, so every one of them must be assigned before MakeLayer
		/// runs.
		/// </summary>
		private string ostLinLayerName = "";
		private string wydzPolLayerName = "";
		private string baseLayerName_R = "";
		private string ostPolLayerName = "";
		private string linesLayerName = "";
		private string wydzBlSubLayerName = "";
		/// <summary>
		/// When true, stage 1 subtracts line buffers from each block to build the sub layer, and
		/// stage 7 recomputes POW with the same buffers removed. When false, the block layer is
		/// copied unchanged as the sub layer and stage 7 is skipped.
		/// </summary>
		private bool cutWydzBlWithLines = false;
		/// <summary>
		/// Threshold for merging pieces in CutBlocksFinal. It is compared with the raw polygon area
		/// from Geom.GetSHPArea, before the division by 10000 that produces POW, so the default of
		/// 1000 equals 0.1 on the POW scale.
		/// </summary>
		private double smallPolyArea = 1000;
		/// <summary>
		/// Raised at the start and end of each stage, per record inside the record loops, and for
		/// each native progress callback, always with this object and the shared progress instance
		/// as arguments.
		/// </summary>
		public override event ProgressChangeEventHandler LayerCreateProgressChange;
		/// <summary>
		/// Write-only configuration. The value is only stored here and is read later by
		/// CutBlocksByOstLines and the stages it calls.
		/// </summary>
		public bool CutWydzBlWithLines
		{
			set
			{
				cutWydzBlWithLines = value;
			}
		}
		/// <summary>
		/// Sets the merge threshold described at smallPolyArea. No range check is made; with zero,
		/// only pieces whose area parses to zero or less would count as small.
		/// </summary>
		public double SmallPolyArea
		{
			set
			{
				smallPolyArea = value;
			}
		}
		/// <summary>
		/// Line layer whose SZER values give the buffer distances. MakeWydzBlSubLines uses it in
		/// stage 1 and ReevaluatePasZrebAreasByLines in stage 7, and only when CutWydzBlWithLines
		/// is set.
		/// </summary>
		public string LinesLayerName
		{
			set
			{
				linesLayerName = value;
			}
		}
		/// <summary>
		/// Path written in stage 1. CutBlocksByOstLines creates or overwrites it with the buffered
		/// or copied block layer, then reads it back record by record in step with the block layer.
		/// </summary>
		public string WydzBlSubLayerName
		{
			set
			{
				wydzBlSubLayerName = value;
			}
		}
		public string OstLinLayerName
		{
			set
			{
				ostLinLayerName = value;
			}
		}
		public string OstPolLayerName
		{
			set
			{
				ostPolLayerName = value;
			}
		}
		public string WydzPolLayerName
		{
			set
			{
				wydzPolLayerName = value;
			}
		}
		/// <summary>
		/// Attribute table that links ID_OB to ID_WYDZ. Only its DBF is opened. Its rows choose the
		/// polygons whose limits are averaged when a block's REBNIA lists more than one entry.
		/// </summary>
		public string BaseLayerName_R
		{
			set
			{
				baseLayerName_R = value;
			}
		}
		/// <summary>
		/// Held in a field so the delegate given to native code stays reachable during the call.
		/// CutBlocksFinal adds and removes the one subscription around each native call.
		/// </summary>
		private event DerLayer.ProgressCallbackDelegate callback;
		/// <summary>
		/// Creates the single progress args object that all stages share.
		/// </summary>
		public PolygonLayerOther4()
		{
			progress = new ProgressChangeEventArgs(100);
		}
		/// <summary>
		/// Target for native progress callbacks. It stores the value in the shared args and raises
		/// LayerCreateProgressChange, leaving ProgressInfo as the current stage set it.
		/// </summary>
		private void ProgressCallbackHandler(int val)
		{
			progress.ProgressValue = val;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
		}
		/// <summary>
		/// Runs the layer path over baseLayerName and writes the result to layerName. It returns
		/// false when a stage fails on files or fields. Native library errors arrive as a
		/// LayerGeneratorException instead of false.
		/// </summary>
		public override bool MakeLayer()
		{
			return CutBlocksByOstLines(baseLayerName, baseLayerName_R, ostLinLayerName, wydzPolLayerName, ostPolLayerName, layerName, cutWydzBlWithLines, linesLayerName, wydzBlSubLayerName);
		}
		/// <summary>
		/// Changes the Pow values of one ID_ADRES group in place so they add up to desiredArea. A
		/// group of one gets its own Pow1 and ignores desiredArea. A shortfall is added to the
		/// first entry. An excess is taken from the entries in list order: each entry too small to
		/// absorb the rest is set to zero, and the loop stops at the last entry even if some excess
		/// remains. Always returns true.
		/// </summary>
		private bool RecalculateAreas(List<AreaReaculcator> polys, double desiredArea)
		{
			bool result;
			if (polys.Count == 1)
			{
				polys[0].Pow = polys[0].Pow1;
				result = true;
			}
			else
			{
				double totalArea = 0.0;
				for (int i = 0; i < polys.Count; i++)
				{
					totalArea += polys[i].Pow;
				}
				// Example: Pow values 3, 2 and 1 with desiredArea 7 become 4, 2 and 1. With
				// desiredArea 4, the excess of 2 comes off the first entry, giving 1, 2 and 1.
				if (desiredArea >= totalArea)
				{
					polys[0].Pow += desiredArea - totalArea;
				}
				else
				{
					double excess = totalArea - desiredArea;
					double polyArea = 0.0;
					int index = 0;
					// Example: Pow values 3, 2 and 1 with desiredArea 0.5 give an excess of 5.5.
					// The first entry goes to zero (2.5 left), the second goes to zero (0.5 left),
					// and the third keeps 0.5. With a negative desiredArea every entry ends at
					// zero and the leftover excess is dropped.
					while (true)
					{
						polyArea = polys[index].Pow;
						if (polyArea >= excess)
						{
							polys[index].Pow -= excess;
							excess = 0.0;
						}
						else
						{
							excess -= polyArea;
							polys[index].Pow = 0.0;
						}
						if (excess <= 0.0 || index >= polys.Count - 1)
						{
							break;
						}
						index++;
					}
				}
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Reads ID_ADRES and POW for the given record indices of file into data, numbering the
		/// entries 0 to n-1 in indices order. AreaRecalculate subtracts their POW sum from the
		/// target of each matching ID_ADRES group. Null or empty indices succeed and leave data
		/// null. A file that cannot be opened or a missing field logs an error and returns false.
		/// </summary>
		private bool LoadPreviouslyRecalculatedPolys(string file, int[] indices, out AreaReaculcator[] data)
		{
			data = null;
			bool result;
			if (indices == null || indices.Length == 0)
			{
				result = true;
			}
			else
			{
				SHPHandle shpHandle = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
				if (shpHandle == null)
				{
					Logger.Error("Błąd otwarcia pliku SHP " + file);
					result = false;
				}
				else
				{
					DBFHandle dbfHandle = shpLib.DBFOpen(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
					if (dbfHandle == null)
					{
						Logger.Error("Błąd otwarcia pliku DBF " + file);
						shpLib.SHPClose(shpHandle);
						result = false;
					}
					else
					{
						double[] minBounds = new double[4];
						double[] maxBounds = new double[4];
						int shapeType = 0;
						int recordCount = 0;
						shpLib.SHPGetInfo(shpHandle, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
						int idAdresField = -1;
						int powField = -1;
						string fieldName = "";
						int fieldWidth = 0;
						int fieldDecimals = 0;
						int fieldCount = shpLib.DBFGetFieldCount(dbfHandle);
						for (int i = 0; i < fieldCount; i++)
						{
							shpLib.DBFGetFieldInfo(dbfHandle, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
							if (fieldName.ToUpper().CompareTo("ID_ADRES") == 0)
							{
								idAdresField = i;
							}
							if (fieldName.ToUpper().CompareTo("POW") == 0)
							{
								powField = i;
							}
						}
						if (idAdresField == -1 || powField == -1)
						{
							Logger.Error("Brak wymaganych pól w pliku DBF " + file);
							shpLib.SHPClose(shpHandle);
							shpLib.DBFClose(dbfHandle);
							result = false;
						}
						else
						{
							data = new AreaReaculcator[indices.Length];
							double pow = 0.0;
							int idAdres = -1;
							for (int j = 0; j < indices.Length; j++)
							{
								idAdres = shpLib.DBFReadIntegerAttribute(dbfHandle, indices[j], idAdresField);
								pow = shpLib.DBFReadDoubleAttribute(dbfHandle, indices[j], powField);
								// Id is the position j, and the last two arguments stand where
								// AreaRecalculate passes NR_DZ and POW1. Only Id_adres and Pow of
								// these entries are read later.
								data[j] = new AreaReaculcator(j, idAdres, -1, pow, 0.0);
							}
							shpLib.SHPClose(shpHandle);
							shpLib.DBFClose(dbfHandle);
							result = true;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Stage 8: rebalances POW inside each ID_ADRES group of file and writes it back. Records
		/// are loaded into AreaReaculcator entries keyed by record index, sorted, and split into
		/// runs of equal ID_ADRES. Each run goes to RecalculateAreas with a target of the first
		/// entry's POW1 minus the POW sum of the recalcHelper entries that share its ID_ADRES.
		/// Finally each record's POW is overwritten from the entry whose Id equals its index.
		/// </summary>
		private bool AreaRecalculate(string file, AreaReaculcator[] recalcHelper)
		{
			progress.ProgressInfo = progressInfo + " - etap 8/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			SHPHandle shpHandle = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
			bool result;
			if (shpHandle == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + file);
				result = false;
			}
			else
			{
				DBFHandle dbfHandle = shpLib.DBFOpen(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				if (dbfHandle == null)
				{
					Logger.Error("Błąd otwarcia pliku DBF " + file);
					shpLib.SHPClose(shpHandle);
					result = false;
				}
				else
				{
					double[] minBounds = new double[4];
					double[] maxBounds = new double[4];
					int shapeType = 0;
					int recordCount = 0;
					shpLib.SHPGetInfo(shpHandle, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
					int idAdresField = -1;
					int powField = -1;
					int pow1Field = -1;
					int nrDzField = -1;
					string fieldName = "";
					int fieldWidth = 0;
					int fieldDecimals = 0;
					int fieldCount = shpLib.DBFGetFieldCount(dbfHandle);
					for (int i = 0; i < fieldCount; i++)
					{
						shpLib.DBFGetFieldInfo(dbfHandle, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
						if (fieldName.ToUpper().CompareTo("ID_ADRES") == 0)
						{
							idAdresField = i;
						}
						if (fieldName.ToUpper().CompareTo("POW") == 0)
						{
							powField = i;
						}
						if (fieldName.ToUpper().CompareTo("POW1") == 0)
						{
							pow1Field = i;
						}
						if (fieldName.ToUpper().CompareTo("NR_DZ") == 0)
						{
							nrDzField = i;
						}
					}
					if (idAdresField == -1 || powField == -1 || pow1Field == -1 || nrDzField == -1)
					{
						Logger.Error("Brak wymaganych pól w pliku DBF " + file);
						shpLib.SHPClose(shpHandle);
						shpLib.DBFClose(dbfHandle);
						result = false;
					}
					else
					{
						double pow = 0.0;
						double pow1 = 0.0;
						int idAdres = -1;
						int nrDz = -1;
						AreaReaculcator[] polys = new AreaReaculcator[recordCount];
						for (int i = 0; i < recordCount; i++)
						{
							idAdres = shpLib.DBFReadIntegerAttribute(dbfHandle, i, idAdresField);
							nrDz = shpLib.DBFReadIntegerAttribute(dbfHandle, i, nrDzField);
							pow = shpLib.DBFReadDoubleAttribute(dbfHandle, i, powField);
							pow1 = shpLib.DBFReadDoubleAttribute(dbfHandle, i, pow1Field);
							polys[i] = new AreaReaculcator(i, idAdres, nrDz, pow, pow1);
						}
						// The grouping below compares only neighbouring entries, so it relies on
						// this sort to place equal ID_ADRES values next to each other. The sort
						// also decides which entry comes first in a group, and that entry receives
						// any shortfall and supplies the POW1 target.
						Array.Sort<AreaReaculcator>(polys);
						// An empty layer is treated as an error. Both handles are closed before
						// returning false.
						if (polys.Length <= 0)
						{
							Logger.Error("Brak obiektów do rozliczenia powierzchni");
							shpLib.SHPClose(shpHandle);
							shpLib.DBFClose(dbfHandle);
							result = false;
						}
						else
						{
							// IDs are compared as decimal strings; for ints this gives the same
							// result as numeric equality.
							string currentIdAdres = polys[0].Id_adres.ToString();
							List<AreaReaculcator> group = new List<AreaReaculcator>();
							group.Add(polys[0]);
							AreaReaculcator[] previous = null;
							double previousArea = 0.0;
							for (int i = 1; i < recordCount; i++)
							{
								// A new ID_ADRES closes the current run. The run is rebalanced,
								// then restarted with the current entry, and previousArea is reset
								// for it.
								if (currentIdAdres.CompareTo(polys[i].Id_adres.ToString()) != 0)
								{
									if (recalcHelper != null)
									{
										PredicateNum2FinderComparer = group[0].Id_adres;
										// Array.FindAll returns an empty array rather than null
										// when nothing matches, so previousArea then stays 0.
										previous = Array.FindAll<AreaReaculcator>(recalcHelper, new Predicate<AreaReaculcator>(PredicateNum2Finder));
										if (previous != null)
										{
											for (int j = 0; j < previous.Length; j++)
											{
												previousArea += previous[j].Pow;
											}
										}
									}
									// Example: a run with POW 2.0 and 1.5 and POW1 4.0, with 0.5
									// already assigned through recalcHelper, gets target 3.5. That
									// equals the total, so nothing changes. Without the helper the
									// target is 4.0 and the first entry becomes 2.5.
									RecalculateAreas(group, group[0].Pow1 - previousArea);
									group.Clear();
									currentIdAdres = polys[i].Id_adres.ToString();
									group.Add(polys[i]);
									previousArea = 0.0;
								}
								else
								{
									group.Add(polys[i]);
								}
								progress.ProgressValue = i * 100 / recordCount;
								if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
								{
									LayerCreateProgressChange(this, progress);
								}
							}
							// Closes the last run. The loop never reaches it because a run is only
							// closed when the next ID differs.
							if (group.Count > 0)
							{
								if (recalcHelper != null)
								{
									PredicateNum2FinderComparer = group[0].Id_adres;
									previous = Array.FindAll<AreaReaculcator>(recalcHelper, new Predicate<AreaReaculcator>(PredicateNum2Finder));
									if (previous != null)
									{
										for (int i = 0; i < previous.Length; i++)
										{
											previousArea += previous[i].Pow;
										}
									}
								}
								RecalculateAreas(group, group[0].Pow1 - previousArea);
							}
							// Writes back by record index. Each Array.Find scans the whole sorted
							// array, so this pass takes time proportional to the square of the
							// record count.
							for (int i = 0; i < recordCount; i++)
							{
								PredicateNumFinderComparer = i;
								AreaReaculcator areaReaculcator = Array.Find<AreaReaculcator>(polys, new Predicate<AreaReaculcator>(PredicateNumFinder));
								shpLib.DBFWriteDoubleAttribute(dbfHandle, i, powField, areaReaculcator.Pow);
							}
							progress.ProgressValue = 100;
							if (LayerCreateProgressChange != null)
							{
								LayerCreateProgressChange(this, progress);
							}
							polys = null;
							shpLib.SHPClose(shpHandle);
							shpLib.DBFClose(dbfHandle);
							GC.Collect();
							GC.WaitForPendingFinalizers();
							result = true;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Recuts one block given as shapes and attribute values. Its strips go to a temporary
		/// shapefile, which then runs through the same final stages as the layer path:
		/// CutBlocksFinal, optional line reevaluation, and AreaRecalculate with recalcHelper loaded
		/// from records indices of pasZrebFile. Strips get NR_DZ values counted up from nrDzStart.
		/// The first strip uses firstCutArea and firstCutWidth and later strips use max_pow2 and
		/// max_szer2. A false isAreaCriteria forces the width test for the first cut and disables
		/// the whole-block shortcut.
		/// </summary>
		public bool RecutSingleBlock(SHPObject wydzBl, SHPObject wydzBlSub, SHPObject ostLine, int id_ob, int nr_ost, int nr_ost_add, double max_pow2, int max_szer2, int nr_obr, int is_o, string rebnia, double firstCutArea, int firstCutWidth, bool isAreaCriteria, int nrDzStart, string ostLinFile, string wydzPolFile, string ostPolFile, string pasZrebFile, int[] indices, string destFile, bool cutLayerWithLines, string linesLayerName, string wydzBlRFile)
		{
			progress.ProgressInfo = progressInfo + " - etap 1/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			SHPHandle ostPolShp = shpLib.SHPOpen(ostPolFile, FileMode.Open, FileAccess.Read);
			if (ostPolShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + ostPolFile);
				return false;
			}
			DBFHandle ostPolDbf = shpLib.DBFOpen(ostPolFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (ostPolDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + ostPolFile);
				shpLib.SHPClose(ostPolShp);
				return false;
			}
			double[] minBounds = new double[4];
			double[] maxBounds = new double[4];
			int shapeType = 0;
			int recordCount = 0;
			shpLib.SHPGetInfo(ostPolShp, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
			int nrOstField = -1;
			int nrOstAddField = -1;
			int nrObrField = -1;
			string fieldName = "";
			int fieldWidth = 0;
			int fieldDecimals = 0;
			int fieldCount = shpLib.DBFGetFieldCount(ostPolDbf);
			for (int i = 0; i < fieldCount; i++)
			{
				shpLib.DBFGetFieldInfo(ostPolDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					nrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					nrOstAddField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					nrObrField = i;
				}
			}
			// NR_OST, NR_OST_ADD and NR_OBR are required because they form the key that finds the
			// block's reference polygon.
			if (nrOstField == -1 || nrOstAddField == -1 || nrObrField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + ostPolFile);
				shpLib.SHPClose(ostPolShp);
				shpLib.DBFClose(ostPolDbf);
				return false;
			}
			SHPObject shape = null;
			int nrOst = -1;
			int nrOstAdd = -1;
			int nrObr = -1;
			SHPObjectExt[] ostPolys = new SHPObjectExt[recordCount];
			for (int i = 0; i < recordCount; i++)
			{
				shape = shpLib.SHPReadObject(ostPolShp, i);
				nrOst = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, nrOstField);
				nrOstAdd = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, nrOstAddField);
				nrObr = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, nrObrField);
				// Each polygon is keyed by its NR_OST@NR_OST_ADD@NR_OBR string, the same key built
				// from the parameters further down. The fourth constructor argument is the nr_ost
				// parameter for every record, not the record's own value.
				ostPolys[i] = new SHPObjectExt(shape, nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString(), "", nr_ost);
			}
			// CmpByStr is set through the type name, so the flag is shared by every SHPObjectExt
			// comparison in the process, not only by this array.
			SHPObjectExt.CmpByStr = true;
			Array.Sort<SHPObjectExt>(ostPolys);
			shpLib.SHPClose(ostPolShp);
			shpLib.DBFClose(ostPolDbf);
			// The temporary file goes to the system temp folder under the destination's base name.
			// CutBlocksFinal deletes it after clipping.
			string tempFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destFile) + ".shp";
			// Shape type 5 is a polygon shapefile in the shapefile format. The eleven fields added
			// next are written below by column position, 0 for ID_OB through 10 for METODA.
			SHPHandle tempShp = shpLib.SHPCreate(tempFile, 5);
			if (tempShp == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + tempFile);
				return false;
			}
			DBFHandle tempDbf = shpLib.DBFCreate(tempFile);
			if (tempDbf == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + tempFile);
				shpLib.SHPClose(tempShp);
				return false;
			}
			shpLib.DBFAddField(tempDbf, "ID_OB", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "NR_OST", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "NR_OST_ADD", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "POW", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(tempDbf, "MAX_POW", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(tempDbf, "MAX_SZER", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "NR_OBR", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "IS_O", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(tempDbf, "STATUS", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(tempDbf, "NR_DZ", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "METODA", DBFFieldType.FTString, 10, 0);
			// Every area in this class is divided by 10000 before it is compared with POW, MAX_POW
			// or a cut area.
			double blockArea = Geom.GetSHPArea(wydzBl) / 10000.0;
			SHPObjectExt[] found = null;
			double lineX1 = 0.0;
			double lineY1 = 0.0;
			double lineX2 = 0.0;
			double lineY2 = 0.0;
			double lineM = 0.0;
			double lineN = 0.0;
			double scale = 0.0;
			double[] perpX = null;
			double[] perpY = null;
			double[] perpM = null;
			double[] perpN = null;
			double cutArea = 0.0;
			int cutWidth = 0;
			double minDist = 1.7976931348623157E+308;
			double dist = -1.7976931348623157E+308;
			SHPObject cutPoly = null;
			SHPObject restPoly = null;
			SHPObject cutPolySub = null;
			SHPObject restPolySub = null;
			int startIdx = -1;
			int endIdx = -1;
			double segmX2 = 0.0;
			double segmY2 = 0.0;
			double lastLDist = 1.7976931348623157E+308;
			double lastRDist = 1.7976931348623157E+308;
			bool isPowMet = true;
			double cutLineLen = 0.0;
			double shift = 0.0;
			SHPObjectExt[] rebPolys = null;
			cutArea = firstCutArea;
			cutWidth = firstCutWidth;
			int recordNo = 0;
			// Shortcut: under the area criterion, a block no larger than the first cut area is
			// written whole as a single strip. It gets MAX_POW max_pow2, MAX_SZER max_szer2 and
			// METODA POW.
			if (blockArea <= cutArea && isAreaCriteria)
			{
				shpLib.SHPWriteObject(tempShp, -1, wydzBl);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
				shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
				shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, max_pow2);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, max_szer2);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
				shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart);
				shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, "POW");
				recordNo++;
			}
			else
			{
				// REBNIA holds comma-separated entries. One entry uses fixed limits, and more than
				// one switches to limits averaged from linked polygons. An empty string still
				// splits into one entry, and Split never returns null.
				string[] rebnie = rebnia.Split(new char[]
				{
					','
				});
				if (rebnie != null && rebnie.Length == 1)
				{
					PredicateStringFinderComparer = nr_ost.ToString() + "@" + nr_ost_add.ToString() + "@" + nr_obr.ToString();
					// Only the first matching polygon is passed as ostPoly. If none matches, no
					// strip is written for this block.
					found = Array.FindAll<SHPObjectExt>(ostPolys, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (found != null && found.Length > 0)
					{
						// The reference line is the first two vertices of ostLine; any further
						// vertices are ignored.
						lineX1 = ostLine.padfX[0];
						lineX2 = ostLine.padfX[1];
						lineY1 = ostLine.padfY[0];
						lineY2 = ostLine.padfY[1];
						scale = 100.0 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(lineX1, lineY1, lineX2, lineY2);
						if (!Geom.ScaleSegment(ref lineX1, ref lineY1, ref lineX2, ref lineY2, scale, ref lineM, ref lineN))
						{
							return false;
						}
						perpX = new double[wydzBl.nVertices];
						perpY = new double[wydzBl.nVertices];
						perpM = new double[wydzBl.nVertices];
						perpN = new double[wydzBl.nVertices];
						// Projects every block vertex onto the extended line, keeping each foot
						// point with its M and N values.
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							Geom.GetPerpOnSegment(lineX1, lineY1, lineX2, lineY2, wydzBl.padfX[i], wydzBl.padfY[i], ref perpX[i], ref perpY[i], ref perpM[i], ref perpN[i]);
						}
						minDist = 1.7976931348623157E+308;
						dist = -1.7976931348623157E+308;
						startIdx = -1;
						// startIdx is the vertex whose foot lies closest to the line's first end,
						// and endIdx the one closest to its second end. Because the test uses <=,
						// ties go to the later vertex. After both loops minDist holds the endIdx
						// distance, and it is passed on to SplitPoly.
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							dist = Geom.Distance2D(lineX1, lineY1, perpX[i], perpY[i]);
							if (dist <= minDist)
							{
								minDist = dist;
								startIdx = i;
							}
						}
						minDist = 1.7976931348623157E+308;
						dist = -1.7976931348623157E+308;
						endIdx = -1;
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							dist = Geom.Distance2D(lineX2, lineY2, perpX[i], perpY[i]);
							if (dist <= minDist)
							{
								minDist = dist;
								endIdx = i;
							}
						}
						// cutLineLen, the straight distance between the start and end vertices,
						// caps the total shift: SplitPoly gives up once shift exceeds it.
						cutLineLen = Geom.Distance2D(wydzBl.padfX[startIdx], wydzBl.padfY[startIdx], wydzBl.padfX[endIdx], wydzBl.padfY[endIdx]);
						cutPoly = null;
						restPoly = null;
						cutPolySub = null;
						restPolySub = null;
						lastLDist = 1.7976931348623157E+308;
						lastRDist = 1.7976931348623157E+308;
						// The base cut segment joins the start vertex's foot point to the vertex
						// itself, so it is perpendicular to the reference line. Offsetting it by
						// shift slides the cut along the line and across the block.
						segmX2 = wydzBl.padfX[startIdx];
						segmY2 = wydzBl.padfY[startIdx];
						int partNo = 0;
						// When the vertex is not left of the line, the two ends of the base
						// segment are swapped. The segment then has the same orientation whichever
						// side the vertex lies on, so a positive shift moves it the same way
						// relative to the line. The swap writes into perpX and perpY, which the
						// SplitPoly calls read.
						if (!Geom.IsLeft(new PointX(lineX1, lineY1), new PointX(lineX2, lineY2), new PointX(segmX2, segmY2)))
						{
							Geom.Swap(ref perpX[startIdx], ref segmX2);
							Geom.Swap(ref perpY[startIdx], ref segmY2);
						}
						isPowMet = true;
						bool forceWidthCriteria = !isAreaCriteria;
						// Each pass tries one cut. shift is not reset between passes, so the next
						// search starts where the previous cut was made, now on the remainder.
						// After the first cut the limits switch to max_pow2 and max_szer2 and the
						// forced width test is dropped.
						while (true)
						{
							// The target left area is cutArea minus 0.05 and the target right area
							// is the rest of the sub-shape plus 0.05, so the two targets add up to
							// the sub-shape area.
							if (SplitPoly(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, cutArea - 0.05, Geom.GetSHPArea(wydzBlSub) / 10000.0 - cutArea + 0.05, ref shift, wydzBl, wydzBlSub, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, (double)cutWidth, found[0].SHP, ref isPowMet, forceWidthCriteria, cutLineLen))
							{
								shpLib.SHPWriteObject(tempShp, -1, cutPoly);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, cutArea);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, cutWidth);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
								// partNo++ numbers the strips nrDzStart, nrDzStart + 1 and so on,
								// in cut order.
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart + partNo++);
								// METODA records which test ended the search: SZER when the width
								// limit was reached, POW when the area search stopped.
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, isPowMet ? "POW" : "SZER");
								recordNo++;
								// Resets the stored area errors so the next search does not
								// compare against the errors of the previous cut.
								lastRDist = (lastLDist = 1.7976931348623157E+308);
								// The remainder becomes the block for the next pass. Both the
								// block and its sub-shape are re-indexed before they are used
								// again.
								wydzBl = restPoly;
								wydzBlSub = restPolySub;
								Geom.ReIndexRingVertices(ref wydzBl);
								Geom.ReIndexRingVertices(ref wydzBlSub);
								cutArea = max_pow2;
								cutWidth = max_szer2;
								forceWidthCriteria = false;
							}
							// Loop exit: when the remainder is smaller than the current cut area,
							// or the shift has passed cutLineLen, the remainder is written as the
							// last strip with METODA POW. SplitPoly returns false only when the
							// shift is past cutLineLen, so every pass either cuts a strip or ends
							// the loop.
							if (Geom.GetSHPArea(wydzBl) / 10000.0 < cutArea || cutLineLen < shift)
							{
								shpLib.SHPWriteObject(tempShp, -1, wydzBl);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, cutArea);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, cutWidth);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart + partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, "POW");
								recordNo++;
								break;
							}
							isPowMet = true;
						}
					}
				}
				// With several REBNIA entries, the R table rows for this id_ob choose polygons of
				// wydzPolFile, each clipped to the block. SplitPolyExt averages their limits for
				// every cut after the first.
				if (rebnie != null && rebnie.Length > 1)
				{
					DBFHandle rDbf = shpLib.DBFOpen(wydzBlRFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (rDbf == null)
					{
						Logger.Error("Błąd otwarcia pliku DBF_R " + wydzBlRFile);
						shpLib.SHPClose(tempShp);
						shpLib.DBFClose(tempDbf);
						return false;
					}
					int rIdObField = -1;
					int rIdWydzField = -1;
					for (int i = 0; i < shpLib.DBFGetFieldCount(rDbf); i++)
					{
						shpLib.DBFGetFieldInfo(rDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
						if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
						{
							rIdObField = i;
						}
						if (fieldName.ToUpper().CompareTo("ID_WYDZ") == 0)
						{
							rIdWydzField = i;
						}
					}
					if (rIdObField == -1 || rIdWydzField == -1)
					{
						Logger.Error("Brak wymaganych pól w pliku DBF_R " + wydzBlRFile);
						shpLib.SHPClose(tempShp);
						shpLib.DBFClose(tempDbf);
						shpLib.DBFClose(rDbf);
						return false;
					}
					DataTable rTable = new DataTable("WydzBlR");
					rTable.Columns.Add("ID_OB", typeof(int));
					rTable.Columns.Add("ID_WYDZ", typeof(int));
					object[] rowValues = new object[2];
					// Only rows whose ID_OB equals id_ob are kept. One rowValues array is reused
					// because Rows.Add copies the values into a new row.
					for (int i = 0; i < shpLib.DBFGetRecordCount(rDbf); i++)
					{
						rowValues[0] = shpLib.DBFReadIntegerAttribute(rDbf, i, rIdObField);
						rowValues[1] = shpLib.DBFReadIntegerAttribute(rDbf, i, rIdWydzField);
						if ((int)rowValues[0] == id_ob)
						{
							rTable.Rows.Add(rowValues);
						}
					}
					shpLib.DBFClose(rDbf);
					SHPHandle wydzPolShp = shpLib.SHPOpen(wydzPolFile, FileMode.Open, FileAccess.Read);
					if (wydzPolShp == null)
					{
						Logger.Error("Błąd otwarcia pliku SHP " + wydzPolFile);
						shpLib.SHPClose(tempShp);
						shpLib.DBFClose(tempDbf);
						return false;
					}
					int wydzShapeType = 0;
					int wydzCount = 0;
					shpLib.SHPGetInfo(wydzPolShp, ref wydzCount, ref wydzShapeType, ref minBounds, ref maxBounds);
					DBFHandle wydzPolDbf = shpLib.DBFOpen(wydzPolFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (wydzPolDbf == null)
					{
						Logger.Error("Błąd otwarcia pliku DBF " + wydzPolFile);
						shpLib.SHPClose(tempShp);
						shpLib.DBFClose(tempDbf);
						shpLib.SHPClose(wydzPolShp);
						return false;
					}
					int idObField = -1;
					int maxPowField = -1;
					int maxSzerField = -1;
					for (int i = 0; i < shpLib.DBFGetFieldCount(wydzPolDbf); i++)
					{
						shpLib.DBFGetFieldInfo(wydzPolDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
						if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
						{
							idObField = i;
						}
						if (fieldName.ToUpper().CompareTo("MAX_POW") == 0)
						{
							maxPowField = i;
						}
						if (fieldName.ToUpper().CompareTo("MAX_SZER") == 0)
						{
							maxSzerField = i;
						}
					}
					if (idObField == -1 || maxPowField == -1 || maxSzerField == -1)
					{
						Logger.Error("Brak wymaganych pól w pliku DBF " + wydzPolFile);
						shpLib.SHPClose(tempShp);
						shpLib.DBFClose(tempDbf);
						shpLib.SHPClose(wydzPolShp);
						shpLib.DBFClose(wydzPolDbf);
						return false;
					}
					SHPObjectExt[] wydzPolys = new SHPObjectExt[wydzCount];
					for (int i = 0; i < wydzCount; i++)
					{
						// Each polygon is intersected with the current block before it is stored,
						// so only its part inside the block is weighed later. PredicateNumFinder
						// matches these entries on Num, and SplitPolyExt reads their Num2 and
						// Num6.
						wydzPolys[i] = new SHPObjectExt(AdvancedGeom.IntersectPolygons(shpLib.SHPReadObject(wydzPolShp, i), wydzBl), "", "", shpLib.DBFReadIntegerAttribute(wydzPolDbf, i, idObField), shpLib.DBFReadIntegerAttribute(wydzPolDbf, i, maxSzerField), -1, "", -1, "", "", -1, shpLib.DBFReadDoubleAttribute(wydzPolDbf, i, maxPowField));
					}
					shpLib.SHPClose(wydzPolShp);
					shpLib.DBFClose(wydzPolDbf);
					rebPolys = new SHPObjectExt[rTable.Rows.Count];
					int rebCount = 0;
					foreach (DataRow dataRow in rTable.Rows)
					{
						// The ID_WYDZ of each row selects wydzPol polygons by Num, and a row with
						// a null ID_WYDZ searches for -1. A row is kept only when it has exactly
						// one match, so duplicates and misses are skipped and rebPolys is shrunk
						// to the kept count.
						PredicateNumFinderComparer = int.Parse((dataRow.IsNull(1) ? "-1" : dataRow.ItemArray[1].ToString()), NumberStyles.Number);
						found = Array.FindAll<SHPObjectExt>(wydzPolys, new Predicate<SHPObjectExt>(PredicateNumFinder));
						if (found != null && found.Length == 1)
						{
							rebPolys[rebCount++] = found[0];
						}
						found = null;
					}
					Array.Resize<SHPObjectExt>(ref rebPolys, rebCount);
					PredicateStringFinderComparer = nr_ost.ToString() + "@" + nr_ost_add.ToString() + "@" + nr_obr.ToString();
					found = Array.FindAll<SHPObjectExt>(ostPolys, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (found != null && found.Length > 0)
					{
						lineX1 = ostLine.padfX[0];
						lineX2 = ostLine.padfX[1];
						lineY1 = ostLine.padfY[0];
						lineY2 = ostLine.padfY[1];
						scale = 100.0 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(lineX1, lineY1, lineX2, lineY2);
						if (!Geom.ScaleSegment(ref lineX1, ref lineY1, ref lineX2, ref lineY2, scale, ref lineM, ref lineN))
						{
							return false;
						}
						perpX = new double[wydzBl.nVertices];
						perpY = new double[wydzBl.nVertices];
						perpM = new double[wydzBl.nVertices];
						perpN = new double[wydzBl.nVertices];
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							Geom.GetPerpOnSegment(lineX1, lineY1, lineX2, lineY2, wydzBl.padfX[i], wydzBl.padfY[i], ref perpX[i], ref perpY[i], ref perpM[i], ref perpN[i]);
						}
						minDist = 1.7976931348623157E+308;
						dist = -1.7976931348623157E+308;
						startIdx = -1;
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							dist = Geom.Distance2D(lineX1, lineY1, perpX[i], perpY[i]);
							if (dist <= minDist)
							{
								minDist = dist;
								startIdx = i;
							}
						}
						minDist = 1.7976931348623157E+308;
						dist = -1.7976931348623157E+308;
						endIdx = -1;
						for (int i = 0; i < wydzBl.nVertices; i++)
						{
							dist = Geom.Distance2D(lineX2, lineY2, perpX[i], perpY[i]);
							if (dist <= minDist)
							{
								minDist = dist;
								endIdx = i;
							}
						}
						cutLineLen = Geom.Distance2D(wydzBl.padfX[startIdx], wydzBl.padfY[startIdx], wydzBl.padfX[endIdx], wydzBl.padfY[endIdx]);
						cutPoly = null;
						restPoly = null;
						cutPolySub = null;
						restPolySub = null;
						lastLDist = 1.7976931348623157E+308;
						lastRDist = 1.7976931348623157E+308;
						segmX2 = wydzBl.padfX[startIdx];
						segmY2 = wydzBl.padfY[startIdx];
						int partNo = 0;
						if (!Geom.IsLeft(new PointX(lineX1, lineY1), new PointX(lineX2, lineY2), new PointX(segmX2, segmY2)))
						{
							Geom.Swap(ref perpX[startIdx], ref segmX2);
							Geom.Swap(ref perpY[startIdx], ref segmY2);
						}
						isPowMet = true;
						bool forceWidthCriteria2 = !isAreaCriteria;
						// The first cut still uses SplitPoly with the fixed limits. After it
						// succeeds, firstCut routes later passes to SplitPolyExt, which may also
						// run in the same pass right after that first cut.
						bool firstCut = true;
						double rebMaxPow = 0.0;
						double rebMaxSzer = 0.0;
						while (true)
						{
							if (firstCut && SplitPoly(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, cutArea - 0.05, Geom.GetSHPArea(wydzBlSub) / 10000.0 - cutArea + 0.05, ref shift, wydzBl, wydzBlSub, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, (double)cutWidth, found[0].SHP, ref isPowMet, forceWidthCriteria2, cutLineLen))
							{
								shpLib.SHPWriteObject(tempShp, -1, cutPoly);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, cutArea);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, cutWidth);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart + partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, isPowMet ? "POW" : "SZER");
								recordNo++;
								lastRDist = (lastLDist = 1.7976931348623157E+308);
								wydzBl = restPoly;
								wydzBlSub = restPolySub;
								Geom.ReIndexRingVertices(ref wydzBl);
								Geom.ReIndexRingVertices(ref wydzBlSub);
								cutArea = max_pow2;
								cutWidth = max_szer2;
								forceWidthCriteria2 = false;
								firstCut = false;
							}
							// lastShift is 0.0 here, so each SplitPolyExt search counts uncut
							// linked polygons lying between the base segment and the current cut.
							// Polygons it has already split hold only their remaining part.
							if (!firstCut && SplitPolyExt(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, cutArea - 0.05, Geom.GetSHPArea(wydzBlSub) / 10000.0 - cutArea + 0.05, ref shift, wydzBl, wydzBlSub, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, cutWidth, found[0].SHP, ref isPowMet, forceWidthCriteria2, cutLineLen, ref rebPolys, ref rebMaxPow, ref rebMaxSzer, 0.0))
							{
								shpLib.SHPWriteObject(tempShp, -1, cutPoly);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, cutArea);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, cutWidth);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart + partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, isPowMet ? "POW" : "SZER");
								recordNo++;
								lastRDist = (lastLDist = 1.7976931348623157E+308);
								wydzBl = restPoly;
								wydzBlSub = restPolySub;
								Geom.ReIndexRingVertices(ref wydzBl);
								Geom.ReIndexRingVertices(ref wydzBlSub);
								cutArea = max_pow2;
								cutWidth = max_szer2;
								forceWidthCriteria2 = false;
								firstCut = false;
							}
							if (Geom.GetSHPArea(wydzBl) / 10000.0 < cutArea || cutLineLen < shift)
							{
								if (wydzBl == null)
								{
									break;
								}
								shpLib.SHPWriteObject(tempShp, -1, wydzBl);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 0, id_ob);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 1, nr_ost);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 2, nr_ost_add);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 3, blockArea);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, 4, cutArea);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 5, cutWidth);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 6, nr_obr);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 7, is_o);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 8, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, 9, nrDzStart + partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, 10, "POW");
								recordNo++;
								break;
							}
							isPowMet = true;
						}
					}
					if (wydzPolys != null)
					{
						for (int i = 0; i < wydzPolys.Length; i++)
						{
							wydzPolys[i] = null;
						}
					}
					wydzPolys = null;
					rTable.Clear();
					rTable = null;
				}
			}
			// Ends stage 1 and closes the temporary layer so that CutBlocksFinal can open it.
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			shpLib.SHPClose(tempShp);
			shpLib.DBFClose(tempDbf);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			progress.ProgressInfo = progressInfo + " - etap 2/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// Stage 2 here only loads recalcHelper. A false return leaves it null, and
			// AreaRecalculate treats null as no earlier areas.
			AreaReaculcator[] recalcHelper = null;
			LoadPreviouslyRecalculatedPolys(pasZrebFile, indices, out recalcHelper);
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			if (!CutBlocksFinal(tempFile, ostLinFile, wydzPolFile, ostPolFile, destFile))
			{
				return false;
			}
			progress.ProgressInfo = progressInfo + " - etap 7/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// Stage 7 is optional, and linesOk stays true when it is skipped. Because &&
			// short-circuits, AreaRecalculate runs only after a successful stage 7.
			bool linesOk = true;
			if (cutLayerWithLines)
			{
				linesOk = ReevaluatePasZrebAreasByLines(destFile, linesLayerName);
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			return linesOk && AreaRecalculate(destFile, recalcHelper);
		}
		/// <summary>
		/// Layer path of the pipeline. Stage 1 builds the sub layer destFile2. Stage 2 cuts every
		/// block of wydzBlName into strips in a temporary shapefile that keeps the block's
		/// attributes and adds STATUS, NR_DZ and METODA. CutBlocksFinal (stages 3 to 6), the
		/// optional stage 7 and stage 8 without a helper then produce destName. Areas are measured
		/// on the sub-shape, which has line buffers removed when cutLayerWithLines is set, but the
		/// written strips are cut from the full block shape.
		/// </summary>
		private bool CutBlocksByOstLines(string wydzBlName, string wydzBlName_R, string ostLinesFile, string wydzPolFile, string ostPolFile, string destName, bool cutLayerWithLines, string linesFile, string destFile2)
		{
			progress.ProgressInfo = progressInfo + " - etap 1/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// With lines, the sub layer is each block minus its line buffers; without lines, it is
			// a plain copy of the block layer.
			if (cutLayerWithLines)
			{
				if (!MakeWydzBlSubLines(wydzBlName, linesFile, destFile2))
				{
					Logger.Error("Błąd wycinania bloków zarysami linii");
					return false;
				}
			}
			else
			{
				try
				{
					CopyLayer(wydzBlName, destFile2);
				}
				catch
				{
					Logger.Error("Błąd kopiowania pliku " + destName);
					return false;
				}
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			progress.ProgressInfo = progressInfo + " - etap 2/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// Stage 2 first loads the lookup data: the reference lines and polygons by key, the
			// blocks, the R table, the sub layer and wydzPolFile. It then creates the temporary
			// layer.
			SHPHandle ostLinShp = shpLib.SHPOpen(ostLinesFile, FileMode.Open, FileAccess.Read);
			if (ostLinShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + ostLinesFile);
				return false;
			}
			DBFHandle ostLinDbf = shpLib.DBFOpen(ostLinesFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (ostLinDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + ostLinesFile);
				shpLib.SHPClose(ostLinShp);
				return false;
			}
			double[] minBounds = new double[4];
			double[] maxBounds = new double[4];
			int shapeType = 0;
			int ostLinCount = 0;
			shpLib.SHPGetInfo(ostLinShp, ref ostLinCount, ref shapeType, ref minBounds, ref maxBounds);
			int nrOstField = -1;
			int nrOstAddField = -1;
			int nrObrField = -1;
			string fieldName = "";
			int fieldWidth = 0;
			int fieldDecimals = 0;
			int fieldCount = shpLib.DBFGetFieldCount(ostLinDbf);
			for (int i = 0; i < fieldCount; i++)
			{
				shpLib.DBFGetFieldInfo(ostLinDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					nrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					nrOstAddField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					nrObrField = i;
				}
			}
			if (nrOstField == -1 || nrOstAddField == -1 || nrObrField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + ostLinesFile);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				return false;
			}
			SHPObjectExt[] ostLines = new SHPObjectExt[ostLinCount];
			SHPObject shape = null;
			int nrOst;
			int nrOstAdd;
			int nrObr;
			for (int i = 0; i < ostLinCount; i++)
			{
				shape = shpLib.SHPReadObject(ostLinShp, i);
				nrOst = shpLib.DBFReadIntegerAttribute(ostLinDbf, i, nrOstField);
				nrOstAdd = shpLib.DBFReadIntegerAttribute(ostLinDbf, i, nrOstAddField);
				nrObr = shpLib.DBFReadIntegerAttribute(ostLinDbf, i, nrObrField);
				// Lines and polygons use the same NR_OST@NR_OST_ADD@NR_OBR key, so one comparer
				// value finds both for a block.
				ostLines[i] = new SHPObjectExt(shape, nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString(), "", nrOst);
			}
			SHPObjectExt.CmpByStr = true;
			Array.Sort<SHPObjectExt>(ostLines);
			SHPHandle ostPolShp = shpLib.SHPOpen(ostPolFile, FileMode.Open, FileAccess.Read);
			if (ostPolShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + ostPolFile);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				return false;
			}
			DBFHandle ostPolDbf = shpLib.DBFOpen(ostPolFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (ostPolDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + ostPolFile);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(ostPolShp);
				return false;
			}
			int ostPolShapeType = 0;
			int ostPolCount = 0;
			shpLib.SHPGetInfo(ostPolShp, ref ostPolCount, ref ostPolShapeType, ref minBounds, ref maxBounds);
			int polNrOstField = -1;
			int polNrOstAddField = -1;
			int polNrObrField = -1;
			fieldCount = shpLib.DBFGetFieldCount(ostPolDbf);
			for (int i = 0; i < fieldCount; i++)
			{
				shpLib.DBFGetFieldInfo(ostPolDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					polNrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					polNrOstAddField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					polNrObrField = i;
				}
			}
			if (polNrOstField == -1 || polNrOstAddField == -1 || polNrObrField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + ostPolFile);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(ostPolShp);
				shpLib.DBFClose(ostPolDbf);
				return false;
			}
			SHPObjectExt[] ostPolys = new SHPObjectExt[ostPolCount];
			for (int i = 0; i < ostPolCount; i++)
			{
				shape = shpLib.SHPReadObject(ostPolShp, i);
				nrOst = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, polNrOstField);
				nrOstAdd = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, polNrOstAddField);
				nrObr = shpLib.DBFReadIntegerAttribute(ostPolDbf, i, polNrObrField);
				ostPolys[i] = new SHPObjectExt(shape, nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString(), "", nrOst);
			}
			SHPObjectExt.CmpByStr = true;
			Array.Sort<SHPObjectExt>(ostPolys);
			shpLib.SHPClose(ostPolShp);
			shpLib.DBFClose(ostPolDbf);
			SHPHandle wydzBlShp = shpLib.SHPOpen(wydzBlName, FileMode.Open, FileAccess.Read);
			if (wydzBlShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + wydzBlName);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				return false;
			}
			DBFHandle wydzBlDbf = shpLib.DBFOpen(wydzBlName, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (wydzBlDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + wydzBlName);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlShp);
				return false;
			}
			DBFHandle wydzBlRDbf = shpLib.DBFOpen(wydzBlName_R, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (wydzBlRDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF_R " + wydzBlName_R);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				return false;
			}
			double[] blMinBounds = new double[4];
			double[] blMaxBounds = new double[4];
			int blShapeType = 0;
			int blCount = 0;
			shpLib.SHPGetInfo(wydzBlShp, ref blCount, ref blShapeType, ref blMinBounds, ref blMaxBounds);
			int blNrOstField = -1;
			int blNrOstAddField = -1;
			int powField = -1;
			int maxPowField = -1;
			int maxSzerField = -1;
			int blNrObrField = -1;
			int isOField = -1;
			int rebniaField = -1;
			int idObField = -1;
			int blFieldCount = shpLib.DBFGetFieldCount(wydzBlDbf);
			for (int i = 0; i < blFieldCount; i++)
			{
				shpLib.DBFGetFieldInfo(wydzBlDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
				{
					idObField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					blNrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					blNrObrField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					blNrOstAddField = i;
				}
				if (fieldName.ToUpper().CompareTo("POW") == 0)
				{
					powField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_POW") == 0)
				{
					maxPowField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_SZER") == 0)
				{
					maxSzerField = i;
				}
				if (fieldName.ToUpper().CompareTo("IS_O") == 0)
				{
					isOField = i;
				}
				if (fieldName.ToUpper().CompareTo("REBNIA") == 0)
				{
					rebniaField = i;
				}
			}
			int rIdObField = -1;
			int rIdWydzField = -1;
			for (int i = 0; i < shpLib.DBFGetFieldCount(wydzBlRDbf); i++)
			{
				shpLib.DBFGetFieldInfo(wydzBlRDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
				{
					rIdObField = i;
				}
				if (fieldName.ToUpper().CompareTo("ID_WYDZ") == 0)
				{
					rIdWydzField = i;
				}
			}
			// All nine block fields are required, and the R table must have both ID_OB and
			// ID_WYDZ.
			if (idObField == -1 || blNrOstField == -1 || blNrOstAddField == -1 || powField == -1 || maxPowField == -1 || maxSzerField == -1 || blNrObrField == -1 || isOField == -1 || rebniaField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + wydzBlName);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.DBFClose(wydzBlRDbf);
				return false;
			}
			if (rIdObField == -1 || rIdWydzField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF_R " + wydzBlName_R);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.DBFClose(wydzBlRDbf);
				return false;
			}
			DataTable rTable = new DataTable("WydzBlR");
			rTable.Columns.Add("ID_OB", typeof(int));
			rTable.Columns.Add("ID_WYDZ", typeof(int));
			object[] rowValues = new object[2];
			// The whole R table is loaded here. The rows for one block are picked later with
			// DataTable.Select.
			for (int i = 0; i < shpLib.DBFGetRecordCount(wydzBlRDbf); i++)
			{
				rowValues[0] = shpLib.DBFReadIntegerAttribute(wydzBlRDbf, i, rIdObField);
				rowValues[1] = shpLib.DBFReadIntegerAttribute(wydzBlRDbf, i, rIdWydzField);
				rTable.Rows.Add(rowValues);
			}
			SHPHandle wydzBlSubShp = shpLib.SHPOpen(destFile2, FileMode.Open, FileAccess.Read);
			if (wydzBlSubShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + wydzBlName);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.DBFClose(wydzBlRDbf);
				return false;
			}
			int subShapeType = 0;
			int subCount = 0;
			shpLib.SHPGetInfo(wydzBlSubShp, ref subCount, ref subShapeType, ref blMinBounds, ref blMaxBounds);
			// Blocks and sub-shapes are paired by record index, so both layers must have the same
			// record count. MakeWydzBlSubLines writes exactly one record per block, in the same
			// order.
			if (blCount != subCount)
			{
				Logger.Error("Niezgodna ilość rekordów w plikach SHP " + wydzBlName + " i " + destFile2);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				return false;
			}
			SHPHandle wydzPolShp = shpLib.SHPOpen(wydzPolFile, FileMode.Open, FileAccess.Read);
			if (wydzPolShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + wydzPolFile);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				return false;
			}
			int wydzShapeType = 0;
			int wydzCount = 0;
			shpLib.SHPGetInfo(wydzPolShp, ref wydzCount, ref wydzShapeType, ref blMinBounds, ref blMaxBounds);
			DBFHandle wydzPolDbf = shpLib.DBFOpen(wydzPolFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (wydzPolDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + wydzPolFile);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				shpLib.SHPClose(wydzPolShp);
				return false;
			}
			int wydzIdObField = -1;
			int wydzMaxPowField = -1;
			int wydzMaxSzerField = -1;
			for (int i = 0; i < shpLib.DBFGetFieldCount(wydzPolDbf); i++)
			{
				shpLib.DBFGetFieldInfo(wydzPolDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
				{
					wydzIdObField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_POW") == 0)
				{
					wydzMaxPowField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_SZER") == 0)
				{
					wydzMaxSzerField = i;
				}
			}
			if (wydzIdObField == -1 || wydzMaxPowField == -1 || wydzMaxSzerField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + wydzPolFile);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				shpLib.SHPClose(wydzPolShp);
				shpLib.DBFClose(wydzPolDbf);
				return false;
			}
			SHPObjectExt[] wydzPolys = new SHPObjectExt[wydzCount];
			for (int i = 0; i < wydzCount; i++)
			{
				// These polygons are not clipped to a block. A block's rebPolys entries point to
				// these same objects, and SHPObjectExt is a reference type, so when SplitPolyExt
				// replaces an entry's SHP with its remaining part, later blocks that link the same
				// polygon see the reduced shape.
				wydzPolys[i] = new SHPObjectExt(shpLib.SHPReadObject(wydzPolShp, i), "", "", shpLib.DBFReadIntegerAttribute(wydzPolDbf, i, wydzIdObField), shpLib.DBFReadIntegerAttribute(wydzPolDbf, i, wydzMaxSzerField), -1, "", -1, "", "", -1, shpLib.DBFReadDoubleAttribute(wydzPolDbf, i, wydzMaxPowField));
			}
			string tempFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + ".shp";
			SHPHandle tempShp = shpLib.SHPCreate(tempFile, 5);
			if (tempShp == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + tempFile);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				shpLib.SHPClose(wydzPolShp);
				shpLib.DBFClose(wydzPolDbf);
				return false;
			}
			DBFHandle tempDbf = shpLib.DBFCreate(tempFile);
			if (tempDbf == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + tempFile);
				shpLib.SHPClose(wydzBlShp);
				shpLib.DBFClose(wydzBlDbf);
				shpLib.SHPClose(ostLinShp);
				shpLib.DBFClose(ostLinDbf);
				shpLib.SHPClose(tempShp);
				shpLib.SHPClose(wydzBlSubShp);
				shpLib.DBFClose(wydzBlRDbf);
				shpLib.SHPClose(wydzPolShp);
				shpLib.DBFClose(wydzPolDbf);
				return false;
			}
			// The temporary layer copies the block schema, then appends STATUS, NR_DZ and METODA
			// at columns blFieldCount, blFieldCount + 1 and blFieldCount + 2. Each output record
			// is first filled by RewriteDBFRecord from the block's record index, then those three
			// columns are set.
			for (int i = 0; i < shpLib.DBFGetFieldCount(wydzBlDbf); i++)
			{
				DBFFieldType fieldType = shpLib.DBFGetFieldInfo(wydzBlDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				shpLib.DBFAddField(tempDbf, fieldName, fieldType, fieldWidth, fieldDecimals);
			}
			shpLib.DBFAddField(tempDbf, "STATUS", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(tempDbf, "NR_DZ", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(tempDbf, "METODA", DBFFieldType.FTString, 10, 0);
			double pow = 0.0;
			double maxPow = 0.0;
			int maxSzer = 0;
			int idOb = -1;
			string rebnia = "";
			int recordNo = 0;
			double[] perpX = null;
			double[] perpY = null;
			double[] perpM = null;
			double[] perpN = null;
			double lineX1 = 0.0;
			double lineY1 = 0.0;
			double lineX2 = 0.0;
			double lineY2 = 0.0;
			double lineM = 0.0;
			double lineN = 0.0;
			double scale = 0.0;
			SHPObjectExt[] found = null;
			SHPObject cutPoly = null;
			SHPObject restPoly = null;
			SHPObject cutPolySub = null;
			SHPObject restPolySub = null;
			double minDist = 1.7976931348623157E+308;
			double dist = -1.7976931348623157E+308;
			double shift = 0.0;
			double lastShift = 0.0;
			int startIdx = -1;
			int endIdx = -1;
			double segmX2;
			double segmY2;
			double lastLDist = 1.7976931348623157E+308;
			double lastRDist = 1.7976931348623157E+308;
			SHPObjectExt[] ostPolyFound = null;
			bool isPowMet = true;
			double cutLineLen = 0.0;
			SHPObject subShape = null;
			SHPObjectExt[] rebPolys = null;
			DataRow[] rebRows = null;
			for (int i = 0; i < blCount; i++)
			{
				shape = shpLib.SHPReadObject(wydzBlShp, i);
				subShape = shpLib.SHPReadObject(wydzBlSubShp, i);
				idOb = shpLib.DBFReadIntegerAttribute(wydzBlDbf, i, idObField);
				pow = shpLib.DBFReadDoubleAttribute(wydzBlDbf, i, powField);
				maxPow = shpLib.DBFReadDoubleAttribute(wydzBlDbf, i, maxPowField);
				maxSzer = shpLib.DBFReadIntegerAttribute(wydzBlDbf, i, maxSzerField);
				nrOst = shpLib.DBFReadIntegerAttribute(wydzBlDbf, i, blNrOstField);
				nrOstAdd = shpLib.DBFReadIntegerAttribute(wydzBlDbf, i, blNrOstAddField);
				nrObr = shpLib.DBFReadIntegerAttribute(wydzBlDbf, i, blNrObrField);
				rebnia = shpLib.DBFReadStringAttribute(wydzBlDbf, i, rebniaField);
				perpX = new double[shape.nVertices];
				perpY = new double[shape.nVertices];
				perpM = new double[shape.nVertices];
				perpN = new double[shape.nVertices];
				// Case 1: a block within MAX_POW, or with both limits zero, is written whole as
				// part 1. The case tests are separate if statements, not else-if chains.
				if (pow <= maxPow || (maxPow == 0.0 && maxSzer == 0))
				{
					shpLib.SHPWriteObject(tempShp, -1, shape);
					RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
					shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
					shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, 1);
					shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
					recordNo++;
				}
				// Case 2: up to twice MAX_POW, the block is cut once into two halves of the
				// sub-shape area, since area / 20000 is half of area / 10000. A block with no
				// matching line is dropped, because continue skips the rest of the loop body,
				// including the later cases and the progress report.
				if (pow > maxPow && pow <= 2.0 * maxPow)
				{
					PredicateStringFinderComparer = nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString();
					found = Array.FindAll<SHPObjectExt>(ostLines, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (found == null || found.Length == 0)
					{
						continue;
					}
					lineX1 = found[0].SHP.padfX[0];
					lineX2 = found[0].SHP.padfX[1];
					lineY1 = found[0].SHP.padfY[0];
					lineY2 = found[0].SHP.padfY[1];
					scale = 100.0 * Geom.Distance2D(shape.dfXMin, shape.dfYMin, shape.dfXMax, shape.dfYMax) / Geom.Distance2D(lineX1, lineY1, lineX2, lineY2);
					if (!Geom.ScaleSegment(ref lineX1, ref lineY1, ref lineX2, ref lineY2, scale, ref lineM, ref lineN))
					{
						return false;
					}
					for (int j = 0; j < shape.nVertices; j++)
					{
						Geom.GetPerpOnSegment(lineX1, lineY1, lineX2, lineY2, shape.padfX[j], shape.padfY[j], ref perpX[j], ref perpY[j], ref perpM[j], ref perpN[j]);
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					startIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX1, lineY1, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							startIdx = j;
						}
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					endIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX2, lineY2, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							endIdx = j;
						}
					}
					cutLineLen = Geom.Distance2D(shape.padfX[startIdx], shape.padfY[startIdx], shape.padfX[endIdx], shape.padfY[endIdx]);
					segmX2 = shape.padfX[startIdx];
					segmY2 = shape.padfY[startIdx];
					cutPoly = null;
					restPoly = null;
					cutPolySub = null;
					restPolySub = null;
					lastLDist = 1.7976931348623157E+308;
					lastRDist = 1.7976931348623157E+308;
					if (!Geom.IsLeft(new PointX(lineX1, lineY1), new PointX(lineX2, lineY2), new PointX(segmX2, segmY2)))
					{
						Geom.Swap(ref perpX[startIdx], ref segmX2);
						Geom.Swap(ref perpY[startIdx], ref segmY2);
					}
					Geom.ReIndexRingVertices(ref shape);
					Geom.ReIndexRingVertices(ref subShape);
					shift = 0.0;
					// maxSzer is the largest double and no ostPoly is given, so only the area
					// search decides. On success the parts are written with NR_DZ 1 and 2; if the
					// shift runs out, the block is written whole.
					if (SplitPoly(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, Geom.GetSHPArea(subShape) / 20000.0, Geom.GetSHPArea(subShape) / 20000.0, ref shift, shape, subShape, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, 1.7976931348623157E+308, null, ref isPowMet, false, cutLineLen))
					{
						if (cutPoly != null)
						{
							shpLib.SHPWriteObject(tempShp, -1, cutPoly);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, 1);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
						}
						if (restPoly != null)
						{
							shpLib.SHPWriteObject(tempShp, -1, restPoly);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, 2);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
						}
					}
					else
					{
						shpLib.SHPWriteObject(tempShp, -1, shape);
						RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
						shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
						shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, 1);
						shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
						recordNo++;
					}
				}
				// Cases 3 and 4 apply above twice MAX_POW and differ only in the number of REBNIA
				// entries.
				string[] rebnie = rebnia.Split(new char[]
				{
					','
				});
				if (pow > 2.0 * maxPow && rebnie != null && rebnie.Length == 1)
				{
					PredicateStringFinderComparer = nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString();
					found = Array.FindAll<SHPObjectExt>(ostLines, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (found == null || found.Length == 0)
					{
						continue;
					}
					ostPolyFound = Array.FindAll<SHPObjectExt>(ostPolys, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (ostPolyFound == null || ostPolyFound.Length == 0)
					{
						continue;
					}
					lineX1 = found[0].SHP.padfX[0];
					lineX2 = found[0].SHP.padfX[1];
					lineY1 = found[0].SHP.padfY[0];
					lineY2 = found[0].SHP.padfY[1];
					scale = 100.0 * Geom.Distance2D(shape.dfXMin, shape.dfYMin, shape.dfXMax, shape.dfYMax) / Geom.Distance2D(lineX1, lineY1, lineX2, lineY2);
					if (!Geom.ScaleSegment(ref lineX1, ref lineY1, ref lineX2, ref lineY2, scale, ref lineM, ref lineN))
					{
						return false;
					}
					for (int j = 0; j < shape.nVertices; j++)
					{
						Geom.GetPerpOnSegment(lineX1, lineY1, lineX2, lineY2, shape.padfX[j], shape.padfY[j], ref perpX[j], ref perpY[j], ref perpM[j], ref perpN[j]);
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					startIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX1, lineY1, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							startIdx = j;
						}
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					endIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX2, lineY2, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							endIdx = j;
						}
					}
					cutLineLen = Geom.Distance2D(shape.padfX[startIdx], shape.padfY[startIdx], shape.padfX[endIdx], shape.padfY[endIdx]);
					cutPoly = null;
					restPoly = null;
					restPolySub = null;
					cutPolySub = null;
					lastLDist = 1.7976931348623157E+308;
					lastRDist = 1.7976931348623157E+308;
					// partsCount bounds the number of passes. It is the larger of the whole
					// MAX_POW units in POW and the whole MAX_SZER widths in cutLineLen. Example:
					// POW 7.5 with MAX_POW 2, and cutLineLen 130 with MAX_SZER 40, give max(3, 3)
					// = 3 passes. A POW above twice MAX_POW gives at least two.
					int partsCount = (int)(pow / maxPow);
					int widthParts = (int)(cutLineLen / maxSzer);
					partsCount = Math.Max(partsCount, widthParts);
					segmX2 = shape.padfX[startIdx];
					segmY2 = shape.padfY[startIdx];
					int partNo = 1;
					if (!Geom.IsLeft(new PointX(lineX1, lineY1), new PointX(lineX2, lineY2), new PointX(segmX2, segmY2)))
					{
						Geom.Swap(ref perpX[startIdx], ref segmX2);
						Geom.Swap(ref perpY[startIdx], ref segmY2);
					}
					Geom.ReIndexRingVertices(ref shape);
					Geom.ReIndexRingVertices(ref subShape);
					isPowMet = true;
					shift = 0.0;
					// Each pass either writes the remainder and stops once the sub-shape is within
					// MAX_POW, or cuts one strip. On the last pass the remainder left after the
					// cut is written too, so it is not lost when partsCount runs out.
					for (int k = 0; k < partsCount; k++)
					{
						if (Geom.GetSHPArea(subShape) / 10000.0 <= maxPow)
						{
							shpLib.SHPWriteObject(tempShp, -1, shape);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
							break;
						}
						// shift carries over between the cuts of one block and is reset to 0 only
						// per block, so each search continues from the previous cut.
						if (SplitPoly(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, maxPow - 0.05, Geom.GetSHPArea(subShape) / 10000.0 - maxPow + 0.05, ref shift, shape, subShape, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, (double)maxSzer, ostPolyFound[0].SHP, ref isPowMet, false, cutLineLen))
						{
							shpLib.SHPWriteObject(tempShp, -1, cutPoly);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, isPowMet ? "POW" : "SZER");
							recordNo++;
							if (k == partsCount - 1 && restPoly != null)
							{
								shpLib.SHPWriteObject(tempShp, -1, restPoly);
								RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, isPowMet ? "POW" : "SZER");
								recordNo++;
							}
							lastRDist = (lastLDist = 1.7976931348623157E+308);
							shape = restPoly;
							subShape = restPolySub;
							Geom.ReIndexRingVertices(ref shape);
							Geom.ReIndexRingVertices(ref subShape);
							GC.Collect();
							GC.WaitForPendingFinalizers();
						}
						else
						{
							// A false result means the shift ran past cutLineLen, so the current
							// remainder is written as the last part.
							if (shape == null)
							{
								break;
							}
							shpLib.SHPWriteObject(tempShp, -1, shape);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
							break;
						}
						isPowMet = true;
					}
				}
				if (pow > 2.0 * maxPow && rebnie != null && rebnie.Length > 1)
				{
					// DataTable.Select with a filter expression returns the matching rows, or an
					// empty array when none match. rebPolys keeps the linked polygons that have
					// exactly one match each, as in RecutSingleBlock.
					rebRows = rTable.Select(string.Format("ID_OB = {0}", idOb));
					if (rebRows != null)
					{
						rebPolys = new SHPObjectExt[rebRows.Length];
						int rebCount = 0;
						foreach (DataRow dataRow in rebRows)
						{
							PredicateNumFinderComparer = int.Parse((dataRow.IsNull(1) ? "-1" : dataRow.ItemArray[1].ToString()), NumberStyles.Number);
							found = Array.FindAll<SHPObjectExt>(wydzPolys, new Predicate<SHPObjectExt>(PredicateNumFinder));
							if (found != null && found.Length == 1)
							{
								rebPolys[rebCount++] = found[0];
							}
						}
						Array.Resize<SHPObjectExt>(ref rebPolys, rebCount);
						found = null;
					}
					rebRows = null;
					PredicateStringFinderComparer = nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString();
					found = Array.FindAll<SHPObjectExt>(ostLines, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (found == null || found.Length == 0)
					{
						continue;
					}
					ostPolyFound = Array.FindAll<SHPObjectExt>(ostPolys, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (ostPolyFound == null || ostPolyFound.Length == 0)
					{
						continue;
					}
					lineX1 = found[0].SHP.padfX[0];
					lineX2 = found[0].SHP.padfX[1];
					lineY1 = found[0].SHP.padfY[0];
					lineY2 = found[0].SHP.padfY[1];
					scale = 100.0 * Geom.Distance2D(shape.dfXMin, shape.dfYMin, shape.dfXMax, shape.dfYMax) / Geom.Distance2D(lineX1, lineY1, lineX2, lineY2);
					if (!Geom.ScaleSegment(ref lineX1, ref lineY1, ref lineX2, ref lineY2, scale, ref lineM, ref lineN))
					{
						return false;
					}
					for (int j = 0; j < shape.nVertices; j++)
					{
						Geom.GetPerpOnSegment(lineX1, lineY1, lineX2, lineY2, shape.padfX[j], shape.padfY[j], ref perpX[j], ref perpY[j], ref perpM[j], ref perpN[j]);
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					startIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX1, lineY1, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							startIdx = j;
						}
					}
					minDist = 1.7976931348623157E+308;
					dist = -1.7976931348623157E+308;
					endIdx = -1;
					for (int j = 0; j < shape.nVertices; j++)
					{
						dist = Geom.Distance2D(lineX2, lineY2, perpX[j], perpY[j]);
						if (dist <= minDist)
						{
							minDist = dist;
							endIdx = j;
						}
					}
					cutLineLen = Geom.Distance2D(shape.padfX[startIdx], shape.padfY[startIdx], shape.padfX[endIdx], shape.padfY[endIdx]);
					cutPoly = null;
					restPoly = null;
					restPolySub = null;
					cutPolySub = null;
					lastLDist = 1.7976931348623157E+308;
					lastRDist = 1.7976931348623157E+308;
					int partsCount = (int)(pow / maxPow);
					int widthParts = (int)(cutLineLen / maxSzer);
					partsCount = Math.Max(partsCount, widthParts);
					segmX2 = shape.padfX[startIdx];
					segmY2 = shape.padfY[startIdx];
					int partNo = 1;
					if (!Geom.IsLeft(new PointX(lineX1, lineY1), new PointX(lineX2, lineY2), new PointX(segmX2, segmY2)))
					{
						Geom.Swap(ref perpX[startIdx], ref segmX2);
						Geom.Swap(ref perpY[startIdx], ref segmY2);
					}
					Geom.ReIndexRingVertices(ref shape);
					Geom.ReIndexRingVertices(ref subShape);
					isPowMet = true;
					shift = 0.0;
					lastShift = 0.0;
					double rebMaxPow = 0.0;
					double rebMaxSzer = 0.0;
					for (int k = 0; k < partsCount; k++)
					{
						if (Geom.GetSHPArea(subShape) / 10000.0 <= maxPow)
						{
							if (shape == null)
							{
								break;
							}
							shpLib.SHPWriteObject(tempShp, -1, shape);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							// In this case each output record's MAX_POW and MAX_SZER are
							// overwritten with the averages from the latest SplitPolyExt success,
							// with MAX_SZER rounded up. Before the first success both are 0.
							shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, maxPowField, rebMaxPow);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, maxSzerField, (int)Math.Ceiling(rebMaxSzer));
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
							break;
						}
						if (SplitPolyExt(perpX[startIdx], perpY[startIdx], segmX2, segmY2, perpM[startIdx], perpN[startIdx], lineX1, lineY1, lineX2, lineY2, lineM, lineN, minDist, scale, maxPow - 0.05, Geom.GetSHPArea(subShape) / 10000.0 - maxPow + 0.05, ref shift, shape, subShape, out cutPoly, out restPoly, out cutPolySub, out restPolySub, ref lastLDist, ref lastRDist, maxSzer, ostPolyFound[0].SHP, ref isPowMet, false, cutLineLen, ref rebPolys, ref rebMaxPow, ref rebMaxSzer, lastShift))
						{
							shpLib.SHPWriteObject(tempShp, -1, cutPoly);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, maxPowField, rebMaxPow);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, maxSzerField, (int)Math.Ceiling(rebMaxSzer));
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, isPowMet ? "POW" : "SZER");
							recordNo++;
							if (k == partsCount - 1 && restPoly != null)
							{
								// The remainder written after the last cut is marked POW however
								// that cut was chosen.
								isPowMet = true;
								shpLib.SHPWriteObject(tempShp, -1, restPoly);
								RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
								shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, maxPowField, rebMaxPow);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, maxSzerField, (int)Math.Ceiling(rebMaxSzer));
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
								shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
								shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, isPowMet ? "POW" : "SZER");
								recordNo++;
							}
							lastRDist = (lastLDist = 1.7976931348623157E+308);
							shape = restPoly;
							subShape = restPolySub;
							Geom.ReIndexRingVertices(ref shape);
							Geom.ReIndexRingVertices(ref subShape);
							// lastShift remembers where this cut was made, so the next
							// SplitPolyExt counts only the uncut linked polygons lying between
							// this cut and the next.
							lastShift = shift;
							GC.Collect();
							GC.WaitForPendingFinalizers();
						}
						else
						{
							if (shape == null)
							{
								break;
							}
							shpLib.SHPWriteObject(tempShp, -1, shape);
							RewriteDBFRecord(wydzBlDbf, tempDbf, i, recordNo);
							shpLib.DBFWriteDoubleAttribute(tempDbf, recordNo, maxPowField, rebMaxPow);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, maxSzerField, (int)Math.Ceiling(rebMaxSzer));
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount, 0);
							shpLib.DBFWriteIntegerAttribute(tempDbf, recordNo, blFieldCount + 1, partNo++);
							shpLib.DBFWriteStringAttribute(tempDbf, recordNo, blFieldCount + 2, "POW");
							recordNo++;
							break;
						}
						isPowMet = true;
					}
				}
				ostPolyFound = null;
				found = null;
				progress.ProgressValue = i * 100 / blCount;
				if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
				{
					LayerCreateProgressChange(this, progress);
				}
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			shpLib.SHPClose(tempShp);
			shpLib.DBFClose(tempDbf);
			shpLib.SHPClose(ostLinShp);
			shpLib.DBFClose(ostLinDbf);
			shpLib.SHPClose(wydzBlShp);
			shpLib.DBFClose(wydzBlDbf);
			shpLib.SHPClose(wydzBlSubShp);
			shpLib.DBFClose(wydzBlRDbf);
			shpLib.SHPClose(wydzPolShp);
			shpLib.DBFClose(wydzPolDbf);
			// Drops the references held by the lookup arrays before the forced collection that
			// precedes the native stages.
			if (ostPolys != null)
			{
				for (int i = 0; i < ostPolys.Length; i++)
				{
					ostPolys[i] = null;
				}
			}
			ostPolys = null;
			if (ostLines != null)
			{
				for (int i = 0; i < ostLines.Length; i++)
				{
					ostLines[i] = null;
				}
			}
			ostLines = null;
			if (wydzPolys != null)
			{
				for (int i = 0; i < wydzPolys.Length; i++)
				{
					wydzPolys[i] = null;
				}
			}
			wydzPolys = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();
			if (!CutBlocksFinal(tempFile, ostLinesFile, wydzPolFile, ostPolFile, destName))
			{
				return false;
			}
			progress.ProgressInfo = progressInfo + " - etap 7/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			bool linesOk = true;
			if (cutLayerWithLines)
			{
				linesOk = ReevaluatePasZrebAreasByLines(destName, linesLayerName);
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// Stage 8 runs without earlier areas, so each ID_ADRES group is rebalanced to its own
			// POW1.
			return linesOk && AreaRecalculate(destName, null);
		}
		/// <summary>
		/// Stages 3 to 6, shared by both paths, turn the temporary strip layer into destName. Stage
		/// 3 clips it against wydzPolFile with ClipLayers. Stage 4 drops slivers, groups pieces by
		/// Str and writes them to a fixed 25-field layer, attaching small pieces to touching larger
		/// ones. Stage 5 aggregates the runs listed in indexesToAggregate. Stage 6 copies each
		/// aggregated polygon to destName with IS_HAL and IS_AC taken from touching flagged
		/// polygons of wydzPolFile.
		/// </summary>
		private bool CutBlocksFinal(string tempDestName, string ostLinesFile, string wydzPolFile, string ostPolFile, string destName)
		{
			progress.ProgressInfo = progressInfo + " - etap 3/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// The intermediate files live in the temp folder and add one, two and three
			// underscores to the destination's base name.
			string clippedFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + "_.shp";
			int libResult = 1;
			try
			{
				// Subscribing wraps ProgressCallbackHandler in the callback event's delegate
				// field, and that delegate is what ClipLayers receives.
				callback += new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
				libResult = ClipLayers(tempDestName, wydzPolFile, clippedFile, 0, 100, 5, callback);
			}
			catch (DllNotFoundException ex)
			{
				Logger.Error("Brak biblioteki PolygonClipper", ex);
				throw new LayerGeneratorException("Brak biblioteki PolygonClipper", ex);
			}
			catch (Exception ex2)
			{
				Logger.Error("Błąd biblioteki PolygonClipper", ex2);
				throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", ex2);
			}
			finally
			{
				DeleteLayer(tempDestName);
				// Removing a newly created delegate instance works because delegates compare equal
				// by target and method.
				callback -= new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
			progress.ProgressInfo = progressInfo + " - etap 4/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			string toAggregateFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + "__.shp";
			SHPHandle outShp = shpLib.SHPCreate(toAggregateFile, 5);
			if (outShp == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + toAggregateFile);
				return false;
			}
			DBFHandle outDbf = shpLib.DBFCreate(toAggregateFile);
			if (outDbf == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + toAggregateFile);
				shpLib.SHPClose(outShp);
				return false;
			}
			// Columns are written later by position. Column 0 ID_OB gets a running number, 6 POW
			// the area, 19 NR_OBR is parsed from Str, 20 and 21 come from the key in Extra3, 23
			// EXTRA holds the key itself and 24 POW1. Columns 9 to 15 and 22 are not written in
			// this stage; IS_HAL and IS_AC are set in stage 6.
			shpLib.DBFAddField(outDbf, "ID_OB", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "ADR_FOR", DBFFieldType.FTString, 50, 0);
			shpLib.DBFAddField(outDbf, "NR_DZ", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "STATUS", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(outDbf, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "ID_BL", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "POW", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(outDbf, "IS_O_WYDZ", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(outDbf, "IS_O_BL", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(outDbf, "IS_HAL", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(outDbf, "IS_AC", DBFFieldType.FTInteger, 1, 0);
			shpLib.DBFAddField(outDbf, "ZAPAS", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "PROC", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "R", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(outDbf, "R_BL", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(outDbf, "GOSP", DBFFieldType.FTString, 50, 0);
			shpLib.DBFAddField(outDbf, "METODA", DBFFieldType.FTString, 10, 0);
			shpLib.DBFAddField(outDbf, "MAX_SZER", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "MAX_POW", DBFFieldType.FTDouble, 16, 2);
			shpLib.DBFAddField(outDbf, "NR_OBR", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "NR_OST", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "NR_OST_ADD", DBFFieldType.FTInteger, 10, 0);
			shpLib.DBFAddField(outDbf, "REBNIA", DBFFieldType.FTString, 10, 0);
			shpLib.DBFAddField(outDbf, "EXTRA", DBFFieldType.FTString, 50, 0);
			shpLib.DBFAddField(outDbf, "POW1", DBFFieldType.FTDouble, 16, 2);
			SHPHandle srcShp = shpLib.SHPOpen(clippedFile, FileMode.Open, FileAccess.Read);
			if (srcShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + clippedFile);
				shpLib.SHPClose(outShp);
				shpLib.DBFClose(outDbf);
				return false;
			}
			DBFHandle srcDbf = shpLib.DBFOpen(clippedFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (srcDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + clippedFile);
				shpLib.SHPClose(srcShp);
				shpLib.SHPClose(outShp);
				shpLib.DBFClose(outDbf);
				return false;
			}
			double[] minBounds = new double[4];
			double[] maxBounds = new double[4];
			int shapeType = 0;
			int recordCount = 0;
			shpLib.SHPGetInfo(srcShp, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
			int adrLesField = -1;
			int nrDzField = -1;
			int idAdresField = -1;
			int idObField = -1;
			int status1Field = -1;
			int isOField = -1;
			int metodaField = -1;
			int maxPowField = -1;
			int maxSzerField = -1;
			int nrObrField = -1;
			int nrOstField = -1;
			int nrOstAddField = -1;
			int pow1Field = -1;
			int fieldCount = shpLib.DBFGetFieldCount(srcDbf);
			string fieldName = "";
			int fieldWidth = 0;
			int fieldDecimals = 0;
			for (int i = 0; i < fieldCount; i++)
			{
				shpLib.DBFGetFieldInfo(srcDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("ADR_LES") == 0)
				{
					adrLesField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_DZ") == 0)
				{
					nrDzField = i;
				}
				if (fieldName.ToUpper().CompareTo("ID_ADRES") == 0)
				{
					idAdresField = i;
				}
				if (fieldName.ToUpper().CompareTo("ID_OB") == 0)
				{
					idObField = i;
				}
				if (fieldName.ToUpper().CompareTo("IS_O") == 0)
				{
					isOField = i;
				}
				if (fieldName.ToUpper().CompareTo("STATUS1") == 0)
				{
					status1Field = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					nrObrField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					nrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					nrOstAddField = i;
				}
				if (fieldName.ToUpper().CompareTo("METODA") == 0)
				{
					metodaField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_POW") == 0)
				{
					maxPowField = i;
				}
				if (fieldName.ToUpper().CompareTo("MAX_SZER") == 0)
				{
					maxSzerField = i;
				}
				if (fieldName.ToUpper().CompareTo("POW1") == 0)
				{
					pow1Field = i;
				}
			}
			int nrObr = -1;
			int nrOst = -1;
			int nrOstAdd = -1;
			int nrDz = -1;
			int idAdres = -1;
			int idOb = -1;
			int isO = -1;
			int maxSzer = -1;
			string adrLes = "";
			string status = "";
			string metoda = "";
			SHPObject shape = null;
			double area = 0.0;
			double perimeter = 0.0;
			double maxPow = 0.0;
			double pow1 = 0.0;
			List<SHPObjectExt> polys = new List<SHPObjectExt>();
			for (int i = 0; i < recordCount; i++)
			{
				shape = shpLib.SHPReadObject(srcShp, i);
				area = Geom.GetSHPArea(shape);
				perimeter = Geom.GetSHPPerimeter(shape);
				// Sliver filter: the ratio of area to perimeter must exceed a threshold just under
				// 0.01. A 100 by 0.01 rectangle has area 1 and perimeter about 200, a ratio of
				// 0.005, and is dropped. A 100 by 1 rectangle has a ratio of about 0.495 and is
				// kept.
				if (area / perimeter > 0.0099999997764825821)
				{
					adrLes = shpLib.DBFReadStringAttribute(srcDbf, i, adrLesField);
					nrDz = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrDzField);
					idAdres = shpLib.DBFReadIntegerAttribute(srcDbf, i, idAdresField);
					idOb = shpLib.DBFReadIntegerAttribute(srcDbf, i, idObField);
					isO = shpLib.DBFReadIntegerAttribute(srcDbf, i, isOField);
					status = shpLib.DBFReadStringAttribute(srcDbf, i, status1Field);
					nrObr = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrObrField);
					nrOst = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrOstField);
					nrOstAdd = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrOstAddField);
					metoda = shpLib.DBFReadStringAttribute(srcDbf, i, metodaField);
					maxSzer = shpLib.DBFReadIntegerAttribute(srcDbf, i, maxSzerField);
					maxPow = shpLib.DBFReadDoubleAttribute(srcDbf, i, maxPowField);
					pow1 = shpLib.DBFReadDoubleAttribute(srcDbf, i, pow1Field);
					// The raw area is stored as a string. Later writes read Extra back with
					// double.Parse and split Extra3 on '@'. ToString and Parse both use the
					// current culture, so the round trip of the area holds.
					polys.Add(new SHPObjectExt(shape, adrLes, area.ToString(), nrDz, idAdres, idOb, status, isO, nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString(), metoda, maxSzer, maxPow, pow1));
				}
			}
			SHPObjectExt.CmpByStr = true;
			// The grouping below treats each run of equal Str as one group, so it relies on this
			// sort to make equal values adjacent.
			polys.Sort();
			List<SHPObjectExt> group = new List<SHPObjectExt>();
			int counter = 0;
			// At least one piece must survive the sliver filter, because polys[0] is read before
			// the loop.
			string currentStr = polys[0].Str;
			group.Add(polys[0]);
			// Run boundaries for Aggregate. The list starts with 0 and receives the next record
			// number each time a run is written. A plain piece forms a run of one, and a larger
			// piece forms one run with the small pieces written right after it. Example: records
			// 0, 1 and 2, with 1 and 2 attached to 0, add 3, giving 0 and 3.
			List<int> indexesToAggregate = new List<int>();
			indexesToAggregate.Add(0);
			List<int> smallPolysIndices = new List<int>();
			string[] parts = null;
			for (int i = 1; i < polys.Count; i++)
			{
				// A new Str closes the current group. With no small piece, every piece is written
				// as its own run; otherwise MakeAdvancedPoly writes the group.
				if (currentStr != polys[i].Str)
				{
					for (int j = 0; j < group.Count; j++)
					{
						// A piece counts as small when the raw area stored in Extra is at most
						// smallPolyArea. The indexes collected are positions within the group.
						if (double.Parse(group[j].Extra, NumberStyles.Number) <= smallPolyArea)
						{
							smallPolysIndices.Add(j);
						}
					}
					if (smallPolysIndices.Count <= 0)
					{
						foreach (SHPObjectExt poly in group)
						{
							shpLib.SHPWriteObject(outShp, -1, poly.SHP);
							// Column 0 gets counter + 1, a 1-based running number across the whole
							// output.
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 0, counter + 1);
							shpLib.DBFWriteStringAttribute(outDbf, counter, 1, poly.Str);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 2, poly.Num);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 3, 0);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 4, poly.Num2);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 5, poly.Num3);
							shpLib.DBFWriteDoubleAttribute(outDbf, counter, 6, double.Parse(poly.Extra, NumberStyles.Number) / 10000.0);
							// IS_O_WYDZ is 1 only when Extra2 equals O, ignoring case.
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 7, (poly.Extra2.ToUpper() == "O") ? 1 : 0);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 8, poly.Num4);
							shpLib.DBFWriteStringAttribute(outDbf, counter, 16, poly.Extra4);
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 17, poly.Num5);
							shpLib.DBFWriteDoubleAttribute(outDbf, counter, 18, poly.Num6);
							// NR_OBR is the item at position 3 of Str split on '-' as returned by
							// DerLayer.GetStringDataAt, parsed as an integer.
							shpLib.DBFWriteIntegerAttribute(outDbf, counter, 19, int.Parse(DerLayer.GetStringDataAt(poly.Str, 3, "-"), NumberStyles.Number));
							parts = poly.Extra3.Split(new char[]
							{
								'@'
							});
							// Split never returns null or null elements, so parts[0] always
							// exists. parts[1] needs at least one '@' in Extra3.
							if (parts != null && parts[0] != null)
							{
								shpLib.DBFWriteIntegerAttribute(outDbf, counter, 20, int.Parse(parts[0], NumberStyles.Number));
							}
							if (parts != null && parts[1] != null)
							{
								shpLib.DBFWriteIntegerAttribute(outDbf, counter, 21, int.Parse(parts[1], NumberStyles.Number));
							}
							shpLib.DBFWriteStringAttribute(outDbf, counter, 23, poly.Extra3);
							shpLib.DBFWriteDoubleAttribute(outDbf, counter, 24, poly.Num7);
							counter++;
							indexesToAggregate.Add(counter);
						}
					}
					else
					{
						MakeAdvancedPoly(outShp, outDbf, group, smallPolysIndices, ref counter, ref indexesToAggregate);
					}
					currentStr = polys[i].Str;
					group.Clear();
					group.Add(polys[i]);
					smallPolysIndices.Clear();
				}
				else
				{
					group.Add(polys[i]);
				}
				progress.ProgressValue = i * 100 / polys.Count;
				if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
				{
					LayerCreateProgressChange(this, progress);
				}
			}
			// Closes the last group the same way, since the loop only closes a group when the next
			// Str differs.
			for (int j = 0; j < group.Count; j++)
			{
				if (double.Parse(group[j].Extra, NumberStyles.Number) <= smallPolyArea)
				{
					smallPolysIndices.Add(j);
				}
			}
			if (smallPolysIndices.Count <= 0)
			{
				foreach (SHPObjectExt poly in group)
				{
					shpLib.SHPWriteObject(outShp, -1, poly.SHP);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 0, counter + 1);
					shpLib.DBFWriteStringAttribute(outDbf, counter, 1, poly.Str);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 2, poly.Num);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 3, 0);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 4, poly.Num2);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 5, poly.Num3);
					shpLib.DBFWriteDoubleAttribute(outDbf, counter, 6, double.Parse(poly.Extra, NumberStyles.Number) / 10000.0);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 7, (poly.Extra2.ToUpper() == "O") ? 1 : 0);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 8, poly.Num4);
					shpLib.DBFWriteStringAttribute(outDbf, counter, 16, poly.Extra4);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 17, poly.Num5);
					shpLib.DBFWriteDoubleAttribute(outDbf, counter, 18, poly.Num6);
					shpLib.DBFWriteIntegerAttribute(outDbf, counter, 19, int.Parse(DerLayer.GetStringDataAt(poly.Str, 3, "-"), NumberStyles.Number));
					parts = poly.Extra3.Split(new char[]
					{
						'@'
					});
					if (parts != null && parts[0] != null)
					{
						shpLib.DBFWriteIntegerAttribute(outDbf, counter, 20, int.Parse(parts[0], NumberStyles.Number));
					}
					if (parts != null && parts[1] != null)
					{
						shpLib.DBFWriteIntegerAttribute(outDbf, counter, 21, int.Parse(parts[1], NumberStyles.Number));
					}
					shpLib.DBFWriteStringAttribute(outDbf, counter, 23, poly.Extra3);
					shpLib.DBFWriteDoubleAttribute(outDbf, counter, 24, poly.Num7);
					counter++;
					indexesToAggregate.Add(counter);
				}
			}
			else
			{
				MakeAdvancedPoly(outShp, outDbf, group, smallPolysIndices, ref counter, ref indexesToAggregate);
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			shpLib.SHPClose(srcShp);
			shpLib.DBFClose(srcDbf);
			shpLib.SHPClose(outShp);
			shpLib.DBFClose(outDbf);
			// The clipped layer is no longer needed once toAggregateFile has been written.
			DeleteLayer(clippedFile);
			progress.ProgressInfo = progressInfo + " - etap 5/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			string aggregatedFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(destName) + "___.shp";
			try
			{
				callback += new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
				// The array of boundaries and its count go to PolygonLayer.Aggregate. A result of
				// zero or less makes the method return false once cleanup has run.
				libResult = PolygonLayer.Aggregate(toAggregateFile, aggregatedFile, indexesToAggregate.ToArray(), indexesToAggregate.Count, 0, callback);
			}
			catch (DllNotFoundException ex3)
			{
				Logger.Error("Brak biblioteki PolygonClipper", ex3);
				throw new LayerGeneratorException("Brak biblioteki PolygonClipper", ex3);
			}
			catch (Exception ex4)
			{
				Logger.Error("Błąd biblioteki PolygonClipper", ex4);
				throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", ex4);
			}
			finally
			{
				DeleteLayer(toAggregateFile);
				callback -= new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
			}
			indexesToAggregate = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();
			if (libResult <= 0)
			{
				return false;
			}
			progress.ProgressInfo = progressInfo + " - etap 6/8";
			progress.ProgressValue = 0;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			// Stage 6 first collects neighbour candidates from wydzPolFile, then reloads the
			// reference lines, then rewrites the aggregated layer into destName.
			srcShp = shpLib.SHPOpen(wydzPolFile, FileMode.Open, FileAccess.Read);
			if (srcShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + wydzPolFile);
				return false;
			}
			srcDbf = shpLib.DBFOpen(wydzPolFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (srcDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + wydzPolFile);
				shpLib.SHPClose(srcShp);
				return false;
			}
			shpLib.SHPGetInfo(srcShp, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
			int isAcField = -1;
			int isHalField = -1;
			int statusField = -1;
			for (int i = 0; i < shpLib.DBFGetFieldCount(srcDbf); i++)
			{
				shpLib.DBFGetFieldInfo(srcDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("IS_AC") == 0)
				{
					isAcField = i;
				}
				if (fieldName.ToUpper().CompareTo("IS_HAL") == 0)
				{
					isHalField = i;
				}
				if (fieldName.ToUpper().CompareTo("STATUS") == 0)
				{
					statusField = i;
				}
			}
			if (isHalField == -1 || isAcField == -1 || statusField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + wydzPolFile);
				shpLib.SHPClose(srcShp);
				shpLib.DBFClose(srcDbf);
				return false;
			}
			SHPObject[] wydzShapes = new SHPObject[recordCount];
			for (int i = 0; i < recordCount; i++)
			{
				wydzShapes[i] = shpLib.SHPReadObject(srcShp, i);
			}
			// After sorting, attributes are read through nShapeId, because the sort reorders the
			// array.
			Array.Sort<SHPObject>(wydzShapes);
			int isHal = -1;
			int isAc = -1;
			status = "";
			List<SHPObjectExt> neighbours = new List<SHPObjectExt>();
			for (int i = 0; i < wydzShapes.Length; i++)
			{
				isHal = shpLib.DBFReadIntegerAttribute(srcDbf, wydzShapes[i].nShapeId, isHalField);
				isAc = shpLib.DBFReadIntegerAttribute(srcDbf, wydzShapes[i].nShapeId, isAcField);
				status = shpLib.DBFReadStringAttribute(srcDbf, wydzShapes[i].nShapeId, statusField);
				// A polygon becomes a neighbour candidate when IS_HAL is 1, or when IS_AC is 1 and
				// STATUS is neither O nor P in any case. It is stored with DBF column 2 (by
				// position) as Str, IS_HAL as Num and IS_AC as Num2, which the loop below reads
				// back.
				if (isHal == 1 || (isAc == 1 && status.ToUpper() != "O" && status.ToUpper() != "P"))
				{
					neighbours.Add(new SHPObjectExt(wydzShapes[i], shpLib.DBFReadStringAttribute(srcDbf, wydzShapes[i].nShapeId, 2), "", isHal, isAc, -1, "", -1, ""));
				}
			}
			wydzShapes = null;
			shpLib.SHPClose(srcShp);
			shpLib.DBFClose(srcDbf);
			srcShp = shpLib.SHPOpen(ostLinesFile, FileMode.Open, FileAccess.Read);
			if (srcShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + ostLinesFile);
				return false;
			}
			srcDbf = shpLib.DBFOpen(ostLinesFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (srcDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + ostLinesFile);
				shpLib.SHPClose(srcShp);
				return false;
			}
			shpLib.SHPGetInfo(srcShp, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
			for (int i = 0; i < shpLib.DBFGetFieldCount(srcDbf); i++)
			{
				shpLib.DBFGetFieldInfo(srcDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("NR_OBR") == 0)
				{
					nrObrField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST") == 0)
				{
					nrOstField = i;
				}
				if (fieldName.ToUpper().CompareTo("NR_OST_ADD") == 0)
				{
					nrOstAddField = i;
				}
			}
			if (nrOstField == -1 || nrOstAddField == -1 || nrObrField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + ostLinesFile);
				shpLib.SHPClose(srcShp);
				shpLib.DBFClose(srcDbf);
				return false;
			}
			SHPObjectExt[] ostLines = new SHPObjectExt[recordCount];
			for (int i = 0; i < recordCount; i++)
			{
				nrOst = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrOstField);
				nrOstAdd = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrOstAddField);
				nrObr = shpLib.DBFReadIntegerAttribute(srcDbf, i, nrObrField);
				// Lines are keyed by the same NR_OST@NR_OST_ADD@NR_OBR string that stage 4 wrote
				// into EXTRA, so each aggregated polygon finds its own reference line.
				ostLines[i] = new SHPObjectExt(shpLib.SHPReadObject(srcShp, i), nrOst.ToString() + "@" + nrOstAdd.ToString() + "@" + nrObr.ToString(), "", -1);
			}
			shpLib.SHPClose(srcShp);
			shpLib.DBFClose(srcDbf);
			srcShp = shpLib.SHPOpen(aggregatedFile, FileMode.Open, FileAccess.Read);
			if (srcShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + aggregatedFile);
				return false;
			}
			srcDbf = shpLib.DBFOpen(aggregatedFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (srcDbf == null)
			{
				Logger.Error("Błąd otwarcia pliku DBF " + aggregatedFile);
				shpLib.SHPClose(srcShp);
				return false;
			}
			shpLib.SHPGetInfo(srcShp, ref recordCount, ref shapeType, ref minBounds, ref maxBounds);
			int extraField = -1;
			isHalField = -1;
			isAcField = -1;
			for (int i = 0; i < shpLib.DBFGetFieldCount(srcDbf); i++)
			{
				shpLib.DBFGetFieldInfo(srcDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
				if (fieldName.ToUpper().CompareTo("IS_HAL") == 0)
				{
					isHalField = i;
				}
				if (fieldName.ToUpper().CompareTo("IS_AC") == 0)
				{
					isAcField = i;
				}
				if (fieldName.ToUpper().CompareTo("EXTRA") == 0)
				{
					extraField = i;
				}
			}
			if (isHalField == -1 || isAcField == -1 || extraField == -1)
			{
				Logger.Error("Brak wymaganych pól w pliku DBF " + aggregatedFile);
				shpLib.SHPClose(srcShp);
				shpLib.DBFClose(srcDbf);
				return false;
			}
			SHPHandle destShp = shpLib.SHPCreate(destName, 5);
			if (destShp == null)
			{
				Logger.Error("Błąd tworzenia pliku SHP " + destName);
				shpLib.SHPClose(srcShp);
				shpLib.DBFClose(srcDbf);
				return false;
			}
			// The destination gets the aggregated layer's schema. Each record is copied whole,
			// then only IS_HAL, IS_AC and EXTRA change, and EXTRA is cleared.
			DBFHandle destDbf = shpLib.DBFCloneEmpty(srcDbf, destName);
			if (destDbf == null)
			{
				Logger.Error("Błąd tworzenia pliku DBF " + destName);
				shpLib.SHPClose(srcShp);
				shpLib.DBFClose(srcDbf);
				shpLib.SHPClose(destShp);
				return false;
			}
			double centroidX = 0.0;
			double centroidY = 0.0;
			double centroidArea = 0.0;
			double neighbourX = 0.0;
			double neighbourY = 0.0;
			double neighbourArea = 0.0;
			counter = 0;
			float offset = 0f;
			SegmentX ostSegment = default(SegmentX);
			PointX perpStart;
			PointX perpEnd;
			double[] offsetX = new double[2];
			double[] offsetY = new double[2];
			SHPObject strip = null;
			SHPObjectExt[] lineFound = null;
			for (int i = 0; i < recordCount; i++)
			{
				isAc = 0;
				isHal = 0;
				strip = shpLib.SHPReadObject(srcShp, i);
				// A record reaches destName only when its centroid can be computed (return value
				// 0) and its EXTRA key matches a line. All other records are left out.
				if (Geom.PolyCentroid(strip.padfX, strip.padfY, strip.nVertices, ref centroidX, ref centroidY, ref centroidArea) == 0)
				{
					PredicateStringFinderComparer = shpLib.DBFReadStringAttribute(srcDbf, i, extraField);
					lineFound = Array.FindAll<SHPObjectExt>(ostLines, new Predicate<SHPObjectExt>(PredicateStringFinder));
					if (lineFound != null && lineFound.Length != 0)
					{
						ostSegment.P0.X = lineFound[0].SHP.padfX[0];
						ostSegment.P0.Y = lineFound[0].SHP.padfY[0];
						ostSegment.P1.X = lineFound[0].SHP.padfX[1];
						ostSegment.P1.Y = lineFound[0].SHP.padfY[1];
						// offset is the centroid's distance from the reference line, negated when
						// the centroid is on the left, and the line is offset by it toward the
						// centroid's side. Rotating both offset ends 90 degrees about the centroid
						// then gives perpStart-perpEnd, a line perpendicular to the reference
						// line.
						offset = (float)Geom.DistPointToSegment(new PointX(centroidX, centroidY), ostSegment);
						if (Geom.IsLeft(ostSegment.P0, ostSegment.P1, new PointX(centroidX, centroidY)))
						{
							offset = -offset;
						}
						Geom.OffsetPolyline(new double[]
						{
							ostSegment.P0.X,
							ostSegment.P1.X
						}, new double[]
						{
							ostSegment.P0.Y,
							ostSegment.P1.Y
						}, out offsetX, out offsetY, offset);
						perpStart = Geom.RotateAtPoint(new PointX(offsetX[0], offsetY[0]), new PointX(centroidX, centroidY), 1.5707963267948966);
						perpEnd = Geom.RotateAtPoint(new PointX(offsetX[1], offsetY[1]), new PointX(centroidX, centroidY), 1.5707963267948966);
						// Scans the candidates until both flags are 1. A candidate that touches
						// the strip (distance 0 in either argument order) and whose centroid lies
						// left of perpStart-perpEnd overwrites isHal and isAc with its own values,
						// so a later match can replace an earlier one.
						for (int j = 0; j < neighbours.Count; j++)
						{
							if (isAc == 1 && isHal == 1)
							{
								break;
							}
							if (!(neighbours[j].SHP.dfXMax < strip.dfXMin) || !(neighbours[j].SHP.dfXMin > strip.dfXMax))
							{
								if (neighbours[j].SHP.dfYMax < strip.dfYMin && neighbours[j].SHP.dfYMin > strip.dfYMax)
								{
									break;
								}
								if (Geom.GetDist(strip, neighbours[j].SHP) == 0.0 || Geom.GetDist(neighbours[j].SHP, strip) == 0.0)
								{
									if (Geom.PolyCentroid(neighbours[j].SHP.padfX, neighbours[j].SHP.padfY, neighbours[j].SHP.nVertices, ref neighbourX, ref neighbourY, ref neighbourArea) == 0 && Geom.IsLeft(perpStart, perpEnd, new PointX(neighbourX, neighbourY)))
									{
										isHal = neighbours[j].Num;
										isAc = neighbours[j].Num2;
									}
								}
							}
						}
						shpLib.SHPWriteObject(destShp, -1, strip);
						// The record is copied whole with DBFReadTuple and DBFWriteTuple before
						// the three fields are overwritten.
						shpLib.DBFWriteTuple(destDbf, counter, shpLib.DBFReadTuple(srcDbf, i));
						shpLib.DBFWriteIntegerAttribute(destDbf, counter, isHalField, isHal);
						shpLib.DBFWriteIntegerAttribute(destDbf, counter, isAcField, isAc);
						shpLib.DBFWriteStringAttribute(destDbf, counter, extraField, "");
						counter++;
						progress.ProgressValue = i * 100 / recordCount;
						if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
						{
							LayerCreateProgressChange(this, progress);
						}
					}
				}
			}
			progress.ProgressValue = 100;
			if (LayerCreateProgressChange != null)
			{
				LayerCreateProgressChange(this, progress);
			}
			ostLines = null;
			neighbours = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();
			shpLib.SHPClose(destShp);
			shpLib.DBFClose(destDbf);
			shpLib.SHPClose(srcShp);
			shpLib.DBFClose(srcDbf);
			DeleteLayer(aggregatedFile);
			return true;
		}
		/// <summary>
		/// Writes one group that contains small pieces. Each piece not in smallPolysIndices is
		/// written, followed by every still-free small piece that touches it. That run ends with
		/// one boundary in indexesToAggregate, and the larger piece's POW becomes its own area plus
		/// the areas of the attached pieces. Small pieces that touch no larger piece are written
		/// alone, each as its own run with its own area. Extra of the small pieces is overwritten
		/// with free or busy as a marker, so their area strings are gone after this call.
		/// </summary>
		private bool MakeAdvancedPoly(SHPHandle newh2, DBFHandle newDBF2, List<SHPObjectExt> polys, List<int> smallPolysIndices, ref int counter, ref List<int> indexesToAggregate)
		{
			for (int i = 0; i < smallPolysIndices.Count; i++)
			{
				polys[smallPolysIndices[i]].Extra = "free";
			}
			double groupArea = 0.0;
			int mainRecord = 0;
			string[] parts = null;
			for (int i = 0; i < polys.Count; i++)
			{
				if (!smallPolysIndices.Contains(i))
				{
					shpLib.SHPWriteObject(newh2, -1, polys[i].SHP);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[i].Str);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[i].Num);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 4, polys[i].Num2);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 5, polys[i].Num3);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 6, double.Parse(polys[i].Extra, NumberStyles.Number) / 10000.0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 7, (polys[i].Extra2.ToUpper() == "O") ? 1 : 0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 8, polys[i].Num4);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 16, polys[i].Extra4);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 17, polys[i].Num5);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 18, polys[i].Num6);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 19, int.Parse(DerLayer.GetStringDataAt(polys[i].Str, 3, "-"), NumberStyles.Number));
					parts = polys[i].Extra3.Split(new char[]
					{
						'@'
					});
					if (parts != null && parts[0] != null)
					{
						shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 20, int.Parse(parts[0], NumberStyles.Number));
					}
					if (parts != null && parts[1] != null)
					{
						shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 21, int.Parse(parts[1], NumberStyles.Number));
					}
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 23, polys[i].Extra3);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 24, polys[i].Num7);
					groupArea = double.Parse(polys[i].Extra, NumberStyles.Number);
					mainRecord = counter;
					counter++;
					for (int j = 0; j < smallPolysIndices.Count; j++)
					{
						// A small piece attaches to the first larger piece, in group order, that
						// it touches. Taking the smaller distance of both argument orders makes
						// the test independent of which shape is passed first. Marking it busy
						// stops it from attaching twice.
						if (polys[smallPolysIndices[j]].Extra == "free" && Math.Min(Geom.GetDist(polys[i].SHP, polys[smallPolysIndices[j]].SHP), Geom.GetDist(polys[smallPolysIndices[j]].SHP, polys[i].SHP)) == 0.0)
						{
							polys[smallPolysIndices[j]].Extra = "busy";
							shpLib.SHPWriteObject(newh2, -1, polys[smallPolysIndices[j]].SHP);
							// Attached pieces get no POW value of their own; their area is counted
							// in the larger piece's POW instead.
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
							shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[smallPolysIndices[j]].Str);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[smallPolysIndices[j]].Num);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 4, polys[smallPolysIndices[j]].Num2);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 5, polys[smallPolysIndices[j]].Num3);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 7, (polys[smallPolysIndices[j]].Extra2.ToUpper() == "O") ? 1 : 0);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 8, polys[smallPolysIndices[j]].Num4);
							shpLib.DBFWriteStringAttribute(newDBF2, counter, 16, polys[smallPolysIndices[j]].Extra4);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 17, polys[smallPolysIndices[j]].Num5);
							shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 18, polys[smallPolysIndices[j]].Num6);
							shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 19, int.Parse(DerLayer.GetStringDataAt(polys[smallPolysIndices[j]].Str, 3, "-"), NumberStyles.Number));
							parts = polys[smallPolysIndices[j]].Extra3.Split(new char[]
							{
								'@'
							});
							if (parts != null && parts[0] != null)
							{
								shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 20, int.Parse(parts[0], NumberStyles.Number));
							}
							if (parts != null && parts[1] != null)
							{
								shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 21, int.Parse(parts[1], NumberStyles.Number));
							}
							shpLib.DBFWriteStringAttribute(newDBF2, counter, 23, polys[smallPolysIndices[j]].Extra3);
							shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 24, polys[smallPolysIndices[j]].Num7);
							groupArea += Geom.GetSHPArea(polys[smallPolysIndices[j]].SHP);
							counter++;
						}
					}
					// Example: a larger piece of area 25000 with attached pieces of 600 and 400
					// gets POW (25000 + 600 + 400) / 10000 = 2.6.
					shpLib.DBFWriteDoubleAttribute(newDBF2, mainRecord, 6, groupArea / 10000.0);
					indexesToAggregate.Add(counter);
				}
			}
			for (int i = 0; i < smallPolysIndices.Count; i++)
			{
				if (polys[smallPolysIndices[i]].Extra == "free")
				{
					shpLib.SHPWriteObject(newh2, -1, polys[smallPolysIndices[i]].SHP);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 0, counter + 1);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 1, polys[smallPolysIndices[i]].Str);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 2, polys[smallPolysIndices[i]].Num);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 3, 0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 4, polys[smallPolysIndices[i]].Num2);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 5, polys[smallPolysIndices[i]].Num3);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 6, Geom.GetSHPArea(polys[smallPolysIndices[i]].SHP) / 10000.0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 7, (polys[smallPolysIndices[i]].Extra2.ToUpper() == "O") ? 1 : 0);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 8, polys[smallPolysIndices[i]].Num4);
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 16, polys[smallPolysIndices[i]].Extra4);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 17, polys[smallPolysIndices[i]].Num5);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 18, polys[smallPolysIndices[i]].Num6);
					shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 19, int.Parse(DerLayer.GetStringDataAt(polys[smallPolysIndices[i]].Str, 3, "-"), NumberStyles.Number));
					parts = polys[smallPolysIndices[i]].Extra3.Split(new char[]
					{
						'@'
					});
					if (parts != null && parts[0] != null)
					{
						shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 20, int.Parse(parts[0], NumberStyles.Number));
					}
					if (parts != null && parts[1] != null)
					{
						shpLib.DBFWriteIntegerAttribute(newDBF2, counter, 21, int.Parse(parts[1], NumberStyles.Number));
					}
					shpLib.DBFWriteStringAttribute(newDBF2, counter, 23, polys[smallPolysIndices[i]].Extra3);
					shpLib.DBFWriteDoubleAttribute(newDBF2, counter, 24, polys[smallPolysIndices[i]].Num7);
					counter++;
					indexesToAggregate.Add(counter);
				}
			}
			return true;
		}
		/// <summary>
		/// Searches for one cut of wydzBlSub by moving the base segment sideways in steps of 1,
		/// recursing after each step. At each shift the offset segment is extended and the
		/// sub-shape is cut. If the cut touches ostPoly, or the width test is forced, and the left
		/// part's average width reaches maxSzer, the full block is cut there and isPowMet is false.
		/// Otherwise, once both area errors exceed those of the previous shift with both parts
		/// present, the block is cut there with isPowMet true. Returns false without cutting once
		/// shift exceeds cutLinLen.
		/// </summary>
		private bool SplitPoly(double segm_x1, double segm_y1, double segm_x2, double segm_y2, double segm_m, double segm_n, double ostLine_x1, double ostLine_y1, double ostLine_x2, double ostLine_y2, double ostLine_m, double ostLine_n, double minDist, double scale, double desiredAreaL, double desiredAreaR, ref double shift, SHPObject wydzBl, SHPObject wydzBlSub, out SHPObject poly1, out SHPObject poly2, out SHPObject poly1Sub, out SHPObject poly2Sub, ref double lastLDist, ref double lastRDist, double maxSzer, SHPObject ostPoly, ref bool isPowMet, bool forceWidthCriteria, double cutLinLen)
		{
			double cutX1 = 0.0;
			double cutY1 = 0.0;
			double cutX2 = 0.0;
			double cutY2 = 0.0;
			double[] offsetX = new double[2];
			double[] offsetY = new double[2];
			Geom.OffsetPolyline(new double[]
			{
				segm_x1,
				segm_x2
			}, new double[]
			{
				segm_y1,
				segm_y2
			}, out offsetX, out offsetY, (float)shift);
			cutX1 = offsetX[0];
			cutY1 = offsetY[0];
			cutX2 = offsetX[1];
			cutY2 = offsetY[1];
			double cutM = 0.0;
			double cutN = 0.0;
			// scale is recomputed as the factor for a segment 1000 times the bounding-box diagonal
			// of wydzBl, and the new value is passed on to the recursive call.
			scale = 1000.0 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(cutX1, cutY1, cutX2, cutY2);
			Geom.ScaleSegment(ref cutX1, ref cutY1, ref cutX2, ref cutY2, scale, ref cutM, ref cutN);
			double width = 0.0;
			// This is the recursion's stop condition: poly1 returns the uncut block and the other
			// three outputs are null.
			if (cutLinLen < shift)
			{
				Logger.Warning("SplitPoly - Obiekt " + wydzBl.nShapeId.ToString() + " nie został przecięty - przekroczony zakres");
				poly1 = wydzBl;
				poly2 = null;
				poly1Sub = null;
				poly2Sub = null;
				return false;
			}
			poly1Sub = null;
			poly2Sub = null;
			// Shape type 3 is a polyline in the shapefile format. This two-point line cuts the
			// sub-shape here, and the full block when a stop test succeeds.
			SHPObject cutLine = shpLib.SHPCreateSimpleObject(3, 2, new double[]
			{
				cutX1,
				cutX2
			}, new double[]
			{
				cutY1,
				cutY2
			}, null);
			// poly1Sub is the part measured for width and compared with desiredAreaL; poly2Sub is
			// compared with desiredAreaR.
			AdvancedGeom.CutPolygonWithSegment(wydzBlSub, cutLine, out poly1Sub, out poly2Sub);
			double blX1 = cutX1;
			double blY1 = cutY1;
			double blX2 = cutX2;
			double blY2 = cutY2;
			double ostX1 = cutX1;
			double ostY1 = cutY1;
			double ostX2 = cutX2;
			double ostY2 = cutY2;
			bool touchesOst = false;
			// touchesOst: the segment is clipped separately to the block and to ostPoly, and when
			// both clips give two crossings, their ends are compared. The eight tolerance cases
			// reduce to both pairs of ends lying within 1.0 of each other in either pairing, since
			// every 0.01 bound implies the 1.0 bound.
			if (Geom.CrossSegmentAgainstPoly2(ref blX1, ref blY1, ref blX2, ref blY2, wydzBl) == 2 && Geom.CrossSegmentAgainstPoly2(ref ostX1, ref ostY1, ref ostX2, ref ostY2, ostPoly) == 2)
			{
				if ((Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 0.01 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 0.01 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 0.01 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 1.0 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 0.01 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 1.0 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 1.0 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 1.0 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 1.0))
				{
					touchesOst = true;
				}
			}
			double areaL = 0.0;
			if (poly1Sub != null)
			{
				if (touchesOst || forceWidthCriteria)
				{
					width = GetPolygonAvgWidth(poly1Sub, ostLine_x1, ostLine_y1, ostLine_x2, ostLine_y2);
				}
				areaL = Geom.GetSHPArea(poly1Sub) / 10000.0;
			}
			double areaR = 0.0;
			if (poly2Sub != null)
			{
				areaR = Geom.GetSHPArea(poly2Sub) / 10000.0;
			}
			// Width is tested first. It is only measured when touchesOst or forceWidthCriteria
			// holds; otherwise width stays 0 and this test fails for any positive maxSzer.
			if (width >= maxSzer && (touchesOst || forceWidthCriteria))
			{
				AdvancedGeom.CutPolygonWithSegment(wydzBl, cutLine, out poly1, out poly2);
				isPowMet = false;
				return true;
			}
			// The area search stops at the first shift where both errors exceed those of the
			// previous shift, which is one step past the closest shift. Example with targets 2.45
			// and 7.55: shifts giving 2.3/7.7, 2.5/7.5 and 2.7/7.3 have errors of 0.15, 0.05 and
			// 0.25, so the cut is made at the third. The stored errors start at the largest
			// double, so the first shift cannot stop here.
			if (lastLDist < Math.Abs(areaL - desiredAreaL) && lastRDist < Math.Abs(areaR - desiredAreaR) && poly1Sub != null && poly2Sub != null)
			{
				AdvancedGeom.CutPolygonWithSegment(wydzBl, cutLine, out poly1, out poly2);
				isPowMet = true;
				return true;
			}
			lastLDist = Math.Abs(areaL - desiredAreaL);
			lastRDist = Math.Abs(areaR - desiredAreaR);
			shift += 1.0;
			// Each step adds a stack frame, so the depth grows with the number of unit steps in
			// one search, up to about cutLinLen minus the starting shift.
			return SplitPoly(segm_x1, segm_y1, segm_x2, segm_y2, segm_m, segm_n, ostLine_x1, ostLine_y1, ostLine_x2, ostLine_y2, ostLine_m, ostLine_n, minDist, scale, desiredAreaL, desiredAreaR, ref shift, wydzBl, wydzBlSub, out poly1, out poly2, out poly1Sub, out poly2Sub, ref lastLDist, ref lastRDist, maxSzer, ostPoly, ref isPowMet, forceWidthCriteria, cutLinLen);
		}
		/// <summary>
		/// Runs the same stepping search as SplitPoly, but the limits come from wydzRebPolys. At
		/// each step, their Num6 and Num2 are averaged, weighted by each polygon's area between the
		/// previous cut (at lastShift) and the current cut. The search stops when the left
		/// sub-part's width reaches the Num2 average, under the same touchesOst or forced
		/// condition, or when its area reaches the Num6 average. On success, each linked polygon
		/// that was split is replaced by its second part, and the averages are returned in maxpow
		/// and maxszer.
		/// </summary>
		private bool SplitPolyExt(double segm_x1, double segm_y1, double segm_x2, double segm_y2, double segm_m, double segm_n, double ostLine_x1, double ostLine_y1, double ostLine_x2, double ostLine_y2, double ostLine_m, double ostLine_n, double minDist, double scale, double desiredAreaL, double desiredAreaR, ref double shift, SHPObject wydzBl, SHPObject wydzBlSub, out SHPObject poly1, out SHPObject poly2, out SHPObject poly1Sub, out SHPObject poly2Sub, ref double lastLDist, ref double lastRDist, double maxSzer, SHPObject ostPoly, ref bool isPowMet, bool forceWidthCriteria, double cutLinLen, ref SHPObjectExt[] wydzRebPolys, ref double maxpow, ref double maxszer, double lastShift)
		{
			double lastM = 0.0;
			double lastN = 0.0;
			double lastX1 = 0.0;
			double lastY1 = 0.0;
			double lastX2 = 0.0;
			double lastY2 = 0.0;
			double[] lastOffsetX = new double[2];
			double[] lastOffsetY = new double[2];
			// The line at lastShift marks the previous cut. It is built the same way as the
			// current cut line and is used only to decide which uncut linked polygons lie past it.
			Geom.OffsetPolyline(new double[]
			{
				segm_x1,
				segm_x2
			}, new double[]
			{
				segm_y1,
				segm_y2
			}, out lastOffsetX, out lastOffsetY, (float)lastShift);
			lastX1 = lastOffsetX[0];
			lastY1 = lastOffsetY[0];
			lastX2 = lastOffsetX[1];
			lastY2 = lastOffsetY[1];
			double lastScale = 1000.0 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(lastX1, lastY1, lastX2, lastY2);
			Geom.ScaleSegment(ref lastX1, ref lastY1, ref lastX2, ref lastY2, lastScale, ref lastM, ref lastN);
			double cutX1 = 0.0;
			double cutY1 = 0.0;
			double cutX2 = 0.0;
			double cutY2 = 0.0;
			double[] offsetX = new double[2];
			double[] offsetY = new double[2];
			Geom.OffsetPolyline(new double[]
			{
				segm_x1,
				segm_x2
			}, new double[]
			{
				segm_y1,
				segm_y2
			}, out offsetX, out offsetY, (float)shift);
			cutX1 = offsetX[0];
			cutY1 = offsetY[0];
			cutX2 = offsetX[1];
			cutY2 = offsetY[1];
			double cutM = 0.0;
			double cutN = 0.0;
			scale = 1000.0 * Geom.Distance2D(wydzBl.dfXMin, wydzBl.dfYMin, wydzBl.dfXMax, wydzBl.dfYMax) / Geom.Distance2D(cutX1, cutY1, cutX2, cutY2);
			Geom.ScaleSegment(ref cutX1, ref cutY1, ref cutX2, ref cutY2, scale, ref cutM, ref cutN);
			double width = 0.0;
			if (cutLinLen < shift)
			{
				Logger.Warning("SplitPoly - Obiekt " + wydzBl.nShapeId.ToString() + " nie został przecięty - przekroczony zakres");
				poly1 = wydzBl;
				poly2 = null;
				// Unlike SplitPoly, poly1Sub returns the unchanged sub-shape here when the shift
				// runs out.
				poly1Sub = wydzBlSub;
				poly2Sub = null;
				return false;
			}
			poly1Sub = null;
			poly2Sub = null;
			SHPObject cutLine = shpLib.SHPCreateSimpleObject(3, 2, new double[]
			{
				cutX1,
				cutX2
			}, new double[]
			{
				cutY1,
				cutY2
			}, null);
			AdvancedGeom.CutPolygonWithSegment(wydzBlSub, cutLine, out poly1Sub, out poly2Sub);
			SHPObject[] rebParts1 = new SHPObject[wydzRebPolys.Length];
			SHPObject[] rebParts2 = new SHPObject[wydzRebPolys.Length];
			double weightedPow = 0.0;
			double weightedSzer = 0.0;
			double totalArea = 0.0;
			double partArea = 0.0;
			// A polygon crossed by the cut contributes the area of its first part. An uncut
			// polygon contributes its whole area when its first vertex is left of the current cut
			// and not left of the previous one. Example: contributions of 1.0 with Num6 2 and 3.0
			// with Num6 4 give weightedPow (2 + 12) / 4 = 3.5.
			for (int i = 0; i < wydzRebPolys.Length; i++)
			{
				if (AdvancedGeom.CutPolygonWithSegment(wydzRebPolys[i].SHP, cutLine, out rebParts1[i], out rebParts2[i]))
				{
					partArea = Geom.GetSHPArea(rebParts1[i]) / 10000.0;
					weightedPow += partArea * (double)wydzRebPolys[i].Num6;
					weightedSzer += partArea * (double)wydzRebPolys[i].Num2;
					totalArea += partArea;
				}
				else if (Geom.IsLeft(new PointX(cutX1, cutY1), new PointX(cutX2, cutY2), new PointX(wydzRebPolys[i].SHP.padfX[0], wydzRebPolys[i].SHP.padfY[0])) && !Geom.IsLeft(new PointX(lastX1, lastY1), new PointX(lastX2, lastY2), new PointX(wydzRebPolys[i].SHP.padfX[0], wydzRebPolys[i].SHP.padfY[0])))
				{
					partArea = Geom.GetSHPArea(wydzRebPolys[i].SHP) / 10000.0;
					weightedPow += partArea * (double)wydzRebPolys[i].Num6;
					weightedSzer += partArea * (double)wydzRebPolys[i].Num2;
					totalArea += partArea;
				}
			}
			// With no contribution, totalArea is 0 and both averages become NaN. Every comparison
			// with NaN is false, so neither stop test can pass and the search runs until shift
			// exceeds cutLinLen.
			weightedPow /= totalArea;
			weightedSzer /= totalArea;
			double blX1 = cutX1;
			double blY1 = cutY1;
			double blX2 = cutX2;
			double blY2 = cutY2;
			double ostX1 = cutX1;
			double ostY1 = cutY1;
			double ostX2 = cutX2;
			double ostY2 = cutY2;
			bool touchesOst = false;
			if (Geom.CrossSegmentAgainstPoly2(ref blX1, ref blY1, ref blX2, ref blY2, wydzBl) == 2 && Geom.CrossSegmentAgainstPoly2(ref ostX1, ref ostY1, ref ostX2, ref ostY2, ostPoly) == 2)
			{
				if ((Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 0.01 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 0.01 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 0.01 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 1.0 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 0.01 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 1.0 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 0.01) || (Geom.Distance2D(blX1, blY1, ostX1, ostY1) < 1.0 && Geom.Distance2D(blX2, blY2, ostX2, ostY2) < 1.0) || (Geom.Distance2D(blX1, blY1, ostX2, ostY2) < 1.0 && Geom.Distance2D(blX2, blY2, ostX1, ostY1) < 1.0))
				{
					touchesOst = true;
				}
			}
			double areaL = 0.0;
			if (poly1Sub != null)
			{
				if (touchesOst || forceWidthCriteria)
				{
					width = GetPolygonAvgWidth(poly1Sub, ostLine_x1, ostLine_y1, ostLine_x2, ostLine_y2);
				}
				areaL = Geom.GetSHPArea(poly1Sub) / 10000.0;
			}
			double areaR = 0.0;
			if (poly2Sub != null)
			{
				areaR = Geom.GetSHPArea(poly2Sub) / 10000.0;
			}
			if (width >= weightedSzer && (touchesOst || forceWidthCriteria))
			{
				AdvancedGeom.CutPolygonWithSegment(wydzBl, cutLine, out poly1, out poly2);
				isPowMet = false;
				// Replacing the SHP of these shared entries keeps the parts already cut off from
				// being weighed again by the next search.
				for (int i = 0; i < wydzRebPolys.Length; i++)
				{
					if (rebParts2[i] != null)
					{
						wydzRebPolys[i].SHP = rebParts2[i];
					}
				}
				maxpow = weightedPow;
				maxszer = weightedSzer;
				return true;
			}
			// The area test stops at the first shift where the left area reaches the average, not
			// at the closest one. lastLDist and lastRDist are updated below but take no part in
			// this decision.
			if (areaL >= weightedPow)
			{
				AdvancedGeom.CutPolygonWithSegment(wydzBl, cutLine, out poly1, out poly2);
				isPowMet = true;
				for (int i = 0; i < wydzRebPolys.Length; i++)
				{
					if (rebParts2[i] != null)
					{
						wydzRebPolys[i].SHP = rebParts2[i];
					}
				}
				maxpow = weightedPow;
				maxszer = weightedSzer;
				return true;
			}
			lastLDist = Math.Abs(areaL - desiredAreaL);
			lastRDist = Math.Abs(areaR - desiredAreaR);
			shift += 1.0;
			return SplitPolyExt(segm_x1, segm_y1, segm_x2, segm_y2, segm_m, segm_n, ostLine_x1, ostLine_y1, ostLine_x2, ostLine_y2, ostLine_m, ostLine_n, minDist, scale, desiredAreaL, desiredAreaR, ref shift, wydzBl, wydzBlSub, out poly1, out poly2, out poly1Sub, out poly2Sub, ref lastLDist, ref lastRDist, maxSzer, ostPoly, ref isPowMet, forceWidthCriteria, cutLinLen, ref wydzRebPolys, ref maxpow, ref maxszer, lastShift);
		}
		/// <summary>
		/// Returns the average extent of shpPoly measured along lines parallel to the segment
		/// (x1,y1)-(x2,y2). A reference line is placed using the polygon's four extreme points.
		/// Sample lines are then laid every 10 units, from 21 units out to 20 units short of the
		/// far extent, and the mean length of the samples that cross the polygon twice is returned.
		/// A null shape, fewer than 4 vertices, a non-polygon shape or no counted sample gives 0.
		/// </summary>
		private double GetPolygonAvgWidth(SHPObject shpPoly, double x1, double y1, double x2, double y2)
		{
			double result;
			if (shpPoly == null || shpPoly.nVertices < 4 || shpPoly.nSHPType != 5)
			{
				result = 0.0;
			}
			else
			{
				double[] extremeX = new double[4];
				double[] extremeY = new double[4];
				Geom.GetExtremePoints(shpPoly, ref extremeX, ref extremeY);
				SegmentX segm = default(SegmentX);
				segm.P0.X = x1;
				segm.P0.Y = y1;
				segm.P1.X = x2;
				segm.P1.Y = y2;
				double[] x = new double[2];
				double[] y = new double[2];
				bool hasLeft = false;
				bool hasRight = false;
				double maxLeftDist = -1.7976931348623157E+308;
				double maxRightDist = -1.7976931348623157E+308;
				// Each extreme point is counted on the left or non-left side by its distance to
				// the segment, and the largest distance on each side is kept.
				for (int i = 0; i < 4; i++)
				{
					if (Geom.IsLeft(segm.P0, segm.P1, new PointX(extremeX[i], extremeY[i])))
					{
						if (maxLeftDist < Geom.DistPointToSegment(new PointX(extremeX[i], extremeY[i]), segm))
						{
							maxLeftDist = Geom.DistPointToSegment(new PointX(extremeX[i], extremeY[i]), segm);
						}
						hasLeft = true;
					}
					if (!Geom.IsLeft(segm.P0, segm.P1, new PointX(extremeX[i], extremeY[i])))
					{
						if (maxRightDist < Geom.DistPointToSegment(new PointX(extremeX[i], extremeY[i]), segm))
						{
							maxRightDist = Geom.DistPointToSegment(new PointX(extremeX[i], extremeY[i]), segm);
						}
						hasRight = true;
					}
				}
				double extent = 0.0;
				bool leftSide = false;
				// When all points are on one side, extent is the farthest distance and sampling
				// starts from the reference line itself. When points lie on both sides, extent is
				// the sum of both maxima, the reference line is first offset by maxRightDist, and
				// samples use the left-side sign.
				if ((hasLeft && !hasRight) || (!hasLeft && hasRight))
				{
					extent = Math.Max(maxLeftDist, maxRightDist);
					leftSide = hasLeft;
				}
				else
				{
					extent = maxLeftDist + maxRightDist;
					leftSide = true;
					Geom.OffsetPolyline(new double[]
					{
						x1,
						x2
					}, new double[]
					{
						y1,
						y2
					}, out x, out y, (float)maxRightDist);
					segm.P0.X = x[0];
					segm.P0.Y = y[0];
					segm.P1.X = x[1];
					segm.P1.Y = y[1];
				}
				// Example: an extent of 100 gives samples at steps 21, 31, 41, 51, 61 and 71,
				// since 81 + 20 reaches 100. An extent of 41 or less gives no sample and a width
				// of 0.
				int step = 21;
				int count = 0;
				double lengthSum = 0.0;
				double segmentLen = 0.0;
				while (!((double)(step + 20) >= extent))
				{
					Geom.OffsetPolyline(new double[]
					{
						segm.P0.X,
						segm.P1.X
					}, new double[]
					{
						segm.P0.Y,
						segm.P1.Y
					}, out x, out y, leftSide ? (-(float)step) : ((float)step));
					segmentLen = 0.0;
					// Only samples that cross the polygon boundary exactly twice are added; any
					// others leave lengthSum and count unchanged.
					if (Geom.CrossSegmentAgainstPolyAndCountSegmentLen(ref x[0], ref y[0], ref x[1], ref y[1], shpPoly, out segmentLen) == 2)
					{
						lengthSum += segmentLen;
						count++;
					}
					step += 10;
				}
				if (count <= 0)
				{
					result = 0.0;
				}
				else
				{
					result = lengthSum / (double)count;
				}
			}
			return result;
		}
		/// <summary>
		/// Writes wydzBlSubFile with one record per block, in block order and with the block's
		/// attributes. Each shape has the buffers of lines whose SZER is above 2 subtracted, and
		/// the buffer distance is the SZER value itself.
		/// </summary>
		private bool MakeWydzBlSubLines(string wydzBlFile, string linesFile, string wydzBlSubFile)
		{
			SHPHandle linesShp = shpLib.SHPOpen(linesFile, FileMode.Open, FileAccess.Read);
			bool result;
			if (linesShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + linesFile);
				result = false;
			}
			else
			{
				DBFHandle linesDbf = shpLib.DBFOpen(linesFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				if (linesDbf == null)
				{
					Logger.Error("Błąd otwarcia pliku DBF " + linesFile);
					shpLib.SHPClose(linesShp);
					result = false;
				}
				else
				{
					double[] minBounds = new double[4];
					double[] maxBounds = new double[4];
					int shapeType = 0;
					int linesCount = 0;
					shpLib.SHPGetInfo(linesShp, ref linesCount, ref shapeType, ref minBounds, ref maxBounds);
					int szerField = -1;
					string fieldName = "";
					int fieldWidth = 0;
					int fieldDecimals = 0;
					int fieldCount = shpLib.DBFGetFieldCount(linesDbf);
					for (int i = 0; i < fieldCount; i++)
					{
						shpLib.DBFGetFieldInfo(linesDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
						if (fieldName.ToUpper().CompareTo("SZER") == 0)
						{
							szerField = i;
						}
					}
					if (szerField == -1)
					{
						Logger.Error("Brak wymaganych pól w pliku DBF " + linesFile);
						shpLib.SHPClose(linesShp);
						shpLib.DBFClose(linesDbf);
						result = false;
					}
					else
					{
						List<SHPObject> bufferList = new List<SHPObject>();
						SHPObject shape = null;
						SHPObject buffer = null;
						double szer = 0.0;
						for (int i = 0; i < linesCount; i++)
						{
							szer = shpLib.DBFReadDoubleAttribute(linesDbf, i, szerField);
							// Lines with SZER of 2 or less are ignored, and a line whose buffer
							// cannot be created is skipped.
							if (szer > 2.0)
							{
								shape = shpLib.SHPReadObject(linesShp, i);
								if (AdvancedGeom.CreateBuffer(shape, szer, out buffer))
								{
									bufferList.Add(buffer);
								}
							}
						}
						shpLib.SHPClose(linesShp);
						shpLib.DBFClose(linesDbf);
						SHPObject[] buffers = new SHPObject[bufferList.Count];
						buffers = bufferList.ToArray();
						// The scan below stops at the first buffer that overlaps the block in X
						// but lies wholly below it, so which buffers are collected depends on the
						// order this sort leaves.
						Array.Sort<SHPObject>(buffers);
						bufferList.Clear();
						SHPHandle wydzBlShp = shpLib.SHPOpen(wydzBlFile, FileMode.Open, FileAccess.Read);
						if (wydzBlShp == null)
						{
							Logger.Error("Błąd otwarcia pliku SHP " + wydzBlFile);
							result = false;
						}
						else
						{
							DBFHandle wydzBlDbf = shpLib.DBFOpen(wydzBlFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
							if (wydzBlDbf == null)
							{
								Logger.Error("Błąd otwarcia pliku DBF " + wydzBlFile);
								shpLib.SHPClose(wydzBlShp);
								result = false;
							}
							else
							{
								int blShapeType = 0;
								int blCount = 0;
								shpLib.SHPGetInfo(wydzBlShp, ref blCount, ref blShapeType, ref minBounds, ref maxBounds);
								SHPHandle subShp = shpLib.SHPCreate(wydzBlSubFile, 5);
								if (subShp == null)
								{
									Logger.Error("Błąd tworzenia pliku SHP " + wydzBlSubFile);
									shpLib.SHPClose(wydzBlShp);
									shpLib.DBFClose(wydzBlDbf);
									result = false;
								}
								else
								{
									DBFHandle subDbf = shpLib.DBFCloneEmpty(wydzBlDbf, wydzBlSubFile);
									if (subDbf == null)
									{
										Logger.Error("Błąd tworzenia pliku DBF " + wydzBlSubFile);
										shpLib.SHPClose(subShp);
										shpLib.SHPClose(wydzBlShp);
										shpLib.DBFClose(wydzBlDbf);
										result = false;
									}
									else
									{
										List<SHPObject> intersecting = new List<SHPObject>();
										for (int i = 0; i < blCount; i++)
										{
											shape = shpLib.SHPReadObject(wydzBlShp, i);
											intersecting.Clear();
											for (int j = 0; j < buffers.Length; j++)
											{
												// A buffer is collected when its bounding box
												// overlaps the block in X and its lowest point is no
												// higher than the block's top.
												if (buffers[j].dfXMax >= shape.dfXMin && shape.dfXMax >= buffers[j].dfXMin && buffers[j].dfYMin <= shape.dfYMax)
												{
													if (shape.dfYMin > buffers[j].dfYMax)
													{
														break;
													}
													intersecting.Add(buffers[j]);
												}
											}
											if (intersecting.Count > 0)
											{
												// The collected buffers are merged first and removed
												// from the block in one subtraction. A block that
												// touches no buffer is written unchanged.
												shape = AdvancedGeom.SubstractPolygons(shape, AdvancedGeom.UnionPolygons(intersecting.ToArray()));
											}
											shpLib.SHPWriteObject(subShp, -1, shape);
											// The attributes are written at index i, which keeps
											// records aligned with the block layer as
											// CutBlocksByOstLines requires.
											shpLib.DBFWriteTuple(subDbf, i, shpLib.DBFReadTuple(wydzBlDbf, i));
											progress.ProgressValue = i * 100 / blCount;
											if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
											{
												LayerCreateProgressChange(this, progress);
											}
										}
										intersecting.Clear();
										buffers = null;
										shpLib.SHPClose(subShp);
										shpLib.DBFClose(subDbf);
										shpLib.SHPClose(wydzBlShp);
										shpLib.DBFClose(wydzBlDbf);
										result = true;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Stage 7: recomputes POW for every record of pasZrebFile as its area with the line
		/// buffers removed, divided by 10000. The shapes in the file are not changed; only POW is
		/// rewritten, so AreaRecalculate in stage 8 starts from these reduced values.
		/// </summary>
		private bool ReevaluatePasZrebAreasByLines(string pasZrebFile, string linesFile)
		{
			SHPHandle linesShp = shpLib.SHPOpen(linesFile, FileMode.Open, FileAccess.Read);
			bool result;
			if (linesShp == null)
			{
				Logger.Error("Błąd otwarcia pliku SHP " + linesFile);
				result = false;
			}
			else
			{
				DBFHandle linesDbf = shpLib.DBFOpen(linesFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				if (linesDbf == null)
				{
					Logger.Error("Błąd otwarcia pliku DBF " + linesFile);
					shpLib.SHPClose(linesShp);
					result = false;
				}
				else
				{
					double[] minBounds = new double[4];
					double[] maxBounds = new double[4];
					int shapeType = 0;
					int linesCount = 0;
					shpLib.SHPGetInfo(linesShp, ref linesCount, ref shapeType, ref minBounds, ref maxBounds);
					int szerField = -1;
					string fieldName = "";
					int fieldWidth = 0;
					int fieldDecimals = 0;
					int fieldCount = shpLib.DBFGetFieldCount(linesDbf);
					for (int i = 0; i < fieldCount; i++)
					{
						shpLib.DBFGetFieldInfo(linesDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
						if (fieldName.ToUpper().CompareTo("SZER") == 0)
						{
							szerField = i;
						}
					}
					if (szerField == -1)
					{
						Logger.Error("Brak wymaganych pól w pliku DBF " + linesFile);
						shpLib.SHPClose(linesShp);
						shpLib.DBFClose(linesDbf);
						result = false;
					}
					else
					{
						List<SHPObject> bufferList = new List<SHPObject>();
						SHPObject shape = null;
						SHPObject buffer = null;
						double szer = 0.0;
						for (int i = 0; i < linesCount; i++)
						{
							szer = shpLib.DBFReadDoubleAttribute(linesDbf, i, szerField);
							if (szer > 2.0)
							{
								shape = shpLib.SHPReadObject(linesShp, i);
								if (AdvancedGeom.CreateBuffer(shape, szer, out buffer))
								{
									bufferList.Add(buffer);
								}
							}
						}
						shpLib.SHPClose(linesShp);
						shpLib.DBFClose(linesDbf);
						SHPObject[] buffers = new SHPObject[bufferList.Count];
						buffers = bufferList.ToArray();
						Array.Sort<SHPObject>(buffers);
						bufferList.Clear();
						SHPHandle pasZrebShp = shpLib.SHPOpen(pasZrebFile, FileMode.Open, FileAccess.Read);
						if (pasZrebShp == null)
						{
							Logger.Error("Błąd otwarcia pliku SHP " + pasZrebFile);
							result = false;
						}
						else
						{
							DBFHandle pasZrebDbf = shpLib.DBFOpen(pasZrebFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
							if (pasZrebDbf == null)
							{
								Logger.Error("Błąd otwarcia pliku DBF " + pasZrebFile);
								shpLib.SHPClose(pasZrebShp);
								result = false;
							}
							else
							{
								int pasShapeType = 0;
								int pasCount = 0;
								shpLib.SHPGetInfo(pasZrebShp, ref pasCount, ref pasShapeType, ref minBounds, ref maxBounds);
								int powField = -1;
								fieldName = "";
								fieldCount = shpLib.DBFGetFieldCount(pasZrebDbf);
								for (int i = 0; i < fieldCount; i++)
								{
									shpLib.DBFGetFieldInfo(pasZrebDbf, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
									if (fieldName.ToUpper().CompareTo("POW") == 0)
									{
										powField = i;
									}
								}
								if (powField == -1)
								{
									Logger.Error("Brak wymaganych pól w pliku DBF " + linesFile);
									shpLib.SHPClose(pasZrebShp);
									shpLib.DBFClose(pasZrebDbf);
									shpLib.SHPClose(linesShp);
									shpLib.DBFClose(linesDbf);
									result = false;
								}
								else
								{
									List<SHPObject> intersecting = new List<SHPObject>();
									for (int i = 0; i < pasCount; i++)
									{
										shape = shpLib.SHPReadObject(pasZrebShp, i);
										intersecting.Clear();
										for (int j = 0; j < buffers.Length; j++)
										{
											if (buffers[j].dfXMax >= shape.dfXMin && shape.dfXMax >= buffers[j].dfXMin && buffers[j].dfYMin <= shape.dfYMax)
											{
												if (shape.dfYMin > buffers[j].dfYMax)
												{
													break;
												}
												intersecting.Add(buffers[j]);
											}
										}
										if (intersecting.Count > 0)
										{
											shape = AdvancedGeom.SubstractPolygons(shape, AdvancedGeom.UnionPolygons(intersecting.ToArray()));
										}
										// A record that touches no buffer gets its plain area, so
										// POW is rewritten for every record.
										shpLib.DBFWriteDoubleAttribute(pasZrebDbf, i, powField, Geom.GetSHPArea(shape) / 10000.0);
										progress.ProgressValue = i * 100 / pasCount;
										if (LayerCreateProgressChange != null && progress.ProgressValue <= 100)
										{
											LayerCreateProgressChange(this, progress);
										}
									}
									intersecting.Clear();
									buffers = null;
									shpLib.SHPClose(pasZrebShp);
									shpLib.DBFClose(pasZrebDbf);
									result = true;
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// These predicates for Array.Find and FindAll read their target value from the static
		/// comparer fields, which each caller sets immediately before its search.
		/// </summary>
		private static bool PredicateNumFinder(SHPObjectExt obj)
		{
			return obj.Num == PredicateNumFinderComparer;
		}
		/// <summary>
		/// Matches AreaReaculcator entries whose Id_adres equals PredicateNum2FinderComparer;
		/// AreaRecalculate sums the Pow of these matches from recalcHelper.
		/// </summary>
		private static bool PredicateNum2Finder(AreaReaculcator obj)
		{
			return obj.Id_adres == PredicateNum2FinderComparer;
		}
		/// <summary>
		/// Shares its name with the SHPObjectExt overload, and the array's element type selects
		/// which one runs. It matches on Id, which AreaRecalculate sets to the record index.
		/// </summary>
		private static bool PredicateNumFinder(AreaReaculcator obj)
		{
			return obj.Id == PredicateNumFinderComparer;
		}
		private static bool PredicateStringFinder(SHPObjectExt obj)
		{
			return obj.Str == PredicateStringFinderComparer;
		}
		/// <summary>
		/// These comparers are static, so every instance and thread shares them, and a search sees
		/// whatever value was stored last.
		/// </summary>
		private static string PredicateStringFinderComparer = "";
		private static int PredicateNumFinderComparer = -1;
		private static int PredicateNum2FinderComparer = -1;
	}
}
