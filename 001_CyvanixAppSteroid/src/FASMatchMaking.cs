/*
 * Static entry points for match making. Each server method forwards its arguments and callback to
 * the match-making service reached through FAS.Instance.Client, returns nothing itself, and
 * reports results and errors only through the callback. Where they can, the
 * CreateMatchMakingRequest overloads funnel into the seven-argument service call, filling null for
 * omitted values and Recipient.Everyone for the recipient. A request is created, cancelled,
 * accepted or declined by its id. A match is then read, joined, updated through its GameContext,
 * and disposed or force-completed by its match id. The class also keeps process-wide static state:
 * the incoming-invitation behavior, a scene name for after acceptance, and the currentMatch and
 * latestGameContext fields.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    public class FASMatchMaking
    {
        #region Member Variable

        /// <summary>
        /// Read-only default player range of 2 to 2. When a caller omits a count, the overloads
        /// below pass null rather than these values.
        /// </summary>
        public static readonly uint DefaultMinNumberOfPlayers = 2;
        public static readonly uint DefaultMaxNumberOfPlayers = 2;

        /// <summary>
        /// MatchMaking受信時の挙動
        /// </summary>
        public enum IncomingMatchMakingInvitationBehavior
        {
            /// <summary>
            /// This class only stores and returns the chosen member; acting on it is left to
            /// whoever reads GetIncomingMatchMakingInvitationBehavior.
            /// </summary>
            Ask, AutoAccept, DoNothing
        }
        /// <summary>
        /// One process-wide setting shared by every caller. It starts at Ask and keeps that value
        /// until SetIncomingMatchMakingInvitationBehavior replaces it.
        /// </summary>
        static IncomingMatchMakingInvitationBehavior incomingMatchMakingInvitationBehavior = IncomingMatchMakingInvitationBehavior.Ask;

        public enum Recipient
        {
            /// <summary>
            /// Sent as the recipient argument of the seven-argument service call. Each overload
            /// that reaches that call without a Recipient parameter passes Everyone.
            /// </summary>
            Everyone, FriendOnly
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both fields are public and static, so any code can read or replace them. Both start as
        /// null, and no method in this class assigns either of them.
        /// </summary>
        public static Match currentMatch;
        public static GameContext latestGameContext;

        #endregion

        #region Public Method
        // MatchMakingリクエスト受信時の動作を取得
        public static IncomingMatchMakingInvitationBehavior GetIncomingMatchMakingInvitationBehavior()
        {
            return incomingMatchMakingInvitationBehavior;
        }

        // MatchMakingリクエストの動作を設定
        public static void SetIncomingMatchMakingInvitationBehavior(IncomingMatchMakingInvitationBehavior incomingMatchMakingInvitationBehavior)
        {
            // The class name qualifies the static field because the parameter shadows it; without
            // it the assignment would write the parameter to itself.
            FASMatchMaking.incomingMatchMakingInvitationBehavior = incomingMatchMakingInvitationBehavior;
        }

        // Matchが成立した際に表示するシーン名を登録
        static string returnSceneNameAfterAcceptedMatchMaking = null;
        /// <summary>
        /// Stores the name in the static field above. That field stays null until this is called,
        /// each call overwrites it, and passing null clears it again.
        /// </summary>
        public static void SetReturnSceneNameAfterIncomingMatchMakingAccepted(string sceneName)
        {
            returnSceneNameAfterAcceptedMatchMaking = sceneName;
        }

        // Matchが成立した際に表示するシーン名を取得
        public static string GetReturnSceneNameAfterIncomingMatchMakingAccepted()
        {
            return returnSceneNameAfterAcceptedMatchMaking;
        }

        /// <summary>
        /// Forwards to the service's callback-only overload, so which counts and recipients apply
        /// is decided by the service, not here.
        /// </summary>
        public static void CreateMatchMakingRequest(Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(callback);
        }

        /// <summary>
        /// Only the minimum is supplied; max, invite list, message and segment go as null, and the
        /// recipient is Everyone. A null minimum is sent as null, not as DefaultMinNumberOfPlayers.
        /// </summary>
        public static void CreateMatchMakingRequest(uint? minNumberOfPlayers, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(minNumberOfPlayers, null, null, null, null, Recipient.Everyone, callback);
        }

        /// <summary>
        /// Hands the invite list to a separate service overload, so no null fill-ins or Recipient
        /// value are chosen here.
        /// </summary>
        public static void CreateMatchMakingRequest(string[] inviteUsers, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(inviteUsers, callback);
        }

        /// <summary>
        /// Segment is sent as null; use the next overload to target a segment.
        /// </summary>
        public static void CreateMatchMakingRequest(string invitationMessage, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(invitationMessage, null, callback);
        }

        public static void CreateMatchMakingRequest(string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(invitationMessage, segment, callback);
        }

        /// <summary>
        /// Like the message-only overload but with an invite list; segment is passed as null.
        /// </summary>
        public static void CreateMatchMakingRequest(string[] inviteUsers, string invitationMessage, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(inviteUsers, invitationMessage, null, callback);
        }

        public static void CreateMatchMakingRequest(string[] inviteUsers, string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(inviteUsers, invitationMessage, segment, callback);
        }

        /// <summary>
        /// Maximum players is sent as null and the recipient as Everyone.
        /// </summary>
        public static void CreateMatchMakingRequest(uint? minNumberOfPlayers, string[] inviteUsers, string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(minNumberOfPlayers, null, inviteUsers, invitationMessage, segment, Recipient.Everyone, callback);
        }

        /// <summary>
        /// Same as the full overload below, with the recipient fixed to Everyone.
        /// </summary>
        public static void CreateMatchMakingRequest(uint? minNumberOfPlayers, uint? maxNumberOfPlayers
            , string[] inviteUsers, string invitationMessage, string segment, Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(minNumberOfPlayers, maxNumberOfPlayers, inviteUsers, invitationMessage, segment, Recipient.Everyone, callback);
        }

        /// <summary>
        /// 参加可能なユーザの種類を指定してMatchMakingRequestを登録する
        /// </summary>
        /// <param name="minNumberOfPlayers">参加するプレイヤーの最小人数</param>
        /// <param name="maxNumberOfPlayers">参加するプレイヤーの最大人数</param>
        /// <param name="inviteUsers">招待するユーザー</param>
        /// <param name="invitationMessage">表示されるメッセージ</param>
        /// <param name="segment">Segment</param>
        /// <param name="recipient">招待するユーザの種類</param>
        /// <param name="callback"></param>
        public static void CreateMatchMakingRequest(uint? minNumberOfPlayers, uint? maxNumberOfPlayers
            , string[] inviteUsers, string invitationMessage, string segment, Recipient recipient, Action<MatchMakingRequest, Error> callback)
        {
            // All seven values pass through unchanged, including nulls, so only this overload lets
            // the caller choose every field of the request.
            FAS.Instance.Client.MatchMakingService.CreateMatchMakingRequest(minNumberOfPlayers, maxNumberOfPlayers, inviteUsers, invitationMessage 
                , segment, recipient, callback);
        }

        /// <summary>
        /// MatchMakingリクエストを削除する (自分が誘っているもの)
        /// </summary>
        /// <param name="requestId"></param>
        public static void CancelMatchMakingRequest(string requestId, Action<Error> callback)
        {
            // Cancels by request id; the callback receives only an Error, with no updated request
            // object.
            FAS.Instance.Client.MatchMakingService.CancelMatchMakingRequest(requestId, callback);
        }

        /// <summary>
        /// MatchMakingリクエストを取得する (自分宛に届いているもの)
        /// </summary>
        /// <param name="callback"></param>
        public static void GetMatchMakingRequest(Action<MatchMakingRequest, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.GetMatchMakingRequest(callback);
        }

        /// <summary>
        /// MatchMakingリクエストを承認する（自分宛に届いているもの)
        /// </summary>
        /// <param name="requestId"></param>
        public static void AcceptMatchMakingInvitation(string requestId, Action<MatchMakingRequest, Error> callback)
        {
            // Acceptance hands the resulting MatchMakingRequest to the callback, while
            // DeclineMatchMakingInvitation below reports only an Error.
            FAS.Instance.Client.MatchMakingService.AcceptMatchMakingInvitation(requestId, callback);
        }

        /// <summary>
        /// MatchMakingリクエストを拒否する
        /// </summary>
        /// <param name="requestId"></param>
        public static void DeclineMatchMakingInvitation(string requestId, Action<Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.DeclineMatchMakingInvitation(requestId, callback);
        }

        /// <summary>
        /// MatchMakingリクエストを取り消す
        /// </summary>
        /// <param name="requestId"></param>
        public static void CancelMatchMakingInvitation(string requestId, Action<Error> callback)
        {
            // This is separate from CancelMatchMakingRequest above: it takes the same kind of
            // request id but calls the service's invitation-cancel method.
            FAS.Instance.Client.MatchMakingService.CancelMatchMakingInvitation(requestId, callback);
        }

        /// <summary>
        /// Matchオブジェクトを取得する
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        /// <param name="callback"></param>
        public static void GetMatch(string matchId, Action<Match, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.GetMatch(matchId, callback);
        }

        /// <summary>
        /// Matchオブジェクト一覧を取得する
        /// </summary>
        public static void GetMatchList(Action<IList<Match>, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.GetMatchList(callback);
        }

        /// <summary>
        /// Matchオブジェクト一覧をページ単位で取得する
        /// </summary>
        /// <param name="page">取得するページ数</param>
        public static void GetMatchList(uint page, Action<IList<Match>, Error> callback)
        {
            // The page number is passed through as given; the parameterless overload leaves paging
            // to the service.
            FAS.Instance.Client.MatchMakingService.GetMatchList(page, callback);
        }

        /// <summary>
        /// MatchのIDを指定してMatchに加入する
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        public static void JoinMatch(string matchId, Action<MatchMakingRequest, Error> callback)
        {
            // Joining hands a MatchMakingRequest to the callback, not a Match; callers who need
            // the Match can fetch it by id with GetMatch.
            FAS.Instance.Client.MatchMakingService.JoinMatch(matchId, callback);
        }

        /// <summary>
        /// MatchのIdを指定し、GameContextを取得する
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        public static void GetGameContext(string matchId, Action<GameContext, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.GetGameContext(matchId, callback);
        }

        /// <summary>
        /// GameContextの更新を行う
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        /// <param name="json">JSON形式で保存したいデータ</param>
        /// <param name="updatedCount">GameContextの更新回数 (現在の更新回数から1を足した値を指定してください)</param>
        public static void UpdateGameContext(string matchId, string json, uint updatedCount, Action<GameContext, Error> callback)
        {
            // nextPlayerId goes as null. updatedCount should be the current count plus one: for
            // example, a context already updated 3 times is sent with 4.
            FAS.Instance.Client.MatchMakingService.UpdateGameContext(matchId, json, null, updatedCount, callback);
        }

        /// <summary>
        /// GameContextの更新を行う
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        /// <param name="json">JSON形式で保存したいデータ</param>
        public static void UpdateGameContext(string matchId, string json, string nextPlayerId, Action<GameContext, Error> callback)
        {
            // updatedCount goes as null here, so this update carries no count.
            FAS.Instance.Client.MatchMakingService.UpdateGameContext(matchId, json, nextPlayerId, null, callback);
        }

        /// <summary>
        /// GameContextの更新を行う
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        /// <param name="json">JSON形式で保存したいデータ</param>
        public static void UpdateGameContext(string matchId, string json, Action<GameContext, Error> callback)
        {
            // Both nextPlayerId and updatedCount go as null, so only the JSON is supplied.
            FAS.Instance.Client.MatchMakingService.UpdateGameContext(matchId, json, null, null, callback);
        }

        /// <summary>
        /// GameContextの更新を行う
        /// </summary>
        /// <param name="matchId">MatchのId</param>
        /// <param name="json">JSON形式で保存したいデータ</param>
        /// <param name="updatedCount">GameContextの更新回数 (現在の更新回数から1を足した値を指定してください)</param>
        public static void UpdateGameContext(string matchId, string json, string nextPlayerId, uint? updatedCount, Action<GameContext, Error> callback)
        {
            // All four UpdateGameContext overloads end in this same service call. This one passes
            // every argument through, and the other three fill their missing values with null.
            FAS.Instance.Client.MatchMakingService.UpdateGameContext(matchId, json, nextPlayerId, updatedCount, callback);
        }

        /// <summary>
        /// Matchを終了する
        /// </summary>
        public static void DisposeMatch(string matchId, Action<Match, Error> callback)
        {
            // Both this and ForceCompleteMatch report the Match to the callback; they differ only
            // in which service method they call.
            FAS.Instance.Client.MatchMakingService.DisposeMatch(matchId, callback);
        }

        /// <summary>
        /// 強制的にMatchを終了する
        /// </summary>
        /// <param name="matchId"></param>
        public static void ForceCompleteMatch(string matchId, Action<Match, Error> callback)
        {
            FAS.Instance.Client.MatchMakingService.ForceCompleteMatch(matchId, callback);
        }

        /// <summary>
        /// マッチングのタイムアウト設定を行う(秒)
        /// </summary>
        /// <param name="timeoutSeconds"></param>
        public static void SetMatchMakingTimeOutSeconds(float timeoutSeconds)
        {
            // Unlike the other methods, this writes through a static setter on
            // Services.MatchMakingService. It does not touch FAS.Instance, and the value is shared
            // by every caller.
            Services.MatchMakingService.SetTimeoutSeconds(timeoutSeconds);
        }

        /// <summary>
        /// マッチングのタイムアウト設定を取得する(秒)
        /// </summary>
        /// <returns></returns>
        public static float GetMatchMakingTimeOutSeconds()
        {
            // Reads the value back from the same static place the setter writes to.
            return Services.MatchMakingService.GetTimeoutSeconds();
        }

        #endregion

        #region Private Method


        #endregion
    }
}
