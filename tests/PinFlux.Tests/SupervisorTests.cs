using System;
using PinFlux;
using Xunit;

namespace PinFlux.Tests
{
    public class SupervisorTests : FreshDatabase
    {
        /// <summary>
        /// Saves an account and a board of it, and returns the board as the database holds it.
        /// </summary>
        private static Pinterest.Board SaveAccountBoard(string userId, string boardId)
        {
            Manager.SaveUser(new Pinterest.UserInfo { UserID = userId, UserName = userId, SessionId = "s-" + userId, CsrfToken = "c-" + userId, _Bparam = "", IsAutoPost = true });
            int accountId = Manager.GetAccounts().Find(a => a.UserID == userId).ID;
            Manager.SaveBoard(new Pinterest.Board { BoardId = boardId, BoardName = boardId, BoardUrl = "/" + userId + "/" + boardId + "/", AccountID = accountId }, true, false);
            return Manager.GetBoards(accountId, true).Find(b => b.BoardId == boardId);
        }

        [Fact]
        public void PassLeavesSchedulesNotDueOrNotAutomatic()
        {
            Pinterest.Board later = SaveAccountBoard("u1", "later");
            Pinterest.Board manual = SaveAccountBoard("u2", "manual");
            Manager.SaveForAutoPost(later.ID, later.AccountID, 30, 60, true, true, "", "", "", 0, Manager.TaskType.Pin);
            DateTime next = DateTime.Now.AddHours(1);
            Manager.ChangeBoardNextUpdateDate(later.ID, next, Manager.TaskType.Pin);
            Manager.SaveForAutoPost(manual.ID, manual.AccountID, 30, 60, false, true, "", "", "", 0, Manager.TaskType.Pin);
            DateTime manualNext = Manager.UpdateDateNextUpdateOn(manual.ID).NextUpdateOn;

            new Supervisor().Pass();

            Assert.Equal(next, Manager.UpdateDateNextUpdateOn(later.ID).NextUpdateOn, TimeSpan.FromSeconds(1));
            Assert.Equal(manualNext, Manager.UpdateDateNextUpdateOn(manual.ID).NextUpdateOn);
        }

        [Fact]
        public void DueScheduleMovesIntoItsGapWindow()
        {
            Pinterest.Board board = SaveAccountBoard("u1", "due");
            Manager.SaveForAutoPost(board.ID, board.AccountID, 30, 60, true, true, "", "", "", 0, Manager.TaskType.RePin);
            DateTime before = DateTime.Now;

            new Supervisor().Pass();

            DateTime next = Manager.UpdateDateNextUpdateOn(board.ID).NextUpdateOn;
            Assert.InRange(next, before.AddMinutes(30), DateTime.Now.AddMinutes(60));
        }
    }
}
