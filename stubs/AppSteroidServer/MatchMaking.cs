// Stand-in for the AppSteroid REST server: match-making. A request without invitees waits until
// enough players of the same segment ask (friends only when either side asks so), a request with
// invitees until all of them accept; then a match forms. A waiting request expires after its
// timeout. Each match keeps a game context: the players' JSON, whose turn is next, and an update
// count that a stale update (one not naming the next count) cannot overwrite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace AppSteroidServer
{
    public class MatchMakingRequestRecord
    {
        public string Id;
        public string AppId;
        public string UserId;
        public string Status = "waiting";
        public long MinPlayers;
        public long MaxPlayers;
        public List<string> InviteeIds = new List<string>();
        public List<string> AcceptedIds = new List<string>();
        public string InvitationMessage;
        public string Segment;
        public bool FriendOnly;
        public DateTime ExpiresAt;
        public string MatchId;

        public object Json()
        {
            return new { id = Id, user_id = UserId, status = Status, invitation_message = InvitationMessage, match_id = MatchId, expires_at = ExpiresAt.ToString("o", CultureInfo.InvariantCulture) };
        }
    }

    public class MatchRecord
    {
        public string Id;
        public string AppId;
        public string Status = "playing";
        public long MaxPlayers;
        public List<string> PlayerIds = new List<string>();
        public string GameContext = string.Empty;
        public string NextPlayerId;
        public long UpdatedCount;

        public object Json()
        {
            return new { id = Id, status = Status, player_ids = PlayerIds };
        }

        public object ContextJson()
        {
            return new { game_context = GameContext, next_player_id = NextPlayerId, updated_count = UpdatedCount };
        }
    }

    public partial class Server
    {
        public readonly List<MatchMakingRequestRecord> MatchMakingRequests = new List<MatchMakingRequestRecord>();
        public readonly List<MatchRecord> Matches = new List<MatchRecord>();

        partial void AddMatchMakingPaths()
        {
            Add("POST", "/match_making/requests", call =>
            {
                Expire();
                JsonObject body = call.Body;
                MatchMakingRequestRecord request = new MatchMakingRequestRecord
                {
                    Id = NewId("request"),
                    AppId = Caller(call),
                    UserId = call.User.Id,
                    MinPlayers = body["min_number_of_players"] == null ? 2 : call.Num("min_number_of_players"),
                    InvitationMessage = body["invitation_message"] == null ? null : call.Str("invitation_message"),
                    Segment = body["segment"] == null ? null : call.Str("segment"),
                    FriendOnly = body["recipient"] != null && call.Str("recipient") == "friend_only",
                    ExpiresAt = DateTime.UtcNow.AddSeconds(body["timeout_seconds"] == null ? 60 : double.Parse(call.Str("timeout_seconds"), CultureInfo.InvariantCulture))
                };
                request.MaxPlayers = body["max_number_of_players"] == null ? request.MinPlayers : call.Num("max_number_of_players");
                if (body["invitee_ids"] is JsonArray invitees)
                {
                    request.InviteeIds = invitees.Select(i => i.ToString()).ToList();
                }
                MatchMakingRequests.Add(request);
                if (request.InviteeIds.Count == 0)
                {
                    List<MatchMakingRequestRecord> group = MatchMakingRequests.Where(r => r.Status == "waiting" && r.InviteeIds.Count == 0 && r.AppId == request.AppId
                        && r.Segment == request.Segment && (r == request || r.UserId != request.UserId)
                        && (!(r.FriendOnly || request.FriendOnly) || r == request || AreFriends(r.UserId, request.UserId))).ToList();
                    group.Remove(request);
                    group = group.Take((int)request.MaxPlayers - 1).Append(request).ToList();
                    if (group.Count >= request.MinPlayers)
                    {
                        FormMatch(group, group.Select(r => r.UserId).ToList(), request.MaxPlayers);
                    }
                }
                return request.Json();
            });
            Add("DELETE", "/match_making/requests/{id}", call => CancelRequest(call));
            Add("POST", "/match_making/invitations/{id}/cancel", call => CancelRequest(call));
            Add("GET", "/match_making/invitations/latest", call =>
            {
                Expire();
                string appId = Caller(call);
                string userId = call.User.Id;
                MatchMakingRequestRecord request = MatchMakingRequests.LastOrDefault(r => r.Status == "waiting" && r.AppId == appId && r.InviteeIds.Contains(userId) && !r.AcceptedIds.Contains(userId));
                if (request == null)
                {
                    throw new ServerError(404, "No invitation");
                }
                return request.Json();
            });
            Add("POST", "/match_making/invitations/{id}/accept", call =>
            {
                MatchMakingRequestRecord request = Invitation(call);
                if (!request.AcceptedIds.Contains(call.User.Id))
                {
                    request.AcceptedIds.Add(call.User.Id);
                }
                if (request.AcceptedIds.Count == request.InviteeIds.Count)
                {
                    FormMatch(new List<MatchMakingRequestRecord> { request }, new[] { request.UserId }.Concat(request.AcceptedIds).ToList(), Math.Max(request.MaxPlayers, request.AcceptedIds.Count + 1));
                }
                return request.Json();
            });
            Add("POST", "/match_making/invitations/{id}/decline", call =>
            {
                Invitation(call).Status = "declined";
                return new { };
            });

            Add("GET", "/match_making/matches", call =>
            {
                string appId = Caller(call);
                string userId = call.User.Id;
                return Page(call, Matches.Where(m => m.AppId == appId && m.PlayerIds.Contains(userId)), "matches", m => m.Json());
            });
            Add("GET", "/match_making/matches/{id}", call => Match(call, false).Json());
            Add("POST", "/match_making/matches/{id}/join", call =>
            {
                MatchRecord match = Match(call, false);
                string userId = call.User.Id;
                if (match.Status != "playing" || match.PlayerIds.Count >= match.MaxPlayers || match.PlayerIds.Contains(userId))
                {
                    throw new ServerError(409, "The match can't be joined");
                }
                match.PlayerIds.Add(userId);
                MatchMakingRequestRecord request = new MatchMakingRequestRecord { Id = NewId("request"), AppId = match.AppId, UserId = userId, Status = "matched", MatchId = match.Id, ExpiresAt = DateTime.UtcNow };
                MatchMakingRequests.Add(request);
                return request.Json();
            });
            Add("GET", "/match_making/matches/{id}/game_context", call => Match(call, true).ContextJson());
            Add("PUT", "/match_making/matches/{id}/game_context", call =>
            {
                MatchRecord match = Playing(Match(call, true));
                if (call.Body["updated_count"] != null && call.Num("updated_count") != match.UpdatedCount + 1)
                {
                    throw new ServerError(409, "Stale game context: it has had " + match.UpdatedCount + " updates");
                }
                match.GameContext = call.Str("game_context");
                match.UpdatedCount++;
                match.NextPlayerId = call.Body["next_player_id"] != null ? call.Str("next_player_id")
                    : match.PlayerIds[(match.PlayerIds.IndexOf(match.NextPlayerId) + 1) % match.PlayerIds.Count];
                return match.ContextJson();
            });
            Add("POST", "/match_making/matches/{id}/dispose", call =>
            {
                MatchRecord match = Playing(Match(call, true));
                match.Status = "disposed";
                return match.Json();
            });
            Add("POST", "/match_making/matches/{id}/force_complete", call =>
            {
                MatchRecord match = Playing(Match(call, true));
                match.Status = "completed";
                return match.Json();
            });
        }

        void Expire()
        {
            foreach (MatchMakingRequestRecord request in MatchMakingRequests.Where(r => r.Status == "waiting" && r.ExpiresAt <= DateTime.UtcNow))
            {
                request.Status = "expired";
            }
        }

        void FormMatch(List<MatchMakingRequestRecord> requests, List<string> playerIds, long maxPlayers)
        {
            MatchRecord match = new MatchRecord { Id = NewId("match"), AppId = requests[0].AppId, MaxPlayers = maxPlayers, PlayerIds = playerIds, NextPlayerId = playerIds[0] };
            Matches.Add(match);
            foreach (MatchMakingRequestRecord request in requests)
            {
                request.Status = "matched";
                request.MatchId = match.Id;
            }
        }

        object CancelRequest(Call call)
        {
            Expire();
            MatchMakingRequestRecord request = MatchMakingRequests.FirstOrDefault(r => r.Id == call.Arg("id") && r.AppId == Caller(call));
            if (request == null || request.UserId != call.User.Id)
            {
                throw new ServerError(404, "No such request of yours: " + call.Arg("id"));
            }
            if (request.Status != "waiting")
            {
                throw new ServerError(409, "The request is " + request.Status);
            }
            request.Status = "cancelled";
            return new { };
        }

        MatchMakingRequestRecord Invitation(Call call)
        {
            Expire();
            MatchMakingRequestRecord request = MatchMakingRequests.FirstOrDefault(r => r.Id == call.Arg("id") && r.AppId == Caller(call) && r.InviteeIds.Contains(call.User.Id));
            if (request == null)
            {
                throw new ServerError(404, "No such invitation: " + call.Arg("id"));
            }
            if (request.Status != "waiting")
            {
                throw new ServerError(409, "The invitation is " + request.Status);
            }
            return request;
        }

        /// <summary>The match of the path; asPlayer: only its players may act on it.</summary>
        MatchRecord Match(Call call, bool asPlayer)
        {
            string appId = Caller(call);
            MatchRecord match = Matches.FirstOrDefault(m => m.Id == call.Arg("id") && m.AppId == appId);
            if (match == null)
            {
                throw new ServerError(404, "No such match: " + call.Arg("id"));
            }
            if (asPlayer && !match.PlayerIds.Contains(call.User.Id))
            {
                throw new ServerError(403, "Not a player of this match");
            }
            return match;
        }

        static MatchRecord Playing(MatchRecord match)
        {
            if (match.Status != "playing")
            {
                throw new ServerError(409, "The match is " + match.Status);
            }
            return match;
        }
    }
}
