using System;
using System.Globalization;
using UnityEngine;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// The session token of the logged-in user, kept in PlayerPrefs ("AccessToken", and "ExpiresAt"
    /// as UTC ticks), so that deleting those keys ends the session.
    /// </summary>
    public class AccessToken
    {
        public string Token
        {
            get { return PlayerPrefs.GetString("AccessToken", string.Empty); }
        }

        public DateTime ExpiresAt
        {
            get
            {
                long ticks;
                long.TryParse(PlayerPrefs.GetString("ExpiresAt", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks);
                return new DateTime(ticks, DateTimeKind.Utc);
            }
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Token) && DateTime.UtcNow < ExpiresAt;
        }

        public void Set(string token, DateTime expiresAt)
        {
            PlayerPrefs.SetString("AccessToken", token);
            PlayerPrefs.SetString("ExpiresAt", expiresAt.Ticks.ToString(CultureInfo.InvariantCulture));
        }
    }
}
