/*
 * Reads the local SQLite database for the activity and error report screens and for queue checks.
 * Row-mapping helpers turn the current row of a SQLiteDataReader into a UserInfo, Board or
 * SearchPinsInfo, and leave a property at its default when its column is NULL. GetReport and
 * GetErrorReport merge the per-action tables into one shared column set with UNION ALL, join
 * account and board names, page the result, and map each row through the private GetReport
 * overload. The count and clear methods run against the same tables through DBManager.
 * InfoNotClearAll checks, per task type, whether an account still has unposted rows of a given
 * queue state.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace PinFlux
{
    public partial class Manager
    {
        /// <summary>
        /// Reads an unfollow user row into a user info object.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Pinterest.UserInfo GetUnFollowUser(SQLiteDataReader reader)
        {
            // Maps one row from a query over unfollow users. Every column below is looked up by
            // name, so the query that feeds this reader must select all of them, even when their
            // values are NULL.
            Pinterest.UserInfo info = new Pinterest.UserInfo();

            // Each column is tested against DBNull before conversion, because Convert.ToInt32 and
            // Convert.ToDateTime cannot take a NULL column; a NULL leaves the property at its type
            // default, for example 0 or DateTime.MinValue.
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                info.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["bio"] != null && reader["bio"] != DBNull.Value)
            {
                info.Bio = reader["bio"].ToString();
            }
            if (reader["pinscount"] != null && reader["pinscount"] != DBNull.Value)
            {
                info.PinsCount = Convert.ToInt32(reader["pinscount"]);
            }
            if (reader["accounttype"] != null && reader["accounttype"] != DBNull.Value)
            {
                info.AccountType = reader["accounttype"].ToString();
            }
            if (reader["followerscount"] != null && reader["followerscount"] != DBNull.Value)
            {
                info.FollowersCount = Convert.ToInt32(reader["followerscount"]);
            }
            if (reader["createdate"] != null && reader["createdate"] != DBNull.Value)
            { 
                info.CreateDate = Convert.ToDateTime(reader["createdate"]);
            }
            if (reader["followingcount"] != null && reader["followingcount"] != DBNull.Value)
            {
                info.FollowingCount = Convert.ToInt32(reader["followingcount"]);
            }
            if (reader["boardscount"] != null && reader["boardscount"] != DBNull.Value)
            {
                info.BoardsCount = Convert.ToInt32(reader["boardscount"]);
            }
            if (reader["likescount"] != null && reader["likescount"] != DBNull.Value)
            {
                info.LikesCount = Convert.ToInt32(reader["likescount"]);
            }
            if (reader["url"] != null && reader["url"] != DBNull.Value)
            {
                info.UserUrl = reader["url"].ToString();
            }
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                info.FirstName = reader["firstname"].ToString();
            }
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                info.LastName = reader["lastname"].ToString();
            }

            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                info.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
            {
                info.UserID = reader["userid"].ToString();
            }
            if (reader["imagesmallurl"] != null && reader["imagesmallurl"] != DBNull.Value)
            {
                info.imagesmallurl = reader["imagesmallurl"].ToString();
            }
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                // accountid goes through ToString before Convert.ToInt32, so a stored integer 7
                // and a stored text "7" both become 7.
                info.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }
            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                info.UserName = reader["username"].ToString();
            }

            // CollectedOn uses the mixed-case column name, which must match what the query
            // selects.
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                info.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            return info;

        }
        /// <summary>
        /// Purpose:- This function is used to Get Next Update Board Date
        /// </summary>
        private static Pinterest.Board GetBoardNextUpdate(SQLiteDataReader reader)
        {
            // Only the board key and its next scheduled update are read, so the query may select
            // just boardid and nextUpdatedOn. Note that boardid goes into the numeric ID here,
            // while GetAutoPostSchedule puts boardid into BoardId.
            Pinterest.Board info = new Pinterest.Board();

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                info.ID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["nextUpdatedOn"] != null && reader["nextUpdatedOn"] != DBNull.Value)
            {
                info.NextUpdateOn = Convert.ToDateTime(reader["nextUpdatedOn"]);
            }

            return info;

        }
        private static Pinterest.Board GetAutoPostSchedule(SQLiteDataReader reader)
        {
            // Builds a Board holding a board's posting schedule: its type, account, gap range,
            // last and next update times, and the automatic and fixed-time settings.
            Pinterest.Board info = new Pinterest.Board();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                info.BoardId = reader["boardid"].ToString();
            }

            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                info.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["type"] != null && reader["type"] != DBNull.Value)
            {
                // Enum.Parse accepts either a TaskType member name or its numeric value stored as
                // text, for example "Pin" or "0". Any other text throws, so a row with an unknown
                // type stops the whole read.
                info.Type = (PinFlux.Manager.TaskType)Enum.Parse(typeof(PinFlux.Manager.TaskType), reader["type"].ToString());
            }
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                info.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }

            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
            {
                info.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            }
            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
            {
                info.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
            }
            if (reader["lastUpdated"] != null && reader["lastUpdated"] != DBNull.Value)
            {
                // The guard above has already excluded DBNull, so a NULL lastUpdated leaves
                // LastUpdatedOn unchanged.
                info.LastUpdatedOn = reader["lastUpdated"] != DBNull.Value ? Convert.ToDateTime(reader["lastUpdated"]) : Pinterest.Board.BEGIN_DATE;
            }
            if (reader["nextUpdatedOn"] != null && reader["nextUpdatedOn"] != DBNull.Value)
            {
                info.NextUpdateOn = reader["nextUpdatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["nextUpdatedOn"]) : Pinterest.Board.BEGIN_DATE;
            }

            if (reader["automatically"] != null && reader["automatically"] != DBNull.Value)
            {
                // Convert.ToBoolean maps a stored integer 0 to false and any non-zero integer to
                // true.
                info.Automatically = Convert.ToBoolean(reader["automatically"]);
            }

            if (reader["certaintime"] != null && reader["certaintime"] != DBNull.Value)
            {
                info.CertainTime = Convert.ToInt32(reader["certaintime"]);
            }
            return info;
        }

        /// <summary>
        /// Purpose:- This function is used to add data in Reports data grid view
        /// </summary>
        public static List<Pinterest.SearchPinsInfo> GetReport(int page, int pagesize)
        {
            // Pages the merged activity list newest first and returns at most pagesize rows per
            // call.
            DateTime postedUntil = new DateTime();
            // The offset is (page - 1) times pagesize. For example, with a pagesize of 20, page 3
            // gives LIMIT 40,20, which is rows 41 to 60; page 1 gives offset 0.
            int pagingStart = (page - 1) * pagesize;
            int pagingLength = pagesize;
            // Only actions posted at or before the moment of the call are listed, which bounds the
            // page to the present.
            postedUntil = DateTime.Now;
            string SelectQuery = "";
            // Each branch of the UNION ALL renames its own columns to one shared set: ppin is a
            // fixed label for the source, pid is the row id, boid is the board key, bname is a
            // board or user name, and link is a URL. The INNER JOINs drop any row whose account or
            // board no longer exists. The WHERE clause keeps rows that were posted and did not
            // fail. The paging numbers are appended as text because they are computed integers.
            SelectQuery = "SELECT board.boardname as bopname,account.firstname as fname,account.lastname as lname,ppin, pid, collecteddate, posteddate,ppost,acid,boid,bname,link,typ,err,errname,redirectid FROM(SELECT 'pin' as ppin, id as pid,pinid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from pins UNION  all SELECT 'Follow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from followusers UNION all SELECT 'UnFollow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,Posted as ppost,accountid as acid,tableboardid as boid,name as bname,url as link,type as typ,isError as err,ErrorName as errname from unfollowboards UNION all SELECT 'Follow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,tableboardid as boid,boardname as bname,imagethumbnail as link,type as typ,IsError as err,ErrorName as errname from followboards UNION  all SELECT 'UnFollow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from unfollowusers UNION ALL SELECT 'image' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from harddriveImage) INNER JOIN account ON account.id=acid INNER JOIN board ON board.id=boid WHERE ppost=1 AND err=0 AND posteddate<=@startid order by posteddate DESC LIMIT " + pagingStart.ToString() + ","+pagingLength.ToString()+"";

            List<Pinterest.SearchPinsInfo> list = new List<Pinterest.SearchPinsInfo>();
            // The connection is disposed when the block ends, so every row is copied into the list
            // before the method returns.
            using (SQLiteConnection con = DBManager.GetConnection())
            {
                Pinterest.SearchPinsInfo info = null;

                SQLiteCommand command = new SQLiteCommand(SelectQuery, con);
                // The date bound is bound as a parameter instead of being concatenated into the
                // SQL, so the provider handles the date format.
                command.Parameters.AddWithValue("startid", postedUntil);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // When the query returns no rows, the list comes back empty rather than null.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            info = GetReport(reader);
                            list.Add(info);
                            info = null;
                        }
                    }
                    reader.Close();
                }
            }
            return list;
        }



        /// <summary>
        /// Purpose:- This function is used to add data in Error Reports data grid view
        /// </summary>
        public static List<Pinterest.SearchPinsInfo> GetErrorReport(int page, int pagesize)
        {
            // Pages failed actions newest first, using the same offset arithmetic as GetReport.
            DateTime postedUntil = new DateTime();
            int pagingStart = (page - 1) * pagesize;
            int pagingLength = pagesize;
            // The upper date bound comes from GetErrorPostPinMaxDate instead of the current time,
            // so the error list is limited to rows posted at or before that date.
            postedUntil = GetErrorPostPinMaxDate();

            // Four sources are merged here: pins, followusers, followboards and harddriveImage.
            // The hard-drive branch supplies NULL for redirectid and takes its link from imageurl.
            // The filter is err=1 with no posted condition, so a failed row that was never marked
            // posted still appears, as long as its account and board exist.
            string SelectQuery = "SELECT board.boardname as bopname,account.firstname as fname,account.lastname as lname,ppin, pid, collecteddate, posteddate,ppost,acid,boid,bname,link,typ,err,errname,redirectid FROM(SELECT 'pin' as ppin, id as pid,pinid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from pins UNION  all SELECT 'Follow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from followusers UNION all SELECT 'Follow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,tableboardid as boid,boardname as bname,imagethumbnail as link,type as typ,IsError as err,ErrorName as errname from followboards UNION all SELECT 'Harddrive Image' as ppin, id as pid, null as redirectid, postedOn as posteddate, CollectedOn as collecteddate, Posted as ppost, accountid as acid, boardid as boid, boardname as bname, imageurl as link, type as typ, IsError as err, ErrorName as errname FROM harddriveImage) INNER JOIN account ON account.id=acid INNER JOIN board ON board.id=boid WHERE err=1 AND posteddate<=@startid order by posteddate DESC LIMIT " + pagingStart.ToString() + "," + pagingLength.ToString();

            List<Pinterest.SearchPinsInfo> list = new List<Pinterest.SearchPinsInfo>();
            using (SQLiteConnection con = DBManager.GetConnection())
            {
                Pinterest.SearchPinsInfo info = null;

                SQLiteCommand command = new SQLiteCommand(SelectQuery, con);
                // The parameter binding is the same as in GetReport; the bound value is the
                // maximum error date computed above.
                command.Parameters.AddWithValue("startid", postedUntil);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            info = GetReport(reader);
                            list.Add(info);
                            info = null;
                        }
                    }
                    reader.Close();
                }
            }
            return list;
        }
        /// <summary>
        /// Purpose:- This function is used to Get Error Count
        /// </summary>
        /// <returns></returns>
        public static int GetErrorCount()
        {
            // Counts failed rows from pins, followusers, followboards and harddriveImage that
            // still join to an existing account and board, the rows GetErrorReport lists. Because
            // there is no GROUP BY, the query returns a single row with Count(pid) as its first
            // column, and the other columns have no effect on the count.
            string SelectQuery = "SELECT Count(pid) as countpinid, board.boardname as bopname,account.firstname as fname,account.lastname as lname,ppin, pid, collecteddate, posteddate,ppost,acid,boid,bname,link,typ,err,errname,redirectid FROM(SELECT 'pin' as ppin, id as pid,pinid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from pins UNION  all SELECT 'Follow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from followusers UNION all SELECT 'Follow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,tableboardid as boid,boardname as bname,imagethumbnail as link,type as typ,IsError as err,ErrorName as errname from followboards UNION all SELECT 'Harddrive Image' as ppin, id as pid, null as redirectid, postedOn as posteddate, CollectedOn as collecteddate, Posted as ppost, accountid as acid, boardid as boid, boardname as bname, imageurl as link, type as typ, IsError as err, ErrorName as errname FROM harddriveImage) INNER JOIN account ON account.id=acid INNER JOIN board ON board.id=boid WHERE err=1";
            Dictionary<string, object> wherePara = new Dictionary<string, object>();
            // The empty dictionary supplies no parameters, because the SQL contains none.
            return Convert.ToInt32(DBManager.ExecuteScalar(SelectQuery, wherePara));
        }
        /// <summary>
        /// Purpose:- This function is used to read one row of the Reports data grid view
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Pinterest.SearchPinsInfo GetReport(SQLiteDataReader reader)
        {
            // Maps one row of either report query into SearchPinsInfo, using the shared column
            // aliases, so it serves both GetReport and GetErrorReport.
            Pinterest.SearchPinsInfo info = new Pinterest.SearchPinsInfo();
            if (reader["pid"] != null && reader["pid"] != DBNull.Value)
            {
                info.ID = Convert.ToInt32(reader["pid"]);
            }
            if (reader["acid"] != null && reader["acid"] != DBNull.Value)
            {
                info.AccountID = Convert.ToInt32(reader["acid"]);
            }
            if (reader["boid"] != null && reader["boid"] != DBNull.Value)
            {
                info.BoardID = Convert.ToInt32(reader["boid"]);
            }
            if (reader["fname"] != null && reader["fname"] != DBNull.Value)
            {
                info.FirstName = reader["fname"].ToString();
            }
            if (reader["lname"] != null && reader["lname"] != DBNull.Value)
            {
                info.LastName = reader["lname"].ToString();
            }

            // When typ holds a value, it is parsed into Type and the ppin label is skipped. Only a
            // row with a NULL type gets CheckType set from the source label, such as 'Follow
            // Board'.
            if (reader["typ"] != null && reader["typ"] != DBNull.Value)
            {
                info.Type = (PinFlux.Manager.TaskType)Enum.Parse(typeof(PinFlux.Manager.TaskType), reader["typ"].ToString());
            }
            else if (reader["ppin"] != null && reader["ppin"] != DBNull.Value)
            {
                // CheckType receives the source label exactly as written in the SQL, including the
                // double spaces in 'Follow  User' and 'UnFollow  User'. Code that compares this
                // text must match those labels.
                info.CheckType = reader["ppin"].ToString();
            }
            if (reader["bopname"] != null && reader["bopname"] != DBNull.Value)
            {
                info.BoardName = reader["bopname"].ToString();
            }

            if (reader["collecteddate"] != null && reader["collecteddate"] != DBNull.Value)
            {
                info.CollectedOn = Convert.ToDateTime(reader["collecteddate"]);
            }
            if (reader["posteddate"] != null && reader["posteddate"] != DBNull.Value)
            {
                info.PostedOn = Convert.ToDateTime(reader["posteddate"]);
            }

            if (reader["link"] != null && reader["link"] != DBNull.Value)
            {
                info.RedirectLink = reader["link"].ToString();
            }
            if (reader["errname"] != null && reader["errname"] != DBNull.Value)
            {
                info.ErrorName = reader["errname"].ToString();
            }
            // RedirectID receives bname, whose meaning depends on the source table: a board name
            // for pins, images and followboards, a username for user follows, and name for
            // unfollowboards.
            if (reader["bname"] != null && reader["bname"] != DBNull.Value)
            {
                info.RedirectID = reader["bname"].ToString();
            }
            return info;
        }

        /// <summary>
        /// Purpose:- This function is used to add data in visit site bord grid view
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Pinterest.SearchPinsInfo GetReportFollowBoard(SQLiteDataReader reader)
        {
            // Maps a followboards row joined with account names, including its queue flag, its gap
            // range and its posted time. The query must select every column named below.
            Pinterest.SearchPinsInfo info = new Pinterest.SearchPinsInfo();
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                info.ID =Convert.ToInt32(reader["id"]);
            }

            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                info.FirstName = reader["firstname"].ToString();
            }
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                info.LastName = reader["lastname"].ToString();
            }
            // IsQueued marks a board that has been placed in the queue; InfoNotClearAll tests the
            // same column to decide whether work is pending.
            if (reader["IsQueued"] != null && reader["IsQueued"] != DBNull.Value)
            {
                info.IsQueued = Convert.ToBoolean(reader["IsQueued"]);
            }
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                info.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
            {
                info.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            }
            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
            {
                info.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
            }
            if (reader["postedOn"] != null && reader["postedOn"] != DBNull.Value)
            {
                info.PostedOn = Convert.ToDateTime(reader["postedOn"]);
            }
          
            return info;
        }

        /// <summary>
        /// Purpose:-This function is used to Clear All Report
        /// </summary>
        public static void ClearAllReport()
        {
            // Runs six DELETE statements as one batch and removes only successful posted rows,
            // from every table that GetReport lists.
            DBManager.ExecuteNonQuery("DELETE FROM followboards WHERE Posted=1 AND IsError=0;" +
            "DELETE FROM followusers WHERE Posted=1 AND isError=0;" +
            "DELETE FROM unfollowboards WHERE Posted=1 AND isError=0;" +
            "DELETE FROM unfollowusers WHERE Posted=1 AND isError=0;" +
            "DELETE FROM pins WHERE Posted=1 AND IsError=0;" +
            "DELETE FROM harddriveImage WHERE Posted=1 AND IsError=0;", new Dictionary<string, object>());
        }

        /// <summary>
        /// Purpose:-This function is used to Clear All Error Report
        /// </summary>
        public static void ClearAllErrorReport()
        {
            // Removes every failed row, whatever its posted flag, as GetErrorReportCount counts
            // and GetErrorReport lists them all.
            DBManager.ExecuteNonQuery("DELETE FROM followboards WHERE IsError=1;" +
            "DELETE FROM followusers WHERE isError=1;" +
            "DELETE FROM pins WHERE IsError=1;" +
            "DELETE FROM harddriveImage WHERE IsError=1;", new Dictionary<string, object>());
        }

        /// <summary>
        /// Purpose:- This function is used to count the report rows
        /// </summary>
        public static int GetReportCount()
        {
            // Counts successful posted rows across four tables without joining account or board.
            // The number can therefore be larger than the total the paged GetReport can show, for
            // example when a row's account was deleted.
            int count=Convert.ToInt32(DBManager.ExecuteScalar("SELECT (count(pid)),p FROM (SELECT id as pid,posted as p,IsError as err from pins UNION  all select id as pid,posted as p,IsError as err from followusers UNION all select id as pid,posted as p,IsError as err from followboards UNION all select id as pid,posted as p,IsError as err from harddriveImage ) WHERE p=1 AND err=0 LIMIT 1"));
            if (count > 0)
            {
                return count;
            }
            return 0;
        }
        public static int GetErrorReportCount()
        {
            // Counts failed rows in the same four tables regardless of their posted flag; the
            // result is 0 when there are none.
            int count = Convert.ToInt32(DBManager.ExecuteScalar("SELECT (count(pid)),p FROM (SELECT id as pid,posted as p,IsError as err from pins UNION  all select id as pid,posted as p,IsError as err from followusers UNION all select id as pid,posted as p,IsError as err from followboards UNION all select id as pid,posted as p,IsError as err from harddriveImage) WHERE err=1 LIMIT 1"));
            if (count > 0)
            {
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Purpose:- This function is used to check Info Not Clear
        /// </summary>
        public static bool InfoNotClearAll(int accountID, int boardID, Manager.TaskType taskType, bool checkPendingQueued)
        {
            // Each branch returns as soon as it has run its query, so at most one query runs per
            // call. A match with a scalar greater than 0 means true. If no row matches and the
            // scalar comes back null, Convert.ToInt32 yields 0 and the method returns false.
            if (taskType == Manager.TaskType.BoardFollow)
            {
                // With checkPendingQueued set, the question is whether an unposted, non-failed row
                // is already waiting, either queued by hand or marked for autoqueue. Follow rows
                // are filtered by account only, so boardID plays no part here.
                if (checkPendingQueued)
                {
                    if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM followboards WHERE IsError=0 AND accountid=@accountID AND Posted=0 AND (IsQueued =1 OR autoqueue =1) LIMIT 1", new Dictionary<string, object>() { { "accountID", accountID } })) > 0)
                    {
                        return true;
                    }
                    return false;
                }
                // Without checkPendingQueued, the question is whether there are unposted,
                // non-failed rows that are neither queued nor auto-queued and are not hidden. The
                // concatenation produces the literal IsQueued=0.
                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM followboards WHERE IsError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + 0.ToString() + " AND autoqueue=0 AND ishide=0 LIMIT 1", new Dictionary<string, object>() { { "accountID", accountID } })) > 0)
                {
                    return true;
                }
                return false;
            }
            if (taskType == Manager.TaskType.UserFollow)
            {
                if (checkPendingQueued)
                {
                    if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM followusers WHERE isError=0 AND accountid=@accountID AND Posted=0 AND (IsQueued=1 OR autoqueue=1) LIMIT 1", new Dictionary<string, object>() { { "accountID", accountID } })) > 0)
                    {
                        return true;
                    }
                    return false;
                }
                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM followusers WHERE isError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + 0.ToString() + " AND autoqueue=0 AND ishide=0 LIMIT 1", new Dictionary<string, object>() { { "accountID", accountID } })) > 0)
                {
                    return true;
                }
                return false;
            }
            // Unfollow checks ignore checkPendingQueued and the error flag: any unposted row that
            // is not hidden for the account counts.
            if (taskType == Manager.TaskType.BoardUnFollow)
            {
                // The SQL references only @accountID, so the extra taskType entry in the
                // dictionary does not affect which rows match.
                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM unfollowboards WHERE accountID=@accountID AND Posted=0 AND ishide=0 LIMIT 1;", new Dictionary<string, object>() { { "accountID", accountID }, { "taskType", taskType } })) > 0)
                {
                    return true;
                }
                return false;
            }
            if (taskType == Manager.TaskType.UserUnFollow)
            {
                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM unfollowusers WHERE accountid=@accountID AND Posted=0 AND ishide=0 LIMIT 1", new Dictionary<string, object>() { { "accountID", accountID }, { "taskType", taskType } })) > 0)
                {
                    return true;
                }
                return false;
            }
            // Hard-drive image rows are narrowed further by board and by type, so the same account
            // can have pending images on one board and none on another.
            if (taskType == Manager.TaskType.HardDriveImages)
            {
                if (checkPendingQueued)
                {
                    // The pending test here has the same shape as the follow branches, with the
                    // concatenated 1 producing the literal IsQueued=1.
                    if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM harddriveImage WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND (IsQueued=" + 1.ToString() + " OR autoqueue=1) LIMIT 1", new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } })) > 0)
                    {
                        return true;
                    }
                    return false;
                }

                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM harddriveImage WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND autoqueue=0  AND IsQueued=" + 0.ToString() + " AND ishide=0 LIMIT 1", new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } })) > 0)
                {
                    return true;
                }
                return false;
            }
            // Pin, RePin and Like all live in the pins table and are told apart by the type
            // parameter. Each check therefore looks only at rows of the requested type for the
            // given board and account.
            if (taskType == Manager.TaskType.Pin || taskType == Manager.TaskType.RePin || taskType == Manager.TaskType.Like)
            {
                if (checkPendingQueued)
                {
                    // This queued or auto-queued test mirrors the hard-drive branch, applied to
                    // the pins table.
                    if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM pins WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND (IsQueued=" + 1.ToString() + " OR autoqueue=1) LIMIT 1", new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } })) > 0)
                    {
                        return true;
                    }
                    return false;
                }

                if (Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM pins WHERE IsError=0 AND type=@taskType AND boardid=@boardID AND accountid=@accountID AND posted=0 AND autoqueue=0  AND IsQueued=" + 0.ToString() + " AND ishide=0 LIMIT 1", new Dictionary<string, object>() { { "boardID", boardID }, { "accountID", accountID }, { "taskType", taskType } })) > 0)
                {
                    return true;
                }
                return false;
            }
            // Any other task type has no backing table in this method and always reports false.
            return false;
        }


    }

}
