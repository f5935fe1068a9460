/*
 * Draws a map legend onto a GDI+ surface: a header, then for each visible vector layer a row with
 * the layer symbol and label, followed by one row per entry of its enabled value and range
 * renderers. DrawImage works in two passes over the layers. The first counts rows to choose a row
 * height clamped between the scaled minimum and maximum. The second draws top to bottom, moving
 * drawTop down one row after each line. GenerateImage makes a bitmap of the configured size,
 * clears it to the back color and calls DrawImage with zero offsets.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control
{
	public class LegendImageGenerator
	{
		#region Private Members
		/// <summary>
		/// Row height bounds in pixels, multiplied by genScale before use.
		/// </summary>
		private const int MIN_ROW_HEIGHT = 5;
		private const int MAX_ROW_HEIGHT = 10;

		private System.Drawing.Color backColorVar = Color.White;
		private System.Drawing.Color foreColorVar = Color.Black;
		private System.Drawing.Size legendSizeVar;
		private System.Drawing.Font legendFontVar;
		#endregion Private Members

		/// <summary>
		/// Uses black text on white with Arial, whose size is later ignored in favour of sizes
		/// derived from the row height.
		/// </summary>
		public LegendImageGenerator(int width, int height)
		{
            legendSizeVar = new Size(width, height);
            legendFontVar = new Font("Arial", 12f);
		}

		/// <summary>
		/// Only the family and style of the given font are used; DrawImage sets every font size
		/// from the row height.
		/// </summary>
		public LegendImageGenerator(int width, int height, Color foreColor, Color backColor, Font font)
		{
			legendSizeVar = new System.Drawing.Size(width, height);
			this.foreColorVar = foreColor;
			this.backColorVar = backColor;
			this.legendFontVar = font;
		}

		#region Public Methods
		/// <summary>
		/// Same as the full overload with rendDesc false, so layer labels show no renderer name.
		/// </summary>
		public void DrawImage(MapLegendControl mapControl, Graphics gfxImage, int gfxOffsetX, int gfxOffsetY, double genScale)
		{
            DrawImage(mapControl, gfxImage, gfxOffsetX, gfxOffsetY, genScale, false);
		}

        public void DrawImage(MapLegendControl mapControl, Graphics gfxImage, int gfxOffsetX, int gfxOffsetY, double genScale, bool rendDesc)
        {
            // Get number of rows
            int rowCount = 2;	// (start at 2 to include legend header)
            // This counting loop must pick the same layers as the drawing loop below: each counted
            // layer adds one row for its own label plus one per value or range, or the chosen row
            // height will not fit what is drawn.
            for (short i = 0; i < mapControl.Layers.Count; ++i)
            {
                if ((mapControl.Layers[i].Visible == true) && (mapControl.Layers[i].LayerType == MapLegendLayerType.Vector))
                {
                    VectorLayer v = (VectorLayer)mapControl.Layers[i];
                    // The casts expect every visible vector layer to hold both a Value and a Range
                    // renderer, located by type through IndexOf.
                    ValueRenderer vRend = (ValueRenderer)v.Renderers[v.Renderers.IndexOf(MapLegendRendererType.Value)];
                    RangeRenderer rRend = (RangeRenderer)v.Renderers[v.Renderers.IndexOf(MapLegendRendererType.Range)];

                    if (vRend.RendererEnabled == true)
                        rowCount += vRend.Values.Count;

                    if (rRend.RendererEnabled == true)
                        rowCount += rRend.Ranges.Count;

                    ++rowCount;
                } // if
            } // for i

            // Prepare the Legend Image
            if (rowCount > 0)
            {
                int rowHeight;

                // The division is integer, done before the cast. With genScale 1: height 200 and
                // 12 rows gives 16, above 10, so rows are 10; height 100 gives 8, kept as is;
                // height 40 gives 3, raised to 5, so the 12 rows take 60 pixels, more than the
                // legend height.
                if (((double)(legendSizeVar.Height / rowCount)) < (MAX_ROW_HEIGHT * genScale))
                {
                    if (((double)(legendSizeVar.Height / rowCount)) > (MIN_ROW_HEIGHT * genScale))
                        rowHeight = legendSizeVar.Height / rowCount;
                    else
                        rowHeight = (int)(MIN_ROW_HEIGHT * genScale);
                }
                else
                    rowHeight = (int)(MAX_ROW_HEIGHT * genScale);

                // Each symbol cell is three rows wide, and labels start just right of it.
                int symbolWidth = rowHeight * 3;
                Size symbolSize = new Size(symbolWidth, rowHeight);
                // A single symbol generator is reused for every row, filling its cell with the
                // legend back color.
                SymbolImageGenerator symbolImageGenerator = new SymbolImageGenerator(symbolSize, this.backColorVar);

                int drawTop = 0,
                    drawLeft = 0,
                    drawY = 0;

                SolidBrush drawBrush = new SolidBrush(this.foreColorVar);
                // Font sizes scale with the row: the header is 1.0 times the row height, bold and
                // underlined; layer labels are 0.75 times, bold; entry names are 0.6 times. A row
                // height of 8 gives 8, 6 and 4.8.
                Font headerFont = new Font(this.legendFontVar.FontFamily, (float)((double)rowHeight * 1.0),
                    FontStyle.Bold | FontStyle.Underline),
                    rendFont = new Font(this.legendFontVar.FontFamily, (float)((double)rowHeight * 0.75),
                    this.legendFontVar.Style | FontStyle.Bold),
                    rendvalFont = new Font(this.legendFontVar.FontFamily, (float)((double)rowHeight * 0.6),
                    this.legendFontVar.Style);

                // Draw Header
                gfxImage.DrawString("LEGENDA", headerFont, drawBrush, new Point(drawLeft + gfxOffsetX, drawY + gfxOffsetY));
                // The header takes two rows, matching the starting rowCount of 2.
                drawTop = 2 * symbolSize.Height;

                // Draw Renderers
                for (short i = 0; i < mapControl.Layers.Count; ++i)
                {
                    if ((mapControl.Layers[i].Visible == true) && (mapControl.Layers[i].LayerType == MapLegendLayerType.Vector))
                    {
                        VectorLayer v = (VectorLayer)mapControl.Layers[i];
                        ValueRenderer vRend = (ValueRenderer)v.Renderers[v.Renderers.IndexOf(MapLegendRendererType.Value)];
                        RangeRenderer rRend = (RangeRenderer)v.Renderers[v.Renderers.IndexOf(MapLegendRendererType.Range)];

                        // Layer Draw Symbol
                        symbolImageGenerator.DrawImage(v.Symbol, gfxImage, gfxOffsetX, drawTop + gfxOffsetY);
                        drawLeft = symbolWidth;
                        // Centres the text in its row: top of the row, plus half the row height
                        // (integer division), minus half the font's line height.
                        drawY = (int)(drawTop + rowHeight / 2 - (rendFont.GetHeight(gfxImage) / 2));

                        // When rendDesc is true, the value renderer's name is used if that
                        // renderer is enabled; otherwise the range renderer's name is used if it
                        // is enabled. When both are enabled, only the value name appears.
                        string layerLabel = v.LayerName;
                        // Layer Draw Label
                        if (vRend.RendererEnabled == true && rendDesc != false)
                            layerLabel += " (" + vRend.RendererName + ")";
                        else if (rRend.RendererEnabled == true)
                            if (rendDesc)
                                layerLabel += " (" + rRend.RendererName + ")";

                        gfxImage.DrawString(layerLabel, rendFont, drawBrush, new Point(drawLeft + gfxOffsetX, drawY + gfxOffsetY));
                        // Moves down one row past the layer's own line before its entries.
                        drawTop += symbolSize.Height;

                        // Draw Value Renderer
                        if (vRend.RendererEnabled == true)
                        {
                            // Each value gets its own row, with its symbol at the left edge and
                            // its name beside it in the smaller font.
                            for (short j = 0; j < vRend.Values.Count; ++j)
                            {
                                symbolImageGenerator.DrawImage(vRend.Values[j].Symbol, gfxImage, gfxOffsetX, drawTop + gfxOffsetY);
                                drawLeft = symbolWidth;
                                drawY = (int)(drawTop + rowHeight / 2 - (rendvalFont.GetHeight(gfxImage) / 2));
                                gfxImage.DrawString(vRend.Values[j].Name, rendvalFont, drawBrush, new Point(drawLeft + gfxOffsetX, drawY + gfxOffsetY));
                                drawTop += symbolSize.Height;
                            } // for j
                        }

                        // Draw Range Renderer
                        if (rRend.RendererEnabled == true)
                        {
                            // Ranges come after values, using the same layout, so a layer with
                            // both renderers enabled lists every value and then every range.
                            for (short j = 0; j < rRend.Ranges.Count; ++j)
                            {
                                symbolImageGenerator.DrawImage(rRend.Ranges[j].Symbol, gfxImage, gfxOffsetX, drawTop + gfxOffsetY);
                                drawLeft = symbolWidth;
                                drawY = (int)(drawTop + rowHeight / 2 - (rendvalFont.GetHeight(gfxImage) / 2));
                                gfxImage.DrawString(rRend.Ranges[j].Name, rendvalFont, drawBrush, new Point(drawLeft + gfxOffsetX, drawY + gfxOffsetY));
                                drawTop += symbolSize.Height;
                            } // for j
                        }
                    } // if
                } // for i
            } // if			
        }

		/// <summary>
		/// Same as the full overload with rendDesc false.
		/// </summary>
		public System.Drawing.Image GenerateImage(MapLegendControl mapControl, double genScale)
		{
            return GenerateImage(mapControl, genScale, false);
		}

        public System.Drawing.Image GenerateImage(MapLegendControl mapControl, double genScale, bool rendDesc)
        {
            // Generate the image
            // 32 bpp: under Mono a 24 bpp bitmap is not displayed.
            Bitmap img = new Bitmap(legendSizeVar.Width, legendSizeVar.Height, PixelFormat.Format32bppRgb);
            Graphics gfx = Graphics.FromImage(img);

            // Paints the whole bitmap with the back color before drawing, so areas outside symbols
            // and text have a set color.
            FillTransparent(gfx);

            DrawImage(mapControl, gfx, 0, 0, genScale, rendDesc);

            return img;
        }
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Clears the entire surface to backColorVar; the 32 bpp RGB format has no alpha, so the
		/// result is opaque.
		/// </summary>
		private void FillTransparent(Graphics gfx)
		{
            gfx.Clear(backColorVar);
		}
		#endregion Private Methods
	}
}
