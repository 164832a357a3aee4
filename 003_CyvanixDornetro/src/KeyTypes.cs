/*
 * Defines the keyframe types stored in timelines: spatial keys for bones, position keys and
 * morph-weight keys. Each has a Time and a Clone method that builds a new key from its fields.
 */
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Time is the value AnimationTimeline.Set compares when it looks for an existing key to
    /// replace.
    /// </summary>
    public class AnimationKey : TimeKey
    {
        public float Time { get; set; }
        public RefDualQuaternion Spatial { get; set; }
        public CurveQuad CurveQuad { get; set; }
        
        public AnimationKey Clone() { return new AnimationKey { Time = Time, Spatial = Spatial }; }
    }

    public class PositionAnimationKey : TimeKey
    {
        public float Time { get; set; }
        public RefVector3 Position { get; set; }

        public PositionAnimationKey Clone() { return new PositionAnimationKey { Time = Time, Position = Position }; }
    }

    public class MorphKey : TimeKey
    {
        public float Time { get; set; }
        public float Weight { get; set; }

        public MorphKey Clone() { return new MorphKey { Time = Time, Weight = Weight }; }
    }
}
