/*
 * Models a map legend as a tree of layers, renderers and symbols that writes itself out as
 * XML-like text. MapLegendLayers holds the layers in order. A VectorLayer owns a field list, a
 * default symbol picked from its shape type, and a MapLegendRenderers list seeded with five
 * renderers. Value and range renderers keep lists of nodes, each pairing a label with a
 * MapLegendSymbol. ToXmlString calls cascade down this tree: layer, then each enabled renderer,
 * then its nodes, then their symbols, each appending newline-terminated elements. Turning a
 * renderer's enabled flag off can reset its field index and discard its nodes, so that flag is
 * shared state that later serialisation and counting depend on.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;

namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Styles are stored through MapLegendSymbol.Style as a short and cast back to this enum.
    /// Because the underlying type is short, every value fits that property without loss.
    /// </summary>
    public enum FillSymbolStyle : short
	{
		SolidFill = 0,
		TransparentFill = 1,
		HorizontalFill = 2,
		VerticalFill = 3,
		UpwardDiagonalFill = 4,
		DownwardDiagonalFill = 5,
		CrossFill = 6,
		DiagonalCrossFill = 7,
		LightGrayFill = 8,
		GrayFill = 9,
		DarkGrayFill = 10,
		/// <summary>
		/// Alias of TransparentFill, so both names mean 1. Which of the two names Enum.ToString
		/// returns for 1 is not specified by .NET, so compare numeric values rather than names.
		/// </summary>
		Transparent = TransparentFill
	}
    /// <summary>
    /// One class break of a RangeRenderer: a display name, a range text, a numeric break value and
    /// the symbol drawn for it. Name, Range and Symbol all start null, and ToXmlString dereferences
    /// all three, so callers must set them before serialising.
    /// </summary>
    public class RangeRendererNode
    {
        private MapLegendSymbol rangeSymbolVar = null;
        private string rangeRangeVar = null;
        private string rangeNameVar = null;
        /// <summary>
        /// Defaults to 0 when no break is assigned, and is written as-is into the Break attribute.
        /// </summary>
        private double rangeBreakVar = 0;

        public string Range { get { return rangeRangeVar; } set { rangeRangeVar = value; } }
        public string Name { get { return rangeNameVar; } set { rangeNameVar = value; } }
        public double Break { get { return rangeBreakVar; } set { rangeBreakVar = value; } }
        public MapLegendSymbol Symbol { get { return rangeSymbolVar; } set { rangeSymbolVar = value; } }

        /// <summary>
        /// Emits a Range element with Name, Range and Break attributes, then the nested symbol
        /// element, then the closing tag. Name and Range have only their angle brackets replaced: a
        /// Range of "&lt;10" is written as "&amp;lt;10". Break goes through AppendFormat with the
        /// current culture, so 2.5 may appear as "2,5" under a culture that uses a decimal comma.
        /// </summary>
        public string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Range Name=\"{0}\" Range=\"{1}\" Break=\"{2}\">\n", rangeNameVar.Replace("<", "&lt;").Replace(">", "&gt;"),
                                                                                          rangeRangeVar.Replace("<", "&lt;").Replace(">", "&gt;"),
                                                                                          rangeBreakVar);
            // Delegates to the symbol's own ToXmlString, so the node's output shape depends on
            // whether it holds a point, line or fill symbol.
            xmlBuilder.Append(rangeSymbolVar.ToXmlString());
            xmlBuilder.Append("</Range>\n");

            return xmlBuilder.ToString();
        }
    }
    /// <summary>
    /// Common base for every renderer a VectorLayer holds. MapLegendRenderers dispatches on
    /// RendererType, and counts by RendererLevel together with RendererEnabled.
    /// </summary>
    public abstract class MapLegendRenderer
    {
        protected string rendererNameVar = null;
        /// <summary>
        /// Set only by subclass constructors: value and range use 1, select 2, label 3, scale 4. It
        /// has no public setter, so a renderer's level is fixed once it is constructed.
        /// </summary>
        protected short rendererLevelVar;

        public string RendererName { get { return rendererNameVar; } set { rendererNameVar = value; } }
        public short RendererLevel { get { return rendererLevelVar; } }
        public abstract MapLegendRendererType RendererType { get; }
        /// <summary>
        /// Upper bound for the index passed to Symbol and SymbolName. Fixed-symbol renderers report
        /// 1; node-based ones report their current node count.
        /// </summary>
        public abstract short SymbolCount { get; }

        public abstract bool RendererEnabled { get; set; }

        /// <summary>
        /// Valid indexes run from 0 to SymbolCount-1. Single-symbol subclasses ignore the index
        /// entirely.
        /// </summary>
        public abstract MapLegendSymbol Symbol(short symbolIndex);
        public abstract string SymbolName(short symbolIndex);
        public abstract string ToXmlString();
    }
    /// <summary>
    /// Label renderer with one fixed symbol. Its font, colours and background flag are written to
    /// XML; the symbol is only handed out through Symbol.
    /// </summary>
    public class LabelRenderer : MapLegendRenderer
    {
        private bool rendererEnabledVar = false;
        private PointSymbol labelSymbolVar = null;
        private string labelNameVar = null;
        private Font labelFontVar = null;
        private Color foreColorVar = Color.Black;
        private Color backColorVar = Color.White;
        private bool backgroundVar = false;
        /// <summary>
        /// -1 marks "no field chosen". It is restored whenever the renderer is disabled.
        /// </summary>
        private short labelFieldIndexVar = -1;

        public string Name { get { return labelNameVar; } set { labelNameVar = value; } }
        public short FieldIndex { get { return labelFieldIndexVar; } set { labelFieldIndexVar = value; } }
        public Font Font { get { return labelFontVar; } set { labelFontVar = value; } }
        /// <summary>
        /// Setting ForeColor also recolours the shared label symbol, so the legend swatch follows
        /// the text colour. Setting BackColor has no such side effect.
        /// </summary>
        public Color ForeColor { get { return foreColorVar; } set { foreColorVar = value; labelSymbolVar.Color = value; } }
        public Color BackColor { get { return backColorVar; } set { backColorVar = value; } }
        public bool Background { get { return backgroundVar; } set { backgroundVar = value; } }

        public override MapLegendRendererType RendererType { get { return MapLegendRendererType.LabelRenderer; } }
        public override short SymbolCount { get { return 1; } }

        /// <summary>
        /// Disabling resets FieldIndex to -1 but keeps the font, colours and name. Re-enabling
        /// therefore needs only a new field index.
        /// </summary>
        public override bool RendererEnabled
        {
            get { return rendererEnabledVar; }
            set
            {
                rendererEnabledVar = value;
                if (value == false)
                {
                    labelFieldIndexVar = -1;
                }
            }
        }

        /// <summary>
        /// Always returns the one label symbol, whatever index is passed.
        /// </summary>
        public override MapLegendSymbol Symbol(short symbolIndex)
        {
            return labelSymbolVar;
        }
        public override string SymbolName(short symbolIndex)
        {
            return labelNameVar;
        }
        /// <summary>
        /// Writes the font's name, size and style flags, then the label name, both colours as ARGB
        /// integers, the background flag and the field index. The Font property must not be null at
        /// this point, since its members are read directly.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Renderer Type=\"Label\" Name=\"{0}\">\n", this.RendererName);
            xmlBuilder.Append("<Font>\n");
            xmlBuilder.AppendFormat("<Name>{0}</Name>\n", labelFontVar.Name);
            xmlBuilder.AppendFormat("<Size>{0}</Size>\n", labelFontVar.Size);
            xmlBuilder.AppendFormat("<Bold>{0}</Bold>\n", labelFontVar.Bold);
            xmlBuilder.AppendFormat("<Italic>{0}</Italic>\n", labelFontVar.Italic);
            xmlBuilder.AppendFormat("<Strikeout>{0}</Strikeout>\n", labelFontVar.Strikeout);
            xmlBuilder.AppendFormat("<Underline>{0}</Underline>\n", labelFontVar.Underline);
            xmlBuilder.Append("</Font>\n");
            xmlBuilder.AppendFormat("<LabelName>{0}</LabelName>\n", labelNameVar);
            // Color.ToArgb packs alpha, red, green and blue into a signed int. The default
            // Color.Black therefore becomes -16777216.
            xmlBuilder.AppendFormat("<ForeColor>{0}</ForeColor>\n", foreColorVar.ToArgb());
            xmlBuilder.AppendFormat("<BackColor>{0}</BackColor>\n", backColorVar.ToArgb());
            xmlBuilder.AppendFormat("<Background>{0}</Background>\n", backgroundVar);
            xmlBuilder.AppendFormat("<FieldIndex>{0}</FieldIndex>\n", labelFieldIndexVar);
            xmlBuilder.Append("</Renderer>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Sets a fixed renderer name and level 3, then builds a fresh PointSymbol that the label
        /// renderer owns.
        /// </summary>
        public LabelRenderer()
        {
            rendererNameVar = "Opisy";
            rendererLevelVar = 3;
            labelSymbolVar = new PointSymbol();
            labelNameVar = "Etykieta";
            foreColorVar = Color.Black;
            backColorVar = Color.White;
            labelFontVar = new Font("Times New Roman", 10);
            labelFieldIndexVar = -1;

            // Configures the label symbol as a TrueType point drawn in black with its own font.
            // This is separate from labelFontVar, so changing Font later does not change this
            // symbol.
            this.labelSymbolVar.Size = 10;
            this.labelSymbolVar.Color = Color.Black;
            this.labelSymbolVar.Style = (short)PointSymbolStyle.TrueTypePoint;
            this.labelSymbolVar.Font = new Font("Times New Roman", 10);
            this.labelSymbolVar.CharacterIndex = 65;
        }
    }
    /// <summary>
    /// Renderer that maps attribute values to symbols through a ValueRendererNodes list. The list
    /// itself is exposed through Values for callers to fill.
    /// </summary>
    public class ValueRenderer : MapLegendRenderer
    {
        private ValueRendererNodes valueNodesVar = new ValueRendererNodes();
        private bool rendererEnabledVar = false;
        private short valueFieldIndexVar = -1;

        public short FieldIndex { get { return valueFieldIndexVar; } set { valueFieldIndexVar = value; } }
        public ValueRendererNodes Values { get { return valueNodesVar; } }

        public override MapLegendRendererType RendererType { get { return MapLegendRendererType.ValueRenderer; } }
        public override short SymbolCount { get { return valueNodesVar.Count; } }

        /// <summary>
        /// Disabling clears FieldIndex to -1 and discards every node, so the value classes must be
        /// rebuilt after re-enabling.
        /// </summary>
        public override bool RendererEnabled
        {
            get { return rendererEnabledVar; }
            set
            {
                rendererEnabledVar = value;
                if (value == false)
                {
                    valueFieldIndexVar = -1;
                    valueNodesVar.Clear();
                }
            }
        }

        /// <summary>
        /// Looks up the node at symbolIndex. An index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException from the underlying ArrayList.
        /// </summary>
        public override MapLegendSymbol Symbol(short symbolIndex)
        {
            return valueNodesVar[symbolIndex].Symbol;
        }
        public override string SymbolName(short symbolIndex)
        {
            return valueNodesVar[symbolIndex].Name;
        }
        /// <summary>
        /// Writes the nodes in insertion order, then the field index. The method does not check
        /// RendererEnabled itself; VectorLayer.ToXmlString does that filtering.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Renderer Type=\"Value\" Name=\"{0}\">\n", this.RendererName);
            for (short i = 0; i < valueNodesVar.Count; i++)
            {
                xmlBuilder.Append(valueNodesVar[i].ToXmlString());
            }
            xmlBuilder.AppendFormat("<FieldIndex>{0}</FieldIndex>\n", valueFieldIndexVar);
            xmlBuilder.Append("</Renderer>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Level 1, shared with RangeRenderer, so CountOn(1) counts both kinds when they are
        /// enabled.
        /// </summary>
        public ValueRenderer()
        {
            rendererNameVar = "Wartości";
            rendererLevelVar = 1;
            valueFieldIndexVar = -1;
        }
    }
    /// <summary>
    /// Base for point, line and fill symbols, holding colour and size. Subclasses expose their own
    /// style enum through the short Style property, which gives one untyped entry point for all
    /// kinds.
    /// </summary>
    public abstract class MapLegendSymbol
    {
        protected Color symbolColorVar = Color.Gray;
        protected short symbolSizeVar = 1;

        public Color Color { get { return symbolColorVar; } set { symbolColorVar = value; } }
        public short Size { get { return symbolSizeVar; } set { symbolSizeVar = value; } }

        public abstract MapLegendSymbolType SymbolType { get; }
        public abstract short Style { get; set; }

        public abstract string ToXmlString();

        /// <summary>
        /// Every subclass passes its own default colour and size here, or copies them from a source
        /// symbol.
        /// </summary>
        protected MapLegendSymbol(Color symbolColor, short symbolSize)
        {
            this.symbolColorVar = symbolColor;
            this.symbolSizeVar = symbolSize;
        }
    }
    /// <summary>
    /// Line symbol whose only extra state is its line style.
    /// </summary>
    public class LineSymbol : MapLegendSymbol
    {
        private LineSymbolStyle symbolStyleVar;

        public override MapLegendSymbolType SymbolType { get { return MapLegendSymbolType.LineSymbol; } }
        /// <summary>
        /// Casting a short to the enum does no range check, so a number with no named
        /// LineSymbolStyle member is stored and written back unchanged.
        /// </summary>
        public override short Style { get { return (short)symbolStyleVar; } set { symbolStyleVar = (LineSymbolStyle)value; } }

        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            // Colour goes out as an ARGB integer, and size and style as plain numbers. The element
            // has no children.
            xmlBuilder.AppendFormat("<Symbol Type=\"Line\" Color=\"{0}\" Size=\"{1}\" Style=\"{2}\">\n", this.Color.ToArgb(), this.Size, this.Style);
            xmlBuilder.Append("</Symbol>\n");

            return xmlBuilder.ToString();
        }

        public LineSymbol()
            : base(Color.Yellow,
                    1)
        {
            symbolStyleVar = LineSymbolStyle.SolidLine;
        }
        /// <summary>
        /// Copy constructor. Colour is a value type and the style is an enum, so the new symbol
        /// shares no mutable state with the source.
        /// </summary>
        public LineSymbol(LineSymbol srcSymbol)
            : base(srcSymbol.Color,
                    srcSymbol.Size)
        {
            symbolStyleVar = (LineSymbolStyle)srcSymbol.Style;
        }
    }
    /// <summary>
    /// Ordered list of layers. The position of a layer in the list is its index for Move, Insert
    /// and Remove.
    /// </summary>
    public class MapLegendLayers
    {
        private ArrayList layersVar = new ArrayList();

        /// <summary>
        /// The ArrayList count is cast to short, which wraps in the default unchecked context once
        /// the list exceeds 32767 layers.
        /// </summary>
        public short Count { get { return (short)layersVar.Count; } }
        public MapLegendLayer this[short index] { get { return (MapLegendLayer)layersVar[(int)index]; } }

        public int Add(RasterLayer rasterLayer)
        {
            return layersVar.Add(rasterLayer);
        }
        public int Add(VectorLayer vectorLayer)
        {
            return layersVar.Add(vectorLayer);
        }
        /// <summary>
        /// Dispatches on LayerType. Anything that is not a RasterLayer goes to the VectorLayer
        /// overload, so the cast there requires the object to really be a VectorLayer. Returns the
        /// new index from ArrayList.Add.
        /// </summary>
        public int Add(MapLegendLayer layer)
        {
            if (layer.LayerType == MapLegendLayerType.RasterLayer)
            {
                return Add((RasterLayer)layer);
            }
            else
            {
                return Add((VectorLayer)layer);
            }
        }

        public void Insert(short layerIndex, RasterLayer rasterLayer)
        {
            layersVar.Insert(layerIndex, rasterLayer);
        }
        public void Insert(short layerIndex, VectorLayer vectorLayer)
        {
            layersVar.Insert(layerIndex, vectorLayer);
        }
        /// <summary>
        /// Uses the same dispatch as Add. layerIndex may range from 0 to Count, where Count appends
        /// at the end.
        /// </summary>
        public void Insert(short layerIndex, MapLegendLayer layer)
        {
            if (layer.LayerType == MapLegendLayerType.RasterLayer)
            {
                Insert(layerIndex, (RasterLayer)layer);
            }
            else
            {
                Insert(layerIndex, (VectorLayer)layer);
            }
        }

        /// <summary>
        /// Removes first, then inserts into the shortened list, so toIndex refers to positions
        /// after the removal. For [A,B,C], Move(0,2) yields [B,C,A] and Move(2,0) yields [C,A,B].
        /// </summary>
        public void Move(short fromIndex, short toIndex)
        {
            MapLegendLayer tempLayer = this[fromIndex];
            Remove(fromIndex);
            Insert(toIndex, tempLayer);
        }
        /// <summary>
        /// Later layers shift down by one, so any index held by a caller past this point becomes
        /// stale.
        /// </summary>
        public void Remove(short layerIndex)
        {
            layersVar.RemoveAt(layerIndex);
        }
        public void Clear()
        {
            layersVar.Clear();
        }
    }
    /// <summary>
    /// Renderer that maps numeric breaks to symbols through a RangeRendererNodes list. FirstColor
    /// and LastColor read the ends of that list.
    /// </summary>
    public class RangeRenderer : MapLegendRenderer
    {
        private RangeRendererNodes rangeNodesVar = new RangeRendererNodes();
        private bool rendererEnabledVar = false;
        private short rangeFieldIndexVar = -1;

        public short FieldIndex { get { return rangeFieldIndexVar; } set { rangeFieldIndexVar = value; } }
        /// <summary>
        /// With at least one range, this is the colour of the first node's symbol. With none, it is
        /// Yellow.
        /// </summary>
        public Color FirstColor { get { if (this.SymbolCount > 0) { return Symbol(0).Color; } return Color.Yellow; } }
        /// <summary>
        /// With 3 ranges this reads Symbol(2).Color; with no ranges it is Brown. A node whose
        /// Symbol is null would throw here.
        /// </summary>
        public Color LastColor { get { if (this.SymbolCount > 0) { return Symbol((short)(SymbolCount - 1)).Color; } return Color.Brown; } }
        public RangeRendererNodes Ranges { get { return rangeNodesVar; } }

        public override MapLegendRendererType RendererType { get { return MapLegendRendererType.RangeRenderer; } }
        public override short SymbolCount { get { return rangeNodesVar.Count; } }

        /// <summary>
        /// Like ValueRenderer, disabling drops the field index to -1 and clears all range nodes.
        /// </summary>
        public override bool RendererEnabled
        {
            get { return rendererEnabledVar; }
            set
            {
                rendererEnabledVar = value;
                if (value == false)
                {
                    rangeFieldIndexVar = -1;
                    rangeNodesVar.Clear();
                }
            }
        }

        public override MapLegendSymbol Symbol(short symbolIndex)
        {
            return rangeNodesVar[symbolIndex].Symbol;
        }
        public override string SymbolName(short symbolIndex)
        {
            return rangeNodesVar[symbolIndex].Name;
        }
        /// <summary>
        /// Emits each range node in list order, then the field index, inside a Range-typed Renderer
        /// element.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Renderer Type=\"Range\" Name=\"{0}\">\n", this.RendererName);
            for (short i = 0; i < rangeNodesVar.Count; i++)
            {
                xmlBuilder.Append(rangeNodesVar[i].ToXmlString());
            }
            xmlBuilder.AppendFormat("<FieldIndex>{0}</FieldIndex>\n", rangeFieldIndexVar);
            xmlBuilder.Append("</Renderer>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Level 1, with a fixed display name and no field chosen.
        /// </summary>
        public RangeRenderer()
        {
            rendererNameVar = "Przedziały";
            rendererLevelVar = 1;
            rangeFieldIndexVar = -1;
        }
    }
    /// <summary>
    /// Ordered list of data field adapters that belongs to a VectorLayer.
    /// </summary>
    public class MapLegendFields
    {
        private ArrayList dataFieldsVar = new ArrayList();

        /// <summary>
        /// Returns int, unlike the other collections, while the indexer and Insert take short.
        /// Indexes above 32767 therefore cannot be reached through this class.
        /// </summary>
        public int Count { get { return dataFieldsVar.Count; } }
        public IMapLegendFieldAdapter this[short index] { get { return dataFieldsVar[(int)index] as IMapLegendFieldAdapter; } }

        public int Add(IMapLegendFieldAdapter dataField)
        {
            return dataFieldsVar.Add(dataField);
        }

        public void Insert(short fieldIndex, IMapLegendFieldAdapter dataField)
        {
            dataFieldsVar.Insert(fieldIndex, dataField);
        }

        /// <summary>
        /// Removes by equality with the item at fieldIndex, not by position. If the same adapter
        /// was added twice, the earlier occurrence is the one removed.
        /// </summary>
        public void Remove(short fieldIndex)
        {
            dataFieldsVar.Remove(dataFieldsVar[(int)fieldIndex]);
        }
    }
    /// <summary>
    /// One class of a ValueRenderer: an attribute value, a display name and the symbol used for it.
    /// </summary>
    public class ValueRendererNode
    {
        private MapLegendSymbol valueSymbolVar = null;
        private string valueValueVar = null;
        private string valueNameVar = null;

        public string Value { get { return valueValueVar; } set { valueValueVar = value; } }
        public string Name { get { return valueNameVar; } set { valueNameVar = value; } }
        public MapLegendSymbol Symbol { get { return valueSymbolVar; } set { valueSymbolVar = value; } }

        public string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            // SecurityElement.Escape replaces &, <, >, quote and apostrophe. A Name of "A&B" is
            // therefore written as "A&amp;B".
            xmlBuilder.AppendFormat("<Value Name=\"{0}\" Value=\"{1}\">\n", System.Security.SecurityElement.Escape(valueNameVar), System.Security.SecurityElement.Escape(valueValueVar));
            xmlBuilder.Append(valueSymbolVar.ToXmlString());
            xmlBuilder.Append("</Value>\n");

            return xmlBuilder.ToString();
        }
    }
    /// <summary>
    /// Point symbol that can be a simple marker or a TrueType glyph. A glyph is defined by its font
    /// and character index, and any point symbol can also carry a rotation.
    /// </summary>
    public class PointSymbol : MapLegendSymbol
    {
        private PointSymbolStyle symbolStyleVar;
        private short characterIndexVar;
        private double rotationVar;
        private Font fontVar;

        public override MapLegendSymbolType SymbolType { get { return MapLegendSymbolType.PointSymbol; } }
        public override short Style { get { return (short)symbolStyleVar; } set { symbolStyleVar = (PointSymbolStyle)value; } }
        public short CharacterIndex { get { return characterIndexVar; } set { characterIndexVar = value; } }
        public Font Font { get { return fontVar; } set { fontVar = value; } }
        public double Rotation { get { return rotationVar; } set { rotationVar = value; } }

        /// <summary>
        /// Always writes the rotation. The font and character index are added only for the TrueType
        /// style.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Symbol Type=\"Point\" Color=\"{0}\" Size=\"{1}\" Style=\"{2}\">\n", this.Color.ToArgb(), this.Size, this.Style);
            xmlBuilder.AppendFormat("<Rotation>{0}</Rotation>\n", rotationVar);
            // Compares the stored enum, so any other style value leaves out the Font element even
            // if a font is set.
            if (symbolStyleVar == PointSymbolStyle.TrueTypePoint)
            {
                xmlBuilder.Append("<Font>\n");
                xmlBuilder.AppendFormat("<Name>{0}</Name>\n", fontVar.Name);
                xmlBuilder.AppendFormat("<Size>{0}</Size>\n", fontVar.Size);
                xmlBuilder.AppendFormat("<Bold>{0}</Bold>\n", fontVar.Bold);
                xmlBuilder.AppendFormat("<Italic>{0}</Italic>\n", fontVar.Italic);
                xmlBuilder.AppendFormat("<Strikeout>{0}</Strikeout>\n", fontVar.Strikeout);
                xmlBuilder.AppendFormat("<Underline>{0}</Underline>\n", fontVar.Underline);
                xmlBuilder.Append("</Font>\n");
                xmlBuilder.AppendFormat("<CharacterIndex>{0}</CharacterIndex>\n", characterIndexVar);
            }
            xmlBuilder.Append("</Symbol>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Defaults to a yellow size-5 circle. It still creates a font and character index, so a
        /// later switch to TrueType style has a glyph ready.
        /// </summary>
        public PointSymbol()
            : base(Color.Yellow,
                    5)
        {
            symbolStyleVar = PointSymbolStyle.CirclePoint;
            characterIndexVar = 84;
            rotationVar = 0;
            fontVar = new Font("Times New Roman", 12);
        }
        /// <summary>
        /// Copy constructor that gives the new symbol its own Font object.
        /// </summary>
        public PointSymbol(PointSymbol srcSymbol)
            : base(srcSymbol.Color,
                    srcSymbol.Size)
        {
            symbolStyleVar = (PointSymbolStyle)srcSymbol.Style;
            characterIndexVar = srcSymbol.CharacterIndex;
            rotationVar = srcSymbol.Rotation;
            // Only the family and size are passed on, so the copy's font uses the default regular
            // style even if the source was bold or italic.
            fontVar = new Font(srcSymbol.Font.FontFamily, srcSymbol.Font.Size);
        }
    }
    /// <summary>
    /// Polygon fill symbol with a fill style, an optional outline and a brush name string.
    /// </summary>
    public class FillSymbol : MapLegendSymbol
    {
        private FillSymbolStyle symbolStyleVar;
        private bool outlineVar;
        private Color outlineColorVar;
        private string bitmapBrushVar;

        public override MapLegendSymbolType SymbolType { get { return MapLegendSymbolType.FillSymbol; } }
        public override short Style { get { return (short)symbolStyleVar; } set { symbolStyleVar = (FillSymbolStyle)value; } }
        public bool Outline { get { return outlineVar; } set { outlineVar = value; } }
        public Color OutlineColor { get { return outlineColorVar; } set { outlineColorVar = value; } }
        public string BitmapBrush { get { return bitmapBrushVar; } set { bitmapBrushVar = value; } }

        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Symbol Type=\"Fill\" Color=\"{0}\" Size=\"{1}\" Style=\"{2}\">\n", this.Color.ToArgb(), this.Size, this.Style);
            xmlBuilder.AppendFormat("<Outline>{0}</Outline>\n", outlineVar);
            xmlBuilder.AppendFormat("<OutlineColor>{0}</OutlineColor>\n", outlineColorVar.ToArgb());
            xmlBuilder.Append("</Symbol>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Defaults to a solid yellow fill with a black outline, and an empty brush name instead of
        /// null.
        /// </summary>
        public FillSymbol()
            : base(Color.Yellow,
                    1)
        {
            symbolStyleVar = FillSymbolStyle.SolidFill;
            outlineVar = true;
            outlineColorVar = Color.Black;
            bitmapBrushVar = string.Empty;
        }
        /// <summary>
        /// Copy constructor. Strings are immutable, so sharing the BitmapBrush reference leaves the
        /// copy independent of later changes to the source.
        /// </summary>
        public FillSymbol(FillSymbol srcSymbol)
            : base(srcSymbol.Color,
                    srcSymbol.Size)
        {
            symbolStyleVar = (FillSymbolStyle)srcSymbol.Style;
            outlineVar = srcSymbol.Outline;
            outlineColorVar = srcSymbol.OutlineColor;
            bitmapBrushVar = srcSymbol.BitmapBrush;
        }
    }
    /// <summary>
    /// Base for legend layers: name, description, file location, default symbol and visibility.
    /// File name and path can only be given through the constructor.
    /// </summary>
    public abstract class MapLegendLayer
    {
        protected string layerNameVar = null;
        protected string layerDescVar = null;
        protected string layerFileNameVar = null;
        protected string layerFilePathVar = null;
        protected MapLegendSymbol layerSymbolVar = null;
        protected bool layerVisibleVar = true;

        public string LayerName { get { return layerNameVar; } set { layerNameVar = value; } }
        /// <summary>
        /// Read-only, set only by the constructor.
        /// </summary>
        public string LayerFilePath { get { return layerFilePathVar; } }
        public string LayerFileName { get { return layerFileNameVar; } }
        public string LayerDesc { get { return layerDescVar; } set { layerDescVar = value; } }
        public bool Visible { get { return layerVisibleVar; } set { layerVisibleVar = value; } }
        public MapLegendSymbol Symbol { get { return layerSymbolVar; } set { layerSymbolVar = value; } }

        public abstract MapLegendLayerType LayerType { get; }

        public abstract string ToXmlString();

        /// <summary>
        /// Visibility starts true here as well as in the field initializer, so new layers are
        /// always shown.
        /// </summary>
        protected MapLegendLayer(string layerName, string fileName, string filePath)
        {
            this.layerNameVar = layerName;
            this.layerFileNameVar = fileName;
            this.layerFilePathVar = filePath;

            this.layerVisibleVar = true;
        }
    }
    /// <summary>
    /// Vector layer whose symbol type follows its shape type. It also owns a full set of renderers.
    /// </summary>
    public class VectorLayer : MapLegendLayer
    {
        private MapLegendFields fieldsVar = new MapLegendFields();
        private MapLegendRenderers renderersVar = new MapLegendRenderers();
        /// <summary>
        /// This initial LineShape is always overwritten by the constructor, or construction throws.
        /// </summary>
        private MapLegendShapeType shapeTypeVar = MapLegendShapeType.LineShape;

        public MapLegendFields Fields { get { return fieldsVar; } }
        public MapLegendRenderers Renderers { get { return renderersVar; } }
        public MapLegendShapeType ShapeType { get { return shapeTypeVar; } }

        public override MapLegendLayerType LayerType { get { return MapLegendLayerType.VectorLayer; } }

        /// <summary>
        /// Writes the name, visibility, file name and path, the layer symbol, and then each enabled
        /// renderer in list order.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<VectorLayer Name=\"{0}\">\n", this.LayerName);
            xmlBuilder.AppendFormat("<Visible>{0}</Visible>\n", this.Visible);
            xmlBuilder.AppendFormat("<FileName>{0}</FileName>\n", this.LayerFileName);
            xmlBuilder.AppendFormat("<FilePath>{0}</FilePath>\n", this.LayerFilePath);
            // The constructor always assigns a symbol. Setting Symbol to null afterwards would
            // make this call throw.
            xmlBuilder.Append(this.Symbol.ToXmlString());
            for (short i = 0; i < fieldsVar.Count; i++)
            {
            }
            // Handles renderers...
            for (short i = 0; i < renderersVar.Count; i++)
            {
                // Disabled renderers are skipped. SelectRenderer returns an empty string, so it
                // adds nothing even when enabled.
                if (renderersVar[i].RendererEnabled)
                {
                    xmlBuilder.Append(renderersVar[i].ToXmlString());
                }
            }
            xmlBuilder.Append("</VectorLayer>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Builds the five renderers before validating shapeType. If the type is unknown they are
        /// simply discarded along with the thrown exception.
        /// </summary>
        public VectorLayer(string layerName, string fileName, string filePath, MapLegendShapeType shapeType)
            : base(layerName, fileName, filePath)
        {
            // Initialises the renderers...
            ValueRenderer valueRenderer = new ValueRenderer();
            RangeRenderer rangeRenderer = new RangeRenderer();
            LabelRenderer labelRenderer = new LabelRenderer();
            SelectRenderer selectRenderer = new SelectRenderer();
            ScaleRenderer scaleRenderer = new ScaleRenderer();

            // Point, line and polygon shapes get PointSymbol, LineSymbol and FillSymbol
            // respectively, for both the layer and the selection.
            switch (shapeType)
            {
                case (MapLegendShapeType.PointShape):
                    {
                        this.layerSymbolVar = new PointSymbol();
                        // The selection renderer gets its own symbol instance, so editing the
                        // layer symbol does not change how selections look.
                        selectRenderer.SetSymbol(new PointSymbol());
                        this.shapeTypeVar = MapLegendShapeType.PointShape;
                        break;
                    }
                case (MapLegendShapeType.LineShape):
                    {
                        this.layerSymbolVar = new LineSymbol();
                        selectRenderer.SetSymbol(new LineSymbol());
                        this.shapeTypeVar = MapLegendShapeType.LineShape;
                        break;
                    }
                case (MapLegendShapeType.PolygonShape):
                    {
                        this.layerSymbolVar = new FillSymbol();
                        selectRenderer.SetSymbol(new FillSymbol());
                        this.shapeTypeVar = MapLegendShapeType.PolygonShape;
                        break;
                    }
                default:
                    {
                        // The message carries the numeric shape code, for example 9 for a value
                        // with no matching case.
                        throw new MapLegendException("Nieznany typ obiektów warstwy: '" + (short)shapeType + "'!");
                    }
            }
            // Fixed order: value at index 0, range at 1, label at 2, select at 3 and scale at 4.
            // Code that uses numeric indexes relies on this order, while IndexOf looks up by type.
            this.renderersVar.Add(valueRenderer);
            this.renderersVar.Add(rangeRenderer);
            this.renderersVar.Add(labelRenderer);
            this.renderersVar.Add(selectRenderer);
            this.renderersVar.Add(scaleRenderer);
        }
    }
    /// <summary>
    /// Renderer holding the symbol used to draw selected features. It is enabled or disabled only
    /// through its flag.
    /// </summary>
    public class SelectRenderer : MapLegendRenderer
    {
        private bool rendererEnabledVar = false;
        private MapLegendSymbol selectSymbolVar = null;
        private string selectNameVar = null;

        public override MapLegendRendererType RendererType { get { return MapLegendRendererType.SelectRenderer; } }
        public override short SymbolCount { get { return 1; } }

        public override bool RendererEnabled
        {
            get { return rendererEnabledVar; }
            set
            {
                rendererEnabledVar = value;
            }
        }

        public override MapLegendSymbol Symbol(short symbolIndex)
        {
            return selectSymbolVar;
        }
        public override string SymbolName(short symbolIndex)
        {
            return selectNameVar;
        }
        /// <summary>
        /// Contributes nothing to the layer XML, whether enabled or not.
        /// </summary>
        public override string ToXmlString()
        {
            return string.Empty;
        }
        public MapLegendSymbol GetSymbol()
        {
            return this.selectSymbolVar;
        }
        /// <summary>
        /// Stores the reference as given, so later changes to that symbol object show through this
        /// renderer.
        /// </summary>
        public void SetSymbol(MapLegendSymbol symbol)
        {
            this.selectSymbolVar = symbol;
        }

        /// <summary>
        /// Level 2, with a fixed renderer name and symbol name. The symbol stays null until
        /// SetSymbol is called.
        /// </summary>
        public SelectRenderer()
        {
            rendererNameVar = "Selekcje";
            rendererLevelVar = 2;
            selectNameVar = "Selekcja";
        }
    }
    /// <summary>
    /// Typed wrapper over an ArrayList of range nodes. Nodes keep insertion order, which is the
    /// order they are written out in.
    /// </summary>
    public class RangeRendererNodes
    {
        private ArrayList rangeNodesVar = new ArrayList();

        public short Count { get { return (short)rangeNodesVar.Count; } }
        public RangeRendererNode this[short index] { get { return (RangeRendererNode)rangeNodesVar[(int)index]; } }

        public void Add(RangeRendererNode rangeNode)
        {
            rangeNodesVar.Add(rangeNode);
        }
        public void Clear()
        {
            rangeNodesVar.Clear();
        }
    }
	/// <summary>
	/// Ordered list of renderers, with lookups and counts keyed by renderer type or level.
	/// </summary>
	public class MapLegendRenderers
	{
        private ArrayList renderersVar = new ArrayList();

		public short Count { get { return (short)renderersVar.Count; } }
		public MapLegendRenderer this[short index] { get { return (MapLegendRenderer)renderersVar[(int)index]; } }

        public int Add(ValueRenderer valueRenderer)
		{
            return renderersVar.Add(valueRenderer);
		}
		public int Add(RangeRenderer rangeRenderer)
		{
            return renderersVar.Add(rangeRenderer);
		}
        public int Add(LabelRenderer labelRenderer)
        {
            return renderersVar.Add(labelRenderer);
        }
        public int Add(SelectRenderer selectRenderer)
        {
            return renderersVar.Add(selectRenderer);
        }
        public int Add(ScaleRenderer scaleRenderer)
        {
            return renderersVar.Add(scaleRenderer);
        }
        /// <summary>
        /// Routes to the typed overload by RendererType, and each overload appends and returns the
        /// new index. A type with no case throws MapLegendException.
        /// </summary>
        public int Add(MapLegendRenderer renderer)
        {
            switch (renderer.RendererType)
            {
                case (MapLegendRendererType.ValueRenderer):
                    {
                        return Add((ValueRenderer)renderer);
                    }
                case (MapLegendRendererType.RangeRenderer):
                    {
                        return Add((RangeRenderer)renderer);
                    }
                case (MapLegendRendererType.LabelRenderer):
                    {
                        return Add((LabelRenderer)renderer);
                    }
                case (MapLegendRendererType.SelectRenderer):
                    {
                        return Add((SelectRenderer)renderer);
                    }
                case (MapLegendRendererType.ScaleRenderer):
                    {
                        return Add((ScaleRenderer)renderer);
                    }
                default:
                    {
                        throw new MapLegendException("Nieznany typ renderera!");
                    }
            }
        }

        /// <summary>
        /// Removes by position. Later renderers shift down, which changes the fixed index layout
        /// that VectorLayer sets up.
        /// </summary>
        public void Remove(short rendererIndex)
        {
            renderersVar.RemoveAt((int)rendererIndex);
        }
        /// <summary>
        /// Loops while CountOf finds an enabled renderer of the type, each time removing the first
        /// one of that type by IndexOf. With disabled, enabled, disabled renderers of one type, two
        /// passes remove the first two and leave the trailing disabled one. If none is enabled,
        /// nothing is removed.
        /// </summary>
        public void RemoveOf(MapLegendRendererType rendererType)
        {
            while (CountOf(rendererType) > 0)
            {
                Remove(IndexOf(rendererType));
            }
        }
        public void Clear()
        {
            renderersVar.Clear();
        }

        /// <summary>
        /// Returns the first position whose type matches, whether or not that renderer is enabled,
        /// or -1 if none does.
        /// </summary>
        public short IndexOf(MapLegendRendererType rendererType)
        {
            for (short i = 0; i < this.Count; i++)
            {
                if (this[i].RendererType == rendererType)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Counts only renderers that match the type and are also enabled.
        /// </summary>
        public short CountOf(MapLegendRendererType rendererType)
        {
            short counter = 0;
            for (short i = 0; i < this.Count; i++)
            {
                if (this[i].RendererType == rendererType && this[i].RendererEnabled)
                {
                    counter++;
                }
            }
            return counter;
        }
        /// <summary>
        /// Counts enabled renderers at one level. On a new VectorLayer all are disabled, so
        /// CountOn(1) is 0; enabling the value and range renderers makes it 2.
        /// </summary>
        public short CountOn(short rendererLevel)
        {
            short counter = 0;
            for (short i = 0; i < this.Count; i++)
            {
                if (this[i].RendererLevel == rendererLevel && this[i].RendererEnabled)
                {
                    counter++;
                }
            }
            return counter;
        }
	}
    /// <summary>
    /// Renderer holding a visibility scale window and a fixed glyph symbol for the legend.
    /// </summary>
    public class ScaleRenderer : MapLegendRenderer
    {
        private bool rendererEnabledVar = false;
        private PointSymbol scaleSymbolVar = null;
        private string scaleNameVar = null;
        /// <summary>
        /// Bounds written by ToXmlString. A negative value suppresses that element.
        /// </summary>
        private int minScaleVar = 0;
        private int maxScaleVar = 0;

        public override MapLegendRendererType RendererType { get { return MapLegendRendererType.ScaleRenderer; } }
        public override short SymbolCount { get { return 1; } }

        public override bool RendererEnabled
        {
            get { return rendererEnabledVar; }
            set
            {
                rendererEnabledVar = value;
            }
        }

        public string Name { get { return scaleNameVar; } set { scaleNameVar = value; } }
        public int MinScale { get { return minScaleVar; } set { minScaleVar = value; } }
        public int MaxScale { get { return maxScaleVar; } set { maxScaleVar = value; } }

        public override MapLegendSymbol Symbol(short symbolIndex)
        {
            return scaleSymbolVar;
        }
        public override string SymbolName(short symbolIndex)
        {
            return scaleNameVar;
        }
        /// <summary>
        /// Each bound is written only when it is zero or more. With the defaults both are written,
        /// while MinScale = -1 leaves out MinScale and keeps MaxScale.
        /// </summary>
        public override string ToXmlString()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<Renderer Type=\"Scale\" Name=\"{0}\">\n", this.RendererName);
            if (minScaleVar >= 0)
            {
                xmlBuilder.AppendFormat("<MinScale>{0}</MinScale>\n", minScaleVar);
            }
            if (maxScaleVar >= 0)
            {
                xmlBuilder.AppendFormat("<MaxScale>{0}</MaxScale>\n", maxScaleVar);
            }
            xmlBuilder.Append("</Renderer>\n");

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Level 4, with bounds of 10 and 100000. It also builds its own black TrueType point
        /// symbol on a separate font.
        /// </summary>
        public ScaleRenderer()
        {
            rendererNameVar = "Widoczność";
            rendererLevelVar = 4;
            scaleNameVar = "Skala";
            minScaleVar = 10;
            maxScaleVar = 100000;
            this.scaleSymbolVar = new PointSymbol();
            this.scaleSymbolVar.Size = 10;
            this.scaleSymbolVar.Color = Color.Black;
            this.scaleSymbolVar.Style = (short)PointSymbolStyle.TrueTypePoint;
            this.scaleSymbolVar.Font = new Font("Symbol", 10);
            this.scaleSymbolVar.CharacterIndex = 171;
        }
    }
    /// <summary>
    /// Typed wrapper over an ArrayList of value nodes, matching RangeRendererNodes. Duplicates are
    /// allowed, since Add performs no checks.
    /// </summary>
    public class ValueRendererNodes
    {
        private ArrayList valueNodesVar = new ArrayList();

        public short Count { get { return (short)valueNodesVar.Count; } }
        public ValueRendererNode this[short index] { get { return (ValueRendererNode)valueNodesVar[(int)index]; } }

        public void Add(ValueRendererNode valueNode)
        {
            valueNodesVar.Add(valueNode);
        }
        public void Clear()
        {
            valueNodesVar.Clear();
        }
    }
}
