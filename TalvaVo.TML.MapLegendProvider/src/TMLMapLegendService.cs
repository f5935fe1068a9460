/*
 * Keeps the vector layers of a map view and the layers shown in a map legend control in step, with
 * the same index meaning the same layer on both sides. Calls from the host (add, move, remove,
 * refresh) change the map and the legend together. The service listens to the legend's events so
 * that edits made in the legend (active layer, renderer, symbol, visibility) are written back to
 * the map layer and the map is redrawn. UpdateLegendLayer works the other way, rebuilding one
 * legend layer's fields, symbol and renderers from the map layer's current state. Dispose detaches
 * the event handlers and clears both references.
 */
using System;
using System.Drawing;
using System.IO;

using TalvaVo.TML.Windows;

using TalvaVo.MapLegend.Control;


namespace TalvaVo.TML.MapLegendProvider
{


public class TMLMapLegendService : IDisposable
{
   /// <summary>
   /// Legend control whose layer list mirrors the map's vector layers index for index; its events
   /// drive the map-side updates below.
   /// </summary>
   private MapLegendControl mapLegend;
   /// <summary>
   /// Map view that owns the vector layers; every change made through this service ends with a
   /// redraw of this view when the map changed.
   /// </summary>
   private TMLMapView mapView;
   /// <summary>
   /// Always Vector after construction, because the constructor rejects any other value.
   /// </summary>
   private TMLLayerType layerType;


   /// <summary>
   /// Both controls are required, and only vector layers are accepted; the four legend event
   /// handlers are attached here and detached again in Dispose.
   /// </summary>
   public TMLMapLegendService(TMLMapView mapView, MapLegendControl mapLegend, TMLLayerType layerType)
   {
      if (mapLegend == null)
      {
    throw new ArgumentNullException("mapLegend");
      }

      if (mapView == null)
      {
    throw new ArgumentNullException("mapView");
      }

      if (layerType != TMLLayerType.Vector)
      {
         throw new ArgumentException("The only vector layers are supported!");
      }

      this.mapLegend = mapLegend;
      this.mapLegend.ActiveLayerIndexChanged += this.mapLegend_ActiveLayerIndexChanged;
      this.mapLegend.LayerRendererChanged += this.mapLegend_LayerRendererChanged;
      this.mapLegend.LayerSymbolChanged += this.mapLegend_LayerSymbolChanged;
      this.mapLegend.LayerVisibleChanged += this.mapLegend_LayerVisibleChanged;

      this.mapView = mapView;
      this.layerType = layerType;
   }


   /// <summary>
   /// Read from the map view rather than the legend; the legend's active index reaches the map view
   /// through mapLegend_ActiveLayerIndexChanged.
   /// </summary>
   public int ActiveLayerIndex
   {
      get { return this.mapView.ActiveVectorLayerIndex; }
   }

   /// <summary>
   /// Uses the file name with its extension as the layer name, so "roads.shp" becomes the layer
   /// "roads.shp", and always redraws the map.
   /// </summary>
   public void AddVectorLayer(string filePath)
   {
      this.AddVectorLayer(filePath, Path.GetFileName(filePath));
   }

   /// <summary>
   /// Lets a caller that adds several layers skip the redraw until the last one.
   /// </summary>
   public int AddVectorLayer(string filePath, string layerName, bool forceRedraw)
   {
      int layerIndex = this.AddVectorLayerNoRedraw(filePath, layerName);
      if (forceRedraw)
      {
    this.mapView.RedrawMapView(true);
      }

      return layerIndex;
   }

   public int AddVectorLayer(string filePath, string layerName)
   {
      int layerIndex = this.AddVectorLayerNoRedraw(filePath, layerName);
      this.mapView.RedrawMapView(true);

      return layerIndex;
   }

   /// <summary>
   /// Adds a shapefile to the map and a matching layer to the legend without redrawing, and returns
   /// the new layer's index.
   /// </summary>
   private int AddVectorLayerNoRedraw(string filePath, string layerName)
   {
      // The count taken before the add is the index the new layer gets, since the layer is
      // appended after the existing ones; with two layers already present the new one is index 2.
      int layerIndex = this.mapView.Map.GetVectorLayersCount();
      TMLVectorLayerShapefile vectorLayer = this.mapView.Map.AddVectorLayerShapefile(filePath);
      TMLGGeometryType shapeType = vectorLayer.GetShapeType();

      switch (shapeType)
      {
    // A layer with no usable geometry is taken off the map again before the exception, so the map
    // and the legend keep the same number of layers.
    case TMLGGeometryType.Null:
    case TMLGGeometryType.Unsupported:
        this.mapView.Map.RemoveVectorLayer(layerIndex);
        throw new TMLException(string.Format("Nieobsługiwany typ geometri w warstwie '{0}'!", layerName));
      }

      vectorLayer.SetName(layerName);
      TMLSymbol symbol = vectorLayer.GetVectorRenderer().GetDefaultSymbol();

      // Gives each new layer a random default color. Next(128) returns 0 to 127, so polygon fills
      // get each channel in 128 to 255 (a lighter color) and lines and points get 0 to 127 (a
      // darker color).
      Random random = new Random((int)DateTime.Now.Ticks);

      if (symbol is TMLPolygonSymbol)
      {
    TMLMapLegendConverter.SetTMLSymbolColor(symbol, Color.FromArgb(128 + random.Next(128), 128 + random.Next(128), 128 + random.Next(128)));
      }
      else
      {
    TMLMapLegendConverter.SetTMLSymbolColor(symbol, Color.FromArgb(random.Next(128), random.Next(128), random.Next(128)));
      }

      // The legend layer is converted from the map layer after its color is set, so the legend
      // shows the same color; the name is set again on the legend side.
      TalvaVo.MapLegend.Core.VectorLayer legendLayer = TMLMapLegendConverter.ToVectorLayer(this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile);
      legendLayer.LayerName = layerName;

      this.mapLegend.AddLayer(legendLayer);

      // Only the first layer zooms the map to its full extent; later layers keep the current view.
      if (layerIndex == 0)
      {
    this.mapView.Map.SetExtent(this.mapView.Map.GetFullExtent());
      }

      return layerIndex;
   }

   /// <summary>
   /// Counts the legend's layers, which is the same as the map's vector layer count as long as both
   /// are changed only through this service.
   /// </summary>
   public int GetLayersCount()
   {
      return this.mapLegend.Layers.Count;
   }

   /// <summary>
   /// Moves the layer in the map and then in the legend so the indices stay paired; equal indices
   /// return before anything is redrawn. The legend takes its indices as short values.
   /// </summary>
   public void MoveLayer(int fromIndex, int toIndex)
   {
      if (fromIndex == toIndex)
      {
    return;
      }

      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      this.mapView.Map.MoveVectorLayer(fromIndex, toIndex);
      this.mapLegend.MoveLayer((short)fromIndex, (short)toIndex);

      this.mapView.RedrawMapView(true);
   }

   /// <summary>
   /// Throws away every legend layer and builds a new one for each map vector layer in map order.
   /// Names come from the converter, not from the names given in AddVectorLayer, and the map is not
   /// redrawn.
   /// </summary>
   public void RefreshLegendLayers()
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      // Removing index 0 until the list is empty clears the legend one layer at a time.
      while (this.mapLegend.Layers.Count > 0)
      {
    this.mapLegend.RemoveLayer(0);
      }

      int vectorLayersCount = this.mapView.Map.GetVectorLayersCount();

      for (int layerIndex = 0; layerIndex < vectorLayersCount; layerIndex += 1)
      {
    TMLVectorLayerShapefile vectorLayer = this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;
    TalvaVo.MapLegend.Core.VectorLayer legendLayer = TMLMapLegendConverter.ToVectorLayer(vectorLayer);

          this.mapLegend.AddLayer(legendLayer);
      }
   }

   /// <summary>
   /// Empties both the legend and the map. While the legend is cleared, the active-index handler is
   /// detached so that index changes raised by the removals are not pushed into the map view; the
   /// finally block re-attaches it even if a removal throws.
   /// </summary>
   public void RemoveAllLayers()
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      this.mapLegend.ActiveLayerIndexChanged -= this.mapLegend_ActiveLayerIndexChanged;

      try
      {
    while (this.mapLegend.Layers.Count > 0)
    {
        this.mapLegend.RemoveLayer(0);
    }

    // The map is only cleared and redrawn when it still has vector layers.
    if (this.mapView.Map.GetVectorLayersCount() > 0)
    {
        this.mapView.Map.RemoveAllVectorLayers();
        this.mapView.RedrawMapView(true);
    }
      }
      finally
      {
    this.mapLegend.ActiveLayerIndexChanged += this.mapLegend_ActiveLayerIndexChanged;
      }
   }

   /// <summary>
   /// Removes the layer from the legend and then from the map, lets the map view recompute its
   /// active layer index, and redraws.
   /// </summary>
   public void RemoveLayer(int layerIndex)
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      this.mapLegend.RemoveLayer((short)layerIndex);
      this.mapView.Map.RemoveVectorLayer(layerIndex);
      this.mapView.UpdateActiveVectorLayerIndex();

      this.mapView.RedrawMapView(true);
   }

   /// <summary>
   /// Rebuilds one legend layer from the map layer at the same index: fields, default symbol,
   /// value, range, label and scale renderers. It ends by refreshing the legend's nodes for that
   /// layer.
   /// </summary>
   public void UpdateLegendLayer(short layerIndex)
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      TalvaVo.MapLegend.Core.VectorLayer legendLayer = this.mapLegend.Layers[layerIndex] as TalvaVo.MapLegend.Core.VectorLayer;
      TMLVectorLayerShapefile vectorLayer = this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;
      TMLVectorRenderer renderer = vectorLayer.GetVectorRenderer();

      // Label, range and value renderers are disabled before rebuilding, so only the one matching
      // the map's current renderer ends up enabled; any other renderer type is skipped by the
      // continue and keeps its state.
      for (short rendererIndex = 0; rendererIndex < legendLayer.Renderers.Count; rendererIndex += 1)
      {
    switch (legendLayer.Renderers[rendererIndex].RendererType)
    {
          case TalvaVo.MapLegend.Core.MapLegendRendererType.LabelRenderer:
             break;
          case TalvaVo.MapLegend.Core.MapLegendRendererType.RangeRenderer:
             break;
          case TalvaVo.MapLegend.Core.MapLegendRendererType.ValueRenderer:
             break;
          default:
             continue;
    }

    legendLayer.Renderers[rendererIndex].RendererEnabled = false;
      }

      // The field list is emptied and filled again with one adapter per map field, so legend field
      // indices equal map field indices.
      while (legendLayer.Fields.Count > 0)
      {
    legendLayer.Fields.Remove(0);
      }

      int fieldsCount = vectorLayer.GetFieldsCount();
      for (int fieldIndex = 0; fieldIndex < fieldsCount; fieldIndex += 1)
      {
    legendLayer.Fields.Add(new TMLLegendFieldAdapter(vectorLayer, fieldIndex));
      }

      TMLSymbol symbol = renderer.GetDefaultSymbol();

      // Copies the map's default symbol onto the legend symbol for lines, points and polygons; any
      // other symbol type leaves the legend symbol as it is.
      switch (symbol.SymbolType)
      {
    case TMLSymbolType.Line:
        TMLMapLegendConverter.UpdateLineSymbol(legendLayer.Symbol as TalvaVo.MapLegend.Core.LineSymbol, symbol as TMLLineSymbol);
        break;
    case TMLSymbolType.Point:
        TMLMapLegendConverter.UpdatePointSymbol(legendLayer.Symbol as TalvaVo.MapLegend.Core.PointSymbol, symbol as TMLPointSymbol);
        break;
    case TMLSymbolType.Polygon:
        TMLMapLegendConverter.UpdateFillSymbol(legendLayer.Symbol as TalvaVo.MapLegend.Core.FillSymbol, symbol as TMLPolygonSymbol);
        break;
      }

      // The existing value renderer is reused if the legend layer has one, otherwise one is
      // created. In both cases it starts disabled, and the same pattern follows for the range,
      // label and scale renderers.
      TalvaVo.MapLegend.Core.ValueRenderer legendValueRenderer;
      short legendValueRendererIndex = legendLayer.Renderers.IndexOf(TalvaVo.MapLegend.Core.MapLegendRendererType.ValueRenderer);

      if (legendValueRendererIndex >= 0)
      {
    legendValueRenderer = legendLayer.Renderers[legendValueRendererIndex] as TalvaVo.MapLegend.Core.ValueRenderer;
      }
      else
      {
    legendValueRenderer = new TalvaVo.MapLegend.Core.ValueRenderer();
    legendLayer.Renderers.Add(legendValueRenderer);
      }

      legendValueRenderer.RendererEnabled = false;



      TalvaVo.MapLegend.Core.RangeRenderer legendRangeRenderer;
      short legendRangeRendererIndex = legendLayer.Renderers.IndexOf(TalvaVo.MapLegend.Core.MapLegendRendererType.RangeRenderer);

      if (legendRangeRendererIndex >= 0)
      {
    legendRangeRenderer = legendLayer.Renderers[legendRangeRendererIndex] as TalvaVo.MapLegend.Core.RangeRenderer;
      }
      else
      {
    legendRangeRenderer = new TalvaVo.MapLegend.Core.RangeRenderer();
    legendLayer.Renderers.Add(legendRangeRenderer);
      }

      legendRangeRenderer.RendererEnabled = false;

      // At most one of the range and value renderers is enabled, chosen by the map renderer's
      // type; a simple renderer leaves both disabled.
      TMLRendererType renderType = renderer.GetRendererType();
      if (renderType == TMLRendererType.Range)
      {
    TMLVectorRangeRenderer vectorRangeRenderer = renderer as TMLVectorRangeRenderer;
    // The legend stores the field as its index, looked up by the name the map renderer uses.
    legendRangeRenderer.FieldIndex = (short)vectorLayer.FindFieldIndex(vectorRangeRenderer.GetFieldName());
    legendRangeRenderer.RendererEnabled = true;

          // An empty map renderer name is replaced by a fixed default name for the legend.
          string rendererName = vectorRangeRenderer.GetName();
          if (rendererName.Length == 0)
          {
             rendererName = "Przedziały";
          }

          legendRangeRenderer.RendererName = rendererName;

    // Each class becomes one node whose break is the class maximum and whose label is "minimum -
    // maximum"; a class from 0 to 10 gets Break 10 and the label "0 - 10".
    int count = vectorRangeRenderer.GetCount();
    for (int index = 0; index < count; index += 1)
    {
              TalvaVo.MapLegend.Core.RangeRendererNode rangeRendererNode = new TalvaVo.MapLegend.Core.RangeRendererNode();

              double rangeBreak = vectorRangeRenderer.GetMaximum(index);
              rangeRendererNode.Break = rangeBreak;
              
          rendererName = string.Format("{0} - {1}", vectorRangeRenderer.GetMinimum(index), rangeBreak);
              rangeRendererNode.Name = rendererName;
              rangeRendererNode.Range = rendererName;

              rangeRendererNode.Symbol = TMLMapLegendConverter.ToMapLegendSymbol(vectorRangeRenderer.GetSymbol(index));

              legendRangeRenderer.Ranges.Add(rangeRendererNode);
    }
      }
      else if (renderType == TMLRendererType.Unique)
      {
    TMLVectorUniqueRenderer vectorUniqueRenderer = renderer as TMLVectorUniqueRenderer;
    legendValueRenderer.FieldIndex = (short)vectorLayer.FindFieldIndex(vectorUniqueRenderer.GetFieldName());
    legendValueRenderer.RendererEnabled = true;

          string rendererName = vectorUniqueRenderer.GetName();
          if (rendererName.Length == 0)
          {
             rendererName = "Wartości";
          }

          legendValueRenderer.RendererName = rendererName;

    // Each unique key is read as an ANSI string and used as both the node's value and its name.
    int count = vectorUniqueRenderer.GetCount();
    string[] keys = new string[count];
    for (int index = 0; index < count; index += 1)
    {
        keys[index] = vectorUniqueRenderer.GetKeyAsAnsi(index);

        TalvaVo.MapLegend.Core.ValueRendererNode valueRendererNode = new TalvaVo.MapLegend.Core.ValueRendererNode();

              rendererName = keys[index];
              valueRendererNode.Value = rendererName;
              valueRendererNode.Name = rendererName;

        valueRendererNode.Symbol = TMLMapLegendConverter.ToMapLegendSymbol(vectorUniqueRenderer.GetSymbol(index));

              legendValueRenderer.Values.Add(valueRendererNode);
    }
      }

      TMLLabelRenderer labelRenderer = vectorLayer.GetLabelRenderer();
      TalvaVo.MapLegend.Core.LabelRenderer legendLabelRenderer;
      short legendLabelRendererIndex = legendLayer.Renderers.IndexOf(TalvaVo.MapLegend.Core.MapLegendRendererType.LabelRenderer);

      if (legendLabelRendererIndex >= 0)
      {
    legendLabelRenderer = legendLayer.Renderers[legendLabelRendererIndex] as TalvaVo.MapLegend.Core.LabelRenderer;
      }
      else
      {
    legendLabelRenderer = new TalvaVo.MapLegend.Core.LabelRenderer();
    legendLayer.Renderers.Add(legendLabelRenderer);
      }

      // The legend label renderer is enabled exactly when the map shows labels; field, font, color
      // and name are copied only in that case.
      legendLabelRenderer.RendererEnabled = labelRenderer.ShowLabel;
      if (labelRenderer.ShowLabel)
      {
          legendLabelRenderer.Background = false;
    legendLabelRenderer.FieldIndex = (short)vectorLayer.FindFieldIndex(labelRenderer.FieldName);
          legendLabelRenderer.Font = labelRenderer.GetFont();
    legendLabelRenderer.ForeColor = labelRenderer.LabelColor;

          string rendererName = labelRenderer.GetName();
          if (rendererName.Length == 0)
          {
              rendererName = "Etykieta";
          }

          legendLabelRenderer.RendererName = rendererName;
      }

      // Scale limits are rounded down to whole numbers before being stored as ints; a maximum of
      // 50000.7 becomes 50000.
      double maxScale = Math.Floor(vectorLayer.GetMaxScale()); 
      double minScale = Math.Floor(vectorLayer.GetMinScale()); 

      TalvaVo.MapLegend.Core.ScaleRenderer legendScaleRenderer;
      short legendScaleRendererIndex = legendLayer.Renderers.IndexOf(TalvaVo.MapLegend.Core.MapLegendRendererType.ScaleRenderer);

      if (legendScaleRendererIndex >= 0)
      {
    legendScaleRenderer = legendLayer.Renderers[legendScaleRendererIndex] as TalvaVo.MapLegend.Core.ScaleRenderer;
      }
      else
      {
    legendScaleRenderer = new TalvaVo.MapLegend.Core.ScaleRenderer();
    legendLayer.Renderers.Add(legendScaleRenderer);
      }

      legendScaleRenderer.MaxScale = (int)maxScale;
      legendScaleRenderer.MinScale = (int)minScale;
      legendScaleRenderer.Name = "Skale";

      // The scale renderer is enabled only when both limits are positive; a zero on either side
      // leaves it disabled.
      legendScaleRenderer.RendererEnabled = ((maxScale > 0.0) && (minScale > 0.0));

      legendScaleRenderer.RendererName = "Skale widoku";

      this.mapLegend.UpdateLayerNode(layerIndex);
      this.mapLegend.UpdateRenderersNodes(layerIndex);
   }

   /// <summary>
   /// Detaches all four handlers and clears both references; the null checks make a second call do
   /// nothing. No other member can be used afterwards.
   /// </summary>
   public void Dispose()
   {
      if (this.mapLegend != null)
      {
          this.mapLegend.ActiveLayerIndexChanged -= this.mapLegend_ActiveLayerIndexChanged;
          this.mapLegend.LayerRendererChanged -= this.mapLegend_LayerRendererChanged;
          this.mapLegend.LayerSymbolChanged -= this.mapLegend_LayerSymbolChanged;
          this.mapLegend.LayerVisibleChanged -= this.mapLegend_LayerVisibleChanged;

     this.mapLegend = null;
      }

      if (this.mapView != null)
      {
         this.mapView = null;
      }
    }

   /// <summary>
   /// Writes the legend's renderer settings for one layer back to the map layer. The legend's
   /// renderers are walked in list order, so the first enabled range or value renderer decides the
   /// map renderer and later ones are skipped through rendererUpdated.
   /// </summary>
   private void UpdateMapLayerRenderer(short layerIndex)
   {
      TalvaVo.MapLegend.Core.VectorLayer legendLayer = this.mapLegend.Layers[layerIndex] as TalvaVo.MapLegend.Core.VectorLayer;
      if (legendLayer != null)
      {
     TMLVectorLayerShapefile vectorLayer = this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;
     bool rendererUpdated = false;

         for (short rendererIndex = 0; rendererIndex < legendLayer.Renderers.Count; rendererIndex += 1)
    {
       TalvaVo.MapLegend.Core.MapLegendRenderer legendRenderer = legendLayer.Renderers[rendererIndex];

       if (legendRenderer.RendererType == TalvaVo.MapLegend.Core.MapLegendRendererType.LabelRenderer)
       {
    TalvaVo.MapLegend.Core.LabelRenderer legendLabelRenderer = legendRenderer as TalvaVo.MapLegend.Core.LabelRenderer;

          int legendFieldIndex = legendLabelRenderer.FieldIndex;
    TMLLabelRenderer labelRenderer;

          // With a field chosen, a new map label renderer is created for that field and takes the
          // legend's font, its size truncated to an int, and the color; without one, the map's
          // existing label renderer is kept. Either way its name and visibility follow the legend.
          if (legendFieldIndex >= 0)
          {
             labelRenderer = vectorLayer.CreateLabelRenderer(vectorLayer.GetField(legendFieldIndex).FieldName);
       labelRenderer.SetFont(legendLabelRenderer.Font);
       labelRenderer.FontSize = (int)legendLabelRenderer.Font.Size;
       labelRenderer.LabelColor = legendLabelRenderer.ForeColor;
          }
          else
          {
       labelRenderer = vectorLayer.GetLabelRenderer();
          }

    labelRenderer.SetName(legendLabelRenderer.RendererName);
    labelRenderer.ShowLabel = legendLabelRenderer.RendererEnabled;
       }
       else if (legendRenderer.RendererType == TalvaVo.MapLegend.Core.MapLegendRendererType.RangeRenderer)
       {
          if (rendererUpdated == false)
          {
      TalvaVo.MapLegend.Core.RangeRenderer legendRangeRenderer = legendRenderer as TalvaVo.MapLegend.Core.RangeRenderer;

      // A disabled range renderer does not set rendererUpdated, so a value renderer later in the
      // list can still take effect.
      if (legendRangeRenderer.RendererEnabled == true)
      {
         int legendFieldIndex = legendRangeRenderer.FieldIndex;

         if (legendFieldIndex >= 0)
         {
            double vectorMinValue = 0.0;
            double vectorMaxValue = 0.0;
            // The field's minimum and maximum are computed because the legend only stores the
            // upper break of each class, so the lower bound of the first class has to come from
            // the data.
            vectorLayer.CalculateFieldSummarize(legendFieldIndex, out vectorMinValue, out vectorMaxValue);
            TMLVectorRangeRenderer vectorRangeRenderer = vectorLayer.CreateVectorRangeRenderer(vectorLayer.GetField(legendFieldIndex).FieldName);
            vectorRangeRenderer.SetName(legendRenderer.RendererName);


                 // Holds the index of the last node, used to tell the last class apart from the
                 // middle ones.
                 short rangeRendererNodesCount = legendRangeRenderer.Ranges.Count;
           rangeRendererNodesCount -= 1;
           double vectorLastMaxValue = 0.0;
           // Each class runs from the previous break to its own break. The first starts at the
           // field minimum, and the last ends at its break plus 1.0. With a minimum of 0 and
           // breaks 10, 20 and 30 the classes are 0 to 10, 10 to 20 and 20 to 31. A single node is
           // treated as the first class, giving minimum to break.
           for (short rangeRendererNodeIndex = 0; rangeRendererNodeIndex < legendRangeRenderer.Ranges.Count; rangeRendererNodeIndex += 1)
           {
              TalvaVo.MapLegend.Core.RangeRendererNode rangeRendererNode = legendRangeRenderer.Ranges[rangeRendererNodeIndex];

              TMLSymbol vectorSymbol;
                if (rangeRendererNodeIndex == 0)
              {
             vectorSymbol = vectorRangeRenderer.AddSymbol(vectorMinValue, rangeRendererNode.Break, TMLMapLegendConverter.GetTMLSymbolType(rangeRendererNode.Symbol));
              }
              else if (rangeRendererNodeIndex == rangeRendererNodesCount)
              {
             vectorSymbol = vectorRangeRenderer.AddSymbol(vectorLastMaxValue, rangeRendererNode.Break + 1.0, TMLMapLegendConverter.GetTMLSymbolType(rangeRendererNode.Symbol));
              }
                else
                {
                   vectorSymbol = vectorRangeRenderer.AddSymbol(vectorLastMaxValue, rangeRendererNode.Break, TMLMapLegendConverter.GetTMLSymbolType(rangeRendererNode.Symbol));
               }

              vectorLastMaxValue = rangeRendererNode.Break;

              TMLMapLegendConverter.SetTMLSymbolColor(vectorSymbol, rangeRendererNode.Symbol.Color);
           }
         }

         // Set even when no field is chosen, so the map renderer is left as it is and later range
         // or value renderers are still skipped.
         rendererUpdated = true;
      }
          }
       }
       else if (legendRenderer.RendererType == TalvaVo.MapLegend.Core.MapLegendRendererType.ValueRenderer)
       {
          if (rendererUpdated == false)
          {
      TalvaVo.MapLegend.Core.ValueRenderer legendValueRenderer = legendRenderer as TalvaVo.MapLegend.Core.ValueRenderer;

      if (legendValueRenderer.RendererEnabled == true)
      {
         int legendFieldIndex = legendValueRenderer.FieldIndex;

         if (legendFieldIndex >= 0)
         {
            TMLVectorUniqueRenderer vectorValueRenderer = vectorLayer.CreateVectorUniqueRenderer(vectorLayer.GetField(legendFieldIndex).FieldName);
            vectorValueRenderer.SetName(legendValueRenderer.RendererName);

                 // One map symbol is added per legend value, keyed by the value as an ANSI string
                 // and colored like its legend node.
                 for (short valuesNodeIndex = 0; valuesNodeIndex < legendValueRenderer.Values.Count; valuesNodeIndex += 1)
           {
              TalvaVo.MapLegend.Core.ValueRendererNode valueRendererNode = legendValueRenderer.Values[valuesNodeIndex];
              TMLSymbol vectorSymbol = vectorValueRenderer.AddSymbolAsAnsi(valueRendererNode.Value, TMLMapLegendConverter.GetTMLSymbolType(valueRendererNode.Symbol));

              TMLMapLegendConverter.SetTMLSymbolColor(vectorSymbol, valueRendererNode.Symbol.Color);
           }
         }

         rendererUpdated = true;
      }
          }
       }
       else if (legendRenderer.RendererType == TalvaVo.MapLegend.Core.MapLegendRendererType.ScaleRenderer)
       {
      TalvaVo.MapLegend.Core.ScaleRenderer legendScaleRenderer = legendRenderer as TalvaVo.MapLegend.Core.ScaleRenderer;

      // A disabled scale renderer writes 0 for both limits, the same case that UpdateLegendLayer
      // shows as disabled.
      if (legendScaleRenderer.RendererEnabled == true)
      {
         vectorLayer.SetMinMaxScale(legendScaleRenderer.MinScale, legendScaleRenderer.MaxScale);
      }
          else
          {
         vectorLayer.SetMinMaxScale(0, 0);
          }
       }
    }

    // With no range or value renderer applied, the layer falls back to a simple renderer built
    // from the legend symbol; UpdateMapLayerSymbol does its own redraw.
    if (rendererUpdated == false)
    {
       this.UpdateMapLayerSymbol(layerIndex);
    }
        else
        {
       // Otherwise the new renderer's default symbol takes the legend layer's symbol, then the map
       // is redrawn once for all changes made in this call.
       TMLSymbol vectorSymbol = vectorLayer.GetVectorRenderer().GetDefaultSymbol();

       switch (vectorSymbol.SymbolType)
       {
        case TMLSymbolType.Line:
      TMLMapLegendConverter.UpdateTMLLineSymbol(vectorSymbol as TMLLineSymbol, legendLayer.Symbol as TalvaVo.MapLegend.Core.LineSymbol);
      break;
        case TMLSymbolType.Point:
      TMLMapLegendConverter.UpdateTMLPointSymbol(vectorSymbol as TMLPointSymbol, legendLayer.Symbol as TalvaVo.MapLegend.Core.PointSymbol);
      break;
        case TMLSymbolType.Polygon:
      TMLMapLegendConverter.UpdateTMLPolygonSymbol(vectorSymbol as TMLPolygonSymbol, legendLayer.Symbol as TalvaVo.MapLegend.Core.FillSymbol);
      break;
        }

    this.mapView.RedrawMapView(true);
    }
      }
   }

   /// <summary>
   /// Applies the legend layer's symbol to the map layer through a simple renderer, which replaces
   /// any range or unique renderer on the map layer.
   /// </summary>
   private void UpdateMapLayerSymbol(short layerIndex)
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      TalvaVo.MapLegend.Core.MapLegendSymbol legendSymbol = this.mapLegend.Layers[layerIndex].Symbol;
      TMLVectorLayerShapefile vectorLayer = this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;
      TMLVectorRenderer vectorRenderer = vectorLayer.GetVectorRenderer();

      if (vectorRenderer.GetRendererType() != TMLRendererType.Simple)
      {
    vectorRenderer = vectorLayer.CreateVectorSimpleRenderer();
      }

      TMLSymbol symbol = vectorRenderer.GetDefaultSymbol();
      TMLSymbolType symbolType = TMLMapLegendConverter.GetTMLSymbolType(legendSymbol);

      // If the legend symbol's type differs from the renderer's default symbol, for example a line
      // symbol on a point layer's renderer, a new default symbol of the legend's type is created
      // before the properties are copied.
      if (symbol.SymbolType != symbolType)
      {
    symbol = vectorRenderer.CreateDefaultSymbol(symbolType);
      }

      switch (symbolType)
      {
    case TMLSymbolType.Font:
        TMLMapLegendConverter.UpdateTMLFontSymbol(symbol as TMLFontSymbol, legendSymbol as TalvaVo.MapLegend.Core.PointSymbol);
        break;
    case TMLSymbolType.Line:
        TMLMapLegendConverter.UpdateTMLLineSymbol(symbol as TMLLineSymbol, legendSymbol as TalvaVo.MapLegend.Core.LineSymbol);
        break;
    case TMLSymbolType.Point:
        TMLMapLegendConverter.UpdateTMLPointSymbol(symbol as TMLPointSymbol, legendSymbol as TalvaVo.MapLegend.Core.PointSymbol);
        break;
    case TMLSymbolType.Polygon:
        TMLMapLegendConverter.UpdateTMLPolygonSymbol(symbol as TMLPolygonSymbol, legendSymbol as TalvaVo.MapLegend.Core.FillSymbol);
        break;
      }

      this.mapView.RedrawMapView(true);
   }

   /// <summary>
   /// Copies the legend layer's visibility to the map layer, and redraws only when the value
   /// actually changed.
   /// </summary>
   private void UpdateMapLayerVisible(short layerIndex)
   {
      if (this.layerType != TMLLayerType.Vector)
      {
    throw new InvalidOperationException("ToDo!");
      }

      bool visible = this.mapLegend.Layers[layerIndex].Visible;
      TMLVectorLayerShapefile vectorLayer = this.mapView.Map.GetVectorLayer(layerIndex) as TMLVectorLayerShapefile;

      if (vectorLayer.GetVisible() != visible)
      {
    vectorLayer.SetVisible(visible);

    this.mapView.RedrawMapView(true);
      }
   }

   /// <summary>
   /// Passes the legend's active layer to the map view; RemoveAllLayers detaches this handler while
   /// it clears the legend.
   /// </summary>
   private void mapLegend_ActiveLayerIndexChanged(object sender, EventArgs e)
   {
      this.mapView.ActiveVectorLayerIndex = this.mapLegend.ActiveLayerIndex;
   }

   /// <summary>
   /// Each of the three handlers below passes the layer index from the event to the matching update
   /// method, so the index refers to the same layer in the legend and in the map.
   /// </summary>
   private void mapLegend_LayerRendererChanged(object sender, TalvaVo.MapLegend.Control.MapLegendEventArgs ea)
   {
      this.UpdateMapLayerRenderer(ea.LayerIndex);
   }

   private void mapLegend_LayerSymbolChanged(object sender, TalvaVo.MapLegend.Control.MapLegendEventArgs ea)
      {
     this.UpdateMapLayerSymbol(ea.LayerIndex);
    }

   private void mapLegend_LayerVisibleChanged(object sender, TalvaVo.MapLegend.Control.MapLegendEventArgs ea)
   {
      this.UpdateMapLayerVisible(ea.LayerIndex);
   }
}


}
