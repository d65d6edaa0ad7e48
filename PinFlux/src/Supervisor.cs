/*
 * Runs the automatic tasks. Start sets a background timer going that makes one pass at once and
 * then one a minute for as long as the program runs. A pass hands the next queued item of each
 * due posting schedule to its WorkerPoster entry point and moves the schedule on, posts the pins
 * whose scheduled time has come, and searches the keywords of each selected board that is due for
 * a search. Every worker call runs on the timer's thread, one after another, so no two of them
 * hold the database at once; WorkerSearcher also reads the keywords and the search flag from the
 * static members, so boards are searched one at a time too.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PinFlux.Classes;

namespace PinFlux
{
    public class Supervisor
    {
        /// <summary>
        /// Set before each search; WorkerSearcher clears it when the search is done.
        /// </summary>
        public static bool _disableAddSearchedPin = false;
        /// <summary>
        /// The keywords of the board being searched; WorkerSearcher clears them when done.
        /// </summary>
        public static List<string> boardkeywords = new List<string>();

        private Timer timer;
        private readonly object passLock = new object();

        public void Start()
        {
            timer = new Timer(state => Pass(), null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// One pass at a time; a pass that throws is written off and the next one runs.
        /// </summary>
        internal void Pass()
        {
            lock (passLock)
            {
                try
                {
                    PostDueSchedules();
                    PostScheduledPins();
                    SearchDueBoards();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Supervisor pass failed: " + ex.Message);
                }
            }
        }

        private static void PostDueSchedules()
        {
            foreach (Pinterest.Board schedule in Manager.GetPinsToPostOn())
            {
                object item = null;
                WaitCallback worker = null;
                switch (schedule.Type)
                {
                    case Manager.TaskType.Pin:
                    case Manager.TaskType.RePin:
                    case Manager.TaskType.Like:
                        item = Manager.GetUnpostedPin(schedule.ID, true, schedule.Type);
                        worker = WorkerPoster.PostPin;
                        break;
                    case Manager.TaskType.HardDriveImages:
                        item = Manager.GetPostImage(schedule.ID, true, schedule.Type);
                        worker = WorkerPoster.PostImage;
                        break;
                    case Manager.TaskType.BoardFollow:
                        item = Manager.GetFollowBoard(schedule.ID, true, schedule.Type);
                        worker = WorkerPoster.FollowBoard;
                        break;
                    case Manager.TaskType.UserFollow:
                        item = Manager.GetFollowUser(schedule.ID, true, schedule.Type);
                        worker = WorkerPoster.FollowUser;
                        break;
                    case Manager.TaskType.BoardUnFollow:
                        item = Manager.GetUnFollowBoard(schedule.ID, schedule.Type, schedule.AccountID, schedule.CertainTime);
                        worker = WorkerPoster.UnfollowBoard;
                        break;
                    case Manager.TaskType.UserUnFollow:
                        item = Manager.GetUnFollowUser(schedule.ID, schedule.Type, schedule.AccountID, schedule.CertainTime);
                        worker = WorkerPoster.UnfollowUser;
                        break;
                }
                if (item != null && worker != null)
                {
                    worker(item);
                }
                DateTime now = DateTime.Now;
                Manager.ChangeBoardLastUpdateDate(schedule.ID, now, schedule.Type);
                Manager.ChangeBoardNextUpdateDate(schedule.ID, now.AddMinutes(schedule.MinimumGap.RandomTime(schedule.MaximumGap)), schedule.Type);
            }
        }

        private static void PostScheduledPins()
        {
            foreach (Pinterest.SearchPinsInfo pin in Manager.GetScheduledPinForPost())
            {
                if (pin.Schedule <= DateTime.Now)
                {
                    WorkerPoster.PostPin(pin);
                }
            }
        }

        private static void SearchDueBoards()
        {
            foreach (Pinterest.Board board in Manager.GetBoardsToSearchPinterest())
            {
                boardkeywords.Clear();
                boardkeywords.AddRange(Manager.GetBoardKeywords(board.ID, Manager.TaskType.Pin));
                _disableAddSearchedPin = true;
                WorkerSearcher.SearchPinterest(new object[] { board });
                int gap = Manager.GetMinimumGap(board.ID, board.AccountID, Manager.TaskType.Pin).RandomTime(Manager.GetMaximumGap(board.ID, board.AccountID, Manager.TaskType.Pin));
                Manager.ChangeBoardNextUpdateTime(board.ID, DateTime.Now.AddMinutes(gap));
            }
        }
    }
}
