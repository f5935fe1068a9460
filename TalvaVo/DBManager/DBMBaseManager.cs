using System.Globalization;

namespace TalvaVo.DBManager
{
    /// <summary>
    /// Wspólna część dostawców bazy danych; dostawca ustawia połączenie.
    /// </summary>
    public abstract class DBMBaseManager : IDBMBaseManager
    {
        protected IDBMConnection connection;

        public IDBMConnection Connection
        {
            get { return connection; }
        }

        public virtual string MidExpression(string expression, int start, int length)
        {
            return "MID(" + expression + ", " + start + ", " + length + ")";
        }

        /// <summary>
        /// Liczba jako literał SQL, z kropką dziesiętną.
        /// </summary>
        public string NumericToSql(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
