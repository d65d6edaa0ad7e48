/*
 * Maps one SQLite result row at a time into UserInfo or Board records for the rest of Manager.
 * Each private static mapper reads only the current row of a reader the caller has already
 * advanced with Read(). It looks up every column by name and copies a column to a property only
 * when the column holds a value, so SQL NULL leaves the property as a new object has it. The
 * mappers share no state and never advance or close the reader, so the caller owns the reader's
 * loop and lifetime. Because each column is fetched by name, the query behind each mapper must
 * return every column that mapper names, or the name lookup throws IndexOutOfRangeException.
 */
using Newtonsoft.Json.Linq;
using static PinFlux.Pinterest;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace PinFlux
{
    public partial class Manager
    {
        #region GET
        /// <summary>
        /// Builds the widest record here for a followed user. It reads identity, names, profile
        /// image links, counts, gap settings and the queued, posted and collected timestamps from
        /// one row, so its query has to return all of these columns even when they are null.
        /// </summary>
        private static UserInfo GetFollowUsers(SQLiteDataReader reader)
        {
            UserInfo user = new UserInfo();

            // The null test covers a missing object and the DBNull.Value test covers SQL NULL.
            // Only a present value reaches Convert.ToInt32, which would otherwise throw
            // InvalidCastException for DBNull, so an empty id simply leaves ID at its initial
            // value.
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                // Convert.ToInt32 takes the boxed column value as stored, so a 64-bit value
                // outside the Int32 range, such as 3000000000, throws OverflowException.
                user.ID = Convert.ToInt32(reader["id"]);
            }
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                user.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["firstname"] != null && reader["firstname"] != DBNull.Value)
            {
                user.FirstName = reader["firstname"].ToString();
            }

            if (reader["lastname"] != null && reader["lastname"] != DBNull.Value)
            {
                user.LastName = reader["lastname"].ToString();
            }

            if (reader["fullname"] != null && reader["fullname"] != DBNull.Value)
            {
                user.FullName = reader["fullname"].ToString();
            }

            if (reader["username"] != null && reader["username"] != DBNull.Value)
            {
                user.UserName = reader["username"].ToString();
            }

            if (reader["userid"] != null && reader["userid"] != DBNull.Value)
            {
                // Unlike ID, UserID is kept as text, so whatever the column holds is copied
                // unchanged through ToString.
                user.UserID = reader["userid"].ToString();
            }

            if (reader["gender"] != null && reader["gender"] != DBNull.Value)
            {
                user.Gender = reader["gender"].ToString();
            }
            // The image link columns are copied as text with no check that they are well-formed
            // links.
            if (reader["imagemediumurl"] != null && reader["imagemediumurl"] != DBNull.Value)
            {
                user.imagemediumurl = reader["imagemediumurl"].ToString();
            }

            if (reader["imagexlargeurl"] != null && reader["imagexlargeurl"] != DBNull.Value)
            {
                user.imagexlargeurl = reader["imagexlargeurl"].ToString();
            }

            if (reader["imagesmallurl"] != null && reader["imagesmallurl"] != DBNull.Value)
            {
                user.imagesmallurl = reader["imagesmallurl"].ToString();
            }

            if (reader["type"] != null && reader["type"] != DBNull.Value)
            {
                user.Type = reader["type"].ToString();
            }

            if (reader["imagelargeurl"] != null && reader["imagelargeurl"] != DBNull.Value)
            {
                user.imagelargeurl = reader["imagelargeurl"].ToString();
            }

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                user.BoardID = Convert.ToInt32(reader["boardid"]);
            }

            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                user.AccountID = Convert.ToInt32(reader["accountid"]);
            }
            // The gap pair is copied as stored, with no check that the minimum is below the
            // maximum: a row with minimumgap 10 and maximumgap 5 yields MinimumGap 10 and
            // MaximumGap 5.
            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
            {
                user.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            }

            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
            {
                user.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
            }
            // Convert.ToDateTime returns a stored DateTime unchanged and parses a text value with
            // the current culture's rules, so a text date that the culture cannot read throws
            // FormatException.
            if (reader["QueuedOn"] != null && reader["QueuedOn"] != DBNull.Value)
            {
                user.QueuedOn = Convert.ToDateTime(reader["QueuedOn"]);
            }
            if (reader["PostedOn"] != null && reader["PostedOn"] != DBNull.Value)
            {
                user.PostedOn = Convert.ToDateTime(reader["PostedOn"]);
            }
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                user.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            // Convert.ToBoolean maps a numeric 0 to false and any other number to true, so 1 and 2
            // both give true. A text value must read True or False, ignoring case, or it throws
            // FormatException.
            if (reader["isUnfollowed"] != null && reader["isUnfollowed"] != DBNull.Value)
            {
                user.IsUnFollowed = Convert.ToBoolean(reader["isUnfollowed"]);
            }
            // Counts are copied as stored. A null count leaves PinsCount, FollowersCount or
            // BoardsCount at the value a new UserInfo has, and that value cannot be told apart
            // from a stored count equal to it.
            if (reader["pinscount"] != null && reader["pinscount"] != DBNull.Value)
            {
                user.PinsCount = Convert.ToInt32(reader["pinscount"]);
            }
            if (reader["followerscount"] != null && reader["followerscount"] != DBNull.Value)
            {
                user.FollowersCount = Convert.ToInt32(reader["followerscount"]);
            }
            if (reader["boardcount"] != null && reader["boardcount"] != DBNull.Value)
            {
                user.BoardsCount = Convert.ToInt32(reader["boardcount"]);
            }
            return user;
        }

        /// <summary>
        /// Builds a partial UserInfo for an image queued for posting. Only the board, id, account,
        /// gap pair and collection time are read, so names, image links and the other timestamps
        /// stay as a new UserInfo has them, and callers must not rely on those fields.
        /// </summary>
        private static UserInfo GetPostImage(SQLiteDataReader reader)
        {
            UserInfo postImage = new UserInfo();

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                postImage.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                postImage.BoardID = Convert.ToInt32(reader["boardid"]);
            }
            if (reader["id"] != null && reader["id"] != DBNull.Value)
            {
                postImage.ID = Convert.ToInt32(reader["id"]);
            }

            // Here accountid is converted through its text form, so the value's ToString output
            // must parse as an integer. A stored 7 gives 7, while text such as 7.5 throws
            // FormatException.
            if (reader["accountid"] != null && reader["accountid"] != DBNull.Value)
            {
                postImage.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }

            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
            {
                postImage.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            }

            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
            {
                postImage.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
            }
            // CollectedOn is the only timestamp this mapper reads, so QueuedOn and PostedOn stay
            // unset even when the query returns them.
            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                postImage.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }

            return postImage;
        }

        /// <summary>
        /// Maps a followed board without gap or auto-post data. Column names differ from the Board
        /// properties they fill: name goes to FollowName, boardname to BoardName, imagethumbnail to
        /// FollowImageUrl, creatorname to CreaterFirstName and createrusername to CreatorUrl.
        /// </summary>
        private static Board GetFollowBoard(SQLiteDataReader reader)
        {
            Board board = new Board();

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                // BoardId is kept as text, while tableboardid and id are read into separate
                // integer properties, so the three identifiers never overwrite one another.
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
                // As in GetPostImage, accountid is parsed from its text form, so a non-integer
                // text value throws FormatException rather than being rounded.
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

            // pincount also passes through ToString before Convert.ToInt32. A stored count of 120
            // parses to 120, but any text that is not a plain integer throws FormatException.
            if (reader["pincount"] != null && reader["pincount"] != DBNull.Value)
            {
                board.PinsCount = Convert.ToInt32(reader["pincount"].ToString());
            }
            // Privacy is copied as free text; nothing here limits it to a set of values.
            if (reader["privacy"] != null && reader["privacy"] != DBNull.Value)
            {
                board.Privacy = reader["privacy"].ToString();
            }

            return board;
        }

        /// <summary>
        /// Maps a followed board for the auto-post view. It shares the identity, name and thumbnail
        /// columns with GetFollowBoard but adds postedOn and isAutoPosted, and it reads no creator,
        /// pin count or privacy columns, so those properties stay as a new Board has them.
        /// </summary>
        private static Board GetFollowBoardWithAutoPost(SQLiteDataReader reader)
        {
            Board board = new Board();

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
            // PostedOn is set only when a post time exists, so a board that has never been posted
            // keeps the value a new Board has for it.
            if (reader["postedOn"] != null && reader["postedOn"] != DBNull.Value)
            {
                board.PostedOn = Convert.ToDateTime(reader["postedOn"]);
            }

            // As with isUnfollowed in GetFollowUsers, a numeric 0 gives false and any other number
            // gives true, while text must read True or False.
            if (reader["isAutoPosted"] != null && reader["isAutoPosted"] != DBNull.Value)
            {
                board.isAutoPosted = Convert.ToBoolean(reader["isAutoPosted"]);
            }

            return board;
        }

        /// <summary>
        /// Applies the same mapping as GetFollowBoard and adds the minimumgap and maximumgap
        /// columns. Any query feeding this mapper must therefore also select those two columns, or
        /// the name lookup fails.
        /// </summary>
        private static Board GetFollowBoards(SQLiteDataReader reader)
        {
            Board board = new Board();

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
                board.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }

            if (reader["imagethumbnail"] != null && reader["imagethumbnail"] != DBNull.Value)
            {
                board.FollowImageUrl = reader["imagethumbnail"].ToString();
            }

            // Gap values are copied without range checks, so 3 and 8 in the row become MinimumGap
            // 3 and MaximumGap 8.
            if (reader["minimumgap"] != null && reader["minimumgap"] != DBNull.Value)
            {
                board.MinimumGap = Convert.ToInt32(reader["minimumgap"]);
            }

            if (reader["maximumgap"] != null && reader["maximumgap"] != DBNull.Value)
            {
                board.MaximumGap = Convert.ToInt32(reader["maximumgap"]);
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

            return board;
        }

        /// <summary>
        /// Maps a board row for unfollowing and reads a wider set of board details than the follow
        /// mappers. These include the board URL, the creator's first and last names, collaborator
        /// and follower counts, the creation date and the description.
        /// </summary>
        private static Board GetUnFollowBoard(SQLiteDataReader reader)
        {
            Board board = new Board();

            if (reader["boardid"] != null && reader["boardid"] != DBNull.Value)
            {
                board.BoardId = reader["boardid"].ToString();
            }
            if (reader["url"] != null && reader["url"] != DBNull.Value)
            {
                board.BoardUrl = reader["url"].ToString();
            }

            if (reader["creatorurl"] != null && reader["creatorurl"] != DBNull.Value)
            {
                board.CreatorUrl = reader["creatorurl"].ToString();
            }

            // Creator columns here are createrfirstname and creatorurl, not creatorname and
            // createrusername as in the follow mappers. The two kinds of query therefore return
            // different column names for the same properties.
            if (reader["createrfirstname"] != null && reader["createrfirstname"] != DBNull.Value)
            {
                board.CreaterFirstName = reader["createrfirstname"].ToString();
            }

            if (reader["createrlastname"] != null && reader["createrlastname"] != DBNull.Value)
            {
                board.CreaterLastName = reader["createrlastname"].ToString();
            }

            if (reader["collaboratorscount"] != null && reader["collaboratorscount"] != DBNull.Value)
            {
                board.CollaboratorCount = Convert.ToInt32(reader["collaboratorscount"]);
            }

            if (reader["followerscount"] != null && reader["followerscount"] != DBNull.Value)
            {
                board.FollowersCount = Convert.ToInt32(reader["followerscount"]);
            }

            // Unlike the follow mappers, pincount here is converted straight from the stored
            // value. A floating value such as 4.6 rounds to 5 instead of throwing, while text
            // still has to parse as an integer.
            if (reader["pincount"] != null && reader["pincount"] != DBNull.Value)
            {
                board.PinsCount = Convert.ToInt32(reader["pincount"]);
            }

            if (reader["createddate"] != null && reader["createddate"] != DBNull.Value)
            {
                // CreatedDate follows the same Convert.ToDateTime rules as CollectedOn: a stored
                // DateTime passes through unchanged, and text is parsed with the current culture.
                board.CreatedDate = Convert.ToDateTime(reader["createddate"]);
            }

            if (reader["privacy"] != null && reader["privacy"] != DBNull.Value)
            {
                board.Privacy = reader["privacy"].ToString();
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
                board.AccountID = Convert.ToInt32(reader["accountid"].ToString());
            }
            if (reader["name"] != null && reader["name"] != DBNull.Value)
            {
                // Here the name column fills BoardName, whereas the follow mappers put name into
                // FollowName and read BoardName from boardname. The same column therefore lands in
                // different properties depending on which mapper reads it.
                board.BoardName = reader["name"].ToString();
            }

            if (reader["description"] != null && reader["description"] != DBNull.Value)
            {
                board.Description = reader["description"].ToString();
            }

            if (reader["CollectedOn"] != null && reader["CollectedOn"] != DBNull.Value)
            {
                board.CollectedOn = Convert.ToDateTime(reader["CollectedOn"]);
            }
            // tableboardid is read last here, but the order does not matter because no two columns
            // in this mapper write the same property.
            if (reader["tableboardid"] != null && reader["tableboardid"] != DBNull.Value)
            {
                board.TableBoardID = Convert.ToInt32(reader["tableboardid"]);
            }

            return board;
        }
        #endregion GET
    }
}
