using System;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The steps every call of the leaderboard, match-making, messaging, storage, stats and sticker
    /// services takes, as AdvertisementService spells them out: an invalid session token is renewed
    /// first and the same call made again (NotLogIn when that fails); the request carries the SDK's
    /// header fields; a 2xx body goes to done, any other answer to fail as an Error.
    /// </summary>
    static class ServiceCall
    {
        public static void Send(FASClient client, Action<WebClientRequest, Action<WebClientResponse>> method, string path, object body, Action<string> done, Action<Error> fail)
        {
            if (!client.AccessToken.IsValid())
            {
                client.UserServece.ReLogIn((Error loginError) =>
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

            WebClientRequest request = new WebClientRequest();
            request.Headers.Add(FAS.ReqestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
            request.Headers.Add(FAS.HeaderSessionToken, client.AccessToken.Token);
            request.Headers.Add(FAS.HeaderApplicationId, FASConfig.Instance.appId);
            request.Headers.Add(FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
            request.Url = FAS.SchemeHttps + "://" + FAS.Host + path;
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
        /// A path segment or query value, escaped.
        /// </summary>
        public static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
