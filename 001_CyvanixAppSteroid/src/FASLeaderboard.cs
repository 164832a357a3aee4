using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// Provides methods of leaderboard related functions.
    /// </summary>
    public class FASLeaderboard
    {
        #region Nested Types

        /// <summary>
        /// Span types for totalasition.
        /// </summary>
        public enum Period
        {
            /// <summary>
            /// Daily span.
            /// </summary>
            Daily,

            /// <summary>
            /// Weekly span.
            /// </summary>
            Weekly,

            /// <summary>
            /// Whole span.
            /// </summary>
            Whole,
        }
        #endregion Nested Types

        #region Public Static Fields

        /// <summary>
        /// Offset param from UTC (hour).
        /// </summary>
        public static int utcOffset = 0;

        /// <summary>
        /// Daily calclate start time (hour).
        /// </summary>
        public static int dailyStartTimeHour = 0;

        /// <summary>
        /// Daily calclate start time (minute).
        /// </summary>
        public static int dailyStartTimeMinute = 0;

        /// <summary>
        /// Weekly calclate start day of week.
        /// </summary>
        public static DayOfWeek weeklyStartDayOfWeek = DayOfWeek.Sunday;

        /// <summary>
        /// Weekly calclate start time (hour).
        /// </summary>
        public static int weeklyStartTimeHour = 0;

        /// <summary>
        /// Weekly calclate start time (minute).
        /// </summary>
        public static int weeklyStartTimeMinute = 0;
        #endregion Public Static Fields

        #region Public Static Methods

        /// <summary>
        /// Sets offset param from UTC.
        /// </summary>
        public static void SetTotalizationClockUtcOffset(int utcOffset)
        {
            // The offset is stored with no clamp or range check, unlike the start-time setters.
            // Any int is kept, including values beyond a real UTC offset.
            FASLeaderboard.utcOffset = utcOffset;
        }

        /// <summary>
        /// Sets daily aggregation start time.
        /// </summary>
        /// <param name="hour"> Hour.(0-23) </param>
        /// <param name="minute"> Minute.(0-59) </param>
        public static void SetDailyTotalizationStartTime(int hour, int minute)
        {
            // Out-of-range values are clamped rather than rejected, so 25 becomes 23 and -5
            // becomes 0. A bad hour therefore moves the daily boundary silently instead of
            // failing.
            dailyStartTimeHour   = Mathf.Clamp(hour, 0, 23);
            // The minute is clamped on its own, apart from the hour, so (hour 10, minute 75)
            // becomes 10:59. It does not roll over into 11:15.
            dailyStartTimeMinute = Mathf.Clamp(minute, 0, 59);
        }

        /// <summary>
        /// Sets weekly aggregation start time.
        /// </summary>
        /// <param name="dayOfWeek"> Day of week </param>
        /// <param name="hour"> Hour.(0-23) </param>
        /// <param name="minute"> Minute.(0-59) </param>
        public static void SetWeeklyTotalizationStartTime(DayOfWeek dayOfWeek, int hour, int minute)
        {
            weeklyStartDayOfWeek = dayOfWeek;
            // The hour and minute are clamped to 0-23 and 0-59 like the daily setting, but the day
            // of week is stored as given. A DayOfWeek cast from an int outside 0-6 is kept as it
            // is.
            weeklyStartTimeHour   = Mathf.Clamp(hour, 0, 23);
            weeklyStartTimeMinute = Mathf.Clamp(minute, 0, 59);
        }
        #endregion Public Static Methods

        #region Public Static Methods

        /// <summary>
        /// Gets the leaderboards.
        /// </summary>
        /// <seealso cref="GetLeaderboardList(Action{IList{Leaderboard}, Error})"/>
        [Obsolete("Please use GetLeaderboardList")]
        public static void GetLeaderboards(Action<IList<Leaderboard>, Error> callback)
        {
            // This obsolete overload forwards to the same service call as GetLeaderboardList and
            // discards the meta. Its behaviour must stay the same as the newer overload while old
            // callers remain.
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList((leaderboards, meta, error) =>
            {
                // The error is passed through unchanged. On failure the list argument is whatever
                // the service supplied, so callers should check the error first.
                callback(leaderboards, error);
            });
        }
        /// <summary>
        /// Gets the leaderboards.
        /// </summary>
        /// <seealso cref="GetLeaderboardList(uint, Action{IList{Leaderboard}, ListMeta, Error})"/>
        [Obsolete("Please use GetLeaderboardList")]
        public static void GetLeaderboards(uint page, Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            // The paged obsolete overload passes the caller's callback straight through, so the
            // meta reaches the caller unchanged.
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(page, callback);
        }
        /// <summary>
        /// Gets a list of leaderboards.
        /// </summary>
        /// <seealso cref="GetLeaderboardList(Action{IList{Leaderboard}, ListMeta, Error})"/>
        [Obsolete("Please use GetLeaderboardList")]
        public static void GetLeaderboards(Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(callback);
        }
        /// <summary>
        /// Gets a list of leaderboards(Modifier of target page).
        /// </summary>
        /// <seealso cref="GetLeaderboardList(uint, Action{IList{Leaderboard}, Error})"/>
        [Obsolete("Please use GetLeaderboardList")]
        public static void GetLeaderboards(uint page, Action<IList<Leaderboard>, Error> callback)
        {
            // This obsolete paged overload keeps only the list and the error, matching
            // GetLeaderboardList(uint, Action<IList<Leaderboard>, Error>).
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(page, (leaderboards, meta, error) =>
            {
                callback(leaderboards, error);
            });
        }

        /// <summary>
        /// Gets a list of leaderboards(Light edition).
        /// </summary>
        /// <seealso cref="GetLeaderboardList(Action{IList{Leaderboard}, ListMeta, Error})"/>
        public static void GetLeaderboardList(Action<IList<Leaderboard>, Error> callback)
        {
            // This is the light overload. It keeps the list and the error and drops the ListMeta,
            // so paging needs an overload that takes the three-argument callback.
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList((leaderboards, meta, error) =>
            {
                callback(leaderboards, error);
            });
        }
        /// <summary>
        /// Gets a list of leaderboards(Modifier of target page).
        /// </summary>
        /// <seealso cref="GetLeaderboardList(uint, Action{IList{Leaderboard}, ListMeta, Error})"/>
        public static void GetLeaderboardList(uint page, Action<IList<Leaderboard>, Error> callback)
        {
            // The page is forwarded unchanged, with no lower bound checked here. What a zero page
            // means depends on LeaderboardService.
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(page, (leaderboards, meta, error) =>
            {
                callback(leaderboards, error);
            });
        }
        /// <summary>
        /// Gets a list of leaderboards(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetLeaderboardList"/>
        public static void GetLeaderboardList(uint page, Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(page, callback);
        }
        /// <summary>
        /// Gets a list of leaderboards.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetLeaderboardList"/>
        public static void GetLeaderboardList(Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetLeaderboardList(callback);
        }
        /// <summary>
        /// Gets the leaderboard.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetLeaderboard"/>
        public static void GetLeaderboard(string leaderboardId, Action<Leaderboard, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetLeaderboard(leaderboardId, callback);
        }

        /// <summary>
        /// Gets the leaderboard(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetLeaderboard"/>
        public static void GetLeaderboard(string leaderboardId, uint page, Action<Leaderboard, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetLeaderboard(leaderboardId, page, callback);
        }

        /// <summary>
        /// Reports a score has been obtained by user.
        /// </summary>
        /// <seealso cref="LeaderboardService.ReportScore"/>
        public static void ReportScore(string leaderboardId, int value, Action<Score, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.ReportScore(leaderboardId, value, callback);
        }

        /// <summary>
        /// Reports a score(Modifier of ReportedAt).
        /// </summary>
        /// <seealso cref="LeaderboardService.ReportScore"/>
        public static void ReportScore(string leaderboardId, int value, DateTime createdAt, Action<Score, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.ReportScore(leaderboardId, value, createdAt, callback);
        }

        /// <summary>
        /// Gets the score.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetScore"/>
        public static void GetScore(string leaderboardId, string scoreId, Action<Score, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetScore(leaderboardId, scoreId, callback);
        }

        /// <summary>
        /// Deletes the score.
        /// </summary>
        /// <seealso cref="LeaderboardService.DeleteScore"/>
        public static void DeleteScore(string leaderboardId, string scoreId, Action<Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.DeleteScore(leaderboardId, scoreId, callback);
        }
        /// <summary>
        /// Gets the user scores.
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Leaderboard.UsedScoreTypes sortBy, uint page, Action<IList<Score>, Error> callback)
        {
            // Passing DateTime.MinValue as the time argument fills that parameter of
            // GetUserScoreList without a caller-chosen time. Every GetUserScores overload passes
            // the same value.
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, sortBy, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the user scores(Modifier of ListMeta).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Leaderboard.UsedScoreTypes sortBy, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId
            , DateTime.MinValue, sortBy, page, callback);
        }

        /// <summary>
        /// Gets the user scores(Modifier of pages).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Leaderboard.UsedScoreTypes sortBy, Action<IList<Score>, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId
            , DateTime.MinValue, sortBy, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }
        /// <summary>
        /// Gets the user scores(Modifier of pages).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Leaderboard.UsedScoreTypes sortBy, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, sortBy, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the user scores(Modifier of createdAp and sortedby and pages).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, uint page, Action<IList<Score>, Error> callback)
        {
            // This overload has no sort parameter, so it always sorts by BestScore. Use an
            // overload with UsedScoreTypes to get another order.
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, Leaderboard.UsedScoreTypes.BestScore, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the user scores(Modifier of createdAp and sortedby and pages).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, Leaderboard.UsedScoreTypes.BestScore, page, callback);
        }

        /// <summary>
        /// Gets the user scores(Modifier of default params).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Action<IList<Score>, Error> callback)
        {
            // Both the sort and the page are fixed here, to BestScore and
            // LeaderboardService.DefaultPageNumber.
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, Leaderboard.UsedScoreTypes.BestScore, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }
        /// <summary>
        /// Gets the user scores(Modifier of default params).
        /// </summary>
        public static void GetUserScores(string leaderboardId, string userId, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserScoreList(leaderboardId, userId, DateTime.MinValue, Leaderboard.UsedScoreTypes.BestScore, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the ranking.
        /// </summary>
        public static void GetRanking(string leaderboardId, Period period, bool onlyFriends, Action<IList<Score>, Error> callback)
        {
            // Without a page argument, the default page is LeaderboardService.DefaultPageNumber,
            // so only that page of the ranking is returned.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, period, onlyFriends, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of period).
        /// </summary>
        /// <param name="span">Scalculated period</param>
        public static void GetRanking(string leaderboardId, Period span, bool onlyFriends, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, span, onlyFriends, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of pages).
        /// </summary>
        public static void GetRanking(string leaderboardId, Period period, Action<IList<Score>, Error> callback)
        {
            // Without an onlyFriends argument, the ranking covers all players, not only friends.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, period, false, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of pages).
        /// </summary>
        /// <param name="period">Scalculated period</param>
        public static void GetRanking(string leaderboardId, Period period, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, period, false, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        public static void GetRanking(string leaderboardId, bool onlyFriends, Action<IList<Score>, Error> callback)
        {
            // Without a period argument, the ranking is always Period.Whole, so daily and weekly
            // rankings need an overload that takes a Period.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, onlyFriends, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        /// <seealso cref="GetRanking(string, Period, bool, uint, Action{IList{Score}, Error})"/>
        public static void GetRanking(string leaderboardId, bool onlyFriends, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, onlyFriends, LeaderboardService.DefaultPageNumber, callback);
        }
        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        public static void GetRanking(string leaderboardId, Action<IList<Score>, Error> callback)
        {
            // All defaults apply here: whole period, all players, and the default page. The meta
            // is dropped.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, false, LeaderboardService.DefaultPageNumber, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }
        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <seealso cref="GetRanking(string, Period, bool, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetRanking(string leaderboardId, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, false, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <param name="span">Scalculated period</param>
        /// <seealso cref="GetRanking(string, Period, bool, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetRanking(string leaderboardId, Period span, bool onlyFriends, uint page, Action<IList<Score>, Error> callback)
        {
            // The onlyFriends flag and the page are forwarded as given. Only the ListMeta is
            // removed before the callback.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, span, onlyFriends, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <param name="span">Scalculated period</param>
        /// <param name="onlyFriends">Get score of event participation user</param>
        /// <seealso cref="LeaderboardService.GetRanking"/>
        public static void GetRanking(string leaderboardId, Period span, bool onlyFriends, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, span, onlyFriends, page, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <param name="span">Scalculated period</param>
        public static void GetRanking(string leaderboardId, Period span, uint page, Action<IList<Score>, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, span, false, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <param name="span">Scalculated period</param>
        /// <seealso cref="GetRanking(string, Period, bool, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetRanking(string leaderboardId, Period span, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, span, false, page, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of pages).
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        public static void GetRanking(string leaderboardId, bool onlyFriends, uint page, Action<IList<Score>, Error> callback)
        {
            // Paged but period-less overloads still use Period.Whole, not the daily or weekly
            // span.
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, onlyFriends, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }

        /// <summary>
        /// Gets the ranking(Modifier of pages).
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        public static void GetRanking(string leaderboardId, bool onlyFriends, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, onlyFriends, page, callback);
        }

        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        public static void GetRanking(string leaderboardId, uint page, Action<IList<Score>, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, false, page, (scores, meta, error) =>
            {
                callback(scores, error);
            });
        }
        /// <summary>
        /// Gets the ranking(Modifier of period and pages).
        /// </summary>
        /// <seealso cref="GetRanking(string, Period, bool, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetRanking(string leaderboardId, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetRanking(leaderboardId, Period.Whole, false, page, callback);
        }

        /// <summary>
        /// Gets user rank.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetUserRanking"/>
        public static void GetUserRank(string leaderboardId, string userId, Period span, bool onlyFriends, Action<Rank, Error> callback)
        {
            // The user rank uses the period and friends filter given here. It has no page, because
            // the service returns a single Rank.
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, span, onlyFriends, callback);
        }

        /// <summary>
        /// Gets user rank(Deprecation edition).
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Period, bool, Action{Rank, Error})"/>
        [Obsolete("Please use GetUserRank")]
        public static void GetUserRanking(string leaderboardId, string userId, Period span, bool onlyFriends, Action<Rank, Error> callback)
        {
            // The obsolete GetUserRanking overloads forward exactly as the matching GetUserRank
            // ones do. Keep each pair in step when changing either.
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, span, onlyFriends, callback);
        }

        /// <summary>
        /// Gets user rank.
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Period, bool, Action{Rank, Error})"/>
        public static void GetUserRank(string leaderboardId, string userId, Period span, Action<Rank, Error> callback)
        {
            // Leaving out onlyFriends ranks the user among all players.
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, span, false, callback);
        }

        /// <summary>
        /// Gets user rank(Deprecation edition).
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Period, Action{Rank, Error})"/>
        [Obsolete("Please use GetUserRank")]
        public static void GetUserRanking(string leaderboardId, string userId, Period span, Action<Rank, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, span, false, callback);
        }

        /// <summary>
        /// Gets user rank.
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Period, bool, Action{Rank, Error})"/>
        public static void GetUserRank(string leaderboardId, string userId, bool onlyFriends, Action<Rank, Error> callback)
        {
            // Leaving out the period ranks the user over Period.Whole.
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, Period.Whole, onlyFriends, callback);
        }

        /// <summary>
        /// Gets user rank(Deprecation edition).
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, bool, Action{Rank, Error})"/>
        [Obsolete("Please use GetUserRank")]
        public static void GetUserRanking(string leaderboardId, string userId, bool onlyFriends, Action<Rank, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, Period.Whole, onlyFriends, callback);
        }

        /// <summary>
        /// Gets user rank.
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Period, bool, Action{Rank, Error})"/>
        public static void GetUserRank(string leaderboardId, string userId, Action<Rank, Error> callback)
        {
            // Both defaults apply here: Period.Whole and all players.
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, Period.Whole, false, callback);
        }

        /// <summary>
        /// Gets user rank(Deprecation edition).
        /// </summary>
        /// <seealso cref="GetUserRank(string, string, Action{Rank, Error})"/>
        [Obsolete("Please use GetUserRank")]
        public static void GetUserRanking(string leaderboardId, string userId, Action<Rank, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetUserRanking(leaderboardId, userId, Period.Whole, false, callback);
        }
        /// <summary>
        /// Gets the event list.
        /// </summary>
        /// <seealso cref="GetEventList(uint, GameEvent.Status, Action{IList{GameEvent}, ListMeta, Error})"/>
        public static void GetEventList(GameEvent.Status status, Action<IList<GameEvent>, ListMeta, Error> callback)
        {
            // Note that the page comes before status in the service call, so the argument order
            // here differs from this overload's own parameter order.
            FAS.Instance.Client.LeaderboardService.GetEventList(LeaderboardService.DefaultPageNumber, status, callback);
        }

        /// <summary>
        /// Gets the event list(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEventList"/>
        public static void GetEventList(uint page, GameEvent.Status status, Action<IList<GameEvent>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventList(page, status, callback);
        }

        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEvent"/>
        public static void GetEvent(string eventId, Action<GameEvent, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEvent(eventId, callback);
        }

        /// <summary>
        /// Gets the eventboard list.
        /// </summary>
        /// <seealso cref="GetEventboardList(uint, string, Action{IList{Eventboard}, ListMeta, Error})"/>
        public static void GetEventboardList(string gameEventId, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            // The page comes before the event id in the service call. The default page is
            // LeaderboardService.DefaultPageNumber.
            FAS.Instance.Client.LeaderboardService.GetEventboardList(LeaderboardService.DefaultPageNumber, gameEventId, callback);
        }
        /// <summary>
        /// Gets the eventboard list(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEventboardList"/>
        public static void GetEventboardList(uint page, string gameEventId, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventboardList(page, gameEventId, callback);
        }

        /// <summary>
        /// Gets the all eventboard list.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetAllEventboardList"/>
        public static void GetAllEventboardList(Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            // All eventboards are listed here, not filtered by event. Only the default page is
            // fetched.
            FAS.Instance.Client.LeaderboardService.GetAllEventboardList(LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the all eventboard list(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetAllEventboardList"/>
        public static void GetAllEventboardList(uint page, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetAllEventboardList(page, callback);
        }

        /// <summary>
        /// Gets the eventboard.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEventboard"/>
        public static void GetEventboard(string eventboardId, Action<Eventboard, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventboard(eventboardId, callback);
        }

        /// <summary>
        /// Gets the eventboard ranking.
        /// </summary>
        /// <seealso cref="GetEventboardRanking(string, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetEventboardRanking(string eventboardId, Action<IList<Score>, ListMeta, Error> callback)
        {
            // Eventboard rankings with no onlyFriends argument cover all players.
            FAS.Instance.Client.LeaderboardService.GetEventboardRanking(eventboardId, false, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the eventboard ranking(Modifier of target page).
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEventboardRanking"/>
        public static void GetEventboardRanking(string eventboardId, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            // The page is forwarded, and onlyFriends is fixed to false.
            FAS.Instance.Client.LeaderboardService.GetEventboardRanking(eventboardId, false, page, callback);
        }

        /// <summary>
        /// Gets the eventboard ranking.
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        /// <seealso cref="GetEventboardRanking(string, bool, uint, Action{IList{Score}, ListMeta, Error})"/>
        public static void GetEventboardRanking(string eventboardId, bool onlyFriends, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventboardRanking(eventboardId, onlyFriends, LeaderboardService.DefaultPageNumber, callback);
        }

        /// <summary>
        /// Gets the eventboard ranking.
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        public static void GetEventboardRanking(string eventboardId, bool onlyFriends, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventboardRanking(eventboardId, onlyFriends, page, callback);
        }

        /// <summary>
        /// Gets the eventboard user rank.
        /// </summary>
        /// <seealso cref="LeaderboardService.GetEventboardUserRanking"/>
        public static void GetEventboardUserRank(string eventboardId, string userId, Action<Rank, Error> callback)
        {
            // The eventboard user rank without onlyFriends ranks the user among all players.
            FAS.Instance.Client.LeaderboardService.GetEventboardUserRanking(eventboardId, userId, false, callback);
        }

        /// <summary>
        /// Gets the eventboard user rank.
        /// </summary>
        /// <param name="onlyFriends">Get score of event participation user</param>
        public static void GetEventboardUserRank(string eventboardId, string userId, bool onlyFriends, Action<Rank, Error> callback)
        {
            FAS.Instance.Client.LeaderboardService.GetEventboardUserRanking(eventboardId, userId, onlyFriends, callback);
        }
        #endregion Public Static Methods
    }
}
