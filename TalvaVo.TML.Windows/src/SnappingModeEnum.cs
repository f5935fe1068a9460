/*
 * Byte-backed snapping modes; None is zero, so an unset field reads None.
 */
namespace TalvaVo.TML.Windows
{
	public enum SnappingModeEnum : System.Byte
	{
		None = 0,
		SnapAll = 1,
		SnapCurrent = 2
	}
}
