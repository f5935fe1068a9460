/*
 * Declares three event handler delegate types, for progress, forced layer addition and status
 * change, each taking a sender and typed event arguments.
 */
namespace CuttingDesigner
{
    public delegate void CuttingDesignerProgressEventHandler(object sender, CuttingDesignerProgressEventArgs e);
    public delegate void CuttingDesignerForceAddLayerEventHandler(object sender, CuttingDesignerForceAddLayerEventArgs e);
    public delegate void CuttingDesignerChangeStatusEventHandler(object sender, CuttingDesignerChangeStatusEventArgs e);
}
