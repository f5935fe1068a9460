/*
 * Declares the handler signature taking a sender and MapToolAfterSelectionEventArgs.
 */
namespace TalvaVo.TML.Windows
{
	public delegate void MapToolAfterSelectionEventHandler(object sender, MapToolAfterSelectionEventArgs e);
}
