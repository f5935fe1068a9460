using System.ComponentModel;
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls {
	///<summary>
	/// Delegat ustawiony na zdarzenie dodania pliku.
	///</summary>
	public delegate void BeforeAddFileToListEventHandler(object sender, BeforeAddFileToListEventArgs ea);

	///<summary>
	/// Tryby pracy i wyświetlania katalogu i plików.
	///</summary>
	public enum FileDirectoryDisplayMode {
		///<summary>
		/// Tryb wyboru tylko katalogów.
		///</summary>
		[Description("Wybór katalogów.")]
		Directories = 0,

		///<summary>
		/// Tryb wyboru tylko plików.
		///</summary>
		[Description("Wybór plików.")]
		Files = 1,

		///<summary>
		/// Tryb pełnego wyboru.
		///</summary>
		[Description("Wybór plików i katalogów.")]
		Full = 2
	}

	///<summary>
	/// Schematy przeszukiwania głębi katalogów.
	///</summary>
	public enum FileDirectoryDirSearchMode {
		///<summary>
		/// Bez przeszukiwania.
		///</summary>
		None = 0,

		///<summary>
		/// Przeszukiwanie tylko pierwszego poziomu katalogów z bieżącego.
		///</summary>
		OneDirDepth = 1,

		///<summary>
		/// Przeszukiwanie dwóch poziomów katalogów od bieżącego.
		///</summary>
		TwoDirsDepth = 2,

		///<summary>
		/// Inteligentne przeszukiwanie katalogów.
		/// Jeżeli bezpośrednie katalogi potomne bieżącego nie zawierają
		/// podkatalogów, tryb działa jak <code>FileDirectoryDirSearchMode.OneDirDepth</code>
		/// Gdy katalogi potomne zawierają podkatalogi, tryb działa jak
		/// <code>FileDirectoryDirSearchMode.TwoDirsDepth</code>.
		///</summary>
		IntelligentDepth = 11
	}
}
