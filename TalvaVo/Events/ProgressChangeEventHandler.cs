namespace TalvaVo.Events
{
    /// <summary>
    /// Delegat zdarzenia postępu operacji.
    /// </summary>
    public delegate void ProgressChangeEventHandler(object sender, ProgressChangeEventArgs e);
}
