/*
 * Base class for the database managers: it stores the SQLite connection that every subclass
 * queries and declares a protected exception type for them.
 */
using System;
using System.Windows;
using SQLite.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lantetra.lib.db_manager
{
    public class DbManager
    {
        /////////////////////////////////////////////////////////////////////////////////
        // Constructor
        /////////////////////////////////////////////////////////////////////////////////
        #region Constructor
        public DbManager( SQLiteConnection pDbConnection )
        {
            // The field is static, so this assignment replaces the connection for every existing
            // and future manager instance, not just this one.
            _dbConnection = pDbConnection;
        }
        #endregion //Constructor

        ///////////////////////////////////////////////////////////////////////////
        // Class/struct
        ///////////////////////////////////////////////////////////////////////////
        #region Class/struct
        protected class DatabaseException : Exception
        {
            /// <summary>
            /// It carries no message and no inner exception, so only the type of the exception
            /// tells a caller what went wrong.
            /// </summary>
            public DatabaseException() : base() { }
        }
        #endregion //Class/struct

        ///////////////////////////////////////////////////////////////////////////
        // Fields
        ///////////////////////////////////////////////////////////////////////////
        #region Fields
        protected static SQLiteConnection _dbConnection = null;
        #endregion //Fields
    }
}
