/*
 * Reads language records from the exeliqo_languages table through the connection shared in
 * DbManager. One method lists every language as Language objects, filled by matching column
 * aliases to property names; the other returns the shortcut text of a single language by its id.
 */
using System;
using System.Collections.Generic;
using SQLite.Net;
using lantetra.lib.language;

namespace lantetra.lib.db_manager
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class DbLanguageManager : DbManager
    {
        /////////////////////////////////////////////////////////////////////////////////
        // Constructor
        /////////////////////////////////////////////////////////////////////////////////
        #region Constructor
        public DbLanguageManager( SQLiteConnection pDbConnection ) : base( pDbConnection )
        {
        }
        #endregion //Constructor

        //////////////////////////////////////////////////////////////////////////
        // getLanguages
        //////////////////////////////////////////////////////////////////////////
        #region getLanguages
        /// <summary>
        /// returns List of supported languages
        /// </summary>
        public List<Language> getLanguages()
        {
            // sql string
            string sqlString = @"
                        SELECT
                            exeliqo_languages.id as ID,
                            exeliqo_languages.name as Name,
                            exeliqo_languages.shortcut as Shortcut
                        FROM
                            exeliqo_languages
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // No ORDER BY is given, so languages come back in whatever order SQLite returns them,
            // and an empty table gives an empty list.
            List<Language> languageList = command.ExecuteQuery<Language>();

            // result
            return languageList;
        }
        #endregion //getLanguages

        //////////////////////////////////////////////////////////////////////////
        // getLanguageShortcutById
        //////////////////////////////////////////////////////////////////////////
        #region getLanguageShortcutById
        /// <summary>
        /// returns the language shortcut e.g. "en" of the language with the given ID
        /// </summary>
        public String getLanguageShortcutById( uint pLanguageId )
        {
            String languageShortcut = null;
            // Id 0 skips the query and yields null.
            if ( pLanguageId != 0 )
            {
                // sql string
                string sqlString = @"
                        SELECT
                            exeliqo_languages.shortcut as Shortcut
                        FROM
                            exeliqo_languages
                        WHERE
                            id = " + pLanguageId + @"
                        LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // ExecuteScalar<String> gives null when no language has this id, so null means
                // either id 0 or not found.
                languageShortcut = command.ExecuteScalar<String>();
            }
            else
            {
                // do nothing
            }

            // result
            return languageShortcut;
        }
        #endregion //getLanguageShortcutById
    }
}
