/*
 * Reads, inserts and updates rows of the freeuses table, one per feature, each holding a last use
 * date and a use count. Callers fetch a record with GetFreeUse, then either Add it when none was
 * found or Update it. All SQL runs through DBManager.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Text;
using PinFlux.Classes;

namespace PinFlux.Classes
{
    class FreeUseManager
    {
        public class FreeUse
        {
            public DateTime DateUsed { get; set; }
            public string Feature { get; set; }
            public int UseCount { get; set; }
        }
        /// <summary>
        /// Returns null when no row matches the feature; if several rows share it, the loop keeps
        /// overwriting and the last row read wins.
        /// </summary>
        public static FreeUse GetFreeUse(string feature)
        {
            string selectQuery = @"SELECT * FROM freeuses WHERE feature=@feature";
            FreeUse free_use = null;
            using (SQLiteConnection sqConnection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = DBManager.GetReader(selectQuery, sqConnection, new Dictionary<string, object>{
                {"feature", feature}}))
                {
                    while (reader.Read())
                    {
                        free_use = new FreeUse
                        {
                            DateUsed = reader.GetDateTime(reader.GetOrdinal("dateUsed")),
                            Feature = reader.GetString(reader.GetOrdinal("feature")),
                            UseCount = reader.GetInt32(reader.GetOrdinal("useCount")),
                        };
                    }
                }
            };
            return free_use;
        }
        /// <summary>
        /// Stores all three fields as given; nothing here checks for an existing row with the same
        /// feature.
        /// </summary>
        public static int Add(FreeUse freeUse)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar(@"INSERT INTO freeuses (dateUsed,feature,useCount) VALUES(@dateused,@feature,@usecount)",
                new Dictionary<string, object> {
                        { "dateused", freeUse.DateUsed},
                        { "feature", freeUse.Feature},
                        { "usecount", freeUse.UseCount},
                    }));
        }
        /// <summary>
        /// Matches on Feature only, so the feature name itself is never changed and every row with
        /// that name gets the new date and count.
        /// </summary>
        public static int Update(FreeUse freeUse)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar(@"UPDATE freeuses SET dateUsed=@dateused, useCount=@usecount WHERE feature=@feature",
            new Dictionary<string, object> {
                        { "dateused", freeUse.DateUsed},
                        { "feature", freeUse.Feature},
                        { "usecount", freeUse.UseCount},
                        }));
        }
    }
}
