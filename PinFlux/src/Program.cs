/*
 * The program's start: opens the database, creating its base tables on first run and upgrading
 * it to the current version, loads the language, starts the scheduler and runs the message loop.
 * There is no main window, so the program runs until its process is ended.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PinFlux
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            CreateDatabase();
            Globals.Language = new Language(Language.Lang.en);
            Globals.StartAutoTasks();
            Application.Run();
        }

        /// <summary>
        /// Applies schema.sql, which holds the version-0 tables, to a database that lacks them,
        /// then runs Manager's upgrades.
        /// </summary>
        internal static void CreateDatabase()
        {
            if (DBManager.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='version'", null).ToString() == "0")
            {
                DBManager.ExecuteNonQuery(File.ReadAllText(Path.Combine(Globals.GetAppPath(), "schema.sql")), null);
            }
            Manager.UpgradeDB();
        }
    }
}
