namespace TalvaVo.TML.Windows
{
    /// <summary>
    /// Класс аргументов события MapToolMeasureProgress
    /// </summary>
    public class MapToolMeasureEventArgs
    {
        /// <summary>
        /// Text already formatted by the tool, such as "2.50 ha", not a number.
        /// </summary>
        private string measureValue;
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="measureValue">текущее измерение</param>
        public MapToolMeasureEventArgs(string measureValue)
        {
            // Stored as given; the value is read-only afterwards.
            this.measureValue = measureValue;
        }
        /// <summary>
        /// Текущее измерение <seealso cref="MapToolMeasure.GetMeasureAsString"/> 
        /// </summary>
        public string MeasureValue
        {
            get { return this.measureValue; }
        }
    }
}
