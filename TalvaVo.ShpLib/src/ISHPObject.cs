namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Kształt pliku shape (SHPObject).
    /// </summary>
    public interface ISHPObject
    {
    }
}
