using System;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The steps every call of the user's account and of the leaderboard, match-making, messaging,
    /// storage, stats and sticker services takes, as AdvertisementService spells them out: an invalid session token is renewed
    /// first and the same call made again (NotLogIn when that fails); the request carries the SDK's
    /// header fields; a 2xx body goes to done, any other answer to fail as an Error.
    /// </summary>
    static class ServiceCall
    {
        public static void Send(FASClient client, Action<WebClientRequest, Action<WebClientResponse>> method, string path, object body, Action<string> done, Action<Error> fail)
        {
            if (!client.AccessToken.IsValid())
            {
                client.UserService.ReLogIn((Error loginError) =>
                {
                    if (loginError == null)
                    {
                        Send(client, method, path, body, done, fail);
                    }
                    else
                    {
                        fail(new Error(Error.ErrorCode.NotLogIn));
                    }
                });
                return;
            }

            WebClientRequest request = NewRequest(FAS.SchemeHttps + "://" + FAS.Host + path, client.AccessToken.Token);
            if (body != null)
            {
                request.Body = Json.Serialize(body);
            }

            method(request, (WebClientResponse response) =>
            {
                if (response.Status == System.Net.WebExceptionStatus.Success)
                {
                    done(response.Text);
                }
                else
                {
                    fail(new Error(response));
                }
            });
        }

        /// <summary>
        /// A request to url with the SDK's header fields, the session token among them unless null.
        /// </summary>
        public static WebClientRequest NewRequest(string url, string token)
        {
            WebClientRequest request = new WebClientRequest();
            request.Headers.Add(FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
            if (token != null)
            {
                request.Headers.Add(FAS.HeaderSessionToken, token);
            }
            request.Headers.Add(FAS.HeaderApplicationId, FASConfig.Instance.appId);
            request.Headers.Add(FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
            request.Url = url;
            return request;
        }

        /// <summary>
        /// A path segment or query value, escaped.
        /// </summary>
        public static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
