using System;
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// <see cref="DanceSequenceGenerator"/> を使って <see cref="AnimationSequence"/> を
    /// 生成する時に用いるパラメータを定義する。
    /// </summary>
    [Serializable]
    public class DanceSequenceGeneratorSetting
    {
        /// <summary>
        /// 生成するシーケンスの目標時間を指定する。
        /// </summary>
        public float TargetDuration = 60;
        /// <summary>
        /// アニメーションのフェードに使われる時間。
        /// </summary>
        public float FadeDuration = 0.2f;

        /// <summary>
        /// ホーミング オペレーションにおいて1シーケンスに生成される最大ノード数。
        /// </summary>
        public int MaximumHomingNotes = 100;

        /// <summary>
        /// ホーミング オペレーションにおける両足タイミングからターゲットポイントまでの最小距離。
        /// <para>
        /// 棒立ちさせたくない、ホーミングノードを抑制したい時調整する。
        /// </para>
        /// </summary>
        public float MinimumHomingStepZoneRadius = 1.148f;
        /// <summary>
        /// ホーミング オペレーションにおける両足タイミングからターゲットポイントまでの最大距離。
        /// <para>
        /// ターゲットポイントを遠くにしてホーミングノードを増やしたい時調整する。
        /// </para>
        /// </summary>
        public float MaximumHomingStepZoneRadius = 1.476f;

        /// <summary>
        /// Copies every field; the generator sees changes only when this is called again.
        /// </summary>
        public void ApplyTo(DanceSequenceGenerator target)
        {
            target.TargetDuration = TargetDuration;
            target.FadeDuration = FadeDuration;
            target.MaximumHomingNotes = MaximumHomingNotes;
            // The minimum radius should stay at or below the maximum; nothing here enforces that.
            target.MinimumHomingStepZoneRadius = MinimumHomingStepZoneRadius;
            target.MaximumHomingStepZoneRadius = MaximumHomingStepZoneRadius;
        }
    }
}
