// Stand-in for the AppSteroid REST server: custom messages an app sends on its channels, direct
// messages to a user (read or unread), devices registered for remote notifications, each user's
// key-value storage (the later change of a key wins), play stats and the sticker sets users own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace AppSteroidServer
{
    public class CustomMessageRecord
    {
        public string Id;
        public string AppId;
        public string UserId;
        public string ChannelName;
        public string Action;
        public string ChannelParams;
        public string Parameters;
        public string Subject;
        public string Sound;
        public bool ApnsEnabled;
        public bool GcmEnabled;
        public DateTime CreatedAt;

        public object Json()
        {
            return new { id = Id, channel_name = ChannelName, action = Action, parameters = Parameters, subject = Subject, created_at = CreatedAt.ToString("o", CultureInfo.InvariantCulture) };
        }
    }

    public class DirectMessageRecord
    {
        public string Id;
        public string AppId;
        public string UserId;
        public string Subject;
        public string Text;
        public bool Read;

        public object Json()
        {
            return new { id = Id, subject = Subject, text = Text };
        }
    }

    public class NotificationRegistrationRecord
    {
        public string Id;
        public string UserId;
        public string DeviceToken;
        public string Platform;

        public object Json()
        {
            return new { id = Id, device_token = DeviceToken, platform = Platform };
        }
    }

    public class KeyValueRecord
    {
        public string Key;
        public JsonNode Value;
        public DateTime UpdatedAt;
        public bool Deleted;
    }

    public class StickerRecord
    {
        public string Id;
        public string Name;
        public string ImageUrl;
    }

    public class StickerSetRecord
    {
        public string Id;
        public string AppId;
        public string Name;
        public List<StickerRecord> Stickers = new List<StickerRecord>();
        public HashSet<string> OwnerIds = new HashSet<string>();

        public object StickerJson(StickerRecord sticker)
        {
            return new { id = sticker.Id, sticker_set_id = Id, name = sticker.Name, image_url = sticker.ImageUrl };
        }

        public object Json()
        {
            return new { id = Id, name = Name, stickers = Stickers.Select(StickerJson).ToList() };
        }
    }

    public partial class Server
    {
        public readonly List<CustomMessageRecord> CustomMessages = new List<CustomMessageRecord>();
        public readonly List<DirectMessageRecord> DirectMessages = new List<DirectMessageRecord>();
        public readonly List<NotificationRegistrationRecord> NotificationRegistrations = new List<NotificationRegistrationRecord>();
        /// <summary>Each user's key-value storage, by user id and key.</summary>
        public readonly Dictionary<string, Dictionary<string, KeyValueRecord>> KeyValues = new Dictionary<string, Dictionary<string, KeyValueRecord>>();
        public readonly List<StickerSetRecord> StickerSets = new List<StickerSetRecord>();

        partial void AddMessagingPaths()
        {
            Add("POST", "/custom_messages", call =>
            {
                JsonObject body = call.Body;
                CustomMessageRecord message = new CustomMessageRecord
                {
                    Id = NewId("custom_message"),
                    AppId = Caller(call),
                    UserId = call.User.Id,
                    ChannelName = call.Str("channel_name"),
                    Action = call.Str("action"),
                    ChannelParams = body["channel_params"] == null ? null : call.Str("channel_params"),
                    Parameters = body["parameters"] == null ? null : call.Str("parameters"),
                    Subject = body["subject"] == null ? null : call.Str("subject"),
                    Sound = body["sound"] == null ? null : call.Str("sound"),
                    ApnsEnabled = call.Str("apns_enabled") == "true",
                    GcmEnabled = call.Str("gcm_enabled") == "true",
                    CreatedAt = DateTime.UtcNow
                };
                CustomMessages.Add(message);
                return message.Json();
            });
            Add("GET", "/custom_messages", call =>
            {
                string appId = Caller(call);
                string start = call.Query("start_time");
                DateTime from = start == null ? DateTime.MinValue : DateTime.Parse(start, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
                return Page(call, CustomMessages.Where(m => m.AppId == appId && m.CreatedAt >= from).Reverse(), "custom_messages", m => m.Json());
            });

            Add("GET", "/direct_messages", call =>
            {
                string appId = Caller(call);
                string userId = call.User.Id;
                bool unread = call.Query("unread") == "true";
                return Page(call, DirectMessages.Where(m => m.AppId == appId && m.UserId == userId && !(unread && m.Read)).Reverse(), "direct_messages", m => m.Json());
            });
            Add("GET", "/direct_messages/{id}", call =>
            {
                DirectMessageRecord message = DirectMessages.FirstOrDefault(m => m.Id == call.Arg("id") && m.AppId == Caller(call) && m.UserId == call.User.Id);
                if (message == null)
                {
                    throw new ServerError(404, "No such direct message: " + call.Arg("id"));
                }
                message.Read = true;
                return message.Json();
            });
            Add("POST", "/direct_messages/mark_as_read_all", call =>
            {
                string appId = Caller(call);
                string userId = call.User.Id;
                foreach (DirectMessageRecord message in DirectMessages.Where(m => m.AppId == appId && m.UserId == userId))
                {
                    message.Read = true;
                }
                return new { };
            });

            Add("POST", "/notifications/registrations", call =>
            {
                string userId = call.User.Id;
                string token = call.Str("device_token");
                NotificationRegistrations.RemoveAll(r => r.UserId == userId && r.DeviceToken == token);
                NotificationRegistrationRecord registration = new NotificationRegistrationRecord { Id = NewId("registration"), UserId = userId, DeviceToken = token, Platform = call.Str("platform") };
                NotificationRegistrations.Add(registration);
                return registration.Json();
            });
            Add("DELETE", "/notifications/registrations/{token}", call =>
            {
                string userId = call.User.Id;
                if (NotificationRegistrations.RemoveAll(r => r.UserId == userId && r.DeviceToken == call.Arg("token")) == 0)
                {
                    throw new ServerError(404, "The device is not registered");
                }
                return new { };
            });

            Add("POST", "/storage/synchronize", call =>
            {
                string userId = call.User.Id;
                Dictionary<string, KeyValueRecord> store;
                if (!KeyValues.TryGetValue(userId, out store))
                {
                    store = KeyValues[userId] = new Dictionary<string, KeyValueRecord>();
                }
                foreach (JsonNode change in call.Body["key_values"] as JsonArray ?? new JsonArray())
                {
                    string key = change["key"].ToString();
                    DateTime updatedAt = DateTime.Parse(change["updated_at"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
                    KeyValueRecord stored;
                    if (!store.TryGetValue(key, out stored) || updatedAt >= stored.UpdatedAt)
                    {
                        store[key] = new KeyValueRecord { Key = key, Value = change["value"]?.DeepClone(), UpdatedAt = updatedAt, Deleted = change["deleted"]?.ToString() == "true" };
                    }
                }
                return new
                {
                    key_values = store.Values.Where(v => !v.Deleted).OrderBy(v => v.Key, StringComparer.Ordinal)
                        .Select(v => new { key = v.Key, value = v.Value, updated_at = v.UpdatedAt.ToString("o", CultureInfo.InvariantCulture) }).ToList()
                };
            });

            Add("GET", "/stats", call =>
            {
                _ = call.User;
                string[] userIds = (call.Query("user_ids") ?? string.Empty).Split(',');
                return Page(call, userIds.Where(Users.ContainsKey).Select(id => Users[id]), "stats", StatJson);
            });
            Add("GET", "/account/stats", call => Page(call, new[] { call.User }, "stats", StatJson));

            Add("GET", "/sticker_sets", call => Page(call, OwnedStickerSets(call), "sticker_sets", s => s.Json()));
            Add("GET", "/sticker_sets/{id}", call =>
            {
                StickerSetRecord stickerSet = OwnedStickerSets(call).FirstOrDefault(s => s.Id == call.Arg("id"));
                if (stickerSet == null)
                {
                    throw new ServerError(404, "No such sticker set of yours: " + call.Arg("id"));
                }
                return stickerSet.Json();
            });
            Add("GET", "/stickers/{id}", call =>
            {
                StickerSetRecord stickerSet = OwnedStickerSets(call).FirstOrDefault(s => s.Stickers.Any(t => t.Id == call.Arg("id")));
                if (stickerSet == null)
                {
                    throw new ServerError(404, "No such sticker of yours: " + call.Arg("id"));
                }
                return stickerSet.StickerJson(stickerSet.Stickers.First(t => t.Id == call.Arg("id")));
            });
        }

        static object StatJson(UserRecord user)
        {
            return new { user_id = user.Id, launch_count = user.LaunchCount, launch_time = user.LaunchTime };
        }

        IEnumerable<StickerSetRecord> OwnedStickerSets(Call call)
        {
            string appId = Caller(call);
            string userId = call.User.Id;
            return StickerSets.Where(s => s.AppId == appId && s.OwnerIds.Contains(userId));
        }
    }
}
