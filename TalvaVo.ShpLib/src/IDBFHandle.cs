namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Otwarta tabela atrybutów dBASE (DBFHandle).
    /// </summary>
    public interface IDBFHandle
    {
    }
}
