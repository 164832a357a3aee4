using System.IO;
using System.Linq;
using Cyvanix.Dornetro;
using UnityEngine;

namespace Cyvanix.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The dance's part of the "Main" scene, on the avatar's object: the automaton whose states hold the sample
        /// animations (the dance generator's library; the avatar stands idle and walks while Movement is up), the
        /// sequence player, the generator that makes a routine once the avatar is loaded and plays it, and the
        /// synchronizer that makes the routine follow the music.
        /// </summary>
        public static DanceOnMediaSynchronizer BuildDance(AvatarParts avatarParts, UniversalMediaPlayer player)
        {
            var body = avatarParts.Document.gameObject;
            var automaton = body.AddComponent<DornetroAutomaton>();
            var registry = DocumentRegistryReader.Load(Path.Combine(Application.dataPath, "Dornetro", "Repository", "animation", "registry.xml"));
            automaton.Automaton.States = registry.Items.Select(i => new AutomatonState { Name = i.Name, IsDefault = i.Name == "Idle", AnimationLink = i.Id }).ToList();
            var idle = automaton.Automaton.DefaultState;
            var walk = automaton.Automaton.States.First(i => i.Name == "WalkForward");
            walk.repeatTranslation = new Vector3(0, 0, -0.6f);
            idle.Transitions.Add(DanceTransition(walk.Name, AutomatonFunction.GreaterThan));
            walk.Transitions.Add(DanceTransition(idle.Name, AutomatonFunction.LessEqual));
            automaton.Automaton.Parameters.Add(new AutomatonParameter { Name = "Random", Type = AutomatonParameterType.Float });
            foreach (var section in new[] { "Intro", "Content", "Outro" })
                automaton.Automaton.Parameters.Add(new AutomatonParameter { Name = section, Type = AutomatonParameterType.Boolean });

            var dancer = body.AddComponent<DornetroDanceSequencePlayer>();
            dancer.Speed = 1;
            var generator = body.AddComponent<DornetroDanceSequenceGenerator>();
            generator.DanceSequenceGeneratorSetting = new DanceSequenceGeneratorSetting();
            generator.GenerateOnLoaded = true;
            generator.PlayOnSequenceGenerated = true;
            var synchronizer = body.AddComponent<DanceOnMediaSynchronizer>();
            synchronizer.MediaPlayer = player;
            return synchronizer;
        }

        static AutomatonTransition DanceTransition(string next, AutomatonFunction function)
        {
            var transition = new AutomatonTransition { Name = next, Next = next, Duration = 0.5f };
            transition.Conditions.Add(new AutomatonCondition { Type = AutomatonConditionType.Float, Function = function, Parameter = "Movement", Value = 0.5f });
            return transition;
        }
    }
}
