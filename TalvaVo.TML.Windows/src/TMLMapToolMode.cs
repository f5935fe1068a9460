/*
 * Byte-backed tool modes, numbered implicitly from None as 0 to MeasureArea as 13.
 */
namespace TalvaVo.TML.Windows
{
	public enum TMLMapToolMode : System.Byte
	{
		None,
		Pointer,
		ZoomIn,
		ZoomOut,
		PanView,
		CenterView,
		EditSelectObject,
		EditMovePoint,
		EditAddPoint,
		EditDeleteObject,
		EditMoveObject,
		EditWriteAttributes,
		MeasureLength,
		MeasureArea,
		/// <summary>
		/// Given 101 outright, leaving a gap above the implicit values.
		/// </summary>
		Custom = 101,
	}
}
