/*
 * Reads and writes the local SQLite tables behind board following, user following, repin sources,
 * follow keywords and followers, all as static methods on the shared Manager class. Each method
 * opens its own connection through DBManager or passes a query and a parameter dictionary to
 * DBManager's helpers, so no state is held between calls. Saves first check whether a matching row
 * exists and then choose an insert or an update, or skip the write. The user-queue readers come in
 * matched sets: a count, a maximum id or maximum QueuedOn, and a page query that all use the same
 * filters, so a page lines up with its counts and bounds. GetBoardChart collapses posted follows
 * into one count per day for charts.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static PinFlux.Pinterest;
using System.Linq;
using System.Windows.Forms;
namespace PinFlux
{
    public partial class Manager
    {
        /// <summary>
        /// Builds one row per calendar day of successful follows (Posted = 1, no error) for one
        /// account, taken from followboards for BoardFollow and from followusers for UserFollow.
        /// Passing "0" as either date drops the date filter and covers all time. Otherwise both
        /// dates must be in MM/dd/yyyy form, or ParseExact throws a FormatException before any
        /// query runs.
        /// </summary>
        public static List<ChartData> GetBoardChart(int accountID, string startDate,string endDate, TaskType boardOrUser)
        {
            List<ChartData> list = new List<ChartData>();
            string query = "";
            string sdate = null;
            string edate = null;
            if (boardOrUser == TaskType.BoardFollow)
            {
                if (startDate == "0" || endDate == "0")
                {
                    query = "SELECT postedOn, Posted, COUNT(posted) as datebypost FROM followboards WHERE IsError=0 AND accountid =@accountID AND Posted = 1  GROUP BY DATE(postedOn);";
                }
                else
                {
                    // The picker's MM/dd/yyyy text is re-emitted as yyyy-MM-dd so that BETWEEN
                    // compares it in the same year-first order that the stored postedOn values
                    // use; the end is the day after the last, since every stored time of the last
                    // day sorts after its bare date.
                    DateTime fdate = DateTime.ParseExact(startDate, "MM/dd/yyyy", null);
                    DateTime todate = DateTime.ParseExact(endDate, "MM/dd/yyyy", null);
                    sdate = fdate.ToString("yyyy-MM-dd");
                    edate = todate.AddDays(1).ToString("yyyy-MM-dd");
                    query = "SELECT postedOn, Posted, COUNT(posted) as datebypost FROM followboards WHERE IsError=0 AND postedOn BETWEEN @startDate AND @endDate AND accountid =@accountID AND Posted = 1  GROUP BY DATE(postedOn);";

                }
            }
            else if(boardOrUser == TaskType.UserFollow)
            {
                if (startDate == "0" || endDate == "0")
                {
                    query = "SELECT postedOn, Posted, COUNT(posted) as datebypost FROM followusers WHERE isError=0 AND accountid =@accountID AND Posted = 1  GROUP BY DATE(postedOn);";
                }
                else
                {
                    DateTime fdate = DateTime.ParseExact(startDate, "MM/dd/yyyy", null);
                    DateTime todate = DateTime.ParseExact(endDate, "MM/dd/yyyy", null);
                    sdate = fdate.ToString("yyyy-MM-dd");
                    edate = todate.AddDays(1).ToString("yyyy-MM-dd");
                    query = "SELECT postedOn, Posted, COUNT(posted) as datebypost FROM followusers WHERE isError=0 AND postedOn BETWEEN @startDate AND @endDate AND accountid =@accountID AND Posted = 1  GROUP BY DATE(postedOn);";

                }
            }
                using (SQLiteConnection conn = DBManager.GetConnection())
                {
                // Both date parameters are always bound; in the all-time queries they stay null
                // and are simply not referenced.
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("accountID", accountID);
                cmd.Parameters.AddWithValue("startDate", sdate);
                cmd.Parameters.AddWithValue("endDate", edate);
                using (SQLiteDataReader sqLiteDataReader = cmd.ExecuteReader())
                    {
                        if (sqLiteDataReader.HasRows)
                        {
                            while (sqLiteDataReader.Read())
                            {
           
                                ChartData data = new ChartData();
                                // Because the rows are grouped by DATE(postedOn), this postedOn
                                // comes from one row of the day's group, and datebypost is that
                                // day's count.
                                data.Date = Convert.ToDateTime(sqLiteDataReader["postedOn"]);
                                data.Following = Convert.ToInt32(sqLiteDataReader["datebypost"]);
                                list.Add(data);
                            }
                        }
                    }
                }


            return list;
        }
        /// <summary>
        /// Inserts or updates a followboards row using every timestamp exactly as carried on the
        /// Board object, unlike SaveFollowBoardSetting, which stamps the current time. The method
        /// returns the number of affected rows, or 0 when nothing changed or the write threw.
        /// </summary>
        public static int SaveFollowBoardWithOwnTimes(Board board,bool lockit)
        {
            string query;
            // An insert only happens when no row has this BoardId and lockit is false. With lockit
            // true the UPDATE runs even for an unknown board, matches no row and makes the method
            // return 0.
            if (!Manager.IsFollowBoardExisting(board.BoardId) && !lockit)
            {
                query = "INSERT INTO followboards(name,boardid,boardname,accountid,imagethumbnail,tableboardid,Posted,postedOn,queuedOn,isError,IsHide,IsQueued,CollectedOn,autoqueue,ErrorName,creatorname,createrusername,pincount,privacy,isAutoPosted) VALUES(@name,@boardID,@boardUrl,@accountID,@imagethumbnail,@tableBoardID,@Posted,@postedOn,@queuedOn,@isError,@IsHide,@IsQueued,@CollectedOn,@autoQueue,@ErrorName,@creatorname,@createrusername,@pincount,@privacy,@isAutoPosted); ";

            }
            else
            {
                // The update matches on boardid alone and not on account, so every row sharing
                // that BoardId is overwritten.
                query = "Update followboards SET name=@name,boardid=@boardID,boardname=@boardUrl,accountid=@accountID,imagethumbnail=@imagethumbnail,tableboardid=@tableBoardID,Posted=@Posted,postedOn=@postedOn,queuedOn=@queuedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,IsQueued=@IsQueued,CollectedOn=@CollectedOn,autoqueue=@autoQueue,creatorname=@creatorname,createrusername=@createrusername,pincount=@pincount,privacy=@privacy,isAutoPosted=@isAutoPosted WHERE boardid=@boardID";

            }
            try
            {
                int rowsAffected = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                        {"name", board.FollowName},
                        {"boardID", board.BoardId},
                        {"tableBoardID", board.TableBoardID} ,
                        {"imagethumbnail", board.FollowImageUrl },
                        {"boardUrl", board.BoardName},
                        {"accountID", board.AccountID},
                        {"CollectedOn", board.CollectedOn },
                        {"autoQueue", board.AutoQueue },
                        {"Posted", board.Posted  },
                        {"postedOn", board.PostedOn},
                        {"queuedOn", board.QueuedOn  },
                        {"isError", board.IsError },
                        {"ErrorName", board.ErrorName  },
                        {"IsHide", board.IsHide  },
                        {"IsQueued", board.IsQueued  },
                        {"creatorname", board.CreaterFirstName },
                        {"createrusername", board.CreatorUrl  },
                        {"pincount", board.PinsCount  },
                        {"privacy", board.Privacy  },
                     {"isAutoPosted", board.isAutoPosted }});

                if (rowsAffected > 0)
                    return rowsAffected;

            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

    
        /// <summary>
        /// Same insert-or-update choice as SaveFollowBoardWithOwnTimes, but CollectedOn, postedOn and
        /// queuedOn are all set to one shared DateTime.Now, so a save always marks the board as
        /// collected, posted and queued at the moment of the call.
        /// </summary>
        public static int SaveFollowBoardSetting(Board board,bool lockit)
        {
             string query;
            if (!Manager.IsFollowBoardExisting(board.BoardId) && !lockit)
            {
                query = "INSERT INTO followboards(name,boardid,boardname,accountid,imagethumbnail,tableboardid,Posted,postedOn,queuedOn,isError,IsHide,IsQueued,CollectedOn,autoqueue,ErrorName,creatorname,createrusername,pincount,privacy,isAutoPosted) VALUES(@name,@boardID,@boardUrl,@accountID,@imagethumbnail,@tableBoardID,@Posted,@postedOn,@queuedOn,@isError,@IsHide,@IsQueued,@CollectedOn,@autoQueue,@ErrorName,@creatorname,@createrusername,@pincount,@privacy,@isAutoPosted); ";

            }
            else
            {
                query = "Update followboards SET name=@name,boardid=@boardID,boardname=@boardUrl,accountid=@accountID,imagethumbnail=@imagethumbnail,tableboardid=@tableBoardID,Posted=@Posted,postedOn=@postedOn,queuedOn=@queuedOn,isError=@isError,ErrorName=@ErrorName,IsHide=@IsHide,IsQueued=@IsQueued,CollectedOn=@CollectedOn,autoqueue=@autoQueue,creatorname=@creatorname,createrusername=@createrusername,pincount=@pincount,privacy=@privacy,isAutoPosted=@isAutoPosted WHERE boardid=@boardID";
                
            }
            try
            {
                // Reading the clock once keeps the three timestamps identical. Three separate
                // DateTime.Now reads could differ by a few ticks.
                DateTime currenttimeandDate = DateTime.Now;
                int rowsAffected = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                        {"name", board.FollowName},
                        {"boardID", board.BoardId},
                        {"tableBoardID", board.TableBoardID} ,
                        {"imagethumbnail", board.FollowImageUrl },
                        {"boardUrl", board.BoardName},
                        {"accountID", board.AccountID},
                        {"CollectedOn", currenttimeandDate },
                        {"autoQueue", board.AutoQueue },
                        {"Posted", board.Posted  },
                        {"postedOn", currenttimeandDate},
                        {"queuedOn", currenttimeandDate  },
                        {"isError", board.IsError },
                        {"ErrorName", board.ErrorName  },
                        {"IsHide", board.IsHide  },
                        {"IsQueued", board.IsQueued  },
                        {"creatorname", board.CreaterFirstName },
                        {"createrusername", board.CreatorUrl  },
                        {"pincount", board.PinsCount  },
                        {"privacy", board.Privacy  },
                     {"isAutoPosted", board.isAutoPosted }});

                if (rowsAffected > 0)
                    return rowsAffected;

            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Removes one repin source URL row from repinurl for the given board and account; the
        /// followboards table is not touched.
        /// </summary>
        public static void DeleteRepinUrl(string url, int boardID,int accountID)
        {
            DBManager.ExecuteNonQuery("DELETE FROM repinurl WHERE url=@url AND boardid=@boardID AND accountid=@accountID", new Dictionary<string, object>
                    {
                    {"url", url },
                    {"boardID", boardID },
                    {"accountID", accountID },
                    });
        }
        /// <summary>
        /// Lists the stored repin or follow source paths for a board and task type, in whatever
        /// order SQLite returns them. The result is empty, not null, when nothing matches.
        /// </summary>
        public static List<string> GetRepinUrl(int boardId, int accountID,TaskType taskType)
        {
            string query = "SELECT url FROM repinurl WHERE boardid=@boardID AND type=@taskType";
            List<string> list = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {                
                SQLiteCommand sqLiteCommand = new SQLiteCommand(query, connection);
                sqLiteCommand.Parameters.AddWithValue("boardID", boardId);
                sqLiteCommand.Parameters.AddWithValue("taskType", taskType);
                using (SQLiteDataReader dataReader = sqLiteCommand.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            list.Add(dataReader["url"].ToString());
                            
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Stores board paths for a board, where each entry may be a full URL or a path relative to
        /// the site root. Entries already stored for the same board, account and type are skipped.
        /// </summary>
        public static void SaveUserBoardUrl(List<string> repinurl, int boardID, int accountID,int selectPinCount, TaskType manageType)
        {
            string query = "INSERT INTO repinurl(boardid,url,accountid,selectpincount,type)VALUES(@boardID,@url,@accountID,@selectPinCount,@type)";
            System.Text.StringBuilder pathBuilder = new System.Text.StringBuilder();
            Uri baseUri = new Uri("https://www.pinterest.com/");

            
            SearchPinsInfo searchPinsInfo = new SearchPinsInfo();
            foreach (var item in repinurl)
            {
                Uri uri = new Uri(baseUri, item);
                pathBuilder.Append(uri.AbsolutePath??"");

                string path = null;
                string[] segments = null;


                path = pathBuilder.ToString();
                char[] split = { '/' };
                // The path starts with '/', so index 0 of the split is empty and indexes 1 and 2
                // hold the user and board segments. For "/someuser/recipes/" the stored value is
                // "someuser/recipes". A path with fewer than two segments makes index 2 throw.
                segments = path.Split(split);
                searchPinsInfo.BoardName = segments[1] + "/" + segments[2];
                // The builder is reused across iterations, so clearing it here stops the next URL
                // from being appended onto this one.
                pathBuilder.Clear();

                if (!IsBoardUrlExisting(searchPinsInfo.BoardName, boardID, accountID, manageType))
                {
                    DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                    {"boardID", boardID },
                    {"url", searchPinsInfo.BoardName },
                    {"accountID", accountID },
                    {"selectPinCount", selectPinCount},
                    {"@type", manageType},
                    });
                }
            }


        }
        /// <summary>
        /// Duplicate check for repinurl, keyed on url, board, account and task type together. The
        /// same path may therefore be stored once per type and per board.
        /// </summary>
        public static bool IsBoardUrlExisting(string url, int boardID, int accountID, TaskType manageType)
        {
            string query = "SELECT COUNT(url) FROM repinurl WHERE url=@url AND boardid=@boardID AND accountid=@accountID AND type=@manageType";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
            {
            {"url", url },
                {"boardID", boardID },
                {"accountID", accountID  },
                {"manageType", manageType }
            })) > 0;
        }
        /// <summary>
        /// Validates and stores full board URLs, keeping only the "user/board" part. The first
        /// invalid entry shows a warning and returns at once, so entries before it stay saved and
        /// entries after it are never processed.
        /// </summary>
        public static void SaveBoardUrl(List<string> repinurl, int boardID, int accountID, int selectPinCount,TaskType manageType)
        {
            string query = "INSERT INTO repinurl(boardid,url,accountid,selectpincount,type)VALUES(@boardID,@url,@accountID,@selectPinCount,@type)";
            System.Text.StringBuilder pathBuilder = new System.Text.StringBuilder();

            SearchPinsInfo searchPinsInfo = new SearchPinsInfo();
            foreach (var item in repinurl)
            {
                string url = "";
                if (item.Contains("https://www.pinterest.com"))
                {
                    url = item.Remove(0, 25);
                }
                else if (item.Contains("https://in.pinterest.com"))
                {
                    url = item.Remove(0, 24);
                }
                else if (item.Contains("https://ru.pinterest.com"))
                {
                    url = item.Remove(0, 24);
                }
                else if (item.Contains("pinterest.com"))
                {
                    url = item.Remove(0, 24);

                }
                else
                {
                   
                    MessageBox.Show("You have entered an invalid Pinterest Board URL. Please enter a valid URL.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                pathBuilder.Append(url ?? "");

                string path = null;
                string[] segments = null;


                path = pathBuilder.ToString();
                char[] split = { '/' };
                segments = path.Split(split);
                pathBuilder.Clear();
                // A first path segment made only of digits is rejected. All returns true for an
                // empty string, so an empty segment, as in a doubled slash after the host, is
                // rejected too.
                if (segments[1].All(char.IsDigit)) {
                    MessageBox.Show("You have entered an invalid Pinterest Board URL. Please enter a valid URL.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;

                }
                if (segments.Length > 2)
                    searchPinsInfo.BoardName = segments[1] + "/" + segments[2];
                else
                    searchPinsInfo.BoardName = segments[1] + "/";

                if (!IsBoardUrlExisting(searchPinsInfo.BoardName, boardID, accountID, manageType))
                {
                    DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                    {"boardID", boardID },
                    {"url", searchPinsInfo.BoardName },
                    {"accountID", accountID },
                    {"selectPinCount", selectPinCount},
                    {"@type", manageType},
                    });
                }
            }
        }

        /// <summary>
        /// Loads every stored follower row for one account through GetFollower, in table order. The
        /// list is empty when the account has none.
        /// </summary>
        public static List<Followers> GetFollowers(int accountid)
        {
            string query = "SELECT * FROM followers WHERE accountid=@accountid";
            List<Followers> followers = new List<Followers>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmm = new SQLiteCommand(query, conn);
                cmm.Parameters.AddWithValue("accountid", accountid);
                using (SQLiteDataReader reader = cmm.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Followers follower = GetFollower(reader);
                            followers.Add(follower);
                            follower = null;
                        }
                    }
                    reader.Close();
                }
            }

            return followers;
        }
        /// <summary>
        /// Matches on both user id and account, so the same user may be recorded once under each
        /// account.
        /// </summary>
        public static bool IsFollowerExisting(int AccountID, string userid)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM followers WHERE userid=@userid AND accountid=@AccountID", new Dictionary<string, object>
            {
                {"AccountID", AccountID},
                {"userid", userid}


            })) > 0;
        }
        /// <summary>
        /// Records a follower only when it is not already stored for this account and lockit is
        /// true. A duplicate, lockit false or a failed insert all return 0. Otherwise the affected
        /// row count is returned.
        /// </summary>
        public static int SaveFollowers(Followers user, int accountid, bool lockit)
        {
            if (!IsFollowerExisting(accountid, user.Userid))
            {
                if (lockit)
                {
                    string query = "INSERT INTO followers(accountid,userid) VALUES(@accountid,@userid);";
                    try
                    {
                        int rowsAffected = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                        {"accountid", accountid},
                        {"userid", user.Userid }

                    });

                        if (rowsAffected > 0)
                            return rowsAffected;

                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Inserts every keyword, lowercased, as its own row tagged with board, account and task
        /// type. No duplicate check is made, so saving the same list twice stores each keyword
        /// twice.
        /// </summary>
        public static void SaveFollowKeywords(List<string> keywords, int boardid, int accountid,TaskType follow)
        {
            string query = "INSERT INTO followkeyword (keywords,accountid,boardid,type) VALUES(@keywords,@accountID,@boardID,@follow)";
            foreach (var item in keywords)
            {
                DBManager.ExecuteNonQuery(query, new Dictionary<string, object>
                    {
                {"keywords", item.ToLower() },
                {"accountID",accountid},
                {"boardID",boardid },
                {"follow",follow }
                    });
            }
        }

        /// <summary>
        /// Returns every keyword stored for the board across all accounts and task types, exactly
        /// as saved, which means lowercased.
        /// </summary>
        public static List<string> GetLikeingKeyword(int BoardId)
        {
            string query = "SELECT keywords FROM followkeyword WHERE boardid=@BoardId";
            List<string> keywords = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand sqLiteCommand = new SQLiteCommand(query, connection);
                sqLiteCommand.Parameters.AddWithValue("BoardId", BoardId);
                using (SQLiteDataReader dataReader = sqLiteCommand.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            keywords.Add(dataReader["keywords"].ToString());
                        }
                    }
                }
            }
            return keywords;
        }

        /// <summary>
        /// Picks the next user to follow for a board: the unposted, error-free, visible row that is
        /// queued or auto-queued, joined with the board's autopost settings of the given type. The
        /// earliest QueuedOn wins. It returns null when IspostingPin is false or nothing qualifies.
        /// </summary>
        public static UserInfo GetFollowUser(int boardID, bool IspostingPin, TaskType tasktype)
        {
            if (IspostingPin)
            {
                string query = "SELECT * FROM followusers INNER JOIN autopost ON followusers.boardid=autopost.boardid WHERE (followusers.IsQueued=@isQueued OR followusers.autoqueue=1) AND followusers.boardid=@boardID AND followusers.posted = 0 AND followusers.isError = 0 AND followusers.IsHide = 0 AND autopost.type=@taskType ORDER BY followusers.QueuedOn LIMIT 1";

                using (SQLiteConnection conn = DBManager.GetConnection())
                {
                    SQLiteCommand cmd = new SQLiteCommand(query, conn);
                    cmd.Parameters.AddWithValue("boardID", boardID);
                    // IsQueued is bound as 1, so a row qualifies through either an explicit queue
                    // flag or autoqueue = 1.
                    cmd.Parameters.AddWithValue("isQueued", 1);
                    cmd.Parameters.AddWithValue("taskType", tasktype);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            return GetFollowUsers(reader);
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Picks the next user to unfollow for an account: a followed row (posted = 1) that is
        /// hidden, error-free and not yet unfollowed, where a NULL isUnfollowed counts as not yet,
        /// and whose postedOn is at least certaintime minutes ago. Only follow users of the local
        /// board boardID with autopost settings of the given type are considered, and the earliest
        /// postedOn comes first. It returns null when nothing matches.
        /// </summary>
        public static UserInfo GetUnFollowUser(int boardID, TaskType tasktype, int accountID,int certaintime)
        {
            DateTime tm = DateTime.Now;
            DateTime cutoff = tm.AddMinutes(-certaintime);
            string query = "SELECT * FROM followusers INNER JOIN autopost ON followusers.boardid=autopost.boardid WHERE followusers.postedOn<=@currentTime AND followusers.boardid=@boardID AND autopost.accountid=@accountID AND  followusers.posted = 1 AND followusers.IsError = 0 AND followusers.IsHide = 1 AND (followusers.isUnfollowed is NULL OR followusers.isUnfollowed = 0) AND autopost.type=@taskType ORDER BY followusers.postedOn LIMIT 1";
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                
                cmd.Parameters.AddWithValue("accountID", accountID);
                cmd.Parameters.AddWithValue("boardID", boardID);
                cmd.Parameters.AddWithValue("taskType", tasktype);
                cmd.Parameters.AddWithValue("currentTime",cutoff);
                

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        return GetFollowUserWithAutoPost(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one page of followusers for an account, in one of two views. The queued view
        /// (ISpostingpin true) shows queued or auto-queued rows, newest QueuedOn first. The pending
        /// view shows unposted, unqueued, visible rows, newest id first. Page numbers start at 1.
        /// </summary>
        public static List<UserInfo> GetFollowUser(int accountID, int page, int pagesize, bool ISpostingpin,bool ShowAll=false)
        {
            string order = "ORDER BY id DESC";
            int isQueued = 0;
            int startid = 0;
            DateTime maxQueuedOn = new DateTime();
            // The offset and limit both come from the pagesize argument. With a pagesize of 20,
            // page 3 skips 40 rows and returns up to 20.
            int beginIndex = (page - 1) * pagesize;
            if (ISpostingpin)
            {
                isQueued = 1;
                order = "ORDER BY QueuedOn DESC";
                // The newest QueuedOn at call time becomes the upper bound of the queued view.
                // With an empty queue GetFollowUserMaxDate returns DateTime.Now, so the bound
                // still admits every row.
                maxQueuedOn = GetFollowUserMaxDate(accountID);
                startid = GetFollowUserMaxID(accountID, ISpostingpin);
            }
            else
            {
                // For the pending view the bound is the highest matching id. When no row matches,
                // this is 0 and "id<=0" returns an empty page.
                startid = GetFollowUserMaxID(accountID, ISpostingpin);

            }
            string query = "";
            if (isQueued == 1) {

                // The flag, order and limit values are concatenated into the SQL as integers and
                // fixed strings. Only the account and the bound go through parameters. Unlike the
                // pending view, the queued view does not filter on Posted or ishide.
                query = "SELECT * FROM followusers WHERE isError=0 AND accountid=@accountID AND (IsQueued=" + isQueued + " OR autoqueue=1) AND QueuedOn<=@startid " + order + " LIMIT " + beginIndex + "," + pagesize;
            }
            else if (isQueued == 0)
            {
                query = "SELECT * FROM followusers WHERE isError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + isQueued + " AND autoqueue=0 AND ishide=0 AND id<=@startid " + order + " LIMIT " + beginIndex + "," + pagesize;
            }

            List<UserInfo> users = new List<UserInfo>();

            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("accountID", accountID);
                // The @startid placeholder takes a DateTime in the queued view and an integer id
                // in the pending view, matching the column each query compares it against.
                if (ISpostingpin) {
                    cmd.Parameters.AddWithValue("startid", maxQueuedOn);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@startid", startid);
                }
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            UserInfo user = GetFollowUser(reader);
                            users.Add(user);
                            user = null;
                        }
                    }
                    reader.Close();
                }
            }
            return users;

        }
        /// <summary>
        /// Checks whether the user already has a followusers row under this account on any board.
        /// The board id is not part of the match.
        /// </summary>
        public static bool IsUserExisting(int BoardID,int AccountID,string followUserID)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM followusers WHERE userid=@followUserID AND accountid=@AccountID", new Dictionary<string, object>
            {
                {"AccountID", AccountID},
                {"followUserID", followUserID}


            })) > 0;
        }

        /// <summary>
        /// Reads followeddate for one user on one board and account, converted with
        /// Convert.ToDateTime.
        /// </summary>
        public static DateTime GetFollowedTime(int boardID, int accountID, string userId)
        {
            string query = "SELECT followeddate from FollowUsers WHERE boardid=@boardID AND accountid=@accountID AND userid=@userId;";
            return Convert.ToDateTime(DBManager.ExecuteScalar(query, new Dictionary<string, object>
            {

                {"boardID", boardID},
                {"accountID",accountID },
                {"userId",  userId }

            }));
        }

        /// <summary>
        /// Reads the isfollowed value for one user on one board and account as an integer.
        /// </summary>
        public static int GetIsFollowing(int boardID, int accountID, string userId)
        {
            string query = "SELECT isfollowed from FollowUsers WHERE boardid=@boardID AND accountid=@accountID AND userid=@userId;";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>
            {

                {"boardID", boardID},
                {"accountID",accountID },
                {"userId",  userId }

            }));
        }
        /// <summary>
        /// Scans every error-free row of the board in id order and keeps only the last one read, so
        /// the result is the highest-id row. When the board has none, a new empty UserInfo is
        /// returned, not null.
        /// </summary>
        public static UserInfo GetFollowUser(int boardID)
        {
            string query = "SELECT * FROM followusers WHERE isError=0 AND boardid=@boardID ORDER BY id;";
            UserInfo user = new UserInfo();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("boardID", boardID);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            user = GetFollowUser(reader);
                        }
                    }
                }
            }
            return user;
        }

        /// <summary>
        /// Matches the user id across all accounts and boards, unlike IsUserExisting, which is
        /// limited to one account.
        /// </summary>
        public static bool IsFollowUserExisting(string userid)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT Count(id) FROM followusers WHERE userid=@userID", new Dictionary<string, object>
            {
                {"userID", userid}

            })) > 0;
        }
        /// <summary>
        /// Counts rows with the same filter as the pending page view, so it can serve as that
        /// view's total when working out page counts.
        /// </summary>
        public static int GetUnpostedUserFollowCount(int accountID)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM followusers WHERE isError=0 AND accountid=@accountID AND posted=0 AND IsQueued=0 AND autoqueue=0 AND IsHide=0", new Dictionary<string, object>
            {
                {"accountID", accountID }
            }));
        }
        /// <summary>
        /// Newest QueuedOn among queued or auto-queued rows, used as the queued view's upper bound.
        /// It falls back to DateTime.Now when the account has no such rows and MAX yields NULL.
        /// </summary>
        public static DateTime GetFollowUserMaxDate(int accountID)
        {
            var maxQueuedOn = DBManager.ExecuteScalar("SELECT MAX(QueuedOn) FROM followusers WHERE isError=0 AND accountid=@accountID AND (IsQueued=1 OR autoqueue=1)", new Dictionary<string, object>()
            {
            {"accountID", accountID  }
            });
            if (maxQueuedOn != DBNull.Value)
                return System.Convert.ToDateTime(maxQueuedOn);
            return DateTime.Now;
        }

        /// <summary>
        /// Counts with the same filter as the queued page view, giving that view's total.
        /// </summary>
        public static int GetFollowUserCountInQueued(int accountID)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM followusers WHERE isError=0 AND accountid=@accountID AND (IsQueued=1 OR autoqueue=1)", new Dictionary<string, object>
            {
                {"accountID", accountID  }
            }));
        }
        /// <summary>
        /// Highest id under whichever view's filter ISpostingpin selects: pending rows when false,
        /// queued or auto-queued rows when true. It returns 0 when MAX yields NULL.
        /// </summary>
        public static int GetFollowUserMaxID(int accountID, bool ISpostingpin)
        {
            if (!ISpostingpin)
            {
                var maxId = DBManager.ExecuteScalar("SELECT MAX(id) FROM followusers WHERE isError=0 AND accountid=@accountID AND ishide = 0 AND Posted = 0 AND IsQueued=0 AND autoqueue=0", new Dictionary<string, object>()
                {
                {"accountID", accountID  }
                });
                if (maxId != DBNull.Value)
                    return Convert.ToInt32(maxId);
                return 0;
            }
            else
            {
                var maxId = DBManager.ExecuteScalar("SELECT MAX(id) FROM followusers WHERE isError=0 AND accountid=@accountID  AND  (IsQueued=1 OR autoqueue=1)", new Dictionary<string, object>()
                {
                  {"accountID", accountID  }

                 });
                if (maxId != DBNull.Value)
                    return Convert.ToInt32(maxId);
                return 0;
            }
        }
        /// <summary>
        /// Returns the last row read for this account and user id, including rows marked as errors.
        /// When none exist, a new empty UserInfo is returned.
        /// </summary>
        public static UserInfo GetFollowUserFromID(int accountID, string userID)
        {
            string query = "SELECT * FROM followusers WHERE accountid=@accountID AND userid=@userID ";
            UserInfo user = new UserInfo();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    cmd.Parameters.AddWithValue("userID", userID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                user = GetFollowUser(reader);
                            }
                        }
                    }
                }
            }

            return user;
        }
        /// <summary>
        /// Same lookup as GetFollowUserFromID, except that rows with isError set are excluded. A
        /// user whose only row has an error therefore comes back as an empty UserInfo.
        /// </summary>
        public static UserInfo GetFollowUserFromUserID(int accountID, string userid)
        {
            string query = "SELECT * FROM followusers WHERE isError=0 AND userid=@userid AND accountid=@accountID";
            UserInfo user = new UserInfo();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("userid", userid);
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                user = GetFollowUser(reader);
                            }
                        }
                    }
                }
            }

            return user;
        }
        /// <summary>
        /// Latest postedOn among successful follows across all accounts. It falls back to
        /// DateTime.Now when no follow has been posted yet.
        /// </summary>
        public static DateTime GetPostFollowUserMaxDate()
        {
            var maxPostedOn = DBManager.ExecuteScalar("SELECT MAX(postedOn) FROM followusers WHERE  posted = 1 AND IsError=0", new Dictionary<string, object>()
            {
            });
            if (maxPostedOn != DBNull.Value)
                return System.Convert.ToDateTime(maxPostedOn);
            return DateTime.Now;
        }
    }
}
