/*
 * Reads and writes the local SQLite tables for boards, hard-drive images and collected pins, and
 * turns each board or image row into a Board or SearchPinsInfo object. Board rows come in several
 * filtered lists, and every board reader goes through the shared row mapper so all of them fill
 * the same fields. Images and pins are saved with one method each, which picks INSERT or UPDATE:
 * a new row is stamped with the current time, and an update keeps the collected and queued times
 * and stores the object's posted time. Counts, maximum id and maximum queue date feed GetImages,
 * which pages through queued or unposted images a page at a time. Each reader opens its own connection from DBManager and disposes it before
 * returning, so no state is held between calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;

using static PinFlux.Pinterest;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace PinFlux
{
	public partial class Manager
	{

        #region "Board"

        /// <summary>
        /// Returns the account's selected boards (selectedboard=1) that are not flagged deleted,
        /// ordered by local id. An account with no matching rows gives an empty list, never null.
        /// </summary>
        public static List<Board> GetBoardsNotDeleted(int accountID)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' AND selectedboard=1 AND isDeleted=0 ORDER BY id;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Board board = GetBoard(reader);
                            boards.Add(board);
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }

        /// <summary>
        /// Same filter as GetBoardsNotDeleted but without the isDeleted check, so selected boards
        /// that are flagged deleted are included.
        /// </summary>
        public static List<Board> GetBoards(int accountID)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' AND selectedboard=1 ORDER BY id;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Board board = GetBoard(reader);
                            boards.Add(board);
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }

        /// <summary>
        /// Returns every board of the account, selected or not, ordered by the boardid column
        /// rather than the local id.
        /// </summary>
        public static List<Board> GetBoards(int accountID, bool checkboard)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' ORDER BY boardid;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Board board = GetBoard(reader);
                            boards.Add(board);
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }
        /// <summary>
        /// Looks a board up by its local id column and wraps the matches in a list. If nothing
        /// matches, the list is empty.
        /// </summary>
        public static List<Board> GetManualPinBoards(int boardID)
        {
            string query = "SELECT * FROM board WHERE id='" + boardID.ToString() + "' ORDER BY id;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Board board = GetBoard(reader);
                            boards.Add(board);
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }
        /// <summary>
        /// Maps the current reader row onto a new Board. Each column is copied only when it is not
        /// DBNull, so a NULL column leaves that property at the Board default. Every board query in
        /// this class selects all columns so that this mapper can read them all.
        /// </summary>
        private static Board GetBoard(SQLiteDataReader reader)
        {
            Board board = new Board();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                board.BoardId = reader["boardid"].ToString();
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                board.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                board.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }
            if (reader["boardname"] != null && reader["boardname"] != DBNull.Value)
            {
                board.BoardName = reader["boardname"].ToString();
            }
            if (reader["boardurl"] != null && reader["boardurl"] != DBNull.Value)
            {
                board.BoardUrl = reader["boardurl"].ToString();
            }
            if (reader["autoqueue"] != null && reader["autoqueue"] != DBNull.Value)
            {
                board.AutoQueue = Convert.ToBoolean(reader["autoqueue"]);
            }
            if (reader["automaticallypin"] != null && reader["automaticallypin"] != DBNull.Value)
            {
                board.Automatically = Convert.ToBoolean(reader["automaticallypin"]);
            }
            if (reader["selectedboard"] != null && reader["selectedboard"] != DBNull.Value)
            {
                board.SelectedBoard = Convert.ToBoolean(reader["selectedboard"]);
            }
            // nextSearchOn is read as text and parsed with Convert.ToDateTime. This pairs with
            // ChangeBoardNextUpdateTime, which writes the date with DateTime.ToString, so both
            // sides use the current culture's format.
            if (reader["nextSearchOn"] != null && reader["nextSearchOn"] != DBNull.Value)
            {
                board.NextSearchOn = Convert.ToDateTime(reader["nextSearchOn"].ToString());
            }
            if (reader["isDeleted"] != null && reader["isDeleted"] != DBNull.Value)
            {
                board.isDeleted = Convert.ToBoolean(reader["isDeleted"]);
            }
            return board;
        }
        /// <summary>
        /// Finds a board by its boardid column using a bound parameter. A null id is sent as an
        /// empty string. The loop overwrites on each row, so the last match wins, and a fresh empty
        /// Board (not null) comes back when nothing matches.
        /// </summary>
        public static Board GetSelectedBoards(string boardid)
        {
            string query = "SELECT * FROM board WHERE boardid=@boardid ORDER BY boardid;";
            Board board = new Board();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("boardid", boardid ?? string.Empty);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            board = GetBoard(reader);
                        }
                    }
                    reader.Close();
                }
            }
            return board;
        }

        /// <summary>
        /// Returns all boards of the account ordered by boardid; this is the same row set as
        /// GetManageBoards, which orders by id instead.
        /// </summary>
        public static List<Board> GetSelectedBoards(int accid)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accid.ToString() + "' ORDER BY boardid;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            boards.Add(GetBoard(reader));
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }

        /// <summary>
        /// Lists every board of the account in local id order, whatever its selected or deleted
        /// flags.
        /// </summary>
        public static List<Board> GetManageBoards(int accountID)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' ORDER BY id;";
            List<Board> boards = new List<Board>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Board board = GetBoard(reader);
                            boards.Add(board);
                        }
                    }
                    reader.Close();
                }
            }
            return boards;
        }

        /// <summary>
        /// Resolves a pin's board in one query: the subquery reads pins.boardid for the given pin
        /// row, and that value is matched against board.id. Unlike the other single-board readers,
        /// this returns null when the pin or its board is not found.
        /// </summary>
        public static Board GetBoardFromPinID(int pinid)
        {
            string query = "SELECT * FROM board WHERE id = (SELECT boardid FROM pins WHERE id=@pinid)";
            Board board = null;
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("pinid", pinid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        board = GetBoard(reader);
                    }
                    reader.Close();
                }
            }
            return board;
        }

        /// <summary>
        /// Takes only the lowest-id selected board of the account (LIMIT 1). The row is mapped with
        /// GetBoardIDBoardName rather than GetBoard, and an empty Board comes back when the account
        /// has none.
        /// </summary>
        public static Board GetFirstBoardRecord(int accountID)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' AND selectedboard=1 ORDER BY id LIMIT 1;";
            Board board = new Board();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            board = GetBoardIDBoardName(reader);
                        }
                    }
                    reader.Close();
                }
            }
            return board;
        }

        /// <summary>
        /// Counts boards whose local id column equals the given string. Any exception raised by the
        /// scalar call is swallowed, and the method then reports false as if the board did not
        /// exist.
        /// </summary>
        public static bool IsCheckBoardExisting(string boardID)
        {
            string query = "SELECT COUNT(id) FROM board WHERE id=@boardID";
            try
            {
                object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
                {
                    {"boardID",boardID}
                });
                return Convert.ToInt32(result) > 0;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Reads all boards of the account in ascending id order and keeps overwriting the result,
        /// so the Board returned is the row read last. For example, with ids 3, 7 and 12 it returns
        /// board 12. With no rows, it returns an empty Board.
        /// </summary>
        public static Board GetFirstBoard(int accountID)
        {
            string query = "SELECT * FROM board WHERE accountid='" + accountID.ToString() + "' ORDER BY id;";
            Board board = new Board();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                using (SQLiteDataReader reader = new SQLiteCommand(query, conn).ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            board = GetBoard(reader);
                        }
                    }
                    reader.Close();
                }
            }
            return board;
        }

        /// <summary>
        /// Stores the next search time for a board by local id. The date is written as
        /// DateTime.ToString text, which the GetBoard mapper parses back.
        /// </summary>
        public static void ChangeBoardNextUpdateTime(int boardID, DateTime NextUpdateDate)
        {
            string updateQuery = "UPDATE board SET nextSearchOn=@newdate WHERE id=@boardID";
            DBManager.ExecuteNonQuery(updateQuery, new Dictionary<string, object>
			{
				{"boardID", boardID},
                {"newdate",NextUpdateDate.ToString()}
			});
        }
        #endregion

        #region "Images"

        /// <summary>
        /// Tells whether an image row already exists for this board, account, task type and image
        /// URL. These four values together are what identifies a stored hard-drive image.
        /// </summary>
        public static bool IsImagesExisting(int BoardID, int AccountID, string url, TaskType manageType)
        {
            string query = "SELECT COUNT(id) FROM harddriveImage WHERE boardid=@boardID AND accountid=@AccountID AND type=@type AND imageurl=@url";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"boardID", BoardID},
				{"AccountID", AccountID},
				{"type" , manageType },
                {"url",url}
			});

            return Convert.ToInt32(result) > 0;
        }

        
        /// <summary>
        /// Returns the id of the image matching the same four-part key that IsImagesExisting
        /// checks. The result is converted from the scalar result of DBManager.ExecuteScalar.
        /// </summary>
        public static int GetImageId(int BoardID,int AccountID, string url, TaskType manageType)
        {
            string query = "SELECT id FROM harddriveImage WHERE boardid=@boardID AND accountid=@AccountID AND type=@type AND imageurl=@url";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"boardID", BoardID},
				{"AccountID", AccountID},
				{"type" , manageType },
				{"url", url}
			});
            
                return  Convert.ToInt32(result);
                
            
        }

        /// <summary>
        /// Saves one hard-drive image: an ID of 0 means a new row (INSERT), and any other ID
        /// updates that row. The return value is the affected-row count from ExecuteNonQuery, not
        /// the new row's id. It is 0 when nothing changed or when the call throws.
        /// </summary>
        public static int SaveImages(SearchPinsInfo Image, bool lockit , TaskType manageType , bool task)
        {


            string query = string.Empty;
            // This test alone decides between INSERT and UPDATE. A record read back from the
            // database keeps its id and is therefore always updated.
            if (Image.ID == 0)
            {
                
                    query = "INSERT INTO harddriveImage(boardname,boardid,imageurl,description,accountid,redirectlink,collectedOn,Posted,postedOn,IsQueued,QueuedOn,IsError,ErrorName,IsHide,type,autoqueue,title) " +
                "VALUES(@boardname,@boardID,@imageurl,@description,@accountID,@redirectlink,@collectedOn,@posted,@postedOn,@IsQueued,@QueuedOn,@IsError,@ErrorName,@IsHide,@type,@autoqueue,@title);";
                
                
            }
            else
            {
                
                    query = "UPDATE harddriveImage SET imageurl=@imageurl, boardname=@boardname,description=@description,redirectlink=@redirectlink, postedOn=@postedOn, Posted=@posted, IsQueued=@IsQueued, IsError=@IsError," +
                 "ErrorName=@ErrorName, IsHide=@IsHide,type=@type,boardid=@boardID,accountid=@accountID,autoqueue=@autoqueue,title=@title WHERE ID=@imageid";
                
            }
            try
            {
                 
                // A new image gets the current time as its collectedOn, postedOn and QueuedOn. An
                // update keeps the row's collectedOn and QueuedOn, so its place in the QueuedOn
                // orderings of GetImages and GetPostImage stays, and stores the image's own
                // PostedOn, which the posting job sets when it posts. A null description, link or
                // error name is stored as a single space.
                var result = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>(){
                { "boardname" , Image.BoardName   },
                { "imageurl"  , Image.ImageUrl    },
                { "accountID" , Image.AccountID   },
                { "boardID"   , Image.BoardID     },
                { "description" , Image.Description != null ? Image.Description : " "    },
                { "redirectlink" ,Image.Link != null ? Image.Link : " "   },
                { "collectedOn"  , DateTime.Now   },
                { "posted"       , Image.Posted   },
                { "postedOn"     , Image.ID == 0 ? DateTime.Now : Image.PostedOn },
                { "IsQueued"   , Image.IsQueued  },
                { "QueuedOn"   , DateTime.Now   },
                { "IsError"    , Image.IsError   },
                { "ErrorName"  , Image.ErrorName != null ? Image.ErrorName : " " },
                { "IsHide"     , Image.IsHide    },
                { "type"        , manageType },
                { "autoqueue",Image.AutoQueue},
                { "title"       , Image.Title  },
                {"imageid" , Image.ID          }
            });
                    if (result > 0)
                    {
                        return result;
                    }
            }
            catch (Exception)
            {
                // Any database exception is turned into a 0 result, so callers cannot tell a
                // failure apart from an update that matched no row.
                return 0;
            }
            return 0;    
        }

        /// <summary>
        /// Gets the count of unposted images that are not queued.
        /// </summary>
        /// <param name="BoardID">board id</param>
        /// <returns>unposted image count</returns>
        public static int GetUnpostedImageCount(int BoardID,TaskType manageType)
        {
            // Counts images that are waiting to be queued: not errored, not hidden, not posted,
            // and with neither IsQueued nor autoqueue set. An image with autoqueue=1 is counted by
            // GetImageCountInQueued instead.
            string query = "SELECT COUNT(ID) FROM harddriveImage WHERE IsError=0 AND boardid=@BoardID AND posted=0 AND IsQueued=0 AND autoqueue=0 AND IsHide=0 AND type=@type";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"BoardID", BoardID},
                {"type",manageType }
			});
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Get harddrive Image information by ID.
        /// </summary>
        /// <param name="imageid">Image id</param>
        /// <returns>Image information</returns>
        public static SearchPinsInfo GetImageFromID(int imageid, TaskType manageType)
        {
            // Returns null when no row has this id, and also when the row exists but has a
            // different task type.
            string query = "SELECT * FROM harddriveImage WHERE id=@imageid AND type=@type";
            SearchPinsInfo img = null;
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("imageid", imageid);
                cmd.Parameters.AddWithValue("type", manageType);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        img = GetImage(reader);
                    }
                    reader.Close();
                }
            }
            return img;
        }

        /// <summary>
        /// Gets the queued Image count.
        /// </summary>
        /// <param name="BoardID">board id</param>
        /// <returns>queued Image count</returns>
        public static int GetImageCountInQueued(int BoardID, TaskType manageType)
        {
            // Counts images that are not errored, hidden or posted and that are queued either
            // explicitly (IsQueued=1) or through autoqueue=1.
            string query = "SELECT COUNT(boardid) FROM harddriveImage WHERE IsError=0 AND boardid=@boardid AND IsHide=0 AND posted=0 AND (IsQueued=1 OR autoqueue=1)  AND type=@type";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"boardid", BoardID},
                {"type",manageType }
			});
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Gets the max image id.
        /// </summary>
        /// <param name="boardid">board id</param>
        public static int GetImageMaxID(int boardid, bool ISpostingpin, TaskType manageType)
        {
            // Gives the highest image id for one of two sets. The posting set is queued or
            // autoqueued images, and it has no Posted filter. The other set is unposted images
            // that are neither queued nor autoqueued. MAX over no rows yields NULL, read back as
            // DBNull and turned into 0.
            if (ISpostingpin)
            {
                string query = "SELECT MAX(id) FROM harddriveImage WHERE IsError=0 AND boardid=@boardid  AND ishide = 0 AND (IsQueued=1 OR autoqueue=1) AND type=@type";
                object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
				{
					{"boardid", boardid},
                    {"type",manageType  }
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
                string query = "SELECT MAX(id) FROM harddriveImage WHERE IsError=0 AND boardid=@boardid  And ishide = 0 And Posted = 0 and IsQueued=0 AND autoqueue=0 AND type=@type";
                object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
				{
					{"boardid", boardid},
                    {"type",manageType  }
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
        /// Get lastest scheduled date max 
        /// </summary>
        /// <param name="boardid">board id</param>
        /// <returns>schedule date max</returns>
        public static DateTime GetImageMaxDate(int boardid,TaskType manageType)
        {
            // Gives the latest QueuedOn among unposted queued or autoqueued images of the board.
            // When there are none, MAX returns NULL and the current time is used, so the posting
            // query in GetImages still has an upper bound.
            string query = "SELECT MAX(QueuedOn) FROM harddriveImage WHERE IsError=0 AND  boardid=@boardid  And IsHide = 0 And Posted = 0 AND (IsQueued =1 OR autoqueue=1) AND type=@type";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"boardid", boardid},
                {"type",manageType }
			});

            if (result != DBNull.Value)
            {
                return Convert.ToDateTime(result);
            }
            else
            {
                return DateTime.Now;
            }
        }


        /// <summary>
        /// Gets the harddrive Images.
        /// </summary>
        /// <param name="boardid">board id</param>
        /// <param name="currentAccountID">account id</param>
        /// <param name="page">page number</param>
        /// <param name="accordingToPaging">column to sort by</param>
        /// <param name="order">order</param>
        /// <returns>Pin list</returns>
        public static List<SearchPinsInfo> GetImages(int boardid, int currentAccountID, int page,
            int pagesize, string accordingToPaging, string order, bool ISpostingpin, TaskType manageType, bool sortBy = false)
        {
            // Builds one page of images for a board and account, in either posting mode (queued or
            // autoqueued) or unposted mode. Before the SQL is built, it computes the maximum id,
            // and in posting mode the maximum queue date as well, using the same filters. That
            // value is bound as @startid, so the page covers only rows that existed when the
            // maximum was read.
            string query = "";
            string orderByColumn = "ORDER BY id DESC";
            int isQueued = 0;
            int maxImageID = 0;
            DateTime maxDate = default(DateTime); ;

            // The offset is (page - 1) * pagesize. For example, with a pagesize of 20, page 3
            // gives offset 40 and returns rows 41 to 60. Page 1 gives offset 0.
            int offset = ((page - 1) * pagesize);
            int curSize = pagesize;

            // The sort column is concatenated into ORDER BY, so anything other than a plain
            // identifier, such as "postedOn desc", is replaced with an empty string. A null or
            // empty string makes the code below fall back to the default ordering.
            if (accordingToPaging != null && !Regex.IsMatch(accordingToPaging, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                accordingToPaging = "";
            }
            // Only the keyword DESC, in any letter case and ignoring surrounding spaces, gives
            // descending order. Any other value, including null, becomes ASC.
            order = string.Equals((order ?? "").Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

            // Posting mode orders by queue time, newest first, and bounds by the maximum queue
            // date. Unposted mode keeps "ORDER BY id DESC" and bounds by the maximum id.
            if (ISpostingpin)
            {
                isQueued = 1;
                orderByColumn = "ORDER BY QueuedOn DESC";
                maxDate = GetImageMaxDate(boardid,manageType);
                maxImageID = GetImageMaxID(boardid, ISpostingpin, manageType);
            }
            else
            {
                maxImageID = GetImageMaxID(boardid, ISpostingpin, manageType);
            }


            if (isQueued == 1)
            {
                if (sortBy == true && !string.IsNullOrEmpty(accordingToPaging))
                {
                    // In the posting branch, a caller-chosen sort drops the QueuedOn<=@startid
                    // bound, so all queued or autoqueued rows of the board are paged in that
                    // column order.
                    query = "SELECT * FROM harddriveImage WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND IsHide=0 AND (IsQueued=" + isQueued.ToString() + " OR autoqueue=1) " +
                        "ORDER BY " + accordingToPaging + " " + order + " LIMIT " + offset.ToString() + "," + curSize.ToString();
                }
                else
                {
                    // The posting default keeps queued or autoqueued rows whose QueuedOn is no
                    // later than the computed maximum date, newest first. Neither posting query
                    // filters on Posted.
                    query = "SELECT * FROM harddriveImage WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND IsHide=0 AND (IsQueued=" + isQueued.ToString() + " OR autoqueue=1) " +
                        " AND QueuedOn<=@startid " + orderByColumn + " LIMIT " + offset.ToString() + "," + curSize.ToString();
                }
            }
            else if (isQueued == 0)
            {
                if (sortBy == true && !string.IsNullOrEmpty(accordingToPaging))
                {
                    // Unposted mode requires Posted=0, IsQueued=0 and autoqueue=0, and keeps the
                    // id<=@startid bound whether or not a custom sort column is given.
                    query = "SELECT * FROM harddriveImage WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0 " +
                        " AND IsQueued=" + isQueued.ToString() + " AND IsHide=0 AND id<=@startid ORDER BY " + accordingToPaging + " " + order + " LIMIT " + offset.ToString() + "," + curSize.ToString();
                }
                else
                {
                    query = "SELECT * FROM harddriveImage WHERE IsError=0 AND type=@type AND boardid=@boardid AND accountid=@currentAccountID AND Posted=0 AND autoqueue=0 " +
                        " AND IsQueued=" + isQueued.ToString() + " AND IsHide=0 AND id<=@startid " + orderByColumn + " LIMIT " + offset.ToString() + "," + curSize.ToString();
                }
            }

            
            List<SearchPinsInfo> imageList = new List<SearchPinsInfo>();
            using (SQLiteConnection conn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, conn);
                cmd.Parameters.AddWithValue("currentAccountID", currentAccountID);
                cmd.Parameters.AddWithValue("boardid", boardid);
                cmd.Parameters.AddWithValue("type", manageType);
                // @startid is bound as a date in posting mode and as an integer id otherwise, to
                // match the QueuedOn or id comparison in the chosen query.
                if (ISpostingpin)
                {
                    cmd.Parameters.AddWithValue("startid", Convert.ToDateTime(maxDate));
                }
                else
                {
                    cmd.Parameters.AddWithValue("startid", maxImageID);
                }
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            imageList.Add(GetImage(reader));
                        }

                    }
                    reader.Close();
                }
            }
            return imageList;
        }

        /// <summary>
        /// Returns the oldest queued, unposted, non-error, visible image of the board (ascending
        /// QueuedOn, LIMIT 1), joined to its autopost row of the given task type. The image needs
        /// IsQueued=1, and either the board's autopost.automatically is 1 or the image itself has
        /// autoqueue=1. When IspostingPin is false, or no row qualifies, the result is null.
        /// </summary>
        public static UserInfo GetPostImage(int boardID, bool IspostingPin, TaskType tasktype)
        {
            if (IspostingPin == true)
            {
                string query = "SELECT * FROM harddriveImage INNER JOIN autopost ON harddriveImage.boardid=autopost.boardid " +
                    " WHERE (autopost.automatically=@automatically OR harddriveImage.autoqueue=1) AND harddriveImage.boardid=@boardID AND harddriveImage.IsQueued = 1 AND harddriveImage.posted = 0 AND harddriveImage.IsError = 0" +
                    " AND harddriveImage.IsHide = 0 AND autopost.type=@taskType ORDER BY harddriveImage.QueuedOn LIMIT 1";

                using (SQLiteConnection conn = DBManager.GetConnection())
                {
                    SQLiteCommand cmd = new SQLiteCommand(query, conn);
                    cmd.Parameters.AddWithValue("boardID", boardID);
                    cmd.Parameters.AddWithValue("automatically",1);
                    cmd.Parameters.AddWithValue("taskType", tasktype);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // Returning from inside the using blocks still disposes the reader and
                            // the connection. The row is mapped by the GetPostImage(reader)
                            // overload into a UserInfo.
                            return GetPostImage(reader);
                        }
                        reader.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the most recent postedOn across pins, followusers and harddriveImage, which are
        /// combined with UNION ALL. The err=0 condition belongs only to the last SELECT, so errored
        /// hard-drive images are left out while pins and followusers rows count whatever their
        /// IsError value. When all tables are empty, the current time is returned.
        /// </summary>
        public static DateTime GetPostPinMaxDate()
        {
            string query = "SELECT MAX(p),err FROM(SELECT postedOn as p,IsError as err from pins " +
                            "UNION " +
                            " all SELECT postedOn as p,isError as err from followusers " +
                            "UNION all SELECT " +
                            " postedOn as p,IsError as err from harddriveImage WHERE err=0)";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>());

            if (result != DBNull.Value)
            {
                return Convert.ToDateTime(result);
            }
            else
            {
                return DateTime.Now;
            }
        }




        #endregion



        #region Pins
        /// <summary>
        /// A collected pin is identified by board, remote pin id, account and task type. The same
        /// pin id on another board or for another type counts as a different row.
        /// </summary>
        public static bool IsPinExisting(int BoardID, int AccountID, string PinID, TaskType manageType)
        {
            string query = "SELECT COUNT(id) FROM pins WHERE boardid=@boardID AND pinid=@pinid AND accountid=@AccountID AND type=@type";
            object result = DBManager.ExecuteScalar(query, new Dictionary<string, object>
			{
				{"boardID", BoardID},
				{"AccountID", AccountID},
                {"pinid",PinID},
				{"type" , manageType }
			});

            return Convert.ToInt32(result) > 0;
        }
        /// <summary>
        /// Saves a collected pin with either an INSERT or an UPDATE. Like SaveImages, it returns
        /// the affected-row count, 0 when nothing changed, or 0 on any exception.
        /// </summary>
        public static int SavePins(SearchPinsInfo pin, bool lockit, TaskType manageType, bool task)
        {            
            string query = string.Empty;
            // An INSERT happens only when no row has this key and both lockit and task are true.
            // In every other case an UPDATE keyed on board, account, pin id and type runs. So a
            // new pin saved with lockit false matches no row and returns 0.
            if (!IsPinExisting(pin.BoardID, pin.AccountID, pin.PinId, manageType) && lockit != false && task != false)
            {
                query = "INSERT INTO pins(boardname"
                    + ",boardid"
                    + ",imageurl"
                    + ",description"
                    + ",accountid"
                    + ",title"
                    + ",pinid"
                    + ",link,thumbnail"
                    + ",keyword"
                    + ",collectedOn"
                    + ",posted"
                    + ",postedOn"
                    + ",IsQueued"
                    + ",QueuedOn"
                    + ",IsError"
                    + ",ErrorName"
                    + ",IsHide"
                    + ",type"
                    + ",redirectlink"
                    + ",autoqueue"
                    + ",schedulefor)"
                + " VALUES("
                    + "@boardName"
                    + ",@boardID"
                    + ",@imageUrl"
                    + ",@description"
                    + ",@accountID"
                    + ",@title"
                    + ",@pinid"
                    + ",@link"
                    + ",@thumbnail"
                    + ",@keyword"
                    + ",@collectedOn"
                    + ",@posted"
                    + ",@postedOn"
                    + ",@IsQueued"
                    + ",@QueuedOn"
                    + ",@IsError"
                    + ",@ErrorName"
                    + ",@IsHide"
                    + ",@type"
                    + ",@RedirectLink"
                    + ",@autoqueue"
                    + ",@schedulefor);";
            }
            else
            {
                // The WHERE clause uses the same four key values that the SET list writes, so an
                // update never moves a pin to another board, account or type. It keeps the row's
                // collectedOn and QueuedOn. A pin read back from the database (ID not 0) stores its
                // own PostedOn, which the posting job sets when it posts; any other pin gets the
                // current time.
                query = "UPDATE pins SET boardname=@boardName"
                    + ", imageurl=@imageUrl"
                    + ", description=@description"
                    + ", title=@title"
                    + ", pinid=@pinid"
                    + ", link=@link"
                    + ",thumbnail=@thumbnail"
                    + ", postedOn=@postedOn"
                    + ",keyword=@keyword"
                    + ", posted=@posted"
                    + ", IsQueued=@IsQueued"
                    + ", IsError=@IsError"
                    + ",ErrorName=@ErrorName"
                    + ", IsHide=@IsHide"
                    + ",type=@type,boardid=@boardID,accountid=@accountID,redirectlink=@RedirectLink,autoqueue=@autoqueue,schedulefor=@schedulefor " +
                    " WHERE boardid=@boardID AND accountid=@accountID AND pinid=@pinid AND type=@type";
            }

            try
            {
            // redirectlink is filled from Pinurl, and link from Link. Unlike SaveImages, null
            // description, error name and other text values are passed through unchanged instead
            // of being replaced with a space.
            var result = DBManager.ExecuteNonQuery(query, new Dictionary<string, object>(){
                { "pinid", pin.PinId}  ,                         
                { "boardName" , pin.BoardName   },
                { "accountID" , pin.AccountID   },
                { "boardID"   , pin.BoardID     },
                { "imageUrl"  , pin.ImageUrl    },
                { "description" , pin.Description    },
                { "title"       , pin.Title  },
                { "thumbnail"  ,pin.Thumbnail   },
                { "link"        , pin.Link},
                { "keyword"     , pin.Keyword   },
                { "collectedOn"  , DateTime.Now   },
                { "posted"       , pin.Posted   },
                { "postedOn"    , pin.ID == 0 ? DateTime.Now : pin.PostedOn },
                { "IsQueued"   , pin.IsQueued  },
                { "QueuedOn"   , DateTime.Now   },
                { "IsError"    , pin.IsError   },
                { "ErrorName"  , pin.ErrorName },
                { "IsHide"     , pin.IsHide    },
                {"RedirectLink",pin.Pinurl },
                { "type"        , manageType },
                {"autoqueue",pin.AutoQueue},
                {"schedulefor",pin.Schedule}
            
            });
            if (result > 0)
            {
                return result;
            }
            }
            catch(Exception)
            {                
                
                return 0;
            }
            return 0;
        }
        #endregion
    }
}
