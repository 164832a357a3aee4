/*
 * Lists candidate bone names for the spine, shoulder center, head, both wrists and both ankles,
 * each given as an English name and a Japanese name. The camera component passes its instance to
 * CameraAnimationGenerator in Awake.
 */
using System;
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// The class is Serializable so the name lists can be edited on the component fields that hold
    /// this setting.
    /// </summary>
    [Serializable]
    public class DornetroSkeletonSetting
    {
        /// <summary>
        /// 背骨の可能性がある名前を指定する。
        /// </summary>
        public Names SpineBoneNames = new Names("Spine", "背骨");
        /// <summary>
        /// 上半身の可能性がある名前を指定する。
        /// </summary>
        public Names ShoulderCenterBoneNames = new Names("ShoulderCenter", "上半身");
        /// <summary>
        /// 首から上を意味するボーンに該当する可能性がある名前を指定する。
        /// </summary>
        public Names HeadBoneNames = new Names("Head", "頭");
        /// <summary>
        /// 左手首名に該当する可能性がある名前を指定する。
        /// </summary>
        public Names WristLeftBoneNames = new Names("WristLeft", "左手首");
        /// <summary>
        /// 右手首名に該当する可能性がある名前を指定する。
        /// </summary>
        public Names WristRightBoneNames = new Names("WristRight", "右手首");
        /// <summary>
        /// 左足首名に該当する可能性がある名前を指定する。
        /// </summary>
        public Names AnkleLeftBoneNames = new Names("AnkleLeft", "左足首");
        /// <summary>
        /// 右足首名に該当する可能性がある名前を指定する。
        /// </summary>
        public Names AnkleRightBoneNames = new Names("AnkleRight", "右足首");
    }
}
