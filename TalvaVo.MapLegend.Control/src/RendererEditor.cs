/*
 * Shared helpers and small types for the map legend control. A static routine fills an image combo
 * box with a layer's field names, each tagged with an image index chosen by its field type, and
 * can keep only Float and Integer fields. MapLegendEventArgs carries a label plus layer, renderer
 * and symbol indexes to MapLegendEventHandler subscribers. SymbolListItem pairs a symbol with a
 * display name and value, and TreeNodeType names the kinds of legend tree nodes.
 */
using System;
using System.Windows.Forms;
using TalvaVo.MapLegend.Core;
using TalvaVo.Logging;

namespace TalvaVo.MapLegend.Control
{
	/// <summary>
	/// Klasa abstrakcyjna, pochodne tej klasy definiuj¹ metody edycji parametrów
	/// poszczególnych rendererów
	/// </summary>
	public class RendererEditor
	{
		#region Construction & Destruction
		/// <summary>
		/// Konstruktor klasy
		/// </summary>
		public RendererEditor()
		{
		}
		#endregion

		#region Private Methods
		#endregion

		#region Public Properties
		#region Static Methods
		/// <summary>
		/// Rebuilds the combo's item list from scratch, one item per kept field, in field order.
		/// For example, fields Name (String) and Area (Float) with onlyNumericFields true give a
		/// blank item, then "Area" with image index 2.
		/// </summary>
		public static void FillComboWithFields(MapLegendFields layerFields, ComboBoxImage cboImg, bool onlyNumericFields)
		{
			cboImg.Items.Clear();
			// A blank entry always goes first, ahead of any field, so the list is never empty even
			// when the layer has no fields.
			cboImg.Items.Add(new ComboBoxImageItem());
			MapLegendFieldType fieldType;
			for (short i = 0; i < layerFields.Count; i++)
			{
				fieldType = layerFields[i].FieldType;
				if (!onlyNumericFields)
					cboImg.Items.Add(new ComboBoxImageItem(layerFields[i].FieldName, GetFieldTypeImageIndex(fieldType)));
				else
				{
					// Only Float and Integer count as numeric, so Boolean, Date and String fields
					// are skipped in this mode.
					if (fieldType == MapLegendFieldType.Float || fieldType == MapLegendFieldType.Integer)
						cboImg.Items.Add(new ComboBoxImageItem(layerFields[i].FieldName, GetFieldTypeImageIndex(fieldType)));
				}
			}
			// Because of the blank first entry this check always passes, so the selection starts
			// on the blank entry rather than on a field.
			if (cboImg.Items.Count > 0)
				cboImg.SelectedIndex = 0;
		}

		/// <summary>
		/// Zwraca nuymer obrazka na podstawie typu pola.
		/// </summary>
		/// <param name="fieldType">typ pola</param>
		public static int GetFieldTypeImageIndex(MapLegendFieldType fieldType)
		{
			// The indexes 0 to 4 follow the order Boolean, Date, Float, Integer, String. Any other
			// type throws MapLegendException, which also stops FillComboWithFields partway,
			// leaving the combo only partly filled.
			switch (fieldType)
			{
				case MapLegendFieldType.Boolean: return 0;
				case MapLegendFieldType.Date: return 1;
				case MapLegendFieldType.Float: return 2;
				case MapLegendFieldType.Integer: return 3;
				case MapLegendFieldType.String: return 4;
				default: throw new MapLegendException("Nieobsłużony typ pola: '" + fieldType.ToString() + "'!");
			}
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Klasa wykorzystywana jako parametr zdarzenia ' stanu'
	/// Wykorzystywana przy klikniêciu na symbol legendy
	/// </summary>
	public class MapLegendEventArgs
	{
		private string labelTextVar;
		private short layerIndexVar;
		private short rendererIndexVar;
		private short symbolIndexVar;

		#region Public Properties

		public string LabelText
		{
			get { return labelTextVar; }
		}
		public short LayerIndex
		{
			get { return layerIndexVar; }
		}
		public short RendererIndex
		{
			get { return rendererIndexVar; }
		}
		public short SymbolIndex
		{
			get { return symbolIndexVar; }
		}
		#endregion

		#region Construction and Destruction
		/// <summary>
		/// Indexes that are not given are set to -1, so handlers can tell a click on a layer from a
		/// click on a renderer or a symbol.
		/// </summary>
		public MapLegendEventArgs(string labelText, short layerIndex)
			: this(labelText, layerIndex, -1, -1)
		{
		}

		public MapLegendEventArgs(string labelText, short layerIndex, short rendererIndex)
			: this(labelText, layerIndex, rendererIndex, -1)
		{
		}

		public MapLegendEventArgs(string labelText, short layerIndex, short rendererIndex, short symbolIndex)
		{
			this.labelTextVar = labelText;
			this.layerIndexVar = layerIndex;
			this.rendererIndexVar = rendererIndex;
			this.symbolIndexVar = symbolIndex;
		}
		#endregion
	}

	/// <summary>
	/// Mutable holder that pairs a symbol with its name and value text.
	/// </summary>
	public class SymbolListItem
	{
		#region Private Fields
		private string nameVar;
		private string valueVar;
		private MapLegendSymbol symbolVar;
		#endregion


		#region Public Properties
		public string Name
		{
			get { return nameVar; }
			set { nameVar = value; }
		}
		public string Value
		{
			get { return valueVar; }
			set { valueVar = value; }
		}
		public MapLegendSymbol Symbol
		{
			get { return symbolVar; }
			set { symbolVar = value; }
		}
		#endregion

		#region  Construction and Destruction
		public SymbolListItem(MapLegendSymbol symbol, string symbolName, string symbolValue)
		{
			this.symbolVar = symbol;
			this.nameVar = symbolName;
			this.valueVar = symbolValue;
		}
		#endregion
	}

	#region Delegates definitions

	// ---- Delegates definitions
	/// <summary>
	/// Delegata t¹ deklarujemy w klasie definiuj¹cej zdarzenie
	/// </summary>
	public delegate void MapLegendEventHandler(object sender, MapLegendEventArgs ea);
	#endregion

	#region Enumerations
	/// <summary>
	/// Kinds of nodes in the legend tree.
	/// </summary>
	public enum TreeNodeType
	{
		RasterLayerNode,
		VectorLayerNode,
		VectorLayerSymbolNode,
		RendererNode,
		RendererSymbolNode
	}
	#endregion
}
