/*
 * Tests of the data layer's jobs: Manager's public calls that the workers and screens use to keep
 * accounts, boards, pins, images, schedules, keywords, follow queues, reports, credentials and
 * proxies, each run on a fresh database, followed by tests of the rules those calls rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PinFlux;
using Proxy;
using Xunit;
using static PinFlux.Manager;
using static PinFlux.Pinterest;

namespace PinFlux.Tests
{
    /// <summary>
    /// Derives from FreshDatabase, so the rows, ids and counts each test checks start from an empty
    /// database.
    /// </summary>
    public class ManagerTests : FreshDatabase
    {
        /// <summary>
        /// Saves an account as the login does and returns its local id.
        /// </summary>
        private static int Account(string userId)
        {
            // FirstName "Ann" is what the report tests expect to see joined onto their rows. The
            // local id is then looked up by UserID, because SaveUser's return value is a row
            // count, not the id.
            Manager.SaveUser(new UserInfo { UserID = userId, UserName = userId, FirstName = "Ann", SessionId = "s-" + userId, CsrfToken = "c-" + userId, _Bparam = "", IsAutoPost = true });
            return Manager.GetAccountIdByUserId(userId);
        }

        /// <summary>
        /// Saves a board of the account, selected unless told otherwise, and returns it as stored.
        /// </summary>
        private static Board SaveBoard(int accountId, string boardId, bool selected = true)
        {
            // Both the board id and the name are passed as given. The stored name is expected back
            // in lower case, for example "B1" is read back as "b1".
            Manager.SaveBoard(new Board { BoardId = boardId, BoardName = boardId, BoardUrl = "/u/" + boardId + "/", AccountID = accountId, SelectedBoard = selected }, true, false);
            // The board is read back by its BoardId, so the caller gets the database's local ID as
            // well as the stored values.
            return Manager.GetSelectedBoards(boardId);
        }

        /// <summary>
        /// A collected pin of the board, or a queued one.
        /// </summary>
        private static SearchPinsInfo Pin(Board board, string pinId, bool queued = false) =>
            new SearchPinsInfo { BoardID = board.ID, AccountID = board.AccountID, BoardName = board.BoardName, PinId = pinId, ImageUrl = "http://img.example/" + pinId, Title = pinId, IsQueued = queued };

        /// <summary>
        /// Counts the rows of a table.
        /// </summary>
        private static int Count(string table) => Convert.ToInt32(DBManager.ExecuteScalar("SELECT COUNT(*) FROM " + table));

        /// <summary>
        /// Builds a fixed table name into SQL; callers pass only literal table names.
        /// </summary>
        [Fact]
        public void AccountIsSavedUpdatedListedReadAndDeletedWithItsRows()
        {
            int id = Account("u1");
            // Saving the same UserID again is expected to update the existing row (one row
            // affected) and not add a second account; Single below checks this.
            Assert.Equal(1, Manager.SaveUser(new UserInfo { UserID = "u1", FirstName = "Bea", SessionId = "s2", CsrfToken = "c2", _Bparam = "b", IsAutoPost = false }));
            Assert.Equal(id, Assert.Single(Manager.GetAccounts()).ID);
            UserInfo account = Manager.GetAccounts(id);
            Assert.Equal(("u1", "Bea", "s2", "c2", false), (account.UserID, account.FirstName, account.SessionId, account.CsrfToken, account.IsAutoPost));

            int other = Account("u2");
            // Every table that holds an accountid column gets one bare row for each of two
            // accounts. This lets the delete below be checked as removing only the deleted
            // account's rows, table by table.
            string[] tables = { "autopost", "board", "followboards", "followers", "followkeyword", "followusers", "harddriveImage", "keyword", "pins", "proxy", "repinurl", "unfollowboards", "unfollowusers" };
            foreach (string table in tables)
                foreach (int acc in new[] { id, other })
                    DBManager.ExecuteNonQuery("INSERT INTO " + table + " (accountid) VALUES (@acc)", new Dictionary<string, object> { { "acc", acc } });

            Manager.DeleteAccount(id);

            // Reading a deleted account is expected to return an empty UserInfo whose UserID is
            // null, not null itself.
            Assert.Null(Manager.GetAccounts(id).UserID);
            Assert.Equal("u2", Assert.Single(Manager.GetAccounts()).UserID);
            foreach (string table in tables)
                Assert.Equal(table + " " + other, table + " " + DBManager.ExecuteScalar("SELECT group_concat(accountid) FROM " + table));
        }

        [Fact]
        public void BoardIsSavedListedReadUpdatedAndDeleted()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "B1");
            SaveBoard(acc, "b2", selected: false);
            // BoardName is expected in lower case ("B1" saved, "b1" read) while BoardId keeps its
            // case.
            Assert.Equal(("B1", "b1", "/u/B1/", acc, true), (board.BoardId, board.BoardName, board.BoardUrl, board.AccountID, board.SelectedBoard));
            // GetBoards and GetBoardCount are expected to count only selected boards, while
            // GetBoardofAccount lists both, in save order.
            Assert.Equal(new[] { "B1" }, Manager.GetBoards(acc).Select(b => b.BoardId));
            Assert.Equal(new[] { "B1", "b2" }, Manager.GetBoardofAccount(acc).Select(b => b.BoardId));
            Assert.Equal(1, Manager.GetBoardCount(acc));
            Assert.Equal("/u/B1/", Manager.GetBoard(board.ID).BoardUrl);

            board.BoardName = "Recipes";
            // The stored board carries its ID, and saving it with the last flag true is expected
            // to update that row, so one row is affected.
            Assert.Equal(1, Manager.SaveBoard(board, true, true));
            // The renamed board must be found by the upper-case form of its name, and the stored
            // name reads back as "recipes".
            Assert.True(Manager.IsBoardExists("RECIPES", acc));
            Assert.Equal("recipes", Manager.GetBoard(board.ID).BoardName);

            Assert.Equal(1, Manager.DeleteBoard(board.ID, acc));
            // The string overload is given the board id already wrapped in single quotes, and it
            // still reports one deleted row.
            Assert.Equal(1, Manager.DeleteBoard("'b2'", acc));
            Assert.Empty(Manager.GetManageBoards(acc));
        }

        [Fact]
        public void PinsAreSavedCountedPagedAndPickedForPosting()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Three pins go to one board: p1 is collected, while p2 and p3 are queued, in that
            // order.
            Assert.Equal(1, Manager.SavePins(Pin(board, "p1"), true, TaskType.Pin, true));
            Manager.SavePins(Pin(board, "p2", queued: true), true, TaskType.Pin, true);
            Manager.SavePins(Pin(board, "p3", queued: true), true, TaskType.Pin, true);

            // Existence is checked per task type, so the same pin id under RePin is not found.
            Assert.True(Manager.IsPinExisting(board.ID, acc, "p1", TaskType.Pin));
            Assert.False(Manager.IsPinExisting(board.ID, acc, "p1", TaskType.RePin));
            // The unposted count covers only the collected pin (1), and the queued count covers p2
            // and p3 (2).
            Assert.Equal(1, Manager.GetUnpostedPinCount(board.ID, TaskType.Pin));
            Assert.Equal(2, Manager.GetPinCountInQueued(board.ID, TaskType.Pin));
            Assert.Equal(new[] { "p1" }, Manager.GetPins(board.ID, acc, 1, 30, "", "", false, TaskType.Pin).Select(p => p.PinId));
            // The queued list shows p3 before p2, newest first. The pick below instead takes p2,
            // the earlier of the two queued pins.
            Assert.Equal(new[] { "p3", "p2" }, Manager.GetPins(board.ID, acc, 1, 30, "", "", true, TaskType.Pin).Select(p => p.PinId));
            SearchPinsInfo next = Manager.GetUnpostedPin(board.ID, true, TaskType.Pin);
            Assert.Equal(("p2", "http://img.example/p2"), (next.PinId, Manager.GetPinFromID(next.ID, TaskType.Pin).ImageUrl));

            next.Title = "renamed";
            Manager.SavePins(next, true, TaskType.Pin, false);
            // The pattern match turns a null result into a default tuple, so a missing pin fails
            // the assertion instead of throwing. The renamed pin must still be the one picked,
            // with its CollectedOn unchanged by the update.
            Assert.Equal(("p2", next.CollectedOn), Manager.GetUnpostedPin(board.ID, true, TaskType.Pin) is SearchPinsInfo kept ? (kept.PinId, kept.CollectedOn) : default);

            next.Posted = true;
            next.PostedOn = new DateTime(2026, 3, 10, 9, 0, 0);
            // Marking the pin posted with an explicit PostedOn must store that exact time. It also
            // moves the next pick on to p3 and leaves one pin in the queue.
            Assert.Equal(1, Manager.SavePins(next, true, TaskType.Pin, false));
            Assert.Equal(next.PostedOn, Convert.ToDateTime(DBManager.ExecuteScalar("SELECT postedOn FROM pins WHERE id=" + next.ID)));
            Assert.Equal("p3", Manager.GetUnpostedPin(board.ID, true, TaskType.Pin).PinId);
            Assert.Equal(1, Manager.GetPinCountInQueued(board.ID, TaskType.Pin));
        }

        [Fact]
        public void HardDriveImagesAreSavedCountedPagedAndPickedForPosting()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            const TaskType hdd = TaskType.HardDriveImages;
            foreach (string url in new[] { "/img/a.jpg", "/img/b.jpg" })
                Assert.Equal(1, Manager.SaveImages(new SearchPinsInfo { BoardID = board.ID, AccountID = acc, BoardName = "b1", ImageUrl = url, Title = "t", IsQueued = url.Contains("b") }, true, hdd, true));

            Assert.True(Manager.IsImagesExisting(board.ID, acc, "/img/a.jpg", hdd));
            // GetImageId finds an image's local id from its board, account and URL.
            int queued = Manager.GetImageId(board.ID, acc, "/img/b.jpg", hdd);
            Assert.Equal("/img/b.jpg", Manager.GetImageFromID(queued, hdd).ImageUrl);
            Assert.Equal((1, 1), (Manager.GetUnpostedImageCount(board.ID, hdd), Manager.GetImageCountInQueued(board.ID, hdd)));
            Assert.Equal(new[] { "/img/a.jpg" }, Manager.GetImages(board.ID, acc, 1, 20, "", "", false, hdd).Select(i => i.ImageUrl));
            Assert.Equal(new[] { "/img/b.jpg" }, Manager.GetImages(board.ID, acc, 1, 20, "", "", true, hdd).Select(i => i.ImageUrl));

            // No schedule exists yet for the board, so no image is offered for posting.
            Assert.Null(Manager.GetPostImage(board.ID, true, hdd));
            // Saves an automatic HardDriveImages schedule with gaps of 30 and 60. The next pick
            // must then return the queued image with those gaps attached.
            Manager.SaveForAutoPost(board.ID, acc, 30, 60, true, false, "", "", "", 0, hdd);
            UserInfo next = Manager.GetPostImage(board.ID, true, hdd);
            Assert.Equal((queued, acc, board.ID, 30, 60), (next.ID, next.AccountID, next.BoardID, next.MinimumGap, next.MaximumGap));

            SearchPinsInfo image = Manager.GetImageFromID(queued, hdd);
            image.Posted = true;
            image.PostedOn = new DateTime(2026, 3, 10, 9, 0, 0);
            // QueuedOn is read before the save so the test can show that marking the image posted
            // leaves QueuedOn and CollectedOn as they were.
            object queuedOn = DBManager.ExecuteScalar("SELECT QueuedOn FROM harddriveImage WHERE id=" + queued);
            Assert.Equal(1, Manager.SaveImages(image, true, hdd, true));
            Assert.Equal((image.CollectedOn, queuedOn, image.PostedOn), (Manager.GetImageFromID(queued, hdd).CollectedOn, DBManager.ExecuteScalar("SELECT QueuedOn FROM harddriveImage WHERE id=" + queued), Convert.ToDateTime(DBManager.ExecuteScalar("SELECT postedOn FROM harddriveImage WHERE id=" + queued))));
            // Once the image is posted the queue is empty and the next pick is null.
            Assert.Equal(0, Manager.GetImageCountInQueued(board.ID, hdd));
            Assert.Null(Manager.GetPostImage(board.ID, true, hdd));
        }

        [Fact]
        public void PostingScheduleIsSavedPerBoardOrAccountReadAndMovedOn()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1"), second = SaveBoard(acc, "b2");
            // A second save for the same board and type is expected to replace the first row's
            // values (one row affected) rather than add a row; GetLoad reads the later values.
            Assert.Equal(1, Manager.SaveForAutoPost(board.ID, acc, 10, 20, false, false, "T", "D", "L", 5, TaskType.Pin));
            Assert.Equal(1, Manager.SaveForAutoPost(board.ID, acc, 30, 60, true, true, "T2", "D2", "L2", 7, TaskType.Pin));
            UserInfo load = Manager.GetLoad(board.ID, 0, TaskType.Pin);
            Assert.Equal((30, 60, true, true, "T2", "D2", "L2", 7), (load.MinimumGap, load.MaximumGap, load.Automatically, load.AutoQueue, load.Title, load.Description, load.Link, load.CertainTime));
            // The single-value getters must agree with GetLoad for the same board, account and
            // type.
            Assert.Equal((30, 60, 7), (Manager.GetMinimumGap(board.ID, acc, TaskType.Pin), Manager.GetMaximumGap(board.ID, acc, TaskType.Pin), Manager.GetCertainTime(board.ID, acc, TaskType.Pin)));

            // Follow types keep one row per account; saving from another board moves it there.
            Manager.SaveForAutoPost(board.ID, acc, 1, 2, true, false, "", "", "", 0, TaskType.UserFollow);
            // The follow schedule is read by account (board 0), and it shows the second board with
            // gaps 3 and 4. In all, autopost holds two rows: one Pin schedule and one UserFollow
            // schedule.
            Assert.Equal(1, Manager.SaveForAutoPost(second.ID, acc, 3, 4, true, false, "", "", "", 0, TaskType.UserFollow));
            load = Manager.GetLoad(0, acc, TaskType.UserFollow);
            Assert.Equal((second.ID, 3, 4), (load.BoardID, load.MinimumGap, load.MaximumGap));
            Assert.Equal(2, Count("autopost"));

            // The last run is 50 minutes ago and the next run 5 minutes ago, so the Pin schedule
            // is already due.
            DateTime last = DateTime.Now.AddMinutes(-50), due = DateTime.Now.AddMinutes(-5);
            Manager.ChangeBoardLastUpdateDate(board.ID, last, TaskType.Pin);
            Manager.ChangeBoardNextUpdateDate(board.ID, due, TaskType.Pin);
            // The stored next time must read back equal to the DateTime that was written.
            Assert.Equal(due, Manager.GetNextUpdateOn(board.ID).NextUpdateOn);
            // Single requires exactly one due Pin schedule. Its fields must carry the board, the
            // account, gaps 30 and 60, certain time 7 and both stored times.
            Board schedule = Manager.GetPinsToPostOn().Single(s => s.Type == TaskType.Pin);
            Assert.Equal((board.ID, acc, 30, 60, 7, last, due), (schedule.ID, schedule.AccountID, schedule.MinimumGap, schedule.MaximumGap, schedule.CertainTime, schedule.LastUpdatedOn, schedule.NextUpdateOn));

            Manager.ChangeBoardNextUpdateDate(board.ID, DateTime.Now.AddMinutes(5), TaskType.Pin);
            // With the Pin schedule now 5 minutes in the future, only the UserFollow schedule is
            // listed; its next time was never set.
            Assert.Equal(TaskType.UserFollow, Assert.Single(Manager.GetPinsToPostOn()).Type);
        }

        [Fact]
        public void KeywordsAreSavedReadPerBoardAndTypeAndDeleted()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Keywords are stored in lower case and read back in the order they were saved.
            Manager.SaveKeywords(new List<string> { "Garden Ideas", "cats" }, board.ID, acc, TaskType.Pin);
            Assert.Equal(new[] { "garden ideas", "cats" }, Manager.GetBoardKeywords(board.ID, TaskType.Pin));
            Assert.Equal(new[] { "garden ideas", "cats" }, Manager.GetPinKeywords(acc, board.ID, TaskType.Pin));
            // With two keywords saved, the single-keyword getter is expected to give "cats", the
            // later one.
            Assert.Equal("cats", Manager.GetBoardKeyword(board.ID, TaskType.Pin));
            // Keywords are kept per task type, so RePin sees none of the Pin keywords.
            Assert.Empty(Manager.GetBoardKeywords(board.ID, TaskType.RePin));
            Assert.True(Manager.IsKeywordExistings(board.ID, acc, TaskType.Pin));
            Manager.Deletekeyword("cats", board.ID, acc, TaskType.Pin);
            Assert.Equal(new[] { "garden ideas" }, Manager.GetBoardKeywords(board.ID, TaskType.Pin));

            // Follow keywords go to a separate store, still per type. GetUserKeywords and
            // GetLikeingKeyword, which read by board, are expected to return them too.
            Manager.SaveFollowKeywords(new List<string> { "Dogs" }, board.ID, acc, TaskType.UserFollow);
            Assert.Equal(new[] { "dogs" }, Manager.GetFollowingKeyword(acc, TaskType.UserFollow));
            Assert.Empty(Manager.GetFollowingKeyword(acc, TaskType.BoardFollow));
            Assert.Equal(new[] { "dogs" }, Manager.GetUserKeywords(board.ID));
            Assert.Equal(new[] { "dogs" }, Manager.GetLikeingKeyword(board.ID));
            Assert.True(Manager.IsKeywordExistings(board.ID, acc, TaskType.UserFollow));
            Manager.Deletekeyword("dogs", board.ID, acc, TaskType.UserFollow);
            Assert.False(Manager.IsKeywordExistings(board.ID, acc, TaskType.UserFollow));

            // Rows are inserted straight into likekeyword because GetLikeKeywords reads that table
            // and no save call here fills it.
            DBManager.ExecuteNonQuery("INSERT INTO likekeyword (keywords, accountid, boardid) VALUES ('tea', @acc, @board)", new Dictionary<string, object> { { "acc", acc }, { "board", board.ID } });
            Assert.Equal(new[] { "tea" }, Manager.GetLikeKeywords(acc, board.ID));
        }

        [Fact]
        public void FollowAndUnfollowBoardQueuesAreSavedPagedAndLookedUp()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Local factory for follow-board rows. Each row is tied to the account's own board
            // through TableBoardID and has 5 pins.
            Board Follow(string id, bool queued) => new Board { BoardId = id, FollowName = "n" + id, BoardName = "o/" + id, AccountID = acc, TableBoardID = board.ID, IsQueued = queued, PinsCount = 5 };
            Assert.Equal(1, Manager.SaveFollowBoardSetting(Follow("f1", false), false));
            Manager.SaveFollowBoardSetting(Follow("f2", true), false);
            // Counts are per account: one collected (f1) and one queued (f2).
            Assert.Equal((1, 1), (Manager.GetUnpostedFollowBoardCount(acc), Manager.GetFollowBoardCountInQueued(acc)));
            Assert.Equal(new[] { "f1" }, Manager.GetFollowBoard(acc, 1, 30, false).Select(b => b.BoardId));
            Assert.Equal(new[] { "f2" }, Manager.GetFollowBoard(acc, 1, 30, true).Select(b => b.BoardId));
            Board stored = Manager.GetFollowBoardFromID(acc, "f1");
            stored.PinsCount = 9;
            // The row read back is changed and saved with the update flag, which affects one row.
            // It keeps the BoardName and TableBoardID it was read with.
            Assert.Equal(1, Manager.SaveFollowBoardSetting(stored, true));
            Assert.Equal((9, "o/f1", board.ID), (Manager.GetFollowBoardFromBoardID(acc, "f1").PinsCount, stored.BoardName, stored.TableBoardID));
            // No BoardFollow schedule exists yet, so no follow board is offered for posting.
            Assert.Null(Manager.GetFollowBoard(board.ID, true, TaskType.BoardFollow));
            Manager.SaveForAutoPost(board.ID, acc, 5, 9, true, false, "", "", "", 0, TaskType.BoardFollow);
            // After an automatic BoardFollow schedule with gaps 5 and 9 is saved, the queued f2 is
            // offered with those gaps.
            Assert.Equal(("f2", 5, 9), (Manager.GetFollowBoard(board.ID, true, TaskType.BoardFollow) is Board n ? (n.BoardId, n.MinimumGap, n.MaximumGap) : default));

            Board unfollow = new Board { BoardId = "x1", BoardName = "x", AccountID = acc, TableBoardID = board.ID, PinsCount = 10, FollowersCount = 3 };
            Assert.Equal(1, Manager.SaveUnFollowBoards(unfollow, false));
            Assert.True(Manager.IsUnFollowBoardExisting("x1", acc));
            Assert.Equal(new[] { "x1" }, Manager.GetUnFollowBoard(acc, 1, 30, "", "", false).Select(b => b.BoardId));
            // The unfollow-board list returns x1 whether the queued flag is false or true.
            Assert.Equal(new[] { "x1" }, Manager.GetUnFollowBoard(acc, 1, 30, "", "", true).Select(b => b.BoardId));
            Assert.Equal(1, Manager.GetUnpostedBoardUnFollowCount(acc));
            // The stored row has 10 pins and 3 followers. Limits of 11 and 4 are both above those
            // counts, so the result is true. In the next line the pin limit of 10 equals the
            // count, so the result is false even though the follower limit of 4 is still above 3.
            Assert.True(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 11, 4));
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 10, 4));
            int other = Account("u2");
            // Another account saves the same board id x1 with 7 pins. The update below must change
            // only the first account's row, so the first reads 2 and the other keeps 7.
            Manager.SaveUnFollowBoards(new Board { BoardId = "x1", AccountID = other, PinsCount = 7 }, false);
            unfollow.PinsCount = 2;
            Assert.Equal(1, Manager.SaveUnFollowBoards(unfollow, true));
            Assert.Equal(2, Manager.GetUnFollowBoardFromID(acc, "x1").PinsCount);
            Assert.Equal(7, Manager.GetUnFollowBoardFromID(other, "x1").PinsCount);
        }

        [Fact]
        public void FollowAndUnfollowUserQueuesAreSavedPagedAndLookedUp()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Local factory for follow-user rows on the account's board; Type is passed as given.
            UserInfo Follow(string id, bool queued) => new UserInfo { UserID = id, UserName = "n" + id, AccountID = acc, BoardID = board.ID, IsQueued = queued, Type = "6" };
            Assert.Equal(1, Manager.SaveFollowUserSetting(Follow("f1", false), false));
            Manager.SaveFollowUserSetting(Follow("f2", true), false);
            Assert.True(Manager.IsUserExisting(0, acc, "f2"));
            int other = Account("u2");
            // The same UserID saved under a second account is a separate row; both accounts are
            // expected to find it.
            Assert.Equal(1, Manager.SaveFollowUserSetting(new UserInfo { UserID = "f1", AccountID = other }, false));
            Assert.True(Manager.IsUserExisting(0, acc, "f1") && Manager.IsUserExisting(0, other, "f1"));
            // Counts cover only the first account: f1 collected and f2 queued. The second
            // account's f1 is not counted.
            Assert.Equal((1, 1), (Manager.GetUnpostedUserFollowCount(acc), Manager.GetFollowUserCountInQueued(acc)));
            Assert.Equal(new[] { "f1" }, Manager.GetFollowUser(acc, 1, 30, false).Select(u => u.UserID));
            Assert.Equal(new[] { "f2" }, Manager.GetFollowUser(acc, 1, 30, true).Select(u => u.UserID));
            UserInfo stored = Manager.GetFollowUserFromID(acc, "f1");
            stored.PinsCount = 4;
            Assert.Equal(1, Manager.SaveFollowUserSetting(stored, true));
            Assert.Equal((4, board.ID), (Manager.GetFollowUserFromUserID(acc, "f1").PinsCount, stored.BoardID));
            // Updating the first account's f1 leaves the second account's f1 at its default
            // PinsCount of 0.
            Assert.Equal((0, other), (Manager.GetFollowUserFromUserID(other, "f1").PinsCount, Manager.GetFollowUserFromUserID(other, "f1").AccountID));
            Manager.SaveForAutoPost(board.ID, acc, 5, 9, true, false, "", "", "", 0, TaskType.UserFollow);
            // Once a UserFollow schedule exists, the queued f2 is offered for posting.
            Assert.Equal("f2", Manager.GetFollowUser(board.ID, true, TaskType.UserFollow).UserID);

            Assert.Equal(1, Manager.SaveUnFollowUsers(new UserInfo { UserID = "x1", UserName = "x", AccountID = acc, BoardID = board.ID, imagemediumurl = "m", imagelargeurl = "l", PinsCount = 3 }, false));
            Assert.True(Manager.IsUnFollowUserExisting("x1", acc));
            Assert.Equal(1, Manager.GetUnpostedUserUnFollowCount(acc));
            Assert.Equal(new[] { "x1" }, Manager.GetUnFollowUser(acc, 1, 30, "", "", false).Select(u => u.UserID));
            Assert.Equal(new[] { "x1" }, Manager.GetUnFollowUser(acc, 1, 30, "", "", true).Select(u => u.UserID));
            UserInfo unfollow = Manager.GetUnFollowUserFromID(acc, "x1");
            // The unfollow row was saved with medium url "m" and large url "l", and it is expected
            // to read back with imagesmallurl set to "l".
            Assert.Equal(("l", 3), (unfollow.imagesmallurl, unfollow.PinsCount));
            Manager.SaveUnFollowUsers(new UserInfo { UserID = "x1", AccountID = other }, false);
            unfollow.Posted = true;
            // Marking the first account's x1 posted removes it from that account's unposted list.
            // The second account's x1 stays listed.
            Assert.Equal(1, Manager.SaveUnFollowUsers(unfollow, true));
            Assert.Empty(Manager.GetUnFollowUser(acc, 1, 30, "", "", false));
            Assert.Equal(new[] { "x1" }, Manager.GetUnFollowUser(other, 1, 30, "", "", false).Select(u => u.UserID));
            // A row inserted with only userid and accountid must still be found.
            DBManager.ExecuteNonQuery("INSERT INTO unfollowusers (userid, accountid) VALUES ('n1', @acc)", new Dictionary<string, object> { { "acc", acc } });
            Assert.True(Manager.IsUnFollowUserExisting("n1", acc));
        }

        [Fact]
        public void FollowersRepinUrlsAndFollowedUsersAreKept()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            Assert.Equal(1, Manager.SaveFollowers(new Followers { Userid = "f1" }, acc, true));
            // Saving the same follower again is expected to return 0 and keep a single row.
            Assert.Equal(0, Manager.SaveFollowers(new Followers { Userid = "f1" }, acc, true));
            Followers follower = Assert.Single(Manager.GetFollowers(acc));
            Assert.Equal(("f1", acc), (follower.Userid, follower.AccountId));

            // Board URLs may be relative or full, and they are stored as "user/board" without host
            // or slashes. The bob/cakes board, given to both save calls, is expected to be kept
            // once.
            Manager.SaveUserBoardUrl(new List<string> { "/alice/recipes/", "https://www.pinterest.com/bob/cakes/" }, board.ID, acc, 5, TaskType.RePin);
            Manager.SaveBoardUrl(new List<string> { "https://www.pinterest.com/carl/pies/", "https://www.pinterest.com/bob/cakes/" }, board.ID, acc, 5, TaskType.RePin);
            Assert.Equal(new[] { "alice/recipes", "bob/cakes", "carl/pies" }, Manager.GetRepinUrl(board.ID, acc, TaskType.RePin));
            // Repin URL existence is checked per task type.
            Assert.True(Manager.IsBoardExistings(board.ID, acc, TaskType.RePin));
            Assert.False(Manager.IsBoardExistings(board.ID, acc, TaskType.UserFollow));
            Manager.DeleteRepinUrl("bob/cakes", board.ID, acc);
            Assert.Equal(new[] { "alice/recipes", "carl/pies" }, Manager.GetRepinUrl(board.ID, acc, TaskType.RePin));

            Assert.Equal(1, Manager.SaveFollowedUserDetails(new UserInfo { UserID = "77", FirstName = "Ann", AccountID = acc, BoardID = board.ID, isFollowed = 0 }, false));
            // Saving user 77 again for the same account and board updates the row (one row
            // affected), so a single row remains with the later name and isFollowed value.
            Assert.Equal(1, Manager.SaveFollowedUserDetails(new UserInfo { UserID = "77", FirstName = "Al", AccountID = acc, BoardID = board.ID, isFollowed = 1 }, false));
            UserInfo followed = Assert.Single(Manager.GetFollowedUserinfo(acc, 77));
            Assert.Equal(("Al", 1, board.ID), (followed.FirstName, followed.isFollowed, followed.BoardID));
            Manager.SaveForAutoPost(board.ID, acc, 5, 9, true, false, "", "", "", 0, TaskType.UserUnFollow);
            // The follow date the unfollow code reads for user 77 must equal that row's
            // CollectedOn.
            Assert.Equal(followed.CollectedOn, Manager.GetFollowedUserDate(77, board.ID));
        }

        [Fact]
        public void ReportsListAndCountPostedAndFailedRowsAndClearThem()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // There are three pins: "ok" is posted, "bad" is posted with an error named "boom",
            // and "bad2" has an error but is not posted.
            SearchPinsInfo posted = Pin(board, "ok"), failed = Pin(board, "bad"), failedUnposted = Pin(board, "bad2");
            posted.Posted = failed.Posted = true;
            failed.IsError = failedUnposted.IsError = true;
            failed.ErrorName = "boom";
            foreach (SearchPinsInfo pin in new[] { posted, failed, failedUnposted })
                Manager.SavePins(pin, true, TaskType.Pin, true);

            // The report lists only the posted pin without an error. Its row carries the account's
            // FirstName and the board's name.
            SearchPinsInfo row = Assert.Single(Manager.GetReport(1, 30));
            Assert.Equal(("Ann", "b1", TaskType.Pin, board.ID), (row.FirstName, row.BoardName, row.Type, row.BoardID));
            Assert.Equal(1, Manager.GetReportCount());
            // Both error pins appear, one with "boom" and one with a null name. Ordering nulls
            // last makes the check independent of the list's own order.
            Assert.Equal(new[] { "boom", null }, Manager.GetErrorReport(1, 30).Select(r => r.ErrorName).OrderBy(e => e == null));
            Assert.Equal((2, 2), (Manager.GetErrorReportCount(), Manager.GetErrorCount()));

            // Clearing the report removes only the report rows; the two error rows stay until
            // ClearAllErrorReport runs.
            Manager.ClearAllReport();
            Assert.Equal((0, 2), (Manager.GetReportCount(), Manager.GetErrorReportCount()));
            Manager.ClearAllErrorReport();
            Assert.Equal(0, Manager.GetErrorReportCount());
        }

        [Fact]
        public void PagesSplitEachListAtItsPageSizeNewestFirst()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Saves 31 rows of each kind, so each list fills a first page and spills onto a
            // second.
            for (int i = 1; i <= 31; i++)
            {
                Manager.SavePins(Pin(board, "p" + i), true, TaskType.Pin, true);
                Manager.SaveImages(new SearchPinsInfo { BoardID = board.ID, AccountID = acc, ImageUrl = "i" + i }, true, TaskType.HardDriveImages, true);
                Manager.SaveFollowBoardSetting(new Board { BoardId = "f" + i, AccountID = acc, TableBoardID = board.ID }, false);
                Manager.SaveFollowUserSetting(new UserInfo { UserID = "u" + i, AccountID = acc, BoardID = board.ID }, false);
                Manager.SaveUnFollowBoards(new Board { BoardId = "x" + i, AccountID = acc, TableBoardID = board.ID }, false);
                Manager.SaveUnFollowUsers(new UserInfo { UserID = "y" + i, AccountID = acc, BoardID = board.ID }, false);
            }
            List<SearchPinsInfo> pins = Manager.GetPins(board.ID, acc, 1, 30, "", "", false, TaskType.Pin);
            // With 30 to a page, newest first, page 1 runs from p31 to p2, page 2 holds only p1
            // and page 3 is empty.
            Assert.Equal((30, "p31", "p2"), (pins.Count, pins[0].PinId, pins[29].PinId));
            Assert.Equal("p1", Assert.Single(Manager.GetPins(board.ID, acc, 2, 30, "", "", false, TaskType.Pin)).PinId);
            Assert.Empty(Manager.GetPins(board.ID, acc, 3, 30, "", "", false, TaskType.Pin));
            List<SearchPinsInfo> images = Manager.GetImages(board.ID, acc, 2, 20, "", "", false, TaskType.HardDriveImages);
            // Images here use 20 to a page, so page 1 has 20 and page 2 has the remaining 11, from
            // i11 down to i1.
            Assert.Equal((20, 11, "i11", "i1"), (Manager.GetImages(board.ID, acc, 1, 20, "", "", false, TaskType.HardDriveImages).Count, images.Count, images[0].ImageUrl, images[10].ImageUrl));
            Assert.Equal("f1", Assert.Single(Manager.GetFollowBoard(acc, 2, 30, false)).BoardId);
            Assert.Equal("u1", Assert.Single(Manager.GetFollowUser(acc, 2, 30, false)).UserID);
            Assert.Equal("x1", Assert.Single(Manager.GetUnFollowBoard(acc, 2, 30, "", "", false)).BoardId);
            Assert.Equal("y1", Assert.Single(Manager.GetUnFollowUser(acc, 2, 30, "", "", false)).UserID);
        }

        [Fact]
        public void QueueViewsSplitUnscheduledAndScheduledPinsAndSortOnRequest()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // q1 is queued with no schedule and title "z", q2 is scheduled for today at noon, q3
            // for tomorrow at 01:00, and c1 is only collected.
            SearchPinsInfo unscheduled = Pin(board, "q1", true), today = Pin(board, "q2", true), tomorrow = Pin(board, "q3", true), collected = Pin(board, "c1");
            unscheduled.Title = "z";
            today.Schedule = DateTime.Today.AddHours(12);
            tomorrow.Schedule = DateTime.Today.AddDays(1).AddHours(1);
            foreach (SearchPinsInfo pin in new[] { unscheduled, today, tomorrow, collected })
                Manager.SavePins(pin, true, TaskType.Pin, true);

            // Without the last flag, the queued list shows only the unscheduled q1. Scheduled pins
            // come from GetScheduledPins, newest first (q3, q2).
            Assert.Equal(new[] { "q1" }, Manager.GetPins(board.ID, acc, 1, 30, "", "", true, TaskType.Pin).Select(p => p.PinId));
            Assert.Equal(new[] { "q3", "q2" }, Manager.GetScheduledPins(board.ID, acc, 1, 30, "", "", true, TaskType.Pin).Select(p => p.PinId));
            // Only today's scheduled pin is expected from the posting pick; tomorrow's is not.
            Assert.Equal(today.Schedule, Assert.Single(Manager.GetScheduledPinForPost()).Schedule);
            // With the last flag, all three queued pins are listed. Sorting by title with " desc"
            // (leading space included) gives z, q3, q2, that is q1, q3, q2.
            Assert.Equal(new[] { "q1", "q3", "q2" }, Manager.GetPins(board.ID, acc, 1, 30, "title", " desc", true, TaskType.Pin, true).Select(p => p.PinId));
            // A sort text that is not a plain column name is expected to be ignored, which leaves
            // the default newest-first order q3, q2, q1.
            Assert.Equal(new[] { "q3", "q2", "q1" }, Manager.GetPins(board.ID, acc, 1, 30, "title; DROP TABLE pins", "desc", true, TaskType.Pin, true).Select(p => p.PinId));
            // With the queued flag false and a title sort, the scheduled view returns just the
            // collected pin c1.
            Assert.Equal(new[] { "c1" }, Manager.GetScheduledPins(board.ID, acc, 1, 30, "title", "asc", false, TaskType.Pin, true).Select(p => p.PinId));
        }

        [Fact]
        public void ClearAllEmptiesOnlyTheListThatInfoNotClearAllReports()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // Local helper that builds a pin with its hide, error and posted flags set.
            SearchPinsInfo Flagged(string id, bool hide = false, bool error = false, bool posted = false) { SearchPinsInfo p = Pin(board, id); p.IsHide = hide; p.IsError = error; p.Posted = posted; return p; }
            // Five pins (collected, queued, hidden, error, posted) are saved, and each is also
            // saved as a hard-drive image under its pin id as URL. With the RePin pin below, the
            // pins table starts with 6 rows.
            foreach (SearchPinsInfo pin in new[] { Pin(board, "c"), Pin(board, "q", true), Flagged("h", hide: true), Flagged("e", error: true), Flagged("p", posted: true) })
            {
                Manager.SavePins(pin, true, TaskType.Pin, true);
                pin.ImageUrl = pin.PinId;
                Manager.SaveImages(pin, true, TaskType.HardDriveImages, true);
            }
            Manager.SavePins(Pin(board, "r"), true, TaskType.RePin, true);
            foreach (bool queued in new[] { false, true })
            {
                Manager.SaveFollowBoardSetting(new Board { BoardId = "f" + queued, AccountID = acc, TableBoardID = board.ID, IsQueued = queued }, false);
                // The follow-user rows differ by AutoQueue, not IsQueued. The unfollow rows differ
                // by Posted and IsHide, and an extra hidden follow-board row is added below.
                Manager.SaveFollowUserSetting(new UserInfo { UserID = "u" + queued, AccountID = acc, BoardID = board.ID, AutoQueue = queued }, false);
                Manager.SaveUnFollowBoards(new Board { BoardId = "x" + queued, AccountID = acc, TableBoardID = board.ID, Posted = queued }, false);
                Manager.SaveUnFollowUsers(new UserInfo { UserID = "y" + queued, AccountID = acc, BoardID = board.ID, IsHide = queued }, false);
            }
            Manager.SaveFollowBoardSetting(new Board { BoardId = "fh", AccountID = acc, TableBoardID = board.ID, IsHide = true }, false);

            // Each step gives the type, the queued flag, the table and the rows expected to be
            // left after clearing. For example, pins goes from 6 to 5 when the collected Pin row
            // is cleared, because the hidden, error, posted and queued rows stay; it drops to 4
            // after the queued clear and to 3 after the RePin clear. followboards keeps only the
            // hidden row.
            var steps = new (TaskType type, bool queued, string table, int left)[]
            {
                (TaskType.Pin, false, "pins", 5), (TaskType.Pin, true, "pins", 4), (TaskType.RePin, false, "pins", 3),
                (TaskType.HardDriveImages, true, "harddriveImage", 4), (TaskType.HardDriveImages, false, "harddriveImage", 3),
                (TaskType.BoardFollow, false, "followboards", 2), (TaskType.BoardFollow, true, "followboards", 1),
                (TaskType.UserFollow, true, "followusers", 1), (TaskType.UserFollow, false, "followusers", 0),
                (TaskType.BoardUnFollow, true, "unfollowboards", 1), (TaskType.UserUnFollow, false, "unfollowusers", 1),
            };
            foreach (var step in steps)
            {
                // InfoNotClearAll must report rows before each clear and none after it. The step's
                // text is the failure message.
                Assert.True(Manager.InfoNotClearAll(acc, board.ID, step.type, step.queued), step.ToString());
                Manager.ClearAll(board.ID, acc, step.type, step.queued);
                Assert.False(Manager.InfoNotClearAll(acc, board.ID, step.type, step.queued), step.ToString());
                // Prefixing both sides with the step makes a count mismatch name the step that
                // caused it.
                Assert.Equal(step + " " + step.left, step + " " + Count(step.table));
            }
        }

        [Fact]
        public void NextItemToPostNeedsAnAutomaticScheduleOrAutoQueue()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            // The schedule saved here is not automatic.
            Manager.SaveForAutoPost(board.ID, acc, 30, 60, false, false, "", "", "", 0, TaskType.HardDriveImages);
            Manager.SaveImages(new SearchPinsInfo { BoardID = board.ID, AccountID = acc, ImageUrl = "queued", IsQueued = true }, true, TaskType.HardDriveImages, true);
            // Under that schedule, a plainly queued image is not offered for posting.
            Assert.Null(Manager.GetPostImage(board.ID, true, TaskType.HardDriveImages));
            Manager.SaveImages(new SearchPinsInfo { BoardID = board.ID, AccountID = acc, ImageUrl = "auto", IsQueued = true, AutoQueue = true }, true, TaskType.HardDriveImages, true);
            int auto = Manager.GetImageId(board.ID, acc, "auto", TaskType.HardDriveImages);
            // The image saved with AutoQueue is offered even though the schedule is not automatic,
            // but it is not offered when the second argument is false.
            Assert.Equal(auto, Manager.GetPostImage(board.ID, true, TaskType.HardDriveImages).ID);
            Assert.Null(Manager.GetPostImage(board.ID, false, TaskType.HardDriveImages));

            Manager.SavePins(Pin(board, "p1"), true, TaskType.Pin, true);
            // With no Pin schedule, a collected pin is not offered. The one saved with AutoQueue
            // is offered, and RePin has nothing to offer.
            Assert.Null(Manager.GetUnpostedPin(board.ID, true, TaskType.Pin));
            SearchPinsInfo autoPin = Pin(board, "p2");
            autoPin.AutoQueue = true;
            Manager.SavePins(autoPin, true, TaskType.Pin, true);
            Assert.Equal("p2", Manager.GetUnpostedPin(board.ID, true, TaskType.Pin).PinId);
            Assert.Null(Manager.GetUnpostedPin(board.ID, true, TaskType.RePin));
        }

        [Fact]
        public void NextUnfollowWaitsCertainTimeAfterTheFollow()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            DateTime hourAgo = DateTime.Now.AddHours(-1);
            // Saving with own times keeps the given PostedOn of one hour ago. The row is marked
            // posted and hidden.
            Manager.SaveFollowBoardWithOwnTimes(new Board { BoardId = "f1", AccountID = acc, TableBoardID = board.ID, Posted = true, IsHide = true, PostedOn = hourAgo }, false);
            Manager.SaveForAutoPost(board.ID, acc, 5, 9, true, false, "", "", "", 90, TaskType.BoardUnFollow);
            Assert.Null(Manager.GetUnFollowBoard(board.ID, TaskType.BoardUnFollow, acc, 90));
            // With the follow 60 minutes old, a wait of 90 is expected to hold the board back and
            // a wait of 30 to let it through, with its stored PostedOn.
            Assert.Equal(("f1", hourAgo), Manager.GetUnFollowBoard(board.ID, TaskType.BoardUnFollow, acc, 30) is Board b ? (b.BoardId, b.PostedOn) : default);
            Board followed = Manager.GetUnFollowBoard("f1", TaskType.BoardUnFollow, acc);
            followed.isAutoPosted = true;
            // The string overload finds the followed board by its id. Marking it auto-posted and
            // saving it removes it from the unfollow candidates.
            Manager.SaveFollowBoardWithOwnTimes(followed, true);
            Assert.Null(Manager.GetUnFollowBoard(board.ID, TaskType.BoardUnFollow, acc, 30));

            UserInfo user = new UserInfo { UserID = "u1", AccountID = acc, BoardID = board.ID, Posted = true, IsHide = true };
            Manager.SaveFollowUserSetting(user, false);
            Manager.SaveForAutoPost(board.ID, acc, 5, 9, true, false, "", "", "", 90, TaskType.UserUnFollow);
            Assert.Null(Manager.GetUnFollowUser(board.ID, TaskType.UserUnFollow, acc, 30));
            // The user follow has no PostedOn set. A wait of 30 is expected to hold it back and a
            // wait of 0 to let it through. Once IsUnFollowed is saved, it is no longer offered.
            Assert.Equal("u1", Manager.GetUnFollowUser(board.ID, TaskType.UserUnFollow, acc, 0).UserID);
            user.IsUnFollowed = true;
            Manager.SaveFollowUserSetting(user, true);
            Assert.Null(Manager.GetUnFollowUser(board.ID, TaskType.UserUnFollow, acc, 0));
        }

        [Fact]
        public void UnfollowLimitsApplyOnlyWhenSetAndSkipBoardsMarkedAutoUnfollow()
        {
            int acc = Account("u1");
            Board board = new Board { BoardId = "x1", AccountID = acc, PinsCount = 10, FollowersCount = 3 };
            Manager.SaveUnFollowBoards(board, false);
            // The stored row has 10 pins and 3 followers. A pin limit of 11 is above the count
            // (true), while a limit of 10 is not, since equal does not count.
            Assert.Equal((true, false), (Manager.UnfollowBoardIsLessOrNot(acc, "x1", 11, 0), Manager.UnfollowBoardIsLessOrNot(acc, "x1", 10, 0)));
            // With the pin limit at 0, only the follower limit applies: 4 is above 3 (true) and 3
            // is not.
            Assert.Equal((true, false), (Manager.UnfollowBoardIsLessOrNot(acc, "x1", 0, 4), Manager.UnfollowBoardIsLessOrNot(acc, "x1", 0, 3)));
            // Both limits at 0 mean no limit applies, and a different account never matches the
            // row.
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 0, 0));
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc + 1, "x1", 11, 4));
            board.AutoUnfollow = true;
            // Once the board is saved with AutoUnfollow, every combination of limits returns
            // false.
            Assert.Equal(1, Manager.SaveExistingUnFollowBoards(board, true));
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 11, 4));
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 11, 0));
            Assert.False(Manager.UnfollowBoardIsLessOrNot(acc, "x1", 0, 4));
        }

        [Fact]
        public void ReportListsPostedRowsOfEveryKindWhoseBoardStillExists()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1"), gone = SaveBoard(acc, "b2");
            SearchPinsInfo pin = Pin(board, "p1");
            pin.Posted = true;
            Manager.SavePins(pin, true, TaskType.Pin, true);
            pin.ImageUrl = "/img/a.jpg";
            Manager.SaveImages(pin, true, TaskType.HardDriveImages, true);
            Manager.SaveFollowBoardSetting(new Board { BoardId = "f1", BoardName = "o/f1", AccountID = acc, TableBoardID = board.ID, Posted = true }, false);
            Manager.SaveFollowUserSetting(new UserInfo { UserID = "u1", UserName = "ann", AccountID = acc, BoardID = board.ID, Posted = true, Type = "6" }, false);
            // Each kind of posted row (pin, image, follow board, follow user, unfollow board,
            // unfollow user) is saved once on board b1.
            Manager.SaveUnFollowBoards(new Board { BoardId = "x1", BoardName = "x", AccountID = acc, TableBoardID = board.ID, Posted = true, PostedOn = DateTime.Now }, false);
            Manager.SaveUnFollowUsers(new UserInfo { UserID = "y1", UserName = "bo", AccountID = acc, BoardID = board.ID, Posted = true, PostedOn = DateTime.Now }, false);
            pin.BoardID = gone.ID;
            pin.PinId = "p2";
            Manager.SavePins(pin, true, TaskType.Pin, true);
            // A second posted pin is saved on b2, and b2 is then deleted by its board id; the
            // report assertions below expect only b1 rows.
            Manager.DeleteBoard(gone.BoardId, acc);

            List<SearchPinsInfo> report = Manager.GetReport(1, 30);
            // Some rows are labelled by CheckType and others by their Type name. The labels are
            // compared exactly, spacing included, and sorted ordinally so the report's own order
            // does not matter.
            Assert.Equal(new[] { "Follow Board", "HardDriveImages", "Pin", "UnFollow  User", "UnFollow Board", "UserFollow" },
                report.Select(r => r.CheckType ?? r.Type.ToString()).OrderBy(k => k, StringComparer.Ordinal));
            Assert.All(report, r => Assert.Equal(("b1", "Ann"), (r.BoardName, r.FirstName)));
            Assert.Equal(5, Manager.GetReportCount());
            Assert.Equal(6, Manager.GetPostedPinCount());
        }

        [Fact]
        public void BoardChartCountsPostedFollowsPerDay()
        {
            int acc = Account("u1");
            Board board = SaveBoard(acc, "b1");
            DateTime day = new DateTime(2026, 3, 10, 9, 0, 0);
            int n = 0;
            void Posted(DateTime on, bool error = false) => Manager.SaveFollowBoardWithOwnTimes(new Board { BoardId = "f" + n++, AccountID = acc, TableBoardID = board.ID, Posted = true, PostedOn = on, IsError = error }, false);
            // The counter n gives each follow a distinct id. The first day gets two follows, the
            // next day one follow plus one with an error, and a ninth-later day one more.
            Posted(day); Posted(day.AddHours(5)); Posted(day.AddDays(1)); Posted(day.AddDays(1), error: true); Posted(day.AddDays(9));

            List<ChartData> all = Manager.GetBoardChart(acc, "0", "0", TaskType.BoardFollow);
            // "0" for both range ends means no range. The per-day counts are 2, 1 and 1, and the
            // error row is not counted.
            Assert.Equal(new[] { (day.Date, 2), (day.Date.AddDays(1), 1), (day.Date.AddDays(9), 1) }, all.Select(c => (c.Date.Date, c.Following)));
            // Ranges use MM/dd/yyyy. Both the three-day range and the two-day range give 2 and 1,
            // so the end day is included and the ninth-later day is left out.
            List<ChartData> range = Manager.GetBoardChart(acc, "03/10/2026", "03/12/2026", TaskType.BoardFollow);
            Assert.Equal(new[] { 2, 1 }, range.Select(c => c.Following));
            Assert.Equal(new[] { 2, 1 }, Manager.GetBoardChart(acc, "03/10/2026", "03/11/2026", TaskType.BoardFollow).Select(c => c.Following));
            Assert.Empty(Manager.GetBoardChart(acc, "0", "0", TaskType.UserFollow));
            Manager.SaveFollowUserSetting(new UserInfo { UserID = "u9", AccountID = acc, BoardID = board.ID, Posted = true }, false);
            string today = DateTime.Today.ToString("MM/dd/yyyy");
            // A user follow saved as posted without a PostedOn is expected to count under today's
            // date.
            Assert.Equal(new[] { 1 }, Manager.GetBoardChart(acc, today, today, TaskType.UserFollow).Select(c => c.Following));
        }

        [Fact]
        public void AppCredentialsAreSavedListedFoundAndDeleted()
        {
            DateTime created = new DateTime(2026, 1, 2, 3, 4, 5);
            Assert.Equal(1, Manager.SaveAppDetails(new AppDetail { AppID = "a1", AppSecreat = "s1", CreateDate = created, IsActive = true }, false));
            Manager.SaveAppDetails(new AppDetail { AppID = "a2", AppSecreat = "s2", CreateDate = created, IsActive = false }, false);
            // Saving a2 again is expected to update its row (one row affected). The same holds
            // with a new secret, so the table keeps two rows and a2's secret becomes s3.
            Assert.Equal(1, Manager.SaveAppDetails(new AppDetail { AppID = "a2", AppSecreat = "s2", CreateDate = created.AddDays(-1), IsActive = true }, false));
            Assert.Equal(1, Manager.SaveAppDetails(new AppDetail { AppID = "a2", AppSecreat = "s3", CreateDate = created.AddDays(-1), IsActive = true }, false));
            Assert.Equal(2, Count("appdetails"));
            Dictionary<string, AppDetail> active = Manager.GetAllAPI();
            Assert.Equal("s3", active["a2"].AppSecreat);
            // a2, now dated a day before a1, is expected first among the active credentials.
            Assert.Equal(new[] { "a2", "a1" }, active.Keys);
            Assert.Equal(("s1", created, true), (active["a1"].AppSecreat, active["a1"].CreateDate, active["a1"].IsActive));
            Assert.Equal("a1", Manager.GetAppDetails().AppID);
            Assert.True(Manager.IsAppExists("a1", "s1"));
            // A credential is found only when both the id and the secret match.
            Assert.False(Manager.IsAppExists("a1", "s2"));

            Manager.DeleteAPIANDPageAppID("a1");
            // After a1 is deleted, its use count reads 0 and only a2 remains active.
            Assert.Equal(0, Manager.GetApiUseCount("a1"));
            Assert.Equal(new[] { "a2" }, Manager.GetAllAPI().Keys);
        }

        [Fact]
        public void ProxyIsSavedThenUpdatedPerAccount()
        {
            Assert.Equal(1, Manager.SaveProxyDetails("3", new ProxyDetails { IP = "h:80", UseProxy = true }, false));
            // Proxy rows are keyed by the account id string, so a second save for "3" updates the
            // one row, and the later IP and UseProxy are read back.
            Assert.Equal(1, Manager.SaveProxyDetails("3", new ProxyDetails { IP = "h:81(u|p)", UseProxy = false }, false));
            ProxyDetails proxy = Manager.GetSelectedProxyDetail(3);
            Assert.Equal(("h:81(u|p)", false), (proxy.IP, proxy.UseProxy));
            Assert.Equal(1, Count("proxy"));
            // An account with no proxy row is expected to get an empty ProxyDetails whose IP is
            // null.
            Assert.Null(Manager.GetSelectedProxyDetail(4).IP);
        }
    }
}
