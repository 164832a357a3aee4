/*
 * Drives the leaderboard facade against the test Server with the blocking Sdk helpers, so each
 * callback call reads as a plain statement. Each test seeds leaderboard, event and eventboard
 * records on the server, signs in one or more devices, and then asserts on the returned models,
 * their error codes and the server's request log. The facade always acts as the device that signed
 * in last, so switching users means signing another state folder in. The totalization clock
 * settings are static and are reset in Start before every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppSteroidServer;
using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Models;
using Xunit;

namespace Cyvanix.Tests
{
    // The calls of issues 11-13 made through the facades, with the SDK started as the Player starts it.
    internal static class Sdk
    {
        /// <summary>
        /// Keeps each device's user id from a sign-in that set FAS.CurrentUser, so a later sign-in
        /// on the same device can return it even when CurrentUser is null. A device with no entry
        /// and no current user makes the indexer throw KeyNotFoundException. The map is static and
        /// is shared by all tests.
        /// </summary>
        static readonly Dictionary<string, string> users = new Dictionary<string, string>();

        // Starts the SDK on a device (its state folder; a new folder is a new device and so a new user) against
        // server and waits until it has signed in; returns the user's id (a device back with a valid session
        // token doesn't log in again, so its user is the one it signed up).
        internal static string SignIn(Server server, string device)
        {
            AppSteroidTests.StartSdk(device, server);
            // Blocks until FASUser.IsLoggedIn reports true, so every call after SignIn runs as
            // this device's user.
            Play.Until(FASUser.IsLoggedIn);
            if (FAS.CurrentUser != null)
            {
                users[device] = FAS.CurrentUser.Id;
            }
            return users[device];
        }

        /// <summary>
        /// Turns a callback call into a return value: the callback packs the item and the error
        /// into one tuple and passes it to Play.Await's completion. A success comes back as (item,
        /// null) and a failure as, for example, (null, a 404 error).
        /// </summary>
        internal static (T, Error) Call<T>(Action<Action<T, Error>> call)
        {
            return Play.Await<(T, Error)>(done => call((item, error) => done((item, error))));
        }

        internal static (IList<T>, ListMeta, Error) List<T>(Action<Action<IList<T>, ListMeta, Error>> call)
        {
            // The list variant also carries ListMeta, which is null when the call fails before
            // sign-in.
            return Play.Await<(IList<T>, ListMeta, Error)>(done => call((items, meta, error) => done((items, meta, error))));
        }

        internal static Error Done(Action<Action<Error>> call)
        {
            // For calls whose callback carries only an Error; the tests read null as success.
            return Play.Await(call);
        }
    }

    // Issue 11: leaderboards, scores, rankings, events and eventboards through FASLeaderboard.
    [Collection("Unity")]
    public class LeaderboardTests
    {
        static Server Start(out string device, out string userId)
        {
            // Totalization settings are static on FASLeaderboard, and the period test changes the
            // weekly start, so every test begins from offset 0, midnight and Sunday.
            FASLeaderboard.SetTotalizationClockUtcOffset(0);
            FASLeaderboard.SetDailyTotalizationStartTime(0, 0);
            FASLeaderboard.SetWeeklyTotalizationStartTime(DayOfWeek.Sunday, 0, 0);
            Server server = AppSteroidTests.StartSdk();
            server.Leaderboards.Add(new LeaderboardRecord { Id = "high", AppId = Player.AppSteroidScene.AppId, Name = "High score" });
            server.Leaderboards.Add(new LeaderboardRecord { Id = "last", AppId = Player.AppSteroidScene.AppId, Name = "Last dance", ScoreType = "latest_score" });
            // This board belongs to another AppId, so the list must leave it out and reading it
            // must fail with 404.
            server.Leaderboards.Add(new LeaderboardRecord { Id = "foreign", AppId = "other-app", Name = "Other app's" });
            device = Play.NewState();
            userId = Sdk.SignIn(server, device);
            return server;
        }

        static Score Report(string leaderboardId, int value, DateTime? createdAt = null)
        {
            (Score score, Error error) = createdAt.HasValue
                ? Sdk.Call<Score>(cb => FASLeaderboard.ReportScore(leaderboardId, value, createdAt.Value, cb))
                : Sdk.Call<Score>(cb => FASLeaderboard.ReportScore(leaderboardId, value, cb));
            Assert.Null(error);
            return score;
        }

        [Fact]
        public void LeaderboardsAreListedAndOneIsRead()
        {
            Start(out _, out _);

            (IList<Leaderboard> leaderboards, ListMeta meta, Error error) = Sdk.List<Leaderboard>(FASLeaderboard.GetLeaderboardList);
            Assert.Null(error);
            // Only this app's two boards come back, in the order they were added, and TotalCount
            // agrees.
            Assert.Equal(new[] { "High score", "Last dance" }, leaderboards.Select(l => l.Name));
            Assert.Equal(2u, meta.TotalCount);

            Report("last", 10);
            (Leaderboard last, Error readError) = Sdk.Call<Leaderboard>(cb => FASLeaderboard.GetLeaderboard("last", cb));
            Assert.Null(readError);
            // The record's "latest_score" string becomes the LatestScore enum value, and the read
            // board carries the score just reported.
            Assert.Equal(Leaderboard.UsedScoreTypes.LatestScore, last.ScoreType);
            Assert.Equal(10, Assert.Single(last.Scores).Value);

            (Leaderboard foreign, Error foreignError) = Sdk.Call<Leaderboard>(cb => FASLeaderboard.GetLeaderboard("foreign", cb));
            Assert.Null(foreign);
            Assert.Equal(404, foreignError.StatusCode);
        }

        [Fact]
        public void ScoresOfTwoUsersAreRankedAndAUserRankIsRead()
        {
            Server server = Start(out string deviceA, out string userA);
            // A reports 50 and then 90, and B reports 70. Under the default score type A's best,
            // 90, ranks first and B's 70 second. B's rank is therefore position 2 out of 2 users.
            Report("high", 50);
            Report("high", 90);
            string userB = Sdk.SignIn(server, Play.NewState());
            Report("high", 70);

            (IList<Score> ranking, _, Error error) = Sdk.List<Score>(cb => FASLeaderboard.GetRanking("high", 1u, cb));
            Assert.Null(error);
            Assert.Equal(new[] { (userA, 90, 1u), (userB, 70, 2u) }, ranking.Select(s => (s.UserId, s.Value, s.Rank)));

            (Rank rank, Error rankError) = Sdk.Call<Rank>(cb => FASLeaderboard.GetUserRank("high", userB, cb));
            Assert.Null(rankError);
            Assert.Equal((2u, 2u, 70), (rank.Position, rank.TotalCount, rank.Score.Value));
        }

        [Fact]
        public void RankingsAreCutByPeriodAndFriends()
        {
            Server server = Start(out string deviceA, out string userA);
            // Trace: B has 60 now, and A has 80 from eight days ago, 70 from 25 hours ago and 40
            // now. Whole keeps A's best, 80. Weekly, starting two days ago at midnight, drops the
            // 80, so A has 70. Daily starts at today's midnight UTC and drops the 25-hour-old 70,
            // so only A's 40 remains. That puts A behind B's 60, at position 2.
            string userB = Sdk.SignIn(server, Play.NewState());
            Report("high", 60);
            // Signing deviceA back in returns the cached id, and later reports count for A.
            Sdk.SignIn(server, deviceA);
            Report("high", 80, DateTime.UtcNow.AddDays(-8));
            Report("high", 70, DateTime.UtcNow.AddHours(-25));
            Report("high", 40);
            // The week began two days ago: yesterday's score counts for the week, not for the day.
            FASLeaderboard.SetWeeklyTotalizationStartTime(DateTime.UtcNow.AddDays(-2).DayOfWeek, 0, 0);

            Func<FASLeaderboard.Period, bool, IEnumerable<(string, int)>> ranking = (period, onlyFriends) =>
                Sdk.List<Score>(cb => FASLeaderboard.GetRanking("high", period, onlyFriends, cb)).Item1.Select(s => (s.UserId, s.Value));
            Assert.Equal(new[] { (userA, 80), (userB, 60) }, ranking(FASLeaderboard.Period.Whole, false));
            Assert.Equal(new[] { (userA, 70), (userB, 60) }, ranking(FASLeaderboard.Period.Weekly, false));
            Assert.Equal(new[] { (userB, 60), (userA, 40) }, ranking(FASLeaderboard.Period.Daily, false));
            Assert.Equal(2u, Sdk.Call<Rank>(cb => FASLeaderboard.GetUserRank("high", userA, FASLeaderboard.Period.Daily, cb)).Item1.Position);

            // Friends only is the server's to apply: the SDK asks for it.
            ranking(FASLeaderboard.Period.Whole, true);
            // The ampersands on both sides require only_friends=true to sit among the other query
            // parameters, not merely somewhere in the line.
            Assert.Contains(server.Log, l => l.StartsWith("GET /leaderboards/high/ranking?") && l.Contains("&only_friends=true&"));
        }

        [Fact]
        public void AScoreIsReadAndDeleted()
        {
            Start(out _, out _);
            Score reported = Report("high", 42);

            (Score read, Error error) = Sdk.Call<Score>(cb => FASLeaderboard.GetScore("high", reported.Id, cb));
            Assert.Null(error);
            Assert.Equal((reported.Id, 42, FAS.CurrentUser.Id), (read.Id, read.Value, read.UserId));

            Assert.Null(Sdk.Done(cb => FASLeaderboard.DeleteScore("high", reported.Id, cb)));
            (Score gone, Error goneError) = Sdk.Call<Score>(cb => FASLeaderboard.GetScore("high", reported.Id, cb));
            Assert.Null(gone);
            Assert.Equal(404, goneError.StatusCode);
        }

        [Fact]
        public void AUserScoreListIsSortedByBestOrLatest()
        {
            Start(out _, out string userId);
            DateTime now = DateTime.UtcNow;
            // The three scores are one minute apart, oldest to newest: 30, 80, 50. The default
            // order is best first (80, 50, 30), and LatestScore is newest first (50, 80, 30).
            Report("high", 30, now.AddMinutes(-3));
            Report("high", 80, now.AddMinutes(-2));
            Report("high", 50, now.AddMinutes(-1));

            Assert.Equal(new[] { 80, 50, 30 }, Sdk.List<Score>(cb => FASLeaderboard.GetUserScores("high", userId, cb)).Item1.Select(s => s.Value));
            Assert.Equal(new[] { 50, 80, 30 }, Sdk.List<Score>(cb => FASLeaderboard.GetUserScores("high", userId, Leaderboard.UsedScoreTypes.LatestScore, cb)).Item1.Select(s => s.Value));
        }

        [Fact]
        public void EventsTheirEventboardsAndRankingsAreRead()
        {
            Server server = Start(out _, out string userId);
            // Spring is open and winter closed, so the Open filter returns spring alone, while
            // reading winter by id still works.
            server.Events.Add(new ContentRecord { Id = "spring", AppId = Player.AppSteroidScene.AppId, Title = "Spring dance", Status = "open" });
            server.Events.Add(new ContentRecord { Id = "winter", AppId = Player.AppSteroidScene.AppId, Title = "Winter dance", Status = "closed" });
            server.Eventboards.Add(new EventboardRecord { Id = "spring-high", EventId = "spring", LeaderboardId = "high" });
            Report("high", 77);

            (IList<GameEvent> events, _, Error error) = Sdk.List<GameEvent>(cb => FASLeaderboard.GetEventList(GameEvent.Status.Open, cb));
            Assert.Null(error);
            Assert.Equal("spring", Assert.Single(events).Id);
            Assert.Equal("Winter dance", Sdk.Call<GameEvent>(cb => FASLeaderboard.GetEvent("winter", cb)).Item1.Title);

            Eventboard eventboard = Assert.Single(Sdk.List<Eventboard>(cb => FASLeaderboard.GetEventboardList("spring", cb)).Item1);
            // The eventboard is returned with its leaderboard and event filled in, not only their
            // ids.
            Assert.Equal(("spring-high", "High score", "spring"), (eventboard.Id, eventboard.Leaderboard.Name, eventboard.Event.Id));
            Assert.Empty(Sdk.List<Eventboard>(cb => FASLeaderboard.GetEventboardList("winter", cb)).Item1);
            // At this point spring-high is the only eventboard, so listing all of them yields just
            // it.
            Assert.Equal("spring-high", Assert.Single(Sdk.List<Eventboard>(FASLeaderboard.GetAllEventboardList).Item1).Id);
            Assert.Equal("High score", Sdk.Call<Eventboard>(cb => FASLeaderboard.GetEventboard("spring-high", cb)).Item1.Leaderboard.Name);
            // A leaderboard the SDK can't read fails its eventboard, not only the leaderboard.
            server.Leaderboards.Add(new LeaderboardRecord { Id = "monthly", AppId = Player.AppSteroidScene.AppId, Name = "Monthly", ScoreType = "monthly_score" });
            server.Eventboards.Add(new EventboardRecord { Id = "spring-monthly", EventId = "spring", LeaderboardId = "monthly" });
            Assert.Equal(Error.ErrorCode.InvalidJson, Sdk.Call<Eventboard>(cb => FASLeaderboard.GetEventboard("spring-monthly", cb)).Item2.Code);

            // The eventboard's ranking and rank come from the score reported on "high", so 77
            // ranks first.
            Assert.Equal(77, Assert.Single(Sdk.List<Score>(cb => FASLeaderboard.GetEventboardRanking("spring-high", cb)).Item1).Value);
            Assert.Equal(1u, Sdk.Call<Rank>(cb => FASLeaderboard.GetEventboardUserRank("spring-high", userId, cb)).Item1.Position);
        }

        [Fact]
        public void ACallBeforeSignInReportsNotLogIn()
        {
            // The SDK starts but no device signs in. The list call then reports NotLogIn with an
            // empty list, not null, and a null meta.
            AppSteroidTests.StartSdk();

            (IList<Leaderboard> leaderboards, ListMeta meta, Error error) = Sdk.List<Leaderboard>(FASLeaderboard.GetLeaderboardList);
            Assert.Equal(Error.ErrorCode.NotLogIn, error.Code);
            Assert.Empty(leaderboards);
            Assert.Null(meta);
        }
    }
}
