/*
 * Carries out queued actions for the managed accounts: posting pins and hard-drive images,
 * repinning, liking, and following or unfollowing boards and users. Each public entry point takes
 * an object so it can run as a thread or pool callback. It casts that object to the queued record,
 * checks a feature flag and calls a Make/Post helper. Most helpers load the account through
 * Manager and do nothing unless IsAutoPost is set. They stamp the record as posted, hidden and
 * timed, call the static Pinterest class, and save the record back through Manager. On failure
 * they store the exception message in ErrorName and save the record again with IsError set. Some
 * calls read the static Pinterest.AccessToken, so helpers assign it before calling, and _index is
 * shared by every pin post to rotate links.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System.Web;
using Functions;

namespace PinFlux
{
    public static class WorkerPoster
    {

        private static object pinPostLock = new object();
        /// <summary>
        /// Position in the comma-separated link list of a board's pin load; it is shared by every
        /// MakePostPin call, so consecutive pins take consecutive links and wrap back to the first.
        /// </summary>
        public static int _index = 0;
        public static int _indexM = 0;

        /// <summary>
        /// Dispatches a queued SearchPinsInfo by its Type; any other type is ignored. The AutoPin
        /// and AutoRePin flags are checked inside the helpers, while likes have no flag check on
        /// this path.
        /// </summary>
        public static void PostPin(object unpostedPin)
        {
            Pinterest.SearchPinsInfo pin = (Pinterest.SearchPinsInfo)unpostedPin;

            if (unpostedPin != null)
            {
                if (pin.Type == Manager.TaskType.Pin)
                {
                    // ID is the local pin row, not the site's pin id; MakePostPin reloads the row
                    // by it.
                    MakePostPin(pin.ID, pin.AccountID, pin.BoardID);
                }
                else if (pin.Type == Manager.TaskType.RePin)
                {
                    MakePostRePin(pin.ID, pin.BoardID);
                }
                else if (pin.Type == Manager.TaskType.Like)
                {
                    // Likes are keyed by the site's PinId string rather than the local row ID.
                    MakePostLike(pin.AccountID, pin.PinId, pin.BoardID);
                }
            }
        }
        /// <summary>
        /// The UserInfo record here carries the image row in ID plus the owning AccountID and
        /// BoardID; nothing happens unless the AutoPostImage flag is on.
        /// </summary>
        public static void PostImage(object postImage)
        {
            Pinterest.UserInfo image = (Pinterest.UserInfo)postImage;

            if (image != null)
            {
                if (Globals.IsFeatureAllowed("AutoPostImage", 1))//If Image publisher is enable
                {
                    MakePostImage(image.ID, image.AccountID, image.BoardID);
                }
            }
        }
        /// <summary>
        /// ID is the local follow-board row and BoardId is the site's board id; both go to
        /// PostFollowBoards.
        /// </summary>
        public static void FollowBoard(object queuedBoard)
        {
            Pinterest.Board followBoard = (Pinterest.Board)queuedBoard;

            if (followBoard != null)
            {
                if (Globals.IsFeatureAllowed("AutoFollowBoard", 1))//If Auto Follow is enable
                {
                    PostFollowBoards(followBoard.AccountID, followBoard.ID, followBoard.BoardId);
                }
            }
        }
        /// <summary>
        /// UserID is the site's user id used to find the follow row; ID is passed along as the
        /// follow row number.
        /// </summary>
        public static void FollowUser(object queuedUser)
        {
            Pinterest.UserInfo followUser = (Pinterest.UserInfo)queuedUser;

            if (followUser != null)
            {
                if (Globals.IsFeatureAllowed("AutoFollowUser", 1))//If Auto Follow is enable
                {
                    PostFollowUser(followUser.AccountID, followUser.ID, followUser.UserID);
                }
            }
        }
        /// <summary>
        /// Unfollows a board along one of two paths. When UnfollowBoardIsLessOrNot accepts the
        /// board's pin and follower counts, the board is unfollowed only if no follower of the
        /// account has a Userid equal to the board id. Otherwise a stored unfollow record is used
        /// directly when one exists, and the same follower check is the fallback when none does.
        /// </summary>
        public static void UnfollowBoard(object unfollowBoard)
        {
            if (Globals.IsFeatureAllowed("AutoUnfollowBoard", 1))//If Auto UnFollow is enable
            {
                var unfollowboard = (Pinterest.Board)unfollowBoard;
                // TableBoardID must be numeric; Convert.ToInt32 throws on other text, and nothing
                // in this method catches it.
                var currentBoardID = Convert.ToInt32(unfollowboard.TableBoardID);
                var account = Manager.GetAccountDetail(unfollowboard.AccountID, currentBoardID);
                if (Manager.UnfollowBoardIsLessOrNot(unfollowboard.AccountID, unfollowboard.BoardId, unfollowboard.PinsCount, unfollowboard.FollowersCount))
                {
                    // GetFollowers is called with an empty second argument, and
                    // Globals.followerusers is reset to 0 right after each fetch.
                    var followersuser = Pinterest.GetFollowers(account, "");
                    Globals.followerusers = 0;
                    var users = followersuser.ToList();
                    // List.Find returns null when no follower matches, so the unfollow only goes
                    // ahead when the board id is absent from the follower list.
                    if (unfollowBoard != null && followersuser.Find(x => x.Userid == unfollowboard.BoardId) == null)
                    {
                        UnFollowBoard(unfollowboard.AccountID, unfollowboard.BoardId);
                    }
                }
                else
                {
                    Pinterest.Board storedUnfollow = Manager.GetUnFollowBoardFromID(unfollowboard.AccountID, unfollowboard.BoardId);
                    // A null BoardId on the returned record means no stored unfollow record
                    // exists, which selects the follower-check fallback below.
                    if (storedUnfollow.BoardId != null)
                    {
                        storedUnfollow.AutoUnfollow = true;
                        storedUnfollow.PostedOn = DateTime.Now;
                        storedUnfollow.Posted = true;
                        storedUnfollow.IsHide = true;
                        storedUnfollow.Type = Manager.TaskType.BoardUnFollow;
                        string unfollowedboard = Pinterest.UnFollowBoard(account, storedUnfollow);
                        // Any non-empty reply counts as success. The unfollow record is saved,
                        // then the BoardUnFollow task row is looked up and saved with isAutoPosted
                        // set.
                        if (!string.IsNullOrEmpty(unfollowedboard))
                        {
                            Manager.SaveUnFollowBoards(storedUnfollow, true);
                            Pinterest.Board followedBoard = null;
                            followedBoard = Manager.GetUnFollowBoard(unfollowboard.BoardId, Manager.TaskType.BoardUnFollow,unfollowboard.AccountID);
                            if (unfollowBoard != null && followedBoard!= null)
                            {
                                followedBoard.isAutoPosted = true;
                                Manager.SaveFollowBoardWithOwnTimes(followedBoard, true);
                            }
                        }
                    }
                    else
                    {
                        var followersusers = Pinterest.GetFollowers(account, "");
                        Globals.followerusers = 0;
                        var users = followersusers.ToList();
                        if (unfollowBoard != null && followersusers != null && followersusers.Find(x => x.Userid == unfollowboard.BoardId) == null)
                        {
                            UnFollowBoard(unfollowboard.AccountID, unfollowboard.BoardId);
                            
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gated by the AutoUnfollowUser flag. The actual unfollow and all saving are done by
        /// UnFollowUser, keyed by the account and the site user id.
        /// </summary>
        public static void UnfollowUser(object unfollowUser)
        {
            if (Globals.IsFeatureAllowed("AutoUnfollowUser", 1))//If Auto UnFollow is enable
            {
                Pinterest.UserInfo unfollowuser = (Pinterest.UserInfo)unfollowUser;
                string Accesstoken = Manager.GetAccountDetail(unfollowuser.AccountID, Convert.ToInt32(unfollowuser.BoardID)).AccessToken;
                var followers = Manager.GetFollowers(unfollowuser.AccountID).ToList();
                UnFollowUser(unfollowuser.AccountID, unfollowuser.UserID);
            }
        }
        /// <summary>
        /// Posts one hard-drive image as a pin when the account has IsAutoPost set; with it off,
        /// nothing is saved. The reply from CPin counts as success only when it is non-empty, not
        /// "NotFound" and starts with "http". Any other reply is thrown, so the catch records it as
        /// ErrorName. If the failure comes before GetImageFromID, the catch saves the blank record
        /// created at the top.
        /// </summary>
        public static void MakePostImage(int pinid, int accountID, int boardID)
        {
            Pinterest.UserInfo account = new Pinterest.UserInfo();
            Pinterest.UserInfo pinInfo = new Pinterest.UserInfo();
            Pinterest.SearchPinsInfo pinURLInfo = new Pinterest.SearchPinsInfo();
            Pinterest.Board Boardselected = new Pinterest.Board();
            try
            {
                pinInfo = Manager.GetAccountDetail(accountID, boardID);
                account = pinInfo;
                if (account.IsAutoPost)
                {
                    Boardselected = Manager.GetBoard(boardID);
                    pinURLInfo = Manager.GetImageFromID(pinid, Manager.TaskType.HardDriveImages);
                    pinURLInfo.AccessToken = pinInfo.AccessToken;
                    pinURLInfo.PostedOn = DateTime.Now;
                    pinURLInfo.Posted = true;
                    pinURLInfo.IsHide = true;
                    pinURLInfo.IsError = false;
                    pinURLInfo.Pinurl = Pinterest.CPin(pinURLInfo, pinInfo, Boardselected);
                    pinURLInfo.Type = Manager.TaskType.Pin;
                    if (!string.IsNullOrEmpty(pinURLInfo.Pinurl) && pinURLInfo.Pinurl != "NotFound" && pinURLInfo.Pinurl.StartsWith("http"))
                    {
                        // The posted pin URL replaces Link before saving, so the stored image row
                        // points at the new pin.
                        pinURLInfo.Link = pinURLInfo.Pinurl;
                        Manager.SaveImages(pinURLInfo, true, Manager.TaskType.HardDriveImages, true);
                    }
                    else
                    {
                        throw new Exception(pinURLInfo.Pinurl);
                    }
                }
            }
            catch (Exception ex)
            {
                pinURLInfo.IsError = true;
                pinURLInfo.ErrorName = ex.Message;
                pinURLInfo.PostedOn = DateTime.Now;
                Manager.SaveImages(pinURLInfo, true, Manager.TaskType.HardDriveImages, false);
            }
        }
        /// <summary>
        /// URL-decodes a value, for example "my%20board" or "my+board" both become "my board". A
        /// null argument throws a NullReferenceException from ToString.
        /// </summary>
        public static string Decode(string sData)
        {
            return HttpUtility.UrlDecode(sData.ToString());
        }


        /// <summary>
        /// Builds and posts one pin from three sources. GetLoad returns the board-level template
        /// with title, description and link list. GetAccountDetail returns the token and the
        /// IsAutoPost switch. GetPinFromID returns the queued pin. Template text fills gaps in the
        /// pin, and the result goes through CPin.
        /// </summary>
        public static void MakePostPin(int pinid, int accountID, int boardID)
        {
            if (Globals.IsFeatureAllowed("AutoPin", 1))//If Auto pin is enable
            {
                Pinterest.UserInfo template = new Pinterest.UserInfo();
                Pinterest.UserInfo account = new Pinterest.UserInfo();
                Pinterest.SearchPinsInfo pinURLInfo = new Pinterest.SearchPinsInfo();
                Pinterest.Board Boardselected = new Pinterest.Board();
                try
                {
                    template = Manager.GetLoad(boardID, 0, Manager.TaskType.Pin);
                    account = Manager.GetAccountDetail(accountID, boardID);
                    if (account.IsAutoPost)
                    {
                        Boardselected = Manager.GetBoard(boardID);
                        pinURLInfo = Manager.GetPinFromID(pinid, Manager.TaskType.Pin);
                        pinURLInfo.AccessToken = account.AccessToken;
                        pinURLInfo.PostedOn = DateTime.Now;
                        // The template title is used only when the pin has no title of its own.
                        // The part before the first "|" is taken and every "{" is removed, so
                        // "{Sale|Offer}" gives "Sale".
                        if (pinURLInfo.Title.IsNullOrEmptyOrWhiteSpace())
                        {
                            if (template.Title.Contains("|"))
                            {
                                string[] u1 = template.Title.Split(new string[] { "|" }, StringSplitOptions.None);
                                string title = u1[0];
                                pinURLInfo.Title = title.Replace("{", "");
                            }
                            else
                            {
                                pinURLInfo.Title = template.Title;
                            }
                        }

                        // The template description before the first "|" is appended to the pin's
                        // own description after a space. If the combined text is longer than 500
                        // characters, only the template part is kept. For example, 480 characters
                        // plus a space plus 30 gives 511, so just the 30-character template text
                        // is used. A null template Description throws here and is recorded as the
                        // error.
                        string descri = string.Empty, description = string.Empty;
                        if (template.Description.Contains("|"))
                        {
                            string[] d1 = template.Description.Split(new string[] { "|" }, StringSplitOptions.None);
                            description = d1[0];
                            descri = pinURLInfo.Description + " " + description;
                            if (descri.Length > 500)
                            {
                                pinURLInfo.Description = description;
                            }
                            else
                            {
                                pinURLInfo.Description = descri;
                            }
                        }
                        else
                        {
                            description = template.Description;
                            descri = pinURLInfo.Description + " " + description;
                            if (descri.Length > 500)
                            {
                                pinURLInfo.Description = description;
                            }
                            else
                            {
                                pinURLInfo.Description = descri;
                            }
                        }
                        pinURLInfo.Posted = true;
                        pinURLInfo.IsHide = true;
                        // The board name is URL-decoded before the post so encoded characters
                        // reach CPin as plain text.
                        pinURLInfo.BoardName = Decode(pinURLInfo.BoardName);
                        // Links rotate through the template's comma list. With "a,b" and _index 2,
                        // the index wraps to 0, "a" is used and _index becomes 1. With no template
                        // links, the pin keeps its own Link.
                        if (template.Link != null && template.Link != "")
                        {
                            string[] s1 = template.Link.Split(new string[] { "," }, StringSplitOptions.None);
                            if (_index >= s1.Length)
                            {
                                _index = 0;
                            }
                            pinURLInfo.Link = s1[_index];
                            _index++;

                        }
                        else
                        {
                            pinURLInfo.Link = pinURLInfo.Link;
                        }
                        pinURLInfo.Pinurl = Pinterest.CPin(pinURLInfo, account, Boardselected);
                        pinURLInfo.Type = Manager.TaskType.Pin;
                        // Success here requires an "https:" prefix, which is stricter than the
                        // "http" check used for images.
                        if (!string.IsNullOrEmpty(pinURLInfo.Pinurl) && pinURLInfo.Pinurl.StartsWith("https:") && pinURLInfo.Pinurl != "NotFound")
                        {
                            pinURLInfo.IsError = false;
                            Manager.SavePins(pinURLInfo, true, Manager.TaskType.Pin, false);
                        }
                        else
                        {
                            throw new Exception(pinURLInfo.Pinurl);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is saved on whatever pin record was loaded. That is the empty
                    // initial object if the failure happened before GetPinFromID.
                    pinURLInfo.IsError = true;
                    pinURLInfo.ErrorName = ex.Message;
                    pinURLInfo.PostedOn = DateTime.Now;
                    Manager.SavePins(pinURLInfo, true, Manager.TaskType.Pin, false);
                }
            }
        }
        /// <summary>
        /// Repins a stored pin onto the board given by boardID. RedirectLink is cleared, and the
        /// pin's own Description is sent as the board note together with the site ids of the board
        /// and the pin.
        /// </summary>
        public static void MakePostRePin(int pinid, int boardID)
        {
            if (Globals.IsFeatureAllowed("AutoRePin", 1))//If Auto rePin is enable
            {
                Pinterest.SearchPinsInfo pinInfo = Manager.GetPinFromID(pinid, Manager.TaskType.RePin);
                Pinterest.Board boardselected = Manager.GetBoard(boardID);
                pinInfo.PostedOn = DateTime.Now;
                pinInfo.Posted = true;
                pinInfo.IsHide = true;
                pinInfo.RedirectLink = "";
                pinInfo.Type = Manager.TaskType.RePin;
                SubmitRePins(pinInfo, boardselected.AccountID, boardselected.ID.ToString(), boardselected.BoardId, pinInfo.PinId, pinInfo.Description);
            }
        }
        /// <summary>
        /// localBoardID is the local board row number as text and is converted to int for the account
        /// lookup; non-numeric text throws and is recorded as the pin's error. The session sent to
        /// RePins is a fresh UserInfo holding only CsrfToken, SessionId and _Bparam. The static
        /// AccessToken is set before that call.
        /// </summary>
        public static void SubmitRePins(Pinterest.SearchPinsInfo pins, int accountID, string localBoardID, string siteBoardID, string pinid, string boardNote)
        {
            string pinurl = "";
            try
            {
                Pinterest.SearchPinsInfo pinURLInfo = Manager.GetPinFromID(pins.ID, Manager.TaskType.RePin);
                Pinterest.UserInfo account = Manager.GetAccountDetail(accountID, Convert.ToInt32(localBoardID));
                if (account.IsAutoPost)
                {
                    Pinterest.AccessToken = account.AccessToken;
                    Pinterest.UserInfo accountinfo = new Pinterest.UserInfo();
                    Pinterest client = new Pinterest();
                    accountinfo.CsrfToken = account.CsrfToken;
                    accountinfo.SessionId = account.SessionId;
                    accountinfo._Bparam = account._Bparam;
                    pinurl = client.RePins(siteBoardID, pinid, boardNote, accountinfo);
                    pins.Pinurl = pinurl;
                    // Any non-empty reply other than "NotFound" counts as a successful repin and
                    // is stored as the pin's Pinurl.
                    if (!string.IsNullOrEmpty(pinurl) && pinurl != "NotFound")
                    {
                        Manager.SavePins(pins, true, Manager.TaskType.RePin, false);
                    }
                    else
                    {
                        throw new Exception(pinurl);
                    }
                }
            }
            catch (Exception ex)
            {
                pins.IsError = true;
                pins.ErrorName = ex.Message;
                pins.PostedOn = DateTime.Now;
                Manager.SavePins(pins, true, Manager.TaskType.RePin, false);
            }
        }
        /// <summary>
        /// Likes a pin by its site id using the account's session values, with no IsAutoPost check
        /// on this path. An empty reply is turned into a "No Internet Connection" error. The catch
        /// saves a fresh record that holds only the error fields, with the last argument true,
        /// rather than the like record.
        /// </summary>
        public static void MakePostLike(int accountID, string pinId, int boardID)
        {
            Pinterest.SearchPinsInfo errinfo = new Pinterest.SearchPinsInfo();
            try
            {
                Pinterest.UserInfo account = Manager.GetAccounts(accountID);

                Pinterest.AccessToken = account.AccessToken;

                Pinterest.UserInfo accountinfo = new Pinterest.UserInfo();
                Pinterest.SearchPinsInfo like = Manager.GetLikeFromID(pinId);
                accountinfo.CsrfToken = account.CsrfToken;
                accountinfo.SessionId = account.SessionId;
                accountinfo._Bparam = account._Bparam;
                like.PostedOn = DateTime.Now;
                like.Posted = true;
                like.IsHide = true;
                like.Pinurl = Pinterest.LikePins(pinId, accountinfo);
                if (!string.IsNullOrEmpty(like.Pinurl))
                {
                    Manager.SavePins(like, true, Manager.TaskType.Like, false);

                }
                else
                {
                    throw new Exception("No Internet Connection");
                }
            }
            catch (Exception ex)
            {
                errinfo.IsError = true;
                errinfo.ErrorName = ex.Message;
                errinfo.PostedOn = DateTime.Now;
                Manager.SavePins(errinfo, true, Manager.TaskType.Like, true);
            }
        }
        /// <summary>
        /// Follows one board for the account when IsAutoPost is set. Success or failure is saved
        /// through SaveFollowBoardSetting with false, and a failure adds IsError and the message.
        /// An empty or "NotFound" reply is thrown so that it lands in the same error save.
        /// </summary>
        public static void PostFollowBoards(int accountID, int followID, string boardID)
        {
            Pinterest.UserInfo account = new Pinterest.UserInfo();
            Pinterest.Board board = new Pinterest.Board();
            string str = "";
            try
            {
                account = Manager.GetAccounts(accountID);
                if (account.IsAutoPost)
                {
                    board = Manager.GetFollowBoardFromID(accountID, boardID);
                    board.PostedOn = DateTime.Now;
                    board.Posted = true;
                    board.IsHide = true;
                    board.IsError = false;
                    str = Pinterest.FollowBoard(account, board);
                    if (!String.IsNullOrEmpty(str) && str != "NotFound")
                    {
                        Manager.SaveFollowBoardSetting(board, false);
                    }
                    else
                    {
                        throw new Exception(str);
                    }
                }
            }
            catch (Exception ex)
            {
                board.IsError = true;
                board.ErrorName = ex.Message;
                board.PostedOn = DateTime.Now;
                Manager.SaveFollowBoardSetting(board, false);
            }
        }
        /// <summary>
        /// Follows one user when the account has IsAutoPost set. On success the follow row is saved
        /// as posted. The same object is then reset to Posted and IsHide false and saved into the
        /// unfollow list, so it appears there as not yet processed. Only failures in the follow
        /// step are written back with IsError.
        /// </summary>
        public static void PostFollowUser(int accountID, int userfollowid, string userid)
        {
            Pinterest.UserInfo account = new Pinterest.UserInfo();
            Pinterest.UserInfo user = new Pinterest.UserInfo();
            string str = "";
            try
            {
                account = Manager.GetAccounts(accountID);
                if (account.IsAutoPost)
                {
                    Pinterest.AccessToken = account.AccessToken;
                    user = Manager.GetFollowUserFromID(accountID, userid);
                    user.PostedOn = DateTime.Now;
                    user.Posted = true;
                    user.IsHide = true;
                    user.IsError = false;
                    str = Pinterest.FollowUser(account, user);
                    if (!String.IsNullOrEmpty(str) && str != "NotFound")
                    {

                        Manager.SaveFollowUserSetting(user, false);
                        user.Posted = false;
                        user.IsHide = false;
                        Manager.SaveUnFollowUsers(user, false);

                    }
                    else
                    {
                        throw new Exception(str);
                    }
                }
            }
            catch (Exception ex)
            {
                user.IsError = true;
                user.ErrorName = ex.Message;
                user.PostedOn = DateTime.Now;
                Manager.SaveFollowUserSetting(user, false);
            }
        }
        /// <summary>
        /// Unfollows a board with no try/catch, so lookup or network exceptions reach the caller.
        /// The follow row is set back to Posted and IsHide false, and the stored unfollow row is
        /// marked posted and hidden. An empty reply changes nothing in the database.
        /// </summary>
        public static void UnFollowBoard(int accountID, string boardid)
        {

            Pinterest.UserInfo account = Manager.GetAccounts(accountID);
            if (account.IsAutoPost)
            {
                Pinterest.AccessToken = account.AccessToken;
                Pinterest.Board board = Manager.GetFollowBoardFromBoardID(accountID, boardid);
                board.PostedOn = DateTime.Now;
                board.Posted = false;
                board.IsHide = false;
                // BoardId is overwritten with the argument so the unfollow call targets the
                // requested board even if the stored row holds a different value.
                board.BoardId = boardid;
                string str = Pinterest.UnFollowBoard(account, board);
                if (!String.IsNullOrEmpty(str))
                {

                    Manager.SaveFollowBoardSetting(board, false);
                    Pinterest.Board unfollowRecord = Manager.GetUnFollowBoardFromID(accountID, boardid);
                    unfollowRecord.PostedOn = DateTime.Now;
                    unfollowRecord.Posted = true;
                    unfollowRecord.IsHide = true;
                    Manager.SaveUnFollowBoards(unfollowRecord, true);
                }
            }
        }
        /// <summary>
        /// Unfollows a user; the network call sits outside the try, so its exceptions reach the
        /// caller. Success needs a non-empty reply and Globals.IsError clear. The follow row is
        /// then flagged IsUnFollowed and saved with true, and the same object is marked posted and
        /// hidden in the unfollow list. Otherwise the unfollow row loaded first is saved with the
        /// error.
        /// </summary>
        public static void UnFollowUser(int accountID, string userid)
        {

            Pinterest.UserInfo account = Manager.GetAccounts(accountID);
            if (account.IsAutoPost)
            {
                Pinterest.UserInfo unfollowRecord = Manager.GetUnFollowUserFromID(accountID, userid);
                string str = Pinterest.UnFollowUser(account, userid);
                try
                {
                    if (!String.IsNullOrEmpty(str) && !Globals.IsError)
                    {
                        Pinterest.UserInfo followedUser = Manager.GetFollowUserFromID(accountID, userid);
                        followedUser.IsUnFollowed = true;
                        Manager.SaveFollowUserSetting(followedUser, true);
                        followedUser.PostedOn = DateTime.Now;
                        followedUser.Posted = true;
                        followedUser.IsHide = true;
                        Manager.SaveUnFollowUsers(followedUser, false);
                    }
                    else
                    {
                        throw new Exception(str);
                    }
                }
                catch (Exception ex)
                {
                    unfollowRecord.IsError = true;
                    unfollowRecord.ErrorName = ex.Message;
                    unfollowRecord.PostedOn = DateTime.Now;
                    Manager.SaveUnFollowUsers(unfollowRecord, false);
                }
            }
        }

    }
}
