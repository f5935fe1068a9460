using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control
{
	/// <summary>
	/// Style wypełnienia jako stałe short (wartości FillSymbolStyle), do instrukcji switch na FillSymbol.Style.
	/// </summary>
	public class FillSymbolType
	{
		public const short SOLID = (short)FillSymbolStyle.SolidFill;
		public const short TRANSPARENT = (short)FillSymbolStyle.TransparentFill;
		public const short HORIZONTAL = (short)FillSymbolStyle.HorizontalFill;
		public const short VERTICAL = (short)FillSymbolStyle.VerticalFill;
		public const short FDIAGONAL = (short)FillSymbolStyle.UpwardDiagonalFill;
		public const short BDIAGONAL = (short)FillSymbolStyle.DownwardDiagonalFill;
		public const short CROSS = (short)FillSymbolStyle.CrossFill;
		public const short DIAMOND = (short)FillSymbolStyle.DiagonalCrossFill;
		public const short GRAY25 = (short)FillSymbolStyle.LightGrayFill;
		public const short GRAY50 = (short)FillSymbolStyle.GrayFill;
		public const short BLACK = (short)FillSymbolStyle.DarkGrayFill;
	}

	/// <summary>
	/// Style linii jako stałe short (wartości LineSymbolStyle), do instrukcji switch na LineSymbol.Style.
	/// </summary>
	public class LineSymbolType
	{
		public const short SOLID = (short)LineSymbolStyle.SolidLine;
		public const short DASH = (short)LineSymbolStyle.DashLine;
		public const short DOT = (short)LineSymbolStyle.DotLine;
		public const short DASHDOT = (short)LineSymbolStyle.DashDotLine;
		public const short INSIDEFRAME = (short)LineSymbolStyle.DashDotDotLine;
	}
}
