/*
 * The program's own model of Pinterest's boards, users and pins, and its client of the Pinterest
 * service. The nested classes are plain holders that Manager fills from the database and the
 * workers hand back to it. Requests go through RestSharp to the address in the PinterestApiUrl
 * setting. Calls made with a session send the site's cookies and the CSRF token header; calls made
 * for an account send the same, and its access token as a bearer token when one is known. The
 * string results are what the workers test: a pin's address or other non-empty text on success,
 * "NotFound" where the server says the thing doesn't exist, else the server's error message (""
 * when no answer came).
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PinFlux
{
    public class Pinterest
    {
        public class Board
        {
            /// <summary>
            /// Stands for "never" when a board's last or next update date is NULL.
            /// </summary>
            public static DateTime BEGIN_DATE = new DateTime(2000, 1, 1);

            public DateTime CollectedOn, CreatedDate, LastUpdatedOn, NextSearchOn, NextUpdateOn, PostedOn, QueuedOn;
            public Manager.TaskType Type;
            public bool AutoQueue, AutoUnfollow, Automatically, IsError, IsHide, IsQueued, Posted, SelectedBoard, isAutoPosted, isDeleted;
            public int AccountID, CertainTime, CollaboratorCount, FollowersCount, ID, MaximumGap, MinimumGap, PinsCount, TableBoardID;
            public string BoardId, BoardName, BoardUrl, CreaterFirstName, CreaterID, CreaterLastName, CreatorUrl, Description, ErrorName, FollowImageUrl, FollowName, Privacy;
        }

        public class UserInfo
        {
            public DateTime CollectedOn, CreateDate, PostedOn, QueuedOn;
            public bool AutoQueue, Automatically, IsAutoPost, IsError, IsHide, IsQueued, IsUnFollowed, Posted, isauthorized;
            public int AccountID, BoardID, BoardsCount, CertainTime, FollowersCount, FollowingCount, ID, LikesCount, MaximumGap, MinimumGap, PinsCount, isFollowed;
            public string AccessToken, AccountType, AccountUrl, Bio, CsrfToken, Description, ErrorName, FirstName, FullName, Gender, LastName, Link, Password, ProfileImage, SessionId, Title, Type, UName, UserID, UserName, UserUrl, _Bparam, imagelargeurl, imagemediumurl, imagesmallurl, imagexlargeurl;
        }

        public class SearchPinsInfo
        {
            public DateTime CollectedOn, PostedOn, Schedule;
            public Manager.TaskType Type;
            public bool AutoQueue, IsError, IsHide, IsQueued, Posted;
            public int AccountID, BoardID, ID, MaximumGap, MinimumGap;
            public string AccessToken, BoardName, CheckType, Description, ErrorName, FirstName, ImageUrl, Keyword, LastName, Link, PinId, Pinurl, RedirectID, RedirectLink, Thumbnail, Title;
        }

        public class AppDetail
        {
            public DateTime CreateDate;
            public bool IsActive;
            public string AppID, AppSecreat;
        }

        public class Followers
        {
            public int AccountId, ID;
            public string Userid;
        }

        /// <summary>
        /// The access token of the account that the workers act for; they set it before a call.
        /// </summary>
        public static string AccessToken;

        /// <summary>
        /// Base address of the Pinterest API, from the program's config file.
        /// </summary>
        public static string ApiUrl = ConfigurationManager.AppSettings["PinterestApiUrl"];

        private const string PIN_URL = "https://www.pinterest.com/pin/";

        /// <summary>
        /// Creates a pin on the board from the pin's title, description, link and image; an image
        /// that is a file on this machine is uploaded, any other is sent as its address.
        /// </summary>
        public static string CPin(SearchPinsInfo pin, UserInfo account, Board board)
        {
            object media;
            if (!string.IsNullOrEmpty(pin.ImageUrl) && File.Exists(pin.ImageUrl))
                media = new { source_type = "image_base64", content_type = Path.GetExtension(pin.ImageUrl).ToLower() == ".png" ? "image/png" : "image/jpeg", data = Convert.ToBase64String(File.ReadAllBytes(pin.ImageUrl)) };
            else
                media = new { source_type = "image_url", url = pin.ImageUrl };
            RestRequest request = AccountRequest("pins", Method.POST, account);
            request.AddJsonBody(new { board_id = board.BoardId, title = pin.Title, description = pin.Description, link = pin.Link, media_source = media });
            return Answer(request, json => PIN_URL + json["id"] + "/");
        }

        /// <summary>
        /// Saves the pin onto the board with the note and returns the new pin's address.
        /// </summary>
        public string RePins(string boardId, string pinId, string note, UserInfo session)
        {
            RestRequest request = SessionRequest("pins/" + pinId + "/save", Method.POST, session);
            request.AddJsonBody(new { board_id = boardId, note = note });
            return Answer(request, json => PIN_URL + json["id"] + "/");
        }

        public static string LikePins(string pinId, UserInfo session)
        {
            return Answer(SessionRequest("pins/" + pinId + "/like", Method.POST, session), json => json.ToString());
        }

        public static string FollowBoard(UserInfo account, Board board)
        {
            return Answer(AccountRequest("user_account/following/boards/" + board.BoardId, Method.POST, account), json => json.ToString());
        }

        public static string UnFollowBoard(UserInfo account, Board board)
        {
            return Answer(AccountRequest("user_account/following/boards/" + board.BoardId, Method.DELETE, account), json => json.ToString());
        }

        public static string FollowUser(UserInfo account, UserInfo user)
        {
            return Answer(AccountRequest("user_account/following/users/" + user.UserID, Method.POST, account), json => json.ToString());
        }

        /// <summary>
        /// Also leaves the outcome in Globals.IsError and Globals.ErrorName.
        /// </summary>
        public static string UnFollowUser(UserInfo account, string userId)
        {
            bool success = false;
            string answer = Answer(AccountRequest("user_account/following/users/" + userId, Method.DELETE, account), json => { success = true; return json.ToString(); });
            Globals.IsError = !success;
            Globals.ErrorName = success ? "No Error" : answer;
            return answer;
        }

        /// <summary>
        /// Reads the account's followers page by page from the bookmark given until the server
        /// sends no bookmark, and adds their number to Globals.followerusers. A failing page ends
        /// the list.
        /// </summary>
        public static List<Followers> GetFollowers(UserInfo account, string bookmark)
        {
            List<Followers> followers = new List<Followers>();
            do
            {
                RestRequest request = AccountRequest("user_account/followers", Method.GET, account);
                if (!string.IsNullOrEmpty(bookmark))
                    request.AddQueryParameter("bookmark", bookmark);
                JObject page = Execute(request);
                if (page == null)
                    break;
                foreach (JToken item in page["items"])
                    followers.Add(new Followers { AccountId = account.ID, Userid = (string)item["id"] });
                bookmark = (string)page["bookmark"];
            } while (!string.IsNullOrEmpty(bookmark));
            Globals.followerusers += followers.Count;
            return followers;
        }

        /// <summary>
        /// Returns one page of the pins found for the keyword, or null when the request fails.
        /// </summary>
        public static List<SearchPinsInfo> SearchPins(UserInfo session, string keyword, string bookmark)
        {
            RestRequest request = SessionRequest("search/pins", Method.GET, session);
            request.AddQueryParameter("query", keyword);
            if (!string.IsNullOrEmpty(bookmark))
                request.AddQueryParameter("bookmark", bookmark);
            JObject page = Execute(request);
            if (page == null)
                return null;
            List<SearchPinsInfo> pins = new List<SearchPinsInfo>();
            foreach (JToken item in page["items"])
            {
                pins.Add(new SearchPinsInfo
                {
                    PinId = (string)item["id"],
                    Title = (string)item["title"],
                    Description = (string)item["description"],
                    Link = (string)item["link"],
                    ImageUrl = (string)item["image_url"],
                    Thumbnail = (string)item["thumbnail_url"],
                    Keyword = keyword,
                });
            }
            return pins;
        }

        /// <summary>
        /// Sends the account's access token, or the static one the workers set, as a bearer token
        /// when one is known, and the account's session with it: the database keeps an account's
        /// session, not its token.
        /// </summary>
        private static RestRequest AccountRequest(string resource, Method method, UserInfo account)
        {
            RestRequest request = SessionRequest(resource, method, account);
            string token = account.AccessToken ?? AccessToken;
            if (!string.IsNullOrEmpty(token))
                request.AddHeader("Authorization", "Bearer " + token);
            return request;
        }

        private static RestRequest SessionRequest(string resource, Method method, UserInfo session)
        {
            RestRequest request = new RestRequest(resource, method);
            request.AddCookie("_pinterest_sess", session.SessionId ?? "");
            request.AddCookie("csrftoken", session.CsrfToken ?? "");
            request.AddCookie("_b", session._Bparam ?? "");
            request.AddHeader("X-CSRFToken", session.CsrfToken ?? "");
            return request;
        }

        /// <summary>
        /// The JSON body of a successful reply, or null.
        /// </summary>
        private static JObject Execute(RestRequest request)
        {
            IRestResponse response = new RestClient(ApiUrl).Execute(request);
            return response.IsSuccessful ? JObject.Parse(response.Content) : null;
        }

        private static string Answer(RestRequest request, Func<JObject, string> success)
        {
            IRestResponse response = new RestClient(ApiUrl).Execute(request);
            if (response.IsSuccessful)
                return success(JObject.Parse(response.Content));
            if (response.StatusCode == HttpStatusCode.NotFound)
                return "NotFound";
            if (response.StatusCode == 0)
                return "";
            try
            {
                return (string)JObject.Parse(response.Content)["message"] ?? response.StatusDescription;
            }
            catch (Exception)
            {
                return response.StatusDescription;
            }
        }
    }
}
