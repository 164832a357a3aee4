/*
 * Static helpers used at start-up and for display: two server lookups that read JSON answers into
 * plain values, a stored copy of the last API host, and a hex colour parser. Both lookups build a
 * request with ServiceCall.NewRequest, send it with WebClientRunner.Get and report through the
 * callback. They give either the values with a null Error, or nulls with an Error built from the
 * failed response or from the JSON exception.
 */
using System;
using System.Collections;
using System.Globalization;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    public class FASUtility
    {
        /// <summary>
        /// PlayerPrefs key under which the last API host is kept between runs of the app.
        /// </summary>
        static readonly string LatestApiHostKey = "FASLatestApiHost";

        /// <summary>
        /// Asks the provisioning server for the hosts this app and environment use.
        /// </summary>
        public static void GetProvisioning(string appId, FAS.ProvisioningEnvironment environment, Action<string, string, string, Error> callback)
        {
            // The app id is escaped for the query string, and the environment is sent as its enum
            // member name in lower case.
            WebClientRequest request = ServiceCall.NewRequest(FAS.ProvisioningEndPoint + "provisioning?app_id=" + Uri.EscapeDataString(appId) + "&environment=" + environment.ToString().ToLowerInvariant(), null);
            WebClientRunner.Get(request, (WebClientResponse response) =>
            {
                if (response.Status != System.Net.WebExceptionStatus.Success)
                {
                    callback(null, null, null, new Error(response));
                    return;
                }
                try
                {
                    // A body that is not a JSON object fails this cast, and a host value that is
                    // not a string fails its own cast; either way the callback gets nulls and an
                    // InvalidJson error.
                    IDictionary dict = (IDictionary)Json.Deserialize(response.Text);
                    callback((string)dict["api_host"], (string)dict["sip_host"], (string)dict["video_upload_host"], null);
                }
                catch (Exception e)
                {
                    callback(null, null, null, new Error(Error.ErrorCode.InvalidJson, e));
                }
            });
        }

        public static void GetAppPreference(string appId, Action<AppPreference, Error> callback)
        {
            WebClientRequest request = ServiceCall.NewRequest(FAS.SchemeHttps + "://" + FAS.Host + "/apps/" + appId + "/preference", null);
            WebClientRunner.Get(request, (WebClientResponse response) =>
            {
                if (response.Status != System.Net.WebExceptionStatus.Success)
                {
                    callback(null, new Error(response));
                    return;
                }
                try
                {
                    // The three preference keys are read the same way, so a non-object body or a
                    // non-string value ends in the catch below as InvalidJson.
                    IDictionary dict = (IDictionary)Json.Deserialize(response.Text);
                    AppPreference preference = new AppPreference();
                    preference.DefaultUserName = (string)dict["default_user_name"];
                    preference.iTunesUrl = (string)dict["itunes_url"];
                    preference.GooglePlayUrl = (string)dict["google_play_url"];
                    callback(preference, null);
                }
                catch (Exception e)
                {
                    callback(null, new Error(Error.ErrorCode.InvalidJson, e));
                }
            });
        }

        public static string LoadLatestApiHost()
        {
            // Comes back as string.Empty, not null, when nothing has been saved yet, so a caller
            // tests for empty.
            return PlayerPrefs.GetString(LatestApiHostKey, string.Empty);
        }

        public static void SaveLatestApiHost(string apiHost)
        {
            // PlayerPrefs writes this to disk on PlayerPrefs.Save or when the app quits; nothing
            // here calls Save.
            PlayerPrefs.SetString(LatestApiHostKey, apiHost);
        }

        /// <summary>
        /// "#RRGGBB" (either case) to an opaque colour.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            // Example: "#FF8000" trims to "FF8000", rgb is 0xFF8000, giving red 1, green 128/255
            // and blue 0. Every leading '#' is trimmed, and the short "#FFF" form is not expanded:
            // it reads as 0x000FFF.
            int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
        }
    }
}
