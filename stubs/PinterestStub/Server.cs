/*
 * Stand-in for the Pinterest API (the /v5/ requests that PinFlux's Pinterest client sends), for
 * machines that can't reach Pinterest. It serves http://127.0.0.1:<port>/v5/ from users, boards,
 * pins and follows loaded from a JSON seed, keeps every change in memory and computes each reply
 * from the seed and the requests before it. Session calls authenticate with the _pinterest_sess
 * and csrftoken cookies and the X-CSRFToken header; account calls with "Authorization: Bearer
 * <access token>", or as session calls when they send no Authorization header. Failures answer
 * {"message": ...}: 400 for a malformed request, 401 for an unknown token or session or a wrong
 * CSRF token, 403 for pinning onto another user's board, 404 for an unknown pin, board, user or
 * endpoint or for unfollowing what isn't followed. One line per request goes to standard output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PinterestStub
{
    /// <summary>
    /// Answers the client's /v5/ calls from the seeded users, boards, pins and follows, held in
    /// memory and changed under one lock; Route picks a handler by method and path, and any
    /// ApiError a handler throws becomes the reply's status and message. Session calls here are
    /// checked against each user's seeded session and CSRF values, which the public Pinterest API
    /// v5 does not do: it authenticates every call with an OAuth bearer access token.
    /// </summary>
    public class Server
    {
        private class User
        {
            public string Id, Username, AccessToken, SessionId, CsrfToken;
        }

        private class Board
        {
            public string Id, Owner, Name;
        }

        public class Pin
        {
            public string Id, Board, Title, Description, Link, ImageUrl;
        }

        /// <summary>
        /// In the seed: Follower follows the user User or the board Board.
        /// </summary>
        private class Follow
        {
            public string Follower, User, Board;
        }

        private class Seed
        {
            public List<User> Users = new List<User>();
            public List<Board> Boards = new List<Board>();
            public List<Pin> Pins = new List<Pin>();
            public List<Follow> Follows = new List<Follow>(), BoardFollows = new List<Follow>();
            public int PageSize = 25;
        }

        private class ApiError : Exception
        {
            public readonly int Status;
            public ApiError(int status, string message) : base(message) { Status = status; }
        }

        private readonly List<User> Users;
        private readonly List<Board> Boards;
        public readonly List<Pin> Pins;
        /// <summary>
        /// (follower id, followed user id), (follower id, board id) and (user id, pin id) pairs.
        /// </summary>
        public readonly HashSet<(string, string)> UserFollows, BoardFollows, Likes = new HashSet<(string, string)>();
        private readonly int pageSize;
        private HttpListener listener;

        /// <summary>
        /// Loads the state from the seed's JSON text.
        /// </summary>
        public Server(string seedJson)
        {
            Seed seed = JsonConvert.DeserializeObject<Seed>(seedJson);
            Users = seed.Users;
            Boards = seed.Boards;
            Pins = seed.Pins;
            UserFollows = new HashSet<(string, string)>(seed.Follows.Select(f => (f.Follower, f.User)));
            BoardFollows = new HashSet<(string, string)>(seed.BoardFollows.Select(f => (f.Follower, f.Board)));
            pageSize = seed.PageSize;
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            HttpListener serving = listener;
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = serving.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("request failed: " + ex.Message);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status;
            string outcome;
            JObject reply;
            try
            {
                lock (this)
                    (status, outcome, reply) = Route(request);
            }
            catch (ApiError ex)
            {
                (status, outcome, reply) = (ex.Status, ex.Message, new JObject { ["message"] = ex.Message });
            }
            catch (Exception ex)
            {
                (status, outcome, reply) = (500, ex.Message, new JObject { ["message"] = ex.Message });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + status + " " + outcome);
        }

        private (int, string, JObject) Route(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            string[] part = path.StartsWith("/v5/") ? path.Substring(4).TrimEnd('/').Split('/') : new string[0];
            string route = request.HttpMethod + " " + (part.Length == 3 && part[0] == "pins" ? "pins/*/" + part[2]
                : part.Length == 4 && part[1] == "following" ? string.Join("/", part, 0, 3) + "/*" : string.Join("/", part));
            switch (route)
            {
                case "POST pins":
                    return CreatePin(Account(request), Body(request));
                case "POST pins/*/save":
                    return SavePin(Session(request), FindPin(part[1]), Body(request));
                case "POST pins/*/like":
                    return LikePin(Session(request), FindPin(part[1]));
                case "POST user_account/following/boards/*":
                case "DELETE user_account/following/boards/*":
                case "POST user_account/following/users/*":
                case "DELETE user_account/following/users/*":
                    return ChangeFollow(Account(request), request.HttpMethod == "POST", part[2] == "boards", part[3]);
                case "GET user_account/followers":
                    return Followers(Account(request), request.QueryString["bookmark"]);
                case "GET search/pins":
                    return SearchPins(Session(request), request.QueryString["query"], request.QueryString["bookmark"]);
            }
            throw new ApiError(404, "No endpoint " + request.HttpMethod + " " + path);
        }

        private (int, string, JObject) CreatePin(User user, JObject body)
        {
            Board board = OwnBoard(user, (string)body["board_id"]);
            JToken media = body["media_source"];
            string image;
            switch ((string)media?["source_type"])
            {
                case "image_url":
                    image = (string)media["url"];
                    if (string.IsNullOrEmpty(image))
                        throw new ApiError(400, "media_source.url is required");
                    break;
                case "image_base64":
                    string data = (string)media["data"] ?? "";
                    try
                    {
                        Convert.FromBase64String(data);
                    }
                    catch (FormatException)
                    {
                        throw new ApiError(400, "media_source.data is not base64");
                    }
                    image = "data:" + media["content_type"] + ";base64," + data;
                    break;
                default:
                    throw new ApiError(400, "media_source.source_type must be image_url or image_base64");
            }
            Pin pin = AddPin(board, (string)body["title"], (string)body["description"], (string)body["link"], image);
            return (201, "created pin " + pin.Id + " on board " + board.Id + " (" + board.Name + ")", PinJson(pin));
        }

        /// <summary>
        /// Saves a copy of the pin onto one of the user's boards; the note, when given, becomes
        /// the copy's description.
        /// </summary>
        private (int, string, JObject) SavePin(User user, Pin pin, JObject body)
        {
            Board board = OwnBoard(user, (string)body["board_id"]);
            string note = (string)body["note"];
            Pin copy = AddPin(board, pin.Title, string.IsNullOrEmpty(note) ? pin.Description : note, pin.Link, pin.ImageUrl);
            return (201, "saved pin " + pin.Id + " as " + copy.Id + " on board " + board.Id + " (" + board.Name + ")", PinJson(copy));
        }

        private (int, string, JObject) LikePin(User user, Pin pin)
        {
            Likes.Add((user.Id, pin.Id));
            int count = Likes.Count(l => l.Item2 == pin.Id);
            return (200, user.Username + " likes pin " + pin.Id, new JObject { ["pin_id"] = pin.Id, ["liked"] = true, ["like_count"] = count });
        }

        /// <summary>
        /// Follows (POST) or unfollows (DELETE) user_account/following/boards/{id} or users/{id};
        /// unfollowing what isn't followed is a 404.
        /// </summary>
        private (int, string, JObject) ChangeFollow(User user, bool follow, bool board, string id)
        {
            string what = board ? "board " + id + " (" + FindBoard(id).Name + ")" : "user " + id + " (" + FindUser(id).Username + ")";
            HashSet<(string, string)> follows = board ? BoardFollows : UserFollows;
            if (follow)
                follows.Add((user.Id, id));
            else if (!follows.Remove((user.Id, id)))
                throw new ApiError(404, user.Username + " does not follow " + what);
            return (200, user.Username + (follow ? " follows " : " unfollowed ") + what, new JObject { ["id"] = id, ["following"] = follow });
        }

        private (int, string, JObject) Followers(User user, string bookmark)
        {
            var page = Page(Users.Where(u => UserFollows.Contains((u.Id, user.Id))).ToList(), bookmark, out string next);
            JArray items = new JArray(page.Select(u => new JObject { ["id"] = u.Id, ["username"] = u.Username }));
            return (200, items.Count + " followers of " + user.Username, new JObject { ["items"] = items, ["bookmark"] = next });
        }

        /// <summary>
        /// The pins whose title or description holds the query, case-insensitively.
        /// </summary>
        private (int, string, JObject) SearchPins(User user, string query, string bookmark)
        {
            if (string.IsNullOrWhiteSpace(query))
                throw new ApiError(400, "query is required");
            Func<string, bool> has = text => text != null && text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
            var page = Page(Pins.Where(p => has(p.Title) || has(p.Description)).ToList(), bookmark, out string next);
            return (200, page.Count + " pins for \"" + query + "\"", new JObject { ["items"] = new JArray(page.Select(PinJson)), ["bookmark"] = next });
        }

        /// <summary>
        /// One page of the list from the bookmark (the offset as text); next is null on the last page.
        /// </summary>
        private List<T> Page<T>(List<T> all, string bookmark, out string next)
        {
            int from = 0;
            // The bookmark is read as a plain item offset here, so "25" starts the second page of
            // 25; in the public Pinterest API it is an opaque cursor string, taken from the
            // previous page's reply.
            if (!string.IsNullOrEmpty(bookmark) && (!int.TryParse(bookmark, out from) || from < 0))
                throw new ApiError(400, "Bad bookmark");
            next = from + pageSize < all.Count ? (from + pageSize).ToString() : null;
            return all.Skip(from).Take(pageSize).ToList();
        }

        private Pin AddPin(Board board, string title, string description, string link, string image)
        {
            long id = Pins.Select(p => long.TryParse(p.Id, out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            Pin pin = new Pin { Id = id.ToString(), Board = board.Id, Title = title, Description = description, Link = link, ImageUrl = image };
            Pins.Add(pin);
            return pin;
        }

        private static JObject PinJson(Pin pin)
        {
            return new JObject
            {
                ["id"] = pin.Id, ["board_id"] = pin.Board, ["title"] = pin.Title, ["description"] = pin.Description,
                ["link"] = pin.Link, ["image_url"] = pin.ImageUrl, ["thumbnail_url"] = pin.ImageUrl,
            };
        }

        private Pin FindPin(string id)
        {
            return Pins.Find(p => p.Id == id) ?? throw new ApiError(404, "Pin " + id + " not found");
        }

        private Board FindBoard(string id)
        {
            return Boards.Find(b => b.Id == id) ?? throw new ApiError(404, "Board " + id + " not found");
        }

        private User FindUser(string id)
        {
            return Users.Find(u => u.Id == id) ?? throw new ApiError(404, "User " + id + " not found");
        }

        private Board OwnBoard(User user, string id)
        {
            Board board = FindBoard(id);
            if (board.Owner != user.Id)
                throw new ApiError(403, "Board " + id + " belongs to another user");
            return board;
        }

        /// <summary>
        /// The user of the bearer token, or of the session when no Authorization header is sent.
        /// </summary>
        private User Account(HttpListenerRequest request)
        {
            // A request with no Authorization header is matched to a user by its session cookie
            // here, unlike the public Pinterest API v5, which answers 401 to a request that
            // carries no bearer token.
            string auth = request.Headers["Authorization"];
            if (auth == null)
                return Session(request);
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7) : "";
            return Users.Find(u => token != "" && u.AccessToken == token) ?? throw new ApiError(401, "Authentication failed: invalid access token");
        }

        private User Session(HttpListenerRequest request)
        {
            string session = request.Cookies["_pinterest_sess"]?.Value ?? "";
            User user = Users.Find(u => session != "" && u.SessionId == session) ?? throw new ApiError(401, "Session expired or invalid");
            if (request.Headers["X-CSRFToken"] != user.CsrfToken || request.Cookies["csrftoken"]?.Value != user.CsrfToken)
                throw new ApiError(401, "CSRF token missing or incorrect");
            return user;
        }

        private static JObject Body(HttpListenerRequest request)
        {
            try
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                    return JObject.Parse(reader.ReadToEnd());
            }
            catch (JsonException)
            {
                throw new ApiError(400, "Body must be a JSON object");
            }
        }
    }
}
