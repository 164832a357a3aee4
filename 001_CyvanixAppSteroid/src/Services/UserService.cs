/*
 * ReLogIn chooses between logging in with the last stored credentials and signing a new user up.
 * SignUp appends the new id and password to the PlayerPrefs list and then logs in with them. LogIn
 * writes the session token and the user into the client, and when the server answers 404 it wipes
 * the list and signs up again. The account calls use the private Send on top of ServiceCall.Send,
 * which itself calls ReLogIn when the token is invalid. The state these share is the PlayerPrefs
 * list, client.AccessToken and client.User.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// Signs this device's user up and logs it in, and reads and updates its account. The users
    /// signed up on this device are kept in PlayerPrefs ("SignUpUserList", a JSON list of id and
    /// password); the last one is the one logged in.
    /// </summary>
    public class UserService
    {
        static readonly string SignUpUserListKey = "SignUpUserList";

        protected FASClient client;

        public UserService(FASClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// These are the same keys AccessToken reads, so the session ends here; unlike LogOut, this
        /// also clears TextCache and leaves client.User as it is.
        /// </summary>
        public static void ClearAccessTokenAndCache()
        {
            PlayerPrefs.DeleteKey("AccessToken");
            PlayerPrefs.DeleteKey("ExpiresAt");
            TextCache.Clear();
        }

        /// <summary>
        /// With the list gone, the next ReLogIn signs a new user up.
        /// </summary>
        public static void DeleteSignUpUserList()
        {
            PlayerPrefs.DeleteKey(SignUpUserListKey);
        }

        static IList SignUpUserList()
        {
            // A missing key reads as "[]", and a stored value that does not deserialize to a list
            // is replaced by a new empty list.
            return (Json.Deserialize(PlayerPrefs.GetString(SignUpUserListKey, "[]")) as IList) ?? new List<object>();
        }

        /// <summary>
        /// Logged in once the host is provisioned and the access token is still valid.
        /// </summary>
        public bool IsLoggedIn()
        {
            // Before FAS is initialized this is false even when a valid token is stored.
            return FAS.Initialized && client.AccessToken.IsValid();
        }

        /// <summary>
        /// Logs in as the last user signed up on this device; with none, signs a new one up first.
        /// </summary>
        public void ReLogIn(Action<Error> callback)
        {
            IList users = SignUpUserList();
            if (users.Count == 0)
            {
                SignUp(callback);
                return;
            }
            // The last entry is the newest sign-up; with two entries, index 1 is used.
            IDictionary user = (IDictionary)users[users.Count - 1];
            LogIn((string)user["id"], (string)user["password"], callback);
        }

        public void SignUp(Action<Error> callback)
        {
            // The password is a random 32-hex-digit GUID, stored only in the sign-up list once the
            // server accepts the user.
            string password = Guid.NewGuid().ToString("N");
            // The token is null because no session exists yet, so the request carries no session
            // header.
            WebClientRequest request = ServiceCall.NewRequest(FAS.SchemeHttps + "://" + FAS.Host + "/users", null);
            request.Body = Json.Serialize(new Dictionary<string, object> { { "name", FASConfig.Instance.defaultUserName }, { "password", password } });
            WebClientRunner.Post(request, (WebClientResponse response) =>
            {
                if (response.Status != System.Net.WebExceptionStatus.Success)
                {
                    callback(new Error(response));
                    return;
                }
                Error error;
                User user = User.ParseJson(response.Text, out error);
                if (error != null)
                {
                    callback(error);
                    return;
                }
                // The list is read again here instead of being taken from ReLogIn, so the new
                // entry is appended to what is stored now and becomes the last one.
                IList users = SignUpUserList();
                users.Add(new Dictionary<string, object> { { "id", user.Id }, { "password", password } });
                PlayerPrefs.SetString(SignUpUserListKey, Json.Serialize(users));
                // The caller's callback gets the result of this log-in, not of the sign-up alone.
                LogIn(user.Id, password, callback);
            });
        }

        void LogIn(string userId, string password, Action<Error> callback)
        {
            WebClientRequest request = ServiceCall.NewRequest(FAS.SchemeHttps + "://" + FAS.Host + "/sessions", null);
            request.Body = Json.Serialize(new Dictionary<string, object> { { "user_id", userId }, { "password", password } });
            WebClientRunner.Post(request, (WebClientResponse response) =>
            {
                if (response.Status != System.Net.WebExceptionStatus.Success)
                {
                    // A server that no longer knows this device's user gets a new one.
                    if (response.StatusCode == 404)
                    {
                        DeleteSignUpUserList();
                        SignUp(callback);
                        return;
                    }
                    // Any other failure, including a network error, goes to the caller as an Error
                    // built from the response.
                    callback(new Error(response));
                    return;
                }
                try
                {
                    IDictionary dict = (IDictionary)Json.Deserialize(response.Text);
                    Error error;
                    User user = User.ParseUserDict((IDictionary)dict["user"], out error);
                    if (error != null)
                    {
                        callback(error);
                        return;
                    }
                    // expires_in counts seconds from now: 3600 gives UtcNow plus one hour, which
                    // Set stores as UTC ticks.
                    client.AccessToken.Set((string)dict["access_token"], DateTime.UtcNow.AddSeconds(Convert.ToDouble(dict["expires_in"])));
                    // client.User is set only after the token is stored; a parse exception before
                    // this point leaves both unchanged and is reported as InvalidJson.
                    client.User = user;
                }
                catch (Exception e)
                {
                    callback(new Error(Error.ErrorCode.InvalidJson, e));
                    return;
                }
                // The success callback sits outside the try, so an exception thrown inside it is
                // not caught and reported as InvalidJson.
                callback(null);
            });
        }

        public void LogOut()
        {
            // The sign-up list is kept, so the next ReLogIn logs the same user back in; TextCache
            // is not cleared here.
            client.User = null;
            PlayerPrefs.DeleteKey("AccessToken");
            PlayerPrefs.DeleteKey("ExpiresAt");
        }

        public void GetAccount(Action<User, Error> callback)
        {
            // The fetched user replaces client.User.
            Send("/account", null, (User user) => client.User = user, callback);
        }

        public void GetOfficialUser(Action<User, Error> callback)
        {
            // With no onUser handler, client.User is left unchanged.
            Send("/official_user", null, null, callback);
        }

        public void SendStats(uint launchCount, uint launchTime, Action<User, Error> callback)
        {
            // A non-null body makes Send use PUT, and the server's answer replaces client.User.
            Dictionary<string, object> body = new Dictionary<string, object> { { "launch_count", launchCount }, { "launch_time", launchTime } };
            Send("/account/stats", body, (User user) => client.User = user, callback);
        }

        /// <summary>
        /// A GET, or a PUT of body, answered by a user.
        /// </summary>
        void Send(string path, object body, Action<User> onUser, Action<User, Error> callback)
        {
            // With no body the call is a GET; with a body it becomes a PUT.
            Action<WebClientRequest, Action<WebClientResponse>> method = WebClientRunner.Get;
            if (body != null)
            {
                method = WebClientRunner.Put;
            }
            ServiceCall.Send(client, method, path, body, (string text) =>
            {
                Error error;
                User user = User.ParseJson(text, out error);
                // onUser runs only when the user parsed cleanly, and it runs before the callback,
                // so the callback already sees the updated client.User.
                if (error == null && onUser != null)
                {
                    onUser(user);
                }
                callback(user, error);
            }, (Error error) => callback(null, error));
        }
    }
}
