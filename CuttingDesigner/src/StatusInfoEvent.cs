/*
 * Declares a callback delegate that receives one status message string.
 */
namespace CuttingDesigner
{
    public delegate void StatusInfoEvent(string msg);
}
