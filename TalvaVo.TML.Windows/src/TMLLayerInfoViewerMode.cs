/*
 * Byte-backed viewer modes; IdLayerObject takes the implicit value 1 after None.
 */
namespace TalvaVo.TML.Windows
{
	public enum TMLLayerInfoViewerMode : System.Byte
	{
		None = 0,
		IdLayerObject
	}
}
