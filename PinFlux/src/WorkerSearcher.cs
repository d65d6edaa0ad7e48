/*
 * Turns keyword searches into queued pin rows for one board. SearchPinterest only works while
 * Supervisor._disableAddSearchedPin is set. It searches each keyword in Supervisor.boardkeywords
 * with the account's session values and hands each result list to AddPins. It then clears both the
 * keywords and the flag, so another run needs them to be set again. AddPins copies each result
 * into a new Pin-type row for the board and saves it only when that site pin id is not already
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft;
using RestSharp;
using RestSharp.Authenticators;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace PinFlux
{
    public class WorkerSearcher
    {
        private static object savePinLock = new object();
        
        public static void SearchPinterest(object datain)
        {
            // The flag marks pending search work; without it the call returns immediately.
            if (Supervisor._disableAddSearchedPin)
            {
                // datain must be an object array whose first element is the target Board; anything
                // else throws an invalid cast.
                Pinterest.Board board = (Pinterest.Board)(((object[])datain)[0]);
                Pinterest.UserInfo userinfo = new Pinterest.UserInfo();
                var accountinfo = Manager.GetAccounts(board.AccountID);

                if (accountinfo.IsAutoPost)
                {
                    userinfo.CsrfToken = accountinfo.CsrfToken;
                    userinfo.SessionId = accountinfo.SessionId;
                    userinfo._Bparam = accountinfo._Bparam;

                    foreach (String keyword in Supervisor.boardkeywords)
                    {
                        var pinsSearched = Pinterest.SearchPins(userinfo, keyword, "");
                        if (pinsSearched != null)
                        {
                            var cpins = pinsSearched.ToList();
                            AddPins(cpins, board, keyword);
                        }
                    }
                }
                // The shared keyword list and the flag are reset even when the account is not set
                // to auto-post, so those keywords are dropped rather than retried.
                Supervisor.boardkeywords.Clear();
                Supervisor._disableAddSearchedPin = false;
            }
        }

        public WorkerSearcher()
        {
        }

        /// <summary>
        /// Iterates over a copy of the list. Each pin is handled inside its own try, so one bad pin
        /// or board URL only skips that pin.
        /// </summary>
        public static void AddPins(List<Pinterest.SearchPinsInfo> cpins, Pinterest.Board board, string keyword)
        {
            List<Pinterest.SearchPinsInfo> cpin = cpins.ToList();
            foreach (Pinterest.SearchPinsInfo pin in cpin)
            {
                try
                {
                    Pinterest.SearchPinsInfo article = new Pinterest.SearchPinsInfo();

                    StringBuilder bname = new StringBuilder();
                    // BoardUrl is resolved against the site root and its path split on "/". For
                    // "/user/recipes/" the parts are "", "user", "recipes", "", so BoardName
                    // becomes "user/recipes". A path with fewer than two segments throws and the
                    // pin is skipped.
                    Uri baseUri = new Uri(@"https://www.pinterest.com/");
                    Uri absoluteUri = new Uri(baseUri, board.BoardUrl);
                    bname.Append(absoluteUri.AbsolutePath ?? "");
                    string path = null;
                    string[] parts = null;
                    int index = 0;
                    path = bname.ToString();
                    char[] separator = new char[] { '/' };
                    parts = path.Split(separator);
                    for (index = 0; index <= parts.Length - 1; index++)
                    {
                        article.BoardName = parts[1] + "/" + parts[2];
                    }
                    article.AccountID = board.AccountID;
                    article.BoardID = board.ID;
                    article.Description = pin.Description;
                    article.PinId = pin.PinId;
                    article.ImageUrl = pin.ImageUrl;
                    article.Link = pin.Link;
                    article.Thumbnail = pin.Thumbnail;
                    article.Title = pin.Title;
                    article.Type = Manager.TaskType.Pin;
                    article.AutoQueue = board.AutoQueue;
                    article.Keyword = keyword;
                    // The lock makes the existence check and the save one step for threads in this
                    // process, so two searches on the same board cannot both insert the same pin.
                    lock (savePinLock)
                    {
                        if (!Manager.IsPinExisting(board.ID, board.AccountID, pin.PinId, Manager.TaskType.Pin))
                        {
                            Manager.SavePins(article, true, Manager.TaskType.Pin, true);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Saves every follower in the list for the account, passing true to each save.
        /// </summary>
        public static void AddFollowers(List<Pinterest.Followers> users, int accountid)
        {
            foreach (Pinterest.Followers u in users)
            {
                Manager.SaveFollowers(u, accountid, true);
            }
        }
    }
}
