// Stand-in for the maker's Access provider (OLE DB on an .mdb file): opens the PostgreSQL database named after the file with Npgsql.
using System;
using System.IO;
using Npgsql;

namespace TalvaVo.DBManager
{
    /// <summary>
    /// Baza Access <c>las.mdb</c> to baza PostgreSQL <c>las</c> na serwerze z PGHOST, PGPORT, PGUSER, PGPASSWORD.
    /// </summary>
    public class DBMOleAccessManager : DBMBaseManager
    {
        public DBMOleAccessManager(string mdbFilePath)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = Env("PGHOST", "localhost");
            builder.Port = int.Parse(Env("PGPORT", "5432"));
            builder.Username = Env("PGUSER", "taksator");
            builder.Password = Env("PGPASSWORD", "taksator");
            builder.Database = Path.GetFileNameWithoutExtension(mdbFilePath.Replace('\\', '/')).ToLowerInvariant();
            connection = new DBMConnection(new NpgsqlConnection(builder.ConnectionString));
        }

        private static string Env(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
