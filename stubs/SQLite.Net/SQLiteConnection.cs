// Stands in for SQLite.Net-PCL's SQLite.Net.SQLiteConnection (only the members lantetra calls).
// It opens the file read-write and creates it if missing, as the old library did.
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection
    {
        private readonly SQLite.SQLiteConnection _connection;

        public SQLiteConnection(ISQLitePlatform pPlatform, string pDatabasePath)
        {
            _connection = new SQLite.SQLiteConnection(pDatabasePath);
        }

        /// <summary>
        /// The statement takes its values positionally for each '?'.
        /// </summary>
        public SQLiteCommand CreateCommand(string pSql, params object[] pArgs)
        {
            return new SQLiteCommand(_connection, pSql, pArgs);
        }
    }
}
