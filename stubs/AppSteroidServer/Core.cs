// Stand-in for the AppSteroid REST server: its core state (apps, users, sessions, forum threads, videos,
// events) and the paths of provisioning, sign-up and log-in, the account, the official user, the app
// preference and the app directory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppSteroidServer
{
    public class UserRecord
    {
        public string Id;
        public string Name;
        public string Password;
        public long LaunchCount;
        public long LaunchTime;

        public object Json()
        {
            return new { id = Id, name = Name, launch_count = LaunchCount, launch_time = LaunchTime };
        }
    }

    public class Session
    {
        public string UserId;
        public DateTime ExpiresAt;
    }

    /// <summary>An app known to the server, with its directory entry and its preference.</summary>
    public class AppRecord
    {
        public string Id;
        public string Title;
        public string Description;
        public string StoreUrl;
        public string Genre;
        public string Developer;
        public string DefaultUserName = "username";
        public string ITunesUrl;
        public string GooglePlayUrl;

        public object Json()
        {
            return new
            {
                id = Id,
                title = Title,
                description = Description,
                store_url = StoreUrl,
                genres = Genre == null ? new object[0] : new object[] { new { id = Genre.ToLowerInvariant(), name = Genre } },
                developer = Developer == null ? null : new { id = Developer.ToLowerInvariant(), name = Developer }
            };
        }
    }

    /// <summary>A forum thread, video or event of an app; Status is an event's status, Url a video's.</summary>
    public class ContentRecord
    {
        public string Id;
        public string AppId;
        public string Title;
        public string Status;
        public string Url;

        public object Json()
        {
            return new { id = Id, title = Title, status = Status, video_url = Url };
        }
    }

    public partial class Server
    {
        /// <summary>
        /// Each server made is another server, so its API host differs (in this run and the next): a
        /// client holding a session of an earlier one sees the host change at provisioning and drops it.
        /// </summary>
        public string ApiHost = "api-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".appsteroid.local";
        public string SipHost = "sip.appsteroid.local";
        public string VideoUploadHost = "video.appsteroid.local";
        public TimeSpan SessionLifetime = TimeSpan.FromDays(1);

        public readonly List<AppRecord> Apps = new List<AppRecord>();
        public readonly Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public readonly List<ContentRecord> Threads = new List<ContentRecord>();
        public readonly List<ContentRecord> Videos = new List<ContentRecord>();
        public readonly List<ContentRecord> Events = new List<ContentRecord>();

        /// <summary>The official user, the account the apps' operator posts as.</summary>
        public UserRecord OfficialUser;

        public AppRecord App(string id)
        {
            AppRecord app = Apps.FirstOrDefault(a => a.Id == id);
            if (app == null)
            {
                throw new ServerError(404, "No such app: " + id);
            }
            return app;
        }

        void AddCorePaths()
        {
            OfficialUser = new UserRecord { Id = NewId("user"), Name = "AppSteroid Official" };
            Users[OfficialUser.Id] = OfficialUser;

            Add("GET", "/provisioning", call =>
            {
                App(call.Query("app_id"));
                return new { api_host = ApiHost, sip_host = SipHost, video_upload_host = VideoUploadHost };
            });
            Add("POST", "/users", call =>
            {
                UserRecord user = new UserRecord { Id = NewId("user"), Name = call.Str("name"), Password = call.Str("password") };
                Users[user.Id] = user;
                return user.Json();
            });
            Add("POST", "/sessions", call =>
            {
                UserRecord user;
                if (!Users.TryGetValue(call.Str("user_id"), out user))
                {
                    throw new ServerError(404, "No such user");
                }
                if (user.Password != call.Str("password"))
                {
                    throw new ServerError(401, "Wrong password");
                }
                string token = Guid.NewGuid().ToString("N");
                Sessions[token] = new Session { UserId = user.Id, ExpiresAt = DateTime.UtcNow + SessionLifetime };
                return new { access_token = token, expires_in = (long)SessionLifetime.TotalSeconds, user = user.Json() };
            });
            Add("GET", "/account", call => call.User.Json());
            Add("PUT", "/account/stats", call =>
            {
                UserRecord user = call.User;
                user.LaunchCount = call.Num("launch_count");
                user.LaunchTime = call.Num("launch_time");
                return user.Json();
            });
            Add("GET", "/official_user", call =>
            {
                _ = call.User;
                return OfficialUser.Json();
            });
            Add("GET", "/apps/{appId}/preference", call =>
            {
                AppRecord app = App(call.Arg("appId"));
                return new
                {
                    default_user_name = app.DefaultUserName,
                    itunes_url = app.ITunesUrl,
                    google_play_url = app.GooglePlayUrl
                };
            });

            // The directory: other apps' entries for cross-promotion, and one app's own content.
            Add("GET", "/advertisement/apps", call =>
            {
                string caller = Caller(call);
                return Page(call, Apps.Where(a => a.Id != caller), "apps", a => a.Json(), 10);
            });
            Add("GET", "/advertisement/forum/threads", call => Page(call, Promoted(call, Threads), "threads", t => t.Json(), 10));
            Add("GET", "/advertisement/videos", call => Page(call, Promoted(call, Videos), "videos", v => v.Json(), 10));
            Add("GET", "/advertisement/leaderboard/events", call => Page(call, Promoted(call, Events), "events", e => e.Json(), 10));
            Add("GET", "/apps/{appId}", call =>
            {
                _ = call.User;
                return App(call.Arg("appId")).Json();
            });
            Add("GET", "/apps/{appId}/forum/threads", call => Page(call, Of(call, Threads), "threads", t => t.Json()));
            Add("GET", "/apps/{appId}/videos", call =>
            {
                string query = call.Query("query");
                return Page(call, Of(call, Videos).Where(v => query == null || v.Title.Contains(query)), "videos", v => v.Json());
            });
            Add("GET", "/apps/{appId}/leaderboard/events", call => Page(call, Of(call, Events), "events", e => e.Json()));
        }

        /// <summary>The calling app, once its user's session is checked.</summary>
        static string Caller(Call call)
        {
            _ = call.User;
            return call.AppId;
        }

        static List<ContentRecord> Promoted(Call call, List<ContentRecord> records)
        {
            string caller = Caller(call);
            return records.Where(r => r.AppId != caller).ToList();
        }

        List<ContentRecord> Of(Call call, List<ContentRecord> records)
        {
            _ = call.User;
            string appId = App(call.Arg("appId")).Id;
            return records.Where(r => r.AppId == appId).ToList();
        }
    }
}
