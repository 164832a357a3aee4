/*
 * Wraps match-making calls. It creates, cancels and answers requests and invitations, reads and
 * ends matches, and reads or writes a match's game context. Every call goes through
 * ServiceCall.Send with the client given at construction. Three private helpers parse the reply as
 * a MatchMakingRequest, a Match or a GameContext and pass it, with any error, to the caller. The
 * request timeout is one static value shared by every instance and read each time a request body
 * is built.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// Match-making: requests that wait for players or invitees, the matches they form, and each
    /// match's game context. A request waits at most the timeout set here.
    /// </summary>
    public class MatchMakingService
    {
        /// <summary>
        /// This value is shared by all instances and sent as timeout_seconds. A change affects only
        /// requests built afterwards. No bounds are checked, so zero or a negative value is sent as
        /// it is.
        /// </summary>
        static float timeoutSeconds = 60f;

        protected FASClient client;

        public MatchMakingService(FASClient client)
        {
            this.client = client;
        }

        public static void SetTimeoutSeconds(float timeoutSeconds)
        {
            MatchMakingService.timeoutSeconds = timeoutSeconds;
        }

        public static float GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }

        public void CreateMatchMakingRequest(Action<MatchMakingRequest, Error> callback)
        {
            // All the shorter overloads send recipient Everyone and leave both player counts null.
            // They differ only in the invitees, message and segment they pass on.
            CreateMatchMakingRequest(null, null, null, null, null, FASMatchMaking.Recipient.Everyone, callback);
        }

        public void CreateMatchMakingRequest(string[] inviteUsers, Action<MatchMakingRequest, Error> callback)
        {
            CreateMatchMakingRequest(null, null, inviteUsers, null, null, FASMatchMaking.Recipient.Everyone, callback);
        }

        public void CreateMatchMakingRequest(string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            CreateMatchMakingRequest(null, null, null, invitationMessage, segment, FASMatchMaking.Recipient.Everyone, callback);
        }

        public void CreateMatchMakingRequest(string[] inviteUsers, string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            CreateMatchMakingRequest(null, null, inviteUsers, invitationMessage, segment, FASMatchMaking.Recipient.Everyone, callback);
        }

        /// <summary>
        /// A null value is left out of the request, so the server's default applies.
        /// </summary>
        public void CreateMatchMakingRequest(uint? minNumberOfPlayers, uint? maxNumberOfPlayers, string[] inviteUsers, string invitationMessage, string segment, FASMatchMaking.Recipient recipient, Action<MatchMakingRequest, Error> callback)
        {
            // Only FriendOnly maps to friend_only, and every other recipient value is sent as
            // everyone.
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                { "recipient", recipient == FASMatchMaking.Recipient.FriendOnly ? "friend_only" : "everyone" },
                { "timeout_seconds", timeoutSeconds }
            };
            if (minNumberOfPlayers.HasValue)
            {
                body["min_number_of_players"] = minNumberOfPlayers.Value;
            }
            if (maxNumberOfPlayers.HasValue)
            {
                body["max_number_of_players"] = maxNumberOfPlayers.Value;
            }
            if (inviteUsers != null)
            {
                // The array's elements are copied into a new list, so later changes to the array
                // do not reach the body. An empty array still sends an empty invitee_ids.
                body["invitee_ids"] = new List<object>(inviteUsers);
            }
            if (invitationMessage != null)
            {
                body["invitation_message"] = invitationMessage;
            }
            if (segment != null)
            {
                body["segment"] = segment;
            }
            // Create, latest invitation, accept and join all answer with a request, so they share
            // SendRequest.
            SendRequest(WebClientRunner.Post, "/match_making/requests", body, callback);
        }

        public void CancelMatchMakingRequest(string requestId, Action<Error> callback)
        {
            // Success ignores the reply and reports a null error, and failure passes the Error
            // straight to callback. Decline and the invitation cancel below follow the same
            // pattern.
            ServiceCall.Send(client, WebClientRunner.Delete, "/match_making/requests/" + ServiceCall.Escape(requestId), null, (string text) => callback(null), callback);
        }

        /// <summary>
        /// The newest waiting request that invites this user.
        /// </summary>
        public void GetMatchMakingRequest(Action<MatchMakingRequest, Error> callback)
        {
            SendRequest(WebClientRunner.Get, "/match_making/invitations/latest", null, callback);
        }

        public void AcceptMatchMakingInvitation(string requestId, Action<MatchMakingRequest, Error> callback)
        {
            SendRequest(WebClientRunner.Post, "/match_making/invitations/" + ServiceCall.Escape(requestId) + "/accept", null, callback);
        }

        public void DeclineMatchMakingInvitation(string requestId, Action<Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Post, "/match_making/invitations/" + ServiceCall.Escape(requestId) + "/decline", null, (string text) => callback(null), callback);
        }

        /// <summary>
        /// Withdraws the invitation of a request this user made.
        /// </summary>
        public void CancelMatchMakingInvitation(string requestId, Action<Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Post, "/match_making/invitations/" + ServiceCall.Escape(requestId) + "/cancel", null, (string text) => callback(null), callback);
        }

        public void GetMatch(string matchId, Action<Match, Error> callback)
        {
            SendMatch(WebClientRunner.Get, MatchPath(matchId), callback);
        }

        public void GetMatchList(Action<IList<Match>, Error> callback)
        {
            // This overload sends no page parameter at all.
            GetMatchList("/match_making/matches", callback);
        }

        public void GetMatchList(uint page, Action<IList<Match>, Error> callback)
        {
            GetMatchList("/match_making/matches?page=" + page, callback);
        }

        public void JoinMatch(string matchId, Action<MatchMakingRequest, Error> callback)
        {
            SendRequest(WebClientRunner.Post, MatchPath(matchId) + "/join", null, callback);
        }

        public void GetGameContext(string matchId, Action<GameContext, Error> callback)
        {
            SendGameContext(WebClientRunner.Get, matchId, null, callback);
        }

        /// <summary>
        /// A null nextPlayerId lets the server pass the turn on; a null updatedCount sends no count
        /// for the server to check against its own.
        /// </summary>
        public void UpdateGameContext(string matchId, string json, string nextPlayerId, uint? updatedCount, Action<GameContext, Error> callback)
        {
            // json goes into the body as a plain string under game_context, so the caller must
            // serialize the context first.
            Dictionary<string, object> body = new Dictionary<string, object> { { "game_context", json } };
            if (nextPlayerId != null)
            {
                body["next_player_id"] = nextPlayerId;
            }
            if (updatedCount.HasValue)
            {
                body["updated_count"] = updatedCount.Value;
            }
            // This is a PUT to the match's game_context path, the same path GetGameContext reads
            // with a GET.
            SendGameContext(WebClientRunner.Put, matchId, body, callback);
        }

        public void DisposeMatch(string matchId, Action<Match, Error> callback)
        {
            SendMatch(WebClientRunner.Post, MatchPath(matchId) + "/dispose", callback);
        }

        public void ForceCompleteMatch(string matchId, Action<Match, Error> callback)
        {
            SendMatch(WebClientRunner.Post, MatchPath(matchId) + "/force_complete", callback);
        }

        static string MatchPath(string matchId)
        {
            // Every match path is built here, so the match id is escaped the same way in every
            // call.
            return "/match_making/matches/" + ServiceCall.Escape(matchId);
        }

        /// <summary>
        /// method is one of the WebClientRunner verbs, passed in so that one helper serves both GET
        /// and POST calls.
        /// </summary>
        void SendRequest(Action<WebClientRequest, Action<WebClientResponse>> method, string path, object body, Action<MatchMakingRequest, Error> callback)
        {
            ServiceCall.Send(client, method, path, body, (string text) =>
            {
                Error error;
                MatchMakingRequest request = MatchMakingRequest.ParseJson(text, out error);
                callback(request, error);
            }, (Error error) => callback(null, error));
        }

        void SendMatch(Action<WebClientRequest, Action<WebClientResponse>> method, string path, Action<Match, Error> callback)
        {
            ServiceCall.Send(client, method, path, null, (string text) =>
            {
                Error error;
                Match match = Match.ParseJson(text, out error);
                callback(match, error);
            }, (Error error) => callback(null, error));
        }

        void GetMatchList(string path, Action<IList<Match>, Error> callback)
        {
            ServiceCall.Send(client, WebClientRunner.Get, path, null, (string text) =>
            {
                IList<Match> matches;
                ListMeta meta;
                Error error;
                Match.ParseJsonMatchList(text, out matches, out meta, out error);
                // The meta from the parse is dropped because this callback has no meta parameter.
                // A failure gives an empty list and not null.
                callback(matches, error);
            }, (Error error) => callback(new List<Match>(), error));
        }

        void SendGameContext(Action<WebClientRequest, Action<WebClientResponse>> method, string matchId, object body, Action<GameContext, Error> callback)
        {
            ServiceCall.Send(client, method, MatchPath(matchId) + "/game_context", body, (string text) =>
            {
                Error error;
                // A parse failure gives a null context with its error, the same shape as a
                // transport failure.
                GameContext context = GameContext.ParseJson(text, out error);
                callback(context, error);
            }, (Error error) => callback(null, error));
        }
    }
}
