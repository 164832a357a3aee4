/*
 * Checks the Dornetro animation stack end to end. Hand-built models and clips drive the samplers,
 * the sequencer's cross-fades and the dance generator's homing rules. The sample repository feeds
 * routine generation and lip-sync, and the Player's scene drives the automaton and the generated
 * dance on a live avatar. CreateModel, Clip and CreateDanceDocument build small inputs whose poses
 * can be worked out by hand, and LengthXZ and Degrees reduce transforms to the numbers the asserts
 * compare. Generator tests seed System.Random with 1 so a routine repeats run to run, and scene
 * tests step Host frame by frame until loading finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using Cyvanix.Player;
using UnityEngine;
using Xunit;
using Animation = Cyvanix.Dornetro.Animation;

namespace Cyvanix.Tests
{
    /// <summary>
    /// The Dornetro animation jobs (issue 5): the automaton and the generated dance on the avatar of the
    /// Player's "Main" scene, dance generation and lip-sync on the sample repository, and the rules they
    /// rest on with a small skeleton made here: a root "Spine" one unit up and a "Head".
    /// </summary>
    [Collection("Unity")]
    public class AnimationTests
    {
        /// <summary>
        /// Resolves a subfolder of the sample repository from the program root: aspect holds the
        /// bodies, and animation holds the clips with their registry.xml.
        /// </summary>
        static string Repository(string kind)
        {
            return Path.Combine(Program.FindRoot(), "Assets", "Dornetro", "Repository", kind);
        }

        /// <summary>
        /// The skeleton and mouth morphs of the sample male body.
        /// </summary>
        static Model SampleBody()
        {
            // The repository folder is passed along with the file path, and only the document's
            // first model is used.
            var model = DocumentZip.Load(Path.Combine(Repository("aspect"), "1f136dd2-5523-6032-338c-3addd3c35bc5.fren"), Repository("aspect")).Models[0];
            // Same ValidateBones then ResetBones order as CreateModel, run before any sampler
            // touches the model.
            model.ValidateBones();
            model.ResetBones();
            return model;
        }

        /// <summary>
        /// Every animation of the sample repository, as the automaton loads them for the generator.
        /// </summary>
        static Document SampleAnimations()
        {
            // Collects every registry item's clips into one empty document, keeping registry
            // order. Each file name is the item's Id plus Document.Extension, and an item holding
            // several animations adds all of them.
            var document = Document.CreateEmpty();
            foreach (var item in DocumentRegistryReader.Load(Path.Combine(Repository("animation"), "registry.xml")).Items)
            {
                document.Animations.AddRange(DocumentZip.Load(Path.Combine(Repository("animation"), item.Id + Document.Extension), Repository("animation")).Animations);
            }
            return document;
        }

        /// <summary>
        /// Spine's inverse bind pose places it at y = 1 and Head's at y = 1.5, so with ParentIndex
        /// 0 the head sits half a unit above its parent. The single Mouth_A morph is the target of
        /// SamplesMorphAndPositionKeys.
        /// </summary>
        static Model CreateModel()
        {
            var model = Model.CreateEmpty();
            model.Bones.Add(new Bone { Names = new Names("Spine", "背骨"), InverseBindPose = DualQuaternion.CreateFromPosition(new Vector3(0, -1, 0)) });
            model.Bones.Add(new Bone { Names = new Names("Head", null), ParentIndex = 0, InverseBindPose = DualQuaternion.CreateFromPosition(new Vector3(0, -1.5f, 0)) });
            model.Morphs.Add(new Morph { Names = new Names("Mouth_A", null) });
            model.ValidateBones();
            model.ResetBones();
            return model;
        }

        /// <summary>
        /// Carries all three samplers and a sequencer; the sample-body players elsewhere set only
        /// the parts their test reads.
        /// </summary>
        static AnimationPlayer CreatePlayer()
        {
            return new AnimationPlayer { Model = CreateModel(), AnimationSampler = new AnimationSampler(), MorphSampler = new MorphSampler(), Sequencer = new AnimationSequencer() };
        }

        /// <summary>
        /// Combines a turn of the given degrees about Unity's up axis with a position into one
        /// dual-quaternion key at the given time.
        /// </summary>
        static AnimationKey Key(float time, Vector3 position, float degrees)
        {
            return new AnimationKey { Time = time, Spatial = DualQuaternion.CreateFromRotationPosition(Quaternion.AngleAxis(degrees, Vector3.up), position) };
        }

        /// <summary>
        /// A clip whose Spine goes from rest to move and a turn of degrees about up.
        /// </summary>
        static Animation Clip(string name, float duration, MoveContext context, Vector3 move, float degrees = 0)
        {
            // Only Spine is keyed, from identity at 0 to the move and turn at duration. MorphItems
            // is an empty list rather than null, and a zero move with zero degrees gives a held
            // rest pose.
            return new Animation
            {
                Name = name,
                Duration = duration,
                MoveContext = context,
                Items = new List<AnimationTimeline<AnimationKey>>
                {
                    new AnimationTimeline<AnimationKey> { Name = "Spine", Items = new List<AnimationKey> { Key(0, Vector3.zero, 0), Key(duration, move, degrees) } },
                },
                MorphItems = new List<AnimationTimeline<MorphKey>>(),
            };
        }

        /// <summary>
        /// A dance library: open, close and middle moves, the turns and walks the generator asks
        /// for (forward is -z), and short steps for homing.
        /// </summary>
        static Document CreateDanceDocument(Vector3 openMove, Vector3 danceMove)
        {
            // Dance shifts the spine by danceMove over each 4-second note, so n Dance notes drift
            // n times that distance: six at half a unit give the 3 units
            // WalksHomeWhenDanceEndsFarAway checks.
            var document = Document.CreateEmpty();
            var a = document.Animations;
            a.Add(Clip("Open", 2, MoveContext.Open, openMove));
            a.Add(Clip("Close", 2, MoveContext.Close, Vector3.zero));
            a.Add(Clip("Dance", 4, MoveContext.Move | MoveContext.Free, danceMove));
            // TurnLeft keys the positive angle and TurnRight the same angle negated, each one
            // second long, for 45, 90, 135 and 180 degrees.
            foreach (var degrees in new[] { 45, 90, 135, 180 })
            {
                a.Add(Clip("TurnLeft" + degrees, 1, 0, Vector3.zero, degrees));
                a.Add(Clip("TurnRight" + degrees, 1, 0, Vector3.zero, -degrees));
            }
            // The walk clips carry no MoveContext flag and each advance half a unit along -z;
            // MissingWalkAnimationFailsGenerate shows that losing one of them stops Generate.
            a.Add(Clip("WalkStart", 1, 0, new Vector3(0, 0, -0.5f)));
            a.Add(Clip("WalkForward", 1, 0, new Vector3(0, 0, -0.5f)));
            a.Add(Clip("WalkEnd", 1, 0, new Vector3(0, 0, -0.5f)));
            // The four step clips, a quarter unit each along ±z and ±x, are the only clips flagged
            // Homing | Step.
            a.Add(Clip("StepForward", 1, MoveContext.Homing | MoveContext.Step, new Vector3(0, 0, -0.25f)));
            a.Add(Clip("StepBack", 1, MoveContext.Homing | MoveContext.Step, new Vector3(0, 0, 0.25f)));
            a.Add(Clip("StepLeft", 1, MoveContext.Homing | MoveContext.Step, new Vector3(-0.25f, 0, 0)));
            a.Add(Clip("StepRight", 1, MoveContext.Homing | MoveContext.Step, new Vector3(0.25f, 0, 0)));
            return document;
        }

        /// <summary>
        /// Measures on the floor plane only, so the spine's height of 1 never adds to a reading.
        /// </summary>
        static float LengthXZ(Vector3 v)
        {
            return (float)Math.Sqrt(v.x * v.x + v.z * v.z);
        }

        /// <summary>
        /// Gives the rotation angle in degrees as 2·acos|w|. Abs treats q and -q as the same turn,
        /// and Min keeps float error above 1 from making Acos return NaN. For example, a 90° turn
        /// about up has w ≈ 0.7071, giving 2 × 45 = 90.
        /// </summary>
        static float Degrees(Quaternion q)
        {
            return (float)(2 * Math.Acos(Math.Min(1, Math.Abs(q.w))) * 180 / Math.PI);
        }

        [Fact]
        public void GeneratesRoutineForTrackLength()
        {
            // This player has no Sequencer, and generation still succeeds.
            var player = new AnimationPlayer { Model = SampleBody(), AnimationSampler = new AnimationSampler(), MorphSampler = new MorphSampler() };
            var animations = SampleAnimations();
            var generator = new DanceSequenceGenerator(player, animations, new System.Random(1));
            // Settings reach the generator through ApplyTo here; the hand-built tests assign
            // TargetDuration directly.
            new DanceSequenceGeneratorSetting { TargetDuration = 60 }.ApplyTo(generator);

            // A SequenceAwaiter is passed here, while the hand-built tests pass null; Generate
            // accepts either.
            var sequence = generator.Generate("Random", new SequenceAwaiter());

            var notes = sequence.Notes;
            // The notes strictly between the opening note and the single Close note must all carry
            // dance contexts.
            var close = notes.FindIndex(i => i.MoveContext == MoveContext.Close);
            Assert.Equal(MoveContext.Open, notes[0].MoveContext);
            Assert.All(notes.Skip(1).Take(close - 1), i => Assert.Contains(i.MoveContext, new[] { MoveContext.Move, MoveContext.Stop, MoveContext.Start_Move, MoveContext.Free }));
            // The Close note must end within two seconds short of the 60-second target and never
            // past it.
            var end = notes[close].Offset + notes[close].Duration;
            Assert.InRange(end, 58, 60);
            // The repeat window starts at the Close note and spans its MainDuration, not its full
            // Duration.
            Assert.Equal(notes[close].Offset, sequence.RepeatStart);
            Assert.Equal(notes[close].Offset + notes[close].MainDuration, sequence.RepeatEnd, 4);
            // Notes hold the library's own Animation objects, matched by name, as Assert.Same
            // requires.
            Assert.All(notes, i => Assert.Same(animations.Animations.Find(a => a.Name == i.Name), i.Animation));
            // The whole sequence may run up to 10 seconds past the Close note's end, which leaves
            // room for notes that follow it.
            Assert.InRange(sequence.Duration, end, end + 10);
        }

        [Fact]
        public void WalksHomeWhenDanceEndsFarAway()
        {
            // Six moves of half a unit take the dancer 3 units forward: a half turn, a walk back, a
            // turn to the front and steps bring it home.
            var player = CreatePlayer();
            // Open moves nothing, so all the drift comes from the Dance notes.
            var generator = new DanceSequenceGenerator(player, CreateDanceDocument(Vector3.zero, new Vector3(0, 0, -0.5f)), new System.Random(1));
            // With this 30-second target and seed 1, the routine holds six Dance notes, as
            // asserted below.
            generator.TargetDuration = 30;

            var sequence = generator.Generate("Random", null);

            var names = sequence.Notes.Select(i => i.Name).ToList();
            var close = names.IndexOf("Close");
            Assert.Equal(6, names.Count(i => i == "Dance"));
            // After Close, the regex expects a half turn, a walk made of a start, at least one
            // forward and an end, a half turn back, and then any number of homing steps.
            Assert.Matches("^Turn(Left|Right)180,WalkStart,(WalkForward,)+WalkEnd,Turn(Left|Right)180(,Step[A-Za-z]+)*$", string.Join(",", names.Skip(close + 1)));
            // The Close note's Transform records where the dancer stands as it plays: 6 × 0.5 = 3
            // units out.
            Assert.Equal(3, LengthXZ(Helper.Translation(sequence.Notes[close].Transform.Value.AsMatrix)), 3);
            // GetSpineLastWorldTransform gives the spine's pose after the last note, and homing
            // must bring it within 0.3 of the origin on the floor plane.
            Assert.InRange(LengthXZ(Helper.Translation(sequence.GetSpineLastWorldTransform(player).AsMatrix)), 0, 0.3f);
        }

        [Fact]
        public void NoHomingStepInsideInnerZoneRadius()
        {
            // The open move leaves the dancer 1.17 from the start: inside the 1.2 radius, so the
            // step rate is 0, though 1.17 squared lies beyond the outer radius.
            var generator = new DanceSequenceGenerator(CreatePlayer(), CreateDanceDocument(new Vector3(0, 0, -1.17f), Vector3.zero), new System.Random(1));
            // Dance is given a zero move, so the dancer stays 1.17 out for every note after Open;
            // both radii go in through the setting.
            new DanceSequenceGeneratorSetting { TargetDuration = 20, MinimumHomingStepZoneRadius = 1.2f, MaximumHomingStepZoneRadius = 1.3f }.ApplyTo(generator);

            var names = generator.Generate("Random", null).Notes.Select(i => i.Name).ToList();

            // Only the notes before Close are checked.
            Assert.All(names.Take(names.IndexOf("Close")), i => Assert.DoesNotMatch("^Step", i));
        }

        [Fact]
        public void MissingWalkAnimationFailsGenerate()
        {
            var document = CreateDanceDocument(Vector3.zero, Vector3.zero);
            // Dropping WalkEnd alone is enough for Generate to fail, even though neither Open nor
            // Dance moves the dancer at all.
            document.Animations.RemoveAll(i => i.Name == "WalkEnd");
            var generator = new DanceSequenceGenerator(CreatePlayer(), document, new System.Random(1));

            // Assert.Throws matches the exact type, so Generate throws System.Exception itself,
            // not a subclass, with the missing clip's name in the message.
            var e = Assert.Throws<Exception>(() => generator.Generate("Random", null));
            Assert.Contains("WalkEnd", e.Message);
        }

        [Fact]
        public void SequencePosesModelThroughCrossFade()
        {
            var document = Document.CreateEmpty();
            document.Animations.Add(Clip("Stand", 2, MoveContext.Open, Vector3.zero));
            // Turn keeps its end key at 90, and the next line sets its start key to 90 as well, so
            // it holds a steady 90° turn while Stand holds 0°.
            document.Animations.Add(Clip("Turn", 2, MoveContext.Close, Vector3.zero, 90));
            document.Animations[1].Items[0].Items[0] = Key(0, Vector3.zero, 90);
            var sequence = new AnimationSequence { Notes = new ObservableCollection<AnimationNote>() };
            foreach (var name in new[] { "Stand", "Turn" })
            {
                // Both notes last 2 s with a 0.5 s linear fade, so Turn starts 0.5 s before Stand
                // ends: its offset is 2 − 0.5 = 1.5 and the total is 1.5 + 2 = 3.5.
                sequence.Notes.Add(new AnimationNote { Name = name, Duration = 2, Fade = new AnimationFade { Duration = 0.5f, Blend = AnimationBlend.Linear } });
            }
            var player = CreatePlayer();

            // As DornetroDocument.SetSequence and DornetroModel.SetSequence join it.
            AnimationSequencer.ResolveAnimations(document, sequence);
            // Enabled is switched on after the sequence is set; after that, Time and Update drive
            // the sampling.
            player.Sequencer.SetAnimationSequence(sequence, player);
            player.Sequencer.Enabled = true;

            Assert.Equal(3.5f, sequence.Duration);
            Assert.Equal(1.5f, sequence.Notes[1].Offset);
            var spine = player.Model.Bones[0];
            // At 1 s only Stand plays, giving 0°. At 1.75 s the fade is 0.25 / 0.5 = half done, so
            // 0° and 90° blend to 45°. At 3 s only Turn plays, giving 90°.
            foreach (var expected in new[] { new[] { 1f, 0 }, new[] { 1.75f, 45 }, new[] { 3f, 90 } })
            {
                player.Time = expected[0];
                player.Update(0, 0);
                Assert.Equal(expected[1], Degrees(spine.Transform.Value.Real), 1);
                // The keys carry zero translation, yet the spine's world height stays at its bind
                // height of 1 all through the fade.
                Assert.Equal(1, Helper.Translation(spine.Transform.Value.AsMatrix).y, 4);
            }
        }

        [Fact]
        public void SamplesMorphAndPositionKeys()
        {
            var player = CreatePlayer();
            // Mouth_A ramps from weight 0 at 0.5 s to 1 at 1.5 s; no sequence is set, so Update
            // samples this clip.
            player.MorphSampler.Animation = new Animation
            {
                Duration = 2,
                MorphItems = new List<AnimationTimeline<MorphKey>>
                {
                    new AnimationTimeline<MorphKey> { Name = "Mouth_A", Items = new List<MorphKey> { new MorphKey { Time = 0.5f, Weight = 0 }, new MorphKey { Time = 1.5f, Weight = 1 } } },
                },
            };
            var timeline = new AnimationTimeline<PositionAnimationKey> { Name = "Point", Items = new List<PositionAnimationKey>() };
            // Keys are set latest first, yet Items comes back sorted by time.
            for (int i = 3; i >= 0; i--)
            {
                timeline.Set(i, new PositionAnimationKey { Time = i, Position = new Vector3(i, 2 * i, 0) });
            }
            // A key set 0.000001 s after 3 replaces the key at 3 instead of adding a fifth, as the
            // time list below shows.
            timeline.Set(3.000001f, new PositionAnimationKey { Time = 3, Position = new Vector3(3, 6, 0) });

            var mouth = player.Model.Morphs[0];
            // At 0 s, before the first key, the weight holds that key's 0. At 1.25 s it is (1.25 −
            // 0.5) / 1 = 0.75 along the ramp. At 9 s, past the clip, it holds the last key's 1.
            foreach (var expected in new[] { new[] { 0f, 0 }, new[] { 1.25f, 0.75f }, new[] { 9f, 1 } })
            {
                player.Time = expected[0];
                player.Update(0, 0);
                Assert.Equal(expected[1], mouth.Weight, 4);
            }
            Assert.Equal(new[] { 0f, 1, 2, 3 }, timeline.Items.Select(i => i.Time));
            // Halfway between (1, 2) at 1 s and (2, 4) at 2 s gives (1.5, 3); at 7 s, past the
            // last key, Interpolate holds (3, 6).
            Assert.Equal(new Vector3(1.5f, 3, 0), PositionAnimationSampler.Interpolate(timeline, 1.5f));
            Assert.Equal(new Vector3(3, 6, 0), PositionAnimationSampler.Interpolate(timeline, 7));
        }

        [Fact]
        public void BuildsLipSyncFromPhoneticInput()
        {
            // "a:i" in X-SAMPA: [a] held long by [ː], then [i].
            var articulations = new Phonetics().Articulations;
            // Each phone takes the first articulation whose Phones list contains it.
            var sounds = "a:i".XSampaToIpa().Select(p => articulations.First(a => a.Phones.Contains(p)).Clone());
            // ProcessSuprasegmentals runs on the sounds before ToMorphAnimation builds the morph
            // clip from them.
            var animation = sounds.ProcessSuprasegmentals().ToMorphAnimation(0.05f);
            // Only a MorphSampler is set, since this test reads morph weights alone.
            var player = new AnimationPlayer { Model = SampleBody(), MorphSampler = new MorphSampler { Animation = animation } };

            // The clip ends with [i]'s ramp-down, so the mouth is closed where DornetroModel stops sampling.
            Assert.Equal(0.45f, animation.Duration, 4);
            var a = player.Model.Morphs.Find(m => m.Names.Default == "Mouth_A");
            var i = player.Model.Morphs.Find(m => m.Names.Default == "Mouth_I");
            // At 0.15 s [a] is fully open. At 0.275 s the two mouths share half and half, and at
            // 0.35 s [i] is fully on. At the clip's end both are back at 0.
            foreach (var expected in new[] { new[] { 0.15f, 1, 0 }, new[] { 0.275f, 0.5f, 0.5f }, new[] { 0.35f, 0, 1 }, new[] { animation.Duration, 0, 0 } })
            {
                player.Time = expected[0];
                player.Update(0, 0);
                Assert.Equal(expected[1], a.Weight, 4);
                Assert.Equal(expected[2], i.Weight, 4);
            }
        }

        static AutomatonTransition MovementTransition(string next, AutomatonFunction function)
        {
            // Named after its target state and lasting 0.5 s, the transition has a single
            // condition that compares the float parameter Movement with 0.5.
            var transition = new AutomatonTransition { Name = next, Next = next, Duration = 0.5f };
            transition.Conditions.Add(new AutomatonCondition { Type = AutomatonConditionType.Float, Function = function, Parameter = "Movement", Value = 0.5f });
            return transition;
        }

        [Fact]
        public void AutomatonChangesStateAndBlendsAnimations()
        {
            // The avatar of the Player's "Main" scene, with an automaton that stands idle and walks while Movement is up.
            AvatarParts parts = null;
            DornetroAutomaton automaton = null;
            Play.Scene(Play.NewState(), canvas =>
            {
                // The avatar is built as the Player's Main scene builds it, and the automaton goes
                // on the document's object.
                parts = Scenes.BuildAvatar(canvas);
                automaton = parts.Document.gameObject.AddComponent<DornetroAutomaton>();
                // Each state points to its clip through AnimationLink, and Walk also carries the
                // distance one finished loop moves the avatar.
                var idle = new AutomatonState { Name = "Idle", IsDefault = true, AnimationLink = new Guid("da561990-facf-7ccb-5aae-9a14dc1cbe62") };
                var walk = new AutomatonState { Name = "Walk", AnimationLink = new Guid("254d5285-1234-3ef2-d452-fc30fe367e35"), repeatTranslation = new Vector3(0, 0, -0.6f) };
                // GreaterThan out of Idle and LessEqual out of Walk split Movement at 0.5, so any
                // value satisfies exactly one of the two conditions.
                idle.Transitions.Add(MovementTransition("Walk", AutomatonFunction.GreaterThan));
                walk.Transitions.Add(MovementTransition("Idle", AutomatonFunction.LessEqual));
                automaton.Automaton.States = new List<AutomatonState> { idle, walk };
                // Declares the parameter the conditions read as a float.
                automaton.Automaton.Parameters.Add(new AutomatonParameter { Name = "Movement", Type = AutomatonParameterType.Float });
            });
            Program.Click(Host.Find("Canvas/GenderSelector/Selector/Male"));
            // Steps at 30 frames per second for at most 300 frames (10 s) until both state clips
            // are loaded and a model exists; one more frame then runs before the first asserts.
            for (var i = 0; i < 300 && !(automaton.LoadedAnimations.Count() == 2 && parts.Document.DornetroModels.Count > 0); i++) Host.Step(1f / 30);
            Host.Step(1f / 30);
            var model = parts.Document.DornetroModels[0];
            var spine = model.Player.Model.Bones.Find(i => i.Names.Default == "Spine");
            Assert.Equal("Idle", automaton.Current.Name);
            // Idle's clip is named Idle, while Walk's clip, checked below, is WalkForward.
            Assert.Equal("Idle", model.dornetroAnimation.Name);

            // Movement up: the walk fades in over the idle pose, then walks on alone.
            automaton.Automaton.Set("Movement", 1f);
            // A quarter second into the 0.5 s transition, the blend amount sits near half and the
            // spine has moved only a little forward.
            Host.Run(0.25f);
            Assert.Equal("Walk", automaton.Current.Name);
            Assert.Equal("WalkForward", model.dornetroAnimation.Name);
            Assert.Equal("Idle", model.dornetroPreviousAnimation.Name);
            Assert.True(automaton.TransitionStates.Playing);
            Assert.InRange(model.dornetroAnimationBlendAmount, 0.2f, 0.6f);
            Assert.InRange(spine.Transform.Position.z, -0.15f, -0.02f);
            // After 0.75 s in all, the transition is over, the previous clip is dropped and the
            // spine is well into the walk.
            Host.Run(0.5f);
            Assert.False(automaton.TransitionStates.Playing);
            Assert.Null(model.dornetroPreviousAnimation);
            Assert.InRange(spine.Transform.Position.z, -0.6f, -0.3f);

            // Each finished walk loop moves the avatar on by the state's repeat translation.
            Host.Run(0.8f);
            // A further 0.8 s moves the avatar's own position by one repeatTranslation of -0.6.
            Assert.Equal(-0.6f, automaton.transform.localPosition.z, 3);

            automaton.Automaton.Set("Movement", 0f);
            // Movement at 0 satisfies LessEqual, so after 0.8 s Idle is back and the spine returns
            // to z = 0.
            Host.Run(0.8f);
            Assert.Equal("Idle", automaton.Current.Name);
            Assert.Equal(0, spine.Transform.Position.z, 3);
        }

        [Fact]
        public void AvatarDancesTheGeneratedRoutine()
        {
            // The avatar of the Player's "Main" scene with the dance parts: the automaton's states hold every sample
            // animation, which the generator takes as its library once the avatar and the animations are loaded.
            AvatarParts parts = null;
            DornetroAutomaton automaton = null;
            DornetroDanceSequencePlayer dancer = null;
            DornetroDanceSequenceGenerator generator = null;
            Play.Scene(Play.NewState(), canvas =>
            {
                parts = Scenes.BuildAvatar(canvas);
                var body = parts.Document.gameObject;
                // Components added to an inactive GameObject run Awake only once it is activated,
                // so the states, the setting and PlayOnSequenceGenerated are all in place first.
                body.SetActive(false);
                automaton = body.AddComponent<DornetroAutomaton>();
                // Makes one state per registry item, named after it and linked by its Id, with
                // Idle as the default.
                automaton.Automaton.States = DocumentRegistryReader.Load(Path.Combine(Repository("animation"), "registry.xml")).Items
                    .Select(i => new AutomatonState { Name = i.Name, IsDefault = i.Name == "Idle", AnimationLink = i.Id }).ToList();
                dancer = body.AddComponent<DornetroDanceSequencePlayer>();
                generator = body.AddComponent<DornetroDanceSequenceGenerator>();
                // The first target is very long; the 10 to 100 s duration asserted at the end
                // shows that the later 20-second setting won out.
                generator.DanceSequenceGeneratorSetting = new DanceSequenceGeneratorSetting { TargetDuration = 100000 };
                generator.PlayOnSequenceGenerated = true;
                body.SetActive(true);
            });
            Program.Click(Host.Find("Canvas/GenderSelector/Selector/Male"));
            // Waits, as above, for up to 300 frames for all 22 sample clips and the model.
            for (var i = 0; i < 300 && !(automaton.LoadedAnimations.Count() == 22 && parts.Document.DornetroModels.Count > 0); i++) Host.Step(1f / 30);
            // The animations load again while a long routine is being made: it gives way to one of the new setting.
            generator.DanceSequenceGeneratorSetting.TargetDuration = 20;
            generator.ApplySettings();
            automaton.LoadAnimations();
            // The generator works on a pool thread; its Update takes the result on a later frame.
            for (var i = 0; i < 200000 && dancer.Sequence == null; i++)
            {
                // Step(0) lets Update collect the result without moving time, and the 1 ms sleep
                // yields to the pool thread; the loop ends once the dancer holds a sequence.
                Host.Step(0);
                System.Threading.Thread.Sleep(1);
            }
            // One second of play follows, which the sequencer's Time must show.
            Host.Run(1);

            var player = parts.Document.DornetroModels[0].Player;
            Assert.InRange(dancer.Sequence.Duration, 10, 100);
            // The dancer has taken over: it is alive, the automaton is not, and the sequencer
            // plays the dancer's own sequence object.
            Assert.True(dancer.Alive);
            Assert.False(automaton.Alive);
            Assert.True(player.Sequencer.Enabled);
            Assert.Same(dancer.Sequence, player.Sequencer.SourceSequence);
            Assert.Equal(1, player.Sequencer.Time, 3);
        }
    }
}
