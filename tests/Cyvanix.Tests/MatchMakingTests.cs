/*
 * Drives the match-making facade against the test Server with two users, where each user is a
 * device signed in before its own calls. Start signs both devices in so their ids are cached.
 * NewMatch pairs the two through open requests, leaving B signed in. Tests then list matches,
 * answer or cancel invitations, take turns on the game context and end matches, checking statuses
 * and the server's request log. The request timeout setting is static, and Start sets it to 60
 * seconds each time.
 */
using System;
using System.Collections.Generic;
using AppSteroidServer;
using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Models;
using Xunit;

namespace Cyvanix.Tests
{
    // Issue 12: match-making requests, invitations, matches and game contexts through FASMatchMaking; two users
    // are two devices signed in in turn.
    [Collection("Unity")]
    public class MatchMakingTests
    {
        Server server;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets two fresh state folders
        /// and so two new users.
        /// </summary>
        string deviceA = Play.NewState();
        string deviceB = Play.NewState();
        string userA;
        string userB;

        void Start()
        {
            // B signs in before A, so A is the current user when a test body begins.
            FASMatchMaking.SetMatchMakingTimeOutSeconds(60f);
            server = AppSteroidTests.StartSdk();
            userB = Sdk.SignIn(server, deviceB);
            userA = Sdk.SignIn(server, deviceA);
        }

        static MatchMakingRequest Request(Action<Action<MatchMakingRequest, Error>> call)
        {
            (MatchMakingRequest request, Error error) = Sdk.Call(call);
            // Fails the test on any error, so callers can use the returned request directly.
            Assert.Null(error);
            return request;
        }

        // A asks for a match, then B does: the match forms on B's request.
        string NewMatch()
        {
            // A's open request waits. B's request then forms the match, and the returned request
            // carries its id. B stays signed in on return.
            Sdk.SignIn(server, deviceA);
            Assert.Equal(MatchMakingRequest.RequestStatus.Waiting, Request(FASMatchMaking.CreateMatchMakingRequest).Status);
            Sdk.SignIn(server, deviceB);
            MatchMakingRequest matched = Request(FASMatchMaking.CreateMatchMakingRequest);
            Assert.Equal(MatchMakingRequest.RequestStatus.Matched, matched.Status);
            return matched.MatchId;
        }

        [Fact]
        public void TwoUsersRequestAMatchAndGetOne()
        {
            Start();
            string matchId = NewMatch();

            // NewMatch left B signed in, so A signs back in to list its own matches. The players
            // appear in the order A, B.
            Sdk.SignIn(server, deviceA);
            (IList<Match> matches, Error error) = Sdk.Call<IList<Match>>(FASMatchMaking.GetMatchList);
            Assert.Null(error);
            Match match = Assert.Single(matches);
            Assert.Equal((matchId, Match.MatchStatus.Playing), (match.Id, match.Status));
            Assert.Equal(new[] { userA, userB }, match.PlayerIds);
            Assert.Equal(matchId, Sdk.Call<Match>(cb => FASMatchMaking.GetMatch(matchId, cb)).Item1.Id);
        }

        [Fact]
        public void AnInviteeAcceptsOrDeclines()
        {
            Start();
            // A is current after Start, so this invites B with a message.
            string requestId = Request(cb => FASMatchMaking.CreateMatchMakingRequest(new[] { userB }, "Dance with me?", cb)).Id;

            Sdk.SignIn(server, deviceB);
            // B reads the invitation without an id. The invitation's UserId is the inviter A, and
            // accepting it forms a match with A and B.
            MatchMakingRequest invitation = Request(FASMatchMaking.GetMatchMakingRequest);
            Assert.Equal((requestId, "Dance with me?", userA), (invitation.Id, invitation.InvitationMessage, invitation.UserId));
            MatchMakingRequest accepted = Request(cb => FASMatchMaking.AcceptMatchMakingInvitation(requestId, cb));
            Assert.Equal(MatchMakingRequest.RequestStatus.Matched, accepted.Status);
            Assert.Equal(new[] { userA, userB }, Sdk.Call<Match>(cb => FASMatchMaking.GetMatch(accepted.MatchId, cb)).Item1.PlayerIds);

            Sdk.SignIn(server, deviceA);
            // A second invitation, this time without a message, which B declines. Declining
            // returns only an error, so the server log confirms the POST.
            string declinedId = Request(cb => FASMatchMaking.CreateMatchMakingRequest(new[] { userB }, cb)).Id;
            Sdk.SignIn(server, deviceB);
            Assert.Null(Sdk.Done(cb => FASMatchMaking.DeclineMatchMakingInvitation(declinedId, cb)));
            Assert.Contains("POST /match_making/invitations/" + declinedId + "/decline", server.Log);
        }

        [Fact]
        public void RequestsAndInvitationsAreCancelled()
        {
            Start();
            string openId = Request(FASMatchMaking.CreateMatchMakingRequest).Id;
            // An open request is deleted, while an invitation is cancelled by a POST, so the log
            // holds two different routes.
            Assert.Null(Sdk.Done(cb => FASMatchMaking.CancelMatchMakingRequest(openId, cb)));
            string invitationId = Request(cb => FASMatchMaking.CreateMatchMakingRequest(new[] { userB }, cb)).Id;
            Assert.Null(Sdk.Done(cb => FASMatchMaking.CancelMatchMakingInvitation(invitationId, cb)));
            Assert.Contains("DELETE /match_making/requests/" + openId, server.Log);
            Assert.Contains("POST /match_making/invitations/" + invitationId + "/cancel", server.Log);
        }

        [Fact]
        public void TheGameContextIsReadAndUpdatedTurnByTurn()
        {
            Start();
            string matchId = NewMatch();
            Sdk.SignIn(server, deviceA);
            (GameContext context, Error error) = Sdk.Call<GameContext>(cb => FASMatchMaking.GetGameContext(matchId, cb));
            Assert.Null(error);
            // A fresh match starts with A as the next player and a count of 0.
            Assert.Equal((userA, 0u), (context.NextPlayerId, context.UpdatedCount));

            // Each update passes the turn to the other player and raises UpdatedCount by one. A's
            // update gives B and 1, and B's update without a count gives A and 2. B's update that
            // names userB keeps B as the next player, with 3.
            context = Sdk.Call<GameContext>(cb => FASMatchMaking.UpdateGameContext(matchId, "{\"step\":1}", 1u, cb)).Item1;
            Assert.Equal(("{\"step\":1}", userB, 1u), (context.Json, context.NextPlayerId, context.UpdatedCount));

            Sdk.SignIn(server, deviceB);
            Assert.Equal("{\"step\":1}", Sdk.Call<GameContext>(cb => FASMatchMaking.GetGameContext(matchId, cb)).Item1.Json);
            context = Sdk.Call<GameContext>(cb => FASMatchMaking.UpdateGameContext(matchId, "{\"step\":2}", cb)).Item1;
            Assert.Equal((userA, 2u), (context.NextPlayerId, context.UpdatedCount));
            context = Sdk.Call<GameContext>(cb => FASMatchMaking.UpdateGameContext(matchId, "{\"step\":3}", userB, 3u, cb)).Item1;
            Assert.Equal(("{\"step\":3}", userB, 3u), (context.Json, context.NextPlayerId, context.UpdatedCount));
        }

        [Fact]
        public void AMatchIsDisposedOrForceCompleted()
        {
            Start();
            // NewMatch leaves B signed in, so B disposes this match and force-completes the next
            // one. Each call returns the match in its new status.
            string disposedId = NewMatch();
            (Match disposed, Error error) = Sdk.Call<Match>(cb => FASMatchMaking.DisposeMatch(disposedId, cb));
            Assert.Null(error);
            Assert.Equal(Match.MatchStatus.Disposed, disposed.Status);

            string completedId = NewMatch();
            Assert.Equal(Match.MatchStatus.Completed, Sdk.Call<Match>(cb => FASMatchMaking.ForceCompleteMatch(completedId, cb)).Item1.Status);
        }

        [Fact]
        public void TheRequestTimeoutSettingIsSentWithARequest()
        {
            Start();
            // Changed after Start's 60. An ExpiresAt between 299 and 301 seconds from the call
            // window shows that the request was sent with 300, not 60.
            FASMatchMaking.SetMatchMakingTimeOutSeconds(300f);
            DateTime before = DateTime.UtcNow;
            MatchMakingRequest request = Request(FASMatchMaking.CreateMatchMakingRequest);
            Assert.InRange(request.ExpiresAt, before.AddSeconds(299), DateTime.UtcNow.AddSeconds(301));
        }
    }
}
