/*
 * On mouse release, finds the active layer's shape under the cursor and flashes it. It then raises
 * MapToolWriteAttributesEventQuery so a handler can fill in the event arguments with field values.
 * Each field the handler marked as modified is written back to the shapefile layer. The base
 * MapTool.MouseUp drives this override and clears the tracked points afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows
{
	public class MapToolWriteAttributes : MapTool
	{
		public event MapToolWriteAttributesEventHandler MapToolWriteAttributesEventQuery;

		public MapToolWriteAttributes(TMLMapView mapView) : base(mapView)
		{
			// The active layer's selection, if any layer is active, is cleared when the tool is
			// built.
			TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
			if (activeLayer != null)
			{
				activeLayer.ClearSelection();
			}
		}

		protected override bool AfterMouseUp(Point mouseUp)
		{
			TMLVectorLayerBase vectorLayer = mapView.Map.GetActiveLayer();
			if (vectorLayer == null)
			{
				return false;
			}
			int activeShapeIndex = vectorLayer.FindShapeIndex(mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y), 0, true);
			// A result of -1 means no shape was found at the release point, so nothing is flashed
			// or written.
			if (activeShapeIndex == -1)
			{
				return false;
			}
			TMLGGeometry shape = vectorLayer.GetShape(activeShapeIndex);
			if (shape == null)
			{
				return false;
			}

			// Only shapefile layers can be written; other layer types are ignored.
			if (!(vectorLayer is TMLVectorLayerShapefile))
			{
				return false;
			}

			mapView.FlashShape(shape, Color.LightPink, 200);
			MapToolWriteAttributesEventArgs writeAttributesArgs = new MapToolWriteAttributesEventArgs((TMLVectorLayerShapefile)vectorLayer, activeShapeIndex);

			// With no subscriber the tool only flashes the shape and reports true; no attribute is
			// written.
			if (MapToolWriteAttributesEventQuery != null)
			{
				MapToolWriteAttributesEventQuery(this, writeAttributesArgs);
				if (writeAttributesArgs.Canceled)
				{
					return false;
				}
			}
			else
			{
				return true;
			}

			// The return value is the outcome of the last write attempted; if no field was
			// modified it stays true.
			bool result = true;
			TMLVectorLayerShapefile shpLayer = vectorLayer as TMLVectorLayerShapefile;
			for (int i = 0; i < writeAttributesArgs.FieldsCount; i++)
			{
				if (writeAttributesArgs.WasModified(i))
				{
					// A null value is written as null whatever the field's type, so the type
					// switch is skipped.
					if (writeAttributesArgs.GetValueIsNull(i))
					{
						result = shpLayer.WriteIsNullAttribute(activeShapeIndex, i);
					}
					else
					{
						TMLField field = writeAttributesArgs.GetField(i);
						switch (field.FieldType)
						{
							case TMLFieldType.String:
								result = shpLayer.WriteStringAttribute(activeShapeIndex, i, writeAttributesArgs.GetValueAsString(i));
								break;
							case TMLFieldType.Double:
								result = shpLayer.WriteDoubleAttribute(activeShapeIndex, i, writeAttributesArgs.GetValueAsDouble(i));
								break;
							case TMLFieldType.Integer:
								result = shpLayer.WriteIntegerAttribute(activeShapeIndex, i, writeAttributesArgs.GetValueAsInteger(i));
								break;
							// Field types other than string, double and integer count as a failed
							// write.
							default:
								result = false;
								break;
						}
					}
				}
			}
			return result;
		}
	}
}
