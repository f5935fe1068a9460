/*
 * Shows modal, OK-only message boxes over the given owner window, with a Polish caption and a
 * warning or error icon; each method returns once the user closes the box.
 */
using System.Windows.Forms;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Okna komunikatów ostrzeżeń i błędów formularzy edycji.
	/// </summary>
	public static class MessageBoxUtils
	{
		public static void ShowWarningMessage(IWin32Window owner, string message)
		{
			MessageBox.Show(owner, message, "Ostrzeżenie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowErrorMessage(IWin32Window owner, string message)
		{
			MessageBox.Show(owner, message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
