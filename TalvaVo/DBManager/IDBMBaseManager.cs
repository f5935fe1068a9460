namespace TalvaVo.DBManager
{
    /// <summary>
    /// Dostęp do bazy danych: połączenie i składnia SQL zależna od bazy.
    /// </summary>
    public interface IDBMBaseManager
    {
        IDBMConnection Connection { get; }

        /// <summary>
        /// Wyrażenie SQL wycinające <paramref name="length"/> znaków od pozycji <paramref name="start"/> (od 1).
        /// </summary>
        string MidExpression(string expression, int start, int length);
    }
}
