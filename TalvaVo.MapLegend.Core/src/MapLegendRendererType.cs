namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated legend renderer types.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum MapLegendRendererType
    {
        /// <summary>
        /// Indicates the simple label renderer.
        /// </summary>
        LabelRenderer = 0,
        /// <summary>
        /// Indicates the unique value renderer.
        /// </summary>
        ValueRenderer = 1,
        /// <summary>
        /// Indicates the range renderer.
        /// </summary>
        RangeRenderer = 2,
        /// <summary>
        /// Indicates the selected renderer.
        /// </summary>
        SelectRenderer = 3,
        /// <summary>
        /// Indicates the scale renderer.
        /// </summary>
        ScaleRenderer = 4,
        Label = LabelRenderer, Value = ValueRenderer, Range = RangeRenderer, Select = SelectRenderer, Scale = ScaleRenderer,
        BasicLayerRenderer = 5, BasicRenderer = 6, ChartRenderer = 7, UniqueValueRenderer = 8,
        SimpleMapLegendRenderer = 9, SingleValueRenderer = 10, TransparentDataMapLegendRenderer = 11, UniqueValuesRenderer = 12
    }
}
