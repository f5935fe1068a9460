using System.Windows.Forms;

namespace TalvaVo.Windows.Controls {
	/// <summary>
	/// Delegat zdarzenia z argumentem typu DataGridTableEventArgs.
	/// </summary>
	public delegate void DataGridTableEventHandler(object sender, DataGridTableEventArgs ea);
}
