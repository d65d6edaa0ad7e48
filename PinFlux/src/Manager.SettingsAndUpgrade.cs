/*
 * Provides the data access behind task queues, API credentials, followed-user records, unfollow
 * settings, proxies and the board search schedule, all stored in the local SQLite database through
 * DBManager. Most methods build a SQL string and a parameter dictionary and pass them to
 * DBManager.ExecuteNonQuery or ExecuteScalar. Readers open a connection, loop over the rows and
 * map each one with a private helper. Save methods first run a COUNT check and then choose INSERT
 * or UPDATE, returning rows affected or 0. UpgradeDB reads the stored version and runs the
 * DBUpgrader steps in ascending order, so an older database reaches version 9 in one call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Proxy;
using System.Windows.Forms;

namespace PinFlux
{
    public partial class Manager
    {
        #region Variables

        /// <summary>
        /// Static, so one lock object is shared by every Manager instance and every thread.
        /// </summary>
        private static object lockobj = new object();
        #endregion

        public Manager()
        {
            // Terms is read through dynamic, so the SaveSettings member is bound only at run time,
            // not checked at compile time.
            _saveSettings = ((dynamic)Globals.Language.Terms).SaveSettings;
        }

        #region App detail Methods

        /// <summary>
        /// Deletes queue rows for one account that have not been posted yet, picking the table from
        /// taskType. When checkPendingQueued is true, rows that are queued or auto-queued are
        /// removed. When it is false, rows that are neither queued nor auto-queued and not hidden
        /// are removed. Posted rows always stay, and outside the unfollow tables rows marked
        /// isError stay too. A TaskType with no branch, such as UserBoard, deletes nothing.
        /// </summary>
        public static void ClearAll(int boardID, int accountID, TaskType taskType, bool checkPendingQueued)
        {
            if (taskType == TaskType.BoardFollow)
            {
                if (checkPendingQueued)
                {
                    // The WHERE clause filters on account only, so follow-board rows of every
                    // board of this account are removed, not just those of boardID.
                    DBManager.ExecuteNonQuery("DELETE FROM followboards WHERE isError=0 AND accountid=@accountID AND Posted=0 AND (IsQueued = " + 1 + " OR autoqueue=1)", new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID } });
                }
                else
                {
                    // Hidden rows (ishide=1) survive in this branch but not in the queued branch
                    // above.
                    DBManager.ExecuteNonQuery("DELETE FROM followboards WHERE isError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + 0 + " AND autoqueue=0 AND ishide=0", new Dictionary<string, object>() { { "accountID", accountID } });
                }
            }
            else if (taskType == TaskType.UserFollow)
            {
                if (checkPendingQueued)
                {
                    DBManager.ExecuteNonQuery("DELETE FROM followusers WHERE isError=0 AND accountid=@accountID AND Posted=0 AND (IsQueued=" + 1 + " OR autoqueue=1)", new Dictionary<string, object>() { { "accountID", accountID } });
                }
                else
                {
                    DBManager.ExecuteNonQuery("DELETE FROM followusers WHERE isError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + 0 + " AND autoqueue=0 AND ishide=0", new Dictionary<string, object>() { { "accountID", accountID } });
                }
            }
            else if (taskType == TaskType.BoardUnFollow)
            {
                // The unfollow tables have no queue or error filter: every unposted, unhidden row
                // of the account goes, whatever checkPendingQueued says.
                DBManager.ExecuteNonQuery("DELETE FROM unfollowboards WHERE accountID=@accountID AND Posted=0 AND ishide=0;",
                new Dictionary<string, object>() { { "accountID", accountID }, { "taskType", taskType } });
            }
            else if (taskType == TaskType.UserUnFollow)
            {
                DBManager.ExecuteNonQuery("DELETE FROM unfollowusers WHERE accountid=@accountID AND Posted=0 AND ishide=0",
                    new Dictionary<string, object>() { { "accountID", accountID }, { "taskType", taskType } });
            }
            else if (taskType == TaskType.HardDriveImages)
            {
                if (checkPendingQueued)
                {
                    // Besides board and account, the type must equal taskType, so rows of other
                    // task types on the same board are left alone.
                    DBManager.ExecuteNonQuery("DELETE FROM harddriveImage WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND (IsQueued=" + 1 + " OR autoqueue=1)",
                                              new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } });
                }
                else
                {
                    DBManager.ExecuteNonQuery("DELETE FROM harddriveImage WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND autoqueue=0  AND IsQueued=" + 0 + " AND ishide=0",
                    new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } });
                }
            }
            else if (taskType == TaskType.Pin || taskType == TaskType.RePin || taskType == TaskType.Like)
            {
                // Pin, RePin and Like share the pins table and are told apart by its type column,
                // so clearing likes keeps the pins and repins of the same board.
                if (checkPendingQueued)
                {
                    DBManager.ExecuteNonQuery("DELETE FROM pins WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND (IsQueued=" + 1 + " OR autoqueue=1)",
                                        new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } });
                }
                else
                {
                    DBManager.ExecuteNonQuery("DELETE FROM pins WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND autoqueue=0  AND IsQueued=" + 0 + " AND ishide=0",
                                    new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } });
                }
            }
        }

        /// <summary>
        /// Returns active credentials keyed by AppID, oldest CreateDate first. An empty table gives
        /// an empty dictionary. Dictionary.Add throws on a repeated key, so two active rows with
        /// the same appid make this call throw.
        /// </summary>
        public static Dictionary<string, Pinterest.AppDetail> GetAllAPI()
        {
            string query = "SELECT * FROM appdetails WHERE IsActive = 1 ORDER BY CreateDate";
            Dictionary<string, Pinterest.AppDetail> appDetailsById = new Dictionary<string, Pinterest.AppDetail>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, connection).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Pinterest.AppDetail appDetail = GetAPI(reader);
                            appDetailsById.Add(appDetail.AppID, appDetail);
                        }
                    }
                }
            }

            return appDetailsById;
        }

        /// <summary>
        /// Maps one appdetails row, and a NULL column leaves the AppDetail default in place.
        /// CreateDate goes through ToString and Convert.ToDateTime, so the stored text must parse
        /// in the current culture.
        /// </summary>
        private static Pinterest.AppDetail GetAPI(SQLiteDataReader reader)
        {
            Pinterest.AppDetail appDetail = new Pinterest.AppDetail();
            if (reader["appid"] != DBNull.Value)
                appDetail.AppID = reader["appid"].ToString();

            if (reader["appsecreat"] != DBNull.Value)
                appDetail.AppSecreat = reader["appsecreat"].ToString();

            if (reader["CreateDate"] != DBNull.Value)
                appDetail.CreateDate = Convert.ToDateTime(reader["CreateDate"].ToString());

            if (reader["IsActive"] != DBNull.Value)
                appDetail.IsActive = Convert.ToBoolean(reader["IsActive"]);

            return appDetail;
        }

        /// <summary>
        /// Returns how many appdetails rows hold this appid, 0 when none do.
        /// </summary>
        public static int GetApiUseCount(string appid)
        {
            string query = "SELECT COUNT(appid) FROM appdetails WHERE appid = @appid";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>() { { "appid", appid } }));
        }

        public static void DeleteAPIANDPageAppID(string appid)
        {
            // The row is deleted first, and UpdateAppIDINPage then runs with the same appid.
            string query = "DELETE FROM appdetails WHERE appid=@appid";
            DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() { { "appid", appid } });
            UpdateAppIDINPage(appid);
        }

        public static void UpdateAppIDINPage(string appid)
        {
            // Writes an empty string, not NULL, into appid on every matching row.
            string query = "UPDATE appdetails set appid = '' WHERE appid =@appid";
            DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() { { "appid", appid } });
        }

        /// <summary>
        /// True only when one row matches both appid and secret; the same appid with another secret
        /// counts as absent.
        /// </summary>
        public static bool IsAppExists(string appid, string appsecreat)
        {
            string query = "SELECT COUNT(id) FROM appdetails WHERE appid=@appid AND appsecreat=@appsecreat;";
            int count = Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>(){
                {"appid",appid},
                {"appsecreat",appsecreat},
            }));

            return count > 0;
        }

        /// <summary>
        /// INSERT is chosen when no row holds this appid, otherwise UPDATE keyed by appid, so a
        /// changed secret replaces the stored one. Returns the affected row count, for example 1
        /// for a fresh insert.
        /// </summary>
        public static int SaveAppDetails(Pinterest.AppDetail appDetail, bool lockit)
        {
            string query;

            if (GetApiUseCount(appDetail.AppID) == 0)
            {
                query = "INSERT INTO appdetails(appid,appsecreat,CreateDate,IsActive) VALUES(@appid,@appsecreat,@CreateDate,@IsActive);";
            }
            else
            {
                query = @"Update appdetails SET appid=@appid,appsecreat=@appsecreat,CreateDate=@CreateDate,IsActive=@IsActive WHERE appid=@appid";
            }

            try
            {
                int val = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() 
                {
                    {"appid",appDetail.AppID},
                    {"appsecreat",appDetail.AppSecreat},
                    {"CreateDate",appDetail.CreateDate},
                    {"IsActive",appDetail.IsActive}
                });
                if (val > 0)
                {
                    return val;
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed and reported as 0, the same value as "no rows
                // changed", so callers cannot tell the two apart.
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Maps only appid and secret; unlike GetAPI it leaves CreateDate and IsActive at their
        /// defaults.
        /// </summary>
        private static Pinterest.AppDetail GetAppDetails(SQLiteDataReader reader)
        {
            Pinterest.AppDetail appDetail = new Pinterest.AppDetail();

            if (reader["appid"] != null && reader["appid"] != DBNull.Value)
                appDetail.AppID = reader["appid"].ToString();

            if (reader["appsecreat"] != null && reader["appsecreat"] != DBNull.Value)
                appDetail.AppSecreat = reader["appsecreat"].ToString();

            return appDetail;
        }

        /// <summary>
        /// Takes the first appdetails row in whatever order SQLite returns it, with no IsActive
        /// filter. An empty table yields a new AppDetail with default fields.
        /// </summary>
        public static Pinterest.AppDetail GetAppDetails()
        {
            string query = "SELECT * FROM appdetails LIMIT 1";
            Pinterest.AppDetail appDetail = new Pinterest.AppDetail();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, connection).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            appDetail = GetAppDetails(reader);
                        }
                    }
                }
            }
            return appDetail;
        }
        #endregion

        #region Keyword On Facebook & Twiter

        /// <summary>
        /// Loads the account row for userID through GetAccount. If several rows match, the last one
        /// read wins, and no match returns an empty UserInfo.
        /// </summary>
        public static Pinterest.UserInfo CheckKeywordAccessToken(string userID)
        {
            Pinterest.UserInfo userinfo = new Pinterest.UserInfo();
            string query = @"SELECT * FROM account WHERE userid=@userID";
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(query, connection);
                command.Parameters.AddWithValue("userID", userID);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            userinfo = GetAccount(reader);
                        }
                    }
                }
            }
            return userinfo;
        }

        public static void UpdatedModeFacebook(int boardID)
        {
            // Sets the board's fbpgacctok to NULL, matching on board id.
            string query = @"UPDATE board SET fbpgacctok=NULL WHERE id=@boardID";

            DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() { { "boardID", boardID } });
        }

        public static void UpdatedModeTwiter(int boardID, int accountID)
        {
            // Sets the board's twsceenname to NULL, matching on board id only.
            string query = @"UPDATE board SET twsceenname=NULL WHERE id=@boardID";

            DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() { { "boardID", boardID } });
        }
        #endregion

        #region Get Like Keywords

        /// <summary>
        /// Returns every keywords value stored for the board/account pair, one list entry per row,
        /// with each row's text added as-is and not split. No rows gives an empty list.
        /// </summary>
        public static List<string> GetLikeKeywords(int accountid, int BoardId)
        {
            string query = "SELECT keywords FROM likekeyword WHERE boardid=@BoardId and accountid=@accountid";

            List<string> list = new List<string>();

            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(query, connection);

                command.Parameters.AddWithValue("BoardId", BoardId);
                command.Parameters.AddWithValue("accountid", accountid);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            list.Add(reader["keywords"].ToString());
                        }
                    }
                }
            }

            return list;
        }

        #endregion

        #region Followed User

        /// <summary>
        /// True when any followedusers row has this userid, whatever its account or board.
        /// </summary>
        public static bool IsFollowedUserExisting(string userid)
        {
            string query = "SELECT COUNT(id) FROM followedusers WHERE userid=@userID";
            int count = Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>() { { "userID", userid } }));

            return count > 0;
        }

        /// <summary>
        /// Inserts only when the userid is new and lockit is false; otherwise it UPDATEs every row
        /// with that userid. Each save stamps lastUpdated, nextUpdatedOn and followeddate with the
        /// current time, so an update also resets followeddate, which GetFollowedUserDate reads.
        /// With lockit true and a new userid, the UPDATE matches nothing and 0 is returned.
        /// </summary>
        public static int SaveFollowedUserDetails(Pinterest.UserInfo user, bool lockit)
        {
            string query;

            if (!IsFollowedUserExisting(user.UserID) && !lockit)
            {
                query = "INSERT INTO followedusers(firstname,lastname,fullname,username,userid,gender,lastUpdated,nextUpdatedOn,isfollowed,followeddate,accountid,boardid) VALUES(@firstname,@lastname,@fullname,@username,@userid,@gender,@lastUpdated,@nextUpdatedOn,@isfollowed,@followeddate,@accountid,@boardid); ";
            }
            else
            {
                query = "Update followedusers SET firstname=@firstname,lastname=@lastname,fullname=@fullname,username=@username,userid=@userid,gender=@gender,lastUpdated=@lastUpdated,nextUpdatedOn=@nextUpdatedOn,isfollowed=@isfollowed,followeddate=@followeddate,accountid=@accountid,boardid=@boardid WHERE userid=@userid";
            }

            try
            {
                int val = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() 
                {
                    {"firstname",user.FirstName},               
                    { "lastname", user.LastName },
                    { "fullname", user.FullName },
                    {"username",user.UserName},
                    {"userid",user.UserID},
                    {"accountid",user.AccountID},
                    {"gender",user.Gender},
                    {"boardid",user.BoardID},
                    {"lastUpdated",DateTime.Now},
                    {"nextUpdatedOn",DateTime.Now},
                     {"followeddate",DateTime.Now},
                    {"isfollowed",user.isFollowed},
                });
                // Returns the affected row count; an UPDATE over several rows with the same userid
                // returns more than 1.
                if (val > 0)
                {
                    return val;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }
        #endregion

        #region Set Time GAP in Unfollow user
        public static DateTime GetFollowedUserDate(int userid, int boardid)
        {
            // Joins followedusers to autopost on account. ExecuteScalar yields the first column of
            // the first row, which is f.followeddate.
            string selectQuery = "SELECT f.followeddate , u.certaintime FROM FollowedUsers f join autopost u on f.accountID=u.accountID where f.boardid=@boardid AND f.userid=@userid";
            object followedDate = DBManager.ExecuteScalar(selectQuery, new Dictionary<string, object>()
            {

                {"userid",userid},
                {"boardid",boardid},

            });
            // No matching row or a NULL followeddate falls back to the current time.
            if (followedDate != null && followedDate != DBNull.Value)
            {
                return Convert.ToDateTime(followedDate);
            }
            else
            {
                return DateTime.Now;
            }



        }
        #endregion

        #region  Unfollow users
        /// <summary>
        /// Returns every followedusers row for this account and user, each mapped by
        /// GetFollowedUsers; the list is empty when none match.
        /// </summary>
        public static List<Pinterest.UserInfo> GetFollowedUserinfo(int accountID, int userid)
        {
            string query = "SELECT * FROM FollowedUsers WHERE accountID=@accountID AND userid=@userid ";

            List<Pinterest.UserInfo> list = new List<Pinterest.UserInfo>();

            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(query, connection);
                command.Parameters.AddWithValue("accountID", accountID);
                command.Parameters.AddWithValue("userid", userid);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Pinterest.UserInfo followedUser = GetFollowedUsers(reader);
                            list.Add(followedUser);
                            followedUser = null;
                        }
                    }
                    reader.Close();
                }
            }

            return list;
        }

        #endregion

        #region Setting For Unfollow Users
        /// <summary>
        /// Keeps one Unfollowsettings row per board/account pair, choosing INSERT or UPDATE through
        /// IsUnfollowSettingExisting. Both timestamps are set to now on every save, and certaintime is
        /// stored as given. Returns rows affected, or 0 when nothing changed or an exception was
        /// swallowed.
        /// </summary>
        public static int SaveUnfollowUserSettings(int boardID, int accountID, bool automatically, string boarddescription, int certaintime)
        {
            string query;

            if (!IsUnfollowSettingExisting(boardID, accountID))
            {
                query = "INSERT INTO Unfollowsettings(boardid,accountid,lastUpdated,nextUpdatedOn,automatically,boarddescription,certaintime) VALUES(@boardID,@accountID,@lastUpdated,@nextUpdatedOn,@automatically,@boarddescription,@certaintime);";
            }
            else
            {
                query = "UPDATE Unfollowsettings SET boardid=@boardID,accountid=@accountID,lastUpdated=@lastUpdated,nextUpdatedOn=@nextUpdatedOn,automatically=@automatically,boarddescription=@boarddescription,certaintime=@certaintime WHERE boardid=@boardID AND accountid=@accountID";

            }

            try
            {
                int val = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() 
               {
                    {"accountID", accountID},
                    {"boardID",boardID},
                    {"nextUpdatedOn",DateTime.Now},
                    {"lastUpdated",DateTime.Now},
                    {"automatically",automatically},
                    {"boarddescription",boarddescription},
                    {"certaintime",certaintime},
                });
                if (val > 0)
                {
                    return val;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }


        /// <summary>
        /// A NULL certaintime leaves the returned UserInfo at its defaults.
        /// </summary>
        private static Pinterest.UserInfo GetCertainTime(SQLiteDataReader reader)
        {
            Pinterest.UserInfo userinfo = new Pinterest.UserInfo();

            if (reader["certaintime"] != null && reader["certaintime"] != DBNull.Value)
                userinfo.BoardID = Convert.ToInt32(reader["certaintime"]);

            return userinfo;

        }

        /// <summary>
        /// True when a settings row already exists for this exact board and account.
        /// </summary>
        private static bool IsUnfollowSettingExisting(int boardID, int accountID)
        {
            string query = "SELECT COUNT(id) FROM Unfollowsettings WHERE boardid=@boardID AND accountid=@accountID ";
            int count = Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>() { { "@boardID", boardID }, { "@accountID", accountID } }));

            return count > 0;
        }
        #endregion

        #region Upgrade


        public static double GetDatabaseVersion()
        {
            double version = 0;
            string getVersionQ = "SELECT * FROM VERSION";
            try
            {
                version = Convert.ToDouble(DBManager.ExecuteScalar(getVersionQ));
            }
            catch (SQLiteException ex)
            {
                if (ex.ErrorCode == -2147217865)
                {
                    version = 1;
                }
            }
            return version;
        }

        /// <summary>
        /// Each check is a separate if, not else-if, so once a step sets DBver the next if matches
        /// too. A version-3 database, for example, runs Upg3To4 through Upg8To9 in order. Every
        /// step ends by writing its number to the version table. A version of 9 or more, or a
        /// non-integer one, matches no branch.
        /// </summary>
        public static void UpgradeDB()
        {
            double DBver = GetDatabaseVersion();

            if (DBver == 0)
            {
                DBUpgrader.Upg0To1();
                DBver = 1;
            } if (DBver == 1)
            {
                DBUpgrader.Upg1To2();
                DBver = 2;
            } if (DBver == 2)
            {
                DBUpgrader.Upg2To3();
                DBver = 3;
            } if (DBver == 3)
            {
                Manager.DBUpgrader.Upg3To4();
                DBver = 4;
            } if (DBver == 4)
            {
                Manager.DBUpgrader.Upg4To5();
                DBver = 5;
            } if (DBver == 5)
            {
                Manager.DBUpgrader.Upg5To6();
                DBver = 6;
            }
            if (DBver == 6)
            {
                Manager.DBUpgrader.Upg6To7();
                DBver = 7;
            } if (DBver == 7)
            {
                Manager.DBUpgrader.Upg7To8();
                DBver = 8;
            }
            if (DBver == 8)
            {
                Manager.DBUpgrader.Upg8To9();
                DBver = 9;
            }
        }

        /// <summary>
        /// Holds one method per schema step. Each must run only from its own version, because
        /// SQLite's ALTER TABLE ADD COLUMN and CREATE TABLE fail when the column or table already
        /// exists.
        /// </summary>
        public static class DBUpgrader
        {
            /// <summary>
            /// Upgrade 0 to 1
            /// Adding isauthorized column to account table
            /// </summary>
            public static void Upg0To1()
            {
                DBManager.ExecuteNonQuery("ALTER TABLE account ADD COLUMN isauthorized Boolean", null);
                // Existing accounts are backfilled as authorized so the new column holds no NULLs.
                DBManager.ExecuteNonQuery("UPDATE account SET isauthorized =1", null);
                // The row inserted here is the one that every later step UPDATEs.
                DBManager.ExecuteNonQuery("INSERT INTO version VALUES (1)", null);
            }

            /// <summary>
            /// Upgrade 1 to 2
            /// Adding isdeleted column to board table
            /// </summary>
            public static void Upg1To2()
            {
                DBManager.ExecuteNonQuery("ALTER TABLE board ADD COLUMN isDeleted Boolean", null);
                // Existing boards start as not deleted.
                DBManager.ExecuteNonQuery("UPDATE board SET isDeleted =0", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version=2", null);
            }

            /// <summary>
            /// Upgrade 2to3
            /// Adding isautopost column to followboards table
            /// </summary>
            public static void Upg2To3()
            {
                DBManager.ExecuteNonQuery("ALTER TABLE followboards ADD COLUMN isAutoPosted Boolean", null);
                // Existing follow-board rows start as not auto-posted.
                DBManager.ExecuteNonQuery("UPDATE followboards SET isAutoPosted = 0", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 3", null);
            }

            /// <summary>
            /// Upgrade 3to4
            /// Adding isuatopost column to account table
            /// </summary>
            public static void Upg3To4()
            {
                DBManager.ExecuteNonQuery("ALTER TABLE account ADD COLUMN isautopost Boolean", null);
                // Every existing account gets isautopost = 1.
                DBManager.ExecuteNonQuery("UPDATE account SET isautopost = 1", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 4", null);
            }

            /// <summary>
            /// Upgrade 4 to 5
            /// Update Board next search date to current date to avoid possible crash
            /// </summary>
            public static void Upg4To5()
            {
                // DateTime.Now.ToString() gives culture-formatted text, the same form that
                // GetBoard parses back for the search queries.
                string date = DateTime.Now.ToString();
                DBManager.ExecuteNonQuery("UPDATE board SET nextSearchOn = @date", new Dictionary<string, object>() { { "date", date } });
                DBManager.ExecuteNonQuery("UPDATE version SET version = 5", null);
            }

            /// <summary>
            /// Upgrade 5 to 6
            /// Add Title for HDD Post
            /// </summary>
            public static void Upg5To6()
            {
                // Adds title to hard-drive image rows; existing rows get NULL.
                DBManager.ExecuteNonQuery("ALTER TABLE harddriveImage ADD COLUMN title TEXT", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 6", null);
            }

            /// <summary>
            /// Upgrade 6to7
            /// Adding Followedusers table
            /// </summary>
            public static void Upg6To7()
            {
                // Creates the table that SaveFollowedUserDetails and GetFollowedUserinfo write and
                // read; its columns match the names in that INSERT.
                DBManager.ExecuteNonQuery("CREATE TABLE followedusers('id' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,'firstname' 'TEXT', 'lastname' 'TEXT', 'fullname' 'TEXT', 'username' 'TEXT', 'userid' 'TEXT','gender' 'TEXT', 'lastUpdated' 'TEXT', 'nextUpdatedOn' 'TEXT', 'isfollowed' 'INTEGER','followeddate' 'TEXT', 'accountid' 'INTEGER', 'boardid' 'INTEGER')", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 7", null);
            }

            /// <summary>
            /// Upgrade 7to8
            /// Adding title column to autopost table
            /// </summary>
            public static void Upg7To8()
            {
                // Adds title to autopost, the table GetFollowedUserDate joins on account.
                DBManager.ExecuteNonQuery("ALTER TABLE autopost ADD title TEXT;", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 8", null);
            }

            /// <summary>
            /// Upgrade 8to9
            /// Adding FreeUses Table
            /// </summary>
            public static void Upg8To9()
            {
                // Creates freeuses with an autoincrement key, a date, a feature name and a use
                // count.
                DBManager.ExecuteNonQuery("CREATE TABLE freeuses (id INTEGER PRIMARY KEY AUTOINCREMENT, dateUsed DATE, feature TEXT, useCount INTEGER)", null);
                DBManager.ExecuteNonQuery("UPDATE version SET version = 9", null);
            }
        }


        #endregion

        #region Proxy

        /// <summary>
        /// Keeps one proxy row per account, with the account id passed as a string. Chooses INSERT
        /// or UPDATE through IsProxyExists. Returns rows affected, or 0 when nothing changed or an
        /// exception was swallowed.
        /// </summary>
        public static int SaveProxyDetails(string accid, ProxyDetails proxydetails, bool lockit)
        {
            string query;

            if (!IsProxyExists(accid))
            {
                query = "INSERT INTO proxy(accountid,ip,useproxy) VALUES(@accountid,@ip,@useproxy);";
            }
            else
            {
                query = @"Update proxy SET accountid=@accountid,ip=@ip,useproxy=@useProxy WHERE accountid=@accountid";
            }

            try
            {
                int val = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>() 
                {
                    {"accountid",accid},
                    {"ip",proxydetails.IP},
                    {"useProxy",proxydetails.UseProxy},
                    {"useproxy",proxydetails.UseProxy},
                });
                if (val > 0)
                {
                    return val;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        public static ProxyDetails GetSelectedProxyDetail(int accid)
        {
            // The account id is written straight into the SQL text as a quoted literal.
            string query = "SELECT * FROM proxy WHERE accountid='" + accid.ToString() + "';";
            // An account with no proxy row gets this default ProxyDetails; if several rows match,
            // the last one read wins.
            ProxyDetails proxydetail = new ProxyDetails();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, connection).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            proxydetail = GetProxy(reader);
                        }
                    }
                }
            }
            return proxydetail;
        }

        /// <summary>
        /// A NULL ip or useproxy keeps the default. useproxy goes through Convert.ToBoolean, so a
        /// stored 0 becomes false and any nonzero number becomes true.
        /// </summary>
        private static ProxyDetails GetProxy(SQLiteDataReader reader)
        {
            ProxyDetails proxyDetail = new ProxyDetails();

            if (reader["ip"] != null && reader["ip"] != DBNull.Value)
                proxyDetail.IP = reader["ip"].ToString();

            if (reader["useproxy"] != null && reader["useproxy"] != DBNull.Value)
                proxyDetail.UseProxy = Convert.ToBoolean(reader["useproxy"]);

            return proxyDetail;
        }

        /// <summary>
        /// True when any proxy row has this accountid; SaveProxyDetails uses it to choose INSERT or
        /// UPDATE.
        /// </summary>
        public static bool IsProxyExists(string accid)
        {
            string query = "SELECT COUNT(accountid) FROM proxy WHERE accountid=@accountid;";
            int count = Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>()
            {
                {"accountid",accid},
            }));

            return count > 0;
        }

        #endregion

        #region Pinterest Search

        /// <summary>
        /// Picks the first selected board whose nextSearchOn is earlier than now. The column holds
        /// culture-formatted text, the format Upg4To5 writes, so it is compared as the DateTime
        /// that GetBoard parses, not as text. With no due board, a new Board with default fields
        /// is returned, never null.
        /// </summary>
        public static Pinterest.Board GetBoardToSearchPinterest()
        {
            string query = "SELECT * FROM board WHERE nextSearchOn IS NOT NULL AND selectedboard = 1";
            Pinterest.Board board = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = DBManager.GetReader(query, connection, new Dictionary<string, object>()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Pinterest.Board dueBoard = GetBoard(reader);
                            if (dueBoard.NextSearchOn < DateTime.Now)
                            {
                                board = dueBoard;
                                break;
                            }
                        }
                    }
                }
            }
            return board;
        }

        /// <summary>
        /// Uses the same filter and returns every due board mapped by GetBoard, or an empty list.
        /// </summary>
        public static List<Pinterest.Board> GetBoardsToSearchPinterest()
        {
            string query = "SELECT * FROM board WHERE nextSearchOn IS NOT NULL AND selectedboard = 1";
            List<Pinterest.Board> lstBoards = new List<Pinterest.Board>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = DBManager.GetReader(query, connection, new Dictionary<string, object>()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Pinterest.Board newBoard = GetBoard(reader);
                            if (newBoard.NextSearchOn < DateTime.Now)
                                lstBoards.Add(newBoard);
                        }
                    }
                }
            }
            return lstBoards;
        }
        #endregion

        #region Variables

        /// <summary>
        /// The numbers are fixed explicitly, so reordering members does not change the value of any
        /// task type. UserBoard has no branch in ClearAll.
        /// </summary>
        public enum TaskType
        {
            Pin = 1,
            RePin = 2,
            Like = 3,
            BoardFollow = 4,
            BoardUnFollow = 5,
            UserFollow = 6,
            UserUnFollow = 7,
            HardDriveImages = 8,
            UserBoard = 9,
        }

        #endregion
    }
}
