namespace CuttingDesigner
{
    /// <summary>
    /// Delegat dla wywolania w mapie event aS_AfterSelection
    /// po zaznaczeniu obiektow w tematach
    /// </summary>
    public delegate void AfterSelectionEvent(string layerName, int selCount);
}
