// Stand-in for the AppSteroid REST server: leaderboards, the scores users report to them, rankings
// by period (daily and weekly cut at the clock the request gives, or whole) and among friends, and
// the eventboards that tie a leaderboard to an event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AppSteroidServer
{
    public class LeaderboardRecord
    {
        public string Id;
        public string AppId;
        public string Name;
        /// <summary>Which of a user's scores ranks: "best_score" or "latest_score".</summary>
        public string ScoreType = "best_score";
    }

    public class ScoreRecord
    {
        public string Id;
        public string LeaderboardId;
        public string UserId;
        public long Value;
        public DateTime CreatedAt;
    }

    public class EventboardRecord
    {
        public string Id;
        public string EventId;
        public string LeaderboardId;
    }

    public partial class Server
    {
        public readonly List<LeaderboardRecord> Leaderboards = new List<LeaderboardRecord>();
        public readonly List<ScoreRecord> Scores = new List<ScoreRecord>();
        public readonly List<EventboardRecord> Eventboards = new List<EventboardRecord>();
        readonly HashSet<string> friendships = new HashSet<string>();

        public void AddFriends(string userId, string otherUserId)
        {
            friendships.Add(userId + " " + otherUserId);
            friendships.Add(otherUserId + " " + userId);
        }

        public bool AreFriends(string userId, string otherUserId)
        {
            return friendships.Contains(userId + " " + otherUserId);
        }

        partial void AddLeaderboardPaths()
        {
            Add("GET", "/leaderboards", call =>
            {
                string appId = Caller(call);
                return Page(call, Leaderboards.Where(l => l.AppId == appId), "leaderboards", l => LeaderboardJson(l, null));
            });
            Add("GET", "/leaderboards/{id}", call =>
            {
                LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
                return LeaderboardJson(leaderboard, Page(call, Ranking(call, leaderboard, DateTime.MinValue, false), "scores", s => s)["scores"]);
            });
            Add("POST", "/leaderboards/{id}/scores", call =>
            {
                LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
                ScoreRecord score = new ScoreRecord { Id = NewId("score"), LeaderboardId = leaderboard.Id, UserId = call.User.Id, Value = call.Num("value"), CreatedAt = DateTime.UtcNow };
                if (call.Body["created_at"] != null)
                {
                    score.CreatedAt = DateTime.Parse(call.Str("created_at"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
                }
                Scores.Add(score);
                return ScoreJson(score, 0);
            });
            Add("GET", "/leaderboards/{id}/scores/{scoreId}", call => ScoreJson(Score(call), 0));
            Add("DELETE", "/leaderboards/{id}/scores/{scoreId}", call =>
            {
                ScoreRecord score = Score(call);
                if (score.UserId != call.User.Id)
                {
                    throw new ServerError(403, "Not your score");
                }
                Scores.Remove(score);
                return new { };
            });
            Add("GET", "/leaderboards/{id}/users/{userId}/scores", call =>
            {
                LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
                string since = call.Query("since");
                DateTime from = since == null ? DateTime.MinValue : DateTime.Parse(since, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
                IEnumerable<ScoreRecord> scores = Scores.Where(s => s.LeaderboardId == leaderboard.Id && s.UserId == call.Arg("userId") && s.CreatedAt >= from);
                scores = call.Query("sort_by") == "latest_score" ? scores.OrderByDescending(s => s.CreatedAt) : scores.OrderByDescending(s => s.Value).ThenBy(s => s.CreatedAt);
                return Page(call, scores, "scores", s => ScoreJson(s, 0));
            });
            Add("GET", "/leaderboards/{id}/ranking", call =>
            {
                LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
                return Page(call, Ranking(call, leaderboard, PeriodStart(call, DateTime.UtcNow), call.Query("only_friends") == "true"), "scores", s => s);
            });
            Add("GET", "/leaderboards/{id}/ranking/users/{userId}", call =>
            {
                LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
                return UserRank(call, Ranking(call, leaderboard, PeriodStart(call, DateTime.UtcNow), call.Query("only_friends") == "true"));
            });

            Add("GET", "/leaderboard/events", call =>
            {
                string appId = Caller(call);
                string status = call.Query("status");
                return Page(call, Events.Where(e => e.AppId == appId && (status == null || e.Status == status)), "events", e => e.Json());
            });
            Add("GET", "/leaderboard/events/{eventId}", call => Event(call, call.Arg("eventId")).Json());
            Add("GET", "/leaderboard/events/{eventId}/eventboards", call =>
            {
                ContentRecord gameEvent = Event(call, call.Arg("eventId"));
                return Page(call, Eventboards.Where(b => b.EventId == gameEvent.Id), "eventboards", EventboardJson);
            });
            Add("GET", "/leaderboard/eventboards", call =>
            {
                string appId = Caller(call);
                return Page(call, Eventboards.Where(b => Events.Any(e => e.Id == b.EventId && e.AppId == appId)), "eventboards", EventboardJson);
            });
            Add("GET", "/leaderboard/eventboards/{id}", call => EventboardJson(Eventboard(call)));
            Add("GET", "/leaderboard/eventboards/{id}/ranking", call =>
            {
                EventboardRecord eventboard = Eventboard(call);
                return Page(call, Ranking(call, Leaderboard(call, eventboard.LeaderboardId), DateTime.MinValue, call.Query("only_friends") == "true"), "scores", s => s);
            });
            Add("GET", "/leaderboard/eventboards/{id}/ranking/users/{userId}", call =>
            {
                EventboardRecord eventboard = Eventboard(call);
                return UserRank(call, Ranking(call, Leaderboard(call, eventboard.LeaderboardId), DateTime.MinValue, call.Query("only_friends") == "true"));
            });
        }

        LeaderboardRecord Leaderboard(Call call, string id)
        {
            string appId = Caller(call);
            LeaderboardRecord leaderboard = Leaderboards.FirstOrDefault(l => l.Id == id && l.AppId == appId);
            if (leaderboard == null)
            {
                throw new ServerError(404, "No such leaderboard: " + id);
            }
            return leaderboard;
        }

        ScoreRecord Score(Call call)
        {
            LeaderboardRecord leaderboard = Leaderboard(call, call.Arg("id"));
            ScoreRecord score = Scores.FirstOrDefault(s => s.Id == call.Arg("scoreId") && s.LeaderboardId == leaderboard.Id);
            if (score == null)
            {
                throw new ServerError(404, "No such score: " + call.Arg("scoreId"));
            }
            return score;
        }

        ContentRecord Event(Call call, string id)
        {
            string appId = Caller(call);
            ContentRecord gameEvent = Events.FirstOrDefault(e => e.Id == id && e.AppId == appId);
            if (gameEvent == null)
            {
                throw new ServerError(404, "No such event: " + id);
            }
            return gameEvent;
        }

        EventboardRecord Eventboard(Call call)
        {
            EventboardRecord eventboard = Eventboards.FirstOrDefault(b => b.Id == call.Arg("id"));
            if (eventboard == null)
            {
                throw new ServerError(404, "No such eventboard: " + call.Arg("id"));
            }
            Event(call, eventboard.EventId);
            return eventboard;
        }

        object LeaderboardJson(LeaderboardRecord leaderboard, object scores)
        {
            return new { id = leaderboard.Id, name = leaderboard.Name, score_type = leaderboard.ScoreType, scores = scores ?? new object[0] };
        }

        object EventboardJson(EventboardRecord eventboard)
        {
            return new
            {
                id = eventboard.Id,
                leaderboard = LeaderboardJson(Leaderboards.First(l => l.Id == eventboard.LeaderboardId), null),
                @event = Events.First(e => e.Id == eventboard.EventId).Json()
            };
        }

        Dictionary<string, object> ScoreJson(ScoreRecord score, int rank)
        {
            return new Dictionary<string, object>
            {
                ["id"] = score.Id,
                ["leaderboard_id"] = score.LeaderboardId,
                ["user_id"] = score.UserId,
                ["value"] = score.Value,
                ["rank"] = rank,
                ["created_at"] = score.CreatedAt.ToString("o", CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Each user's ranking score made since from (the best, or the latest when the leaderboard
        /// says so), highest first, the earlier one first on a tie; with onlyFriends, only the
        /// caller and the caller's friends.
        /// </summary>
        List<Dictionary<string, object>> Ranking(Call call, LeaderboardRecord leaderboard, DateTime from, bool onlyFriends)
        {
            string caller = call.User.Id;
            return Scores.Where(s => s.LeaderboardId == leaderboard.Id && s.CreatedAt >= from && (!onlyFriends || s.UserId == caller || AreFriends(caller, s.UserId)))
                .GroupBy(s => s.UserId)
                .Select(g => leaderboard.ScoreType == "latest_score" ? g.OrderByDescending(s => s.CreatedAt).First() : g.OrderByDescending(s => s.Value).ThenBy(s => s.CreatedAt).First())
                .OrderByDescending(s => s.Value).ThenBy(s => s.CreatedAt)
                .Select((s, i) => ScoreJson(s, i + 1)).ToList();
        }

        static object UserRank(Call call, List<Dictionary<string, object>> ranking)
        {
            Dictionary<string, object> score = ranking.FirstOrDefault(s => (string)s["user_id"] == call.Arg("userId"));
            if (score == null)
            {
                throw new ServerError(404, "No ranked score of user " + call.Arg("userId"));
            }
            return new { rank = score["rank"], total_count = ranking.Count, score };
        }

        /// <summary>
        /// When the period the request asks for began: the latest daily (or weekly) start time at
        /// or before now, on the clock of the given UTC offset; DateTime.MinValue for the whole.
        /// </summary>
        static DateTime PeriodStart(Call call, DateTime now)
        {
            string period = call.Query("period");
            if (period != "daily" && period != "weekly")
            {
                return DateTime.MinValue;
            }
            TimeSpan offset = TimeSpan.FromHours(call.QueryInt("utc_offset", 0));
            DateTime local = now + offset;
            DateTime start = local.Date.AddHours(call.QueryInt("start_hour", 0)).AddMinutes(call.QueryInt("start_minute", 0));
            if (period == "weekly")
            {
                start = start.AddDays(-(((int)local.DayOfWeek - call.QueryInt("start_day", 0) + 7) % 7));
            }
            if (start > local)
            {
                start = start.AddDays(period == "weekly" ? -7 : -1);
            }
            return start - offset;
        }
    }
}
