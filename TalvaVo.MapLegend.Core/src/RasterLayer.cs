/*
 * Legend layer for raster files that reports the raster layer kind and passes its name and file
 * details to the base constructor.
 */
using System.Drawing.Imaging;

namespace TalvaVo.MapLegend.Core {
    public class RasterLayer : MapLegendLayer {
        public override MapLegendLayerType LayerType {
            get { return MapLegendLayerType.RasterLayer; }
        }

        /// <summary>
        /// Yields an empty string, so this layer adds no XML text.
        /// </summary>
        public override string ToXmlString() {
            return string.Empty;
        }

        public RasterLayer(string layerName, string fileName, string filePath) : base(layerName, fileName, filePath) {

        }
    }
}
