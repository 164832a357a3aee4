using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Poses a model from the position timelines of a PositionAnimationSampler, and writes the
    /// points it uses for drawing.
    /// </summary>
    public interface IPositionAnimationBuilder
    {
        void ApplyPose(PositionAnimationSampler sampler, Model model, float time);

        void WritePointsTo(List<PointDrawerVertex> list, float scale);
    }

    /// <summary>
    /// A vertex of the debug point drawer that IPositionAnimationBuilder.WritePointsTo fills.
    /// </summary>
    public struct PointDrawerVertex
    {
    }
}
