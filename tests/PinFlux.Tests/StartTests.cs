/*
 * Tests of the program's start: the database it creates or upgrades, and the language files it
 * loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PinFlux;
using Xunit;

namespace PinFlux.Tests
{
    /// <summary>
    /// Checks what start-up leaves behind: a new database at the current version with every
    /// expected table, an old version-3 database upgraded to version 9 with its rows kept, and
    /// language files loading or failing when absent.
    /// </summary>
    public class StartTests : FreshDatabase
    {
        [Fact]
        public void FreshStartCreatesEveryTableAtCurrentVersion()
        {
            Assert.Equal((double)Globals.DATABASE_VERSION, Manager.GetDatabaseVersion());
            foreach (string table in new[] { "account", "board", "pins", "harddriveImage", "autopost", "keyword", "followkeyword", "likekeyword", "followboards", "unfollowboards", "followusers", "unfollowusers", "followers", "repinurl", "appdetails", "proxy", "Unfollowsettings", "version", "followedusers", "freeuses" })
            {
                // Each name must appear exactly once among sqlite_master's tables; the table name
                // is passed as the message so a failure says which one is missing.
                Assert.True(Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@name", new Dictionary<string, object> { { "name", table } })) == 1, table);
            }
        }

        [Fact]
        public void OlderDatabaseIsUpgradedInPlaceKeepingItsRows()
        {
            // The config location is changed before any statement runs, so this test builds its
            // own version-3 database from schema.sql and the first three upgrade steps.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppData, "v3"));
            DBManager.ExecuteNonQuery(File.ReadAllText(Path.Combine(Globals.GetAppPath(), "schema.sql")), null);
            Manager.DBUpgrader.Upg0To1();
            // Rows are inserted between steps, at version 1, so later upgrades must carry them
            // through.
            DBManager.ExecuteNonQuery("INSERT INTO account (userid, firstname) VALUES (@userid, @firstname)", new Dictionary<string, object> { { "userid", "u1" }, { "firstname", "Ann" } });
            DBManager.ExecuteNonQuery("INSERT INTO board (boardid, accountid, boardname) VALUES (@boardid, 1, @boardname)", new Dictionary<string, object> { { "boardid", "b1" }, { "boardname", "recipes" } });
            Manager.DBUpgrader.Upg1To2();
            Manager.DBUpgrader.Upg2To3();
            Assert.Equal(3d, Manager.GetDatabaseVersion());

            // Start-up should detect version 3 and apply the remaining upgrades in place rather
            // than recreate the file.
            Program.CreateDatabase();

            Assert.Equal(9d, Manager.GetDatabaseVersion());
            Pinterest.UserInfo account = Manager.GetAccounts(1);
            Assert.Equal("Ann", account.FirstName);
            // These fields had no value in the inserted rows, so they show what the upgrades fill
            // in: auto-post on, not deleted, a next-search time set.
            Assert.True(account.IsAutoPost);
            Pinterest.Board board = Manager.GetBoard(1);
            Assert.Equal("recipes", board.BoardName);
            Assert.False(board.isDeleted);
            Assert.NotEqual(default(DateTime), board.NextSearchOn);
        }

        [Fact]
        public void LanguageLoadsItsTermsAndAMissingFileThrows()
        {
            Assert.Equal("Guardar configuración", (string)new Language(Language.Lang.es).Terms.SaveSettings);

            string file = Path.Combine(Globals.GetAppPath(), "langs", "hi", "hi.json");
            File.Move(file, file + ".away");
            try
            {
                Exception ex = Record.Exception(() => new Language(Language.Lang.hi));
                // If nothing is thrown, ex is null and the check fails with an empty message.
                Assert.True(ex is FileNotFoundException || ex is DirectoryNotFoundException, ex?.ToString());
            }
            finally
            {
                // Restoring in finally keeps the Hindi file in place for later tests even when an
                // assertion fails.
                File.Move(file + ".away", file);
            }
        }
    }
}
