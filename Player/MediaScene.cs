using System.Collections.Generic;
using Cyvanix.Dornetro;
using Cyvanix.Dornetro.DanceAndMusic;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Cyvanix.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The media player's part of the "Main" scene: the player ("MediaPlayer": the UniversalMediaPlayer with its
        /// back-ends: the app's embedded music, the device's music through the media store, the favourites) and its
        /// UI under the canvas ("MediaPanel": transport, time, caption, spectrum, playlist, idle minimising,
        /// countdown, avatar button). Fields are set as the inspector would; the objects wake when built. Returns the
        /// player, for the parts that wire to it.
        /// </summary>
        public static UniversalMediaPlayer BuildMedia(Transform canvas)
        {
            var root = new GameObject("MediaPlayer");
            root.SetActive(false);
            var hub = root.AddComponent<UniversalMediaPlayer>();
            hub.Playlist = root.AddComponent<PlaylistTracker>();
            hub.PlayOnStart = true;

            var embedded = MediaChild(root.transform, "EmbeddedAudioPlayer").AddComponent<EmbeddedAudioPlayer>();
            embedded.GetComponent<AudioSource>().playOnAwake = false;
            embedded.GetComponent<EmbeddedAudioDanceSettingEvaluator>().SamplesPerBlock = 4096;
            embedded.Items.Add(new EmbeddedAudioItem { title = "Jingles", artist = "Cyvanix", isFolder = true, IncludingKeywords = new[] { "jingle" } });
            embedded.SubItems.Add(new EmbeddedAudioItem { title = "Welcome Jingle", artist = "Cyvanix", keywords = new[] { "jingle" }, clip = MediaClip("Jingle") });

            var deviceObject = MediaChild(root.transform, "DeviceMediaPlayer");
            var device = deviceObject.AddComponent<EmbeddedAudioPlayer>();
            device.GetComponent<AudioSource>().playOnAwake = false;
            device.GetComponent<EmbeddedAudioDanceSettingEvaluator>().SamplesPerBlock = 4096;
            device.MediaStore = deviceObject.AddComponent<AndroidMediaStore>();

            MediaChild(root.transform, "FavoriteMediaPlayer").AddComponent<FavoriteMediaPlayer>();

            var panel = MediaUi(canvas, "MediaPanel");
            panel.SetActive(false);
            var switcher = panel.AddComponent<PlaylistSwitcher>();
            switcher.Player = hub;
            switcher.RefreshOnStart = true;
            var ui = panel.AddComponent<AutoUISwitcher>();
            ui.MediaPlayer = hub;
            panel.GetComponent<PointerIdlingDetector>().Duration = 3;

            var playerPanel = MediaUi(panel.transform, "Player");
            switcher.PlayerTransform = (RectTransform)playerPanel.transform;
            var maximized = MediaUi(playerPanel.transform, "Maximized");
            ui.MaximizedPanel = maximized.transform;

            var caption = MediaUi(maximized.transform, "Caption").AddComponent<CaptionPanel>();
            caption.player = hub;
            caption.ShowCurrentItem = true;
            MediaUi(maximized.transform, "Time").AddComponent<MediaTimeIndicator>().Player = hub;
            var timePanel = MediaUi(maximized.transform, "TimeSliderPanel");
            var timeSlider = MediaSlider(timePanel.transform, "TimeSlider").gameObject.AddComponent<MediaTimeSlider>();
            timeSlider.Player = hub;
            timeSlider.OpenablePanel = (RectTransform)timePanel.transform;

            MediaButton(maximized.transform, "Previous").gameObject.AddComponent<MediaMoveButton>().Step = -1;
            var play = MediaButton(maximized.transform, "Play").gameObject.AddComponent<MediaPlayButton>();
            play.Player = hub;
            play.Play = MediaSprite("Play");
            play.Pause = MediaSprite("Pause");
            MediaButton(maximized.transform, "Next").gameObject.AddComponent<MediaMoveButton>().Step = 1;
            foreach (var move in maximized.GetComponentsInChildren<MediaMoveButton>(true))
            {
                move.Player = hub;
            }
            var repeat = MediaButton(maximized.transform, "Repeat").gameObject.AddComponent<MediaRepeatButton>();
            repeat.Player = hub;
            repeat.RepeatDisabled = MediaSprite("RepeatDisabled");
            repeat.RepeatOne = MediaSprite("RepeatOne");
            repeat.RepeatAll = MediaSprite("RepeatAll");
            MediaButton(maximized.transform, "Playlist").onClick.AddListener(switcher.Click);
            var minimize = MediaButton(maximized.transform, "Minimize");
            minimize.onClick.AddListener(ui.Minimize);
            ui.MinimizeButton = minimize.transform;

            var spectrum = MediaUi(maximized.transform, "Spectrum").AddComponent<SpectrumPanel>();
            spectrum.Player = hub;
            spectrum.DisplaySamples = 32;
            spectrum.SliderPrefab = MediaSlider(null, "SpectrumBar");
            Host.RegisterResource("Media/SpectrumBar", spectrum.SliderPrefab.gameObject);

            var minimized = MediaUi(playerPanel.transform, "Minimized");
            minimized.SetActive(false);
            ui.MinimizedPanel = minimized.transform;
            MediaSlider(minimized.transform, "Progress").gameObject.AddComponent<MediaProgressSlider>().Player = hub;
            var maximize = MediaButton(minimized.transform, "Maximize");
            maximize.onClick.AddListener(ui.Maximize);
            ui.MaximizeButton = maximize.transform;

            var playlistPanel = MediaUi(panel.transform, "Playlist");
            switcher.PlaylistTransform = (RectTransform)playlistPanel.transform;
            var back = MediaButton(playlistPanel.transform, "Back").gameObject.AddComponent<MediaBackFolderButton>();
            back.Player = hub;
            back.PlaylistSwitcher = switcher;
            back.CanClosePlaylistFromRootFolder = true;
            var view = MediaUi(playlistPanel.transform, "Items").AddComponent<PlaylistView>();
            view.Player = hub;
            view.PlaylistSwitcher = switcher;
            view.ItemButtonPrefab = MediaPlaylistItem();

            var countdown = MediaUi(panel.transform, "Countdown").AddComponent<CountdownIndicator>();
            countdown.Sprites = new List<Sprite> { MediaSprite("Count3"), MediaSprite("Count2"), MediaSprite("Count1") };
            countdown.PlayOnStart = true;

            MediaButton(panel.transform, "AvatarOpen").gameObject.AddComponent<AvatarOpenButton>().Player = hub;

            // The media store's test screen, a development tool, hidden until something shows it.
            var storeTest = MediaUi(canvas, "MediaStoreTest");
            storeTest.SetActive(false);
            var test = storeTest.AddComponent<AndroidMediaStoreTest>();
            test.Text = MediaUi(storeTest.transform, "Log").AddComponent<Text>();
            test.AudioSource = storeTest.AddComponent<AudioSource>();
            test.AudioSource.playOnAwake = false;
            test.View = (RectTransform)MediaUi(storeTest.transform, "View").transform;
            var storeItem = MediaPlaylistItem();
            storeItem.Player = hub;
            test.ItemPrefab = (RectTransform)storeItem.transform;

            root.SetActive(true);
            panel.SetActive(true);
            return hub;
        }

        /// <summary>
        /// The splash over the "Main" scene ("Splash" under the canvas): its pictures step with the first track's
        /// progress, and when it is done it shows the dance floor, which waits under it, once the avatar is made.
        /// </summary>
        public static void BuildSplash(Transform canvas, UniversalMediaPlayer player, GenderSelector genderSelector, DanceAndMusicModeAdvancedController controller)
        {
            var go = MediaUi(canvas, "Splash");
            go.SetActive(false);
            var splash = go.AddComponent<DanceAndMusicSplash>();
            splash.ProgressProvider = player;
            splash.GenderSelector = genderSelector;
            splash.Controller = controller;
            splash.Items = new List<SplashItem>();
            for (var i = 0; i < 3; i++)
            {
                var content = MediaUi(go.transform, "Picture" + (i + 1));
                content.AddComponent<Image>().sprite = MediaSprite("Splash" + (i + 1));
                splash.Items.Add(new SplashItem { Content = (RectTransform)content.transform, StartTime = i * 0.5f });
            }
            controller.gameObject.SetActive(false);
            go.SetActive(true);
        }

        // The playlist's item button, a prefab: thumbnail, caption, favourite add and remove, and move up and down.
        static PlaylistItemButton MediaPlaylistItem()
        {
            var button = MediaButton(null, "PlaylistItem").gameObject.AddComponent<PlaylistItemButton>();
            button.Thumbnail = MediaUi(button.transform, "Thumbnail").AddComponent<Image>();
            button.Caption = MediaUi(button.transform, "Caption").AddComponent<CaptionPanel>();
            button.AddButton = MediaButton(button.transform, "Add");
            button.AddButton.onClick.AddListener(button.AddToFavorite);
            button.RemoveButton = MediaButton(button.transform, "Remove");
            button.RemoveButton.onClick.AddListener(button.RemoveFromFavorite);
            button.MovePanel = (RectTransform)MediaUi(button.transform, "Move").transform;
            MediaButton(button.MovePanel, "Up").onClick.AddListener(button.MoveUp);
            MediaButton(button.MovePanel, "Down").onClick.AddListener(button.MoveDown);
            Host.RegisterResource("Media/PlaylistItem" + button.GetInstanceID(), button.gameObject);
            return button;
        }

        static GameObject MediaChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject MediaUi(Transform parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        static Button MediaButton(Transform parent, string name)
        {
            var go = MediaUi(parent, name);
            var button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            return button;
        }

        // A slider as Unity's UI menu makes it: a background, and the fill under "Fill Area/Fill".
        static Slider MediaSlider(Transform parent, string name)
        {
            var go = MediaUi(parent, name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(160, 20);
            MediaUi(go.transform, "Background").AddComponent<Image>();
            var fill = MediaUi(MediaUi(go.transform, "Fill Area").transform, "Fill");
            fill.AddComponent<Image>();
            var slider = go.AddComponent<Slider>();
            slider.fillRect = (RectTransform)fill.transform;
            return slider;
        }

        static Sprite MediaSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // The app's own music, an audio asset of the project (Assets/Music), imported as the editor does.
        static AudioClip MediaClip(string name)
        {
            return new WWW("file://" + System.IO.Path.Combine(Application.dataPath, "Music", name + ".wav")).audioClip;
        }
    }
}
