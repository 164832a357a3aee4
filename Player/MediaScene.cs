/*
 * Builds the media player's objects in code instead of loading them from saved scene data.
 * BuildMedia makes the player with three back-ends and the panel that drives it, then returns the
 * UniversalMediaPlayer; BuildSplash later takes that player as the splash's progress source.
 * BuildMediaStoreTest makes a separate test screen. Each builder keeps its roots inactive while it
 * adds components and fills their fields, and activates them only at the end, so the components
 * start with everything already wired. MediaPlaylistItem, MediaSlider and MediaClip are helpers
 * that the builders share.
 */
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
            // The root is kept inactive until the end because components added to an inactive
            // object run no Awake or OnEnable until it is activated. This way the fields set below
            // are in place when those methods do run.
            root.SetActive(false);
            var hub = root.AddComponent<UniversalMediaPlayer>();
            hub.Playlist = root.AddComponent<PlaylistTracker>();
            hub.PlayOnStart = true;

            var embedded = Create("EmbeddedAudioPlayer", root.transform).AddComponent<EmbeddedAudioPlayer>();
            // Nothing here adds the AudioSource or the evaluator, so GetComponent must find both
            // on the object once EmbeddedAudioPlayer is added. If either were missing, these
            // assignments would fail.
            embedded.GetComponent<AudioSource>().playOnAwake = false;
            embedded.GetComponent<EmbeddedAudioDanceSettingEvaluator>().SamplesPerBlock = 4096;
            // The folder item lists "jingle" in IncludingKeywords, which is the same word the
            // sub-item below carries in keywords.
            embedded.Items.Add(new EmbeddedAudioItem { title = "Jingles", artist = "Cyvanix", isFolder = true, IncludingKeywords = new[] { "jingle" } });
            embedded.SubItems.Add(new EmbeddedAudioItem { title = "Welcome Jingle", artist = "Cyvanix", keywords = new[] { "jingle" }, clip = MediaClip("Jingle") });

            var deviceObject = Create("DeviceMediaPlayer", root.transform);
            // This second EmbeddedAudioPlayer differs from the first by having a MediaStore, while
            // the first one is given its clip directly.
            var device = deviceObject.AddComponent<EmbeddedAudioPlayer>();
            device.GetComponent<AudioSource>().playOnAwake = false;
            device.GetComponent<EmbeddedAudioDanceSettingEvaluator>().SamplesPerBlock = 4096;
            device.MediaStore = deviceObject.AddComponent<AndroidMediaStore>();

            Create("FavoriteMediaPlayer", root.transform).AddComponent<FavoriteMediaPlayer>();

            var panel = Ui("MediaPanel", canvas);
            // The panel also stays inactive while its children are built and wired.
            panel.SetActive(false);
            var switcher = panel.AddComponent<PlaylistSwitcher>();
            switcher.Player = hub;
            switcher.RefreshOnStart = true;
            var ui = panel.AddComponent<AutoUISwitcher>();
            ui.MediaPlayer = hub;
            // As with the audio components above, the PointerIdlingDetector is not added here, so
            // it must already be on the panel when this runs.
            panel.GetComponent<PointerIdlingDetector>().Duration = 3;

            var playerPanel = Ui("Player", panel.transform);
            // The casts to RectTransform need Ui to make objects that have a RectTransform,
            // because a plain Transform would throw here. The switcher gets this panel now and the
            // playlist panel further down, before either one is active.
            switcher.PlayerTransform = (RectTransform)playerPanel.transform;
            var maximized = Ui("Maximized", playerPanel.transform);
            ui.MaximizedPanel = maximized.transform;

            var caption = Ui("Caption", maximized.transform).AddComponent<CaptionPanel>();
            caption.player = hub;
            caption.ShowCurrentItem = true;
            Ui("Time", maximized.transform).AddComponent<MediaTimeIndicator>().Player = hub;
            var timePanel = Ui("TimeSliderPanel", maximized.transform);
            var timeSlider = MediaSlider(timePanel.transform, "TimeSlider").gameObject.AddComponent<MediaTimeSlider>();
            timeSlider.Player = hub;
            timeSlider.OpenablePanel = (RectTransform)timePanel.transform;

            // Step is -1 for Previous and 1 for Next. The Player of both buttons is set together
            // in the loop below, once both exist.
            ImageButton(maximized.transform, "Previous").gameObject.AddComponent<MediaMoveButton>().Step = -1;
            var play = ImageButton(maximized.transform, "Play").gameObject.AddComponent<MediaPlayButton>();
            play.Player = hub;
            play.Play = BlankSprite("Play");
            play.Pause = BlankSprite("Pause");
            ImageButton(maximized.transform, "Next").gameObject.AddComponent<MediaMoveButton>().Step = 1;
            // The true argument is needed because the whole panel is still inactive. Without it,
            // GetComponentsInChildren returns only components on active objects and would find no
            // buttons here.
            foreach (var move in maximized.GetComponentsInChildren<MediaMoveButton>(true))
            {
                move.Player = hub;
            }
            var repeat = ImageButton(maximized.transform, "Repeat").gameObject.AddComponent<MediaRepeatButton>();
            repeat.Player = hub;
            repeat.RepeatDisabled = BlankSprite("RepeatDisabled");
            repeat.RepeatOne = BlankSprite("RepeatOne");
            repeat.RepeatAll = BlankSprite("RepeatAll");
            ImageButton(maximized.transform, "Playlist").onClick.AddListener(switcher.Click);
            var minimize = ImageButton(maximized.transform, "Minimize");
            minimize.onClick.AddListener(ui.Minimize);
            ui.MinimizeButton = minimize.transform;

            var spectrum = Ui("Spectrum", maximized.transform).AddComponent<SpectrumPanel>();
            spectrum.Player = hub;
            spectrum.DisplaySamples = 32;
            // The bar is made with a null parent, so it is not one of the panel's children but a
            // separate object kept for the spectrum.
            spectrum.SliderPrefab = MediaSlider(null, "SpectrumBar");
            Host.RegisterResource("Media/SpectrumBar", spectrum.SliderPrefab.gameObject);

            var minimized = Ui("Minimized", playerPanel.transform);
            // Only the maximized view is active at first; the AutoUISwitcher holds both views and
            // the two buttons that swap between them.
            minimized.SetActive(false);
            ui.MinimizedPanel = minimized.transform;
            MediaSlider(minimized.transform, "Progress").gameObject.AddComponent<MediaProgressSlider>().Player = hub;
            var maximize = ImageButton(minimized.transform, "Maximize");
            maximize.onClick.AddListener(ui.Maximize);
            ui.MaximizeButton = maximize.transform;

            var playlistPanel = Ui("Playlist", panel.transform);
            switcher.PlaylistTransform = (RectTransform)playlistPanel.transform;
            var back = ImageButton(playlistPanel.transform, "Back").gameObject.AddComponent<MediaBackFolderButton>();
            back.Player = hub;
            back.PlaylistSwitcher = switcher;
            back.CanClosePlaylistFromRootFolder = true;
            var view = Ui("Items", playlistPanel.transform).AddComponent<PlaylistView>();
            view.Player = hub;
            view.PlaylistSwitcher = switcher;
            view.ItemButtonPrefab = MediaPlaylistItem();

            var countdown = Ui("Countdown", panel.transform).AddComponent<CountdownIndicator>();
            // The sprites are listed as Count3, Count2, Count1, counting down.
            countdown.Sprites = new List<Sprite> { BlankSprite("Count3"), BlankSprite("Count2"), BlankSprite("Count1") };
            countdown.PlayOnStart = true;

            ImageButton(panel.transform, "AvatarOpen").gameObject.AddComponent<AvatarOpenButton>().Player = hub;

            // Activation comes last and in this order: the player's objects wake before the
            // panel's, whose components all hold references to the hub.
            root.SetActive(true);
            panel.SetActive(true);
            return hub;
        }

        /// <summary>
        /// The media store's test screen, a development tool in a scene of its own: the device's music listed with the
        /// playlist's item button (its player has the favourites only, which the buttons add to), and the store's log.
        /// </summary>
        public static void BuildMediaStoreTest()
        {
            // Everything here is made at the scene root with null parents, since this screen lives
            // in a scene of its own rather than under BuildMedia's canvas.
            var player = Create("MediaPlayer", null).AddComponent<UniversalMediaPlayer>();
            player.Playlist = player.gameObject.AddComponent<PlaylistTracker>();
            Create("FavoriteMediaPlayer", player.transform).AddComponent<FavoriteMediaPlayer>();
            var canvas = Create("Canvas", null, typeof(RectTransform), typeof(Canvas));
            var storeTest = Ui("MediaStoreTest", canvas.transform);
            // As in BuildMedia, the screen stays inactive while it is wired and is activated at
            // the end of the method.
            storeTest.SetActive(false);
            var test = storeTest.AddComponent<AndroidMediaStoreTest>();
            test.Text = Ui("Log", storeTest.transform).AddComponent<Text>();
            test.AudioSource = storeTest.AddComponent<AudioSource>();
            test.AudioSource.playOnAwake = false;
            test.View = (RectTransform)Ui("View", storeTest.transform).transform;
            // This is a fresh item prefab. Because it is registered under its own instance ID, its
            // resource path differs from the one BuildMedia's prefab uses.
            var storeItem = MediaPlaylistItem();
            storeItem.Player = player;
            test.ItemPrefab = (RectTransform)storeItem.transform;
            // Unity's UI gets pointer input only through an EventSystem in the scene, so without
            // this object the item buttons could not be clicked.
            Create("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem));
            storeTest.SetActive(true);
        }

        /// <summary>
        /// The splash over the "Main" scene ("Splash" under the canvas): its pictures step with the first track's
        /// progress, and when it is done it shows the dance floor, which waits under it, once the avatar is made.
        /// </summary>
        public static void BuildSplash(Transform canvas, UniversalMediaPlayer player, GenderSelector genderSelector, DanceAndMusicModeAdvancedController controller)
        {
            var go = Ui("Splash", canvas);
            go.SetActive(false);
            var splash = go.AddComponent<DanceAndMusicSplash>();
            splash.ProgressProvider = player;
            splash.GenderSelector = genderSelector;
            splash.Controller = controller;
            splash.Items = new List<SplashItem>();
            // Three pictures are made, Picture1 to Picture3 with the sprites Splash1 to Splash3.
            // StartTime is i * 0.5, so they get 0, 0.5 and 1.
            for (var i = 0; i < 3; i++)
            {
                var content = Ui("Picture" + (i + 1), go.transform);
                content.AddComponent<Image>().sprite = BlankSprite("Splash" + (i + 1));
                splash.Items.Add(new SplashItem { Content = (RectTransform)content.transform, StartTime = i * 0.5f });
            }
            // The controller's object is switched off so the dance floor stays hidden under the
            // splash. The controller must already exist when this is called, because its
            // gameObject is used here.
            controller.gameObject.SetActive(false);
            go.SetActive(true);
        }

        // The playlist's item button, a prefab: thumbnail, caption, favourite add and remove, and move up and down.
        static PlaylistItemButton MediaPlaylistItem()
        {
            // The button is made with a null parent so it stands alone as a prefab. Its parts are
            // its children, and their clicks go straight to the PlaylistItemButton's own methods.
            var button = ImageButton(null, "PlaylistItem").gameObject.AddComponent<PlaylistItemButton>();
            button.Thumbnail = Ui("Thumbnail", button.transform).AddComponent<Image>();
            button.Caption = Ui("Caption", button.transform).AddComponent<CaptionPanel>();
            button.AddButton = ImageButton(button.transform, "Add");
            button.AddButton.onClick.AddListener(button.AddToFavorite);
            button.RemoveButton = ImageButton(button.transform, "Remove");
            button.RemoveButton.onClick.AddListener(button.RemoveFromFavorite);
            button.MovePanel = (RectTransform)Ui("Move", button.transform).transform;
            ImageButton(button.MovePanel, "Up").onClick.AddListener(button.MoveUp);
            ImageButton(button.MovePanel, "Down").onClick.AddListener(button.MoveDown);
            // The instance ID gives each button made a resource path of its own, so the two
            // builders' calls use different paths.
            Host.RegisterResource("Media/PlaylistItem" + button.GetInstanceID(), button.gameObject);
            return button;
        }

        // A slider as Unity's UI menu makes it: a background, and the fill under "Fill Area/Fill".
        static Slider MediaSlider(Transform parent, string name)
        {
            var go = Ui(name, parent);
            ((RectTransform)go.transform).sizeDelta = new Vector2(160, 20);
            Ui("Background", go.transform).AddComponent<Image>();
            // The fill sits two levels down, under Fill Area, the same nesting that Unity's own
            // slider uses.
            var fill = Ui("Fill", Ui("Fill Area", go.transform).transform);
            fill.AddComponent<Image>();
            var slider = go.AddComponent<Slider>();
            // Slider resizes fillRect to show its value. Without it, the slider would still hold a
            // value but show no fill.
            slider.fillRect = (RectTransform)fill.transform;
            return slider;
        }

        // The app's own music, an audio asset of the project (Assets/Music), imported as the editor does.
        static AudioClip MediaClip(string name)
        {
            // For "Jingle" the file read is Application.dataPath/Music/Jingle.wav, loaded through
            // a file URL, so only .wav files are looked for.
            return new WWW("file://" + System.IO.Path.Combine(Application.dataPath, "Music", name + ".wav")).audioClip;
        }
    }
}
