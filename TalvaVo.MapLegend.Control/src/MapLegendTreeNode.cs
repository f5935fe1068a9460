using System.Windows.Forms;
using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control
{
    /// <summary>
    /// Typ węzła legendy mapy.
    /// </summary>
    public class MapLegendTreeNode : TreeNode
    {
        #region Definicje indeksów ikon węzłów klasy

        /// <summary>
        /// Indeks pustego obrazka węzła.
        /// </summary>
        public const int RENDERER_EMPTY_IMAGE = 1;

        /// <summary>
        /// Indeks obrazka zwiniętego węzła.
        /// </summary>
        public const int RENDERER_COLLAPSED_IMAGE = 2;

        /// <summary>
        /// Indeks obrazka rozwiniętego węzła.
        /// </summary>
        public const int RENDERER_EXPANDED_IMAGE = 3;

        /// <summary>
        /// Początkowy indeks obrazków warstw.
        /// </summary>
        public const int LAYER_IMAGE_START = 4;

        #endregion

        #region Deklaracje zmiennych lokalnych

        /// <summary>
        /// Określa, czy węzeł może być edytowany.
        /// </summary>
        private bool isEditableVar;

        /// <summary>
        /// Typ węzła legendy mapy.
        /// </summary>
        private TreeNodeType legendNodeTypeVar;

        #endregion
        
        #region Define public properties

        /// <summary>
        /// Określa, czy węzeł może być edytowany.
        /// </summary>
        /// <value>IsEditable.</value>
        public bool IsEditable
        {
            get { return isEditableVar; }
        }

        /// <summary>
        /// Typ węzła legendy mapy.
        /// </summary>
        /// <value>LegendNodeType.</value>
        public TreeNodeType LegendNodeType
        {
            get { return legendNodeTypeVar; }
        }

        #endregion

        #region Define constructor

        /// <summary>
        /// Tworzy nową instancję klasy TalvaVo.MapLegend.Control.MapLegendTreeNode.
        /// </summary>
        /// <param name="imageIndex">Indeks obrazka węzła.</param>
        /// <remarks>Węzły sygnalizujące szczególne obiekty nie mogą być edytowane.</remarks>
        internal MapLegendTreeNode(int imageIndex)
            : base("Symbol warstwy", imageIndex, imageIndex)
        {
            // Nodes built from just an image index are fixed layer symbol nodes and cannot be
            // edited.
            isEditableVar = false;
            legendNodeTypeVar = TreeNodeType.VectorLayerSymbolNode;
        }

        /// <summary>
        /// Tworzy nową instancję klasy TalvaVo.MapLegend.Control.MapLegendTreeNode.
        /// </summary>
        /// <param name="imageIndex">Indeks obrazka węzła.</param>
        /// <param name="symbolValue">Wartość symbolu.</param>
        /// <remarks>Węzły sygnalizujące symbol wartości w zworze 
        /// mogą być edytowane.</remarks>
        internal MapLegendTreeNode(
            int imageIndex, string symbolValue)
            : base(symbolValue, imageIndex, imageIndex)
        {
            // The symbol value becomes the node text, and these value nodes can be edited.
            isEditableVar = true;
            legendNodeTypeVar = TreeNodeType.RendererSymbolNode;
        }
        
        /// <summary>
        /// Tworzy nową instancję klasy TalvaVo.MapLegend.Control.MapLegendTreeNode.
        /// </summary>
        /// <param name="layer">Warstwa legendy.</param>
        /// <remarks>Węzły reprezentujące warstwy mogą być edytowane.</remarks>
        internal MapLegendTreeNode(MapLegendLayer layer)
            : base(layer.LayerName)
        {
            // ImageIndex and SelectedImageIndex get the same value so the icon does not change
            // when the node is selected.
            int index = MapLegendTreeNode.FindImageIndex(layer);
            this.ImageIndex = index;
            this.SelectedImageIndex = index;
            isEditableVar = true;
            // Every layer type other than raster is tagged as a vector layer node, although
            // FindImageIndex above has already thrown for types it does not know.
            if (layer.LayerType == MapLegendLayerType.RasterLayer)
                legendNodeTypeVar = TreeNodeType.RasterLayerNode;
            else
                legendNodeTypeVar = TreeNodeType.VectorLayerNode;
        }

        /// <summary>
        /// Tworzy nową instancję klasy TalvaVo.MapLegend.Control.MapLegendTreeNode.
        /// </summary>
        /// <param name="renderer">Zwora symboliki warstw.</param>
        /// <remarks>Węzły reprezentujące zwory mogą być edytowane.</remarks>
        internal MapLegendTreeNode(MapLegendRenderer renderer)
            : base(renderer.RendererName)
        {
            int index = MapLegendTreeNode.FindImageIndex(renderer);
            this.ImageIndex = index;
            this.SelectedImageIndex = index;
            isEditableVar = true;
            legendNodeTypeVar = TreeNodeType.RendererNode;
        }

        #endregion

        #region Define public static methods

        /// <summary>
        /// Określa indeks obrazka warstwy na podstawie parametrów warstwy.
        /// </summary>
        /// <param name="layer">Warstwa legendy.</param>
        /// <returns>Indeks obrazka węzła reprezentującego warstwę.</returns>
        public static int FindImageIndex(MapLegendLayer layer)
        {
            int index;
            switch (layer.LayerType)
            {
                case MapLegendLayerType.RasterLayer:
                    // Raster layers take the first layer image, so a visible raster maps to
                    // LAYER_IMAGE_START itself (4) and a hidden one to 8.
                    index = 0;
                    break;
                case MapLegendLayerType.VectorLayer:
                    // The renderer constants are reused here only as offsets 1 to 3 within the
                    // layer image block, not as renderer images.
                    switch (layer.Symbol.SymbolType)
                    {
                        case MapLegendSymbolType.PointSymbol:
                            index = RENDERER_EMPTY_IMAGE;
                            break;
                        case MapLegendSymbolType.LineSymbol:
                            index = RENDERER_COLLAPSED_IMAGE;
                            break;
                        case MapLegendSymbolType.FillSymbol:
                            index = RENDERER_EXPANDED_IMAGE;
                            break;
                        default:
                            // Any symbol type other than point, line or polygon stops the node
                            // from being built or refreshed.
                            throw new MapLegendException("Nierozpoznany typ symbolu!");
                    }
                    break;
                default:
                    // Only raster and vector layers are handled; any other layer type throws
                    // instead of getting a default image.
                    throw new MapLegendException("Nierozpoznany typ warstwy!");
            }
            // Hidden layers use the image 4 slots after the visible one, e.g. a visible line layer
            // gives 4 + 2 = 6 and a hidden one 4 + 6 = 10, so the image list must hold both sets
            // in the same order.
            if (!layer.Visible) index += 4;
            return LAYER_IMAGE_START + index;
        }

        /// <summary>
        /// Określa indeks obrazka zwory na podstawie parametrów zwory.
        /// </summary>
        /// <param name="renderer">Zwora symboliki warstw mapy.</param>
        /// <returns>Indeks obrazka węzła reprezentującego zworę.</returns>
        public static int FindImageIndex(MapLegendRenderer renderer)
        {
            // The five listed renderer types share the collapsed image (2); every other type,
            // including ones added later, falls back to the empty image (1).
            switch (renderer.RendererType)
            {
                case MapLegendRendererType.SimpleMapLegendRenderer:
                case MapLegendRendererType.SingleValueRenderer:
                case MapLegendRendererType.RangeRenderer:
                case MapLegendRendererType.TransparentDataMapLegendRenderer:
                case MapLegendRendererType.UniqueValuesRenderer:
                    return RENDERER_COLLAPSED_IMAGE;
                default:
                    return RENDERER_EMPTY_IMAGE;
            }
        }

        #endregion

        #region Define public methods

        /// <summary>
        /// Odświeża indeks obrazka węzła.
        /// </summary>
        /// <param name="layer">Warstwa legendy.</param>
        public void RefreshLayerImage(MapLegendLayer layer)
        {
            // Call this after a layer's visibility or symbol changes, since the index comes from
            // both; it throws under the same conditions as FindImageIndex.
            int newImageIndex = MapLegendTreeNode.FindImageIndex(layer);
            this.ImageIndex = newImageIndex;
            this.SelectedImageIndex = newImageIndex;
        }

        /// <summary>
        /// Odświeża indeks obrazka węzła.
        /// </summary>
        /// <param name="layer">Warstwa legendy.</param>
        /// <remarks>Zmiana tła w obrazie węzła reprezentującego symbol warstwy
        /// jest na razie niemożliwa ze względu na brak implementacji odwzorowania
        /// właściwości symbolu w modelu.</remarks>
        public void RefreshLayerSymbolImage(MapLegendLayer layer)
        {
        }

        #endregion
    }
}
