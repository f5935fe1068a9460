namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated font alignments.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum TextAlignmentStyle
    {
        /// <summary>
        /// Indicates the alignment is that the point is located on top of the baseline, and it's left edge of the baseline.
        /// </summary>
        AlignTop = 0,
        /// <summary>
        /// Indicates the alignment is that the point is located on bottom of the baseline, and it's left edge of the baseline.
        /// </summary>
        AlignBottom = 1,
        /// <summary>
        /// Indicates the alignment is that the point is located on the left edge, and the middle of the baseline.
        /// </summary>
        AlignLeft = 2,
        /// <summary>
        /// Indicates the alignment is that the point is located on the right edge, and the middle of the baseline.
        /// </summary>
        AlignRight = 3,
        /// <summary>
        /// Indicates the alignment is that the point is located on the center of the baseline.
        /// </summary>
        AlignCenter = 4,
        /// <summary>
        /// Indicates the alignment is that the point is located on the bottom baseline, where the text would sit.
        /// </summary>
        AlignBaseline = 5
    }
}
