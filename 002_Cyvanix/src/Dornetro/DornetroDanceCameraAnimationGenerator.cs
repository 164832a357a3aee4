/*
 * Drives this camera from a CameraAnimationGenerator that follows the first model of a
 * DornetroDocument. FixedUpdate steps the generator, the camera position and the lazy-gaze target
 * by the fixed time step. Both Update and FixedUpdate copy the resulting camera into the transform
 * while Alive is true. Section changes from a DanceOnMediaSynchronizer can limit Alive to the
 * Content section, and a debug mode draws the current stroke in the editor.
 */
using System.Linq;
using UnityEngine;
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// <see cref="CameraAnimationGenerator"/> とモデルのボーン情報を接続して時刻を適用する機能を追加したクラス。
    /// <para>
    /// 簡単に言えば MonoBehaviour 入ってるだけ。
    /// </para>
    /// </summary>
    [RequireComponent(typeof(global::UnityEngine.Camera))]
    public class DornetroDanceCameraAnimationGenerator : MonoBehaviour
    {
        public DornetroDocument Target;
        public DanceOnMediaSynchronizer SectionProvider;
        public GameObject TargetPointer;
        public bool Debugging;
        public bool Alive = true;
        /// <summary>
        /// アクティブになるセクションを限定するかどうか。
        /// <para>
        /// true にすることで、ダンス開始後にカメラがアクティブになる。
        /// Awake 時の Transform を保持する。
        /// セクションが変わると以前の Transform を戻す。
        /// </para>
        /// </summary>
        public bool AliveOnlyOnContentSection = true;
        /// <summary>
        /// ボーン情報の参照に使われるシステムを指定する。
        /// </summary>
        public DornetroSkeletonSetting DornetroSkeletonSetting;
        /// <summary>
        /// This component owns the generator. Awake gives it the skeleton setting and a default
        /// camera, and DocumentUpdated swaps its model.
        /// </summary>
        readonly CameraAnimationGenerator generator = new CameraAnimationGenerator();
        Vector3[] points;
        Color[] colors;
        /// <summary>
        /// This local pose is captured in Awake, before the generator moves the transform, and is
        /// restored on every section change.
        /// </summary>
        Vector3 unalivePosition;
        Quaternion unaliveRotation;

        public void Awake()
        {
            generator.DornetroSkeletonSetting = DornetroSkeletonSetting;
            
            generator.Camera = Camera.CreateDefault();
            // The target and the camera position are scaled by the same 0.082 factor.
            generator.Camera.Target.Value *= 0.082f;
            generator.Camera.Transform.Position *= 0.082f;

            Target.DocumentUpdated += DocumentUpdated;
            generator.StrokeChanged += StrokeChanged;

            SectionProvider._(i => i.SectionChanged += SectionChanged);

            unalivePosition = transform.localPosition;
            unaliveRotation = transform.localRotation;
        }

        void OnDestroy()
        {
            Target.DocumentUpdated -= DocumentUpdated;

            SectionProvider._(i => i.SectionChanged -= SectionChanged);
        }

        void SectionChanged()
        {
            // The pose is restored on any section change. On entering Content, the restored pose
            // lasts only until the next Refresh applies the generator's camera.
            if (AliveOnlyOnContentSection)
            {
                Alive = SectionProvider.Section == DanceOnMediaSynchronizer.MediaTrackSection.Content;

                transform.localPosition = unalivePosition;
                transform.localRotation = unaliveRotation;
            }
        }

        void DocumentUpdated()
        {
            generator.Model = Target.IntegratedModelDocument.Models.FirstOrDefault();
        }

        void StrokeChanged()
        {
            // Points are sampled only in the editor with Debugging on, as 32 points, which gives
            // 31 line segments in DebugDrawStroke.
            if (Debugging && Application.isEditor)
            {
                points = generator.Stroke.ToPoints(32).ToArray();
            }
        }

        void Update()
        {
            if (Debugging)
            {
                DebugDrawStroke();
            }
            if(TargetPointer != null)
            {
                TargetPointer.SetActive(Debugging);
            }
            Refresh();
        }

        void FixedUpdate()
        {
            // Enabled is copied from Alive, and then the three steps run in this order on each
            // fixed step.
            generator.Enabled = Alive;

            var elapsedTime = Time.fixedDeltaTime;

            generator.Update(elapsedTime);
            generator.UpdateCameraPosition(elapsedTime);
            generator.UpdateCameraTargetPositionAsLazyGazeMode(elapsedTime);

            Refresh();
        }

        void Refresh()
        {
            // When Alive is false the transform is left alone, so it keeps the pose restored by
            // SectionChanged.
            if (Alive)
            {
                if (TargetPointer != null) {
                    TargetPointer.transform.position = generator.Camera.Target;
                }
                transform.LookAt(generator.Camera.Target);
                transform.localPosition = generator.Camera.Transform.Position;
            }
        }

        public void DebugDrawStroke()
        {
            // https://docs.unity3d.com/ScriptReference/Debug.DrawLine.html
            // {Debug.DrawLine} は型抜きなのでエディタ上で実行しておくといい
            if (Application.isEditor && points != null)
            {
                if (colors == null)
                {
                    CreateDebugColors();
                }

                for (var i = 1; i < points.Length; i++)
                {
                    Debug.DrawLine(points[i - 1], points[i], colors[i - 1]);
                }
            }
        }

        private void CreateDebugColors()
        {
            // There is one color per segment, fading from red to green. With 32 points there are
            // 31 colors and scale is 1/30, so index 0 is red and index 30 is green. The colors are
            // built once, from the first point array.
            var scale = 1.0f / (points.Length - 2);

            colors = points.Skip(1).Select((i, index) => Color.Lerp(Color.red, Color.green, scale * index)).ToArray();
        }

        /// <summary>
        /// 新規ストロークを追加する。
        /// </summary>
        public void NextStroke()
        {
            // Refreshing at once makes the transform take the generator's camera without waiting
            // for the next update.
            generator.NextStroke();
            Refresh();
        }
    }
}
