/*
 * Reads and writes the user and user-role tables through the SQLite connection inherited from
 * DbManager. Each statement is built as a string, and result columns are mapped onto User and Role
 * objects by their aliases. editUser, createUser and deleteUser first call userExists and return
 * false without touching the table when that check fails. Every method that handles a password
 * passes it through getEncryptedPassword and stores or compares only the result. Role id 1 is the
 * administrator role throughout, and the remember_me flag lets other roles skip the password check
 * in login.
 */
using lantetra.lib.enums;
using lantetra.lib.role;
using lantetra.lib.user;
using SQLite.Net;
using System;
using System.Collections.Generic;
using System.Windows;

namespace lantetra.lib.db_manager
{
    public class DbUserManager : DbManager
    {
        /// <summary>
        /// The connection is held by the base class as _dbConnection, which every query below uses;
        /// this class keeps no state of its own.
        /// </summary>
        public DbUserManager(SQLiteConnection pDbConnection) : base(pDbConnection)
        { }

        public User getUserById(uint pId)
        {
            User retval = null;

            // Id 0 is never queried and yields null, the same result as an id that has no row.
            if (pId != 0)
            {
                // The column aliases must match the User property names (ID, Name, Forename,
                // Surename, RoleID) so ExecuteQuery can fill them; Name carries the username.
                string sqlCommand = @"
                            SELECT 
                                velrobex_users.id as ID,
	                            velrobex_users.username as Name,
                                forename as Forename, 
                                surename as Surename,
                                velrobex_users.user_role_id as RoleID
                            FROM	
	                            velrobex_users
                            WHERE     
                                velrobex_users.id = " + pId + @" 
                            LIMIT 1
                ";

                SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
                List<User> query = command.ExecuteQuery<User>();

                // LIMIT 1 caps the list at one row, so Count == 1 means the user was found; an
                // empty list leaves retval null.
                if (query != null && query.Count == 1)
                {
                    retval = query[0];
                }
                else
                {
                    //nothing to do
                }
            }
            else
            {
                //nothing to do
            }

            return retval;
        }

        internal UserLevel getUserLevel(uint pUserId)
        {
            // The join follows the user's user_role_id, so only that one user's role comes back; a
            // missing user or a role id with no role row gives no row at all.
            string sqlCommand = @"
                            SELECT 
                                velrobex_user_roles.id as ID,
	                            velrobex_user_roles.name as Name
                            FROM	
	                            velrobex_user_roles
                            JOIN
                                velrobex_users
                            ON
                                velrobex_users.user_role_id = velrobex_user_roles.id
                            WHERE
                                velrobex_users.id = " + pUserId + @"
                            LIMIT 1                           
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            List<Role> query = command.ExecuteQuery<Role>();
            UserLevel returnVal = UserLevel.UNDEFINED;

            if (query != null && query.Count > 0)
            {
                // Fixed mapping of role ids to levels. For example, a user whose user_role_id is 2
                // yields ENGINEERING, while any id other than 1, 2 or 3 yields UNDEFINED.
                switch (query[0].ID)
                {
                    case 1:
                        returnVal = UserLevel.ADMIN;
                        break;

                    case 2:
                        returnVal = UserLevel.ENGINEERING;
                        break;

                    case 3:
                        returnVal = UserLevel.PRODUCTION;
                        break;

                    default:
                        returnVal = UserLevel.UNDEFINED;
                        break;
                }
            }
            else
            {
                //nothing to do
            }

            return returnVal;
        }

        public List<Role> getRoles()
        {
            List<Role> retval = null;
            #region sql
            // Sorted by id, so list order follows the role ids and role 1, the admin role, comes
            // first if it exists.
            string sqlCommand = @"
                            SELECT 
                                id as ID,
	                            name as Name
                            FROM	
	                            velrobex_user_roles
                            ORDER BY
                                id
                ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            retval = command.ExecuteQuery<Role>();
            #endregion

            return retval;
        }

        public bool userRequiresPassword(string pUsername)
        {
            #region sql
            // Counts non-admin rows for this username that have remember_me set; single quotes in
            // the name are doubled so it stays a single SQL string literal.
            string sqlCommand = @"
                        SELECT 
                            COUNT(*) as num
                        FROM	
	                        velrobex_users
                        WHERE     
                            velrobex_users.username = '" + pUsername.Replace("'", "''") + @"'
                        AND
                            velrobex_users.user_role_id != 1
                        AND
                            velrobex_users.remember_me != 0
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            uint num = command.ExecuteScalar<uint>();
            #endregion

            // True when no such row exists. An admin (role 1), an unknown username or a user with
            // remember_me 0 all need a password. A non-admin with remember_me 1 gives num 1 and
            // returns false.
            return (num < 1);
        }

        public List<User> getUsers()
        {
            List<User> retval = null;
            #region sql
            // Sorted by the Name alias, which means alphabetically by username.
            string sqlCommand = @"
                            SELECT 
                                velrobex_users.id as ID,
	                            velrobex_users.username as Name,
                                forename as Forename, 
                                surename as Surename,
                                velrobex_users.user_role_id as RoleID
                            FROM	
	                            velrobex_users
                            ORDER BY
                                Name
                ";
            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            retval = command.ExecuteQuery<User>();
            #endregion

            return retval;
        }

        public bool userExists(string pUsername)
        {
            // COUNT without GROUP BY always returns one row, so the scalar is 0 or more; a null
            // pUsername throws from Replace before any query runs.
            string sqlCommand = @"
                        SELECT
                            COUNT(id) as num
                        FROM
                            velrobex_users
                        WHERE
                            username = '" + pUsername.Replace("'", "''") + @"'
            ";
            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            uint exists = command.ExecuteScalar<uint>();

            return (exists != 0);
        }

        public bool userExists(uint pId)
        {
            string sqlCommand = @"
                        SELECT
                            COUNT(id) as num
                        FROM
                            velrobex_users
                        WHERE
                            id = " + pId + @"
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            uint exists = command.ExecuteScalar<uint>();

            return (exists != 0);
        }

        public bool editUser(uint pUserId, string pName, string pPassword, string pForename, string pSurename, uint pRoleId)
        {
            bool retval = true;

            // Only existing ids are updated; an unknown id returns false without running any
            // statement.
            if (userExists(pUserId) == false)
            {
                retval = false;
            }
            else
            {
                // A password made only of whitespace trims to empty and takes the branch that
                // leaves the stored password unchanged.
                pPassword = pPassword.Trim();
                string sqlCommand = String.Empty;

                if(pPassword != String.Empty)
                {
                    string password = _velrobex.lib.utilities.Utilities.getEncryptedPassword(pPassword);

                    sqlCommand = @"
                                UPDATE 
                                    velrobex_users
                                SET
                                    username = '" + pName.Replace("'", "''") + @"',
                                    password = '" + password.Replace("'", "''") + @"',
                                    forename = '" + pForename.Replace("'", "''") + @"',
                                    surename = '" + pSurename.Replace("'", "''") + @"',
                                    user_role_id = " + pRoleId + @"
                                WHERE
                                    id = " + pUserId + @"
                    ";
                }
                else
                {
                    // The same update without the password column, so editing names or the role
                    // keeps the current password.
                    sqlCommand = @"
                                UPDATE 
                                    velrobex_users
                                SET
                                    username = '" + pName.Replace("'", "''") + @"',
                                    forename = '" + pForename.Replace("'", "''") + @"',
                                    surename = '" + pSurename.Replace("'", "''") + @"',
                                    user_role_id = " + pRoleId + @"
                                WHERE
                                    id = " + pUserId + @"
                    ";
                }

                SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
                command.ExecuteNonQuery();
            }

            // True means the id existed and the UPDATE was issued; the number of affected rows is
            // not checked.
            return retval;
        }

        public bool createUser(string pName, string pPassword, string pForename, string pSurename, uint pRoleId)
        {
            bool retval = true;

            // This check keeps usernames unique: a name already in use returns false and nothing
            // is inserted.
            if (userExists(pName) == true)
            {
                retval = false;
            }
            else
            {
                pPassword = pPassword.Trim();
                string password = _velrobex.lib.utilities.Utilities.getEncryptedPassword(pPassword);

                // Text values go in as ? parameters that CreateCommand binds in order; only the
                // numeric role id is concatenated into the statement.
                string sqlCommand = @"
                            INSERT INTO 
                                velrobex_users (
                                        username, 
                                        password, 
                                        forename,
                                        surename,
                                        user_role_id
                            )
                            VALUES (
                                        ?,
                                        ?,
                                        ?,
                                        ?,
                                        " + pRoleId + @"
                            )
                ";

                // A null password, forename or surename is bound as an empty string rather than
                // NULL.
                SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand, pName, password ?? String.Empty, pForename ?? String.Empty, pSurename ?? String.Empty);
                command.ExecuteNonQuery();
            }

            return retval;
        }

        /// <summary>
        /// Variant that sets default_language_id and leaves forename and surename out of the
        /// INSERT.
        /// </summary>
        public bool createUser(string pName, string pPassword, uint pLanguageId, uint pRoleId)
        {
            bool retval = true;

            if (userExists(pName) == true)
            {
                retval = false;
            }
            else
            {
                string password = _velrobex.lib.utilities.Utilities.getEncryptedPassword(pPassword);

                string sqlCommand = @"
                            INSERT INTO 
                                velrobex_users (
                                        username, 
                                        password, 
                                        default_language_id, 
                                        user_role_id
                            )
                            VALUES (
                                        ?,
                                        ?,
                                        " + pLanguageId + @",
                                        " + pRoleId + @"
                            )
                ";

                SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand, pName, password ?? String.Empty);
                command.ExecuteNonQuery();
            }

            return retval;
        }

        public bool isAdmin(string pUsername)
        {
            // Role id 1 marks administrators; the username is bound as a parameter, and a null
            // name is bound as an empty string.
            string sqlCommand = @"
                            SELECT 
                                COUNT(id) as num 
                            FROM
                                velrobex_users
                            WHERE
                                username =  ?
                            AND
                                user_role_id = 1
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand, pUsername ?? String.Empty);
            uint count = command.ExecuteScalar<uint>();

            return (count != 0);
        }

        public byte getDefaultLanguageIdByUsername(string pUsername)
        {
            // Reads the user's default_language_id through a join with the languages table, so a
            // language id with no matching language row gives no result.
            string sqlCommand = @"
                        SELECT
                            velrobex_languages.id
                        FROM
                            velrobex_languages
                        INNER JOIN
                            velrobex_users
                        ON
                            velrobex_languages.id = velrobex_users.default_language_id
                        WHERE
                            username = '" + pUsername.Replace("'", "''") + @"'
                        LIMIT 1
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            // Read as a byte, the same width that updateDefaultLanguage writes.
            byte id = command.ExecuteScalar<byte>();

            return id;
        }
            
        public void updateDefaultLanguage(string pUsername, byte pLanguageId)
        {
            string sqlCommand = @"
                        UPDATE
                            velrobex_users
                        SET
                            default_language_id = " + pLanguageId + @"
                        WHERE
                            username = '" + pUsername.Replace("'", "''") + @"'
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the matching user id, or 0 when no row matches, so callers treat 0 as a failed
        /// login.
        /// </summary>
        public uint login(string pUsername, string pPassword, bool pRememberMe = false)
        {
            uint retval = 0;

            // Trimmed as createUser and editUser trim before hashing.
            pPassword = pPassword.Trim();
            string password = _velrobex.lib.utilities.Utilities.getEncryptedPassword(pPassword);

            // A row matches when the encoded password is correct. It also matches without the
            // password when the user is a non-admin with remember_me 1, so administrators always
            // need the password.
            string sqlCommand = @"
                        SELECT
                            id
                        FROM
                            velrobex_users
                        WHERE
                            username = '" + pUsername.Replace("'", "''") + @"'
                        AND
                            (
                                password = '" + password.Replace("'", "''") + @"'
                            OR
                                (
                                    remember_me = 1
                                AND
                                    user_role_id != 1
                                )
                            )
                        LIMIT 1
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            retval = command.ExecuteScalar<uint>();

            // On success, remember_me is rewritten from pRememberMe. A remembered user who logs in
            // with pRememberMe false must therefore enter the password next time.
            if (retval != 0)
            {
                //Login succesful
                //Remember
                rememberUser(pUsername, pPassword, pRememberMe);
            }
            else
            {
                //Username or password incorrect
            }

            return retval;
        }

        /// <summary>
        /// Receives the trimmed plain password from login and encodes it again, so the WHERE clause
        /// repeats login's match.
        /// </summary>
        private void rememberUser(string pUsername, string pPassword, bool pRememberMe)
        {
            string password = _velrobex.lib.utilities.Utilities.getEncryptedPassword(pPassword);

            // Only non-admin rows whose password matches or that are already remembered are
            // changed. Example: a non-admin with remember_me 1 logging in with pRememberMe false
            // matches through remember_me = 1 and is set to 0.
            string sqlCommand = @"
                        UPDATE
                            velrobex_users
                        SET
                            remember_me = " + ((pRememberMe == true) ? "1" : "0") + @"
                        WHERE
                            username = '" + pUsername.Replace("'", "''") + @"'
                        AND
                            (
                                password = '" + password.Replace("'", "''") + @"'
                            OR
                                remember_me = 1
                            )
                        AND 
                            user_role_id != 1
            ";

            SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
            command.ExecuteNonQuery();
        }

        public bool deleteUser(uint pUserId)
        {
            bool retval = true;

            if (userExists(pUserId) == false)
            {
                retval = false;
            }
            else
            {
                // The user's rows in the ECG monitor settings table are removed before the user
                // row, so no settings remain pointing at the deleted id.
                string sqlCommand = @"
                            DELETE FROM
                                velrobex_ecg_monitor_user_settings   
                            WHERE
                                user_id = " + pUserId+ @"
                ";

                SQLiteCommand command = _dbConnection.CreateCommand(sqlCommand);
                command.ExecuteNonQuery();

                sqlCommand = @"
                            DELETE FROM
                                velrobex_users   
                            WHERE
                                id = " + pUserId+ @"
                ";

                command = _dbConnection.CreateCommand(sqlCommand);
                command.ExecuteNonQuery();
            }
            return retval;
        }
    }
}
