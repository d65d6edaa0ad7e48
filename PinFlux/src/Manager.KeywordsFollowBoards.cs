/*
 * Static query helpers on the partial Manager class that read and write the local SQLite tables
 * behind scheduling. autopost rows hold each board's posting or follow schedule, keyword and
 * followkeyword hold search terms, and followboards holds collected boards that move from an
 * unposted pool to a queue and then to posted and hidden. Every reader opens its own connection
 * from DBManager.GetConnection inside a using block, binds named parameters, and hands each row to
 * a row-mapping helper such as GetFollowBoard(reader) or GetFollowBoardWithStatus. Inserts, deletes and
 * counts instead go through DBManager.ExecuteNonQuery and ExecuteScalar with a name-to-value
 * dictionary. Single-object lookups mostly keep the last row read and return an empty object
 * rather than null, while the queue lookups return null when nothing qualifies. The paged listing
 * first calls GetFollowBoardMaxDate or GetFollowBoardMaxID to get the bound it filters against.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace PinFlux
{
    public partial class Manager
    {
        /// <summary>
        /// Loads autopost settings for a task type. For BoardFollow, UserFollow and UserUnFollow
        /// the query filters on accountid; every other type filters on boardid. Both ids are bound
        /// either way. The loop keeps the last matching row, so with several matches only the final
        /// one read comes back. With no match, the freshly constructed UserInfo is returned, never
        /// null.
        /// </summary>
        public static Pinterest.UserInfo GetLoad(int boardID, int accountID, Manager.TaskType taskType)
        {
            string cmdText = "";
            switch (taskType)
            {
                case TaskType.BoardFollow:
                case TaskType.UserFollow:
                case TaskType.UserUnFollow:
                    {
                        cmdText = "SELECT autopost.accountid,autopost.boardid,autopost.minimumgap,autopost.maximumgap,autopost.certaintime,autopost.automatically,autopost.autoqueue,autopost.title,autopost.boarddescription,autopost.link FROM autopost  WHERE autopost.accountid=@accountID AND autopost.type=@tasktype;";
                        break;
                    }
                default:
                    cmdText = "SELECT autopost.accountid,autopost.boardid,autopost.minimumgap,autopost.maximumgap,autopost.certaintime,autopost.automatically,autopost.autoqueue,autopost.title,autopost.boarddescription,autopost.link FROM autopost  WHERE autopost.boardid=@boardID AND autopost.type=@tasktype;";
                    break;
            }
            Pinterest.UserInfo result = new Pinterest.UserInfo();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("boardID", boardID);
                command.Parameters.AddWithValue("accountID", accountID);
                command.Parameters.AddWithValue("tasktype", taskType);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result = Manager.GetLoad(reader);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs only a SELECT and writes nothing: it picks the board's autopost row with the
        /// earliest nextUpdatedOn and maps it with GetBoardNextUpdate. In SQLite, bare columns next to MIN()
        /// come from the row holding the minimum. An aggregate with no GROUP BY always yields
        /// exactly one row, so a board with no autopost rows still produces one row of NULL columns
        /// for GetBoardNextUpdate.
        /// </summary>
        public static Pinterest.Board GetNextUpdateOn(int ID)
        {
            string cmdText = "SELECT id,boardid,nextUpdatedOn, MIN(nextUpdatedOn) FROM autopost WHERE boardid=@ID";
            Pinterest.Board result = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("datenow", DateTime.Now);
                command.Parameters.AddWithValue("ID", ID);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result = Manager.GetBoardNextUpdate(reader);
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Collects every schedule that is due: autopost rows with automatically=1 whose
        /// nextUpdatedOn is strictly earlier than now. The inner join drops autopost rows whose
        /// boardid has no board row. A board with schedules of several types appears once per
        /// schedule. Each row is mapped by GetAutoPostSchedule, and with nothing due the list is empty.
        /// </summary>
        public static List<Pinterest.Board> GetPinsToPostOn()
        {
            string cmdText = "SELECT board.id,autopost.type,autopost.boardid,autopost.nextUpdatedOn,autopost.lastUpdated,autopost.minimumgap,autopost.maximumgap,autopost.accountid,autopost.automatically,autopost.certaintime FROM board INNER JOIN autopost ON board.id = autopost.boardid  WHERE autopost.nextUpdatedOn<@datenow AND autopost.automatically=1";
            List<Pinterest.Board> result = new List<Pinterest.Board>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("datenow", DateTime.Now);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Pinterest.Board item = Manager.GetAutoPostSchedule(reader);
                            result.Add(item);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the keywords text of the last matching keyword row for the board and type, or an
        /// empty string when there is none. The query has no ORDER BY, so which row is last is up
        /// to SQLite; GetBoardKeywords returns all of them instead.
        /// </summary>
        public static string GetBoardKeyword(int BoardId, Manager.TaskType taskType)
        {
            string cmdText = "SELECT keywords FROM keyword WHERE boardid=@BoardId AND keywordtype=@tasktype";
            string result = "";
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("BoardId", BoardId);
                command.Parameters.AddWithValue("tasktype", taskType);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result = reader["keywords"].ToString();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same query as GetBoardKeyword, but it keeps every row as one string per stored keyword,
        /// in the order SQLite returns them. An empty list means none are stored.
        /// </summary>
        public static List<string> GetBoardKeywords(int BoardId, Manager.TaskType taskType)
        {
            string cmdText = "SELECT keywords FROM keyword WHERE boardid=@BoardId AND keywordtype=@tasktype";
            List<string> list = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("BoardId", BoardId);
                command.Parameters.AddWithValue("tasktype", taskType);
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

        /// <summary>
        /// Reads follow keywords by board alone, so keywords of every follow type stored for that
        /// board are returned together.
        /// </summary>
        public static List<string> GetUserKeywords(int BoardId)
        {
            string cmdText = "SELECT keywords FROM followkeyword WHERE boardid=@BoardId";
            List<string> list = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("BoardId", BoardId);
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

        /// <summary>
        /// Inserts one keyword row per string under the given board, account and type, lowercased
        /// with ToLower, so "Garden Ideas" is stored as "garden ideas". Each insert is its own
        /// ExecuteNonQuery call. An empty list therefore writes nothing, and an error partway
        /// leaves the earlier keywords stored. No duplicate check happens here; IsKeywordExistings
        /// is the separate check.
        /// </summary>
        public static void SaveKeywords(List<string> keywords, int boardID, int accountID, Manager.TaskType manageType)
        {
            string sql = "INSERT INTO keyword(boardid,keywords,accountid,keywordtype) VALUES(@boardID, @keywords,@accountID,@keywordtype)";
            foreach (string item in keywords)
            {
                Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
        {
            {
                "boardID",
                boardID
            },
            {
                "keywords",
                item.ToLower()
            },
            {
                "accountID",
                accountID
            },
            {
                "keywordtype",
                manageType
            }
        };
                DBManager.ExecuteNonQuery(sql, parameters);
            }
        }

        /// <summary>
        /// Lists follow keywords for an account and follow type across all of its boards, unlike
        /// GetUserKeywords, which filters by board.
        /// </summary>
        public static List<string> GetFollowingKeyword(int accountID, Manager.TaskType followType)
        {
            string cmdText = "SELECT keywords FROM followkeyword WHERE accountid=@accountID AND type=@followType";
            List<string> list = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("accountID", accountID);
                command.Parameters.AddWithValue("followType", followType);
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

        /// <summary>
        /// Like GetBoardKeywords, but it also requires the account to match, so keywords saved for
        /// the same board under another account are left out.
        /// </summary>
        public static List<string> GetPinKeywords(int accountID, int boardID, Manager.TaskType manageType)
        {
            string cmdText = "SELECT keywords FROM keyword WHERE accountid=@accountID AND boardID=@boardID AND keywordtype=@keywordtype";
            List<string> list = new List<string>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("accountID", accountID);
                command.Parameters.AddWithValue("boardID", boardID);
                command.Parameters.AddWithValue("keywordtype", manageType);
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

        /// <summary>
        /// Removes a keyword by exact text; when nothing matches, the delete affects no rows.
        /// </summary>
        public static void Deletekeyword(string keyword, int boardID, int accountID, Manager.TaskType taskType)
        {
            if (taskType == TaskType.BoardFollow || taskType == TaskType.UserFollow)
            {
                // BoardFollow and UserFollow keywords live in followkeyword, and this statement
                // matches keyword, account and type only, so the keyword is removed from every
                // board of that account.
                string sql = "DELETE FROM followkeyword WHERE keywords=@keywords AND accountid=@accountID AND type=@taskType;";
                Dictionary<string, dynamic> dictionary = new Dictionary<string, dynamic>();
                dictionary.Add("keywords", keyword);
                dictionary.Add("boardID", boardID);
                dictionary.Add("accountID", accountID);
                dictionary.Add("taskType", taskType);
                DBManager.ExecuteNonQuery(sql, dictionary);
            }
            else
            {
                // Other types live in keyword and are deleted only for the given board. SQLite
                // compares text case-sensitively by default and SaveKeywords stores lowercase, so
                // passing "Garden" will not remove "garden".
                string sql = "DELETE FROM keyword WHERE keywords=@keywords AND boardid=@boardID AND accountid=@accountID AND keywordtype=@taskType;";
                Dictionary<string, dynamic> dictionary = new Dictionary<string, dynamic>();
                dictionary.Add("keywords", keyword);
                dictionary.Add("boardID", boardID);
                dictionary.Add("accountID", accountID);
                dictionary.Add("taskType", taskType);
                DBManager.ExecuteNonQuery(sql, dictionary);
            }
        }

        /// <summary>
        /// Reports whether at least one keyword is stored for the board, account and type. It reads
        /// followkeyword, whose type column is named type, for the two follow types, and keyword,
        /// whose column is keywordtype, otherwise. COUNT always returns one row, so the scalar is a
        /// number, 0 when nothing matches.
        /// </summary>
        public static bool IsKeywordExistings(int boardID, int accountID, Manager.TaskType taskType)
        {
            string sql = "SELECT COUNT(id) FROM keyword WHERE boardid=@boardID AND accountid=@accountID AND keywordtype=@taskType;";
            if (taskType == TaskType.UserFollow || taskType == TaskType.BoardFollow)
            {
                sql = "SELECT COUNT(id) FROM followkeyword WHERE boardid=@boardID AND accountid=@accountID AND type=@taskType;";
            }
            return Convert.ToInt32(DBManager.ExecuteScalar(sql, new Dictionary<string, dynamic>
        {
            {
                "boardID",
                boardID
            },
            {
                "accountID",
                accountID
            },
            {
                "taskType",
                taskType
            }
        })) > 0;
        }

        /// <summary>
        /// Reports whether repinurl holds any row for the board, account and type; COUNT yields 0
        /// rather than NULL when none match.
        /// </summary>
        public static bool IsBoardExistings(int boardID, int accountID, Manager.TaskType taskType)
        {
            string sql = "SELECT COUNT(id) FROM repinurl WHERE boardid=@boardID AND accountid=@accountID AND type=@taskType;";
            return Convert.ToInt32(DBManager.ExecuteScalar(sql, new Dictionary<string, dynamic>
        {
            {
                "boardID",
                boardID
            },
            {
                "accountID",
                accountID
            },
            {
                "taskType",
                taskType
            }
        })) > 0;
        }

        /// <summary>
        /// Checks followboards for the remote board id string under the account; the boardid column
        /// is compared with followBoardID, not with the local BoardID.
        /// </summary>
        public static bool IsBoardExisting(int BoardID, int AccountID, string followBoardID)
        {
            string sql = "SELECT COUNT(id) FROM followboards WHERE  boardid=@followBoardID AND accountid=@AccountID";
            return Convert.ToInt32(DBManager.ExecuteScalar(sql, new Dictionary<string, dynamic>
        {
            {
                "AccountID",
                AccountID
            },
            {
                "followBoardID",
                followBoardID
            }
        })) > 0;
        }

        /// <summary>
        /// Returns one page of an account's collected follow boards from one of two lists. With
        /// ISpostingpin set, it lists the queue: boards queued by hand or marked autoqueue, newest
        /// QueuedOn first, no later than the date from GetFollowBoardMaxDate. Otherwise it lists
        /// the unposted pool: boards that are not queued, not autoqueue, not hidden and not posted,
        /// newest id first, at or below the id from GetFollowBoardMaxID. Rows with IsError set are
        /// left out of both lists.
        /// </summary>
        public static List<Pinterest.Board> GetFollowBoard(int accountID, int page, int pagesize, bool ISpostingpin, bool ShowAll = false)
        {
            string orderBy = "ORDER BY id DESC";
            int isQueued = 0;
            int fromId = 0;
            DateTime maxDate = default(DateTime);
            // SQLite LIMIT offset,count skips offset rows and takes count. With a page size of 20,
            // page 1 gives LIMIT 0,20 and page 3 gives LIMIT 40,20.
            int offset = (page - 1) * pagesize;
            int count = pagesize;
            // isQueued records which list is wanted and is also spliced into the SQL as the IsQueued
            // value: 1 for the queue, 0 for the pool.
            if (ISpostingpin)
            {
                isQueued = 1;
                orderBy = "ORDER BY QueuedOn DESC";
                // When the account has no queued rows, GetFollowBoardMaxDate returns the current
                // time, so the bound admits every QueuedOn up to now.
                maxDate = Manager.GetFollowBoardMaxDate(accountID);
                fromId = Manager.GetFollowBoardMaxID(accountID, ISpostingpin);
            }
            else
            {
                fromId = Manager.GetFollowBoardMaxID(accountID, ISpostingpin);
            }
            string cmdText = "";
            if (isQueued == 1)
            {
                if (ISpostingpin)
                {
                    // Only integers are concatenated into this text; the account and the bound
                    // stay bound parameters. The parentheses around IsQueued OR autoqueue make
                    // IsError, accountid and the QueuedOn bound apply to both kinds of queued row.
                    cmdText = "SELECT * FROM followboards WHERE IsError=0 AND accountid=@accountID AND (IsQueued=" + isQueued.ToString() + " OR autoqueue=1) AND QueuedOn<=@startid " + orderBy + " LIMIT " + offset.ToString() + "," + count.ToString();
                }
            }
            else if (isQueued == 0)
            {
                // In the pool the bound is an id. When GetFollowBoardMaxID found nothing it
                // returns 0, so id<=0 admits no row with a positive id and the page comes back
                // empty.
                cmdText = "SELECT * FROM followboards WHERE IsError=0 AND accountid=@accountID AND Posted=0 AND IsQueued=" + isQueued.ToString() + " AND autoqueue=0 AND ishide=0 AND id<=@startid " + orderBy + " LIMIT " + offset.ToString() + "," + count.ToString();
            }
            List<Pinterest.Board> list = new List<Pinterest.Board>();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection);
                sQLiteCommand.Parameters.AddWithValue("@accountID", accountID);
                // @startid carries a date for the queue and an id for the pool, matching the
                // column each query compares it with.
                if (ISpostingpin)
                {
                    sQLiteCommand.Parameters.AddWithValue("@startid", maxDate);
                }
                else
                {
                    sQLiteCommand.Parameters.AddWithValue("@startid", fromId);
                }
                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                {
                    if (sQLiteDataReader.HasRows)
                    {
                        while (sQLiteDataReader.Read())
                        {
                            Pinterest.Board followBoard = Manager.GetFollowBoard(sQLiteDataReader);
                            list.Add(followBoard);
                            followBoard = null;
                        }
                    }
                    sQLiteDataReader.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Picks the next board to act on from a local board's queue. It chooses the queued or
        /// autoqueue follow board with the earliest QueuedOn that is not posted, hidden or in
        /// error. The join to autopost on the given type means only boards with a schedule of that
        /// type qualify. Returns null when IspostingPin is false or nothing qualifies.
        /// </summary>
        public static Pinterest.Board GetFollowBoard(int boardID, bool IspostingPin, Manager.TaskType tasktype)
        {
            if (IspostingPin)
            {
                string cmdText = "SELECT * FROM followboards INNER JOIN autopost ON followboards.tableboardid=autopost.boardid  WHERE (followboards.IsQueued=@isQueued OR followboards.autoqueue=1) AND followboards.tableboardid=@boardID AND followboards.posted = 0 AND followboards.IsError = 0 AND followboards.IsHide = 0 AND autopost.type=@taskType ORDER BY followboards.QueuedOn LIMIT 1";
                using (SQLiteConnection connection = DBManager.GetConnection())
                {
                    SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                    command.Parameters.AddWithValue("boardID", boardID);
                    command.Parameters.AddWithValue("isQueued", 1);
                    command.Parameters.AddWithValue("taskType", tasktype);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // HasRows is true here, so this single Read lands on the first row,
                            // which ORDER BY QueuedOn with LIMIT 1 makes the earliest queued one.
                            reader.Read();
                            return Manager.GetFollowBoards(reader);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a follow board by its remote id string within the account, limited to rows that
        /// are posted and hidden and not marked isAutoPosted. Only the first matching row is
        /// mapped, through GetFollowBoardWithStatus; null means no such row exists.
        /// </summary>
        public static Pinterest.Board GetUnFollowBoard(string boardID, Manager.TaskType tasktype, int accountID)
        {
            string cmdText = "SELECT * FROM followboards WHERE boardid=@boardID AND IsHide=1 AND Posted=1 AND isAutoPosted=0 AND accountid=@accountID";
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection);
                sQLiteCommand.Parameters.AddWithValue("boardID", boardID);
                sQLiteCommand.Parameters.AddWithValue("accountID", accountID);
                using (SQLiteDataReader reader = sQLiteCommand.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        return Manager.GetFollowBoardWithStatus(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a followboards row onto a Board field by field. Each column is copied only when it
        /// is neither null nor DBNull, so a NULL column leaves the Board's default value. Reading a
        /// column by name throws when the result has no column of that name, so the reader must
        /// come from a query that returns every column named here.
        /// </summary>
        private static Pinterest.Board GetFollowBoardWithStatus(SQLiteDataReader reader)
        {
            Pinterest.Board board = new Pinterest.Board();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                board.BoardId = reader["boardid"].ToString();
            }
            if (reader["name"] != null && reader["name"] != DBNull.Value)
            {
                board.FollowName = reader["name"].ToString();
            }
            if (reader["boardname"] != null && reader["boardname"] != DBNull.Value)
            {
                board.BoardName = reader["boardname"].ToString();
            }
            if (reader["tableboardid"] != null && reader["tableboardid"] != DBNull.Value)
            {
                board.TableBoardID = Convert.ToInt32(reader["tableboardid"]);
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                board.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["imagethumbnail"] != null && reader["imagethumbnail"] != DBNull.Value)
            {
                board.FollowImageUrl = reader["imagethumbnail"].ToString();
            }
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                // accountid is converted through its text form, so a stored value that is not an
                // integer string throws a FormatException.
                board.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }
            if (reader["imagethumbnail"] != null && reader["imagethumbnail"] != DBNull.Value)
            {
                board.FollowImageUrl = reader["imagethumbnail"].ToString();
            }
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                board.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            if (reader["creatorname"] != null && reader["creatorname"] != DBNull.Value)
            {
                board.CreaterFirstName = reader["creatorname"].ToString();
            }
            if (reader["createrusername"] != null && reader["createrusername"] != DBNull.Value)
            {
                board.CreatorUrl = reader["createrusername"].ToString();
            }
            if (reader["pincount"] != null && reader["pincount"] != DBNull.Value)
            {
                board.PinsCount = Convert.ToInt32(reader["pincount"].ToString());
            }
            if (reader["privacy"] != null && reader["privacy"] != DBNull.Value)
            {
                board.Privacy = reader["privacy"].ToString();
            }
            if (reader["postedOn"] != null && reader["postedOn"] != DBNull.Value)
            {
                board.PostedOn = Convert.ToDateTime(reader["postedOn"]);
            }
            if (reader["Posted"] != null && reader["Posted"] != DBNull.Value)
            {
                board.Posted = Convert.ToBoolean(reader["Posted"]);
            }
            if (reader["IsHide"] != null && reader["IsHide"] != DBNull.Value)
            {
                board.IsHide = Convert.ToBoolean(reader["IsHide"]);
            }
            if (reader["isAutoPosted"] != null && reader["isAutoPosted"] != DBNull.Value)
            {
                board.isAutoPosted = Convert.ToBoolean(reader["isAutoPosted"]);
            }
            if (reader["QueuedOn"] != null && reader["QueuedOn"] != DBNull.Value)
            {
                board.QueuedOn = Convert.ToDateTime(reader["QueuedOn"]);
            }
            if (reader["IsQueued"] != null && reader["IsQueued"] != DBNull.Value)
            {
                board.IsQueued = Convert.ToBoolean(reader["IsQueued"]);
            }
            if (reader["IsError"] != null && reader["IsError"] != DBNull.Value)
            {
                board.IsError = Convert.ToBoolean(reader["IsError"]);
            }
            if (reader["autoqueue"] != null && reader["autoqueue"] != DBNull.Value)
            {
                board.AutoQueue = Convert.ToBoolean(reader["autoqueue"]);
            }
            if (reader["ErrorName"] != null && reader["ErrorName"] != DBNull.Value)
            {
                board.ErrorName = reader["ErrorName"].ToString();
            }
            // Enum.Parse accepts either a TaskType member name or its number as text. Text that is
            // neither throws an ArgumentException, while a number with no matching member still
            // parses.
            if (reader["type"] != null && reader["type"] != DBNull.Value)
            {
                board.Type = (Manager.TaskType)Enum.Parse(typeof(Manager.TaskType), reader["type"].ToString());
            }
            return board;
        }

        /// <summary>
        /// Finds the oldest posted, hidden, non-error follow board that is not isAutoPosted and was
        /// posted at least certaintime minutes ago. Only follow boards of the local board boardID
        /// whose autopost row has the given type and account qualify; the account is checked on
        /// autopost, not on followboards. For example, at 14:00 with certaintime 90 the cutoff is
        /// 12:30, so a board posted at 12:15 qualifies and one posted at 13:00 does not. Returns
        /// null when none is old enough.
        /// </summary>
        public static Pinterest.Board GetUnFollowBoard(int boardID, Manager.TaskType tasktype, int accountID, int certaintime)
        {
            DateTime now = DateTime.Now;
            // The minutes are negated so AddMinutes moves the cutoff back in time. A certaintime
            // of 0 makes the cutoff now, and a negative value moves it into the future.
            DateTime cutoff = now.AddMinutes(-certaintime);
            string cmdText = "SELECT * FROM followboards INNER JOIN autopost ON followboards.tableboardid=autopost.boardid  WHERE followboards.postedOn<=@currentTime AND followboards.tableboardid=@boardID AND autopost.accountid=@accountID AND followboards.posted = 1 AND followboards.IsError = 0 AND followboards.IsHide = 1 AND followboards.isAutoPosted = 0 AND autopost.type=@taskType ORDER BY followboards.postedOn LIMIT 1";
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection);
                sQLiteCommand.Parameters.AddWithValue("accountID", accountID);
                sQLiteCommand.Parameters.AddWithValue("boardID", boardID);
                sQLiteCommand.Parameters.AddWithValue("currentTime", cutoff);
                sQLiteCommand.Parameters.AddWithValue("taskType", tasktype);
                using (SQLiteDataReader reader = sQLiteCommand.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        return Manager.GetFollowBoardWithAutoPost(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the non-error follow board with the highest id for a local board: rows arrive in
        /// ascending id order and each one read replaces the previous result. When none exists, an
        /// empty Board is returned rather than null.
        /// </summary>
        public static Pinterest.Board GetFollowBoard(int boardID)
        {
            string cmdText = "SELECT * FROM followboards WHERE IsError=0 AND tableboardid=@boardID ORDER BY id;";
            Pinterest.Board result = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                SQLiteCommand command = new SQLiteCommand(cmdText, connection);
                command.Parameters.AddWithValue("boardID", boardID);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result = Manager.GetFollowBoard(reader);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reports whether any followboards row, in any account, has this remote board id. Any
        /// exception from the query is caught and reported as false, so a database failure looks
        /// the same as a missing board.
        /// </summary>
        public static bool IsFollowBoardExisting(string boardID)
        {
            string sql = "SELECT COUNT(boardid) FROM followboards WHERE boardid=@boardID ";
            try
            {
                int count = Convert.ToInt32(DBManager.ExecuteScalar(sql, new Dictionary<string, dynamic>
        {
            {
                "boardID",
                boardID
            }
        }));
                if (count != 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Counts the account's unposted pool under the same conditions as the non-queued listing
        /// in GetFollowBoard, without its id bound.
        /// </summary>
        public static int GetUnpostedFollowBoardCount(int accountID)
        {
            string cmdText = "SELECT COUNT(id) FROM followboards WHERE IsError=0 AND accountid=@accountID AND posted=0 AND IsQueued=0 AND autoqueue=0 AND IsHide=0";
            return Convert.ToInt32(DBManager.ExecuteScalar(cmdText, new Dictionary<string, dynamic>
        {
            {
                "accountID",
                accountID
            }
        }));
        }

        /// <summary>
        /// Returns the latest QueuedOn among the account's queued or autoqueue boards, including
        /// posted, hidden and error rows, which the queue listing itself excludes. MAX over no rows
        /// yields NULL, which arrives as DBNull, and the current time is returned instead.
        /// </summary>
        public static DateTime GetFollowBoardMaxDate(int accountID)
        {
            object maxQueuedOn = DBManager.ExecuteScalar("SELECT MAX(QueuedOn) FROM followboards WHERE accountid=@accountID AND (IsQueued =1 OR autoqueue=1)", new Dictionary<string, dynamic>
        {
            {
                "accountID",
                accountID
            }
        });
            if (maxQueuedOn != DBNull.Value)
            {
                return Convert.ToDateTime(maxQueuedOn);
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Counts boards waiting in the account's queue: queued by hand or autoqueue, not posted,
        /// not hidden and not in error. These are the conditions GetFollowBoard(int, bool,
        /// TaskType) uses to pick the next board, apart from its autopost join.
        /// </summary>
        public static int GetFollowBoardCountInQueued(int currentAccountID)
        {
            string cmdText = "SELECT COUNT(id) FROM followboards WHERE IsError=0 AND accountid=@accountID AND IsHide=0 AND posted=0 AND (IsQueued=1 OR autoqueue=1) ";
            return Convert.ToInt32(DBManager.ExecuteScalar(cmdText, new Dictionary<string, dynamic>
        {
            {
                "accountID",
                currentAccountID
            }
        }));
        }

        /// <summary>
        /// Returns the highest followboards id in one of the two lists, or 0 when that list is
        /// empty. The pool query mirrors the non-queued listing's filter. The queue query only
        /// requires no error and IsQueued or autoqueue, so posted and hidden queue rows still count
        /// toward the maximum.
        /// </summary>
        public static int GetFollowBoardMaxID(int accountID, bool ISpostingpin)
        {
            if (!ISpostingpin)
            {
                object poolMaxId = DBManager.ExecuteScalar("SELECT MAX(id) FROM followboards WHERE IsError=0 AND accountid=@accountID AND ishide = 0 AND Posted = 0 AND IsQueued=0 AND autoqueue=0", new Dictionary<string, dynamic>
        {
            {
                "accountID",
                accountID
            }
        });
                if (poolMaxId != DBNull.Value)
                {
                    return Convert.ToInt32(poolMaxId);
                }
                return 0;
            }
            object queueMaxId = DBManager.ExecuteScalar("SELECT MAX(id) FROM followboards WHERE IsError=0 AND accountid=@accountID AND (IsQueued=1 OR autoqueue=1)", new Dictionary<string, dynamic>
        {
            {
                "accountID",
                accountID
            }
        });
            if (queueMaxId != DBNull.Value)
            {
                return Convert.ToInt32(queueMaxId);
            }
            return 0;
        }

        /// <summary>
        /// Returns the account's follow board with the given remote id, including rows in error.
        /// When several match, the last row read wins, and an empty Board comes back when none do.
        /// </summary>
        public static Pinterest.Board GetFollowBoardFromID(int accountID, string boardid)
        {
            string cmdText = "SELECT * FROM followboards WHERE accountid=@accountID AND boardid=@boardid";
            Pinterest.Board result = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection))
                {
                    sQLiteCommand.Parameters.AddWithValue("accountID", accountID);
                    sQLiteCommand.Parameters.AddWithValue("boardid", boardid);
                    using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                    {
                        if (sQLiteDataReader.HasRows)
                        {
                            while (sQLiteDataReader.Read())
                            {
                                result = Manager.GetFollowBoard(sQLiteDataReader);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetFollowBoardFromID, but it skips rows with IsError set; the last row
        /// read wins and an empty Board means no match.
        /// </summary>
        public static Pinterest.Board GetFollowBoardFromBoardID(int accountID, string boardid)
        {
            string cmdText = "SELECT * FROM followboards WHERE IsError=0 AND boardid=@boardid AND accountid=@accountID";
            Pinterest.Board result = new Pinterest.Board();
            using (SQLiteConnection connection = DBManager.GetConnection())
            {
                using (SQLiteCommand sQLiteCommand = new SQLiteCommand(cmdText, connection))
                {
                    sQLiteCommand.Parameters.AddWithValue("boardid", boardid);
                    sQLiteCommand.Parameters.AddWithValue("accountID", accountID);
                    using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                    {
                        if (sQLiteDataReader.HasRows)
                        {
                            while (sQLiteDataReader.Read())
                            {
                                result = Manager.GetFollowBoard(sQLiteDataReader);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the latest postedOn across pins, followusers and followboards. The WHERE err=1
        /// belongs to the last SELECT of the UNION ALL, so only followboards rows are limited to
        /// IsError=1, while every pins and followusers row contributes. ExecuteScalar takes the
        /// first column, MAX(p). When the tables are empty or every postedOn is NULL that value is
        /// DBNull, and the current time is returned.
        /// </summary>
        public static DateTime GetErrorPostPinMaxDate()
        {
            object maxPostedOn = DBManager.ExecuteScalar("SELECT MAX(p),err FROM(SELECT postedOn as p,IsError as err from pins UNION  all SELECT postedOn as p,isError as err from followusers UNION all SELECT  postedOn as p,IsError as err from followboards WHERE err=1)", new Dictionary<string, dynamic>());
            if (maxPostedOn != DBNull.Value)
            {
                return Convert.ToDateTime(maxPostedOn);
            }
            return DateTime.Now;
        }
    }
}
