/*
 * Keeps per-account follow and unfollow records in the local SQLite database through DBManager.
 * The save methods first check whether a row already exists, then choose an INSERT or an UPDATE,
 * run it with named parameters, and return the number of rows affected, or 0 when the statement
 * throws. The paged readers first fetch an id or date bound from the MaxID and MaxDate helpers,
 * then build a SELECT with a LIMIT offset,count clause and map each row into a Board or UserInfo.
 * Sort columns and directions from the caller reach the SQL only after passing through
 * QuoteOrderColumn and NormalizeOrderDirection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static PinFlux.Pinterest;

namespace PinFlux
{
    public partial class Manager
    {
        /// <summary>
        /// saving data into table 'followusers'
        /// </summary>
        /// <param name="user"></param>
        /// <param name="lockit"></param>
        /// <returns></returns>
        public static int SaveFollowUserSetting(Pinterest.UserInfo user, bool lockit)
        {
            string cmdText;
            // A new row is inserted only when IsUserExisting reports no row for this userid under
            // this account and lockit is false. Setting lockit forces the UPDATE branch even for a
            // user not yet stored, and an UPDATE that matches nothing affects 0 rows, so the
            // method returns 0.
            if (!IsUserExisting(user.BoardID, user.AccountID, user.UserID) && !lockit)
            {
                cmdText = "INSERT INTO followusers(firstname,lastname,fullname,username,userid,gender,imagemediumurl,imagexlargeurl,imagesmallurl," +
                          "type,imagelargeurl,boardid,accountid,Posted,postedOn,queuedOn,isError,ErrorName,IsHide,IsQueued,CollectedOn,autoqueue,isUnfollowed,pinscount,followerscount,boardcount) VALUES(@firstname,@lastname,@fullname,@username,@userid,@gender,@imagemediumurl,@imagexlargeurl," +
                          "@imagesmallurl,@type,@imagelargeurl,@boardid,@accountid,@Posted,@postedOn,@queuedOn,@isError,@ErrorName,@IsHide,@IsQueued,@CollectedOn,@autoqueue,@isUnfollowed,@pinscount,@followerscount,@boardcount); ";
            }
            else
            {
                // The UPDATE matches on userid and accountid, so the rows that other accounts
                // keep for the same user stay as they are.
                cmdText = "Update followusers SET firstname=@firstname,lastname=@lastname,fullname=@fullname,username=@username,userid=@userid,gender=@gender,imagemediumurl=@imagemediumurl,imagexlargeurl=@imagexlargeurl,imagesmallurl=@imagesmallurl,type=@type,imagelargeurl=@imagelargeurl,boardid=@boardid," +
                          "accountid=@accountid,Posted=@Posted,postedOn=@postedOn,queuedOn=@queuedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,IsQueued=@IsQueued,CollectedOn=@CollectedOn,autoqueue=@autoqueue,isUnfollowed=@isUnfollowed,pinscount=@pinscount,followerscount=@followerscount,boardcount=@boardcount WHERE userid=@userid AND accountid=@accountid";
            }

            try
            {
                // CollectedOn, postedOn and queuedOn are stamped with DateTime.Now on every save.
                // An update therefore overwrites the earlier times instead of keeping them.
                int noRowAffected = DBManager.ExecuteNonQuery(cmdText, new Dictionary<string, object>
                {
                    { "firstname", user.FirstName },
                    { "lastname", user.LastName },
                    { "fullname", user.FullName },
                    { "username", user.UserName },
                    { "userid", user.UserID },
                    { "accountid", user.AccountID },
                    { "gender", user.Gender },
                    { "CollectedOn", DateTime.Now },
                    { "autoqueue", user.AutoQueue },
                    { "Posted", user.Posted },
                    { "postedOn", DateTime.Now },
                    { "queuedOn", DateTime.Now },
                    { "isError", user.IsError },
                    { "ErrorName", user.ErrorName },
                    { "IsHide", user.IsHide },
                    { "IsQueued", user.IsQueued },
                    { "imagemediumurl", user.imagemediumurl },
                    { "imagexlargeurl", user.imagexlargeurl },
                    { "imagesmallurl", user.imagesmallurl },
                    { "type", user.Type },
                    { "imagelargeurl", user.imagelargeurl },
                    { "boardid", user.BoardID },
                    { "isUnfollowed", user.IsUnFollowed },
                    { "pinscount", user.PinsCount },
                    { "followerscount", user.FollowersCount },
                    { "boardcount", user.BoardsCount },
                });
                // A statement that changes no rows and one that throws both end as 0, so callers
                // can only tell success (a value above 0) from "nothing saved".
                if (noRowAffected > 0)
                    return noRowAffected;
            }
            catch (Exception)
            {
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Update the userinfo in 'followusers'
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static int UpdateUserInfo(Pinterest.UserInfo user)
        {
            // Refreshes only the four image URLs and the pin, board and follower counts. Names,
            // queue flags and timestamps stay as they are, for every row carrying this userid.
            var cmdText = "UPDATE followusers SET imagemediumurl=@imagemediumurl,imagexlargeurl=@imagexlargeurl,imagesmallurl=@imagesmallurl,imagelargeurl=@imagelargeurl,followerscount=@followerscount,boardcount=@boardcount,pinscount=@pinscount WHERE userid=@userid";

            try
            {
                int noRowAffected = DBManager.ExecuteNonQuery(cmdText, new Dictionary<string, object>
                {
                    {"imagesmallurl", user.imagesmallurl},
                    {"imagemediumurl", user.imagemediumurl},
                    {"imagelargeurl", user.imagelargeurl},
                    {"imagexlargeurl", user.imagexlargeurl},
                    {"pinscount", user.PinsCount},
                    {"boardcount", user.BoardsCount},
                    {"followerscount", user.FollowersCount},
                    {"userid", user.UserID}
                });
                // Returns 0 when no followusers row has this userid, and also when the update
                // throws.
                if (noRowAffected > 0)
                    return noRowAffected;
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Get the all unfollowboards
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="page"></param>
        /// <param name="pagesize"></param>
        /// <param name="accordingToPaging"></param>
        /// <param name="orderBy"></param>
        /// <param name="ISpostingpin"></param>
        /// <param name="sortBy"></param>
        /// <returns></returns>
        public static List<Board> GetUnFollowBoard(int accountID, int page, int pagesize, string accordingToPaging, string orderBy, bool ISpostingpin, bool sortBy = false)
        {
            // These defaults serve the non-posting path, which orders newest id first and bounds
            // the page by the largest visible, unposted id.
            var orderClause = "ORDER BY id DESC";
            int boundMode = 0;
            int maximumid = 0;
            DateTime maximumdate = new DateTime();
            // The offset is based on the pagesize argument. For example, with a pagesize of 20,
            // page 3 gives an offset of 40 and "LIMIT 40,20", which skips 40 rows and returns the
            // next 20. A page below 1 would give a negative offset.
            int starting_point = ((page) - 1) * pagesize;
            int end_value = pagesize;
            // In posting mode the date bound comes from GetUnFollowBoardMaxDate, and the id comes
            // from GetUnFollowBoardMaxID with ISpostingpin true, which reads followboards rather
            // than unfollowboards. The unfollow tables have no queue columns, so posting mode
            // orders by CollectedOn, newest first.
            if (ISpostingpin)
            {
                boundMode = 1;
                orderClause = "ORDER BY CollectedOn DESC";
                maximumdate = GetUnFollowBoardMaxDate(accountID);
                maximumid = GetUnFollowBoardMaxID(accountID, ISpostingpin);
            }
            else
            {
                maximumid = GetUnFollowBoardMaxID(accountID, ISpostingpin);
            }
            string cmdText = "";
            // When sortBy is set, the query takes the caller's column and direction and ignores
            // the id bound. For example, "name" and "desc" on page 1 become ORDER BY "name" DESC
            // LIMIT 0,pagesize.
            if (sortBy)
            {
                cmdText = "SELECT * FROM unfollowboards WHERE accountID=@accountID AND Posted=0 AND ishide=0 ORDER BY " + QuoteOrderColumn(accordingToPaging) + " " + NormalizeOrderDirection(orderBy) + " LIMIT " + starting_point + "," + end_value;
            }
            else if (boundMode == 0)
            {
                // The upper bound id<=@startid is read just before this query, so a row inserted
                // after that read has a higher id and stays out of this call's pages.
                cmdText = "SELECT * FROM unfollowboards WHERE accountID=@accountID AND Posted=0 AND ishide=0 AND id<=@startid " + orderClause + " LIMIT " + starting_point + "," + end_value;
            }
            else if (boundMode == 1)
            {
                // The same rows as above, bounded by the CollectedOn date read just before.
                cmdText = "SELECT * FROM unfollowboards WHERE accountID=@accountID AND Posted=0 AND ishide=0 AND CollectedOn<=@startid " + orderClause + " LIMIT " + starting_point + "," + end_value;
            }
            var lboards = new List<Board>();
            using (var conn = DBManager.GetConnection())
            using (var cmd = new SQLiteCommand(cmdText, conn))
            {
                cmd.Parameters.AddWithValue("accountID", accountID);
                // @startid is bound as a DateTime in posting mode, where it is compared with
                // CollectedOn, and as the integer max id otherwise.
                if (ISpostingpin)
                    cmd.Parameters.AddWithValue("startid", maximumdate);
                else
                    cmd.Parameters.AddWithValue("startid", maximumid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Each row is mapped by the GetUnFollowBoard(SQLiteDataReader)
                            // overload. When nothing matches, the list comes back empty, never
                            // null.
                            var board = GetUnFollowBoard(reader);
                            lboards.Add(board);
                        }
                    }
                    reader.Close();
                    return lboards;
                }
            }
        }

        /// <summary>
        /// update the data in 'unfollowboards' which are already scrapped
        /// </summary>
        /// <param name="board"></param>
        /// <param name="autoUnFollow"></param>
        /// <returns></returns>
        public static int SaveExistingUnFollowBoards(Pinterest.Board board, bool autoUnFollow)
        {
            // Always updates, matched on boardid and accountid. Unlike SaveUnFollowBoards, it
            // writes CollectedOn and ErrorName from the board itself and also writes autounfollow,
            // so it keeps whatever collection time the board already carries.
            var cmdText = "Update unfollowboards SET boardid=@boardID,accountid=@accountID,imagethumbnail=@imagethumbnail,tableboardid=@tableBoardID,Posted=@Posted,postedOn=@postedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,CollectedOn=@CollectedOn,description=@description,name=@name,url=@url,createddate=@CreatedDate,privacy=@Privacy,pincount=@PinsCount,collaboratorscount=@CollaboratorsCount,followerscount=@FollowersCount,createrfirstname=@CreaterFirstName,createrlastname=@CreaterLastName,createrid=@CreaterID,creatorurl=@CreatorUrl,type=@type,autounfollow=@autounfollow WHERE boardid=@boardID AND accountid=@accountID";

            try
            {
                int noRowAffected = DBManager.ExecuteNonQuery(cmdText, new Dictionary<string, object>
                {
                    {"description", board.Description},
                    {"name", board.BoardName},
                    {"url", board.BoardUrl},
                    {"boardID", board.BoardId},
                    {"tableBoardID", board.TableBoardID},
                    {"imagethumbnail", board.FollowImageUrl},
                    {"accountID", board.AccountID},
                    {"CollectedOn", board.CollectedOn},
                    {"Posted", board.Posted},
                    {"postedOn", board.PostedOn},
                    {"isError", board.IsError},
                    {"ErrorName", board.ErrorName},
                    {"IsHide", board.IsHide},
                    {"CreatedDate", board.CreatedDate},
                    {"Privacy", board.Privacy},
                    {"PinsCount", board.PinsCount},
                    {"type", board.Type},
                    {"CollaboratorsCount", board.CollaboratorCount},
                    {"FollowersCount", board.FollowersCount},
                    {"CreaterFirstName", board.CreaterFirstName},
                    {"CreaterLastName", board.CreaterLastName},
                    {"CreaterID", board.CreaterID},
                    {"CreatorUrl", board.CreatorUrl},
                    { "autounfollow", board.AutoUnfollow }
                });
                // Returns 0 when no unfollowboards row of this account has this boardid, and also
                // when the update throws.
                if (noRowAffected > 0)
                    return noRowAffected;
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// saving data into table 'unfollowboards'
        /// </summary>
        /// <param name="board"></param>
        /// <param name="autoUnFollow"></param>
        /// <returns></returns>
        public static int SaveUnFollowBoards(Pinterest.Board board, bool autoUnFollow)
        {
            string cmdText;
            // The existence check and the UPDATE both match on boardid and accountid, so a board
            // stored under another account leads to an insert for this account and leaves the
            // other account's row as it is. Setting autoUnFollow skips the insert completely.
            if (!IsUnFollowBoardExisting(board.BoardId, board.AccountID) && !autoUnFollow)
            {
                // The insert leaves out the type and autounfollow columns, so a new row gets
                // whatever defaults the table defines for them.
                cmdText = "INSERT INTO unfollowboards(boardid,accountid,imagethumbnail,description,tableboardid,Posted,postedOn,isError,ErrorName,IsHide,CollectedOn,name,url,createddate,privacy,pincount,collaboratorscount,followerscount,createrfirstname,createrlastname,createrid,creatorurl) VALUES(@boardID,@accountID,@imagethumbnail,@description,@tableBoardID,@Posted,@postedOn,@isError,@ErrorName,@IsHide,@CollectedOn,@name,@url,@CreatedDate,@Privacy,@PinsCount,@CollaboratorsCount,@FollowersCount,@CreaterFirstName,@CreaterLastName,@CreaterID,@CreatorUrl); ";
            }
            else
            {
                // This update writes type but not autounfollow, so an existing row keeps its
                // autounfollow flag through a re-save.
                cmdText = "Update unfollowboards SET boardid=@boardID,accountid=@accountID,imagethumbnail=@imagethumbnail,tableboardid=@tableBoardID,Posted=@Posted,postedOn=@postedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,CollectedOn=@CollectedOn,description=@description,name=@name,url=@url,createddate=@CreatedDate,privacy=@Privacy,pincount=@PinsCount,collaboratorscount=@CollaboratorsCount,followerscount=@FollowersCount,createrfirstname=@CreaterFirstName,createrlastname=@CreaterLastName,createrid=@CreaterID,creatorurl=@CreatorUrl,type=@type WHERE boardid=@boardID AND accountid=@accountID";
            }

            try
            {
                // CollectedOn is always the current time here, and ErrorName comes from
                // Globals.ErrorName rather than from the board.
                int noRowAffected = DBManager.ExecuteNonQuery(cmdText, new Dictionary<string, object>
                {
                    {"description", board.Description},
                    {"name", board.BoardName},
                    {"url", board.BoardUrl},
                    {"boardID", board.BoardId},
                    {"tableBoardID", board.TableBoardID},
                    {"imagethumbnail", board.FollowImageUrl},
                    {"accountID", board.AccountID},
                    {"CollectedOn", DateTime.Now},
                    {"Posted", board.Posted},
                    {"postedOn", board.PostedOn},
                    {"isError", board.IsError},
                    {"ErrorName", Globals.ErrorName},
                    {"IsHide", board.IsHide},
                    {"CreatedDate", board.CreatedDate},
                    {"Privacy", board.Privacy},
                    {"PinsCount", board.PinsCount},
                    {"type", board.Type},
                    {"CollaboratorsCount", board.CollaboratorCount},
                    {"FollowersCount", board.FollowersCount},
                    {"CreaterFirstName", board.CreaterFirstName},
                    {"CreaterLastName", board.CreaterLastName},
                    {"CreaterID", board.CreaterID},
                    {"CreatorUrl", board.CreatorUrl}
                });
                if (noRowAffected > 0)
                    return noRowAffected;
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// check for 'unfollowboards'existence for particular board
        /// </summary>
        /// <param name="boardID"></param>
        /// <param name="accountid"></param>
        /// <returns></returns>
        public static bool IsUnFollowBoardExisting(string boardID, int accountid)
        {
            // Matches on both board and account. Any exception is swallowed and reported as "not
            // existing", which sends the caller down the insert path.
            var cmdText = "SELECT COUNT(boardid) FROM unfollowboards WHERE boardid=@boardID AND accountid=@accountid";
            try
            {
                if (Convert.ToInt32(DBManager.ExecuteScalar(cmdText, new Dictionary<string, object>
                {
                    {"boardID", boardID},
                    {"accountid", accountid.ToString()}
                })) > 0)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// get the numbers of unposted unfollow boards
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static int GetUnpostedBoardUnFollowCount(int accountID)
        {
            // Counts every unposted row for the account, hidden ones included. There is no try
            // block here, so database errors reach the caller.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM unfollowboards WHERE accountid=@accountID AND posted=0", new Dictionary<string, object>
            {
                {"accountID", accountID},
            }));
        }

        /// <summary>
        /// Get the latest CollectedOn of the account's 'unfollowboards'
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static DateTime GetUnFollowBoardMaxDate(int accountID)
        {
            // MAX over no rows yields SQL NULL, which arrives as DBNull.
            var scal = DBManager.ExecuteScalar("SELECT MAX(CollectedOn) FROM unfollowboards WHERE accountID=@accountID", new Dictionary<string, object>
             {
                {"accountID", accountID}
            });
            // A DBNull value falls back to the current time, so the date bound is never DBNull.
            if (scal != DBNull.Value)
                return Convert.ToDateTime(scal);
            return DateTime.Now;
        }

        /// <summary>
        /// getting the maximum id of boards from any table
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="ISpostingpin"></param>
        /// <returns></returns>
        public static int GetUnFollowBoardMaxID(int accountID, bool ISpostingpin)
        {
            // The flag picks the table. Non-posting mode looks at unfollowboards and counts only
            // visible, unposted rows, while posting mode takes the highest id in followboards with
            // no hide or posted filter.
            if (!ISpostingpin)
            {
                var scal = DBManager.ExecuteScalar("SELECT MAX(id) FROM unfollowboards WHERE accountid=@accountID  AND ishide = 0 AND Posted = 0", new Dictionary<string, object>
                {
                    {"accountID", accountID}
                });
                // MAX over no matching rows yields SQL NULL, which arrives as DBNull and is turned
                // into 0. With a bound of 0, the id<=@startid query returns nothing.
                if (scal != DBNull.Value)
                    return Convert.ToInt32(scal);
                return 0;
            }
            else
            {
                var scal = DBManager.ExecuteScalar("SELECT MAX(id) FROM followboards WHERE accountid=@accountID", new Dictionary<string, object>
                {
                    {"@accountID", accountID}
                });
                if (scal != DBNull.Value)
                    return Convert.ToInt32(scal);
                return 0;
            }
        }

        /// <summary>
        /// Get all the details of 'unfollowboards' from table id and url.used for verification of board
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="tableboardid"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Pinterest.Board GetUnFollowExistBoardFromID(int accountID, int tableboardid, string url)
        {
            // A board is looked up here by its table id plus URL, not by boardid, so it also finds
            // rows whose boardid was never filled in.
            var cmdText = "SELECT * FROM unfollowboards WHERE accountid=@accountID AND tableboardid=@tableboardid AND url=@url";
            var board = new Pinterest.Board();
            using (var conn = DBManager.GetConnection())
            {
                using (var cmd = new SQLiteCommand(cmdText, conn))
                {
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    cmd.Parameters.AddWithValue("tableboardid", tableboardid);
                    cmd.Parameters.AddWithValue("url", url);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // If several rows match, each read replaces the previous result, so
                            // the last row returned wins.
                            while (reader.Read())
                            {
                                board = GetUnFollowBoardWithStatus(reader);
                            }
                        }
                        // With no match, the caller gets a new Board with default fields, not
                        // null. Callers need to check its fields to tell a miss from a hit.
                        return board;
                    }
                }
            }
        }

        /// <summary>
        /// Get the details of 'unfollowboards'
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Pinterest.Board GetUnFollowBoardWithStatus(SQLiteDataReader reader)
        {
            // Every column is copied only when it holds a value, so a NULL column leaves the Board
            // property at its default. Each column name must exist in the result set, because the
            // reader's string indexer throws for an unknown name.
            var board = new Pinterest.Board();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                board.BoardId = reader["boardid"].ToString();
            if (reader["url"] != null && reader["url"] != DBNull.Value)
                board.BoardUrl = reader["url"].ToString();
            if (reader["creatorurl"] != null && reader["creatorurl"] != DBNull.Value)
                board.CreatorUrl = reader["creatorurl"].ToString();
            if (reader["createrfirstname"] != null && reader["createrfirstname"] != DBNull.Value)
                board.CreaterFirstName = reader["createrfirstname"].ToString();
            if (reader["createrlastname"] != null && reader["createrlastname"] != DBNull.Value)
                board.CreaterLastName = reader["createrlastname"].ToString();
            if (reader["collaboratorscount"] != null && reader["collaboratorscount"] != DBNull.Value)
                board.CollaboratorCount = Convert.ToInt32(reader["collaboratorscount"]);
            if (reader["followerscount"] != null && reader["followerscount"] != DBNull.Value)
                board.FollowersCount = Convert.ToInt32(reader["followerscount"]);
            if (reader["pincount"] != null && reader["pincount"] != DBNull.Value)
                board.PinsCount = Convert.ToInt32(reader["pincount"]);
            if (reader["createddate"] != null && reader["createddate"] != DBNull.Value)
                board.CreatedDate = Convert.ToDateTime(reader["createddate"]);
            if (reader["privacy"] != null && reader["privacy"] != DBNull.Value)
                board.Privacy = reader["privacy"].ToString();
            if (reader["id"] != null && reader["id"] != DBNull.Value)
                board.ID = Convert.ToInt32(reader["id"]);
            if (reader["imagethumbnail"] != null && reader["imagethumbnail"] != DBNull.Value)
                board.FollowImageUrl = reader["imagethumbnail"].ToString();
            // accountid goes through ToString before Convert.ToInt32, so a stored numeric string
            // or integer both parse. Text that is not a number would throw.
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                board.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            if (reader["name"] != null && reader["name"] != DBNull.Value)
                board.BoardName = reader["name"].ToString();
            if (reader["description"] != null && reader["description"] != DBNull.Value)
                board.Description = reader["description"].ToString();
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
                board.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            if (reader["tableboardid"] != null && reader["tableboardid"] != DBNull.Value)
                board.TableBoardID = Convert.ToInt32(reader["tableboardid"]);
            if (reader["postedOn"] != null && reader["postedOn"] != DBNull.Value)
                board.PostedOn = Convert.ToDateTime(reader["postedOn"]);
            if (reader["IsHide"] != null && reader["IsHide"] != DBNull.Value)
                board.IsHide = Convert.ToBoolean(reader["IsHide"]);
            if (reader["Posted"] != null && reader["Posted"] != DBNull.Value)
                board.Posted = Convert.ToBoolean(reader["Posted"]);

            if (reader["autounfollow"] != null && reader["autounfollow"] != DBNull.Value)
                board.AutoUnfollow = Convert.ToBoolean(reader["autounfollow"]);

            // type is parsed with Enum.Parse from the stored text, which accepts either a TaskType
            // member name or its numeric form. A name that is not in TaskType throws, and the
            // exception ends the whole read.
            if (reader["type"] != null && reader["type"] != DBNull.Value)
                board.Type = (TaskType)Enum.Parse(typeof(TaskType), reader["type"].ToString());
            return board;
        }

        /// <summary>
        /// Get the unfollow board from table id
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="boardID"></param>
        /// <returns></returns>
        public static Pinterest.Board GetUnFollowBoardFromID(int accountID, string boardID)
        {
            // Matches on account and boardid. It maps rows with the
            // GetUnFollowBoard(SQLiteDataReader) overload rather than GetUnFollowBoardWithStatus.
            var cmdText = "SELECT * FROM unfollowboards WHERE accountid=@accountID AND boardid=@boardID";
            var board = new Pinterest.Board();
            using (var conn = DBManager.GetConnection())
            {
                using (var cmd = new SQLiteCommand(cmdText, conn))
                {
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    cmd.Parameters.AddWithValue("boardID", boardID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // As with the table-id lookup, the last matching row wins, and no
                            // match returns a new, default Board.
                            while (reader.Read())
                            {
                                board = GetUnFollowBoard(reader);
                            }
                        }
                        return board;
                    }
                }
            }
        }

        /// <summary>
        /// Check whether the 'unfollowboards' entry has lesser amount of pins and followers count than given
        /// to unfollow
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="boardID"></param>
        /// <param name="pinsCount"></param>
        /// <param name="followersCount"></param>
        /// <returns></returns>
        public static bool UnfollowBoardIsLessOrNot(int accountID, string boardID, int pinsCount, int followersCount)
        {
            try
            {
                // A limit of 0 means "not set". With both limits set, a board must be below both.
                // With one set, only that one is checked. With neither, the method returns false.
                // Rows whose autounfollow is 1 never match.
                if (pinsCount != 0 && followersCount != 0)
                {
                    // The strict less-than comparisons mean that, for limits 100 pins and 50
                    // followers, a board with 99 pins and 49 followers matches, while one with
                    // exactly 100 pins does not.
                    return Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM unfollowboards WHERE accountid=@accountID AND boardid=@boardID AND pincount<@pinsCount AND followerscount<@followersCount AND (autounfollow ISNULL OR autounfollow=0)", new Dictionary<string, object>
                {
                    { "accountID", accountID },
                    { "boardID", boardID },
                    { "pinsCount", pinsCount },
                    { "followersCount", followersCount }
                })) > 0;
                }
                else if (pinsCount != 0 || followersCount != 0)
                {
                    // Example: pinsCount 50 with followersCount 0 comes here. A stored pincount of
                    // 30 satisfies 30 < 50, so the first value of the matching row is converted
                    // and tested above 0.
                    if (pinsCount != 0)
                    {
                        return Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM unfollowboards WHERE accountid=@accountID AND boardid=@boardID AND pincount<@pinsCount AND (autounfollow ISNULL OR autounfollow=0)", new Dictionary<string, object>
                    {
                        { "accountID", accountID },
                        { "boardID", boardID },
                        { "pinsCount", pinsCount }
                    })) > 0;
                    }
                    else if (followersCount != 0)
                    {
                        // Only the follower limit applies here, so the board's pin count is not
                        // looked at.
                        return Convert.ToInt32(DBManager.ExecuteScalar("SELECT * FROM unfollowboards WHERE accountid=@accountID AND boardid=@boardID AND  followerscount<@followersCount AND (autounfollow ISNULL OR autounfollow=0)", new Dictionary<string, object>
                    {
                        { "accountID", accountID },
                        { "boardID", boardID },
                        { "followersCount", followersCount }
                    })) > 0;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when both limits are 0, or when any query throws. Both cases read as "not
            // below the limits".
            return false;
        }

        /// <summary>
        /// Get the all unfollowusers
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="page"></param>
        /// <param name="pagesize"></param>
        /// <param name="accordingToPaging"></param>
        /// <param name="order"></param>
        /// <param name="ISpostingpin"></param>
        /// <param name="sortBy"></param>
        /// <returns></returns>
        public static List<UserInfo> GetUnFollowUser(int accountID, int page, int pagesize, string accordingToPaging, string order, bool ISpostingpin, bool sortBy = false)
        {
            // Mirrors GetUnFollowBoard on the unfollowusers table: same offset arithmetic based on
            // pagesize, same choice between the sort path and the id-bound path, and same
            // posting-mode switch to CollectedOn ordering and a CollectedOn bound.
            var orderClause = "ORDER BY id DESC";
            int boundMode = 0;
            int maximumid = 0;
            DateTime maximumdate = new DateTime();
            // For example, with a pagesize of 25, page 2 yields "LIMIT 25,25".
            int starting_point = ((page) - 1) * pagesize;
            int end_value = pagesize;
            if (ISpostingpin)
            {
                boundMode = 1;
                orderClause = "ORDER BY CollectedOn DESC";
                maximumdate = GetUnFollowUserMaxDate(accountID);
                maximumid = GetUnFollowUserMaxID(accountID, ISpostingpin);
            }
            else
            {
                maximumid = GetUnFollowUserMaxID(accountID, ISpostingpin);
            }
            string cmdText = "";
            if (sortBy)
            {
                // The column name is quoted and the direction narrowed to ASC, DESC or nothing
                // before they are joined into the SQL.
                cmdText = "SELECT * FROM unfollowusers WHERE accountID=@accountID AND Posted=0 AND ishide=0 ORDER BY " + QuoteOrderColumn(accordingToPaging) + " " + NormalizeOrderDirection(order) + " LIMIT " + starting_point + "," + end_value;
            }
            else if (boundMode == 0)
            {
                // The bound comes from GetUnFollowUserMaxID, read just before this query, so rows
                // added after that read are left out of this call.
                cmdText = "SELECT * FROM unfollowusers WHERE accountid=@accountID AND Posted=0 AND ishide=0 AND id<=@startid " + orderClause + " LIMIT " + starting_point + "," + end_value;
            }
            else if (boundMode == 1)
            {
                cmdText = "SELECT * FROM unfollowusers WHERE accountid=@accountID AND Posted=0 AND ishide=0 AND CollectedOn<=@startid " + orderClause + " LIMIT " + starting_point + "," + end_value;
            }
            var luser = new List<UserInfo>();
            using (var conn = DBManager.GetConnection())
            using (var cmd = new SQLiteCommand(cmdText, conn))
            {
                cmd.Parameters.AddWithValue("accountID", accountID);
                // In posting mode @startid is bound as a DateTime value, as in the board reader,
                // so it compares with CollectedOn in the form the provider stores it.
                if (ISpostingpin)
                    cmd.Parameters.AddWithValue("@startid", maximumdate);
                else
                    cmd.Parameters.AddWithValue("@startid", maximumid);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var user = GetUnFollowUser(reader);
                            luser.Add(user);
                        }
                    }
                    reader.Close();
                    return luser;
                }
            }
        }

        /// <summary>
        /// saving 'unfollowusers' from pinterest
        /// </summary>
        /// <param name="user"></param>
        /// <param name="autoFollow"></param>
        /// <returns></returns>
        public static int SaveUnFollowUsers(Pinterest.UserInfo user, bool autoFollow)
        {
            // Picks the largest non-empty avatar in the order xlarge, large, medium, then small.
            // Example: with xlarge empty and large set, the large URL is used. Small is taken as
            // it is, even when empty. The chosen URL is stored in the imagesmallurl column.
            string imgUrl = null;
            if (!String.IsNullOrEmpty(user.imagexlargeurl))

                imgUrl = user.imagexlargeurl;
            else if (!String.IsNullOrEmpty(user.imagelargeurl))

                imgUrl = user.imagelargeurl;
            else if (!String.IsNullOrEmpty(user.imagemediumurl))

                imgUrl = user.imagemediumurl;
            else
                imgUrl = user.imagesmallurl;

            string cmdText;
            // Existence is checked per user and account, and the UPDATE below matches on both as
            // well. Setting autoFollow always routes to the update.
            if (!IsUnFollowUserExisting(user.UserID, user.AccountID) && !autoFollow)
            {
                cmdText = "INSERT INTO unfollowusers(firstname,lastname,username,url,userid,boardid,accountid,imagesmallurl,Posted,postedOn,isError,ErrorName,IsHide,CollectedOn,bio,accounttype,createdate,pinscount,followingcount,followerscount,boardscount,likescount) VALUES(@firstName,@lastName,@userName,@url,@userID,@boardID,@accountID,@imageSmallUrl,@Posted,@postedOn,@isError,@ErrorName,@IsHide,@CollectedOn,@Bio,@AccountType,@CreateDate,@PinsCount,@FollowingCount,@FollowersCount,@BoardsCount,@LikesCount);";
            }
            else
            {
                // Rewrites all profile fields and counts, and sets CollectedOn to now, on the row
                // with this userid and accountid.
                cmdText = "Update unfollowusers SET firstname=@firstName,lastname=@lastName,username=@userName,url=@url,userid=@userID,boardid=@boardID,accountid=@accountID,imagesmallurl=@imageSmallUrl,Posted=@Posted,postedOn=@postedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,CollectedOn=@CollectedOn,bio=@Bio,accounttype=@AccountType,createdate=@CreateDate,pinscount=@PinsCount,followingcount=@FollowingCount,followerscount=@FollowersCount,boardscount=@BoardsCount,likescount=@LikesCount WHERE userid=@userID AND accountid=@accountID";
            }

            try
            {
                // ErrorName comes from Globals.ErrorName rather than from the user. The parameter
                // keys are matched against the @names in whichever statement was chosen.
                int noRowAffected = DBManager.ExecuteNonQuery(cmdText, new Dictionary<string, object>
                {
                    {"userName", user.UserName},
                    {"firstName", user.FirstName},
                    {"lastName", user.LastName},
                    {"url", user.UserUrl},
                    {"userID", user.UserID},
                    {"boardID", user.BoardID},
                    {"imageSmallUrl", imgUrl},
                    {"type", user.Type},
                    {"accountID", user.AccountID},
                    {"CollectedOn", DateTime.Now},
                    {"Posted", user.Posted},
                    {"postedOn", user.PostedOn},
                    {"isError", user.IsError},
                    { "ErrorName", Globals.ErrorName},
                    {"IsHide", user.IsHide},
                    {"Bio", user.Bio},
                    {"AccountType", user.AccountType},
                    {"CreateDate", user.CreateDate},
                    {"PinsCount", user.PinsCount},
                    {"FollowingCount", user.FollowingCount},
                    {"FollowersCount", user.FollowersCount},
                    {"BoardsCount", user.BoardsCount},
                    {"LikesCount", user.LikesCount}
                });
                if (noRowAffected > 0)
                    return noRowAffected;
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// check the existance of unfollowuser
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="accountid"></param>
        /// <returns></returns>
        public static bool IsUnFollowUserExisting(string userId, int accountid)
        {
            // COUNT(id) counts every matching row, also one whose boardid is NULL. Exceptions are
            // reported as false.
            var cmdText = "SELECT COUNT(id) FROM unfollowusers WHERE userid=@userId AND accountid=@accountid";
            try
            {
                if (Convert.ToInt32(DBManager.ExecuteScalar(cmdText, new Dictionary<string, object>
                {
                    {"userId", userId},
                    {"accountid", accountid.ToString()}
                })) > 0)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// get the numbers of unposted unfollow users
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static int GetUnpostedUserUnFollowCount(int accountID)
        {
            // Counts every unposted row for the account, hidden ones included. Errors are not
            // caught here.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM unfollowusers WHERE accountid=@accountID AND posted=0", new Dictionary<string, object>
            {
                {"accountID", accountID},
            }));
        }

        /// <summary>
        /// Get the latest CollectedOn of the account's 'unfollowusers'
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static DateTime GetUnFollowUserMaxDate(int accountID)
        {
            // Same scalar read as GetUnFollowBoardMaxDate, run on unfollowusers.
            var scal = DBManager.ExecuteScalar("SELECT MAX(CollectedOn) FROM unfollowusers WHERE accountid=@accountID", new Dictionary<string, object>
             {
                {"accountID", accountID}
            });
            // DBNull falls back to the current time, so the date bound is never DBNull.
            if (scal != DBNull.Value)
                return Convert.ToDateTime(scal);
            return DateTime.Now;
        }

        /// <summary>
        /// Turns the caller's sort column into a double-quoted SQLite identifier so it cannot end
        /// the ORDER BY clause early.
        /// </summary>
        private static string QuoteOrderColumn(string column)
        {
            // Trims the name and doubles any embedded double quote, so name becomes "name" and a"b
            // becomes "a""b". The result is always read as a single column identifier.
            return "\"" + (column ?? string.Empty).Trim().Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Lets only the words ASC and DESC into the SQL, in any letter case and with surrounding
        /// spaces trimmed.
        /// </summary>
        private static string NormalizeOrderDirection(string direction)
        {
            var value = (direction ?? string.Empty).Trim();
            // For example, " desc " and "Desc" both return DESC.
            if (string.Equals(value, "DESC", StringComparison.OrdinalIgnoreCase))
                return "DESC";
            if (string.Equals(value, "ASC", StringComparison.OrdinalIgnoreCase))
                return "ASC";
            // Any other value yields no direction keyword, so SQLite falls back to its default
            // ascending order.
            return string.Empty;
        }
    }
}
