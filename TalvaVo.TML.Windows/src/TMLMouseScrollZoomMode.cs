/*
 * Byte-backed scroll-zoom modes: None 0, ZoomInForward 1, ZoomInBackward 2 implicitly.
 */
namespace TalvaVo.TML.Windows
{
	public enum TMLMouseScrollZoomMode : System.Byte
	{
		None = 0,
		ZoomInForward,
		ZoomInBackward
	}
}
