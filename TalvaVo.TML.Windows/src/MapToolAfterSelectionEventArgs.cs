namespace TalvaVo.TML.Windows
{
    /// <summary>
    /// Аргументы события MapToolAfterSelection
    /// </summary>
    public class MapToolAfterSelectionEventArgs
    {
        /// <summary>
        /// Name of the layer the tool worked on.
        /// </summary>
        private string layerName;
        /// <summary>
        /// Number of objects selected on that layer.
        /// </summary>
        private int selCount;
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="layerName">слой, с которым работает инструмент</param>
        /// <param name="selCount">количество отобранных объектов</param>
        public MapToolAfterSelectionEventArgs(string layerName, int selCount)
        {
            // Values are stored as passed; no check is made for null or negative input.
            this.layerName = layerName;
            this.selCount = selCount;
        }
        /// <summary>
        /// Слой, с которым работает инструмент
        /// </summary>
        public string LayerName { get { return layerName; } set { layerName = value; } }
        /// <summary>
        /// Количество отобранных объектов
        /// </summary>
        public int SelCount { get { return selCount; } set { selCount = value; } }

    }
}
