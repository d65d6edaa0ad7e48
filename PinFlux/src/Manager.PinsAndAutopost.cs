/*
 * Reads and writes the pins and autopost tables through DBManager, for the screens that list pins
 * and for the posting scheduler. Row reads all go through the private GetPin(SQLiteDataReader),
 * which maps one row into a Pinterest.SearchPinsInfo. The counters and MAX helpers return the
 * bounds that GetPins and GetScheduledPins use to page through collected pins (not queued) or
 * queued pins (queued or auto-queued). The autopost methods store one settings row per board,
 * account and task type, or per account and type for follow and unfollow tasks, and move that
 * row's last and next run dates as posting goes on.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using RestSharp;
namespace PinFlux
{
    public partial class Manager
    {
        /// <summary>
        /// Maps the row the reader is on, so Read must already have returned true. A column that is
        /// null or DBNull leaves its property at the SearchPinsInfo default instead of throwing, so
        /// a partly filled row still gives a usable object.
        /// </summary>
        static Pinterest.SearchPinsInfo GetPin(SQLiteDataReader reader)
        {
            Pinterest.SearchPinsInfo pin = new Pinterest.SearchPinsInfo();
            #region Get ID of Pin
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                pin.ID = Convert.ToInt32(reader["id"]);
            }
            #endregion
            #region Get Image URL of Pin
            if (reader["imageurl"] != null && reader["imageurl"] != DBNull.Value)
            {
                pin.ImageUrl = reader["imageurl"].ToString();
            }
            #endregion
            #region Get thumbnail of Pin
            if (reader["thumbnail"] != null && reader["thumbnail"] != DBNull.Value)
            {
                pin.Thumbnail = reader["thumbnail"].ToString();
            }
            #endregion
            #region Get description of Pin
            if (reader["description"] != null && reader["description"] != DBNull.Value)
            {
                pin.Description = reader["description"].ToString();
            }
            #endregion
            #region Get title of Pin
            if (reader["title"] != null && reader["title"] != DBNull.Value)
            {
                pin.Title = reader["title"].ToString();
            }
            #endregion
            #region Get link of Pin
            if (reader["link"] != null && reader["link"] != DBNull.Value)
            {
                pin.Link = reader["link"].ToString();
            }
            #endregion
            #region Get pinid of Pin
            if (reader["pinid"] != null && reader["pinid"] != DBNull.Value)
            {
                pin.PinId = reader["pinid"].ToString();
            }
            #endregion
            #region Get board id of Pin
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                pin.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            #endregion
            #region Get boardname of Pin
            if (reader["boardname"] != null && reader["boardname"] != DBNull.Value)
            {
                pin.BoardName = reader["boardname"].ToString();
            }
            #endregion
            #region Get Account ID of Pin
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                pin.AccountID = Convert.ToInt32(reader["accountid"]);
            }
            #endregion 
            #region Get Hide of Pin
            // IsHide, IsQueued and autoqueue are read through Convert.ToBoolean, so any nonzero
            // stored number becomes true and 0 becomes false.
            if (reader["IsHide"] != null && reader["IsHide"] != DBNull.Value)
            {
                pin.IsHide = Convert.ToBoolean(reader["IsHide"]);
            }
            #endregion
            #region Get type of Pin
            // Enum.Parse takes either the enum member name or its number as text. A stored value
            // that matches neither throws, and the whole read fails.
            if (reader["type"] != null && reader["type"] != DBNull.Value)
            {
                pin.Type = (TaskType)Enum.Parse(typeof(TaskType), reader["type"].ToString());
            }
            #endregion
            #region Get IsQueued of Pin
            if (reader["IsQueued"] != null && reader["IsQueued"] != DBNull.Value)
            {
                pin.IsQueued = Convert.ToBoolean(reader["IsQueued"]);
            }
            #endregion
            #region Get CollectedOn of Pin
            // CollectedOn and schedulefor go through Convert.ToDateTime, so the stored value must
            // be a date or text in a date format the current culture can parse.
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                pin.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            #endregion
            #region Get schedulefor of Pin
            if (reader["schedulefor"] != null && reader["schedulefor"] != DBNull.Value)
            {
                pin.Schedule = Convert.ToDateTime(reader["schedulefor"]);
            }
            #endregion
            #region Get AutoQueue of Pin
            if (reader["autoqueue"] != null && reader["autoqueue"] != DBNull.Value)
            {
                pin.AutoQueue = Convert.ToBoolean(reader["autoqueue"]);
            }
            #endregion
            return pin;
        }
        /// <summary>
        /// Get Unposted Pin Count acccording to Boardid and task type
        /// </summary>
        public static int GetUnpostedPinCount(int BoardID, Manager.TaskType manageType)
        {
            // Counts pins still in the collected list for this board and task type: not posted,
            // not queued, not auto-queued, not hidden and not failed. GetPinCountInQueued counts
            // the other side of the queue flags.
            return (Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(ID) FROM pins WHERE IsError=0 AND boardid=@BoardID AND posted=0 AND IsQueued=0 AND autoqueue=0 AND IsHide=0 AND type=@type", new Dictionary<string, object>()
                {
                    { "BoardID", BoardID },{ "type",manageType},
                })));
        }
        /// <summary>
        /// Get Pin details by Id
        /// </summary>
        public static Pinterest.SearchPinsInfo GetPinFromID(int pinid,TaskType manageType)
        {
            // Looks up by the table's own integer id, limited to the given task type, and returns
            // null when there is no match.
            string query = "SELECT * FROM pins WHERE id=@pinid AND type=@type";
            Pinterest.SearchPinsInfo Info = null;
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("pinid", pinid);
                cmd.Parameters.AddWithValue("type",manageType);
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    // Only the first matching row is read. Any later rows are ignored.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        Info = GetPin(dr);
                    }
                }
            }
            return Info;
        }
        /// <summary>
        /// Get Pin info from pinid
        /// </summary>
        public static Pinterest.SearchPinsInfo GetPinInfoFromID(string pinid, TaskType manageType)
        {
            // Matches on the site's pin id, stored as text, rather than the local integer id.
            // Failed rows (IsError=1) are skipped, and null is returned when nothing matches.
            string query = "SELECT * FROM pins WHERE pinid=@pinid AND type=@type AND IsError=0";
            Pinterest.SearchPinsInfo Info = null;
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("pinid", pinid);
                cmd.Parameters.AddWithValue("type", manageType);
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        Info = GetPin(dr);
                    }
                }
            }
            return Info;
        }
        /// <summary>
        /// Get Pin count acccording to Board
        /// </summary>
        public static int GetPinCountInQueued(int BoardID, Manager.TaskType manageType)
        {
            // Counts unposted, visible, non-failed pins that are either queued by hand
            // (IsQueued=1) or auto-queued (autoqueue=1).
            return (Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(boardid) FROM pins WHERE IsError=0 AND boardid=@boardid AND IsHide=0 AND posted=0 AND (IsQueued=1 OR autoqueue=1)  AND type=@type", new Dictionary<string, object>()
                {
                    { "boardid",BoardID },{ "type",manageType},
                })));
        }
        /// <summary>
        /// Get Max Id Of A Pin
        /// </summary>
        public static int GetPinMaxID(int boardid, bool ISpostingpin, Manager.TaskType manageType)
        {
            // Gives the id that GetPins and GetScheduledPins use as the upper bound of their id
            // filter. MAX over no rows yields NULL, which comes back as DBNull and is returned as
            // 0.
            object result;
            if (ISpostingpin)
            {
                // In posting mode, the latest queued or auto-queued visible row counts, whether or
                // not it has already been posted.
                result = DBManager.ExecuteScalar("SELECT MAX(id) FROM pins WHERE IsError=0 AND boardid=@boardid  AND ishide = 0 AND (IsQueued=1 OR autoqueue=1) AND type=@type", new Dictionary<string, object>
                {
                    {"boardid",boardid},{ "type",manageType}
                });
                if (result != DBNull.Value)
                {
                    return Convert.ToInt32(result);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Outside posting mode, only rows in the collected list count: unposted and
                // neither queued nor auto-queued.
                result = DBManager.ExecuteScalar("SELECT MAX(id) FROM pins WHERE IsError=0 AND boardid=@boardid  And ishide = 0 And Posted = 0 and IsQueued=0 AND autoqueue=0 AND type=@type", new Dictionary<string, object>
                {
                    {"boardid",boardid},{ "type",manageType}
                });
                if (result != DBNull.Value)
                {
                    return Convert.ToInt32(result);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Get Max Date of Posting
        /// </summary>
        public static DateTime GetPinMaxDate(int boardid, Manager.TaskType manageType)
        {
            object result;
            // Takes the latest QueuedOn among queued or auto-queued pins that are still unposted
            // and visible. GetPins compares QueuedOn against this value in posting mode.
            result = DBManager.ExecuteScalar("SELECT MAX(QueuedOn) FROM pins WHERE IsError=0 AND  boardid=@boardid  And IsHide = 0 And Posted = 0 AND (IsQueued =1 OR autoqueue=1) AND type=@type", new Dictionary<string, object>
            {
                {"boardid",boardid},{ "type",manageType}
            });
            if (result != DBNull.Value)
            {
                return Convert.ToDateTime(result);
            }
            else
            {
                // With no such pin, the current time is returned, so the QueuedOn<= filter in
                // GetPins still admits every queued row.
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Builds the text that follows ORDER BY for the user-sorted paths of GetPins and
        /// GetScheduledPins. For example, ("boardname", "desc") gives "boardname DESC", while ("my
        /// col", "up") gives "id " because the column fails the identifier pattern and the order is
        /// neither ASC nor DESC.
        /// </summary>
        static string SafeOrderBy(string column, string order)
        {
            // The column must start with a letter or underscore and then hold only letters,
            // digits, underscores or dots. Anything else, including null or an empty string,
            // becomes "id".
            string safeColumn = Regex.IsMatch(column ?? "", @"^[A-Za-z_][A-Za-z0-9_.]*$") ? column : "id";
            string safeOrder = (order ?? "").Trim().ToUpperInvariant();
            if (safeOrder != "ASC" && safeOrder != "DESC")
            {
                // With no direction, SQLite sorts ascending by default.
                safeOrder = "";
            }
            return safeColumn + " " + safeOrder;
        }
        /// <summary>
        /// Get List Of pins
        /// </summary>
        public static List<Pinterest.SearchPinsInfo> GetPins(int boardid, int currentAccountID, int page, int pagesize, string accordingToPaging, string order, bool ISpostingpin,Manager.TaskType manageType,bool sortBy = false)
        {
            // Returns one page of pins for a board and account. With ISpostingpin it returns the
            // posting queue (queued or auto-queued, newest QueuedOn first); otherwise it returns
            // the collected list (unposted, not queued, visible, highest id first). When sortBy is
            // true and a column is given, the order comes from SafeOrderBy instead.
            string query = "";
            string orderBy = "ORDER BY id DESC";
            int isQueued = 0;
            int startid = 0;
            DateTime maxQueuedOn = new DateTime();
            // The page offset comes from the pagesize argument. With a pagesize of 20, page 3
            // gives "LIMIT 40,20": skip 40 rows, take 20.
            int index = (page - 1) * pagesize;
            int count = pagesize;
            if (ISpostingpin)
            {
                isQueued = 1;
                orderBy = "ORDER BY QueuedOn DESC";
                // In posting mode the @startid parameter is bound to this date, and the integer
                // startid takes no part in the query.
                maxQueuedOn = GetPinMaxDate(boardid,manageType);
                startid = GetPinMaxID(boardid, ISpostingpin,manageType);
            }
            else
            {
                startid = GetPinMaxID(boardid, ISpostingpin,manageType);
            }
            if (isQueued == 1)
            {
                if (sortBy && accordingToPaging != "")
                {
                    // The user-sorted queue query has no Posted, IsHide, schedulefor or QueuedOn
                    // filter. It returns every queued or auto-queued, non-failed row of this
                    // board, account and type.
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND (IsQueued=" + isQueued + " OR autoqueue=1) ORDER BY " + SafeOrderBy(accordingToPaging, order) + " LIMIT " + index + "," + count + "";
                }
                else
                {
                    // The default queue view shows only unscheduled rows, meaning schedulefor
                    // stored as DateTime.MinValue's text form. Scheduled rows are listed by
                    // GetScheduledPins instead.
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND schedulefor ='0001-01-01 00:00:00' AND (IsQueued=" + isQueued + " OR autoqueue=1)  AND QueuedOn<=@startid " + orderBy + " LIMIT " + index + "," + count + "";
                }
            }
            else if (isQueued == 0)
            {
                if (sortBy && accordingToPaging != "")
                {
                    // The collected-list query keeps id<=@startid, where @startid is the highest
                    // matching id, or 0 when GetPinMaxID found none.
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0  AND IsQueued=" + isQueued + " AND ishide=0 AND id<=@startid ORDER BY " + SafeOrderBy(accordingToPaging, order) + " LIMIT " + index + "," + count + "";
                }
                else
                {
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0  AND IsQueued=" + isQueued + " AND ishide=0 AND id<=@startid " + orderBy + " LIMIT " + index + "," + count + "";
                }
            }
            List<Pinterest.SearchPinsInfo> pinlist = new List<Pinterest.SearchPinsInfo>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                Pinterest.SearchPinsInfo info = null;
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("currentAccountID", currentAccountID);
                cmd.Parameters.AddWithValue("boardid", boardid);
                // The TaskType enum is bound directly as the parameter value, so the stored type
                // must match whatever form the provider writes for an enum value. The counting and
                // lookup methods in this file bind it the same way.
                cmd.Parameters.AddWithValue("type", manageType);
                // The @startid parameter holds a date in posting mode (compared with QueuedOn) and
                // an integer id otherwise (compared with id), matching whichever query was built
                // above.
                if (ISpostingpin)
                {
                    cmd.Parameters.AddWithValue("startid", maxQueuedOn);
                }
                else
                {
                    cmd.Parameters.AddWithValue("startid", startid);
                }
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            info = GetPin(reader);
                            pinlist.Add(info);
                            info = null;
                        }
                    }
                    reader.Close();
                }
            }
            return pinlist;
        }
        /// <summary>
        /// Get List Of scheduled pins
        /// </summary>
        public static List<Pinterest.SearchPinsInfo> GetScheduledPins(int boardid, int currentAccountID, int page, int pagesize, string accordingToPaging, string order, bool ISpostingpin, Manager.TaskType manageType, bool sortBy = false)
        {
            // Same paging and sorting as GetPins, but the default posting view lists only pins
            // scheduled for a real date. The collected-list branches are identical to those in
            // GetPins.
            string query = "";
            string orderBy = "ORDER BY id DESC";
            int isQueued = 0;
            int startid = 0;
            DateTime maxQueuedOn = new DateTime();
            int index = (page - 1) * pagesize;
            int count = pagesize;
            if (ISpostingpin)
            {
                isQueued = 1;
                orderBy = "ORDER BY QueuedOn DESC";
                maxQueuedOn = GetPinMaxDate(boardid, manageType);
                startid = GetPinMaxID(boardid, ISpostingpin, manageType);
            }
            else
            {
                startid = GetPinMaxID(boardid, ISpostingpin, manageType);
            }
            if (isQueued == 1)
            {
                if (sortBy && accordingToPaging != "")
                {
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND (IsQueued=" + isQueued + " OR autoqueue=1) ORDER BY " + SafeOrderBy(accordingToPaging, order) + " LIMIT " + index + "," + count + "";
                }
                else
                {
                    // schedulefor > @cdate, with @cdate one minute after DateTime.MinValue,
                    // excludes the unscheduled MinValue rows that GetPins shows. So the two
                    // default queue views split the queued pins between them.
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND (schedulefor > @cdate) AND (IsQueued=" + isQueued + " OR autoqueue=1)  AND QueuedOn<=@startid " + orderBy + " LIMIT " + index + "," + count + "";
                }
            }
            else if (isQueued == 0)
            {
                if (sortBy && accordingToPaging != "")
                {
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0  AND IsQueued=" + isQueued + " AND ishide=0 AND id<=@startid ORDER BY " + SafeOrderBy(accordingToPaging, order) + " LIMIT " + index + "," + count + "";
                }
                else
                {
                    query = "SELECT * FROM pins WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0  AND IsQueued=" + isQueued + " AND ishide=0 AND id<=@startid " + orderBy + " LIMIT " + index + "," + count + "";
                }
            }
            List<Pinterest.SearchPinsInfo> pinlist = new List<Pinterest.SearchPinsInfo>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                Pinterest.SearchPinsInfo info = null;
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("currentAccountID", currentAccountID);
                cmd.Parameters.AddWithValue("boardid", boardid);
                cmd.Parameters.AddWithValue("type", manageType);
                // @cdate is bound on every branch, but only the default posting query refers to
                // it.
                cmd.Parameters.AddWithValue("cdate", DateTime.MinValue.AddMinutes(1));
                if (ISpostingpin)
                {
                    cmd.Parameters.AddWithValue("startid", maxQueuedOn);
                }
                else
                {
                    cmd.Parameters.AddWithValue("startid", startid);
                }
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            info = GetPin(reader);
                            pinlist.Add(info);
                            info = null;
                        }
                    }
                    reader.Close();
                }
            }
            return pinlist;
        }
        /// <summary>
        /// Get Pin based on BoardId
        /// </summary>
        public static Pinterest.SearchPinsInfo GetPin(int boardID)
        {
            // The board id is an int, so the concatenated text can only be a number. Rows come in
            // ascending id order.
            string query = "SELECT * FROM pins WHERE IsError=0 AND boardid='" + boardID.ToString() + "' ORDER BY id;";
            Pinterest.SearchPinsInfo Info = new Pinterest.SearchPinsInfo();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader dr = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        // Each row overwrites Info, so the result is the board's highest-id
                        // non-failed pin of any type. When there are no rows, an empty
                        // SearchPinsInfo is returned rather than null.
                        while (dr.Read())
                        {
                            Info = GetPin(dr);
                        }
                    }
                }
            }
            return Info;
        }
        /// <summary>
        /// Get Pin by Like ID
        /// </summary>
        public static Pinterest.SearchPinsInfo GetLikeFromID(string likeid)
        {
            // Matches on pinid with no type or error filter. Without ORDER BY, the row kept when
            // several match is whichever SQLite returns last.
            string query = "SELECT * FROM pins WHERE pinid=@likeid ";
            // Starts as an empty object, so callers get a non-null SearchPinsInfo with default
            // fields when nothing matches.
            Pinterest.SearchPinsInfo Info = new Pinterest.SearchPinsInfo();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("likeid", likeid);
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                Info = GetPin(dr);
                            }
                        }
                    }
                }
            }
            return Info;
        }
        /// <summary>
        /// Get Unposted Pin
        /// </summary>
        public static Pinterest.SearchPinsInfo GetUnpostedPin(int boardID, bool IspostingPin, Manager.TaskType tasktype)
        {
            // Only posting mode looks anything up; with IspostingPin false the method always
            // returns null.
            if (IspostingPin)
            {
                // Picks the next pin to post for this board and type: the queued or auto-queued,
                // unposted, visible, non-failed row with the oldest QueuedOn.
                string query = "SELECT * FROM pins  WHERE type=@taskType AND (IsQueued=@isQueued OR autoqueue=1) AND boardid=@boardID AND posted = 0 AND IsError = 0 AND IsHide = 0 ORDER BY QueuedOn LIMIT 1";
                using (SQLiteConnection conn = DBManager.GetConnection())
                {
                    SQLiteCommand cmd = new SQLiteCommand(query, conn);
                    cmd.Parameters.AddWithValue("boardID", boardID);
                    cmd.Parameters.AddWithValue("isQueued", 1);
                    cmd.Parameters.AddWithValue("taskType", tasktype);
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            dr.Read();
                            // Returning inside the using blocks still disposes the reader and the
                            // connection.
                            return GetPin(dr);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Get Posted pin count
        /// </summary>
        public static int GetPostedPinCount()
        {
            // Merges pins, follow and unfollow users, follow and unfollow boards, and
            // harddriveImage rows into one column layout, then inner-joins account and board. Rows
            // whose account or board id has no match drop out. ExecuteScalar takes the first
            // column, Count(pid), of rows marked posted and not failed.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT Count(pid) as countpinid, board.boardname as bopname,account.firstname as fname,account.lastname as lname,ppin, pid, collecteddate, posteddate,ppost,acid,boid,bname,link,typ,err,errname,redirectid FROM(SELECT 'pin' as ppin, id as pid,pinid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from pins UNION  all SELECT 'UnFollow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from unfollowusers UNION  all SELECT 'Follow  User' as ppin, id as pid,userid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,username as bname,url as link,type as typ,isError as err,ErrorName as errname from followusers UNION all SELECT 'UnFollow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,tableboardid as boid,name as bname,imagethumbnail as link,type as typ,IsError as err,ErrorName as errname from unfollowboards UNION all SELECT 'Follow Board' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,tableboardid as boid,boardname as bname,imagethumbnail as link,type as typ,IsError as err,ErrorName as errname from followboards UNION all SELECT 'image' as ppin, id as pid,boardid as redirectid, postedOn as posteddate, collectedOn as collecteddate,posted as ppost,accountid as acid,boardid as boid,boardname as bname,redirectlink as link,type as typ,IsError as err,ErrorName as errname from harddriveImage) INNER JOIN account ON account.id=acid INNER JOIN board ON board.id=boid WHERE ppost=1 AND err=0", new Dictionary<string, object>()
               {

                }));
        }
        /// <summary>
        /// Get List of scheduled pins for post
        /// </summary>
        public static List<Pinterest.SearchPinsInfo> GetScheduledPinForPost()
        {
            // Returns all non-failed, unposted Pin-type rows whose schedulefor falls on the
            // current local day, whether or not they are queued. A call at 14:30 binds that day's
            // midnight as @cdate and the next midnight as @edate, so the half-open range covers
            // the whole day once.
            string query = "SELECT * FROM pins WHERE IsError=0 AND posted = 0 AND type=@type AND schedulefor >= @cdate AND schedulefor < @edate";
            List<Pinterest.SearchPinsInfo> pinlist = new List<Pinterest.SearchPinsInfo>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                Pinterest.SearchPinsInfo info = null;
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("type", TaskType.Pin);
                cmd.Parameters.AddWithValue("cdate", DateTime.Now.Date);
                cmd.Parameters.AddWithValue("edate", DateTime.Now.Date.AddDays(1));

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            info = GetPin(reader);
                            pinlist.Add(info);
                            info = null;
                        }
                    }
                    reader.Close();
                }
            }
            return pinlist;
        }
        /// <summary>
        /// Get Certain Time
        /// </summary>
        public static int GetCertainTime(int boardID, int accountID, Manager.TaskType manageType)
        {
            // Reads the certaintime setting of the autopost row for this board, account and type,
            // converted with Convert.ToInt32.
            string query = "SELECT certaintime from autopost WHERE boardid=@boardID AND accountid=@accountID AND type=@type;";
            return Convert.ToInt32(DBManager.ExecuteScalar(query, new Dictionary<string, object>()
            {
                {"boardID",boardID },{ "accountID",accountID},{ "type",manageType}
            }));
        }
        /// <summary>
        /// Check wheather Autopost is existing 
        /// </summary>
        static bool IsAutoPostExisting(int boardID, int accountID, Manager.TaskType managerType)
        {
            // True when an autopost row exists for this exact board, account and type.
            // SaveForAutoPost uses it to choose between INSERT and UPDATE for board-based tasks.
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM autopost WHERE boardid=@boardID AND accountid=@accountID AND type=@type", new Dictionary<string, object>()
           {
               {"@boardID",boardID },
               {"@accountID",accountID },
               {"@type",managerType}
           })) > 0;
        }
        /// <summary>
        /// Account-and-type form of the check, used for follow and unfollow tasks, whose autopost
        /// row is shared by all boards of the account.
        /// </summary>
        static bool IsAutoPostExisting(int accountID, Manager.TaskType managerType)
        {
            return Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(id) FROM autopost WHERE accountid=@accountID AND type=@type", new Dictionary<string, object>()
           {

               {"@accountID",accountID },
               {"@type",managerType}
           })) > 0;
        }
        /// <summary>
        /// Inserts or updates the autopost settings row and returns the number of rows written, or
        /// 0 when nothing changed or the statement threw. Both lastUpdated and nextUpdatedOn are
        /// reset to the current time on every save, so the schedule restarts from the save.
        /// </summary>
        public static int SaveForAutoPost(int boardID, int accountID, int minimumGap, int maximumgap, bool automatically, bool autoqueue, string title, string boarddescription, string link, int certaintime, Manager.TaskType manageType)
        {
            string query;
            // For board follow, user follow and user unfollow, the row is keyed by account and
            // type only. An update here also rewrites boardid with the board passed in.
            if (manageType == TaskType.BoardFollow || manageType== TaskType.UserFollow || manageType == TaskType.UserUnFollow)
            {
                if (!IsAutoPostExisting(accountID, manageType))
                {
                    query = "INSERT INTO autopost(boardid,accountid,type,minimumgap,maximumgap,lastUpdated,nextUpdatedOn,automatically,autoqueue,boarddescription,link,certaintime,title) VALUES(@boardID,@accountID,@type,@minimumgap,@maximumgap,@lastUpdated, @nextUpdatedOn,@automatically,@autoqueue,@boarddescription,@link,@certaintime,@title); ";
                }
                else
                {

                    query = "UPDATE autopost SET boardid=@boardID,accountid=@accountID,type=@type,minimumgap=@minimumgap,maximumgap=@maximumgap,lastUpdated=@lastUpdated,nextUpdatedOn=@nextUpdatedOn,automatically=@automatically,autoqueue=@autoqueue,boarddescription=@boarddescription,link=@link,certaintime=@certaintime,title=@title WHERE accountid=@accountID AND type=@type";
                }
            }
            else
            {

                // All other task types keep a separate row for each board, account and type
                // combination.
                if (!IsAutoPostExisting(boardID, accountID, manageType))
                {
                    query = "INSERT INTO autopost(boardid,accountid,type,minimumgap,maximumgap,lastUpdated,nextUpdatedOn,automatically,autoqueue,boarddescription,link,certaintime,title) VALUES(@boardID,@accountID,@type,@minimumgap,@maximumgap,@lastUpdated,@nextUpdatedOn,@automatically,@autoqueue,@boarddescription,@link,@certaintime,@title);";
                }
                else
                {
                    query = "UPDATE autopost SET boardid=@boardID,accountid=@accountID,type=@type,minimumgap=@minimumgap,maximumgap=@maximumgap,lastUpdated=@lastUpdated,nextUpdatedOn=@nextUpdatedOn,automatically=@automatically,autoqueue=@autoqueue,boarddescription=@boarddescription,link=@link,certaintime=@certaintime,title=@title WHERE boardid=@boardID AND accountid=@accountID AND type=@type";
                }
            }
            try
            {
                // The same parameter set serves all four statements. Each statement uses only the
                // names it contains.
                int status = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>()
                {
                    { "accountID",accountID },
                    { "boardID",boardID },
                    {  "nextUpdatedOn",DateTime.Now },
                     { "lastUpdated",DateTime.Now },
                    {  "postedOn",DateTime.Now },
                    {  "QueuedOn",DateTime.Now },
                    { "type",manageType},
                    {  "minimumgap",minimumGap},
                     { "maximumgap", maximumgap},
                      {  "automatically",automatically},
                    {  "autoqueue",autoqueue },
                    {  "boarddescription",boarddescription},
                    {  "link",link},
                    {  "certaintime",certaintime},
                    { "title",title}
                });
                // Under the board, account and type key the update matches at most one row when
                // the key is unique, so a successful save normally returns 1.
                if (status > 0)
                {
                    return status;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sets the next run date on every autopost row for this board and type, across all
        /// accounts.
        /// </summary>
        public static void ChangePinNextUpdateDate(int boardid, DateTime nextupdatedate, Manager.TaskType taskType)
        {
            DBManager.ExecuteNonQuery("UPDATE autopost SET nextUpdatedOn=@newdate WHERE boardid=@boardid AND type=@taskType", new Dictionary<string, object>()
            {
            { "newdate",nextupdatedate},
            {"boardid",boardid},
                {"taskType",taskType}
            });
        }
        /// <summary>
        /// Sets the last run date on every autopost row for this board and type, across all
        /// accounts.
        /// </summary>
        public static void ChangePinLastUpdateDate(int boardid, DateTime lasteupdatedate, Manager.TaskType taskType)
        {
            DBManager.ExecuteNonQuery("UPDATE autopost SET lastUpdated=@lastdate WHERE boardid=@boardid AND type=@taskType", new Dictionary<string, object>()
            {
            { "lastdate",lasteupdatedate},
            {"boardid",boardid},
                {"taskType",taskType}
            });
        }
        /// <summary>
        /// Runs the same statement as ChangePinNextUpdateDate, under a name for board-based tasks.
        /// </summary>
        public static void ChangeBoardNextUpdateDate(int boardID, DateTime NextUpdateDate, Manager.TaskType taskType)
        {
            DBManager.ExecuteNonQuery("UPDATE autopost SET nextUpdatedOn=@newdate WHERE boardid=@boardID AND type=@taskType", new Dictionary<string, object>()
            {
                {"boardID",boardID},
                { "newdate",NextUpdateDate},
                {"taskType",taskType}
            });

        }
        /// <summary>
        /// Runs the same statement as ChangePinLastUpdateDate, under a name for board-based tasks.
        /// </summary>
        public static void ChangeBoardLastUpdateDate(int boardID, DateTime LastUpdatedOn, Manager.TaskType taskType)
        {
            DBManager.ExecuteNonQuery("UPDATE autopost SET lastUpdated=@newdate WHERE boardid=@boardID AND type=@taskType", new Dictionary<string, object>()
            {
                {"boardID",boardID},
                { "newdate",LastUpdatedOn},
                {"taskType",taskType}
            });

        }
        /// <summary>
        /// Reads minimumgap from the autopost row for this board, account and type. Any error from
        /// the enum lookup or the conversion is passed to the caller.
        /// </summary>
        public static int GetMinimumGap(int bid, int accid, Manager.TaskType type)
        {
            GetEnumValue(Convert.ToString(type));

            return Convert.ToInt32(DBManager.ExecuteScalar("Select minimumgap from autopost WHERE boardid=@bid AND accountid=@accid AND type=@type ", new Dictionary<string, object>()
            {
                {"bid",bid },{ "accid",accid},{ "type",type}
            }));
        }
        /// <summary>
        /// Reads maximumgap for this board, account and type. Unlike GetMinimumGap, any exception
        /// is caught and 70 is returned.
        /// </summary>
        public static int GetMaximumGap(int bid, int accid, Manager.TaskType type)
        {
            try
            {
                GetEnumValue(Convert.ToString(type));

                return Convert.ToInt32(DBManager.ExecuteScalar("Select maximumgap from autopost WHERE boardid=@bid AND accountid=@accid AND type=@type", new Dictionary<string, object>()
            {
                {"bid",bid },{ "accid",accid},{ "type",type}
            }));
            }
            catch (Exception)
            {
                return 70;
            }
        }
    }
}
