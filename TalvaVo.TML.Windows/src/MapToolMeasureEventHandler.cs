/*
 * Declares the handler signature taking a sender and MapToolMeasureEventArgs.
 */
namespace TalvaVo.TML.Windows
{
	public delegate void MapToolMeasureEventHandler(object sender, MapToolMeasureEventArgs e);
}
