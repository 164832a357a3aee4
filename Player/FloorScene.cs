/*
 * Registers the demo selector, shader tester and media store test scenes with the host, and builds
 * the dance floor part of the main scene. BuildFloor adds a dressing state to the avatar's
 * automaton and fits framing, touch input, walking, physics and reparenting to the avatar. It
 * hangs the mode controllers, room, stage, dance camera, snapshot and menus under an inactive
 * "Floor" root that is switched on last. The Floor* helpers each build one repeated piece. The
 * other builders follow the same order: inactive root, wired fields, registered prefabs,
 * activation.
 */
using System;
using System.Collections.Generic;
using Cyvanix.Dornetro;
using Cyvanix.Dornetro.DanceAndMusic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Image = UnityEngine.UI.Image;

namespace Cyvanix.Player
{
    public static partial class Scenes
    {
        /// <summary>The demo selector's own scene and those of the tools it lists: the shader tester, the media store's test screen.</summary>
        public static void RegisterFloorScenes()
        {
            // These names must match the Level values of the demo selector's buttons, which open
            // them.
            Host.RegisterScene("DemoSelector", BuildDemoSelector);
            Host.RegisterScene("ShaderTester", BuildShaderTester);
            Host.RegisterScene("MediaStoreTest", BuildMediaStoreTest);
        }

        static Button FloorButton(string name, Transform parent, params UnityEngine.Events.UnityAction[] onClick)
        {
            // The label reads the object's name, so the share button shows "ShareButton".
            var button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            Ui("Text", button.transform, typeof(Text)).GetComponent<Text>().text = name;
            // Listeners run in argument order; for the share button the snapshot is shared and
            // closed before the panel hides.
            foreach (var i in onClick)
                button.onClick.AddListener(i);
            return button;
        }

        static Sprite FloorSprite(string name, Color color)
        {
            // Uses a 1×1 pixel area at the texture's bottom-left with the pivot in its middle; the
            // sprite's name is the given text, such as "Let's dance".
            var sprite = Sprite.Create(color.ToTexture2D(), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static void FloorParameter(Automaton automaton, string name, AutomatonParameterType type)
        {
            // Adds the parameter only when it is missing, so an existing parameter keeps its type
            // and repeat calls change nothing.
            if (automaton.GetParameter(name) == null)
                automaton.Parameters.Add(new AutomatonParameter { Name = name, Type = type });
        }

        static AutomatonTransition FloorTransition(string next, bool dress)
        {
            // Name and Next are both the target state's name, with a 0.3 duration.
            var transition = new AutomatonTransition { Name = next, Next = next, Duration = 0.3f };
            // Passes only when "Dress" equals the given value; FloorTransition(x, true) needs
            // Dress to be set.
            transition.Conditions.Add(new AutomatonCondition { Type = AutomatonConditionType.Boolean, Parameter = "Dress", Value = dress });
            return transition;
        }

        static RigidBody FloorBody(string bone, MoveStyle style, string semantics, Shape shape, Vector3 center, Vector3 size)
        {
            // The body, its bone and its single collider all carry the bone's name, and
            // FloorJoint's BodyA and BodyB use those names.
            return new RigidBody { Name = bone, Bone = bone, MoveStyle = style, Semantics = semantics, Colliders = new List<Dornetro.Collider> { new Dornetro.Collider { Name = bone, Shape = shape, Center = center, Size = size } } };
        }

        static Dornetro.Joint FloorJoint(string a, string b, float twist, float swing)
        {
            // Twist is limited symmetrically and both swings share one limit. Example:
            // FloorJoint("Spine", "Head", 20, 30) is named "Spine-Head", with twist from −20 to 20
            // and both swings at 30.
            return new Dornetro.Joint { Name = a + "-" + b, BodyA = a, BodyB = b, Axis0 = Vector3.right, Axis1 = Vector3.up, LowTwist = new JointLimit { Limit = -twist }, HighTwist = new JointLimit { Limit = twist }, Swing1 = new JointLimit { Limit = swing }, Swing2 = new JointLimit { Limit = swing } };
        }

        /// <summary>
        /// The dance floor's part of the "Main" scene: the dressing room and dance floor switch ("Floor": MyRoom,
        /// Stage, Background, the snapshot camera, graphics settings, screen orientation), the main camera's framing
        /// and effects, the avatar's walking, physics, ragdoll switch and reparenting, and the UI under the canvas
        /// ("FloorUI": touch panel, headers, menu, snapshot panel, debug log). Fields are set as the inspector
        /// would. Takes the main camera, the avatar's parts, the media player and the dance's synchronizer it wires to
        /// (the dance camera runs through the dance's content). Returns the mode controllers' object ("Floor/Modes"),
        /// which the splash keeps off until it is done.
        /// </summary>
        public static GameObject BuildFloor(Transform canvas, UnityEngine.Camera mainCamera, AvatarParts avatarParts, UniversalMediaPlayer player, DanceOnMediaSynchronizer synchronizer = null)
        {
            var floor = Create("Floor", null);
            // Inactive until the end, so the components added to it wake only after their fields
            // are wired.
            floor.SetActive(false);
            var avatar = avatarParts.Document;
            var body = avatar.gameObject;
            // Reuses an automaton already on the avatar, or adds one.
            var automaton = body.GetComponent<DornetroAutomaton>() ?? body.AddComponent<DornetroAutomaton>();
            FloorParameter(automaton.Automaton, "Horizontal", AutomatonParameterType.Float);
            FloorParameter(automaton.Automaton, "Vertical", AutomatonParameterType.Float);
            FloorParameter(automaton.Automaton, "Movement", AutomatonParameterType.Float);
            FloorParameter(automaton.Automaton, "Dress", AutomatonParameterType.Boolean);
            // The avatar stands idle in the dressing room while "Dress" is set.
            if (!automaton.Automaton.States.Exists(i => i.Name == "Dress"))
            {
                // The check above keeps a second build from adding Dress twice. The default state
                // serves as standby: it goes to Dress while Dress is true, and Dress goes back to
                // it while Dress is false.
                var standby = automaton.Automaton.DefaultState;
                var dress = new AutomatonState { Name = "Dress", AnimationLink = new Guid("da561990-facf-7ccb-5aae-9a14dc1cbe62") };
                dress.Transitions.Add(FloorTransition(standby.Name, false));
                standby.Transitions.Add(FloorTransition("Dress", true));
                automaton.Automaton.States.Add(dress);
                // In the room too the avatar walks while Movement is over the walk threshold, and stands back when it stops.
                var walk = automaton.Automaton.States.Find(i => i.Name == "WalkForward");
                // Only when a WalkForward state exists; otherwise Dress has just its way back to
                // standby.
                if (walk != null)
                {
                    dress.Transitions.Add(DanceTransition(walk.Name, AutomatonFunction.GreaterThan));
                    // Leaves the walk for Dress only when DanceTransition's condition holds and
                    // Dress is still set; the throwaway FloorTransition lends just its Dress-true
                    // condition.
                    var back = DanceTransition(dress.Name, AutomatonFunction.LessEqual);
                    back.Conditions.AddRange(FloorTransition(dress.Name, true).Conditions);
                    // Placed at the head of the walk's transitions, ahead of those it already had.
                    walk.Transitions.Insert(0, back);
                }
            }

            // The camera frames the whole body, the face or the floor; double taps on the spine or head sensors pick them.
            var framing = mainCamera.gameObject.AddComponent<AspectCameraController>();
            framing.AvatarAspect = avatarParts.AvatarAspect;
            framing.TransitionSensibility = 5;
            // Order matters: Settings[0] (Body) gives the main camera's start framing and
            // Settings[2] (Floor) the dance camera's rest place, so reordering moves both.
            framing.Settings = new List<AspectCameraSetting>
            {
                new AspectCameraSetting { Name = "Body", KeywordsGroups = new List<string> { "@view.home", "@view.home.items", "@favorites", "aspect,category", "aspect,tops", "aspect,bottoms" }, Position = new Vector3(0, 0.9f, -3.5f), FieldOfView = 35, SensorBone = "Spine", SensorCenter = new Vector3(0, 0.2f, 0), SensorRadius = 0.35f },
                new AspectCameraSetting { Name = "Face", KeywordsGroups = new List<string> { "aspect,hair", "aspect,eyes", "aspect,glasses" }, Position = new Vector3(0, 1.55f, -1.2f), FieldOfView = 25, SensorBone = "Head", SensorCenter = new Vector3(0, 0.1f, 0), SensorRadius = 0.15f },
                new AspectCameraSetting { Name = "Floor", KeywordsGroups = new List<string> { "@dance.floor" }, Position = new Vector3(0, 1, -6), FieldOfView = 40 },
            };
            // The camera starts at the Body framing: position (0, 0.9, -3.5) and field of view 35.
            mainCamera.transform.localPosition = framing.Settings[0].Position;
            mainCamera.fieldOfView = framing.Settings[0].FieldOfView;
            var twirl = mainCamera.gameObject.AddComponent<Twirl>();
            // Shader.Find returns null for a shader that is not in the build. Both effects start
            // disabled until a menu toggle switches them.
            twirl.shader = Shader.Find("Hidden/Twirt Effect Shader");
            twirl.enabled = false;
            var vortex = mainCamera.gameObject.AddComponent<Vortex>();
            vortex.shader = Shader.Find("Hidden/Twist Effect");
            vortex.enabled = false;

            var ui = Ui("FloorUI", canvas);
            // The touch panel first, so that its drag is in the parameters before the mover reads them.
            var touch = Ui("TouchPanel", ui.transform, typeof(Image));
            var sensors = touch.AddComponent<CameraTouchSensorPanel>();
            sensors.Document = avatar;
            sensors.AspectCameraController = framing;
            // The avatar touch panel writes to the same automaton the mover reads.
            touch.AddComponent<AvatarTouchPanel>().Automaton = automaton;

            // The avatar walks in the dressing room: touches and drags become Horizontal and Vertical (no keyboard on the phone).
            var bridge = body.AddComponent<DornetroInputParameterBridge>();
            bridge.AxesEnabled = false;
            bridge.BottonsEnabled = false;
            body.AddComponent<DornetroAutomatonParameterProcessor>();
            // The same mover is later handed to the mode controller as AvatarMover.
            var mover = body.AddComponent<DornetroMover>();
            // Nothing here collides, so there is no floor to stand on.
            mover.UseGravity = false;
            var physics = body.AddComponent<DornetroPhysics>();
            physics.Avatar = body;
            // Only Spine is Kinematic, with "stiff" semantics. The head and elbows are Physic
            // "ragdoll" bodies, and the hands are Physic with empty semantics.
            physics.RigidBodies = new List<RigidBody>
            {
                FloorBody("Spine", MoveStyle.Kinematic, "stiff", Shape.Capsule, new Vector3(0, 0.2f, 0), new Vector3(0.15f, 0.5f, 0)),
                FloorBody("Head", MoveStyle.Physic, "ragdoll", Shape.Sphere, new Vector3(0, 0.1f, 0), new Vector3(0.12f, 0, 0)),
                FloorBody("ElbowLeft", MoveStyle.Physic, "ragdoll", Shape.Capsule, new Vector3(0.12f, 0, 0), new Vector3(0.05f, 0.3f, 0)),
                FloorBody("ElbowRight", MoveStyle.Physic, "ragdoll", Shape.Capsule, new Vector3(-0.12f, 0, 0), new Vector3(0.05f, 0.3f, 0)),
                FloorBody("HandLeft", MoveStyle.Physic, "", Shape.Box, Vector3.zero, new Vector3(0.08f, 0.03f, 0.05f)),
                FloorBody("HandRight", MoveStyle.Physic, "", Shape.Box, Vector3.zero, new Vector3(0.08f, 0.03f, 0.05f)),
            };
            // The joints form a tree rooted at Spine: the head and both elbows hang on Spine, and
            // each hand on its elbow. Every name used must match a body above.
            physics.Joints = new List<Dornetro.Joint> { FloorJoint("Spine", "Head", 20, 30), FloorJoint("Spine", "ElbowLeft", 45, 60), FloorJoint("Spine", "ElbowRight", 45, 60), FloorJoint("ElbowLeft", "HandLeft", 30, 30), FloorJoint("ElbowRight", "HandRight", 30, 30) };
            // The document is handed the physics component built above.
            avatar.Physics = physics;
            body.AddComponent<RagdollSwitch>();
            // In the dressing room the left hand rests on the hip, and goes back to the wrist on leaving it.
            var reparenters = body.AddComponent<DornetroReparenters>();
            reparenters.EnterSettings.Add(new Reparenter { WhereAutomatonState = "Dress", Bone = "HandLeft", ParentBone = "HipLeft" });
            reparenters.LeaveSettings.Add(new Reparenter { WhereAutomatonState = "Dress", Bone = "HandLeft", ParentBone = "WristLeft" });

            var modesObject = Create("Modes", floor.transform);
            // Both controllers start in Dress mode: ModeOnStart here, StartupMode on the advanced
            // controller.
            var modes = modesObject.AddComponent<DanceAndMusicModeController>();
            modes.AvatarMover = mover;
            modes.ModeOnStart = DanceAndMusicMode.Dress;
            var controller = modesObject.AddComponent<DanceAndMusicModeAdvancedController>();
            controller.AspectListView = avatarParts.ListView;
            controller.DornetroAutomaton = automaton;
            controller.UniversalMediaPlayer = player;
            controller.DanceAndMusicModeController = modes;
            controller.AspectCameraController = framing;
            controller.StartupMode = DanceAndMusicMode.Dress;
            // One orientation controller on the floor root serves both the room's and the stage's
            // requests.
            var orientation = floor.AddComponent<ScreenOrientationController>();
            floor.AddComponent<AudioClipDuplicator>();

            var room = controller.MyRoom = Create("MyRoom", floor.transform);
            // The relay on the room is given the touch panel as its target.
            room.AddComponent<RelayFromEnabledToActive>().Target = touch;
            var portrait = room.AddComponent<ScreenOrientationRequest>();
            portrait.Controller = orientation;
            // The room asks for portrait only; the stage below allows any orientation.
            portrait.portraitOnly = true;
            var stage = controller.Stage = Create("Stage", floor.transform);
            // ShadowDistanceOverride is internal to the app: the scene names it as the editor does, by its script.
            stage.AddComponent(typeof(GraphicsSettings).Assembly.GetType("Cyvanix.Dornetro.ShadowDistanceOverride"));
            stage.AddComponent<EnableDisableChecker>();
            var rotating = stage.AddComponent<ScreenOrientationRequest>();
            rotating.Controller = orientation;
            rotating.portraitOnly = false;
            controller.Background = Create("Background", floor.transform);
            // On the dance floor a camera of its own follows the dancer in random strokes, over the main camera.
            var danceCamera = Create("DanceCamera", stage.transform, typeof(UnityEngine.Camera));
            // Its rest pose between songs, taken when it wakes: the floor framing's place.
            danceCamera.transform.localPosition = framing.Settings[2].Position;
            // Depth 1 makes it render after every camera of lower depth.
            danceCamera.GetComponent<UnityEngine.Camera>().depth = 1;
            var strokes = danceCamera.AddComponent<DornetroDanceCameraAnimationGenerator>();
            strokes.Target = avatar;
            // The synchronizer may be null, its default; the next-camera button below gets the
            // same provider.
            strokes.SectionProvider = synchronizer;
            strokes.DornetroSkeletonSetting = new DornetroSkeletonSetting();

            controller.MyRoomHeader = Ui("MyRoomHeader", ui.transform).transform;
            // Each header holds the button that leads to the other place: the room's leads to the
            // dance floor, the floor's back to the room.
            FloorButton("DanceFloorButton", controller.MyRoomHeader, controller.GoToDanceFloor);
            controller.DanceFloorHeader = Ui("DanceFloorHeader", ui.transform).transform;
            FloorButton("MyRoomButton", controller.DanceFloorHeader, controller.GoToMyRoom);
            // Built with no click listeners of its own; it shares the dance camera's generator and
            // section provider.
            var next = FloorButton("NextCameraButton", controller.DanceFloorHeader).gameObject.AddComponent<NextCameraButton>();
            next.SectionProvider = synchronizer;
            next.CameraAnimationGenerator = strokes;
            var message = Ui("Message", controller.DanceFloorHeader, typeof(Image)).AddComponent<MessageSelector>();
            // Each message is a single-color sprite named by its text.
            message.Messages = new List<Sprite> { FloorSprite("Let's dance", Color.red), FloorSprite("Shake it", Color.blue), FloorSprite("Show time", Color.yellow) };

            // The snapshot camera copies the main camera's view; its panel shows the picture to share or close.
            var shot = Create("SnapshotCamera", floor.transform, typeof(UnityEngine.Camera), typeof(AudioSource), typeof(AndroidActivity), typeof(AndroidGallery));
            // Disabled, so it does not render every frame alongside the main camera.
            shot.GetComponent<UnityEngine.Camera>().enabled = false;
            // Its sound does not play when it wakes.
            shot.GetComponent<AudioSource>().playOnAwake = false;
            var snapshot = shot.AddComponent<Snapshot>();
            snapshot.SourceCamera = mainCamera;
            var shotPanel = Ui("SnapshotPanel", ui.transform);
            snapshot.SnapshotPanel = shotPanel.transform;
            snapshot.SnapshotImage = Ui("SnapshotImage", shotPanel.transform, typeof(Image)).GetComponent<Image>();
            // The panel hides after sharing or closing, because its listener runs second.
            FloorButton("ShareButton", shotPanel.transform, snapshot.ShareAndClose, () => shotPanel.SetActive(false));
            FloorButton("CloseButton", shotPanel.transform, snapshot.Close, () => shotPanel.SetActive(false));
            // The snapshot panel starts hidden.
            shotPanel.SetActive(false);

            var menu = Ui("TopMenu", ui.transform);
            controller.TopMenu = menu.transform;
            // The menu button sits on the UI root, outside the menu it opens.
            FloorButton("MenuButton", ui.transform, () => menu.SetActive(true));
            // Capture runs first, then the menu closes.
            FloorButton("SnapshotButton", menu.transform, snapshot.Capture, () => menu.SetActive(false));
            FloorButton("CloseMenuButton", menu.transform, () => menu.SetActive(false));
            var graphics = floor.AddComponent<GraphicsSettings>();
            graphics.Settings = new List<BooleanGraphicsSettings>();
            // Each iteration gets a fresh foreach variable, so each toggle's lambda switches its
            // own effect.
            foreach (var effect in new MonoBehaviour[] { twirl, vortex })
            {
                // The type name ("Twirl" or "Vortex") names the toggle, its label and the settings
                // key suffix.
                var name = effect.GetType().Name;
                var toggle = Ui(name + "Toggle", menu.transform, typeof(Toggle)).GetComponent<Toggle>();
                Ui("Label", toggle.transform, typeof(Text)).GetComponent<Text>().text = name;
                var setting = toggle.gameObject.AddComponent<SettingToggle>();
                setting.GraphicsSettings = graphics;
                // The effect is switched first, then the setting records the value.
                toggle.onValueChanged.AddListener(i => effect.enabled = i);
                toggle.onValueChanged.AddListener(setting.UpdateValue);
                graphics.Settings.Add(new BooleanGraphicsSettings { KeySuffix = name, Component = effect, Toggle = setting });
            }

            // The on-screen log, on debug builds only.
            var debug = Ui("DebugMenu", ui.transform);
            // The whole debug menu is marked OnlyOnDebugBuild through its Optional component.
            debug.AddComponent<Optional>().OnlyOnDebugBuild = true;
            var logger = Ui("Log", debug.transform).AddComponent<Cyvanix.Dornetro.Logger>();
            logger.LogView = (RectTransform)logger.transform;
            logger.LogPanel = (RectTransform)Ui("Lines", logger.transform).transform;
            // The log line prefab is built without a parent and registered as "Floor/LogText".
            logger.LogTextPrefab = Ui("LogText", null, typeof(Text)).GetComponent<Text>();
            Host.RegisterResource("Floor/LogText", logger.LogTextPrefab.gameObject);
            FloorButton("LogButton", debug.transform, logger.ToggleVisible);

            // Activated last, once every field under the floor is wired.
            floor.SetActive(true);
            return modesObject;
        }

        /// <summary>
        /// The demo selector's scene: the menu of levels (kept across loads), its loading progress and back button.
        /// </summary>
        public static void BuildDemoSelector()
        {
            // The root carries the selector's camera and stays inactive until its fields are set.
            var root = Create("DemoSelector", null, typeof(UnityEngine.Camera));
            root.SetActive(false);
            var selector = root.AddComponent<DemoSelector>();
            selector.EventSystem = Create("EventSystem", root.transform, typeof(EventSystem)).GetComponent<EventSystem>();
            var canvas = Ui("Canvas", root.transform, typeof(Canvas));
            selector.Canvas = canvas.GetComponent<Canvas>();
            selector.ItemListView = (RectTransform)Ui("ItemListView", canvas.transform, typeof(ScrollRect)).transform;
            selector.ItemList = (RectTransform)Ui("ItemList", selector.ItemListView).transform;
            // ItemList, a child of ItemListView, is the content the ScrollRect moves.
            selector.ItemListView.GetComponent<ScrollRect>().content = selector.ItemList;
            selector.ProgressPanel = Ui("ProgressPanel", canvas.transform);
            selector.ProgressSlider = Ui("ProgressSlider", selector.ProgressPanel.transform, typeof(Slider)).GetComponent<Slider>();
            selector.BackButton = FloorButton("BackButton", canvas.transform, selector.GoBack);
            // The Level values are the scene names: "Main", and the "ShaderTester" and
            // "MediaStoreTest" builders registered above.
            selector.Buttons = new List<DemoSelector.Button>
            {
                new DemoSelector.Button { Name = "Dance and Music", Level = "Main", Description = "Dress the avatar and dance to the music." },
                new DemoSelector.Button { Name = "Shader Tester", Level = "ShaderTester", Description = "Try the shaders on a model and an image." },
                new DemoSelector.Button { Name = "Media Store Test", Level = "MediaStoreTest", Description = "List the device's music through the media store." },
            };

            // Built without a parent; its button calls the item's Click, and it is registered as
            // "DemoSelector/SelectorItem".
            var item = Ui("SelectorItem", null).AddComponent<SelectorItem>();
            item.Button = FloorButton("Button", item.transform, item.Click);
            item.Name = Ui("Name", item.transform, typeof(Text)).GetComponent<Text>();
            item.Descripton = Ui("Description", item.transform, typeof(Text)).GetComponent<Text>();
            Host.RegisterResource("DemoSelector/SelectorItem", item.gameObject);
            // The same object also becomes the selector's SelectorItemPrefab.
            selector.SelectorItemPrefab = item;
            root.SetActive(true);
        }

        /// <summary>The shader tester's scene: a model and an image, and one button per shader to put on both.</summary>
        public static void BuildShaderTester()
        {
            var tester = Create("ShaderTester", null, typeof(MeshFilter), typeof(MeshRenderer));
            tester.SetActive(false);
            // The mesh gets a shared material with the "Dornetro/Basic" shader.
            tester.GetComponent<MeshRenderer>().sharedMaterial = new UnityEngine.Material(Shader.Find("Dornetro/Basic"));
            var component = tester.AddComponent<ShaderTester>();
            // Shader.Find yields null for a shader that is not in the build, so the list can hold
            // nulls besides the explicit null at the end.
            foreach (var name in new[] { "Dornetro/Basic", "Dornetro/Unlit", "Unlit/Texture", "UI/Default" })
                component.Shaders.Add(Shader.Find(name));
            component.Shaders.Add(null);
            var canvas = Ui("Canvas", tester.transform, typeof(Canvas));
            component.ListView = (RectTransform)Ui("ListView", canvas.transform).transform;
            component.Image = Ui("Image", canvas.transform, typeof(Image)).GetComponent<Image>();
            // The image gets a "UI/Default" material of its own, apart from the mesh's.
            component.Image.material = new UnityEngine.Material(Shader.Find("UI/Default"));
            component.UnityVersion = Ui("UnityVersion", canvas.transform, typeof(Text)).GetComponent<Text>();
            component.AppVersion = Ui("AppVersion", canvas.transform, typeof(Text)).GetComponent<Text>();
            // The event system is created at the root, not under the tester.
            Create("EventSystem", null, typeof(EventSystem));

            // The shader button prefab is built without a parent, registered as
            // "ShaderTester/ShaderButton", and given to the tester.
            var button = Ui("ShaderButton", null, typeof(Image)).AddComponent<ShaderButton>();
            button.Text = Ui("Text", button.transform, typeof(Text)).GetComponent<Text>();
            Host.RegisterResource("ShaderTester/ShaderButton", button.gameObject);
            component.ShaderButtonPrefab = button.gameObject;
            tester.SetActive(true);
        }
    }
}
