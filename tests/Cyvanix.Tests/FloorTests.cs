/*
 * Drives the Player's floor scenes headless through the Host and Play harness. Each test starts
 * the Main scene on a per-instance state folder and, by default, taps the male gender button. It
 * then taps UI paths, runs frames and inspects the scene. Because the state folder survives, a
 * second Start behaves as a restart. The Unity collection keeps these tests from running in
 * parallel with one another.
 */
using System;
using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Image = UnityEngine.UI.Image;

namespace Cyvanix.Tests
{
    /// <summary>
    /// The dance floor (issue 7), on the floor's part of the Player's "Main" scene over the avatar's part and the sample
    /// repository, and the demo selector's and shader tester's scenes.
    /// </summary>
    [Collection("Unity")]
    public class FloorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own state folder.
        /// </summary>
        readonly string state = Play.NewState();
        /// <summary>
        /// Both fields are set inside the scene callback of Start, so they are null until it runs.
        /// </summary>
        AvatarParts avatar;
        UnityEngine.Camera camera;

        public void Dispose()
        {
            // Deletes the state folder recursively. The existence check covers tests that never
            // wrote it.
            if (Directory.Exists(state)) Directory.Delete(state, true);
        }

        /// <summary>Starts the floor as the Player does, with a male avatar dressed (the state folder survives a restart).</summary>
        void Start(bool dress = true)
        {
            // Build order matters: the floor is given the camera and the avatar, so both must
            // exist first.
            Play.Scene(state, canvas =>
            {
                AndroidGalleryDevice.Install();
                Scenes.RegisterFloorScenes();
                camera = Scenes.Create("Main Camera", null, typeof(UnityEngine.Camera)).GetComponent<UnityEngine.Camera>();
                avatar = Scenes.BuildAvatar(canvas);
                Scenes.BuildFloor(canvas, camera, avatar, null);
            });
            // One frame lets the scene start before the gender selector is inspected.
            Play.Frames(1);
            // A tap happens only when the selector is shown, and passing false skips it.
            if (dress && Host.Find("Canvas/GenderSelector/Selector").activeSelf)
                Click("Canvas/GenderSelector/Selector/Male");
        }

        static void Click(string path) => Play.Tap(Host.Find(path));

        /// <summary>
        /// Evaluated on every access, so it follows the avatar and document that the latest Start
        /// built.
        /// </summary>
        GameObject Body => avatar.Document.gameObject;
        DornetroAutomaton Automaton => Body.GetComponent<DornetroAutomaton>();
        AspectCameraController Framing => camera.GetComponent<AspectCameraController>();

        [Fact]
        public void DressingRoomAndDanceFloorSwitch()
        {
            Start();
            Assert.True(Host.Find("Floor/MyRoom").activeSelf);
            Assert.False(Host.Find("Floor/Stage").activeSelf);
            Assert.True(Host.Find("Canvas/FloorUI/TouchPanel").activeSelf);
            Assert.True(Body.GetComponent<DornetroMover>().enabled);
            Assert.True(Automaton.Automaton.GetParameter("Dress").BooleanValue);
            Assert.Equal("Dress", Automaton.Current.Name);
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            // The body is moved off the origin so that entering the stage can be shown to reset it
            // to zero.
            Body.transform.localPosition = new Vector3(1, 0, 2);
            var log = new StringWriter();
            var console = Host.Log;
            // Log output is captured to see the stage's enable message. The finally block restores
            // the console even if the tap throws.
            Host.Log = log;
            try
            {
                Click("Canvas/FloorUI/MyRoomHeader/DanceFloorButton");
            }
            finally
            {
                Host.Log = console;
            }
            Assert.Contains("OnEnable: Stage", log.ToString());

            Assert.False(Host.Find("Floor/MyRoom").activeSelf);
            Assert.True(Host.Find("Floor/Stage").activeSelf);
            Assert.True(Host.Find("Canvas/FloorUI/DanceFloorHeader").activeSelf);
            Assert.False(Host.Find("Canvas/FloorUI/MyRoomHeader").activeSelf);
            Assert.False(Host.Find("Canvas/FloorUI/TouchPanel").activeSelf);
            Assert.False(Body.GetComponent<DornetroMover>().enabled);
            Assert.Equal(Vector3.zero, Body.transform.localPosition);
            Assert.Equal("Floor", Framing.LastSetting.Name);
            Assert.False(Framing.FollowsFolderChanges);
            Assert.False(Automaton.Automaton.GetParameter("Dress").BooleanValue);
            Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            // The stage uses a shadow distance of 10.
            Assert.Equal(10f, QualitySettings.shadowDistance);
            Assert.NotNull(Host.Find("Canvas/FloorUI/DanceFloorHeader/Message").GetComponent<Image>().sprite);

            // Returning to the room must bring back the mover, the folder-following framing and
            // portrait orientation.
            Click("Canvas/FloorUI/DanceFloorHeader/MyRoomButton");

            Assert.True(Host.Find("Floor/MyRoom").activeSelf);
            Assert.True(Body.GetComponent<DornetroMover>().enabled);
            Assert.True(Framing.FollowsFolderChanges);
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        }

        /// <summary>Where the main camera shows a point of the world, in screen pixels.</summary>
        Vector2 ScreenPoint(Vector3 world)
        {
            var d = world - camera.transform.position;
            var h = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2((0.5f + d.x / d.z / (h * camera.aspect) / 2) * Screen.width, (0.5f + d.y / d.z / h / 2) * Screen.height);
        }

        void DoubleTap(Vector2 position)
        {
            // Invariant formatting keeps a dot as the decimal separator in the coordinates,
            // whatever the culture.
            Program.Execute(FormattableString.Invariant($"click Canvas/FloorUI/TouchPanel {position.x} {position.y} 2"), TextWriter.Null);
            // Sixty frames let the camera finish moving to its new framing.
            Play.Frames(60);
        }

        /// <summary>
        /// The first transform of that name anywhere under the body, at its world position.
        /// </summary>
        Vector3 Bone(string name) => Body.GetComponentsInChildren<Transform>().First(i => i.name == name).position;

        void OpenFolder(string name)
        {
            Play.Tap(Play.Button(avatar, name).gameObject);
        }

        // The Player's screen: the orientation first, then what is below the path (the rest of the line), with a camera's
        // field of view and where an object that is not UI stands.
        [Fact]
        public void ShowPrintsTheScreen()
        {
            Start();
            var output = new StringWriter();
            Program.Execute("show Main Camera", output);
            var lines = output.ToString().Split(Environment.NewLine);
            Assert.Equal("Screen Portrait", lines[0]);
            Assert.Equal("Main Camera [Camera fov 35, AspectCameraController, Twirl (off), Vortex (off)] at (0.0, 0.9, -3.5)", lines[1]);
        }

        [Fact]
        public void CameraFramesTheTappedBodyPartAndTheWardrobeFolder()
        {
            Start();
            // Sixty frames let the first framing settle before the pose is checked.
            Play.Frames(60);
            Assert.Equal("Body", Framing.LastSetting.Name);
            Assert.Equal(new Vector3(0, 0.9f, -3.5f), camera.transform.localPosition);
            Assert.Equal(5, Body.GetComponentsInChildren<AvatarBodyPartSensor>().First(i => i.name == "Face").gameObject.layer);

            // Aims 0.1 above the head bone, so the tap lands on the face sensor.
            DoubleTap(ScreenPoint(Bone("Head") + new Vector3(0, 0.1f, 0)));
            Assert.Equal("Face", Framing.LastSetting.Name);
            Assert.Equal(25f, camera.fieldOfView, 2);
            // The same part again goes back to the first setting, as does a tap on no part.
            DoubleTap(ScreenPoint(Bone("Head") + new Vector3(0, 0.1f, 0)));
            Assert.Equal("Body", Framing.LastSetting.Name);
            // Jumps to the second setting directly, then double-taps a corner away from the body.
            Framing.Switch(Framing.Settings[1]);
            DoubleTap(new Vector2(10, 10));
            Assert.Equal("Body", Framing.LastSetting.Name);
            // A single tap does nothing.
            ExecuteEvents.Execute(Host.Find("Canvas/FloorUI/TouchPanel"), new PointerEventData(EventSystem.current) { clickCount = 1, position = ScreenPoint(Bone("Head")) }, ExecuteEvents.pointerClickHandler);
            Assert.Equal("Body", Framing.LastSetting.Name);

            // Home keeps the body framing, and the Hair folder switches to the face framing.
            OpenFolder("Home");
            Assert.Equal("Body", Framing.LastSetting.Name);
            OpenFolder("Hair");
            Assert.Equal("Face", Framing.LastSetting.Name);
        }

        [Fact]
        public void SettingOfABoneTheAvatarLacksGetsNoSensor()
        {
            Start();
            Play.Frames(10);
            // The new setting names a bone the avatar lacks. The outfit change comes after it, so
            // the sensors are set up with it present.
            Framing.Settings.Add(new AspectCameraSetting { Name = "Tail", KeywordsGroups = new System.Collections.Generic.List<string>(), SensorBone = "Tail", SensorRadius = 0.3f });
            avatar.AvatarAspect.Apply(avatar.AvatarAspect.Registrar.Items.Single(i => i.Name == "Glasses"));
            Play.Frames(10);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AvatarBodyPartSensor>(), i => i.name == "Tail");
        }

        [Fact]
        public void AvatarWalksByDragAndTurnsByTouch()
        {
            Start();
            Play.Frames(10);
            var panel = Host.Find("Canvas/FloorUI/TouchPanel");
            // Dragging 100 pixels upward sets the Movement parameter above zero.
            Program.Drag(panel, new Vector2(0, 100));
            Assert.True(Automaton.Automaton.GetParameter("Movement").FloatValue > 0);
            Play.Frames(90);
            // Negative: the avatar walks towards the camera, and stops by drag.
            Assert.True(Body.transform.localPosition.z < -0.1f);
            // Once the drag ends the avatar stops, and it is not turned.
            Assert.Equal(0, Body.GetComponent<DornetroMover>().Velocity, 2);
            Assert.Equal(0f, Body.transform.localRotation.eulerAngles.y, 2);

            // One touch moving 30 pixels sideways. The expected turn of 30/30 = 1° means 30 pixels
            // per degree.
            Input.SetTouches(new Touch { deltaPosition = new Vector2(30, 0), tapCount = 1, phase = TouchPhase.Moved });
            Play.Frames(1);
            // With no arguments, SetTouches clears the touches for later frames.
            Input.SetTouches();
            Assert.Equal(30 / 30f, Body.transform.localRotation.eulerAngles.y, 2);
        }

        [Fact]
        public void TouchBeforeTheAutomatonIsSetUpWritesNothing()
        {
            Start();
            Play.Frames(10);
            var inner = Automaton.Automaton;
            // A null automaton stands for one not yet set up. The finally block puts the real one
            // back.
            Automaton.Automaton = null;
            var log = new StringWriter();
            var console = Host.Log;
            Host.Log = log;
            try
            {
                Input.SetTouches(new Touch { deltaPosition = new Vector2(30, 0), tapCount = 1, phase = TouchPhase.Moved });
                Play.Frames(1);
            }
            finally
            {
                Input.SetTouches();
                Host.Log = console;
                Automaton.Automaton = inner;
            }
            // Nothing is logged under the bridge's name, so the touch is ignored quietly.
            Assert.DoesNotContain("DornetroInputParameterBridge", log.ToString());
        }

        [Fact]
        public void PhysicsIsSetUpAndRagdollModesSwitch()
        {
            Start();
            Play.Frames(10);
            // A new outfit sets the physics up again on the new document.
            avatar.AvatarAspect.Apply(avatar.AvatarAspect.Registrar.Items.Single(i => i.Name == "Glasses"));
            Play.Frames(10);
            var head = Body.GetComponentsInChildren<DornetroRigidBody>().Single(i => i.name == "Head");
            var spine = Body.GetComponentsInChildren<DornetroRigidBody>().Single(i => i.name == "Spine");
            var hand = Body.GetComponentsInChildren<DornetroRigidBody>().Single(i => i.name == "HandLeft");
            // The test expects six rigid bodies after the outfit change.
            Assert.Equal(6, Body.GetComponentsInChildren<DornetroRigidBody>().Length);
            Assert.Equal(0.12f, head.GetComponentsInChildren<SphereCollider>().Single(i => i.name == "Collider [Head]").radius);
            // The head's joint hangs on the spine's body.
            Assert.Same(spine.GetComponent<Rigidbody>(), head.GetComponent<CharacterJoint>().connectedBody);
            Assert.NotNull(Body.transform.Find("Joints/[Spine]-[Head] Joint"));
            // Decorative physics with the automaton: only the parts of no kind move by physics.
            Assert.True(head.GetComponent<Rigidbody>().isKinematic);
            Assert.True(spine.GetComponent<Rigidbody>().isKinematic);
            Assert.False(hand.GetComponent<Rigidbody>().isKinematic);
            Assert.True(Automaton.Alive);

            // The grid command picks a ragdoll mode by its enum value. In Ragdoll mode every body
            // is driven by physics and the automaton stops.
            Program.Execute("grid " + (int)RagdollMode.Ragdoll, TextWriter.Null);
            Assert.False(head.GetComponent<Rigidbody>().isKinematic);
            Assert.False(spine.GetComponent<Rigidbody>().isKinematic);
            Assert.False(Automaton.Alive);
            // Setting the choice directly acts as picking Pause in the GUI. It takes effect on the
            // next frame.
            GUILayout.SelectionGridChoice = (int)RagdollMode.Pause;
            Play.Frames(1);
            Assert.True(hand.GetComponent<Rigidbody>().isKinematic);
            Assert.False(Automaton.Alive);

            // Destroyed components are gone only after a frame. The Joints container stays, but
            // empty.
            Body.RemovePhysics();
            Play.Frames(1);
            Assert.Empty(Body.GetComponentsInChildren<DornetroRigidBody>());
            Assert.Empty(Body.GetComponentsInChildren<Rigidbody>());
            Assert.Empty(Body.GetComponentsInChildren<CharacterJoint>());
            Assert.Equal(0, Body.transform.Find("Joints").childCount);
        }

        [Fact]
        public void RestartWithTheSavedLookSetsThePhysicsUpOnce()
        {
            Start();
            Play.Frames(10);
            // The saved look and the document's own load overlap at start: one set-up of the bodies comes of them.
            Start(false);
            Play.Frames(10);
            Assert.Equal(6, Body.GetComponentsInChildren<DornetroRigidBody>().Length);
        }

        [Fact]
        public void DressStateRestsTheHandOnTheHip()
        {
            Start();
            Play.Frames(10);
            // In the Dress state, HandLeft is reparented to HipLeft. Leaving for the stage returns
            // it to WristLeft.
            Assert.Equal("HipLeft", Body.GetComponentsInChildren<Transform>().First(i => i.name == "HandLeft").parent.name);
            Click("Canvas/FloorUI/MyRoomHeader/DanceFloorButton");
            Assert.Equal("Default", Automaton.Current.Name);
            Assert.Equal("WristLeft", Body.GetComponentsInChildren<Transform>().First(i => i.name == "HandLeft").parent.name);
        }

        [Fact]
        public void SnapshotIsCapturedAndSharedThroughTheGallery()
        {
            Start();
            Click("Canvas/FloorUI/MenuButton");
            Click("Canvas/FloorUI/TopMenu/SnapshotButton");
            Assert.False(Host.Find("Canvas/FloorUI/TopMenu").activeSelf);
            Assert.True(Host.Find("Canvas/FloorUI/SnapshotPanel").activeSelf);
            var sprite = Host.Find("Canvas/FloorUI/SnapshotPanel/SnapshotImage").GetComponent<Image>().sprite;
            Assert.Equal(1024, sprite.texture.width);
            // The snapshot camera renders only for the capture and is disabled afterwards.
            Assert.False(Host.Find("Floor/SnapshotCamera").GetComponent<UnityEngine.Camera>().enabled);

            Click("Canvas/FloorUI/SnapshotPanel/ShareButton");

            Assert.False(Host.Find("Canvas/FloorUI/SnapshotPanel").activeSelf);
            var file = Directory.GetFiles(Path.Combine(state, "Gallery")).Single();
            Assert.StartsWith("D&M", Path.GetFileName(file));
            // The file starts with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            Assert.Equal("Share using", AndroidGalleryDevice.Shared["chooser"]);
            Assert.Equal("image/png", AndroidGalleryDevice.Shared["type"]);
            // The gallery shares the picture by its content URI, here the first image.
            Assert.Equal(AndroidGalleryDevice.ImagesUri + "/1", AndroidGalleryDevice.Shared["android.intent.extra.STREAM"]);

            // A picture closed unshared goes nowhere.
            Click("Canvas/FloorUI/MenuButton");
            Click("Canvas/FloorUI/TopMenu/SnapshotButton");
            Click("Canvas/FloorUI/SnapshotPanel/CloseButton");
            Assert.False(Host.Find("Canvas/FloorUI/SnapshotPanel").activeSelf);
            Assert.Single(Directory.GetFiles(Path.Combine(state, "Gallery")));
            // Sharing after closing finds no picture, so no second file appears.
            Host.Find("Floor/SnapshotCamera").GetComponent<Snapshot>().Share();
            Assert.Single(Directory.GetFiles(Path.Combine(state, "Gallery")));
        }

        [Fact]
        public void SharingOffTheDeviceSavesNothing()
        {
            Start();
            var snapshot = Host.Find("Floor/SnapshotCamera").GetComponent<Snapshot>();
            // Off an Android device, sharing writes no gallery folder and leaves Shared null.
            Host.Platform = RuntimePlatform.WindowsEditor;
            snapshot.Capture();
            Play.Frames(5);
            snapshot.Share();
            Assert.False(Directory.Exists(Path.Combine(state, "Gallery")));
            Assert.Null(AndroidGalleryDevice.Shared);
        }

        [Fact]
        public void SnapshotOfItsSourceCameraLeavesTheViewAsItWas()
        {
            Start();
            var snapshot = Host.Find("Floor/SnapshotCamera").GetComponent<Snapshot>();
            var view = snapshot.GetComponent<UnityEngine.Camera>();
            view.enabled = true;
            // The snapshot uses its own camera as the source. Its aspect and enabled state must be
            // restored afterwards.
            snapshot.SourceCamera = view;
            var aspect = view.aspect;
            snapshot.Capture();
            Play.Frames(5);
            Assert.Equal(aspect, view.aspect);
            Assert.True(view.enabled);
        }

        /// <summary>
        /// The toggle named after the effect with Toggle appended, under the top menu.
        /// </summary>
        Toggle Effect(string name) => Host.Find("Canvas/FloorUI/TopMenu/" + name + "Toggle").GetComponent<Toggle>();

        [Fact]
        public void GraphicsSettingsAreSavedAndShownAfterARestart()
        {
            Start();
            Click("Canvas/FloorUI/MenuButton");
            Assert.False(Effect("Twirl").isOn);
            Click("Canvas/FloorUI/TopMenu/TwirlToggle");
            Click("Canvas/FloorUI/TopMenu/VortexToggle");
            Assert.True(camera.GetComponent<UnityStandardAssets.ImageEffects.Twirl>().enabled);
            // Preferences store 1 for an effect that is on.
            Assert.Equal(1, PlayerPrefs.GetInt("GraphicsSettings.Vortex"));

            // A restart on the same state loads both effects as on.
            Start();
            // Both loaded values stay, and the toggles show them.
            Assert.True(camera.GetComponent<UnityStandardAssets.ImageEffects.Twirl>().enabled);
            Assert.True(camera.GetComponent<UnityStandardAssets.ImageEffects.Vortex>().enabled);
            Assert.Equal(1, PlayerPrefs.GetInt("GraphicsSettings.Vortex"));
            Click("Canvas/FloorUI/MenuButton");
            Assert.True(Effect("Twirl").isOn);
            Assert.True(Effect("Vortex").isOn);
            Click("Canvas/FloorUI/TopMenu/TwirlToggle");
            Assert.False(camera.GetComponent<UnityStandardAssets.ImageEffects.Twirl>().enabled);
            // Turning Twirl off stores 0 and leaves Vortex at 1.
            Assert.Equal(0, PlayerPrefs.GetInt("GraphicsSettings.Twirl"));
            Assert.Equal(1, PlayerPrefs.GetInt("GraphicsSettings.Vortex"));
        }

        [Fact]
        public void DebugLogKeepsTheLastThreeLines()
        {
            Start();
            Assert.False(Host.Find("Canvas/FloorUI/DebugMenu").activeSelf);
            var logger = Host.Find("Canvas/FloorUI/DebugMenu/Log").GetComponent<Cyvanix.Dornetro.Logger>();
            // Four entries in all: a, b, the integer 3 and the exception's message. Only the last
            // three are shown, and the integer appears as "3".
            foreach (var i in new object[] { "a", "b", 3 })
                logger.Log(i);
            logger.LogException(new InvalidOperationException("d"));
            Play.Frames(1);
            Assert.Equal(new[] { "b", "3", "d" }, logger.LogPanel.GetComponentsInChildren<Text>(true).Select(i => i.text));
            logger.ToggleVisible();
            Assert.False(logger.gameObject.activeSelf);
            // Clear empties the panel, which is seen after a frame.
            logger.Clear();
            Play.Frames(1);
            Assert.Equal(0, logger.LogPanel.childCount);
        }

        [Fact]
        public void AudioClipIsDuplicatedAChunkPerFrame()
        {
            Start();
            // 1000 stereo sample frames make 2000 interleaved samples, a ramp from 0 up toward 1.
            var source = AudioClip.Create("tone", 1000, 2, 8000, false);
            source.SetData(Enumerable.Range(0, 2000).Select(i => i / 2000f).ToArray(), 0);
            AudioClip copy = null;
            // At 300 sample frames per chunk, 1000 take four chunks (300, 300, 300, 100). So the
            // callback has not fired after three frames but has after five.
            Host.Find("Floor").GetComponent<AudioClipDuplicator>().StartDuplicate(source, "copy", 300, i => copy = i);
            Play.Frames(3);
            Assert.Null(copy);
            Play.Frames(2);
            var samples = new float[2000];
            copy.GetData(samples, 0);
            // The copy must match the source sample for sample, keeping both channels.
            Assert.Equal(Enumerable.Range(0, 2000).Select(i => i / 2000f), samples);
            Assert.Equal(2, copy.channels);
        }

        [Fact]
        public void MipmapsOfATallTextureAverageTheirOwnRows()
        {
            // A 1×4 texture: two red rows, then two blue. Mip level 1 is 1×2, and each pixel
            // averages its own pair of rows, so it stays pure red or pure blue.
            var texture = new Texture2D(1, 4);
            texture.SetPixels(new[] { Color.red, Color.red, Color.blue, Color.blue });
            texture.ReplaceMipmaps();
            Assert.Equal(new[] { Color.red, Color.blue }, texture.GetPixels(1));
        }

        void StartDemos()
        {
            // Points the host at the project's Assets folder and this test's state folder.
            Host.Reset(Path.Combine(Program.FindRoot(), "Assets"), state);
            Scenes.RegisterFloorScenes();
            Host.RegisterScene("Demos", () =>
            {
                Scenes.BuildDemoSelector();
                // Adds a button for a level that is not registered, so it is missing from the
                // build.
                Host.Find("DemoSelector").GetComponent<DemoSelector>().Buttons.Add(new DemoSelector.Button { Name = "Motion Capture", Level = "MotionCapture", Description = "Record a dance." });
            });
            Application.LoadLevel("Demos");
            Play.Frames(2);
        }

        static GameObject Item(string name) => Host.Find("DemoSelector/Canvas/ItemListView/ItemList").GetComponentsInChildren<SelectorItem>().Single(i => i.Name.text == name).gameObject;

        [Fact]
        public void DemoSelectorOpensALevelAndGoesBack()
        {
            StartDemos();
            // The three built-in demos come first, then the added one.
            Assert.Equal(new[] { "Dance and Music", "Shader Tester", "Media Store Test", "Motion Capture" }, Host.Find("DemoSelector/Canvas/ItemListView/ItemList").GetComponentsInChildren<SelectorItem>().Select(i => i.Name.text));
            Assert.False(Host.Find("DemoSelector/Canvas/BackButton").activeSelf);

            Play.Tap(Item("Shader Tester").GetComponent<SelectorItem>().Button.gameObject);

            Assert.Equal("ShaderTester", Application.loadedLevelName);
            Assert.NotNull(Host.Find("ShaderTester"));
            Assert.False(Host.Find("DemoSelector/Canvas/ItemListView").activeSelf);
            Assert.False(Host.Find("DemoSelector/Canvas/ProgressPanel").activeSelf);
            Assert.True(Host.Find("DemoSelector/Canvas/BackButton").activeSelf);
            // While a demo level is shown, the selector's camera is off and only one event system
            // exists.
            Assert.False(Host.Find("DemoSelector").GetComponent<UnityEngine.Camera>().enabled);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<EventSystem>());

            Click("DemoSelector/Canvas/BackButton");

            // Going back unloads the shader tester and restores the list and the camera.
            Assert.Null(Host.Find("ShaderTester"));
            Assert.True(Host.Find("DemoSelector/Canvas/ItemListView").activeSelf);
            Assert.True(Host.Find("DemoSelector").GetComponent<UnityEngine.Camera>().enabled);
            Assert.False(Host.Find("DemoSelector/Canvas/BackButton").activeSelf);
        }

        [Fact]
        public void DemoSelectorDisablesALevelNotInTheBuild()
        {
            StartDemos();
            var item = Item("Motion Capture").GetComponent<SelectorItem>();
            // Tapping a missing level stays in Demos. It disables the button and writes a red note
            // in the description.
            Play.Tap(item.Button.gameObject);
            Assert.Equal("Demos", Application.loadedLevelName);
            Assert.False(item.Button.interactable);
            Assert.Equal("Not available in this build. This demo is not contained in Build Settings.", item.Descripton.text);
            Assert.Equal(Color.red, item.Descripton.color);
            Assert.True(Host.Find("DemoSelector/Canvas/ItemListView").activeSelf);
        }

        [Fact]
        public void ShaderTesterPutsTheChosenShaderOnTheModelAndTheImage()
        {
            Host.Reset(Path.Combine(Program.FindRoot(), "Assets"), state);
            Scenes.RegisterFloorScenes();
            Application.LoadLevel("ShaderTester");
            Play.Frames(2);
            var buttons = Host.Find("ShaderTester/Canvas/ListView").GetComponentsInChildren<ShaderButton>();
            // One button per shader, numbered, plus a last entry for no shader.
            Assert.Equal(new[] { "0: Dornetro/Basic", "1: Dornetro/Unlit", "2: Unlit/Texture", "3: UI/Default", "4: (None)" }, buttons.Select(i => i.Text.text));
            Assert.Equal(Application.unityVersion, Host.Find("ShaderTester/Canvas/UnityVersion").GetComponent<Text>().text);

            Play.Tap(buttons[1].gameObject);

            // The chosen shader goes on the model's first material and on the UI image.
            Assert.Equal("Dornetro/Unlit", Host.Find("ShaderTester").GetComponent<MeshRenderer>().materials[0].shader.name);
            Assert.Equal("Dornetro/Unlit", Host.Find("ShaderTester/Canvas/Image").GetComponent<Image>().material.shader.name);
        }

        /// <summary>
        /// True when some transform of the body lies within 15° of the camera's forward direction.
        /// </summary>
        bool LooksAtTheDancer(Transform camera) => Body.GetComponentsInChildren<Transform>().Min(i => Vector3.Angle(camera.forward, i.position - camera.position)) < 15;

        [Fact]
        public void DanceCameraFollowsTheDancerInStrokes()
        {
            Start();
            Click("Canvas/FloorUI/MyRoomHeader/DanceFloorButton");
            var dance = Host.Find("Floor/Stage/DanceCamera").transform;
            var start = dance.position;
            Play.Frames(60);
            // In sixty frames the dance camera moves away from its start.
            Assert.NotEqual(start, dance.position);
            Assert.True(LooksAtTheDancer(dance));
            // With no dance playing the button is on; it starts a new stroke, still looking at the dancer.
            var next = Host.Find("Canvas/FloorUI/DanceFloorHeader/NextCameraButton");
            Assert.True(next.GetComponent<Button>().interactable);
            var before = dance.position;
            Play.Tap(next);
            // The button starts a new stroke, so the camera jumps away from where it was.
            Assert.NotEqual(before, dance.position);
            Assert.True(LooksAtTheDancer(dance));
        }
    }
}
