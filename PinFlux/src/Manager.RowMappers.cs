/*
 * Reads the local SQLite store and turns its rows into the objects the scheduling, queueing and
 * posting code works with. A few public methods run their own queries, for the highest
 * unfollow-user id for an account and one unfollow user by user id; GetEnumValue turns a task-type
 * name into its number.
 * The private mappers each take a reader that the caller has already moved onto a row with Read()
 * and copy that row's columns into a fresh object. They copy only the columns that are present and
 * not SQL NULL, so any field whose column is NULL keeps the default the new object starts with.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace PinFlux
{
     public partial class Manager
    {

        #region unfollow user

        /// <summary>
        /// Gets the unfollow user max id.
        /// </summary>
        /// <param name="accountID">The account identifier.</param>
        /// <returns></returns>
        public static int GetUnFollowUserMaxID(int accountID,bool ISpostingpin)
        {
            // With false, only rows that are neither hidden nor posted count, so the result is the
            // newest row still waiting. With true, every row of the account counts. Example: the
            // account has ids 3, 7 and 9 and row 9 is hidden. The call returns 7 with false and 9
            // with true.
            if (ISpostingpin == false)
            {
                // ExecuteScalar returns the single MAX value, and the account id is passed as a
                // bound parameter rather than joined into the SQL text.
                var output = DBManager.ExecuteScalar("SELECT MAX(id) FROM unfollowusers WHERE accountid=@accountID  AND ishide = 0 AND Posted = 0", new Dictionary<string, object>() {
                { "accountID", accountID } });


                // MAX over no matching rows gives SQL NULL, which comes back as DBNull. So an
                // account with no rows, or with only hidden or posted rows, makes the method
                // return 0 instead of throwing in Convert.
                if (output != DBNull.Value)
                {
                    return Convert.ToInt32(output);
                }
                return 0;
            }
            else
            {
                // The same lookup as above, but without the ishide and Posted filters.
                var output = DBManager.ExecuteScalar("SELECT MAX(id) FROM unfollowusers WHERE accountid=@accountID", new Dictionary<string, object>() {
                { "accountID", accountID } });


                // The same empty-set rule applies: no rows for the account gives DBNull, and the
                // method returns 0.
                if (output != DBNull.Value)
                {
                    return Convert.ToInt32(output);
                }
                return 0;
            }


        }

        /// <summary>
        /// Gets the unfollow user from identifier.
        /// </summary>
        /// <param name="accountID">The account identifier.</param>
        /// <param name="userID">The user identifier.</param>
        /// <returns></returns>
        public static Pinterest.UserInfo GetUnFollowUserFromID(int accountID, string userID)
        {
            // The object is created before the query runs. A user id with no matching row
            // therefore returns an empty UserInfo, not null, and callers must check its fields to
            // tell the two cases apart.
            Pinterest.UserInfo userInfo = new Pinterest.UserInfo();
            var query = @"SELECT * FROM unfollowusers WHERE accountid=@accountID AND userid=@userID";

            // The using blocks dispose the reader, then the command, then the connection, even
            // when an exception is thrown. Nothing read from the database outlives this method
            // except the mapped object.
            using (SQLiteConnection connection = DBManager.GetConnection()) //open connection
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, connection)) //sqlcommand
                {
                    // Both values are bound as parameters, so a user id that contains quotes
                    // cannot change the query.
                    cmd.Parameters.AddWithValue("accountID", accountID);
                    cmd.Parameters.AddWithValue("userID", userID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // If several rows share the same account and user id, the loop keeps
                        // overwriting userInfo, and the last row read is the one returned.
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // Each row is passed to GetUnFollowUser while the reader sits on
                                // it. The reader has to be used inside this loop, because it is
                                // disposed as soon as the block ends.
                                userInfo = GetUnFollowUser(reader);
                            }
                        }
                    }
                }
            }
            return userInfo;
        }
        #endregion


        /// <summary>
        /// Enum.Parse matches the exact member name, case-sensitive, and also accepts a numeric
        /// string. A name that is not a TaskType member throws ArgumentException. The cast then
        /// turns the enum into its underlying int value.
        /// </summary>
        public static int GetEnumValue(string enumtype)
        {
            return (int)(TaskType)Enum.Parse(typeof(TaskType), enumtype);
        }
        /// <summary>
        /// Maps a row of per-account schedule settings: board, minimum and maximum gap, the
        /// automatic and auto-queue flags, title, description, link and a certain time. The
        /// object's Description is filled from the boarddescription column, not from a column named
        /// description. Unlike the other mappers, this one reads no id column.
        /// </summary>
        private static Pinterest.UserInfo GetLoad(SQLiteDataReader reader)
        {
            Pinterest.UserInfo UserInfo = new Pinterest.UserInfo();
            // The null check covers a column lookup that yields null. The DBNull check covers a
            // SQL NULL stored in the column. Each field is assigned only when both pass.
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                UserInfo.AccountID = Convert.ToInt32(reader["accountid"]);
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
                UserInfo.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
                UserInfo.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
            // Convert.ToBoolean on an integer column gives true for any non-zero value and false
            // for 0.
            if (reader["automatically"] != null && reader["automatically"] != DBNull.Value)
                UserInfo.Automatically = Convert.ToBoolean(reader["automatically"]);
            if (reader["autoqueue"] != null && reader["autoqueue"] != DBNull.Value)
                UserInfo.AutoQueue = Convert.ToBoolean(reader["autoqueue"]);
            if (reader["title"] != null && reader["title"] != DBNull.Value)
                UserInfo.Title = reader["title"].ToString();
            if (reader["boarddescription"] != null && reader["boarddescription"] != DBNull.Value)
                UserInfo.Description = reader["boarddescription"].ToString();
            if (reader["link"] != null && reader["link"] != DBNull.Value)
                UserInfo.Link = reader["link"].ToString();
            if (reader["certaintime"] != null && reader["certaintime"] != DBNull.Value)
                UserInfo.CertainTime = Convert.ToInt32(reader["certaintime"]);
            return UserInfo;
        }

        /// <summary>
        /// Maps one collected image row, including the board name that is read from the same row.
        /// </summary>
        private static Pinterest.SearchPinsInfo GetImage(SQLiteDataReader reader)
        {
            Pinterest.SearchPinsInfo SearchPinsInfo = new Pinterest.SearchPinsInfo();

            if (reader["id"] != null && reader["id"] != DBNull.Value)
                SearchPinsInfo.ID = Convert.ToInt32(reader["id"]);
            if (reader["imageurl"] != null && reader["imageurl"] != DBNull.Value)
                SearchPinsInfo.ImageUrl = reader["imageurl"].ToString();
            if (reader["description"] != null && reader["description"] != DBNull.Value)
                SearchPinsInfo.Description = reader["description"].ToString();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                SearchPinsInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                SearchPinsInfo.AccountID = Convert.ToInt32(reader["accountid"]);
            if (reader["IsHide"] != null && reader["IsHide"] != DBNull.Value)
                SearchPinsInfo.IsHide = Convert.ToBoolean(reader["IsHide"]);
            // The type column is stored as text and parsed back into TaskType the same way
            // GetEnumValue parses it. A value that is not a member name or a number makes the
            // whole mapping throw.
            if (reader["type"] != null && reader["type"] != DBNull.Value)
                SearchPinsInfo.Type = (TaskType)Enum.Parse(typeof(TaskType), reader["type"].ToString());
            if (reader["IsQueued"] != null && reader["IsQueued"] != DBNull.Value)
                SearchPinsInfo.IsQueued = Convert.ToBoolean(reader["IsQueued"]);
            // CollectedOn is set only when the row has a value. Otherwise it keeps the default
            // DateTime.
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
                SearchPinsInfo.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);

            if (reader["boardname"] != null && reader["boardname"] != DBNull.Value)
                SearchPinsInfo.BoardName = reader["boardname"].ToString();
            // The object's Link is filled from the redirectlink column.
            if (reader["redirectlink"] != null && reader["redirectlink"] != DBNull.Value)
                SearchPinsInfo.Link = reader["redirectlink"].ToString();
            if (reader["autoqueue"] != null && reader["autoqueue"] != DBNull.Value)
                SearchPinsInfo.AutoQueue = Convert.ToBoolean(reader["autoqueue"]);
            if (reader["title"] != null && reader["title"] != DBNull.Value)
                SearchPinsInfo.Title = reader["title"].ToString();

            return SearchPinsInfo;
        }


        /// <summary>
        /// Maps only the id, name and URL of a board. It is meant for rows that carry just these
        /// three columns, such as board pickers. Every other Board field stays at its default.
        /// </summary>
        private static Pinterest.Board GetBoardIDBoardName(SQLiteDataReader reader)
        {
            Pinterest.Board Board = new Pinterest.Board();

            if (reader["id"] != null && reader["id"] != DBNull.Value)
                Board.ID = Convert.ToInt32(reader["id"]);
            if (reader["boardname"] != null && reader["boardname"] != DBNull.Value)
                Board.BoardName = Convert.ToString(reader["boardname"]);
            if (reader["boardurl"] != null && reader["boardurl"] != DBNull.Value)
                Board.BoardUrl = Convert.ToString(reader["boardurl"]);

            return Board;
        }

        /// <summary>
        /// Maps a follower row to its row id, owning account and user id. The user id is kept as a
        /// string, matching the text comparison used when unfollow users are looked up by user id.
        /// </summary>
        private static Pinterest.Followers GetFollower(SQLiteDataReader reader)
        {
            Pinterest.Followers Followers = new Pinterest.Followers();

            if (reader["id"] != null && reader["id"] != DBNull.Value)
                Followers.ID = Convert.ToInt32(reader["id"]);
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                Followers.AccountId = Convert.ToInt32(reader["accountid"]);
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
                Followers.Userid = reader["userid"].ToString();


            return Followers;
        }
        /// <summary>
        /// Maps a full profile row for a user to follow: names, gender, image URLs in four sizes,
        /// type, the queued, posted and collected timestamps, the unfollowed flag and the pin,
        /// follower and board counts.
        /// </summary>
        private static Pinterest.UserInfo GetFollowUser(SQLiteDataReader reader)
        {
            Pinterest.UserInfo UserInfo = new Pinterest.UserInfo();

            if (reader["id"] != null && reader["id"] != DBNull.Value)
                UserInfo.ID = Convert.ToInt32(reader["id"]);
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
                UserInfo.FirstName = reader["firstname"].ToString();
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
                UserInfo.LastName = reader["lastname"].ToString();
            if (reader["fullname"] != null && reader["fullname"] != DBNull.Value)
                UserInfo.FullName = reader["fullname"].ToString();
            if (reader["username"] != null && reader["username"] != DBNull.Value)
                UserInfo.UserName = reader["username"].ToString();
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
                UserInfo.UserID = reader["userid"].ToString();
            if (reader["gender"] != null && reader["gender"] != DBNull.Value)
                UserInfo.Gender = reader["gender"].ToString();
            if (reader["imagemediumurl"] != null && reader["imagemediumurl"] != DBNull.Value)
                UserInfo.imagemediumurl = reader["imagemediumurl"].ToString();
            if (reader["imagexlargeurl"] != null && reader["imagexlargeurl"] != DBNull.Value)
                UserInfo.imagexlargeurl = reader["imagexlargeurl"].ToString();
            if (reader["imagesmallurl"] != null && reader["imagesmallurl"] != DBNull.Value)
                UserInfo.imagesmallurl = reader["imagesmallurl"].ToString();
            // Here type is kept as the raw string. It is not parsed into TaskType as it is in
            // GetImage.
            if (reader["type"] != null && reader["type"] != DBNull.Value)
                UserInfo.Type = reader["type"].ToString();
            if (reader["imagelargeurl"] != null && reader["imagelargeurl"] != DBNull.Value)
                UserInfo.imagelargeurl = reader["imagelargeurl"].ToString();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);

            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                UserInfo.AccountID = Convert.ToInt32(reader["accountid"]);
            // The three timestamps are independent. A row that was collected but never queued or
            // posted fills only CollectedOn, and the other two keep the default DateTime.
            if (reader["QueuedOn"] != null && reader["QueuedOn"] != DBNull.Value)
                UserInfo.QueuedOn = Convert.ToDateTime(reader["QueuedOn"]);
            if (reader["PostedOn"] != null && reader["PostedOn"] != DBNull.Value)
                UserInfo.PostedOn = Convert.ToDateTime(reader["PostedOn"]);
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
                UserInfo.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            if (reader["isUnfollowed"] != null && reader["isUnfollowed"] != DBNull.Value)
                UserInfo.IsUnFollowed = Convert.ToBoolean(reader["isUnfollowed"]);
            if (reader["pinscount"] != null && reader["pinscount"] != DBNull.Value)
                UserInfo.PinsCount = Convert.ToInt32(reader["pinscount"]);
            if (reader["followerscount"] != null && reader["followerscount"] != DBNull.Value)
                UserInfo.FollowersCount = Convert.ToInt32(reader["followerscount"]);
            // The count is read from the boardcount column into BoardsCount.
            if (reader["boardcount"] != null && reader["boardcount"] != DBNull.Value)
                UserInfo.BoardsCount = Convert.ToInt32(reader["boardcount"]);

            return UserInfo;
        }


        /// <summary>
        /// Maps rows of users the account already follows. The follow date is stored in
        /// CollectedOn, so code that reads these objects sees the follow time under that name.
        /// </summary>
        private static Pinterest.UserInfo GetFollowedUsers(SQLiteDataReader reader)
        {
            Pinterest.UserInfo UserInfo = new Pinterest.UserInfo();
            if (reader["id"] != null && reader["id"] != DBNull.Value)
                UserInfo.ID = Convert.ToInt32(reader["id"]);
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
                UserInfo.FirstName = reader["firstname"].ToString();
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
                UserInfo.LastName = reader["lastname"].ToString();
            if (reader["fullname"] != null && reader["fullname"] != DBNull.Value)
                UserInfo.FullName = reader["fullname"].ToString();
            if (reader["username"] != null && reader["username"] != DBNull.Value)
                UserInfo.UserName = reader["username"].ToString();
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
                UserInfo.UserID = reader["userid"].ToString();
            if (reader["gender"] != null && reader["gender"] != DBNull.Value)
                UserInfo.Gender = reader["gender"].ToString();

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                UserInfo.AccountID = Convert.ToInt32(reader["accountid"]);
            if (reader["followeddate"] != null && reader["followeddate"] != DBNull.Value)
                UserInfo.CollectedOn = Convert.ToDateTime(reader["followeddate"]);
            // isfollowed is kept as an int rather than a bool, so callers compare it with numbers.
            if (reader["isfollowed"] != null && reader["isfollowed"] != DBNull.Value)
                UserInfo.isFollowed = Convert.ToInt32(reader["isfollowed"]);



            return UserInfo;
        }

        /// <summary>
        /// Maps the same profile columns as GetFollowUser, apart from the pin, follower and board
        /// counts, for follow users handled together with auto-posting. It reads the same QueuedOn,
        /// PostedOn and CollectedOn timestamps.
        /// </summary>
        private static Pinterest.UserInfo GetFollowUserWithAutoPost(SQLiteDataReader reader)
        {
            Pinterest.UserInfo UserInfo = new Pinterest.UserInfo();

            if (reader["id"] != null && reader["id"] != DBNull.Value)
                UserInfo.ID = Convert.ToInt32(reader["id"]);
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
                UserInfo.FirstName = reader["firstname"].ToString();
            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
                UserInfo.LastName = reader["lastname"].ToString();
            if (reader["fullname"] != null && reader["fullname"] != DBNull.Value)
                UserInfo.FullName = reader["fullname"].ToString();
            if (reader["username"] != null && reader["username"] != DBNull.Value)
                UserInfo.UserName = reader["username"].ToString();
            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
                UserInfo.UserID = reader["userid"].ToString();
            if (reader["gender"] != null && reader["gender"] != DBNull.Value)
                UserInfo.Gender = reader["gender"].ToString();
            if (reader["imagemediumurl"] != null && reader["imagemediumurl"] != DBNull.Value)
                UserInfo.imagemediumurl = reader["imagemediumurl"].ToString();
            if (reader["imagexlargeurl"] != null && reader["imagexlargeurl"] != DBNull.Value)
                UserInfo.imagexlargeurl = reader["imagexlargeurl"].ToString();
            if (reader["imagesmallurl"] != null && reader["imagesmallurl"] != DBNull.Value)
                UserInfo.imagesmallurl = reader["imagesmallurl"].ToString();
            if (reader["type"] != null && reader["type"] != DBNull.Value)
                UserInfo.Type = reader["type"].ToString();
            if (reader["imagelargeurl"] != null && reader["imagelargeurl"] != DBNull.Value)
                UserInfo.imagelargeurl = reader["imagelargeurl"].ToString();
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
                UserInfo.BoardID = Convert.ToInt32(reader["boardid"]);

            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
                UserInfo.AccountID = Convert.ToInt32(reader["accountid"]);
            if (reader["QueuedOn"] != null && reader["QueuedOn"] != DBNull.Value)
                UserInfo.QueuedOn = Convert.ToDateTime(reader["QueuedOn"]);
            if (reader["PostedOn"] != null && reader["PostedOn"] != DBNull.Value)
                UserInfo.PostedOn = Convert.ToDateTime(reader["PostedOn"]);
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
                UserInfo.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            if (reader["isUnfollowed"] != null && reader["isUnfollowed"] != DBNull.Value)
                UserInfo.IsUnFollowed = Convert.ToBoolean(reader["isUnfollowed"]);
            
            // The returned object is new for each row, so callers can collect the results in a
            // list without the entries sharing state.
            return UserInfo;
        }
    }
}
