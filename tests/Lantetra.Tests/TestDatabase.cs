/*
 * Makes new copies of both SQLite databases by running the repository's SQL scripts into files in
 * a unique temporary folder. It then opens the main database, attaches the user one as dbUsers and
 * turns on foreign keys. repoFile locates the scripts, runScript executes each one, and the
 * parameterless open discards the folder path.
 */
using SQLite.Net;
using SQLite.Net.Platform.Generic;

// DbManager and the core's CommandManager are static: the tests share them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Lantetra.Tests
{
    /// <summary>
    /// Builds exeliqo.db and exeliqo_user.db from the scripts shipped in 001_lantetra/src/db in a new
    /// temporary folder and opens them as MainWindow does.
    /// </summary>
    static class TestDatabase
    {
        /// <summary>
        /// Walks up from the test binary folder until a parent holds 001_lantetra; at the
        /// filesystem root Parent is null, so the loop then throws a NullReferenceException.
        /// </summary>
        public static string repoFile(string pRelativePath)
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "001_lantetra")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, pRelativePath);
        }

        public static SQLiteConnection open(out string pFolder)
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets a folder of its
            // own.
            pFolder = Path.Combine(Path.GetTempPath(), "exeliqo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pFolder);
            string mainDb = Path.Combine(pFolder, "exeliqo.db");
            string userDb = Path.Combine(pFolder, "exeliqo_user.db");
            runScript(mainDb, "001_lantetra/src/db/exeliqo.sql");
            runScript(userDb, "001_lantetra/src/db/exeliqo_user.sql");

            SQLiteConnection db = new SQLiteConnection(new SQLitePlatformGeneric(), mainDb);
            // Queries reach the user tables through the schema name dbUsers.
            db.CreateCommand("ATTACH ? AS dbUsers", userDb).ExecuteNonQuery();
            db.CreateCommand("PRAGMA foreign_keys=on").ExecuteNonQuery();
            return db;
        }

        public static SQLiteConnection open()
        {
            return open(out _);
        }

        private static void runScript(string pDbPath, string pScript)
        {
            using SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(pDbPath);
            // sqlite3_exec runs every statement in the script; a nonzero code stops the setup with
            // SQLite's message.
            int rc = SQLitePCL.raw.sqlite3_exec(connection.Handle, File.ReadAllText(repoFile(pScript)), null, null, out string error);
            if (rc != 0) throw new InvalidOperationException(pScript + ": " + error);
        }
    }
}
