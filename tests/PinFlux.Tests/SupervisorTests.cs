/*
 * Runs Supervisor.Pass against a fresh database and checks what one or two passes do to auto-post
 * schedules and their queued items. The first class saves accounts and boards through Manager,
 * sets schedules with SaveForAutoPost and checks only the next-update times a pass leaves behind.
 * The second class runs against the stub server that StandInDatabase provides. It queues items of
 * each task type and runs passes, then checks the stub's recorded pins, likes and follows and the
 * database rows read through Row. Each test saves all its data before calling Pass, and every
 * assertion assumes the pass has finished its work by the time Pass returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using PinFlux;
using Xunit;
using static PinFlux.Pinterest;

namespace PinFlux.Tests
{
    public class SupervisorTests : FreshDatabase
    {
        /// <summary>
        /// Saves an account and a board of it, and returns the board as the database holds it.
        /// </summary>
        private static Pinterest.Board SaveAccountBoard(string userId, string boardId)
        {
            // The session and CSRF values are built from the id, so two accounts saved in one test
            // get distinct values. Every account saved by this helper has IsAutoPost set.
            Manager.SaveUser(new Pinterest.UserInfo { UserID = userId, UserName = userId, SessionId = "s-" + userId, CsrfToken = "c-" + userId, _Bparam = "", IsAutoPost = true });
            // The account's database ID is only known once the account is saved, so it is read
            // back by matching UserID. If no such account exists, Find returns null and reading ID
            // throws.
            int accountId = Manager.GetAccounts().Find(a => a.UserID == userId).ID;
            // BoardUrl follows the /user/board/ form. The flags true,false are the ones used for a
            // new board; the search test below passes true,true when saving a board read back from
            // the database.
            Manager.SaveBoard(new Pinterest.Board { BoardId = boardId, BoardName = boardId, BoardUrl = "/" + userId + "/" + boardId + "/", AccountID = accountId }, true, false);
            // The board is returned as read back because the schedule calls need its database ID,
            // not the BoardId string.
            return Manager.GetBoards(accountId, true).Find(b => b.BoardId == boardId);
        }

        [Fact]
        public void PassLeavesSchedulesNotDueOrNotAutomatic()
        {
            Pinterest.Board later = SaveAccountBoard("u1", "later");
            Pinterest.Board manual = SaveAccountBoard("u2", "manual");
            // An automatic Pin schedule with a 30 to 60 minute gap, moved an hour ahead so that it
            // is not due at the pass.
            Manager.SaveForAutoPost(later.ID, later.AccountID, 30, 60, true, true, "", "", "", 0, Manager.TaskType.Pin);
            DateTime next = DateTime.Now.AddHours(1);
            Manager.ChangeBoardNextUpdateDate(later.ID, next, Manager.TaskType.Pin);
            // The same gap, but the fifth argument is false, which makes this the not-automatic
            // case. Its next-update time is read before the pass so the test can show the pass
            // left it as it was.
            Manager.SaveForAutoPost(manual.ID, manual.AccountID, 30, 60, false, true, "", "", "", 0, Manager.TaskType.Pin);
            DateTime manualNext = Manager.GetNextUpdateOn(manual.ID).NextUpdateOn;

            new Supervisor().Pass();

            // A stored time is compared with an in-memory DateTime, so one second of tolerance
            // absorbs any loss of sub-second precision in storage. The next check compares two
            // database reads and can be exact.
            Assert.Equal(next, Manager.GetNextUpdateOn(later.ID).NextUpdateOn, TimeSpan.FromSeconds(1));
            Assert.Equal(manualNext, Manager.GetNextUpdateOn(manual.ID).NextUpdateOn);
        }

        [Fact]
        public void DueScheduleMovesIntoItsGapWindow()
        {
            Pinterest.Board board = SaveAccountBoard("u1", "due");
            Manager.SaveForAutoPost(board.ID, board.AccountID, 30, 60, true, true, "", "", "", 0, Manager.TaskType.RePin);
            // This is taken before Pass, so the lower bound cannot lie after the moment the pass
            // used.
            DateTime before = DateTime.Now;

            new Supervisor().Pass();

            DateTime next = Manager.GetNextUpdateOn(board.ID).NextUpdateOn;
            // With a 30 to 60 minute gap and a pass at time T, the new time must fall from T+30
            // minutes to 60 minutes after the pass returns. The upper bound uses the time after
            // the pass so that the pass's own run time fits inside the window.
            Assert.InRange(next, before.AddMinutes(30), DateTime.Now.AddMinutes(60));
        }
    }

    /// <summary>
    /// Passes of the scheduler with queued items and the Pinterest stand-in running: each due
    /// schedule's item goes to its worker, which does it on the stand-in and saves its row.
    /// </summary>
    public class SupervisorJobTests : StandInDatabase
    {
        /// <summary>
        /// Gives the shared board one automatic schedule per given type, each with a 5 to 10 minute
        /// gap. No next-update time is set, so, as the due-schedule test shows for a fresh
        /// schedule, each one is due at the next pass.
        /// </summary>
        private void Schedule(params Manager.TaskType[] types)
        {
            foreach (Manager.TaskType type in types)
                Manager.SaveForAutoPost(BoardId, AccountId, 5, 10, true, false, "", "", "", 0, type);
        }

        /// <summary>
        /// All eight posting schedules due in one pass, with one item each: every item is done on
        /// the stand-in and its row saved by the time Pass returns.
        /// </summary>
        [Fact]
        public void PassCarriesOutTheItemOfEveryDueScheduleBeforeItReturns()
        {
            // Eight schedules on one board, one per task type, all due in the same pass.
            Schedule(Manager.TaskType.Pin, Manager.TaskType.RePin, Manager.TaskType.Like, Manager.TaskType.HardDriveImages,
                Manager.TaskType.BoardFollow, Manager.TaskType.UserFollow, Manager.TaskType.BoardUnFollow, Manager.TaskType.UserUnFollow);
            // A new Pin item that carries its own title, description and image.
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "q1", BoardName = "alice/soups", Title = "Leek soup", Description = "Creamy", ImageUrl = "https://example.com/leek.jpg", IsQueued = true }, true, Manager.TaskType.Pin, true);
            // Re-pin items carry only a PinId. The title asserted below comes from the stub's
            // existing pin with this id.
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "7004", IsQueued = true }, true, Manager.TaskType.RePin, true);
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "7006", IsQueued = true }, true, Manager.TaskType.Like, true);
            // The hard-drive image item's ImageUrl is a local file path inside the per-test
            // AppData folder.
            string file = Path.Combine(AppData, "leek.png");
            File.WriteAllBytes(file, new byte[] { 137, 80, 78, 71 });
            Manager.SaveImages(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, BoardName = "alice/soups", ImageUrl = file, Title = "Leek", IsQueued = true }, true, Manager.TaskType.HardDriveImages, true);
            // A board follow and a user follow are queued, neither posted yet.
            Manager.SaveFollowBoardSetting(new Board { BoardId = "9201", BoardName = "carol/knitting", AccountID = AccountId, TableBoardID = BoardId, IsQueued = true }, false);
            Manager.SaveFollowUserSetting(new UserInfo { UserID = "503", UserName = "carol", AccountID = AccountId, BoardID = BoardId, IsQueued = true }, false);
            // Board 9101 is stored as already followed a day ago and hidden, then listed for
            // unfollowing, so the unfollow job has a follow row to pair with.
            Manager.SaveFollowBoardSetting(new Board { BoardId = "9101", BoardName = "bob/travel", AccountID = AccountId, TableBoardID = BoardId, Posted = true, IsHide = true, PostedOn = DateTime.Now.AddDays(-1) }, false);
            Manager.SaveUnFollowBoards(new Board { BoardId = "9101", AccountID = AccountId, TableBoardID = BoardId }, false);
            // The same object is first saved as a posted, hidden follow row.
            UserInfo bob = new UserInfo { UserID = "502", UserName = "bob", AccountID = AccountId, BoardID = BoardId, Posted = true, IsHide = true, PostedOn = DateTime.Now.AddDays(-1) };
            Manager.SaveFollowUserSetting(bob, false);
            // Posted and IsHide are then cleared, so the unfollow row starts unposted.
            bob.Posted = bob.IsHide = false;
            Manager.SaveUnFollowUsers(bob, false);

            new Supervisor().Pass();

            // The stub starts with six pins, so Skip(6) leaves the ones added in this pass: the
            // new pin, the uploaded image and the re-pin. Sorting the titles keeps the check
            // independent of the order in which the workers finish.
            Assert.Equal(new[] { "Leek", "Leek soup", "Lisbon in three days" }, Stub.Pins.Skip(6).Select(p => p.Title).OrderBy(t => t));
            Assert.Contains(("501", "7006"), Stub.Likes);
            // Row joins its columns with "|". The 3 posted pins rows are the Pin, RePin and Like
            // items, and the 1 is the image row.
            Assert.Equal("3|1", Row("COUNT(*), (SELECT COUNT(*) FROM harddriveImage WHERE posted=1 AND IsError=0) FROM pins WHERE posted=1 AND IsError=0"));
            // Only the Pin and RePin rows get a pin address; the Like row gets none, which gives
            // 2.
            Assert.Equal("2", Row("COUNT(*) FROM pins WHERE redirectlink LIKE 'https://www.pinterest.com/pin/%'"));
            Assert.Contains(("501", "9201"), Stub.BoardFollows);
            Assert.Contains(("501", "503"), Stub.UserFollows);
            Assert.Equal("1|0|1|0", Row("f.Posted, f.isError, u.Posted, u.isError FROM followboards f, followusers u WHERE f.boardid='9201' AND u.userid='503'"));
            // Board 9101 and user 502 are absent from the stub's follow lists after the pass, and
            // both unfollow rows end posted and hidden.
            Assert.DoesNotContain(("501", "9101"), Stub.BoardFollows);
            Assert.DoesNotContain(("501", "502"), Stub.UserFollows);
            Assert.Equal("1|1|1|1", Row("b.Posted, b.IsHide, u.Posted, u.IsHide FROM unfollowboards b, unfollowusers u WHERE b.boardid='9101' AND u.userid='502'"));
        }

        [Fact]
        public void SecondPinOfTheDayStaysQueuedUnderTheFreeUseLimit()
        {
            Schedule(Manager.TaskType.Pin);
            foreach (string id in new[] { "a", "b" })
                Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = id, BoardName = "alice/soups", Title = id, Description = "", ImageUrl = "https://example.com/" + id + ".jpg", IsQueued = true }, true, Manager.TaskType.Pin, true);

            // The first pass posts one pin. The schedule is then set a minute into the past, so
            // the second pass runs the Pin schedule again.
            new Supervisor().Pass();
            Manager.ChangeBoardNextUpdateDate(BoardId, DateTime.Now.AddMinutes(-1), Manager.TaskType.Pin);
            new Supervisor().Pass();

            // Only "a" is posted and "b" is not. The stub's 7 pins are the six it starts with plus
            // one, so the second pass posted nothing.
            Assert.Equal("a|0", Row("group_concat(pinid) FROM pins WHERE posted=1") + "|" + Row("COUNT(*) FROM pins WHERE posted=1 AND pinid='b'"));
            Assert.Equal(7, Stub.Pins.Count);
        }

        [Fact]
        public void PassPostsAScheduledPinOnlyOnceItsTimeHasCome()
        {
            Schedule(Manager.TaskType.Pin);
            // Each item has its own Schedule time, one a second ago and one 30 minutes ahead. Only
            // the past one may go out in this pass.
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "now", BoardName = "alice/soups", Title = "Due", Description = "", ImageUrl = "https://example.com/a.jpg", Schedule = DateTime.Now.AddSeconds(-1) }, true, Manager.TaskType.Pin, true);
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "later", BoardName = "alice/soups", Title = "Later", Description = "", ImageUrl = "https://example.com/b.jpg", Schedule = DateTime.Now.AddMinutes(30) }, true, Manager.TaskType.Pin, true);

            new Supervisor().Pass();

            Assert.Equal("now", Row("pinid FROM pins WHERE posted=1"));
            Assert.Equal("Due", Stub.Pins.Last().Title);
        }

        /// <summary>
        /// Two selected boards due for search get only the pins of their own keywords, and their
        /// next search moves on.
        /// </summary>
        [Fact]
        public void PassSearchesEachDueBoardForItsOwnKeywords()
        {
            // A second selected, auto-queued board on the same account. It is read back to get its
            // database ID.
            Manager.SaveBoard(new Board { BoardId = "9002", BoardName = "Garden", BoardUrl = "/alice/garden/", AccountID = AccountId, SelectedBoard = true, AutoQueue = true }, true, false);
            Board garden = Manager.GetBoardofAccount(AccountId).Find(b => b.BoardId == "9002");
            Board soups = Manager.GetBoard(BoardId);
            soups.SelectedBoard = soups.AutoQueue = true;
            // A minute in the past, so the existing board is due for search.
            soups.NextSearchOn = DateTime.Now.AddMinutes(-1);
            Manager.SaveBoard(soups, true, true);
            Schedule(Manager.TaskType.Pin);
            Manager.SaveKeywords(new System.Collections.Generic.List<string> { "soup" }, BoardId, AccountId, Manager.TaskType.Pin);
            Manager.SaveKeywords(new System.Collections.Generic.List<string> { "garden" }, garden.ID, AccountId, Manager.TaskType.Pin);
            Thread.Sleep(1000);

            new Supervisor().Pass();

            // The soups board gets 7001 and 7002, and MIN(autoqueue) of 1 means both are marked
            // auto-queued. The garden board gets only 7003, so one board's keywords did not reach
            // the other.
            Assert.Equal("7001,7002|1", Row("group_concat(pinid), MIN(autoqueue) FROM pins WHERE boardid=" + BoardId));
            Assert.Equal("7003", Row("group_concat(pinid) FROM pins WHERE boardid=" + garden.ID));
            // The search moves the board's next search 4 to 10 minutes past the time of this
            // check.
            Assert.InRange(Manager.GetBoard(BoardId).NextSearchOn, DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(10));

            // One board's time is pushed into next year and the other's back into last year. Only
            // 9002 is then listed, so GetBoardsToSearchPinterest selects boards by this time.
            Manager.ChangeBoardNextUpdateTime(BoardId, new DateTime(DateTime.Now.Year + 1, 1, 1));
            Manager.ChangeBoardNextUpdateTime(garden.ID, new DateTime(DateTime.Now.Year - 1, 12, 31));
            Assert.Equal(new[] { "9002" }, Manager.GetBoardsToSearchPinterest().Select(b => b.BoardId));
        }
    }
}
