/*
 * Stores and reads account and board rows in the local SQLite database, using DBManager's query
 * helpers and plain SQLiteCommand readers. Accounts are upserted by their userid: a count query
 * chooses between INSERT and UPDATE. Boards follow the same pattern, keyed by boardid plus
 * accountid. Each read opens its own connection, runs one query and maps every row onto a UserInfo
 * or Board; columns that are NULL are skipped, so those properties keep their defaults. Single-row
 * lookups return a new, empty object when nothing matches, never null, and deleting an account
 * clears its rows from every account-owned table in one batch.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using System.Linq;

namespace PinFlux
{
    public partial class Manager
    {

        object _saveSettings = new object();

        /// <summary>
        /// Counts account rows with the given userid. Any exception, from the database or from
        /// converting the scalar, is swallowed and reported as false, which sends SaveUser down the
        /// INSERT path.
        /// </summary>
        private static bool IsAccountExisting(string userID)
        {
            //Would be better to use a global constant SQL queries, but whatever
            string query = "SELECT COUNT(userid) FROM account WHERE userid=@userId";

            try
            {
                // Any count above zero means the account exists, so two rows with the same userid
                // also count as existing.
                return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"userId",userID}
                })) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Upserts one account and returns the number of rows written, or 0 when nothing was
        /// written or the write threw. Callers cannot tell a failure from a no-op, because both
        /// give 0.
        /// </summary>
        public static int SaveUser(Pinterest.UserInfo user)
        {
            string query;
            // The existence check is its own query that runs before the write, so the statement
            // chosen reflects the table as it was at that moment.
            if (!IsAccountExisting(user.UserID))
            {
                query = "INSERT INTO account (firstname,lastname,uname,userid,accounturl,bparam,csrftoken,session,password,username,profileimage,isauthorized,isautopost) VALUES(@firstname,@lastname,@uname,@userid,@accounturl,@bparam,@csrftoken,@session,@password,@username,@profileimage,@isauthorized,@isautopost);";
            }
            else
            {
                // Rows are matched by userid, and userid is rewritten with its own value. Every
                // row sharing that userid gets the same new values.
                query = "UPDATE account SET firstname=@firstname,lastname=@lastname,uname=@uname,userid=@userid,accounturl=@accounturl,bparam=@bparam,csrftoken=@csrftoken,session=@session,password=@password,username=@username,profileimage=@profileimage,isauthorized=@isauthorized,isautopost=@isautopost WHERE userid=@userid;";
            }
            try
            {
                // _Bparam, SessionId and CsrfToken are turned to text with ToString(), so a null
                // in any of them throws before the query runs. The catch below turns that into a 0
                // result. Password, UserName and ProfileImage go through Convert.ToString instead,
                // and the other fields are passed as they are.
                int result = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                {
                        { "uname",user.UName},
                        { "firstname",user.FirstName },
                        { "lastname",user.LastName },
                        {"userid",user.UserID },
                        {"accounturl",user.AccountUrl },
                        {"bparam",user._Bparam.ToString() },
                        { "session",user.SessionId.ToString()},
                        {"csrftoken",user.CsrfToken.ToString() },
                        {"password",Convert.ToString(user.Password) },
                        {"username",Convert.ToString(user.UserName) },
                        {"profileimage",Convert.ToString(user.ProfileImage) },
                        { "isauthorized",user.isauthorized },
                        { "isautopost",user.IsAutoPost }
                    });
                // result is the affected-row count, so a successful insert or an update of one
                // matching row returns 1.
                if (result > 0)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                // Every exception from the write ends up here, so a failed save looks the same as
                // a save that changed no rows.
                return 0;
            }
            return 0;
        }
        private const int POST_COUNT_DEFAULT = 10;
        public const int PAGE_SIZE = 30;

        /// <summary>
        /// Maps a row from the account/board join in GetAccountDetail(int, int). It reads only the
        /// columns that query selects: account.id goes into AccountID, and the board's primary key,
        /// aliased as boardid, goes into BoardID. Reading a column the join does not return, such
        /// as lastname, accounturl or userid, would fail on this reader, so those stay unset here.
        /// </summary>
        private static Pinterest.UserInfo GetAccountDetail(SQLiteDataReader reader)
        {
            Pinterest.UserInfo user = new Pinterest.UserInfo();
            // DBNull.Value marks a SQL NULL. Skipping it leaves the property at whatever value a
            // new UserInfo holds.
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                user.FirstName = reader["firstname"].ToString();
            }
            if (reader["uname"] != null && reader["uname"] != DBNull.Value)
            {
                user.UName = reader["uname"].ToString();
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                user.AccountID = Convert.ToInt32(reader["id"]);
            }
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                user.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["csrftoken"] != null && reader["csrftoken"] != DBNull.Value)
            {
                user.CsrfToken = reader["csrftoken"].ToString();
            }
            if (reader["bparam"] != null && reader["bparam"] != DBNull.Value)
            {
                user._Bparam = reader["bparam"].ToString();
            }
            if (reader["session"] != null && reader["session"] != DBNull.Value)
            {
                user.SessionId = reader["session"].ToString();
            }
            if (reader["password"] != null && reader["password"] != DBNull.Value)
            {
                user.Password = reader["password"].ToString();
            }
            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                user.UserName = reader["username"].ToString();
            }
            if (reader["profileimage"] != null && reader["profileimage"] != DBNull.Value)
            {
                user.ProfileImage = reader["profileimage"].ToString();
            }
            if (reader["isauthorized"] != null && reader["isauthorized"] != DBNull.Value)
            {
                // The flag is converted through its text form, so it must read as True or False.
                // If it came back as text like 1 or 0, Convert.ToBoolean would throw, and nothing
                // in this method catches that.
                user.isauthorized = Convert.ToBoolean((reader["isauthorized"]).ToString());
            }
            if (reader["isautopost"] != null && reader["isautopost"] != DBNull.Value)
            {
                user.IsAutoPost = Convert.ToBoolean((reader["isautopost"]).ToString());
            }
            return user;
        }
        /// <summary>
        /// Gets a count on accounts in sqlite db
        /// </summary>
        /// <returns>count of accounts</returns>
        public static int GetAccountCount()
        {
            // COUNT(ID) counts only rows whose ID is not NULL, which gives the number of stored
            // accounts.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM account"));
        }
        /// <summary>
        /// Gets an account id by its user id
        /// </summary>
        /// <param name="userid">pinterest user id</param>
        /// <returns></returns>
        public static int GetAccountIdByUserId(string userid)
        {
            // Stays 0 when no row matches, so 0 means "no such account" to callers.
            int accountid = 0;
            string query = "SELECT id FROM account WHERE userid=@userid";
            // Inner usings dispose the reader before the connection it reads from.
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = DBManager.GetReader(query, connection, new Dictionary<string, Object>
                        {
                            {"userid",userid}
                        }))
                {
                    // If several rows share the userid, each Read overwrites accountid, so the
                    // last row returned wins.
                    while (reader.Read())
                    {
                        accountid = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                }
            }
            return accountid;
        }

        /// <summary>
        /// Gets the value of the newest account in database
        /// </summary>
        /// <returns>newest account's id</returns>
        public static int GetNewestAccountID()
        {
            // MAX over an empty table yields NULL, which arrives as DBNull and maps to 0. With ids
            // 3, 7 and 12 the result is 12.
            object result = DBManager.ExecuteScalar("SELECT MAX(ID) FROM account");
            if (result != DBNull.Value)
                return Convert.ToInt32(result);
            return 0;
        }


        /// <summary>
        /// Get all user information from sqlite database 
        /// </summary>
        /// <returns>output -> "Users"</returns>
        public static List<Pinterest.UserInfo> GetAccounts()
        {
            string query = "SELECT * FROM account";
            List<Pinterest.UserInfo> userList = new List<Pinterest.UserInfo>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // An empty table skips the loop and returns an empty list, not null.
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // Each row is mapped by GetAccountwithAuthorized, which copies
                                // every account column, including lastname, accounturl and userid.
                                Pinterest.UserInfo userInfo = GetAccountwithAuthorized(reader);
                                userList.Add(userInfo);
                            }
                        }
                    }
                }
            }
            return userList;
        }
        /// <summary>
        /// Maps a full SELECT * account row, putting the primary key into ID (GetAccountDetail uses
        /// AccountID instead). GetAccount and GetAccountforUnauthorized(reader) copy exactly the
        /// same columns, so a new or renamed column has to be handled in all three.
        /// </summary>
        private static Pinterest.UserInfo GetAccountwithAuthorized(SQLiteDataReader reader)
        {
            Pinterest.UserInfo user = new Pinterest.UserInfo();
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                user.FirstName = reader["firstname"].ToString();
            }
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                user.LastName = reader["lastname"].ToString();
            }
            if (reader["uname"] != null && reader["uname"] != DBNull.Value)
            {
                user.UName = reader["uname"].ToString();
            }
            if (reader["accounturl"] != null && reader["accounturl"] != DBNull.Value)
            {
                user.AccountUrl = reader["accounturl"].ToString();
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                user.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["csrftoken"] != null && reader["csrftoken"] != DBNull.Value)
            {
                user.CsrfToken = reader["csrftoken"].ToString();
            }
            if (reader["session"] != null && reader["session"] != DBNull.Value)
            {
                user.SessionId = reader["session"].ToString();
            }
            if (reader["bparam"] != null && reader["bparam"] != DBNull.Value)
            {
                user._Bparam = reader["bparam"].ToString();
            }
            if (reader["password"] != null && reader["password"] != DBNull.Value)
            {
                user.Password = reader["password"].ToString();
            }
            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                user.UserName = reader["username"].ToString();
            }
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
            {
                user.UserID = reader["userid"].ToString();
            }
            if (reader["profileimage"] != null && reader["profileimage"] != DBNull.Value)
            {
                user.ProfileImage = reader["profileimage"].ToString();
            }
            if (reader["isauthorized"] != null && reader["isauthorized"] != DBNull.Value)
            {
                user.isauthorized = Convert.ToBoolean((reader["isauthorized"]).ToString());
            }
            if (reader["isautopost"] != null && reader["isautopost"] != DBNull.Value)
            {
                user.IsAutoPost = Convert.ToBoolean((reader["isautopost"]).ToString());
            }
            return user;
        }
        /// <summary>
        /// Maps a full account row in the same way as GetAccountwithAuthorized. GetAccounts(int)
        /// and GetFirstAccount use it.
        /// </summary>
        private static Pinterest.UserInfo GetAccount(SQLiteDataReader reader)
        {
            Pinterest.UserInfo user = new Pinterest.UserInfo();
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                user.FirstName = reader["firstname"].ToString();
            }
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                user.LastName = reader["lastname"].ToString();
            }
            if (reader["uname"] != null && reader["uname"] != DBNull.Value)
            {
                user.UName = reader["uname"].ToString();
            }
            if (reader["accounturl"] != null && reader["accounturl"] != DBNull.Value)
            {
                user.AccountUrl = reader["accounturl"].ToString();
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                user.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["csrftoken"] != null && reader["csrftoken"] != DBNull.Value)
            {
                user.CsrfToken = reader["csrftoken"].ToString();
            }
            if (reader["session"] != null && reader["session"] != DBNull.Value)
            {
                user.SessionId = reader["session"].ToString();
            }
            if (reader["bparam"] != null && reader["bparam"] != DBNull.Value)
            {
                user._Bparam = reader["bparam"].ToString();
            }
            if (reader["password"] != null && reader["password"] != DBNull.Value)
            {
                user.Password = reader["password"].ToString();
            }
            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                user.UserName = reader["username"].ToString();
            }
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
            {
                user.UserID = reader["userid"].ToString();
            }
            if (reader["profileimage"] != null && reader["profileimage"] != DBNull.Value)
            {
                user.ProfileImage = reader["profileimage"].ToString();
            }
            if (reader["isauthorized"] != null && reader["isauthorized"] != DBNull.Value)
            {
                user.isauthorized = Convert.ToBoolean((reader["isauthorized"]).ToString());
            }
            if (reader["isautopost"] != null && reader["isautopost"] != DBNull.Value)
            {
                user.IsAutoPost = Convert.ToBoolean((reader["isautopost"]).ToString());
            }
            return user;
        }
        /// <summary>
        /// Looks up one account by primary key. If no row matches, the new UserInfo made below
        /// comes back with nothing set, so callers should check a populated field such as UserID
        /// rather than compare with null.
        /// </summary>
        public static Pinterest.UserInfo GetAccounts(int id)
        {
            string query = "SELECT * FROM account where id=@id";
            Pinterest.UserInfo userInfo = new Pinterest.UserInfo();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    // Binds the @id placeholder by name, so the value is never spliced into the
                    // SQL text.
                    cmd.Parameters.AddWithValue("id", id);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // id is the primary key, so this loop runs at most once.
                            while (reader.Read())
                            {
                                userInfo = GetAccount(reader);
                            }
                        }
                    }
                }
            }
            return userInfo;
        }
        /// <summary>
        /// Runs the same primary-key query as GetAccounts(int) and returns an empty UserInfo when
        /// nothing matches. The only difference is the mapping overload it calls.
        /// </summary>
        public static Pinterest.UserInfo GetAccountforUnauthorized(int id)
        {
            string query = "SELECT * FROM account where id=@id";
            Pinterest.UserInfo userInfo = new Pinterest.UserInfo();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("id", id);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // This calls the SQLiteDataReader overload below, not this method
                                // again, because C# picks the overload by argument type.
                                userInfo = GetAccountforUnauthorized(reader);
                            }
                        }
                    }
                }
            }
            return userInfo;
        }
        /// <summary>
        /// Maps a full account row with the same columns and rules as GetAccount, into ID rather
        /// than AccountID.
        /// </summary>
        private static Pinterest.UserInfo GetAccountforUnauthorized(SQLiteDataReader reader)
        {
            Pinterest.UserInfo user = new Pinterest.UserInfo();
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                user.FirstName = reader["firstname"].ToString();
            }
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                user.LastName = reader["lastname"].ToString();
            }
            if (reader["uname"] != null && reader["uname"] != DBNull.Value)
            {
                user.UName = reader["uname"].ToString();
            }
            if (reader["accounturl"] != null && reader["accounturl"] != DBNull.Value)
            {
                user.AccountUrl = reader["accounturl"].ToString();
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                user.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["csrftoken"] != null && reader["csrftoken"] != DBNull.Value)
            {
                user.CsrfToken = reader["csrftoken"].ToString();
            }
            if (reader["session"] != null && reader["session"] != DBNull.Value)
            {
                user.SessionId = reader["session"].ToString();
            }
            if (reader["bparam"] != null && reader["bparam"] != DBNull.Value)
            {
                user._Bparam = reader["bparam"].ToString();
            }
            if (reader["password"] != null && reader["password"] != DBNull.Value)
            {
                user.Password = reader["password"].ToString();
            }
            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                user.UserName = reader["username"].ToString();
            }
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
            {
                user.UserID = reader["userid"].ToString();
            }
            if (reader["profileimage"] != null && reader["profileimage"] != DBNull.Value)
            {
                user.ProfileImage = reader["profileimage"].ToString();
            }
            if (reader["isauthorized"] != null && reader["isauthorized"] != DBNull.Value)
            {
                user.isauthorized = Convert.ToBoolean((reader["isauthorized"]).ToString());
            }
            if (reader["isautopost"] != null && reader["isautopost"] != DBNull.Value)
            {
                user.IsAutoPost = Convert.ToBoolean((reader["isautopost"]).ToString());
            }
            return user;
        }

        /// <summary>
        /// Gets an account and account board details from its account and board id
        /// </summary>
        /// <param name="accountID">primary key of the account in sqlite</param>
        /// <param name="boardID">primary key of the board in sqlite</param>
        /// <returns></returns>
        public static Pinterest.UserInfo GetAccountDetail(int accountID, int boardID)
        {
            // The inner join returns a row only when the board exists and its accountid equals the
            // account asked for. A mismatched pair, such as a board owned by another account,
            // gives back an empty UserInfo. boardid here is board.id, the local primary key, not
            // the board table's own boardid column.
            string query = @"SELECT account.firstname,account.uname,account.csrftoken,account.password,account.username,account.bparam,account.session,account.id,account.profileimage,account.isauthorized,account.isautopost,board.id AS boardid FROM account INNER JOIN board ON account.id=board.accountid WHERE board.id=@boardID AND account.id=@accountID;";
            Pinterest.UserInfo userInfo = new Pinterest.UserInfo();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    // Parameters are matched by name, so the order of these two calls does not
                    // matter.
                    cmd.Parameters.AddWithValue("boardID", boardID);
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // The reader must go to the GetAccountDetail(SQLiteDataReader)
                                // overload, because it expects only the columns this join selects.
                                userInfo = GetAccountDetail(reader);
                            }
                        }
                    }
                }
            }
            return userInfo;
        }
        public static Pinterest.UserInfo GetFirstAccount()
        {
            // LIMIT 1 has no ORDER BY, so SQLite decides which account counts as first. An empty
            // table gives an empty UserInfo.
            string query = $"SELECT * FROM account LIMIT 1";
            Pinterest.UserInfo userInfo = new Pinterest.UserInfo();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                userInfo = GetAccount(reader);
                            }
                        }
                    }
                }
            }
            return userInfo;
        }
        public static void DeleteAccount(int accountID)
        {
            // All statements share the single @accountID parameter and clear the account row plus
            // every table keyed by accountid. A new per-account table must be added to this batch,
            // or its rows will outlive the account. The method returns nothing, so callers get no
            // row count back.
            DBManager.ExecuteNonQuery("DELETE FROM account WHERE id=@accountID;DELETE FROM autopost WHERE accountid=@accountID;DELETE FROM board WHERE accountid=@accountID;DELETE FROM followboards WHERE accountid=@accountID;DELETE FROM followers WHERE accountid = @accountID; DELETE FROM followkeyword WHERE accountid = @accountID; DELETE FROM followusers WHERE accountid=@accountID;DELETE FROM harddriveImage WHERE accountid=@accountID;DELETE FROM keyword WHERE accountid=@accountID;DELETE FROM pins WHERE accountid=@accountID;DELETE FROM proxy WHERE accountid=@accountID;DELETE FROM repinurl WHERE accountid=@accountID;DELETE FROM unfollowboards WHERE accountid=@accountID;DELETE FROM unfollowusers WHERE accountid=@accountID;", new Dictionary<string, object>
            {
                { "accountID", accountID }
            });

        }
        /// <summary>
        /// Checks whether a board is stored for an account
        /// </summary>
        /// <param name="boardID">pinterest board id</param>
        /// <param name="accountid">primary key of the account in sqlite</param>
        /// <returns>Returns true/false</returns>
        public static bool IsBoardExisting(string boardID, int accountid)
        {
            //Would be better to use a global constant SQL queries, but whatever
            string query = "SELECT COUNT(boardid) FROM board WHERE boardid=@boardID AND accountid=@accountid";

            // Matches the board's own boardid within one account. SaveBoard uses this to choose
            // between insert and update, and any exception is reported as false.
            try
            {
                return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"boardID",boardID },{ "accountid",accountid}
                })) > 0;
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Matches a board by name within one account, counting only rows with isDeleted=0.
        /// SaveBoard lowercases names before storing them, so lowercasing the argument makes the
        /// match ignore case: "Recipes" finds a row saved as "recipes". There is no catch here, so
        /// database errors reach the caller.
        /// </summary>
        public static bool IsBoardExists(string boardName,int accountid)
        {
            //Would be better to use a global constant SQL queries, but whatever
            string query = "SELECT COUNT(id) FROM board WHERE boardname=@boardName AND accountid = @accountid AND isDeleted=0;";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"boardName",boardName.ToLower() }, { "accountid", accountid }
                })) > 0;

        }
        /// <summary>
        /// Matches by lowercased name across all accounts and includes rows marked isDeleted.
        /// Errors are not caught.
        /// </summary>
        public static bool IsBoardExist(string boardName)
        {
            //Would be better to use a global constant SQL queries, but whatever
            string query = "SELECT COUNT(id) FROM board WHERE boardname=@boardName;";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"boardName",boardName.ToLower() }
                })) > 0;
            
        }
        /// <summary>
        /// True only when some row with this boardid has selectedboard set, in any account. Errors
        /// are reported as false.
        /// </summary>
        public static bool IsUserHaveBoard(string boardID)
        {
            //Would be better to use a global constant SQL queries, but whatever
            string query = "SELECT COUNT(boardid) FROM board WHERE boardid=@boardID and selectedboard=@selectedboard";

            try
            {
                return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"boardID",boardID }, {"selectedboard", true }
                })) > 0;
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Counts every row with this boardid, whatever its account or selectedboard value.
        /// Exceptions reach the caller.
        /// </summary>
        public static bool IsSelectedBoardExisting(string BoardID)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM board WHERE boardid=@boardID", new Dictionary<string, object>
            {
                {"boardID",BoardID }
            })) > 0;
        }
        /// <summary>
        /// bid may hold several board ids separated by commas, and only rows owned by accid are
        /// deleted.
        /// </summary>
        public static int DeleteBoard(string bid, int accid)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"bid",bid }, {"accid",accid }
            };
            List<string> idParams = new List<string>();
            // Each piece is stripped of spaces and of surrounding single or double quotes, and
            // empty pieces are dropped. For example, "'a1', \"b2\",," becomes @bid0=a1 and
            // @bid1=b2, and the SQL ends with boardid IN (@bid0,@bid1). A null bid is treated as
            // an empty string.
            foreach (string id in (bid ?? string.Empty).Split(','))
            {
                string value = id.Trim().Trim('\'', '"');
                if (value.Length == 0)
                    continue;
                // Names come from the running count, so they stay unique and line up with the
                // placeholders joined into the IN list. The ids are bound as values and are never
                // written into the SQL text.
                string name = "bid" + idParams.Count;
                idParams.Add("@" + name);
                parameters.Add(name, value);
            }
            return DBManager.ExecuteNonQuery("Delete from board WHERE boardid IN (" + string.Join(",", idParams) + ") AND accountid=@accid", parameters);
        }
        /// <summary>
        /// Deletes one board by its local primary key, but only when it belongs to accid and
        /// selectedboard is 1. Returns the number of rows removed, so 1 or 0.
        /// </summary>
        public static int DeleteBoard(int bid, int accid)
        {
            int result = DBManager.ExecuteNonQuery("Delete from board WHERE id=@bid AND accountid=@accid AND selectedboard=1", new Dictionary<string, object>
            {
                {"bid",bid }, {"accid",accid }
            });
            if (result > 0)
                return result;
            return 0;
        }
        /// <summary>
        /// Inserts a board only when no row has its BoardId for that AccountID and selectedboard is
        /// false; otherwise it updates. When selectedboard is true and no row exists, the update
        /// matches nothing, nothing is inserted, and 0 is returned. The argument only picks the
        /// path: the stored selectedboard column always comes from board.SelectedBoard.
        /// </summary>
        public static int SaveBoard(Pinterest.Board board, bool lockit, bool selectedboard)
        {
            string query;
            if (!IsBoardExisting(board.BoardId, board.AccountID) && !selectedboard)
            {
                // On insert, nextSearchOn is set to the current local time written as text, not to
                // board.NextSearchOn.
                query = "INSERT INTO board(boardname,boardid,boardurl,accountid,autoqueue,automaticallypin,errorname,selectedboard,nextSearchOn,isDeleted) VALUES(@boardName,@boardID,@boardUrl,@accountID,@autoQueue,@automaticallyPin,@errorName,@SelectedBoard,@nextSearchOn,@isDeleted); ";
                try
                {
                    // BoardName is lowercased before storing, which the name lookups above rely
                    // on. A null BoardName throws here, and the catch returns 0.
                    int result = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                     {
                         { "boardID",board.BoardId },
                         { "boardName",board.BoardName.ToLower()},
                         { "boardUrl",board.BoardUrl },
                         { "accountID",board.AccountID},
                         {"autoQueue",board.AutoQueue },
                         {"automaticallyPin",board.Automatically },
                         {"errorName",board.ErrorName },
                         {"SelectedBoard",board.SelectedBoard },
                         { "nextSearchOn",DateTime.Now.ToString()},
                         {"isDeleted",board.isDeleted }
                     });
                    if (result > 0)
                    {
                        return result;
                    }
                }
                catch (Exception)
                {

                    return 0;
                }
            }
            else
            {
                // Rows are matched on boardid plus accountid and accountid is not changed, so a
                // board cannot move between accounts through this path.
                query = "Update board SET boardname=@boardName,boardid=@boardID,boardurl=@boardUrl,autoqueue=@autoQueue,automaticallypin=@automaticallyPin,errorname=@errorName,selectedboard=@SelectedBoard,nextSearchOn=@nextSearchOn,isDeleted=@isDeleted WHERE boardid=@boardID AND accountid=@accountID";
                try
                {
                    int result = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                         { "boardID",board.BoardId },
                         { "boardName",board.BoardName.ToLower()},
                         { "boardUrl",board.BoardUrl },
                         { "accountID",board.AccountID},
                         {"autoQueue",board.AutoQueue },
                         {"automaticallyPin",board.Automatically },
                         {"errorName",board.ErrorName },
                         {"SelectedBoard",board.SelectedBoard},
                         { "nextSearchOn",board.NextSearchOn.ToString()},
                         {"isDeleted",board.isDeleted }
                    });
                    if (result > 0)
                    {
                        return result;
                    }
                }
                catch (Exception)
                {

                    return 0;
                }
            }

            // Reached when the insert or update ran but affected no rows.
            return 0;

        }
        /// <summary>
        /// Gets a board count for an account
        /// </summary>
        /// <param name="accid">primary key of the account in sqlite database</param>
        /// <returns></returns>
        public static int GetBoardCount(int accid)
        {
            // Counts only boards with selectedboard=1 for the account. accid is an int, so the
            // text spliced into the SQL is only its digits.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM board where accountid='" + accid.ToString() + "'AND selectedboard=1"));
        }
        public static List<Pinterest.Board> GetBoardofAccount(int accountID)
        {
            // Returns the account's boards that are not marked deleted, selected or not, ordered
            // by local id. accountID is an int, so only digits are spliced into the SQL.
            string query = $"SELECT * FROM board WHERE accountid='"+accountID.ToString()+"' AND isDeleted=0 ORDER BY id;";
            List<Pinterest.Board> boardlist = new List<Pinterest.Board>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // Each row is mapped by GetBoard(SQLiteDataReader). An account with no
                            // boards gives an empty list.
                            while (reader.Read())
                            {
                                Pinterest.Board boarddetail = GetBoard(reader);
                                boardlist.Add(boarddetail);
                            }
                        }
                    }
                }
            }
            return boardlist;
        }
        /// <summary>
        /// Gets a board from its id
        /// </summary>
        /// <param name="boardID">primary key of board in sqlite</param>
        /// <returns></returns>
        public static Pinterest.Board GetBoard(int boardID)
        {
            // Looks up one board by local primary key, including rows marked isDeleted. At most
            // one row can match.
            string query = $"SELECT * FROM board WHERE id='" + boardID.ToString() + "' ORDER BY id;";
            Pinterest.Board boarddetail = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // If the id matches no row, the new Board created above is
                                // returned unchanged, never null.
                                boarddetail = GetBoard(reader);
                            }
                        }
                    }
                }
            }
            return boarddetail;
        }
    }
}
