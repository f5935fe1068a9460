/*
 * Declares the handler signature taking a sender and MapToolWriteAttributesEventArgs.
 */
namespace TalvaVo.TML.Windows
{
	public delegate void MapToolWriteAttributesEventHandler(object sender, MapToolWriteAttributesEventArgs e);
}
