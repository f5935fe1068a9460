/*
 * Abstract base for map wizards: it holds caller-supplied settings (input layer paths, database
 * manager, forest district and nrOst, each set through write-only properties) and provides
 * shapefile helpers built on GISShapeLib. Subclasses implement AskDialog to collect options and
 * RunWizardThread to do the work and return the produced file paths. The helpers find or remove
 * map layers by name or path, copy a shapefile's three component files, write a layer's current
 * selection to a new file, and merge two shapefiles under an attribute filter. Apart from
 * CopyLayer, the helpers report failure by returning false, null or an empty string, and they
 * close every handle they opened before each early return.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalvaVo.TML;
using TalvaVo.Events;
using TalvaVo.DBManager;
using TalvaVo.ShpLib;
using System.IO;

namespace CuttingDesigner
{
	public abstract class CuttingDesignerWizard
	{
        /// <summary>
        /// Null until a subclass run method stores the callback it was given.
        /// </summary>
        protected ProgressStepDelegate progressStepProc;

        /// <summary>
        /// Filled only through the write-only InputLayer1 and InputLayer2 setters.
        /// </summary>
        protected string inputLayer1;
        protected string inputLayer2;

        protected string outputLayer;

        /// <summary>
        /// Subclasses reach the map only through the Find, Remove and copy helpers below.
        /// </summary>
        private TMLMap tmlMap;

        protected DBMBaseManager dbManager;
        /// <summary>
        /// Set through the write-only ForestDist and NrOst setters; forestDist filters generated
        /// layers and nrOst selects divisions in getOdzInOst.
        /// </summary>
        protected int forestDist;
        protected int nrOst;

        public abstract bool AskDialog();

        public abstract List<string> RunWizardThread(ProgressStepDelegate progressStepProc);

        public CuttingDesignerWizard(TMLMap tmlMap)
        {
            this.tmlMap = tmlMap;
        }

        /// <summary>
        /// Base default names are empty; subclasses override them with their expected input files.
        /// </summary>
        public virtual string InputLayerDefaultName1 
        {
            get
            {
                return "";
            }
        }

        public virtual string InputLayerDefaultName2
        {
            get
            {
                return "";
            }
        }

        public string InputLayer1
        {
            set
            {
                inputLayer1 = value;
            }
        }

        public string InputLayer2
        {
            set
            {
                inputLayer2 = value;
            }
        }

        public string OutputLayer
        {
            get 
            {
                return outputLayer;
            }
        }

        public virtual string Discription
        {
            get
            {
                return "";
            }
        }

        public DBMBaseManager BaseManager
        {
            set
            {
                dbManager =  value;
            }
        }

        public int ForestDist
        {
            set
            {
                forestDist = value;
            }
        }

        public int NrOst
        {
            set
            {
                nrOst = value;
            }
        }

        /// <summary>
        /// Matches only on the layer name, ignoring case, and returns the first hit joined to its
        /// source directory, or "" when no layer matches.
        /// </summary>
        protected string FindLayer(string sLayerPath)
        {
            string layerName;
            for (int i = 0; i < tmlMap.GetVectorLayersCount(); i++)
            {
                layerName = tmlMap.GetVectorLayer(i).GetName();
                if (layerName.ToUpper() == sLayerPath.ToUpper())
                {
                    return Path.Combine(tmlMap.GetVectorLayer(i).GetSource(), layerName);
                }
            }
            return "";
        }

        /// <summary>
        /// Matches a layer by bare name or by source-plus-name path, ignoring case, and returns the
        /// first match or null. A matching vector layer that is not a TMLVectorLayerShapefile makes
        /// the cast throw InvalidCastException.
        /// </summary>
        protected TMLVectorLayerShapefile FindMapLayer(string sLayerPath)
        {
            string sFullLayerPath, sLayerName;
            for (int i = 0; i < tmlMap.GetVectorLayersCount(); i++)
            {
                sFullLayerPath = Path.Combine(tmlMap.GetVectorLayer(i).GetSource(), tmlMap.GetVectorLayer(i).GetName());
                sLayerName = tmlMap.GetVectorLayer(i).GetName();
                if ((sLayerName.ToUpper() == sLayerPath.ToUpper()) || (sFullLayerPath.ToUpper() == sLayerPath.ToUpper()))
                {
                    return (TMLVectorLayerShapefile)tmlMap.GetVectorLayer(i);
                }
            }
            return null;
        }

        protected void RemoveMapLayer(string sLayerPath)
        {
            string sFullLayerPath, sLayerName;
            for (int i = 0; i < tmlMap.GetVectorLayersCount(); i++)
            {
                sFullLayerPath = Path.Combine(tmlMap.GetVectorLayer(i).GetSource(), tmlMap.GetVectorLayer(i).GetName());
                sLayerName = tmlMap.GetVectorLayer(i).GetName();
                if ((sLayerName.ToUpper() == sLayerPath.ToUpper()) || (sFullLayerPath.ToUpper() == sLayerPath.ToUpper()))
                {
                    // Only the first match is removed, and the loop stops right away because
                    // removal shifts the remaining indices.
                    tmlMap.RemoveVectorLayer(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the .shp, .shx and .dbf files sharing the old base name to the new base name,
        /// overwriting targets; any extension given on either path is replaced. Any failure is
        /// rethrown as a bare IOException, and files copied before the failure stay in place.
        /// </summary>
        protected void CopyLayer(string oldFile, string newFile)
		{
			string oldFileDir = Path.GetDirectoryName(oldFile);
			string oldFileName = Path.GetFileNameWithoutExtension(oldFile);

			string oldPath = Path.Combine(oldFileDir, oldFileName + ".shp");
			string oldPath2 = Path.Combine(oldFileDir, oldFileName + ".shx");
            string oldPath3 = Path.Combine(oldFileDir, oldFileName + ".dbf");

			string newFileDir = Path.GetDirectoryName(newFile);
			string newFileName = Path.GetFileNameWithoutExtension(newFile);

			string newPath = Path.Combine(newFileDir, newFileName + ".shp");
			string newPath2 = Path.Combine(newFileDir, newFileName + ".shx");
            string newPath3 = Path.Combine(newFileDir, newFileName + ".dbf");

			try
			{
				File.Copy(oldPath, newPath, true);
				File.Copy(oldPath2, newPath2, true);
				File.Copy(oldPath3, newPath3, true);
			}
			catch 
			{
				throw new IOException();
			}
		}

		/// <summary>
		/// Writes the layer's current selection into a fresh temporary file and returns that path,
		/// or "" when the copy fails.
		/// </summary>
		protected string CopyObjectToTempLayer(TMLVectorLayerShapefile layer)
		{
            string tempFile = Path.GetTempFileName();
            if (CreateCopyLayerFromSelection(layer, Path.Combine(layer.GetSource(), layer.GetName()), tempFile))
            {
                return tempFile;
            }
            return "";
		}

        /// <summary>
        /// Selects the shapes whose fieldName value is in stringValues and copies them to a
        /// temporary .shp, returning its path. With lenCompare 0 values must match exactly;
        /// otherwise only the first lenCompare characters are compared. Example with 4: "1234-05"
        /// matches the entry "1234-99". Values shorter than lenCompare are skipped, each list entry
        /// must be at least lenCompare long for Substring, and a missing field returns "".
        /// </summary>
        protected string CopyObjectToTempLayer(TMLVectorLayerShapefile layer, string fieldName, List<string> stringValues, int lenCompare)
        {
            // The selection is cleared first so only matches are copied; the layer keeps the new
            // selection after the method returns.
            layer.ClearSelection();
            int shapeCount = layer.GetShapesCount();
            int iStringIndex = layer.FindFieldIndex(fieldName);
            if (iStringIndex >= 0)
            {
                int i;
                string sValue;
                for (i = 0; i < shapeCount; i++)
                {
                    sValue = layer.ReadStringAttribute(i, iStringIndex);
                    if (lenCompare == 0)
                    {
                        if (stringValues.Contains(sValue) == true)
                        {
                            layer.AddSelection(i);
                        }
                    }
                    else if (sValue.Length >= lenCompare)
                    { 
                        for(int y = 0; y < stringValues.Count;y++)
                        {
                            if (stringValues[y].Substring(0, lenCompare) == sValue.Substring(0, lenCompare))
                            {
                                layer.AddSelection(i);
                            }
                        }
                    }
                }
                // The temporary name gets a .shp extension in place of .tmp before being used as
                // the output path.
                string tempFile = Path.GetTempFileName().Replace(".tmp",".shp");
                if (CreateCopyLayerFromSelection(layer, Path.Combine(layer.GetSource(), layer.GetName()), tempFile))
                {
                    return tempFile;
                }
                return "";
            }
            return "";
        }

        /// <summary>
        /// Builds destPath from the main file's records whose field value does not match
        /// stringValues, followed by the new file's non-empty matching records, so matching records
        /// are taken from the new file. Schema comes from the main file, geometry type from the new
        /// file, and the field index found in the main file is used for both, so the two must share
        /// a field layout. Returns false only when a file cannot be opened or created.
        /// </summary>
        protected bool CopyObjectToLayerByAttributes(string sourcePathNew, string sourcePathMain, string destPath, string fieldName,List<string> stringValues, int lenCompare)
        {
            GISShapeLib shpLib = new GISShapeLib();

            //***Open temporary shapefile of selected object***//
            SHPHandle hSHPSourceNew = shpLib.SHPOpen(sourcePathNew, FileMode.Open, FileAccess.Read);
            if (hSHPSourceNew == null)
            {
                return false;
            }
            DBFHandle hDBFSourceNew = shpLib.DBFOpen(sourcePathNew, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (hDBFSourceNew == null)
            {
                shpLib.SHPClose(hSHPSourceNew);
                return false;
            }
            double[] bounds = new double[4];
            double[] bounds1 = new double[4];
            int nSourceEntityType = 0;
            int objectCount = 0;
            // Only the geometry type of the new file is used from this call, to create the
            // destination.
            shpLib.SHPGetInfo(hSHPSourceNew, ref objectCount, ref nSourceEntityType, ref bounds, ref bounds1);
 
            //***Open main shapefile***//
            SHPHandle hSHPSourceMain = shpLib.SHPOpen(sourcePathMain, FileMode.Open, FileAccess.Read);
            if (hSHPSourceMain == null)
            {
                shpLib.SHPClose(hSHPSourceNew);
                shpLib.DBFClose(hDBFSourceNew);
                return false;
            }
            DBFHandle hDBFSourceMain = shpLib.DBFOpen(sourcePathMain, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (hDBFSourceMain == null)
            {
                shpLib.SHPClose(hSHPSourceNew);
                shpLib.DBFClose(hDBFSourceNew);
                shpLib.SHPClose(hSHPSourceMain);
                return false;
            }

            //***Create new shapfile with the same attributes as main shapefile***//
            SHPHandle hSHPDest = shpLib.SHPCreate(destPath, nSourceEntityType);
            if (hSHPDest == null)
            {
                shpLib.SHPClose(hSHPSourceMain);
                shpLib.DBFClose(hDBFSourceMain);
                shpLib.SHPClose(hSHPSourceNew);
                shpLib.DBFClose(hDBFSourceNew);
                return false;
            }
            DBFHandle hDBFDest = shpLib.DBFCreate(destPath);
            if (hDBFDest == null)
            {
                shpLib.SHPClose(hSHPSourceMain);
                shpLib.DBFClose(hDBFSourceMain);
                shpLib.SHPClose(hSHPSourceNew);
                shpLib.DBFClose(hDBFSourceNew);
                shpLib.SHPClose(hSHPDest);
                return false;
            }
            int iFieldIndex = -1;
            string sFieldName = "";
            int nWidth = 0;
            int nDecimals = 0;
            int fieldsCount = shpLib.DBFGetFieldCount(hDBFSourceMain);
            for (int y = 0; y < fieldsCount; y++)
            {
                DBFFieldType eFieldType = shpLib.DBFGetFieldInfo(hDBFSourceMain, y, ref sFieldName, ref nWidth, ref nDecimals);
                shpLib.DBFAddField(hDBFDest, sFieldName, eFieldType, nWidth, nDecimals);

                // DBF field names come back padded with NUL characters, so these are stripped
                // before comparing.
                if (sFieldName.Replace("\0", "").Trim() == fieldName.Trim())
                {
                    iFieldIndex = y;
                }
            }

            // Main-file records are written first and the new file's records after them, so
            // replacements end up at the end of the output.
            copyShpDataByValue(shpLib, hSHPSourceMain, hDBFSourceMain, hSHPDest, hDBFDest, iFieldIndex, fieldsCount, stringValues, lenCompare, false);
            copyShpDataByValue(shpLib, hSHPSourceNew, hDBFSourceNew, hSHPDest, hDBFDest, iFieldIndex, fieldsCount, stringValues, lenCompare, true);

            shpLib.SHPClose(hSHPSourceNew);
            shpLib.DBFClose(hDBFSourceNew);
            shpLib.SHPClose(hSHPSourceMain);
            shpLib.DBFClose(hDBFSourceMain);
            shpLib.SHPClose(hSHPDest);
            shpLib.DBFClose(hDBFDest);

            return true;
        }


        /// <summary>
        /// Copies records whose field value passes the filter. With equelsValues true, a record is
        /// copied when its value is non-empty and matches; with false, when it does not match.
        /// Example with lenCompare 0 and list ["A"]: in the main file "A" is skipped and "B"
        /// copied; in the new file "A" is copied and "" skipped. Values shorter than a non-zero
        /// lenCompare never count as matches.
        /// </summary>
        void copyShpDataByValue(GISShapeLib shpLib, SHPHandle hSHPSource, DBFHandle hDBFSource, SHPHandle hSHPDest, DBFHandle hDBFDest, int fieldIndex, int fieldsCount, List<string> stringValues, int lenCompare, bool equelsValues)
        {
            double[] bounds = new double[4];
            double[] bounds1 = new double[4];
            int nSourceEntityType = 0;
            int objectCount = 0;
            shpLib.SHPGetInfo(hSHPSource, ref objectCount, ref nSourceEntityType, ref bounds, ref bounds1);

            string sFieldName="";
            int nWidth=0;
            int nDecimals=0;

            for (int j = 0; j < objectCount; j++)
            {
                int iSource = j;
                string sValueM = shpLib.DBFReadStringAttribute(hDBFSource, j, fieldIndex);

                bool valueExist = false;

                if (sValueM.Length >= lenCompare)
                {
                    if (lenCompare == 0)
                    {
                        if (stringValues.Contains(sValueM) == true)
                        {
                            valueExist = true;
                        }
                    }
                    else
                    {
                        for (int y = 0; y < stringValues.Count; y++)
                        {
                            if (stringValues[y].Substring(0, lenCompare) == sValueM.Substring(0, lenCompare))
                            {
                                valueExist = true;
                            }
                        }
                    }
                }

                if (((sValueM.Length > 0) && (equelsValues==true) && (valueExist==true)) || ((equelsValues==false) && (valueExist==false)))
                {                   
                    SHPObject shpObj = shpLib.SHPReadObject(hSHPSource, iSource);
                    int iObject = shpLib.SHPWriteObject(hSHPDest, -1, shpObj);

                    // Attributes are copied by column index, which relies on the destination
                    // schema matching the source; only string, integer and double fields are
                    // written, and other types stay unwritten.
                    for (int i = 0; i < fieldsCount; i++)
                    {
                        DBFFieldType eFieldType = shpLib.DBFGetFieldInfo(hDBFSource, i, ref sFieldName, ref nWidth, ref nDecimals);
                        switch (eFieldType)
                        {
                            case DBFFieldType.DBFString:
                                shpLib.DBFWriteStringAttribute(hDBFDest, iObject, i, shpLib.DBFReadStringAttribute(hDBFSource, iSource, i));
                                break;
                            case DBFFieldType.DBFInteger:
                                shpLib.DBFWriteIntegerAttribute(hDBFDest, iObject, i, shpLib.DBFReadIntegerAttribute(hDBFSource, iSource, i));
                                break;
                            case DBFFieldType.DBFDouble:
                                shpLib.DBFWriteDoubleAttribute(hDBFDest, iObject, i, shpLib.DBFReadDoubleAttribute(hDBFSource, iSource, i));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the schema of sourcePath, then each selected shape with its attributes. The
        /// selection indices are used as record numbers in the file at sourcePath, so the layer
        /// must reflect that file. Returns false only when a file cannot be opened or created.
        /// </summary>
        private bool CreateCopyLayerFromSelection(TMLVectorLayerShapefile layer, string sourcePath, string destPath)
        {
            GISShapeLib shpLib = new GISShapeLib();

            //***Open shapefile***//
            SHPHandle hSHPSource = shpLib.SHPOpen(sourcePath, FileMode.Open, FileAccess.Read);
            if (hSHPSource == null)
            {
                return false;
            }
            DBFHandle hDBFSource = shpLib.DBFOpen(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (hDBFSource == null)
            {
                shpLib.SHPClose(hSHPSource);
                return false;
            }           
            double[] bounds = new double[4];
            double[] bounds1 = new double[4];
            int nSourceEntityType = 0;
            int sourceObjectCount = 0;
            shpLib.SHPGetInfo(hSHPSource, ref sourceObjectCount, ref nSourceEntityType, ref bounds, ref bounds1);

            //***Create output shapefile***//
            SHPHandle hSHPDest = shpLib.SHPCreate(destPath, nSourceEntityType);
            if (hSHPDest == null)
            {
                shpLib.SHPClose(hSHPSource);
                shpLib.DBFClose(hDBFSource);
                return false;
            }
            DBFHandle hDBFDest = shpLib.DBFCreate(destPath);
            if (hDBFDest == null)
            {
                shpLib.SHPClose(hSHPSource);
                shpLib.DBFClose(hDBFSource);
                shpLib.SHPClose(hSHPDest);
                return false;
            }
            string sFieldName = "";
            int nWidth = 0;
            int nDecimals = 0;
            int fieldsCount = shpLib.DBFGetFieldCount(hDBFSource);
            for (int y = 0; y < fieldsCount; y++)
            {
                DBFFieldType eFieldType = shpLib.DBFGetFieldInfo(hDBFSource, y, ref sFieldName, ref nWidth, ref nDecimals);
                shpLib.DBFAddField(hDBFDest, sFieldName, eFieldType, nWidth, nDecimals);
            }

            int objecCount = layer.GetSelectionCount();
            for (int i = 0; i < objecCount; i++)
            {
                int iSource = layer.GetSelectionShapeIndex(i);
                SHPObject shpObj = shpLib.SHPReadObject(hSHPSource, iSource);
                int iObject = shpLib.SHPWriteObject(hSHPDest, -1, shpObj);

                for (int y = 0; y < fieldsCount; y++)
                {
                    DBFFieldType eFieldType = shpLib.DBFGetFieldInfo(hDBFSource, y, ref sFieldName, ref nWidth, ref nDecimals);
                    switch (eFieldType)
                    {
                        case DBFFieldType.DBFString:
                            shpLib.DBFWriteStringAttribute(hDBFDest, iObject, y, shpLib.DBFReadStringAttribute(hDBFSource, iSource, y));
                            break;
                        case DBFFieldType.DBFInteger:
                            shpLib.DBFWriteIntegerAttribute(hDBFDest, iObject, y, shpLib.DBFReadIntegerAttribute(hDBFSource, iSource, y));
                            break;
                        case DBFFieldType.DBFDouble:
                            shpLib.DBFWriteDoubleAttribute(hDBFDest, iObject, y, shpLib.DBFReadDoubleAttribute(hDBFSource, iSource, y));
                            break;
                    }
                }
            }
            shpLib.SHPClose(hSHPSource);
            shpLib.DBFClose(hDBFSource);
            shpLib.SHPClose(hSHPDest);
            shpLib.DBFClose(hDBFDest);
            return true;
        }

        /// <summary>
        /// Collects the non-empty ADR_LES values of shapes whose NR_OST equals nrOst, keeping
        /// duplicates, in a form usable as stringValues by the copy helpers. Returns an empty list
        /// when either field is missing from the layer.
        /// </summary>
        protected List<string> getOdzInOst(TMLVectorLayerShapefile layerOddzPol, int nrOst)
        {
            List<string> address = new  List<string>();
            int shapeCount;
            int iOstIndex = layerOddzPol.FindFieldIndex("NR_OST");
            int iAddresIndex = layerOddzPol.FindFieldIndex("ADR_LES");
            if (iOstIndex >= 0 && iAddresIndex >= 0)
            {
                shapeCount = 0;
                shapeCount = layerOddzPol.GetShapesCount();
                for (int i = 0; i < shapeCount; i++)
                {
                    if (layerOddzPol.ReadIntegerAttribute(i, iOstIndex) == nrOst)
                    {
                        string sValue = layerOddzPol.ReadStringAttribute(i, iAddresIndex);
                        if (sValue.Length > 0)
                        {
                            address.Add(sValue);
                        }
                    }
                }
            }

            return address;
        }
	}
}
