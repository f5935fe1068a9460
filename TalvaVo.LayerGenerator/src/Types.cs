/*
 * Declares the shared types of the layer generator: a four-value operation enum, the IDerLayer
 * builder contract, the ILayerGenerator contract that LayerGenerator implements, and two small
 * coordinate structs. A caller coded against ILayerGenerator reaches every builder only through
 * the generator's Make methods and events.
 */
using System;
using TalvaVo.Events;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// No values are assigned, so they are 0 to 3 in declared order. Reordering the members changes
    /// any stored or cast integer.
    /// </summary>
    public enum GpcOperation
	{
		Difference,
		Intersection,
		XOr,
		Union
	}

    /// <summary>
    /// Describes a builder you set up through properties and then run with MakeLayer, which returns
    /// false on failure. It reports progress through LayerCreateProgressChange.
    /// </summary>
    public interface IDerLayer
    {
        TalvaVo.DBManager.IDBMConnection SILPConnection { get; set; }
        bool IsODBC { get; set; }
        bool IsDBStringConvForced { get; set; }
        string LayerName { get; set;}
	    string BaseLayerName {get; set;}
	    string Query {get; set;}
        string ProgressInfo { get; set; }
        decimal OffsetForCodes { get; set; }

        event ProgressChangeEventHandler LayerCreateProgressChange;
        bool MakeLayer();  
    }

    /// <summary>
    /// The event set and method list that LayerGenerator implements. Callers that hold this
    /// interface get the same Before, After and Failed sequence as that class.
    /// </summary>
    public interface ILayerGenerator
    {
        TalvaVo.DBManager.IDBMConnection SILPConnection { get; set; }
        bool IsODBC { get; set; }
        bool IsDBStringConvForced { get; set; }

        event EventHandler BeforeLayerGeneratorCreate;
        event EventHandler AfterLayerGeneratorCreate;
        event EventHandler LayerGeneratorCreateFailed;
        event ProgressChangeEventHandler LayerGeneratorCreateProgressChange;

        bool MakeWydz_Pol(string srcFile, string destFile, int val);

        bool MakeOddz_Pol(string srcFile, string destFile, int val);
        bool MakeOd_Pkt(string srcFile, string destFile, int val);
        bool MakeOd_Pkt_FromOddz(string oddzFile, string destFile);
        bool MakeOw_Pkt(string srcFile, string destFile, int val);
        bool MakeOw_Pkt_FromWydz(string wydzFile, string destFile);
        bool MakeOst_Pol(string srcFile, string destFile);
        bool MakeOst_Lin_Automatic(string ostFile, string oddzFile, string destFile, double tinyArea);
        bool MakeOst_Lin_FromFile(string linFile, string ostFile, string oddzFile, string destFile, double tinyArea);
        bool MakeWydz_Bl(string wydzRebFile, string ostPolFile, string destFile, double minBorderLen);
        bool UpdateWydzBlR(string fileName, int[] indeicesToRemove, int newIntOb);
        bool MakePas_Zreb(string wydzBlFile, string wydzBlFile_R, string ostLinFile, string wydzRebFile, string ostPolFile, string destFile, double smallPolysArea,
                            bool cutLayerWithLines, string linesFile, string destFile2);

        bool Recut_PasZreb(ShpLib.SHPObject wydzBl, ShpLib.SHPObject wydzBlSub, ShpLib.SHPObject cutLine,
                            int id_ob, int nr_ost, int nr_ost_add, double max_pow, int max_szer, int nr_obr, int is_o, 
                            string rebnia, double firstCutArea, int firstCutWidth, bool isAreaCriteria, int nrDzStart,
                            string ostLinFile, string wydzPolFile, string ostPolFile, string pasZrebFile, int[] indices, string destFile,
                            bool cutLayerWithLines, string linesLayerName, string wydzBlRFile);

        bool MakeDzial_Zreb(string pasZrebFile, string destFile);
    }

    #region Structs
    /// <summary>
    /// A value type, so assigning it copies both coordinates. Changing x on a copy leaves the
    /// original untouched.
    /// </summary>
    public struct VectorX
    {
        public double x;
        public double y;
    }

    /// <summary>
    /// A segment from P0 to P1. As a struct it is copied whole on assignment, including both
    /// endpoints.
    /// </summary>
    public struct SegmentX
    {
		public PointX P0;
		public PointX P1;
	}
    #endregion
}
