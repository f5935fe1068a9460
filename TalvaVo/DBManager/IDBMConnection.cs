using System.Data;

namespace TalvaVo.DBManager
{
    /// <summary>
    /// Połączenie z bazą danych SILP.
    /// </summary>
    public interface IDBMConnection
    {
        void Open();

        IDataReader ExecuteReader(string sql);

        object ExecuteScalar(string sql);

        int ExecuteNonQuery(string sql);

        /// <summary>
        /// Wczytuje wynik zapytania do tabeli (kolumny są dodawane).
        /// </summary>
        void Fill(string sql, DataTable table);

        /// <summary>
        /// Czy w bazie jest tabela o podanej nazwie (wielkość liter bez znaczenia).
        /// </summary>
        bool ContainsTable(string tableName);
    }
}
