namespace TalvaVo.Logging
{
    /// <summary>
    /// Rodzaj miejsca zapisu logu.
    /// </summary>
    public enum LoggerType
    {
        /// <summary>
        /// Log zapisywany do pliku tekstowego.
        /// </summary>
        File
    }
}
