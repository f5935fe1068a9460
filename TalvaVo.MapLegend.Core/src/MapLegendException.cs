using System;

namespace TalvaVo.MapLegend.Core {
    /// <summary>
    ///     Обработчик общих ошибок по созданию легенд
    /// </summary>
    public class MapLegendException : Exception {
        public MapLegendException() {

        }

        public MapLegendException(string msg) : base(msg) {

        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception, preserving its stack trace.
        /// </summary>
        public MapLegendException(string msg, Exception e) : base(msg, e) {

        }
    }
}
