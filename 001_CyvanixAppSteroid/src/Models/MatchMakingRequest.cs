/*
 * Reads one match-making request from a single JSON object through ListMeta.ParseJsonItem. Only
 * the keys that are present are copied, and any bad value makes the whole result null with an
 * InvalidJson error.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A user's request for a match: it waits until enough players ask or its invitees accept, then
    /// MatchId names the match formed; a waiting request expires at ExpiresAt.
    /// </summary>
    public class MatchMakingRequest
    {
        /// <summary>
        /// Waiting is the default value, so a request whose JSON has no "status" key reads as
        /// Waiting.
        /// </summary>
        public enum RequestStatus
        {
            Waiting,
            Matched,
            Declined,
            Cancelled,
            Expired
        }

        public string Id { get; protected set; }
        public string UserId { get; protected set; }
        public RequestStatus Status { get; protected set; }
        public string InvitationMessage { get; protected set; }
        public string MatchId { get; protected set; }
        public DateTime ExpiresAt { get; protected set; }

        public static MatchMakingRequest ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<MatchMakingRequest>(json, ParseMatchMakingRequestDict, out error);
        }

        public static MatchMakingRequest ParseMatchMakingRequestDict(IDictionary dict, out Error error)
        {
            MatchMakingRequest request = new MatchMakingRequest();
            try
            {
                if (dict.Contains("id"))
                {
                    request.Id = (string)dict["id"];
                }
                if (dict.Contains("user_id"))
                {
                    request.UserId = (string)dict["user_id"];
                }
                if (dict.Contains("status"))
                {
                    // Matching ignores case, so "cancelled" gives Cancelled. A name outside the
                    // enum throws and is reported as InvalidJson.
                    request.Status = (RequestStatus)Enum.Parse(typeof(RequestStatus), (string)dict["status"], true);
                }
                if (dict.Contains("invitation_message"))
                {
                    request.InvitationMessage = (string)dict["invitation_message"];
                }
                if (dict.Contains("match_id"))
                {
                    // MatchId stays null when the key is missing or holds a JSON null.
                    request.MatchId = (string)dict["match_id"];
                }
                if (dict.Contains("expires_at"))
                {
                    // Parsed with the invariant culture, and RoundtripKind keeps the zone the text
                    // gives, so a trailing Z yields a Utc value. Without the key, ExpiresAt stays
                    // DateTime.MinValue.
                    request.ExpiresAt = DateTime.Parse((string)dict["expires_at"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return request;
        }
    }
}
