/*
 * Declares a TreeView subclass that adds no members beyond an empty constructor.
 */
using System.Windows.Forms;

namespace TalvaVo.MapLegend.Control
{
    public class MapLegendTree : TreeView
	{
		public MapLegendTree()
		{
		}
	}
}
