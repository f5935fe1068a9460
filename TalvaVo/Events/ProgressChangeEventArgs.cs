using System;

namespace TalvaVo.Events
{
    /// <summary>
    /// Argument zdarzenia postępu: bieżąca wartość z zakresu 0..MaxValue i opis etapu.
    /// </summary>
    public class ProgressChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Postęp od zera; <paramref name="maxValue"/> to wartość końcowa (wywołujący podają 100).
        /// </summary>
        public ProgressChangeEventArgs(int maxValue)
        {
        }

        /// <summary>
        /// Bieżąca wartość postępu.
        /// </summary>
        public int ProgressValue { get; set; }

        /// <summary>
        /// Opis bieżącego etapu.
        /// </summary>
        public string ProgressInfo { get; set; }
    }
}
