/*
 * Wraps an ADO.NET DbConnection behind IDBMConnection. ExecuteReader and ExecuteScalar both go
 * through Fill, which reads the whole result into a DataTable and disposes the provider's reader
 * before returning. A second query can therefore run while a reader from ExecuteReader is still
 * open. Fill also trims trailing spaces from strings in fixed-length character columns.
 * ExecuteNonQuery runs its command directly. Nothing here opens the connection, so callers call
 * Open before any query.
 */
using System;
using System.Data;
using System.Data.Common;

namespace TalvaVo.DBManager
{
    /// <summary>
    /// Połączenie ADO.NET. Wyniki zapytań są wczytywane w całości, więc kolejne zapytania można
    /// wykonywać przy otwartym czytniku (jak w Access). Tekst z kolumn stałej długości (CHAR)
    /// wraca bez dopełniających spacji, tak jak z Access.
    /// </summary>
    public class DBMConnection : IDBMConnection
    {
        private readonly DbConnection connection;

        public DBMConnection(DbConnection connection)
        {
            this.connection = connection;
        }

        public void Open()
        {
            connection.Open();
        }

        public IDataReader ExecuteReader(string sql)
        {
            DataTable table = new DataTable();
            Fill(sql, table);
            // The reader works over the in-memory table and holds no provider reader, so it can
            // stay open while other commands run.
            return table.CreateDataReader();
        }

        public object ExecuteScalar(string sql)
        {
            DataTable table = new DataTable();
            Fill(sql, table);
            // An empty result gives null. Otherwise the first column of the first row is returned,
            // which is DBNull.Value for an SQL NULL.
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public int ExecuteNonQuery(string sql)
        {
            using (DbCommand command = CreateCommand(sql))
                return command.ExecuteNonQuery();
        }

        public void Fill(string sql, DataTable table)
        {
            using (DbCommand command = CreateCommand(sql))
            using (DbDataReader reader = command.ExecuteReader())
            {
                // The flags are computed once per column, so the row loop only checks an array.
                bool[] fixedChar = new bool[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Columns are added by name and CLR type. A table that already has a column of
                    // that name makes Columns.Add throw, so callers pass a new table.
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    fixedChar[i] = IsFixedChar(reader.GetDataTypeName(i));
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    // Rows.Add copies the values into a new row, so one buffer serves every row.
                    reader.GetValues(values);
                    // Only strings in fixed-character columns are trimmed, and only of spaces. For
                    // example "IIIA     " from CHAR(9) becomes "IIIA". DBNull values are left as
                    // they are.
                    for (int i = 0; i < values.Length; i++)
                        if (fixedChar[i] && values[i] is string)
                            values[i] = ((string)values[i]).TrimEnd(' ');
                    table.Rows.Add(values);
                }
            }
        }

        public bool ContainsTable(string tableName)
        {
            // Names are compared ignoring case, so a table reported as "g_subarea" matches
            // "G_SUBAREA".
            foreach (DataRow row in connection.GetSchema("Tables").Rows)
                if (string.Equals(row["TABLE_NAME"].ToString(), tableName, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        private DbCommand CreateCommand(string sql)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        // Nazwy typu CHAR(n) w Npgsql: "character(9)", "character".
        private static bool IsFixedChar(string typeName)
        {
            // "character varying" neither equals "character" nor starts with "character(", so
            // variable-length text keeps its spaces.
            return typeName == "character" || typeName.StartsWith("character(");
        }
    }
}
