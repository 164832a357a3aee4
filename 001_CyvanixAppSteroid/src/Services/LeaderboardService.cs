/*
 * Maps leaderboard, score, ranking, event and eventboard calls onto request paths, and sends each
 * one through ServiceCall.Send with the client given at construction. The public methods only
 * build the path, the query and the body. Private helpers such as GetScoreList, GetRank and
 * GetEventboards own the parse step: they turn the reply into a model list or a single model and
 * then call back. List calls report failure with an empty list and null meta, and item calls
 * report it with null. Ranking queries read their period settings from the static fields of
 * FASLeaderboard at the moment each request is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// Leaderboards, their scores and rankings, and the app's events and eventboards. Daily and
    /// weekly rankings are cut at the totalization clock set in FASLeaderboard.
    /// </summary>
    public class LeaderboardService
    {
        /// <summary>
        /// This field is public and mutable. The overloads without a page read it when they run, so
        /// changing it changes every later default call in all instances.
        /// </summary>
        public static uint DefaultPageNumber = 1;

        protected FASClient client;

        public LeaderboardService(FASClient client)
        {
            this.client = client;
        }

        public void GetLeaderboardList(Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            GetLeaderboardList(DefaultPageNumber, callback);
        }

        public void GetLeaderboardList(uint page, Action<IList<Leaderboard>, ListMeta, Error> callback)
        {
            // Parse errors and transport errors both reach callback. On a parse failure the list
            // is whatever ParseJsonLeaderboardList leaves in its out parameter.
            ServiceCall.Send(client, WebClientRunner.Get, "/leaderboards?page=" + page, null, (string text) =>
            {
                IList<Leaderboard> leaderboards;
                ListMeta meta;
                Error error;
                Leaderboard.ParseJsonLeaderboardList(text, out leaderboards, out meta, out error);
                callback(leaderboards, meta, error);
            }, (Error error) => callback(new List<Leaderboard>(), null, error));
        }

        public void GetLeaderboard(string leaderboardId, Action<Leaderboard, Error> callback)
        {
            GetLeaderboard(leaderboardId, DefaultPageNumber, callback);
        }

        /// <summary>
        /// The leaderboard with the given page of its whole ranking in Scores.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, uint page, Action<Leaderboard, Error> callback)
        {
            // The page is added as a query after the escaped id, so page 2 ends the path in
            // ?page=2. The reply is parsed as a single Leaderboard.
            ServiceCall.Send(client, WebClientRunner.Get, "/leaderboards/" + ServiceCall.Escape(leaderboardId) + "?page=" + page, null, (string text) =>
            {
                Error error;
                Leaderboard leaderboard = Leaderboard.ParseJson(text, out error);
                callback(leaderboard, error);
            }, (Error error) => callback(null, error));
        }

        public void ReportScore(string leaderboardId, int value, Action<Score, Error> callback)
        {
            // A null time means the body carries only the value.
            ReportScore(leaderboardId, value, null, callback);
        }

        public void ReportScore(string leaderboardId, int value, DateTime createdAt, Action<Score, Error> callback)
        {
            // The cast to DateTime? makes the call resolve to the private overload. Without it,
            // the call would pick this same DateTime overload and recurse.
            ReportScore(leaderboardId, value, (DateTime?)createdAt, callback);
        }

        void ReportScore(string leaderboardId, int value, DateTime? createdAt, Action<Score, Error> callback)
        {
            // value is an int, so negative scores are sent as they are.
            Dictionary<string, object> body = new Dictionary<string, object> { { "value", value } };
            if (createdAt.HasValue)
            {
                // The time is sent in UTC in the round-trip "o" form under the invariant culture,
                // so the text does not depend on the device's time zone or culture.
                body["created_at"] = createdAt.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
            }
            ServiceCall.Send(client, WebClientRunner.Post, "/leaderboards/" + ServiceCall.Escape(leaderboardId) + "/scores", body, (string text) =>
            {
                Error error;
                Score score = Score.ParseJson(text, out error);
                callback(score, error);
            }, (Error error) => callback(null, error));
        }

        public void GetScore(string leaderboardId, string scoreId, Action<Score, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, ScorePath(leaderboardId, scoreId), null, (string text) =>
            {
                Error error;
                Score score = Score.ParseJson(text, out error);
                callback(score, error);
            }, (Error error) => callback(null, error));
        }

        public void DeleteScore(string leaderboardId, string scoreId, Action<Error> callback)
        {
            // Success ignores the reply text and reports a null error. Failure passes the Error
            // straight to callback.
            ServiceCall.Send(client, WebClientRunner.Delete, ScorePath(leaderboardId, scoreId), null, (string text) => callback(null), callback);
        }

        /// <summary>
        /// A user's own scores, sorted by value (BestScore) or newest first (LatestScore); a since
        /// other than DateTime.MinValue leaves out the scores made before it.
        /// </summary>
        public void GetUserScoreList(string leaderboardId, string userId, DateTime since, Leaderboard.UsedScoreTypes sortBy, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            // Any sortBy other than BestScore is sent as latest_score. since is added only when it
            // is not DateTime.MinValue, and it is converted to UTC and escaped first. For example,
            // page 1 with BestScore and no since ends in /scores?page=1&sort_by=best_score.
            string path = "/leaderboards/" + ServiceCall.Escape(leaderboardId) + "/users/" + ServiceCall.Escape(userId) + "/scores?page=" + page
                + "&sort_by=" + (sortBy == Leaderboard.UsedScoreTypes.BestScore ? "best_score" : "latest_score")
                + (since == DateTime.MinValue ? string.Empty : "&since=" + ServiceCall.Escape(since.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)));
            GetScoreList(path, callback);
        }

        public void GetRanking(string leaderboardId, FASLeaderboard.Period period, bool onlyFriends, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            // The query order is page, then only_friends, then the period part from PeriodQuery.
            // The reply is parsed as a page of scores.
            GetScoreList("/leaderboards/" + ServiceCall.Escape(leaderboardId) + "/ranking?page=" + page + "&only_friends=" + Bool(onlyFriends) + PeriodQuery(period), callback);
        }

        public void GetUserRanking(string leaderboardId, string userId, FASLeaderboard.Period period, bool onlyFriends, Action<Rank, Error> callback)
        {
            // This uses the same query as GetRanking but without a page, because the reply is one
            // user's Rank and not a list.
            GetRank("/leaderboards/" + ServiceCall.Escape(leaderboardId) + "/ranking/users/" + ServiceCall.Escape(userId) + "?only_friends=" + Bool(onlyFriends) + PeriodQuery(period), callback);
        }

        public void GetEventList(uint page, GameEvent.Status status, Action<IList<GameEvent>, ListMeta, Error> callback)
        {
            // status is sent as its enum name in lower case. On failure the callback gets an empty
            // list and null meta.
            ServiceCall.Send(client, WebClientRunner.Get, "/leaderboard/events?page=" + page + "&status=" + status.ToString().ToLowerInvariant(), null, (string text) =>
            {
                IList<GameEvent> events;
                ListMeta meta;
                Error error;
                GameEvent.ParseJsonEventList(text, out events, out meta, out error);
                callback(events, meta, error);
            }, (Error error) => callback(new List<GameEvent>(), null, error));
        }

        public void GetEvent(string eventId, Action<GameEvent, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, "/leaderboard/events/" + ServiceCall.Escape(eventId), null, (string text) =>
            {
                Error error;
                GameEvent gameEvent = GameEvent.ParseJson(text, out error);
                callback(gameEvent, error);
            }, (Error error) => callback(null, error));
        }

        public void GetEventboardList(uint page, string eventId, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            // Events and eventboards sit under /leaderboard/ and not under /leaderboards/ like the
            // boards and scores above. This overload puts the event id in the path, while
            // GetAllEventboardList leaves it out and uses the same parser.
            GetEventboards("/leaderboard/events/" + ServiceCall.Escape(eventId) + "/eventboards?page=" + page, callback);
        }

        public void GetAllEventboardList(uint page, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            GetEventboards("/leaderboard/eventboards?page=" + page, callback);
        }

        public void GetEventboard(string eventboardId, Action<Eventboard, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, "/leaderboard/eventboards/" + ServiceCall.Escape(eventboardId), null, (string text) =>
            {
                Error error;
                Eventboard eventboard = Eventboard.ParseJson(text, out error);
                callback(eventboard, error);
            }, (Error error) => callback(null, error));
        }

        public void GetEventboardRanking(string eventboardId, bool onlyFriends, uint page, Action<IList<Score>, ListMeta, Error> callback)
        {
            // Unlike GetRanking, no period part is added. An eventboard ranking carries only the
            // page and the friends filter.
            GetScoreList("/leaderboard/eventboards/" + ServiceCall.Escape(eventboardId) + "/ranking?page=" + page + "&only_friends=" + Bool(onlyFriends), callback);
        }

        public void GetEventboardUserRanking(string eventboardId, string userId, bool onlyFriends, Action<Rank, Error> callback)
        {
            GetRank("/leaderboard/eventboards/" + ServiceCall.Escape(eventboardId) + "/ranking/users/" + ServiceCall.Escape(userId) + "?only_friends=" + Bool(onlyFriends), callback);
        }

        static string ScorePath(string leaderboardId, string scoreId)
        {
            // Both ids are escaped separately, which gives the form
            // /leaderboards/{board}/scores/{score} shared by GetScore and DeleteScore.
            return "/leaderboards/" + ServiceCall.Escape(leaderboardId) + "/scores/" + ServiceCall.Escape(scoreId);
        }

        /// <summary>
        /// Concatenating a bool would give True or False, but the query needs lower-case true or
        /// false.
        /// </summary>
        static string Bool(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// The period and, for a daily or weekly one, the clock it is totalized by: the UTC offset and
        /// the day and time a period starts.
        /// </summary>
        static string PeriodQuery(FASLeaderboard.Period period)
        {
            // The enum name is lower-cased. For Daily with utcOffset 9, start hour 4 and start
            // minute 30, the result is &period=daily&utc_offset=9&start_hour=4&start_minute=30.
            // Any other period that is neither Daily nor Weekly sends only its name.
            string query = "&period=" + period.ToString().ToLowerInvariant();
            if (period == FASLeaderboard.Period.Daily)
            {
                query += "&utc_offset=" + FASLeaderboard.utcOffset + "&start_hour=" + FASLeaderboard.dailyStartTimeHour + "&start_minute=" + FASLeaderboard.dailyStartTimeMinute;
            }
            else if (period == FASLeaderboard.Period.Weekly)
            {
                // The weekly start day is sent as its integer value and not as its name, followed
                // by the weekly start hour and minute.
                query += "&utc_offset=" + FASLeaderboard.utcOffset + "&start_day=" + (int)FASLeaderboard.weeklyStartDayOfWeek
                    + "&start_hour=" + FASLeaderboard.weeklyStartTimeHour + "&start_minute=" + FASLeaderboard.weeklyStartTimeMinute;
            }
            return query;
        }

        /// <summary>
        /// Shared by user scores, rankings and eventboard rankings, which all return a page of
        /// scores. A failure gives an empty list with null meta.
        /// </summary>
        void GetScoreList(string path, Action<IList<Score>, ListMeta, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, path, null, (string text) =>
            {
                IList<Score> scores;
                ListMeta meta;
                Error error;
                Score.ParseJsonScoreList(text, out scores, out meta, out error);
                callback(scores, meta, error);
            }, (Error error) => callback(new List<Score>(), null, error));
        }

        /// <summary>
        /// Shared by the two calls that rank a single user. A parse failure gives a null Rank
        /// together with its error.
        /// </summary>
        void GetRank(string path, Action<Rank, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, path, null, (string text) =>
            {
                Error error;
                Rank rank = Rank.ParseJson(text, out error);
                callback(rank, error);
            }, (Error error) => callback(null, error));
        }

        /// <summary>
        /// Shared by the per-event and all-event eventboard lists, so both fail the same way, with
        /// an empty list and null meta.
        /// </summary>
        void GetEventboards(string path, Action<IList<Eventboard>, ListMeta, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, path, null, (string text) =>
            {
                IList<Eventboard> eventboards;
                ListMeta meta;
                Error error;
                Eventboard.ParseJsonEventboardList(text, out eventboards, out meta, out error);
                callback(eventboards, meta, error);
            }, (Error error) => callback(new List<Eventboard>(), null, error));
        }
    }
}
