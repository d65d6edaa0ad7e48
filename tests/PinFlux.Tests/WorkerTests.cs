/*
 * Tests of the jobs that WorkerPoster and WorkerSearcher carry out, each run through its entry
 * point against the Pinterest stand-in (stubs/PinterestStub, loaded with its seed.json) on
 * 127.0.0.1: a job must change both the stand-in's state and the database row.
 */
using System;
using System.IO;
using System.Linq;
using PinFlux;
using PinterestStub;
using Xunit;
using static PinFlux.Pinterest;

namespace PinFlux.Tests
{
    public class WorkerTests : StandInDatabase
    {
        /// <summary>
        /// Stores a four-byte PNG file as a hard-drive image of the board and posts it.
        /// </summary>
        private void PostImage()
        {
            // The file's four bytes are enough for the upload, which sends the file's content.
            string file = Path.Combine(AppData, "leek.png");
            File.WriteAllBytes(file, new byte[] { 137, 80, 78, 71 });
            Manager.SaveImages(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, BoardName = "alice/soups", ImageUrl = file, Title = "Leek" }, true, Manager.TaskType.HardDriveImages, true);
            // The job names only the row's ID, account and board, and the worker finds the file
            // and title through that ID.
            WorkerPoster.PostImage(new UserInfo { ID = Id("harddriveImage"), AccountID = AccountId, BoardID = BoardId });
        }

        [Fact]
        public void PostPinPostsQueuedPinWithBoardTemplate()
        {
            // Title and description suffix options with a link. The test expects the first option
            // of each: "Hot soup", and the pin's own description followed by a space and "Made at
            // home".
            Manager.SaveForAutoPost(BoardId, AccountId, 5, 10, true, false, "{Hot soup|Warm soup}", "Made at home|Cooked today", "https://shop.example/soup", 0, Manager.TaskType.Pin);
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "q1", BoardName = "alice/soups", Description = "Creamy leek", ImageUrl = "https://example.com/leek.jpg" }, true, Manager.TaskType.Pin, true);

            // Image and description come from the saved row; the job carries only its ID, account,
            // board and type.
            WorkerPoster.PostPin(new SearchPinsInfo { ID = Id("pins"), AccountID = AccountId, BoardID = BoardId, Type = Manager.TaskType.Pin });

            Server.Pin pin = Stub.Pins.Last();
            Assert.Equal(new[] { "9001", "Hot soup", "Creamy leek Made at home", "https://shop.example/soup", "https://example.com/leek.jpg" },
                new[] { pin.Board, pin.Title, pin.Description, pin.Link, pin.ImageUrl });
            // The row gets an address built from the id the stub assigned, and the templated title
            // is written back to it.
            Assert.Equal("https://www.pinterest.com/pin/" + pin.Id + "/|Hot soup|1|0", Row("redirectlink, title, posted, IsError FROM pins"));
        }

        [Fact]
        public void PostImageUploadsFileAndStoresPinAddress()
        {
            PostImage();

            Server.Pin pin = Stub.Pins.Last();
            // The stub receives the file as a base64 data URL of its bytes, not as a path.
            Assert.Equal(new[] { "9001", "Leek", "data:image/png;base64,iVBORw==" }, new[] { pin.Board, pin.Title, pin.ImageUrl });
            Assert.Equal("https://www.pinterest.com/pin/" + pin.Id + "/|1|0", Row("redirectlink, Posted, IsError FROM harddriveImage"));
        }

        [Fact]
        public void RePinSavesPinOntoBoardWithItsDescriptionAsNote()
        {
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "7004", Description = "Soup stops in Lisbon" }, true, Manager.TaskType.RePin, true);

            WorkerPoster.PostPin(new SearchPinsInfo { ID = Id("pins"), BoardID = BoardId, Type = Manager.TaskType.RePin });

            Server.Pin pin = Stub.Pins.Last();
            // The new pin keeps the stub pin's own title, while the row's description becomes its
            // note.
            Assert.Equal(new[] { "9001", "Lisbon in three days", "Soup stops in Lisbon" }, new[] { pin.Board, pin.Title, pin.Description });
            Assert.Equal("https://www.pinterest.com/pin/" + pin.Id + "/|1|0", Row("redirectlink, posted, IsError FROM pins"));
        }

        [Fact]
        public void LikeLikesPinAndMarksRowPosted()
        {
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "7006" }, true, Manager.TaskType.Like, true);

            // Like is given the PinId directly rather than a row ID, and the row ends posted and
            // hidden.
            WorkerPoster.PostPin(new SearchPinsInfo { AccountID = AccountId, BoardID = BoardId, PinId = "7006", Type = Manager.TaskType.Like });

            Assert.Contains(("501", "7006"), Stub.Likes);
            Assert.Equal("1|1|0", Row("posted, IsHide, IsError FROM pins"));
        }

        [Fact]
        public void FollowBoardFollowsAndMarksRowPosted()
        {
            Manager.SaveFollowBoardSetting(new Board { BoardId = "9201", BoardName = "carol/knitting", AccountID = AccountId }, false);

            WorkerPoster.FollowBoard(new Board { AccountID = AccountId, ID = Id("followboards"), BoardId = "9201" });

            Assert.Contains(("501", "9201"), Stub.BoardFollows);
            Assert.Equal("1|0", Row("Posted, isError FROM followboards"));
        }

        /// <summary>
        /// A pin limit the stored board is under takes the follower-check path, which reopens the
        /// follow row; no limit takes the stored unfollow record, which marks the follow row
        /// auto-posted.
        /// </summary>
        [Theory]
        [InlineData(100, "0|0")]
        [InlineData(0, "1|1")]
        public void UnfollowBoardUnfollowsAlongBothPaths(int pinLimit, string followRow)
        {
            Manager.SaveFollowBoardSetting(new Board { BoardId = "9101", BoardName = "bob/travel", AccountID = AccountId, Posted = true, IsHide = true }, false);
            // The unfollow record stores PinsCount 2. A pinLimit of 100 is above it; 0 gives no
            // limit.
            Manager.SaveUnFollowBoards(new Board { BoardId = "9101", AccountID = AccountId, PinsCount = 2 }, false);

            WorkerPoster.UnfollowBoard(new Board { AccountID = AccountId, TableBoardID = BoardId, BoardId = "9101", PinsCount = pinLimit });

            Assert.DoesNotContain(("501", "9101"), Stub.BoardFollows);
            Assert.Equal("1|1", Row("Posted, IsHide FROM unfollowboards"));
            // 100 leaves the follow row at Posted 0, isAutoPosted 0, and 0 leaves it at 1, 1. In
            // both cases the unfollow row ends posted and hidden.
            Assert.Equal(followRow, Row("Posted, isAutoPosted FROM followboards"));
        }

        [Fact]
        public void FollowUserFollowsAndListsUserForUnfollow()
        {
            Manager.SaveFollowUserSetting(new UserInfo { UserID = "503", UserName = "carol", AccountID = AccountId, BoardID = BoardId }, false);

            WorkerPoster.FollowUser(new UserInfo { AccountID = AccountId, ID = Id("followusers"), UserID = "503" });

            Assert.Contains(("501", "503"), Stub.UserFollows);
            Assert.Equal("1|0", Row("Posted, isError FROM followusers"));
            // Following also adds an unposted unfollow row for user 503.
            Assert.Equal("503|0", Row("userid, Posted FROM unfollowusers"));
        }

        [Fact]
        public void UnfollowUserUnfollowsAndMarksBothRows()
        {
            UserInfo bob = new UserInfo { UserID = "502", UserName = "bob", AccountID = AccountId, BoardID = BoardId };
            Manager.SaveFollowUserSetting(bob, false);
            // Both a follow row and an unfollow row exist for user 502 before the job runs.
            Manager.SaveUnFollowUsers(bob, false);

            WorkerPoster.UnfollowUser(new UserInfo { AccountID = AccountId, BoardID = BoardId, UserID = "502" });

            Assert.DoesNotContain(("501", "502"), Stub.UserFollows);
            Assert.Equal("1", Row("isUnfollowed FROM followusers"));
            Assert.Equal("1|1|0", Row("Posted, IsHide, isError FROM unfollowusers"));
        }

        [Fact]
        public void SearchQueuesFirstPageOfFoundPinsOnce()
        {
            // Searches twice with the same keyword, setting Supervisor's static keyword list and
            // flag again before each run. The two rows left afterwards show the second search
            // added no duplicates and that only the first page was queued.
            for (int run = 0; run < 2; run++)
            {
                Supervisor.boardkeywords.Add("soup");
                Supervisor._disableAddSearchedPin = true;
                WorkerSearcher.SearchPinterest(new object[] { Manager.GetBoard(BoardId) });
            }

            Assert.Equal("2|7001,7002|alice/soups", Row("COUNT(*), group_concat(pinid), MAX(boardname) FROM pins"));
        }

        /// <summary>
        /// A bearer token the server refuses, and the stored session when no token is known.
        /// </summary>
        [Theory]
        [InlineData("pina_revoked_token", "alice-session", "Authentication failed: invalid access token")]
        [InlineData(null, "expired-session", "Session expired or invalid")]
        public void RefusedAccountLeavesServerMessageOnRow(string token, string session, string message)
        {
            // AccessToken is static on Pinterest. The first case sets a token the stub refuses;
            // the second clears it, so the saved session is used.
            Pinterest.AccessToken = token;
            SaveAccount(session);

            PostImage();

            // Six is the stub's starting pin count, so nothing was posted, and the stub's message
            // is stored as ErrorName with IsError set.
            Assert.Equal(6, Stub.Pins.Count);
            Assert.Equal("1|" + message, Row("IsError, ErrorName FROM harddriveImage"));
        }

        [Fact]
        public void RePinOfPinUnknownToServerEndsAsNotFound()
        {
            // The stub has no pin with this id.
            Manager.SavePins(new SearchPinsInfo { BoardID = BoardId, AccountID = AccountId, PinId = "404" }, true, Manager.TaskType.RePin, true);

            WorkerPoster.PostPin(new SearchPinsInfo { ID = Id("pins"), BoardID = BoardId, Type = Manager.TaskType.RePin });

            Assert.Equal(6, Stub.Pins.Count);
            Assert.Equal("1|NotFound", Row("IsError, ErrorName FROM pins"));
        }
    }
}
