/*
 * Tests for the messaging facades: custom and direct messages, notifications, key-value storage,
 * play stats, stickers and video recording. Each test boots a local server, signs in a fresh
 * player and calls the facades through the Sdk helpers. Sdk.Call returns a result and error pair,
 * Sdk.List also returns list metadata, and Sdk.Done returns only the error. The tests then check
 * the returned values and, where useful, the records the server kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppSteroidServer;
using Cyvanix.AppSteroid;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Cyvanix.Tests
{
    // Issue 13: custom and direct messages, notifications, key-value storage, play stats, stickers and video
    // recording through their facades.
    [Collection("Unity")]
    public class MessagingTests
    {
        /// <summary>
        /// Starts the SDK first because SignIn needs the running server. The user id is passed out
        /// so tests can find that player's records in the server's per-user collections.
        /// </summary>
        static Server Start(out string userId)
        {
            Server server = AppSteroidTests.StartSdk();
            userId = Sdk.SignIn(server, Play.NewState());
            return server;
        }

        [Fact]
        public void ACustomMessageIsSentAndListed()
        {
            Start(out _);
            (CustomMessage sent, Error error) = Sdk.Call<CustomMessage>(cb => FASCustomMessage.SendCustomMessage("news", "open", null, "{\"id\":7}", "New dance", null, true, false, cb));
            Assert.Null(error);
            // Checks all four fields in one tuple comparison, so a mismatch reports the whole set.
            Assert.Equal(("news", "open", "{\"id\":7}", "New dance"), (sent.ChannelName, sent.Action, sent.Parameters, sent.Subject));

            (IList<CustomMessage> messages, ListMeta meta, Error listError) = Sdk.List<CustomMessage>(FASCustomMessage.GetCustomMessageList);
            Assert.Null(listError);
            Assert.Equal(sent.Id, Assert.Single(messages).Id);
            // A start time one second after the message's creation must list nothing, so the test
            // expects this argument to act as a lower time bound.
            Assert.Empty(Sdk.List<CustomMessage>(cb => FASCustomMessage.GetCustomMessageList(null, sent.CreatedAt.AddSeconds(1), cb)).Item1);
        }

        [Fact]
        public void DirectMessagesAreListedReadAndMarkedRead()
        {
            Server server = Start(out string userId);
            // Adds three messages for the signed-in user, in order dm1, dm2, dm3.
            foreach (int i in new[] { 1, 2, 3 })
            {
                server.DirectMessages.Add(new DirectMessageRecord { Id = "dm" + i, AppId = Player.AppSteroidScene.AppId, UserId = userId, Subject = "Hello " + i, Text = "Message " + i });
            }
            // A message for another user must never appear in this player's lists.
            server.DirectMessages.Add(new DirectMessageRecord { Id = "dm-other", AppId = Player.AppSteroidScene.AppId, UserId = "someone-else", Subject = "Not yours" });
            // Requests page 1 with the given unread filter and keeps only the ids, so expectations
            // can be compared as plain sequences.
            Func<bool, IEnumerable<string>> list = unread => Sdk.List<DirectMessage>(cb => FASDirectMessage.GetDirectMessageList(1, unread, cb)).Item1.Select(m => m.Id);

            // Records were added as 1, 2, 3 but are expected back as 3, 2, 1, so the list is
            // newest first.
            Assert.Equal(new[] { "dm3", "dm2", "dm1" }, list(false));
            (DirectMessage message, Error error) = Sdk.Call<DirectMessage>(cb => FASDirectMessage.GetDirectMessage("dm2", cb));
            Assert.Null(error);
            Assert.Equal(("Hello 2", "Message 2"), (message.Subject, message.Text));
            Assert.Equal(new[] { "dm3", "dm1" }, list(true));

            Assert.Null(Sdk.Done(FASDirectMessage.MarkAsReadAllDirectMessages));
            Assert.Empty(list(true));
            // Marking all as read leaves none unread, but all three remain listable.
            Assert.Equal(3, list(false).Count());
        }

        [Fact]
        public void TheDeviceIsRegisteredAndUnregisteredForNotifications()
        {
            Server server = Start(out string userId);
            (NotificationRegistryInformation information, Error error) = Sdk.Call<NotificationRegistryInformation>(FASNotification.RegisterRemoteNotification);
            Assert.Null(error);
            Assert.Equal("android", information.Platform);
            NotificationRegistrationRecord registration = Assert.Single(server.NotificationRegistrations);
            Assert.Equal((userId, information.DeviceToken), (registration.UserId, registration.DeviceToken));
            // A second registration for the same device must not add a row, as the next assertion
            // checks.
            Assert.Null(Sdk.Done(FASNotification.RegisterRemoteNotification));
            Assert.Single(server.NotificationRegistrations);

            Assert.Null(Sdk.Done(FASNotification.UnregisterRemoteNotification));
            Assert.Empty(server.NotificationRegistrations);
            // Once the only registration is gone, unregistering again fails with 404.
            Assert.Equal(404, Sdk.Done(FASNotification.UnregisterRemoteNotification).StatusCode);
        }

        [Fact]
        public void KeyValuesAreSetReadListedRemovedAndSynchronized()
        {
            Server server = Start(out string userId);
            (List<KeyValue> all, Error error) = Sdk.Call<List<KeyValue>>(cb => FASStorage.SetObjectForKey(5, "score", cb));
            Assert.Null(error);
            Assert.Equal("score", Assert.Single(all).Key);
            Sdk.Call<List<KeyValue>>(cb => FASStorage.SetObjectForKey("Ann", "name", cb));
            Sdk.Call<List<KeyValue>>(cb => FASStorage.SetObjectForKey("red", "avatar.hat", cb));

            // The stored integer 5 comes back as a long, and boxed equality needs 5L to match.
            Assert.Equal(5L, Sdk.Call<object>(cb => FASStorage.GetObjectForKey("score", cb)).Item1);
            // Keys are expected in sorted order, not insertion order.
            Assert.Equal(new[] { "avatar.hat", "name", "score" }, Sdk.Call<List<string>>(FASStorage.GetAllKeys).Item1);
            // Only keys starting with the prefix "avatar." are returned.
            Assert.Equal("red", Assert.Single(Sdk.Call<List<KeyValue>>(cb => FASStorage.GetAllKeyValueData("avatar.", cb)).Item1).Value);
            Assert.Null(Sdk.Done(cb => FASStorage.RemoveObjectForKey("name", cb)));
            Assert.Equal(new[] { "avatar.hat", "score" }, Sdk.Call<List<KeyValue>>(FASStorage.GetAllKeyValueData).Item1.Select(k => k.Key));
            // Removal keeps the server record and only flags it Deleted.
            Assert.True(server.KeyValues[userId]["name"].Deleted);

            // A later change on the server wins; a lost local store is filled again from the server.
            server.KeyValues[userId]["score"] = new KeyValueRecord { Key = "score", Value = 9, UpdatedAt = DateTime.UtcNow.AddMinutes(1) };
            // Dropping the local store makes GetAllKeys empty until Synchronize refills it from
            // the server. The server's score carries a later timestamp, so after syncing it reads
            // 9, not 5.
            KeyValueDataStorageService.DeleteLocalDB();
            Assert.Empty(Sdk.Call<List<string>>(FASStorage.GetAllKeys).Item1);
            Assert.Null(Sdk.Done(FASStorage.Synchronize));
            Assert.Equal(new[] { "avatar.hat", "score" }, Sdk.Call<List<string>>(FASStorage.GetAllKeys).Item1);
            Assert.Equal(9L, Sdk.Call<object>(cb => FASStorage.GetObjectForKey("score", cb)).Item1);
        }

        [Fact]
        public void PlayStatsAreRead()
        {
            Server server = Start(out string userId);
            // Waits until the server has recorded this user's first launch, so the launch count
            // checked below is settled.
            Play.Until(() => server.Users[userId].LaunchCount == 1);
            // Relies on the server already holding a second user. Changing its counts gives
            // distinct values to check in the multi-user query.
            UserRecord other = server.Users.Values.First(u => u.Id != userId);
            other.LaunchCount = 4;
            other.LaunchTime = 600;

            (IList<Stat> stats, ListMeta meta, Error error) = Sdk.List<Stat>(FASPlayStats.GetAccountStat);
            Assert.Null(error);
            // The account stat holds only the signed-in player.
            Assert.Equal((userId, 1u), (Assert.Single(stats).UserId, stats[0].LaunchCount));
            stats = Sdk.List<Stat>(cb => FASPlayStats.GetStatList(new[] { other.Id, userId }, cb)).Item1;
            // Results follow the order of the requested ids. Launch time is read from the server
            // at assertion time and cast to uint to match the Stat field.
            Assert.Equal(new[] { (other.Id, 4u, 600u), (userId, 1u, (uint)server.Users[userId].LaunchTime) }, stats.Select(s => (s.UserId, s.LaunchCount, s.LaunchTime)));
        }

        [Fact]
        public void StickerSetsAndStickersAreRead()
        {
            Server server = Start(out string userId);
            StickerSetRecord owned = new StickerSetRecord { Id = "moves", AppId = Player.AppSteroidScene.AppId, Name = "Dance moves" };
            owned.Stickers.Add(new StickerRecord { Id = "spin", Name = "Spin", ImageUrl = "https://stickers.example/spin.png" });
            owned.Stickers.Add(new StickerRecord { Id = "jump", Name = "Jump" });
            // Ownership is what makes this set visible. The unowned "locked" set is left out of
            // the list and returns 404 when fetched directly.
            owned.OwnerIds.Add(userId);
            server.StickerSets.Add(owned);
            server.StickerSets.Add(new StickerSetRecord { Id = "locked", AppId = Player.AppSteroidScene.AppId, Name = "Not bought" });

            (IList<StickerSet> sets, ListMeta meta, Error error) = Sdk.List<StickerSet>(cb => FASSticker.GetStickerSetList(1, cb));
            Assert.Null(error);
            Assert.Equal("Dance moves", Assert.Single(sets).Name);
            // Stickers come back in the order they were added to the set.
            Assert.Equal(new[] { "spin", "jump" }, Sdk.Call<StickerSet>(cb => FASSticker.GetStickerSet("moves", cb)).Item1.Stickers.Select(s => s.Id));
            Sticker sticker = Sdk.Call<Sticker>(cb => FASSticker.GetSticker("spin", cb)).Item1;
            // A sticker fetched alone still carries the id of its set.
            Assert.Equal(("Spin", "moves", "https://stickers.example/spin.png"), (sticker.Name, sticker.StickerSetId, sticker.ImageUrl));
            Assert.Equal(404, Sdk.Call<StickerSet>(cb => FASSticker.GetStickerSet("locked", cb)).Item2.StatusCode);
        }

        [Fact]
        public void ARecordingStopsWithinItsMaximumLengthAndItsFileIsShared()
        {
            Start(out _);
            // Recording must be initialized before StartRecording can succeed.
            Assert.True(FASPlayVideo.InitializeRecording());

            // The recorder stops by itself at the maximum set.
            FASPlayVideo.SetMaxRecordingSecondsLength(2f);
            Assert.True(FASPlayVideo.StartRecording());
            Assert.True(FASPlayVideo.IsRecording());
            // Starting while already recording returns false and leaves the current recording
            // running.
            Assert.False(FASPlayVideo.StartRecording());
            // Runs the host for 3 seconds, longer than the 2-second cap, so the recorder must stop
            // on its own.
            Host.Run(3f, 0.1f);
            Assert.False(FASPlayVideo.IsRecording());
            string first = FASPlayVideo.GetLatestRecordedVideoPath();
            // The recorded file's text holds the length line; a capped run records exactly 2
            // seconds.
            Assert.Contains("seconds=2\n", File.ReadAllText(first));

            // Stopped before the maximum, the recording is as long as it ran.
            FASPlayVideo.SetMaxRecordingSecondsLength(30f);
            Assert.True(FASPlayVideo.StartRecording());
            Host.Run(1f, 0.1f);
            FASPlayVideo.StopRecording();
            string second = FASPlayVideo.GetLatestRecordedVideoPath();
            // Each recording gets its own file path.
            Assert.NotEqual(first, second);
            Assert.Contains("seconds=1\n", File.ReadAllText(second));

            bool ended = false;
            Assert.True(FASPlayVideo.ShowLatestVideoSharingGUI("Main", () => ended = true, false));
            // One step lets the sharing GUI appear under the host roots before it is looked up.
            Host.Step(0.1f);
            GameObject gui = Host.Roots.Single(r => r.name.StartsWith("VideoSharingGUI"));
            Assert.Equal(second, gui.transform.Find("Path").GetComponent<Text>().text);
            // Clicking Close should run the end callback and remove the GUI after the next step.
            gui.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            Host.Step(0.1f);
            Assert.True(ended);
            Assert.DoesNotContain(Host.Roots, r => r.name.StartsWith("VideoSharingGUI"));
        }
    }
}
