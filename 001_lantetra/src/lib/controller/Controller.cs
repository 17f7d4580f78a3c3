using System;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using lantetra.lib.db_manager;
using lantetra.lib.enums;
using lantetra.lib.language;
using lantetra.lib.project;
using lantetra.lib.role;
using lantetra.lib.user;
using SQLite.Net;
using Debug = System.Diagnostics.Debug;

namespace lantetra.lib.controller
{
    /// <summary>
    /// Base controller: owns the database managers, holds the logged-in user and keeps a list of
    /// EcgProject observers.
    /// </summary>
    public class Controller : IObservable<EcgProject>
    {
        /// <summary>
        /// Static: the logged-in user is shared by all controllers, and each login replaces it.
        /// </summary>
        protected static User _user = new User();

        private SQLiteConnection _dbConnection = null;

        private DbUserManager _dbUserManager = null;
        private DbLanguageManager _dbLanguageManager = null;

        /// <summary>
        /// Observers are only stored here; nothing in this class calls OnNext, OnError or
        /// OnCompleted on them.
        /// </summary>
        protected List<IObserver<EcgProject>> _observers;

        public Controller(SQLiteConnection pDbConnection)
        {
            this._dbConnection = pDbConnection;

            this._dbUserManager = new DbUserManager(pDbConnection);
            this._dbLanguageManager = new DbLanguageManager(pDbConnection);

            this._observers = new List<IObserver<EcgProject>>();
        }



        /// <summary>
        /// Load a view
        /// </summary>
        /// <param name="pSymbol">symbol of the view</param>
        /// <param name="pParameter">parameters which can be used by the view</param>
        /// <returns>true if the view was loaded</returns>
        public virtual bool loadView(View pSymbol, List<_velrobex.lib.parameter.Parameter> pParameter = null)
        {
            // Default for controllers with no views; subclasses override it and return true.
            return false;
        }

        /// <summary>
        /// Get connection to database
        /// </summary>
        /// <returns>connection</returns>
        public SQLiteConnection getDbConnection()
        {
            return this._dbConnection;
        }

        #region OBSERVABLE

        /// <summary>
        /// An observer that is already registered is not added again, but each call still returns a
        /// new Unsubscriber; any of these removes the single entry.
        /// </summary>
        public IDisposable Subscribe(IObserver<EcgProject> pObserver)
        {
            if (!this._observers.Contains(pObserver))
            {
                this._observers.Add(pObserver);
            }
            // The Unsubscriber holds the same list, not a copy, so disposing it removes the
            // observer from this controller.
            return new Unsubscriber(_observers, pObserver);
        }

        private class Unsubscriber : IDisposable
        {
            private List<IObserver<EcgProject>> _observers;
            private IObserver<EcgProject> _observer;

            public Unsubscriber(List<IObserver<EcgProject>> pObservers, IObserver<EcgProject> pObserver)
            {
                this._observers = pObservers;
                this._observer = pObserver;
            }

            public void Dispose()
            {
                // Disposing twice, or after the observer has been removed another way, does
                // nothing.
                if (this._observer != null && this._observers.Contains(this._observer))
                {
                    this._observers.Remove(this._observer);
                }
            }
        }
        #endregion



        //################################# USER RELATED ######################################################

        public List<User> getUsers()
        {
            return this._dbUserManager.getUsers();
        }

        

        public UserLevel getUserLevel(uint pUserId)
        {
            return this._dbUserManager.getUserLevel(pUserId);
        }

        /// <summary>
        /// Get user by id
        /// </summary>
        /// <param name="pId">id of the user</param>
        /// <returns>specific user</returns>
        public User getUserById(uint pId)
        {
            return this._dbUserManager.getUserById(pId);
        }

        //################################# CHECK FUNCTIONS ###################################################

        /// <summary>
        /// Check if the user is an admin by username
        /// </summary>
        /// <param name="pUsername">username of the user</param>
        /// <returns>true if user is an admin</returns>
        public bool userIsAdmin(string pUsername)
        {
            return this._dbUserManager.isAdmin(pUsername);
        }

        /// <summary>
        /// check if a user (by username) exists
        /// </summary>
        /// <param name="pUsername">username</param>
        /// <returns>true if the user exists</returns>
        public bool userExists(string pUsername)
        {
            return this._dbUserManager.userExists(pUsername);
        }

        /// <summary>
        /// check if a user (by id) exists
        /// </summary>
        /// <param name="pId">user id</param>
        /// <returns>true if exists</returns>
        public bool userExists(uint pId)
        {
            return this._dbUserManager.userExists(pId);
        }

        //#################################### CRUD USER ##############################################################
        /// <summary>
        /// read list of roles from database
        /// </summary>
        /// <returns>list of roles</returns>
        public List<Role> getRoles()
        {
            return this._dbUserManager.getRoles();
        }

        /// <summary>
        /// delete a user by id
        /// </summary>
        /// <param name="pUserId">user id</param>
        /// <returns>true if the user was deleted</returns>
        public bool deleteUser(uint pUserId)
        {
            return this._dbUserManager.deleteUser(pUserId);
        }

        /// <summary>
        /// Update an existing user
        /// </summary>
        /// <param name="pUserId">specific user id</param>
        /// <param name="pUsername">new username</param>
        /// <param name="pPassword">new password</param>
        /// <param name="pForename">new forename</param>
        /// <param name="pSurename">new surename</param>
        /// <param name="pRoleId">new role id</param>
        /// <returns>true if the user was updated</returns>
        public bool editUser(uint pUserId, string pUsername, string pPassword, string pForename, string pSurename, uint pRoleId)
        {
            return this._dbUserManager.editUser(pUserId, pUsername, pPassword,pForename, pSurename, pRoleId);
        }

        /// <summary>
        /// Create a user
        /// </summary>
        /// <param name="pUsername">username</param>
        /// <param name="pPassword">password</param>
        /// <param name="pForename">given name</param>
        /// <param name="pSurename">surname</param>
        /// <param name="pRoleId">role id</param>
        public bool createUser(string pUsername, string pPassword, string pForename, string pSurename, uint pRoleId)
        {
            return this._dbUserManager.createUser(pUsername, pPassword, pForename, pSurename, pRoleId);
        }

        //#################################### LOGIN ###################################################

        public uint login(string pUsername, string pPassword, bool pRememberMe)
        {
            // The returned id is passed on to getUserById even when login fails, so _user becomes
            // whatever the manager returns for that id.
            uint newUserId = this._dbUserManager.login(pUsername, pPassword, pRememberMe);
            _user = this._dbUserManager.getUserById(newUserId);

            return newUserId;
        }
        //#############################################################################################

        public void updateDefaultLanguage(string pUsername, byte pLanguageId)
        {
            this._dbUserManager.updateDefaultLanguage(pUsername, pLanguageId);
        }

        //#############################################################################################

        public byte getDefaultLanguageIdByUsername(string pUsername)
        {
            return this._dbUserManager.getDefaultLanguageIdByUsername(pUsername);
        }

        //#############################################################################################

        public List<Language> getLanguages()
        {
            return this._dbLanguageManager.getLanguages();
        }

        //#############################################################################################

        public string getLanguageShortcutById(uint pLanguageId)
        {
            return this._dbLanguageManager.getLanguageShortcutById(pLanguageId);
        }

        //#############################################################################################

        public bool userRequiresPassword(string pUsername)
        {
            return this._dbUserManager.userRequiresPassword(pUsername);
        }
    }
}
