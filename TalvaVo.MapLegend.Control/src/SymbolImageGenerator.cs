/*
 * Renders map legend symbols (point, line and fill) as small pictures. Each constructor fixes an
 * image size and a background colour, taken from an ImageList, a PictureBox or the arguments.
 * InitParams then precomputes centred shapes, scaled from the size, and stores them in fields.
 * DrawSymbol dispatches on SymbolType to the drawing method for that kind, and each method draws
 * one of the cached shapes. GenerateImage and DrawSymbol(Image) first clear the surface to the
 * background colour. DrawImage recomputes the shapes at a pixel offset, and that offset stays in
 * the fields for every later draw call.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TalvaVo.MapLegend.Core; 

namespace TalvaVo.MapLegend.Control
{
    public class SymbolImageGenerator
	{
		/// <summary>
		/// The upper bound GetLineWidth clamps to.
		/// </summary>
		public const short MAX_LINE_WIDTH = 4;

		private int heightHalfVar;
		private Size imgSizeVar;
		private int minSizeVar;
		private int widthHalfVar;
		/// <summary>
		/// Serves as the cleared background, the hatch background colour and the brush colour for
		/// TRANSPARENT fills, so consumers can key it out.
		/// </summary>
		private Color transparencyColorVar;
		private Rectangle fillRectVar;
		private Point[] linePointTabVar;
		private Rectangle ellipseRectVar;
		private Point[] crossHPointTabVar;
		private Point[] crossVPointTabVar;
		private Point[] trianglePointTabVar;
		private Rectangle squareRectVar;
		private PointF trueTypePointVar;

		public SymbolImageGenerator(ImageList ils)
		{
			imgSizeVar = ils.ImageSize;
			transparencyColorVar = ils.TransparentColor;
			InitParams();
		}

		public SymbolImageGenerator(int width, int height, Color transparencyColor)
		{
			imgSizeVar = new Size(width, height);
			transparencyColorVar = transparencyColor;
			InitParams();
		}

		public SymbolImageGenerator(PictureBox picBox)
		{
			imgSizeVar = picBox.ClientSize;
			transparencyColorVar = picBox.BackColor;
			InitParams();
		}

		public SymbolImageGenerator(Size imgSize, Color transparencyColor)
		{
			imgSizeVar = imgSize;
			transparencyColorVar = transparencyColor;
			InitParams();
		}

		/// <summary>
		/// Casts the symbol to the class that matches its SymbolType, so a mismatched object throws
		/// InvalidCastException. An unrecognised type throws MapLegendException.
		/// </summary>
		public void DrawSymbol(Graphics gfx, MapLegendSymbol symbol)
		{
			switch (symbol.SymbolType)
			{
				case MapLegendSymbolType.PointSymbol:
					DrawPointSymbol(gfx, (PointSymbol)symbol);
					break;
				case MapLegendSymbolType.LineSymbol:
					DrawLineSymbol(gfx, (LineSymbol)symbol);
					break;
				case MapLegendSymbolType.FillSymbol:
					DrawFillSymbol(gfx, (FillSymbol)symbol);
					break;
				default:
					throw new MapLegendException("Nieznany typ symbolu: '" + symbol.SymbolType + "'!");
			}
		}

		/// <summary>
		/// The whole image is cleared, but the shapes use the size given at construction, not the
		/// size of img.
		/// </summary>
		public void DrawSymbol(Image img, MapLegendSymbol symbol)
		{
			Graphics gfx;
			gfx = Graphics.FromImage(img);
			try
			{
				FillTransparent(gfx);
				DrawSymbol(gfx, symbol);
			}
			finally
			{
				gfx.Dispose();
			}
		}

		/// <summary>
		/// Moves all cached shapes by the offset so that the symbol lands inside a larger surface;
		/// the shifted geometry persists afterwards.
		/// </summary>
		public void DrawImage(MapLegendSymbol symbol, Graphics gfxImage, int gfxOffsetX, int gfxOffsetY)
		{
			InitParams(gfxOffsetX, gfxOffsetY);
			DrawSymbol(gfxImage, symbol);
		}

		public Image GenerateImage(MapLegendSymbol symbol)
		{
			// 32bpp (under Mono a 24bpp bitmap is not displayed) without an alpha channel, so transparency
			// relies on the cleared background colour being keyed out by the consumer, for example an
			// ImageList's TransparentColor.
			Bitmap bmp = new Bitmap(imgSizeVar.Width, imgSizeVar.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			// The caller owns and must dispose the returned bitmap; only the Graphics is released
			// here.
			Graphics gfx = Graphics.FromImage(bmp);
			try
			{
				FillTransparent(gfx);
				DrawSymbol(gfx, symbol);
			}
			finally
			{
				gfx.Dispose();
			}
			return bmp;
		}

		/// <summary>
		/// Maps each fill style to a hatch pattern. SOLID and TRANSPARENT use a plain brush
		/// instead, so their hatch style is never used. A non-empty BitmapBrush replaces both the
		/// fill and the outline.
		/// </summary>
		private void DrawFillSymbol(Graphics gfx, FillSymbol symbol)
		{
			System.Drawing.Drawing2D.HatchStyle hatchStyle;
			Brush singleBrush = null;

			switch (symbol.Style)
			{
				case FillSymbolType.BDIAGONAL:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal;
					break;
				case FillSymbolType.BLACK:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent70;
					break;
				case FillSymbolType.DIAMOND:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.OutlinedDiamond;
					break;
				case FillSymbolType.FDIAGONAL:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal;
					break;
				case FillSymbolType.GRAY50:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent50;
					break;
				case FillSymbolType.HORIZONTAL:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Horizontal;
					break;
				case FillSymbolType.GRAY25:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent25;
					break;
				case FillSymbolType.SOLID:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent90;
					singleBrush = new SolidBrush(symbol.Color);
					break;
				case FillSymbolType.TRANSPARENT:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent05;
					singleBrush = new SolidBrush(transparencyColorVar);
					break;
				case FillSymbolType.CROSS:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Cross;
					break;
				case FillSymbolType.VERTICAL:
					hatchStyle = System.Drawing.Drawing2D.HatchStyle.Vertical;
					break;
				default:
					throw new MapLegendException("Nieobsługiwany styl wypełnienia: '" + symbol.Style + "'!");
			}

			if (symbol.BitmapBrush.Length == 0)
			{
				if (singleBrush == null)
				{
					// The hatch lines use symbol.Color over the background colour, so the gaps are
					// keyed out with the rest of the background.
					singleBrush = new System.Drawing.Drawing2D.HatchBrush(hatchStyle, symbol.Color, transparencyColorVar);
				}
				try
				{
					gfx.FillRectangle(singleBrush, fillRectVar);
				}
				finally
				{
					singleBrush.Dispose();
				}

				// The outline width is symbol.Size, drawn around the same inset rectangle.
				if (symbol.Outline)
				{
					Pen pen = new Pen(symbol.OutlineColor, symbol.Size);
					try
					{
						gfx.DrawRectangle(pen, fillRectVar);
					}
					finally
					{
						pen.Dispose();
					}
				}
			}
			else
			{
				// The bitmap is drawn at its own pixel size from the rectangle's top-left corner,
				// not stretched to the rectangle.
				Bitmap bmp = new Bitmap(symbol.BitmapBrush);
				try
				{
					gfx.DrawImageUnscaled(bmp, fillRectVar);
				}
				finally
				{
					bmp.Dispose();
				}
			}
		}

		/// <summary>
		/// Draws a four-point zig-zag through the centre using symbol.Color and symbol.Size.
		/// INSIDEFRAME is drawn as dash-dot-dot.
		/// </summary>
		private void DrawLineSymbol(Graphics gfx, LineSymbol symbol)
		{
			Pen pen = new Pen(symbol.Color, symbol.Size);
			switch (symbol.Style)
			{
				case LineSymbolType.DASHDOT:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
					break;
				case LineSymbolType.INSIDEFRAME:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
					break;
				case LineSymbolType.DASH:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					break;
				case LineSymbolType.DOT:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					break;
				case LineSymbolType.SOLID:
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
					break;
				default:
					throw new MapLegendException("Nieobsługiwany styl lini: '" + symbol.Style + "'!");
			}
			gfx.DrawLines(pen, linePointTabVar);
		}

		/// <summary>
		/// Filled shapes use symbol.Color with a 1 px black outline. The cross has no fill and is
		/// drawn in the symbol colour. A TrueType symbol draws the character whose code is
		/// CharacterIndex, at half the smaller image side.
		/// </summary>
		private void DrawPointSymbol(Graphics gfx, PointSymbol symbol)
		{
			SolidBrush singleBrush = new SolidBrush(symbol.Color);
			Pen pen = new Pen(Color.Black, 1);
			try
			{
				switch ((PointSymbolStyle)symbol.Style)
				{
						case PointSymbolStyle.CirclePoint:
							gfx.FillEllipse(singleBrush,ellipseRectVar);
							gfx.DrawEllipse(pen,ellipseRectVar);
							break;
						case PointSymbolStyle.CrossPoint:
							// The black pen is disposed before it is replaced so that the finally
							// block releases only the new pen.
							pen.Dispose();
							pen = new Pen(symbol.Color,1);
							gfx.DrawLine(pen,crossHPointTabVar[0],crossHPointTabVar[1]);
							gfx.DrawLine(pen,crossVPointTabVar[0],crossVPointTabVar[1]);
							break;
						case PointSymbolStyle.SquarePoint:
							gfx.FillRectangle(singleBrush,squareRectVar);
							gfx.DrawRectangle(pen,squareRectVar);
							break;
						case PointSymbolStyle.TrianglePoint:
							gfx.FillPolygon(singleBrush,trianglePointTabVar);
							gfx.DrawPolygon(pen,trianglePointTabVar);
							break;
						case PointSymbolStyle.TrueTypePoint:
							Font truetypeFont = new Font(symbol.Font.Name, minSizeVar / 2);
							string singleChar = ((char)symbol.CharacterIndex).ToString();
							gfx.DrawString(singleChar, truetypeFont, singleBrush, trueTypePointVar);
							break;
						default:
							throw new MapLegendException("Nieobsługiwany styl punktu: '" + symbol.Style + "'!");
				}
			}
			finally
			{
				pen.Dispose();
				singleBrush.Dispose();
			}
		}

        /// <summary>
        /// Starts from 2, which already lies inside the 1..MAX_LINE_WIDTH clamp, so the result is
        /// 2.
        /// </summary>
        private static float GetLineWidth(MapLegendSymbol symbol)
		{
				short size = 2;
			if (size < 1)
				size = 1;

			if (size > MAX_LINE_WIDTH)
				size = MAX_LINE_WIDTH;

			return size;
		}

		private void FillTransparent(Graphics gfx)
		{
			gfx.Clear(transparencyColorVar);
		}

		/// <summary>
		/// For a 32×24 image: the half sizes are 16 and 12, minSize is 24, pointDiameter is 8 and
		/// pointShift is 6. This gives a fill rectangle of (4,4,24,16), line points (4,12), (16,6),
		/// (16,18), (28,12), a 6×6 circle and square at (13,9), a cross from 13 to 19 across and 9
		/// to 15 down, and a triangle (16,6), (22,18), (10,18).
		/// </summary>
		private void InitParams(int gfxOffsetX, int gfxOffsetY)
		{
			heightHalfVar = imgSizeVar.Height / 2;
			minSizeVar = Math.Min(imgSizeVar.Width, imgSizeVar.Height);
			widthHalfVar = imgSizeVar.Width / 2;

			int pointDiameter = minSizeVar / 3;
			int pointShift = minSizeVar / 4;

            fillRectVar = new Rectangle(pointDiameter / 2 + gfxOffsetX, pointDiameter / 2 + gfxOffsetY,
                imgSizeVar.Width - pointDiameter, imgSizeVar.Height - pointDiameter);

            linePointTabVar = new Point[4];
			linePointTabVar[0] = new Point(widthHalfVar - 2 * pointShift + gfxOffsetX, heightHalfVar + gfxOffsetY);
			linePointTabVar[1] = new Point(widthHalfVar + gfxOffsetX, heightHalfVar - pointShift + gfxOffsetY);
			linePointTabVar[2] = new Point(widthHalfVar + gfxOffsetX, heightHalfVar + pointShift + gfxOffsetY);
			linePointTabVar[3] = new Point(widthHalfVar + 2 * pointShift + gfxOffsetX, heightHalfVar + gfxOffsetY);

			ellipseRectVar = new Rectangle(widthHalfVar - pointShift / 2 + gfxOffsetX, heightHalfVar - pointShift / 2 + gfxOffsetY, pointShift, pointShift);
			
			crossHPointTabVar = new Point[2];
			crossVPointTabVar = new Point[2];
			crossHPointTabVar[0] = new Point(widthHalfVar - pointShift / 2 + gfxOffsetX, heightHalfVar + gfxOffsetY);
			crossHPointTabVar[1] = new Point(widthHalfVar + pointShift / 2 + gfxOffsetX, heightHalfVar + gfxOffsetY);
			crossVPointTabVar[0] = new Point(widthHalfVar + gfxOffsetX, heightHalfVar - pointShift / 2 + gfxOffsetY);
			crossVPointTabVar[1] = new Point(widthHalfVar + gfxOffsetX, heightHalfVar + pointShift / 2 + gfxOffsetY);
			
			squareRectVar = new Rectangle(widthHalfVar - pointShift / 2 + gfxOffsetX, heightHalfVar - pointShift / 2 + gfxOffsetY, pointShift, pointShift);
			
			trianglePointTabVar = new Point[3];
			trianglePointTabVar[0] = new Point(widthHalfVar + gfxOffsetX, heightHalfVar - pointShift + gfxOffsetY);
			trianglePointTabVar[1] = new Point(widthHalfVar + pointShift + gfxOffsetX, heightHalfVar + pointShift + gfxOffsetY);
			trianglePointTabVar[2] = new Point(widthHalfVar - pointShift + gfxOffsetX, heightHalfVar + pointShift + gfxOffsetY);

			// The character is anchored at the top edge, pointShift left of centre.
			trueTypePointVar = new PointF(widthHalfVar - pointShift + gfxOffsetX, gfxOffsetY);
		}

		/// <summary>
		/// A zero offset suits standalone images built by GenerateImage.
		/// </summary>
		private void InitParams()
		{
			InitParams(0, 0);
		}
	}
}
