using System;
using System.Globalization;
using System.Drawing;
using System.IO;
using TalvaVo.MapLegend.Core;

namespace TalvaVo.TML.MapLegendProvider
{
    /// <summary>
    /// Provides tools to convert TML.NET classes into Map Legend equivalents.
    /// </summary>
    public sealed class TMLMapLegendConverter
    {
        /// <summary> Gets color of a concrete TML symbol. </summary>
        public static Color GetTMLSymbolColor(TMLSymbol symbol)
        {
            // Font, line and polygon symbols each keep their colour in a different property. Point
            // symbols share the polygon branch, so the cast to TMLPolygonSymbol assumes a point
            // symbol is also a polygon symbol; otherwise the cast gives null and the property read
            // throws.
            switch (symbol.SymbolType)
            {
                case TMLSymbolType.tsFont:
                    return (symbol as TMLFontSymbol).FontColor;
                case TMLSymbolType.tsLine:
                    return (symbol as TMLLineSymbol).LineColor;
                case TMLSymbolType.tsPoint:
                case TMLSymbolType.tsPolygon:
                    return (symbol as TMLPolygonSymbol).FillColor;
                default:
                    throw new ArgumentException("An unexpected type of symbol!");
            }
        }

        /// <summary>
        /// Gets a valid TMLSymbolType value depending on the content of 
        /// a Map Legend MapLegendSymbol.
        /// </summary>
        public static TMLSymbolType GetTMLSymbolType(MapLegendSymbol symbol)
        {
            // Fill and Line map directly. Every other legend symbol type is treated as a point,
            // and the point style then decides between a font symbol and a plain point symbol.
            switch (symbol.SymbolType)
            {
                case MapLegendSymbolType.Fill:
                    return TMLSymbolType.tsPolygon;
                case MapLegendSymbolType.Line:
                    return TMLSymbolType.tsLine;
                default:
                    {
                        // Style is stored as a short, so it is cast back to the point style enum
                        // before comparing. Only the Character style selects a font symbol.
                        PointSymbolStyle symbolStyle = (PointSymbolStyle)symbol.Style;
                        if (symbolStyle == PointSymbolStyle.Character)
                        {
                            return TMLSymbolType.tsFont;
                        }
                        else
                        {
                            return TMLSymbolType.tsPoint;
                        }
                    }
            }
        }

        /// <summary>
        /// Sets color of a concrete TML symbol.
        /// </summary>
        public static void SetTMLSymbolColor(TMLSymbol symbol, Color color)
        {
            // This mirrors GetTMLSymbolColor. Point symbols are written through the polygon
            // FillColor, so they must also be TMLPolygonSymbol instances or the assignment throws
            // on null.
            switch (symbol.SymbolType)
            {
                case TMLSymbolType.tsFont:
                    (symbol as TMLFontSymbol).FontColor = color;
                    break;
                case TMLSymbolType.tsLine:
                    (symbol as TMLLineSymbol).LineColor = color;
                    break;
                case TMLSymbolType.tsPoint:
                case TMLSymbolType.tsPolygon:
                    (symbol as TMLPolygonSymbol).FillColor = color;
                    break;
                default:
                    throw new ArgumentException("An unknown type of symbol!");
            }
        }

        /// <summary>
        /// Converts a TML label designer object into a Map Legend's LabelRenderer.
        /// </summary>
        /// <param name="fieldIndex">A valid index to an existing field.</param>
        /// <param name="srcRenderer">An instance of TMLLabelRenderer to convert.</param>
        public static LabelRenderer ToLabelRenderer(int fieldIndex, TMLLabelRenderer srcRenderer)
        {
            return ToLabelRenderer(new LabelRenderer(), fieldIndex, srcRenderer);
        }

        /// <summary>
        /// Synchronized an existing LabelRenderer with a TML label designer object.
        /// </summary>
        /// <param name="labelRenderer">Label renderer to update with TML data.</param>
        /// <param name="fieldIndex">A valid index to an existing field.</param>
        /// <param name="srcRenderer">An instance of TMLLabelRenderer to convert.</param>
        public static LabelRenderer ToLabelRenderer(LabelRenderer labelRenderer, int fieldIndex, TMLLabelRenderer srcRenderer)
        {
            // Background is always switched off here, whatever the state of the existing renderer.
            // FieldIndex is narrowed to short, so an index above 32767 would wrap.
            labelRenderer.Background = false;
            labelRenderer.FieldIndex = (short)fieldIndex;
            labelRenderer.Font = srcRenderer.GetFont();
            labelRenderer.ForeColor = srcRenderer.LabelColor;
            // The fixed Name is set on every sync. Only RendererName follows the map's renderer
            // name.
            labelRenderer.Name = "Opisy";
            labelRenderer.RendererEnabled = srcRenderer.ShowLabel;
            string rendererName = srcRenderer.GetName();
            // An empty map name is replaced with a fixed default, so the legend never shows a
            // blank renderer name. A null name would throw here, because Length is read without a
            // check.
            if (rendererName.Length == 0)
                rendererName = "Etykieta";
            labelRenderer.RendererName = rendererName;
            return labelRenderer;
        }

        /// <summary>
        /// Converts a TML field into an equivalent Map Legend's field type.
        /// </summary>
        public static MapLegendFieldType ToMapLegendFieldType(TMLField field)
        {
            switch (field.FieldType)
            {
                case TMLFieldType.Date:
                    return MapLegendFieldType.Date;
                case TMLFieldType.String:
                    return MapLegendFieldType.String;
                case TMLFieldType.Double:
                    // Only DBF numeric fields are narrowed. Those with no decimals and at most 9
                    // digits fit an Int32 and become Integer. Anything wider or fractional becomes
                    // String, so the value is not truncated. For example, length 9 with 0 decimals
                    // gives Integer, length 10 gives String, and 2 decimals gives String.
                    if (field is TMLDbfField)
                    {
                        if ((((TMLDbfField)field).FieldDecimals == 0) &&
                            (field.FieldLength <= 9))
                            return MapLegendFieldType.Integer;
                        else
                            return MapLegendFieldType.String;
                    }
                    // Non-DBF numeric fields are always reported as Integer.
                    return MapLegendFieldType.Integer;
                default:
                    throw new ArgumentException("An unexpected type of field!");
            }
        }

        /// <summary>
        /// Converts a TMLGGeometryType value into a valid MapLegendShapeType type.
        /// </summary>
        /// <param name="geometryType">One of TMLGGeometryType values.</param>
        public static MapLegendShapeType ToMapLegendShapeType(TMLGGeometryType geometryType)
        {
            switch (geometryType)
            {
                case TMLGGeometryType.Point:
                    return MapLegendShapeType.PointShape;
                case TMLGGeometryType.Line:
                    return MapLegendShapeType.LineShape;
                case TMLGGeometryType.Polygon:
                    return MapLegendShapeType.PolygonShape;
                default:
                    throw new ArgumentException("An unexpected type of shape!");
            }
        }

        /// <summary>
        /// Converts a concrete TML symbol into an equivalent MapLegendSymbol.
        /// </summary>
        /// <param name="symbol">An instance of TMLSymbol class.</param>
        public static MapLegendSymbol ToMapLegendSymbol(TMLSymbol symbol)
        {
            // Each call builds a fresh legend symbol, so renderer nodes never share symbol
            // instances with each other or with the layer.
            switch (symbol.SymbolType)
            {
                case TMLSymbolType.tsFont:
                    return UpdatePointSymbol(new PointSymbol(), symbol as TMLFontSymbol);
                case TMLSymbolType.tsLine:
                    return UpdateLineSymbol(new LineSymbol(), symbol as TMLLineSymbol);
                case TMLSymbolType.tsPoint:
                    return UpdatePointSymbol(new PointSymbol(), symbol as TMLPointSymbol);
                case TMLSymbolType.tsPolygon:
                    return UpdateFillSymbol(new FillSymbol(), symbol as TMLPolygonSymbol);
                default:
                    throw new ArgumentException("An unexpected type of range renderer's symbol!");
            }
        }

        /// <summary>
        /// Converts a TML range renderer into a range renderer of the MapLegend module.
        /// </summary>
        /// <param name="fieldIndex">A valid index of an existing field in a vector layer.</param>
        /// <param name="srcRenderer">A valid instance of TMLVectorRangeRenderer class.</param>
        public static RangeRenderer ToRangeRenderer(int fieldIndex, TMLVectorRangeRenderer srcRenderer)
        {
            return ToRangeRenderer(new RangeRenderer(), fieldIndex, srcRenderer);
        }

        /// <summary>
        /// Synchronized a range renderer's state with another instance of TMLVectorRangeRenderer.
        /// </summary>
        /// <param name="rangeRenderer">RangeRenderer instance to update with TML data.</param>
        /// <param name="fieldIndex">A valid index of an existing field in a vector layer.</param>
        /// <param name="srcRenderer">A valid instance of TMLVectorRangeRenderer class.</param>
        public static RangeRenderer ToRangeRenderer(RangeRenderer rangeRenderer, int fieldIndex, TMLVectorRangeRenderer srcRenderer)
        {
            // The existing ranges are cleared before rebuilding, so a repeated sync replaces the
            // list instead of appending duplicates. The source order is kept.
            rangeRenderer.FieldIndex = (short)fieldIndex;
            if (rangeRenderer.Ranges.Count > 0)
                rangeRenderer.Ranges.Clear();
            int count = srcRenderer.GetCount();
            for (int i = 0; i < count; i++)
            {
                RangeRendererNode node = new RangeRendererNode();
                // The invariant culture keeps the decimal point as "." regardless of the UI
                // locale. For example, min 0.5 and max 10 give "0.5 - 10". Break holds the upper
                // bound of the range.
                double maximum = srcRenderer.GetMaximum(i);
                string range = String.Format("{0} - {1}",
                    srcRenderer.GetMinimum(i).ToString(NumberFormatInfo.InvariantInfo),
                    maximum.ToString(NumberFormatInfo.InvariantInfo));
                node.Break = maximum;
                node.Name = range;
                node.Range = range;
                TMLSymbol srcSymbol = srcRenderer.GetSymbol(i);
                node.Symbol = ToMapLegendSymbol(srcSymbol);
                rangeRenderer.Ranges.Add(node);
            }
            string renderName = srcRenderer.GetName();
            if (renderName.Length == 0)
                renderName = "Przedziały";
            rangeRenderer.RendererName = renderName;
            // A range renderer that comes from the map is its active renderer, so it is always
            // enabled.
            rangeRenderer.RendererEnabled = true;  // by defaut, all default renderer is initially enabled.
            return rangeRenderer;
        }

        /// <summary>
        /// Converts a TML image layer into a raster layer instance of the MapLegend module.
        /// </summary>
        /// <param name="imageLayer">A valid instance of TMLImageLayer.</param>
        public static RasterLayer ToRasterLayer(TMLImageLayer imageLayer)
        {
            // The source path is split into a file name and a directory for the raster layer
            // constructor. For "C:\maps\a.tif" these are "a.tif" and "C:\maps".
            string fileName = imageLayer.GetSource();
            RasterLayer result = new RasterLayer(imageLayer.GetName(),
                Path.GetFileName(fileName),
                Path.GetDirectoryName(fileName));
            result.Visible = imageLayer.GetVisible();
            return result;
        }

        /// <summary>
        /// Converts a TML unique value renderer into a value renderer of the MapLegend module.
        /// </summary>
        /// <param name="fieldIndex">A valid index of an existing field in a vector layer.</param>
        /// <param name="srcRenderer">A valid instance of TMLVectorUniqueRenderer class.</param>
        public static ValueRenderer ToValueRenderer(int fieldIndex, TMLVectorUniqueRenderer srcRenderer)
        {
            return ToValueRenderer(new ValueRenderer(), fieldIndex, srcRenderer);
        }

        /// <summary>
        /// Synchronized an existing ValueRenderer with a TML renderer.
        /// </summary>
        /// <param name="valueRenderer">ValueRenderer instance to update with TML data.</param>
        /// <param name="fieldIndex">A valid index of an existing field in a vector layer.</param>
        /// <param name="srcRenderer">A valid instance of TMLVectorUniqueRenderer class.</param>
        public static ValueRenderer ToValueRenderer(ValueRenderer valueRenderer, int fieldIndex, TMLVectorUniqueRenderer srcRenderer)
        {
            valueRenderer.FieldIndex = (short)fieldIndex;
            // A value renderer that comes from the map is always enabled, just like the range
            // renderer.
            valueRenderer.RendererEnabled = true;  // by defaut, all default renderers are initially enabled.
            if (valueRenderer.Values.Count > 0)
                valueRenderer.Values.Clear();
            int count = srcRenderer.GetCount();
            // Each key is read once as an ANSI string and used as both the node name and the node
            // value. Duplicate keys from the source are added as separate nodes.
            string[] keys = new string[count];
            for (int i = 0; i < count; i++)
            {
                keys[i] = srcRenderer.GetKeyAsAnsi(i);
                TMLSymbol srcSymbol = srcRenderer.GetSymbol(i);
                ValueRendererNode node = new ValueRendererNode();
                node.Name = keys[i];
                node.Symbol = ToMapLegendSymbol(srcSymbol);
                node.Value = keys[i];
                valueRenderer.Values.Add(node);
            }
            string renderName = srcRenderer.GetName();
            if (renderName.Length == 0)
                renderName = "Wartości";
            valueRenderer.RendererName = renderName;
            return valueRenderer;
        }

        /// <summary>
        /// Converts a concrete layer instance into a layer of the MapLegend module.
        /// </summary>
        /// <param name="tmlLayer">A valid instance of TMLVectorLayerShapefile.</param>
        public static VectorLayer ToVectorLayer(TMLVectorLayerShapefile tmlLayer)
        {
            // The layer name, the file name of the first shapefile data set, and the full source
            // path are passed to the layer constructor. The shape type must be point, line or
            // polygon, or the conversion throws.
            string fileName = tmlLayer.GetSource();
            VectorLayer result = new VectorLayer(tmlLayer.GetName(),
                tmlLayer.GetShapefileData(0).GetFileName(), fileName,
                ToMapLegendShapeType(tmlLayer.GetShapeType()));
            // One adapter is added per field, in field order, so the legend field index matches
            // the map field index.
            int nFieldsCount = tmlLayer.GetFieldsCount();
            for (int i = 0; i < nFieldsCount; i++)
            {
                result.Fields.Add(new TMLLegendFieldAdapter(tmlLayer, i));
            }
            TMLSymbol symbol = tmlLayer.GetVectorRenderer().GetDefaultSymbol();
            result.Symbol = ToMapLegendSymbol(symbol);
            //  Add known renderers...
            int fieldIndex;
            short rendIndex = 0;
            TMLLabelRenderer labelRend = tmlLayer.GetLabelRenderer();
            // The label renderer is only synced when its field exists in the layer. An existing
            // Label renderer on the result is reused rather than duplicated.
            fieldIndex = tmlLayer.FindFieldIndex(labelRend.FieldName);
            if (fieldIndex >= 0)
            {
                rendIndex = result.Renderers.IndexOf(MapLegendRendererType.Label);
                LabelRenderer rend;
                if (rendIndex >= 0)
                    rend = result.Renderers[rendIndex] as LabelRenderer;
                else
                {
                    rend = new LabelRenderer();
                    result.Renderers.Add(rend);
                }
                ToLabelRenderer(rend, fieldIndex, labelRend);
            }
            TMLVectorRenderer vectRend = tmlLayer.GetVectorRenderer();
            // At most one of the range and unique branches runs, because a layer has a single
            // vector renderer type. Any other renderer type adds no thematic renderer.
            if (vectRend.GetRendererType() == TMLRendererType.Range)
            {
                TMLVectorRangeRenderer range = vectRend as TMLVectorRangeRenderer;
                fieldIndex = tmlLayer.FindFieldIndex(range.GetFieldName());
                if (fieldIndex >= 0)
                {
                    rendIndex = result.Renderers.IndexOf(MapLegendRendererType.Range);
                    RangeRenderer rend;
                    if (rendIndex >= 0)
                        rend = result.Renderers[rendIndex] as RangeRenderer;
                    else
                    {
                        rend = new RangeRenderer();
                        result.Renderers.Add(rend);
                    }
                    ToRangeRenderer(rend, fieldIndex, range);
                }
            }
            else if (vectRend.GetRendererType() == TMLRendererType.Unique)
            {
                TMLVectorUniqueRenderer unique = vectRend as TMLVectorUniqueRenderer;
                // Unlike the range branch, the field index is not checked here, so a value
                // renderer is created or updated even when FindFieldIndex returns a negative
                // index.
                fieldIndex = tmlLayer.FindFieldIndex(unique.GetFieldName());
                rendIndex = result.Renderers.IndexOf(MapLegendRendererType.Value);
                ValueRenderer rend;
                if (rendIndex >= 0)
                    rend = result.Renderers[rendIndex] as ValueRenderer;
                else
                {
                    rend = new ValueRenderer();
                    result.Renderers.Add(rend);
                }
                ToValueRenderer(rend, fieldIndex, unique);
            }
            // A scale renderer is always present on the result. It is enabled only when a positive
            // maximum scale is set.
            rendIndex = result.Renderers.IndexOf(MapLegendRendererType.Scale);
            ScaleRenderer sr;
            if (rendIndex >= 0)
                sr = result.Renderers[rendIndex] as ScaleRenderer;
            else
            {
                sr = new ScaleRenderer();
                result.Renderers.Add(sr);
            }
            double minScale = tmlLayer.GetMinScale();
            double maxScale = tmlLayer.GetMaxScale();
            if (maxScale > 0)
            {
                // The scales are truncated to int. For example, 2500.7 becomes 2500.
                sr.MinScale = (int)minScale;
                sr.MaxScale = (int)maxScale;
                sr.RendererEnabled = true;
            }
            else
                sr.RendererEnabled = false;
            result.Visible = tmlLayer.GetVisible();
            return result;
        }

        /// <summary>
        /// Updates an instance of a legend module's symbol with values obtained from a symbol of the map.
        /// </summary>
        /// <param name="legendSymbol">A valid instance of a legend module symbol.</param>
        /// <param name="mapSymbol">A valid instance of a one of map symbols.</param>
        public static MapLegendSymbol UpdateAnyLegendSymbol(MapLegendSymbol legendSymbol, TMLSymbol mapSymbol)
        {
            // The legend symbol must already be of the matching class. Otherwise the "as" cast
            // gives null and the update method throws when it sets the first property.
            switch (mapSymbol.SymbolType)
            {
                case TMLSymbolType.tsFont:
                    return UpdatePointSymbol(legendSymbol as PointSymbol, mapSymbol as TMLFontSymbol);

                case TMLSymbolType.tsLine:
                    return UpdateLineSymbol(legendSymbol as LineSymbol, mapSymbol as TMLLineSymbol);

                case TMLSymbolType.tsPoint:
                    return UpdatePointSymbol(legendSymbol as PointSymbol, mapSymbol as TMLPointSymbol);

                case TMLSymbolType.tsPolygon:
                    return UpdateFillSymbol(legendSymbol as FillSymbol, mapSymbol as TMLPolygonSymbol);

                default:
                    throw new ArgumentException("An unexpected type of map symbol!", "mapSymbol");
            }
        }

        /// <summary>
        /// Updates an instance of FillSymbol with values obtained from a TMLPolygonSymbol.
        /// </summary>
        /// <param name="fillSymbol">An instance of FillSymbol class.</param>
        /// <param name="srcSymbol">A valid instance of polygon symbol.</param>
        public static FillSymbol UpdateFillSymbol(FillSymbol fillSymbol, TMLPolygonSymbol srcSymbol)
        {
            fillSymbol.Color = srcSymbol.FillColor;
            // The outline is shown unless the map line style is lsNull. Line width is truncated to
            // short and used as the size.
            fillSymbol.Outline = (srcSymbol.LineStyle != TMLSymbolLineStyle.lsNull);
            fillSymbol.OutlineColor = srcSymbol.LineColor;
            fillSymbol.Size = (short)srcSymbol.LineWidth;
            // Only a solid fill counts as opaque. Every other fill style becomes Transparent in
            // the legend.
            fillSymbol.Style = srcSymbol.FillStyle == TMLSymbolFillStyle.fsSolid ? (short)FillSymbolStyle.SolidFill : (short)FillSymbolStyle.Transparent;
            // This value is a special one - it cannot be changed from Legend;
            fillSymbol.BitmapBrush = srcSymbol.BitmapBrush;
            return fillSymbol;
        }

        /// <summary>
        /// Updates an instance of LineSymbol with values obtained from a TMLLineSymbol.
        /// </summary>
        /// <param name="lineSymbol">An instance of LineSymbol class.</param>
        /// <param name="srcSymbol">A valid instance of line symbol.</param>
        public static LineSymbol UpdateLineSymbol(LineSymbol lineSymbol, TMLLineSymbol srcSymbol)
        {
            lineSymbol.Color = srcSymbol.LineColor;
            lineSymbol.Size = (short)srcSymbol.LineWidth;
            switch (srcSymbol.LineStyle)
            {
                case TMLSymbolLineStyle.lsDotted:
                    lineSymbol.Style = (short)LineSymbolStyle.Dotted;
                    break;
                case TMLSymbolLineStyle.lsNull:
                    // A null line style is shown in the legend as size 0. UpdateTMLLineSymbol
                    // reads size 0 back as lsNull, so the round trip keeps the line hidden.
                    lineSymbol.Size = 0;
                    lineSymbol.Style = (short)LineSymbolStyle.Solid;
                    break;
                default:
                    lineSymbol.Style = (short)LineSymbolStyle.Solid;
                    break;
            }
            return lineSymbol;
        }

        /// <summary>
        /// Updates an instance of PointSymbol with values obtained from a TMLPointSymbol.
        /// </summary>
        /// <param name="pointSymbol">An instance of PointSymbol class.</param>
        /// <param name="srcSymbol">A valid instance of point symbol.</param>
        public static PointSymbol UpdatePointSymbol(PointSymbol pointSymbol, TMLPointSymbol srcSymbol)
        {
            pointSymbol.Color = srcSymbol.FillColor;
            pointSymbol.Size = (short)srcSymbol.PointSize;
            // Point styles without a case here leave the existing legend Style unchanged.
            switch (srcSymbol.PointStyle)
            {
                case TMLSymbolPointStyle.psEllipse:
                    pointSymbol.Style = (short)PointSymbolStyle.Circle;
                    break;
                case TMLSymbolPointStyle.psStar:
                    pointSymbol.Style = (short)PointSymbolStyle.Star;
                    break;
                case TMLSymbolPointStyle.psRectangle:
                    pointSymbol.Style = (short)PointSymbolStyle.Square;
                    break;
            }
            return pointSymbol;
        }

        /// <summary>
        /// Updates an instance of PointSymbol with values obtained from a TMLFontSymbol.
        /// </summary>
        /// <param name="pointSymbol">An instance of PointSymbol class.</param>
        /// <param name="srcSymbol">A valid instance of font symbol.</param>
        public static PointSymbol UpdatePointSymbol(PointSymbol pointSymbol, TMLFontSymbol srcSymbol)
        {
            // Font style flags are combined from the three booleans. Font size and angle are
            // copied over, and Style is forced to Character so GetTMLSymbolType maps the symbol
            // back to a font symbol.
            pointSymbol.CharacterIndex = (short)srcSymbol.FontIndex;
            pointSymbol.Color = srcSymbol.FontColor;
            FontStyle fs = FontStyle.Regular;
            if (srcSymbol.FontBold)
                fs |= FontStyle.Bold;
            if (srcSymbol.FontItalic)
                fs |= FontStyle.Italic;
            if (srcSymbol.FontUnderline)
                fs |= FontStyle.Underline;
            pointSymbol.Font = new Font(srcSymbol.FontName,
                srcSymbol.FontSize, fs);
            pointSymbol.Rotation = srcSymbol.FontAngle;
            pointSymbol.Style = (short)PointSymbolStyle.Character;
            return pointSymbol;
        }

        /// <summary>
        /// Updates an instance of TMLFontSymbol with a legend's point symbol.
        /// </summary>
        /// <param name="fontSymbol">Destination symbol.</param>
        /// <param name="srcSymbol">Symbol to copy data from.</param>
        public static void UpdateTMLFontSymbol(TMLFontSymbol fontSymbol, PointSymbol srcSymbol)
        {
            // Rotation and font size are truncated to int. For example, a size of 10.5 becomes 10.
            fontSymbol.FontAngle = (int)srcSymbol.Rotation;
            Font fnt = srcSymbol.Font;
            fontSymbol.FontBold = fnt.Bold;
            fontSymbol.FontColor = srcSymbol.Color;
            fontSymbol.FontIndex = srcSymbol.CharacterIndex;
            fontSymbol.FontItalic = fnt.Italic;
            fontSymbol.FontName = fnt.Name;
            fontSymbol.FontSize = (int)fnt.Size;
            fontSymbol.FontUnderline = fnt.Underline;
        }

        /// <summary>
        /// Updates an instance of TMLLineSymbol with a legend's line symbol.
        /// </summary>
        /// <param name="lineSymbol">Destination symbol.</param>
        /// <param name="srcSymbol">Symbol to copy data from.</param>
        public static void UpdateTMLLineSymbol(TMLLineSymbol lineSymbol, LineSymbol srcSymbol)
        {
            lineSymbol.LineColor = srcSymbol.Color;
            LineSymbolStyle style = (LineSymbolStyle)srcSymbol.Style;
            if (style == LineSymbolStyle.Dotted)
                lineSymbol.LineStyle = TMLSymbolLineStyle.lsDotted;
            else
                lineSymbol.LineStyle = TMLSymbolLineStyle.lsSolid;
            // A size of 0 or less hides the line. The width is set to 1 and the style to lsNull,
            // overriding the Dotted or Solid choice made above.
            if (srcSymbol.Size > 0)
                lineSymbol.LineWidth = (int)srcSymbol.Size;
            else
            {
                lineSymbol.LineWidth = 1;
                lineSymbol.LineStyle = TMLSymbolLineStyle.lsNull;
            }
        }

        /// <summary>
        /// Updates an instance of TMLPointSymbol with a legend's point symbol.
        /// </summary>
        /// <param name="pointSymbol">Destination symbol.</param>
        /// <param name="srcSymbol">Symbol to copy data from.</param>
        public static void UpdateTMLPointSymbol(TMLPointSymbol pointSymbol, PointSymbol srcSymbol)
        {
            pointSymbol.PointSize = (int)srcSymbol.Size;
            PointSymbolStyle style = (PointSymbolStyle)srcSymbol.Style;
            // Legend styles without a case here, such as Character, leave PointStyle unchanged.
            switch (style)
            {
                case PointSymbolStyle.Circle:
                    pointSymbol.PointStyle = TMLSymbolPointStyle.psEllipse;
                    break;
                case PointSymbolStyle.Star:
                    pointSymbol.PointStyle = TMLSymbolPointStyle.psStar;
                    break;
                case PointSymbolStyle.Square:
                    pointSymbol.PointStyle = TMLSymbolPointStyle.psRectangle;
                    break;
            }
            // The following values cannot be changed from the Map Legend.
            pointSymbol.LineColor = Color.Black;
            pointSymbol.LineStyle = TMLSymbolLineStyle.lsSolid;
            pointSymbol.LineWidth = 1;
            pointSymbol.FillColor = srcSymbol.Color;
            pointSymbol.FillStyle = TMLSymbolFillStyle.fsSolid;
        }

        /// <summary>
        /// Updates an instance of TMLPolygonSymbol with a legend's fill symbol.
        /// </summary>
        /// <param name="polygonSymbol">Destination symbol.</param>
        /// <param name="srcSymbol">Symbol to copy data from.</param>
        public static void UpdateTMLPolygonSymbol(TMLPolygonSymbol polygonSymbol, FillSymbol srcSymbol)
        {
            // An empty bitmap brush leaves the map's brush in place. The legend cannot edit the
            // brush, it only passes back what it was given.
            if (srcSymbol.BitmapBrush.Length > 0)
                polygonSymbol.BitmapBrush = srcSymbol.BitmapBrush;
            polygonSymbol.LineColor = srcSymbol.OutlineColor;
            polygonSymbol.LineStyle = srcSymbol.Outline ? TMLSymbolLineStyle.lsSolid : TMLSymbolLineStyle.lsNull;
            polygonSymbol.LineWidth = (int)srcSymbol.Size;
            polygonSymbol.FillColor = srcSymbol.Color;
            // Only Transparent maps to no fill. Every other legend style is written as a solid
            // fill.
            polygonSymbol.FillStyle = srcSymbol.Style == (short)FillSymbolStyle.Transparent ? TMLSymbolFillStyle.Transparent : TMLSymbolFillStyle.fsSolid;
        }
    }
}
