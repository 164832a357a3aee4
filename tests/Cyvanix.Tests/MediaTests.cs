using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Dornetro.DanceAndMusic;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Xunit;

namespace Cyvanix.Tests
{
    // The music player of the "Main" scene, built by the Player's Scenes.BuildMedia, over the device stand-in's
    // music (three WAV tones, sorted by title: Midday, Sunrise, Sunset) and the app's embedded jingle.
    [Collection("Unity")]
    public class MediaTests
    {
        const string Ui = "Canvas/MediaPanel/";
        const string Controls = Ui + "Player/Maximized/";

        static string Assets { get { return Path.Combine(Program.FindRoot(), "Assets"); } }

        static UniversalMediaPlayer player;

        // A fresh device and state folder, the scene built, and frames run until the first track plays. The user's
        // finger stays on the screen (so the controls don't shrink) unless the test is about idling.
        static void Start(bool waitForPlay = true, string state = null, bool idle = false)
        {
            Host.Reset(Assets, state ?? Play.NewState());
            Host.Platform = RuntimePlatform.Android;
            Input.SetMouseButton(0, !idle);
            AndroidMediaDevice.Install();
            Scenes.BuildMedia(new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform);
            player = Host.Find("MediaPlayer").GetComponent<UniversalMediaPlayer>();
            if (waitForPlay) Play.Until(() => player.State == MediaPlayerState.Playing);
        }

        static void Click(string path)
        {
            Program.Click(Host.Find(path));
        }

        static PlaylistItemButton Item(string title)
        {
            return Host.Find(Ui + "Playlist/Items").GetComponentsInChildren<PlaylistItemButton>().First(b => b.Item.Title == title);
        }

        static string Title { get { return player.CurrentItem == null ? null : player.CurrentItem.Title; } }

        static T Get<T>(string path) { return Host.Find(path).GetComponent<T>(); }

        // The root lists the folders and the device's music; a folder opens, and back returns to the root.
        // Next then goes on from the playing track.
        [Fact]
        public void ListsMusicAndFoldersAndOpensOne()
        {
            Start();
            Click(Controls + "Playlist");
            Host.Step(0.1f);
            var buttons = Host.Find(Ui + "Playlist/Items").GetComponentsInChildren<PlaylistItemButton>();
            Assert.Equal(new[] { "Jingles", "Midday Tone", "Sunrise Tone", "Sunset Tone", "Favorites" }.OrderBy(i => i),
                buttons.Select(b => b.Item.Title).OrderBy(i => i));
            Assert.Equal("Sunrise Tone / ", Item("Sunrise Tone").Caption.GetComponent<Text>().text);

            Program.Click(Item("Jingles").gameObject);
            Play.Until(() => player.Playlist.Items.Count == 1);
            Assert.True(player.CanGoBackFolder);
            Assert.Equal("Welcome Jingle", player.Playlist.Items[0].Title);
            Host.Step(0.1f);
            Assert.Equal("Welcome Jingle", Host.Find(Ui + "Playlist/Items").GetComponentInChildren<PlaylistItemButton>().Item.Title);

            Click(Ui + "Playlist/Back");
            Play.Until(() => player.Playlist.Items.Count == 5);
            Assert.False(player.CanGoBackFolder);
            Click(Ui + "Playlist/Back");
            Assert.False(Host.Find(Ui + "Playlist").activeSelf);
            Assert.True(Host.Find(Ui + "Player").activeSelf);
            Click(Controls + "Next");
            Assert.Equal("Sunrise Tone", Title);
        }

        // Play and pause, next and previous, the repeat styles kept in PlayerPrefs and followed at a track's end.
        [Fact]
        public void PlaysPausesMovesAndRepeats()
        {
            Start();
            Assert.Equal("Midday Tone", Title);
            Click(Controls + "Play");
            Assert.Equal(MediaPlayerState.Paused, player.State);
            Assert.Equal("Play", Get<Image>(Controls + "Play").sprite.name);
            var paused = player.Time;
            Host.Run(0.5f);
            Assert.Equal(paused, player.Time);
            Click(Controls + "Play");
            Assert.Equal(MediaPlayerState.Playing, player.State);
            Assert.Equal("Pause", Get<Image>(Controls + "Play").sprite.name);

            Click(Controls + "Next");
            Play.Until(() => player.State == MediaPlayerState.Playing && Title == "Sunrise Tone");
            Click(Controls + "Previous");
            Play.Until(() => player.State == MediaPlayerState.Playing && Title == "Midday Tone");
            Click(Controls + "Previous");
            Play.Until(() => player.State == MediaPlayerState.Playing && Title == "Sunset Tone");

            Assert.Equal(MediaRepeatStyle.AllTracks, player.Playlist.RepeatStyle);
            Click(Controls + "Repeat");
            Assert.Equal(MediaRepeatStyle.OneTrack, player.Playlist.RepeatStyle);
            Assert.Equal((int)MediaRepeatStyle.OneTrack, PlayerPrefs.GetInt("PlaylistTracker.RepeatStyle"));
            Assert.Equal("RepeatOne", Get<Image>(Controls + "Repeat").sprite.name);
            Play.Until(() => player.Time > 3f);
            Play.Until(() => player.State == MediaPlayerState.Playing && player.Time < 1f);
            Assert.Equal("Sunset Tone", Title);

            Click(Controls + "Repeat");
            Assert.Equal(MediaRepeatStyle.Disabled, player.Playlist.RepeatStyle);
            Play.Until(() => player.State == MediaPlayerState.Close);
            Assert.Null(player.CurrentItem);
            Host.Step(1f / 30);
            Assert.False(Get<Button>(Controls + "Play").interactable);

            Click(Controls + "Repeat");
            Assert.Equal(MediaRepeatStyle.AllTracks, player.Playlist.RepeatStyle);
            player.Playlist.CurrentIndex = player.Playlist.Items.FindIndex(i => i.Title == "Sunset Tone");
            player.Open(player.Playlist.Current);
            Play.Until(() => player.State == MediaPlayerState.Playing);
            Play.Until(() => Title == "Midday Tone" && player.State == MediaPlayerState.Playing);

            // The style is read back when the app starts again.
            Click(Controls + "Repeat");
            Start(true, Application.persistentDataPath);
            Assert.Equal(MediaRepeatStyle.OneTrack, player.Playlist.RepeatStyle);
        }

        // Seeking by the time slider, with the time text and the progress bar following the player.
        [Fact]
        public void SeeksAndShowsTimeAndProgress()
        {
            Start();
            var slider = Get<Slider>(Controls + "TimeSliderPanel/TimeSlider");
            Assert.True(Host.Find(Controls + "TimeSliderPanel").activeSelf);
            Assert.Equal(3.5f, slider.maxValue, 2);
            // The finger goes down at the slider's first quarter and drags to its middle.
            var target = Host.Find(Controls + "TimeSliderPanel/TimeSlider");
            var corners = new Vector3[4];
            ((RectTransform)target.transform).GetWorldCorners(corners);
            var at = new PointerEventData(null) { position = Vector3.Lerp(corners[0], corners[2], 0.25f) };
            ExecuteEvents.Execute(target, at, ExecuteEvents.pointerDownHandler);
            Assert.Equal(MediaPlayerState.Paused, player.State);
            Assert.Equal(3.5f / 4, player.Time, 2);
            at.position = Vector3.Lerp(corners[0], corners[2], 4f / 7);
            ExecuteEvents.Execute(target, at, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(target, at, ExecuteEvents.pointerUpHandler);
            Assert.Equal(MediaPlayerState.Playing, player.State);
            Assert.Equal(2f, player.Time, 2);
            Host.Step(1f / 30);
            Assert.Equal("00:02/00:03", Get<Text>(Controls + "Time").text);
            Assert.Equal(2f / 3.5f, player.Progress, 1);

            Click(Controls + "Play");
            Host.Step(1f / 30);
            Assert.False(Host.Find(Controls + "TimeSliderPanel").activeSelf);
            Click(Controls + "Minimize");
            Host.Step(1f / 30);
            Assert.Equal(player.Progress, Get<Slider>(Ui + "Player/Minimized/Progress").value, 3);
        }

        // The spectrum bars rise while the tone plays and fall once it is paused; the caption names the track.
        [Fact]
        public void ShowsSpectrumAndCaption()
        {
            Start();
            Assert.Equal("Midday Tone / ", Get<Text>(Controls + "Caption").text);
            Play.Until(() => player.Time > 1f);
            var bars = Host.Find(Controls + "Spectrum").GetComponentsInChildren<Slider>();
            Assert.Equal(32, bars.Length);
            Assert.Contains(bars, b => b.value > 0.02f);
            Click(Controls + "Play");
            Host.Run(1f);
            Assert.All(bars, b => Assert.True(b.value < 0.01f));

            Click(Controls + "Next");
            Play.Until(() => Title == "Sunrise Tone");
            Assert.Equal("Sunrise Tone / ", Get<Text>(Controls + "Caption").text);
        }

        // Favourites: added from the list, listed in their folder in the user's order, moved, kept, removed, and
        // kept when a song is added to the device.
        [Fact]
        public void AddsRemovesAndMovesFavorites()
        {
            Start();
            Click(Controls + "Playlist");
            Host.Step(0.1f);
            foreach (var title in new[] { "Sunset Tone", "Midday Tone" })
            {
                Program.Click(Item(title).AddButton.gameObject);
                Assert.True(player.IsFavored(Item(title).Item));
                Assert.False(Item(title).AddButton.gameObject.activeSelf);
                Assert.True(Item(title).RemoveButton.gameObject.activeSelf);
            }
            Assert.False(Item("Favorites").MovePanel.gameObject.activeSelf);

            Program.Click(Item("Favorites").gameObject);
            Play.Until(() => player.Playlist.Items.Count == 2);
            Host.Step(0.1f);
            Assert.Equal(new[] { "Sunset Tone", "Midday Tone" }, player.Playlist.Items.Select(i => i.Title));
            Assert.True(Item("Sunset Tone").MovePanel.gameObject.activeSelf);

            Program.Click(Item("Sunset Tone").MovePanel.Find("Down").gameObject);
            Play.Until(() => player.Playlist.Items[0].Title == "Midday Tone");
            Assert.False(player.Move(player.Playlist.Items[1], 1));
            const string uri = "DeviceMediaPlayer\tcontent://media/external/audio/media/";
            Assert.Equal(uri + "2\n" + uri + "3", PlayerPrefs.GetString("FavoriteMediaPlayer.Items"));
            Host.Step(0.1f);

            Program.Click(Item("Midday Tone").RemoveButton.gameObject);
            Play.Until(() => player.Playlist.Items.Count == 1);
            Assert.Equal("Sunset Tone", player.Playlist.Items[0].Title);
            Assert.Equal(uri + "3", PlayerPrefs.GetString("FavoriteMediaPlayer.Items"));

            // A song new to the device leaves the others' ids, so the favourite stays the same song.
            File.Copy(Path.Combine(AndroidMediaDevice.MusicFolder, "01 Sunrise.wav"), Path.Combine(AndroidMediaDevice.MusicFolder, "00 Dawn.wav"));
            Click(Ui + "Playlist/Back");
            Play.Until(() => player.Playlist.Items.Count == 6);
            player.Open(player.Playlist.Items.First(i => i.Title == "Favorites"));
            Play.Until(() => player.Playlist.Items.Count == 1);
            Assert.Equal("Sunset Tone", player.Playlist.Items[0].Title);
        }

        // The playlist's thumbnails: the Jingles folder's and the Favorites folder's (first and last in the list).
        static Sprite Thumbnails()
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            Get<EmbeddedAudioPlayer>("MediaPlayer/EmbeddedAudioPlayer").Items[0].thumbnail = sprite;
            Get<FavoriteMediaPlayer>("MediaPlayer/FavoriteMediaPlayer").Thumbnail = sprite;
            return sprite;
        }

        // A list view that loads over a listed playlist (Awake, then OnEnable) gives every button its thumbnail.
        [Fact]
        public void LoadedListShowsEveryThumbnail()
        {
            Start();
            var sprite = Thumbnails();
            var go = new GameObject("View");
            go.SetActive(false);
            var view = go.AddComponent<PlaylistView>();
            view.Player = player;
            view.ItemButtonPrefab = Get<PlaylistView>(Ui + "Playlist/Items").ItemButtonPrefab;
            go.SetActive(true);
            Host.Run(0.5f);
            Assert.Same(sprite, go.GetComponentsInChildren<PlaylistItemButton>().Last().Thumbnail.sprite);
        }

        // The list closed while its thumbnails are being shown, and opened again, shows the rest.
        [Fact]
        public void ReopenedListShowsEveryThumbnail()
        {
            Start();
            var sprite = Thumbnails();
            Click(Controls + "Playlist");
            Host.Step(1f / 30);
            Click(Ui + "Playlist/Back");
            Click(Controls + "Playlist");
            Host.Run(0.5f);
            Assert.Same(sprite, Item("Jingles").Thumbnail.sprite);
            Assert.Same(sprite, Item("Favorites").Thumbnail.sprite);
        }

        // A thumbnail that comes later is shown though the button refreshes while it is coming.
        [Fact]
        public void LateThumbnailIsShownAfterARefresh()
        {
            Start();
            Click(Controls + "Playlist");
            Host.Run(0.5f);
            var button = Item("Jingles");
            var late = new LateItem { Sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
            button.Item = late;
            button.RefreshThubmnail();
            button.Refresh();
            late.Done = true;
            Host.Run(0.5f);
            Assert.Same(late.Sprite, button.Thumbnail.sprite);
        }

        // An item whose thumbnail comes later, as one read from a server would.
        class LateItem : IMediaItem, IMediaAwaiter<Sprite>
        {
            public Sprite Sprite;
            public bool Done;
            public float Progress => 0;
            public bool IsCompleted => Done;
            public Sprite GetResult() => Sprite;
            public void Cancel() { }
            public IMediaAwaiter<Sprite> GetThumbnail() => this;
            public bool IsFolder => false;
            public IMediaAwaiter<System.Collections.Generic.IEnumerable<IMediaItem>> GetItems() => null;
            public float Duration => 0;
            public string Title => "Late";
            public string Artist => null;
            public string Description => null;
            public string Uri => null;
            public string MoviePageUri => null;
            public object Clip => null;
            public IMediaPlayer Player => null;
            public string PlayerName => null;
            public bool CanPlayDirect => true;
            public bool CanAddToFavorite => false;
            public bool CanRemoveFromFavorite => false;
            public DanceSetting CurrentDanceSetting { get; set; }
        }

        // The dance's start and end are where the music starts and stops, on the stereo jingle, whose music
        // begins in the second block of frames and ends inside the last one.
        [Fact]
        public void FindsTheDanceStartAndEndInTheMusic()
        {
            Start();
            Click(Controls + "Playlist");
            Host.Step(0.1f);
            player.Open(player.Playlist.Items.First(i => i.Title == "Jingles"));
            Play.Until(() => player.Playlist.Items.Count == 1);
            var jingle = player.Playlist.Items[0];
            Assert.Equal(2, ((AudioClip)jingle.Clip).channels);
            player.Playlist.CurrentIndex = 0;
            player.Open(jingle);
            Assert.True(player.PreprocessingToPlay);
            Assert.False(Get<Button>(Ui + "AvatarOpen").interactable);
            Play.Until(() => !player.PreprocessingToPlay);
            Assert.True(Get<Button>(Ui + "AvatarOpen").interactable);
            Assert.InRange(jingle.CurrentDanceSetting.Start, 0.6f, 0.62f);
            Assert.InRange(jingle.CurrentDanceSetting.End, 1.78f, 1.8f);
            Assert.Equal(MediaPlayerState.Playing, player.State);
        }

        // The avatar dances with the music: intro until the music starts, the sequence through the music (looping
        // its repeat part while the music goes on), outro after the music ends or when the player closes.
        [Fact]
        public void DanceFollowsTheMusic()
        {
            DornetroDanceSequencePlayer dancer = null;
            DanceOnMediaSynchronizer sync = null;
            Play.Scene(Play.NewState(), canvas =>
            {
                Input.SetMouseButton(0, true);
                AndroidMediaDevice.Install();
                Scenes.BuildMedia(canvas);
                var avatar = Scenes.BuildAvatar(canvas).Document.gameObject;
                dancer = avatar.AddComponent<DornetroDanceSequencePlayer>();
                sync = avatar.AddComponent<DanceOnMediaSynchronizer>();
                sync.MediaPlayer = Host.Find("MediaPlayer").GetComponent<UniversalMediaPlayer>();
            });
            player = sync.MediaPlayer;
            dancer.StartSequence(Sequence(1.2f, 0.3f), new Document(), 0f);
            Play.Until(() => player.State == MediaPlayerState.Playing && player.Time > 0.3f);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Intro, sync.Section);
            Assert.False(dancer.Alive);
            Play.Until(() => player.Time > 0.7f);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Content, sync.Section);
            Assert.True(dancer.Alive);
            Play.Until(() => player.Time > 2.7f);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Content, sync.Section);
            Assert.InRange(dancer.Time, 1.2f, 1.5f);
            // Next and back in mid-track: the dance starts over with the music at once.
            Click(Controls + "Next");
            Play.Until(() => Title == "Sunrise Tone" && player.Time > 1f);
            Click(Controls + "Previous");
            Assert.Equal(-sync.TimeOffset, dancer.Time);
            Play.Until(() => player.Time > 3.4f);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Outro, sync.Section);
            Assert.False(dancer.Alive);

            // A dance longer than the music, on the last track with repeat off: the player closes in the dance.
            Click(Controls + "Repeat");
            Click(Controls + "Repeat");
            Assert.Equal(MediaRepeatStyle.Disabled, player.Playlist.RepeatStyle);
            dancer.StartSequence(Sequence(60f), new Document(), 0f);
            Click(Controls + "Previous");
            Play.Until(() => Title == "Sunset Tone" && player.Time > 1f);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Content, sync.Section);
            var changes = 0;
            sync.SectionChanged += () => changes++;
            Play.Until(() => player.State == MediaPlayerState.Close);
            Host.Step(1f / 30);
            Assert.Equal(DanceOnMediaSynchronizer.MediaTrackSection.Outro, sync.Section);
            Assert.Equal(1, changes);
            Assert.False(dancer.Alive);
        }

        static AnimationSequence Sequence(params float[] durations)
        {
            var sequence = new AnimationSequence { Notes = new global::ObservableCollection<AnimationNote>() };
            foreach (var d in durations) sequence.Notes.Add(new AnimationNote { Name = "Dance", Duration = d });
            sequence.SetRepeatFromLastNote();
            return sequence;
        }

        // The splash's pictures step with the first track's progress; done, it goes and shows the dance floor.
        [Fact]
        public void SplashStepsWithThePlayersProgress()
        {
            GameObject floor = null;
            Play.Scene(Play.NewState(), canvas =>
            {
                Input.SetMouseButton(0, true);
                AndroidMediaDevice.Install();
                var camera = Scenes.Create("Main Camera", null, typeof(UnityEngine.Camera)).GetComponent<UnityEngine.Camera>();
                player = Scenes.BuildMedia(canvas);
                var avatar = Scenes.BuildAvatar(canvas);
                floor = Scenes.BuildFloor(canvas, camera, avatar, player);
                Scenes.BuildSplash(canvas, player, avatar.GenderSelector, floor.GetComponent<DanceAndMusicModeAdvancedController>());
            });
            Program.Click(Host.Find("Canvas/GenderSelector/Selector/Male"));
            string Shown() => string.Join(",", Enumerable.Range(1, 3).Where(i => Host.Find("Canvas/Splash/Picture" + i).activeSelf));

            Play.Until(() => player.Progress > 0.05f);
            Assert.Equal("1", Shown());
            Play.Until(() => player.Progress > 0.3f);
            Assert.Equal("2", Shown());
            Play.Until(() => player.Progress > 0.55f);
            Assert.Equal("3", Shown());
            Assert.False(floor.activeSelf);
            Play.Until(() => player.Progress >= 0.75f);
            Host.Step(1f / 30);
            Assert.Null(Host.Find("Canvas/Splash").GetComponent<DanceAndMusicSplash>());
            Assert.Null(Host.Find("Canvas/Splash/Picture3"));
            Assert.True(floor.activeSelf);

            // The avatar button opens the dressing room (its Button wired as the Player does), which stops the music.
            var controller = floor.GetComponent<DanceAndMusicModeAdvancedController>();
            Get<Button>(Ui + "AvatarOpen").onClick.AddListener(controller.GoToMyRoom);
            controller.GoToDanceFloor();
            Host.Step(1f / 30);
            Assert.False(controller.MyRoom.activeSelf);
            Click(Ui + "AvatarOpen");
            Assert.True(controller.MyRoom.activeSelf);
            Assert.Equal(MediaPlayerState.Stopped, player.State);
        }

        // The controls shrink after the pointer idles while playing, and come back when it is pressed.
        [Fact]
        public void ShrinksTheUiWhenIdleWhilePlaying()
        {
            Start(idle: true);
            Host.Run(2f);
            Assert.True(Host.Find(Ui + "Player/Maximized").activeSelf);
            Host.Run(1.5f);
            Assert.False(Host.Find(Ui + "Player/Maximized").activeSelf);
            Assert.True(Host.Find(Ui + "Player/Minimized").activeSelf);
            Click(Ui + "Player/Minimized/Maximize");
            Assert.True(Host.Find(Ui + "Player/Maximized").activeSelf);

            Click(Controls + "Play");
            Host.Run(5f);
            Assert.True(Host.Find(Ui + "Player/Maximized").activeSelf);
        }

        // The Player's tap holds the finger down for its frame, as on the device, so the idle time starts over.
        [Fact]
        public void TapCountsAsATouch()
        {
            Start(idle: true);
            Host.Run(2f);
            Program.Execute("click " + Controls + "Caption", TextWriter.Null);
            Host.Run(1.5f);
            Assert.True(Host.Find(Ui + "Player/Maximized").activeSelf);
        }

        // The countdown shows its sprites one a second, then hides.
        [Fact]
        public void CountsDown()
        {
            Start(false);
            var image = Get<Image>(Ui + "Countdown");
            Host.Step(0.1f);
            Assert.Equal("Count3", image.sprite.name);
            Assert.True(image.enabled);
            Host.Run(1f);
            Assert.Equal("Count2", image.sprite.name);
            Host.Run(1f);
            Assert.Equal("Count1", image.sprite.name);
            Host.Run(1f);
            Assert.False(image.enabled);
        }

        // The media store's test screen, a scene of its own, lists the device's music, each row captioned, and plays a
        // track by Android's MediaPlayer and by Unity.
        [Fact]
        public void MediaStoreTestScreenListsAndPlays()
        {
            Host.Reset(Assets, Play.NewState());
            Host.Platform = RuntimePlatform.Android;
            AndroidMediaDevice.Install();
            Scenes.RegisterFloorScenes();
            Application.LoadLevel("MediaStoreTest");
            Host.Step(Program.FrameTime);
            var screen = Get<AndroidMediaStoreTest>("Canvas/MediaStoreTest");
            Play.Until(() => screen.View.childCount == 3);
            var rows = screen.View.GetComponentsInChildren<PlaylistItemButton>();
            var items = rows.Select(b => (EmbeddedAudioItem)b.Item).ToList();
            Assert.Equal(new[] { "Midday Tone", "Sunrise Tone", "Sunset Tone" }, items.Select(i => i.Title));
            Assert.Equal(items.Select(i => i.Title + " / "), rows.Select(b => b.Caption.GetComponent<Text>().text));

            screen.Play(items[1]);
            Assert.Equal(Path.Combine(AndroidMediaDevice.MusicFolder, "01 Sunrise.wav"), AndroidMediaDevice.Playing);
            Assert.StartsWith("Play by Android: Sunrise Tone / content://media/external/audio/media/", screen.Text.text);

            screen.PlayByUnity(items[2]);
            Play.Until(() => screen.AudioSource.isPlaying);
            Assert.Equal(3.5f, screen.AudioSource.clip.length, 2);
            Assert.EndsWith("03 Sunset.wav", screen.Text.text);
        }
    }
}
