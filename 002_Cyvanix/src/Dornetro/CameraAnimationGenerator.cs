/*
 * Moves a camera along randomly generated strokes and aims it at bones of a skeleton model.
 * NextStroke picks a duration, end points and tangent offsets, places the camera at the start and
 * chooses a bone list to look at. Update advances Time, starts a new stroke once Duration is
 * reached, and samples Stroke at Amount into CameraGoalPosition, which UpdateCameraPosition then
 * eases the camera toward. The gaze-mode methods move Camera.Target to a bone and rebuild the
 * rotation. NextStroke reads Camera and DornetroSkeletonSetting without null checks.
 */
using UnityEngine;
using System;
namespace Cyvanix.Dornetro
{
    public class CameraAnimationGenerator
    {
        public DornetroSkeletonSetting DornetroSkeletonSetting;
        public Vector3 CameraGoalPosition = new Vector3(0f, 0.82000005f, -4.1f);
        public Vector3 TargetGoalPosition;
        public float Duration;
        public float MinimumDuration = 1.0f;
        public float MaximumDuration = 10.0f;
        /// <summary>
        /// 0.082; it sizes random points (times 30, 50 or 100 in CreateRandomPoint) and also scales
        /// the speed growth in both easing methods.
        /// </summary>
        public float CameraPointScaling = 0.001f * 82f;
        /// <summary>
        /// 0.41; below this distance the target speed is derived from a smoothed distance instead
        /// of the raw one.
        /// </summary>
        public float FuzzyTargetRadius = 0.001f * 410f;
        public System.Random Random = new System.Random();
        public CameraStroke Stroke;

        public event Action StrokeChanged;
        /// <summary>
        /// Carried between calls so its growth per call can be limited; NextStroke resets it.
        /// </summary>
        private float CameraSpeed;
        private float CameraTargetSpeed;

        public CameraAnimationGenerator()
        {
            Enabled = true;
        }

        public Model Model
        {
            get;
            set;
        }

        public Camera Camera
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public float Time
        {
            get;
            protected set;
        }

        /// <summary>
        /// Fraction of the stroke elapsed, normally in [0, 1) because Update restarts the stroke
        /// when Time reaches Duration; Time 1.5 of Duration 6 gives 0.25.
        /// </summary>
        public float Amount
        {
            get
            {
                return Time / Duration;
            }
        }

        public Names TargetBoneNames
        {
            get;
            protected set;
        }

        /// <summary>
        /// Cases 0, 1 and 2 each have probability 1/12; the groups 3–5, 6–8 and 9–11 each have
        /// 3/12. With default scaling the extents are 8.2, 2.46 or 4.1, except that cases 2 and
        /// 9–11 use a fixed height range of 0 to 10. Cases 2 to 8 keep z in (-scaling, 0]; y is
        /// never negative.
        /// </summary>
        private Vector3 CreateRandomPoint()
        {
            var x = 0f;
            var y = 0f;
            var z = 0f;

            switch (Random.Next(12))
            {
                case 0:
                    {
                        var scaling = 100f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * scaling;
                        z = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        break;
                    }
                case 1:
                    {
                        var scaling = 30f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * scaling;
                        z = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        break;
                    }
                case 2:
                    {
                        var scaling = 50f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * 10f;
                        z = (float)Random.NextDouble() * -scaling;
                        break;
                    }
                case 3:
                case 4:
                case 5:
                    {
                        var scaling = 100f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * scaling;
                        z = (float)Random.NextDouble() * -scaling;
                        break;
                    }
                case 6:
                case 7:
                case 8:
                    {
                        var scaling = 30f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * scaling;
                        z = (float)Random.NextDouble() * -scaling;
                        break;
                    }
                case 9:
                case 10:
                case 11:
                    {
                        var scaling = 50f * CameraPointScaling;
                        x = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        y = (float)Random.NextDouble() * 10f;
                        z = (float)Random.NextDouble() * (scaling * 2) - scaling;
                        break;
                    }
            }

            return new Vector3 { x = x, y = y, z = z };
        }

        public void NextStroke()
        {
            Time = 0f;
            Duration = MinimumDuration + (float)Random.NextDouble() * (MaximumDuration - MinimumDuration);

            Vector3 tangent1;
            Vector3 tangent2;

            // Half of the strokes get four independent points; the rest put every point at one
            // spot, leaving both tangent offsets zero.
            var hasTangent = Random.Next(2);
            if (hasTangent == 1)
            {
                Stroke.Position1 = CreateRandomPoint();
                tangent1 = CreateRandomPoint();
                tangent2 = CreateRandomPoint();
                Stroke.Position2 = CreateRandomPoint();
            }
            else
            {
                tangent1 = tangent2 = Stroke.Position2 = Stroke.Position1 = CreateRandomPoint();
            }

            // Tangent1 points from the start toward the first control point, Tangent2 from the
            // second control point toward the end.
            Stroke.Tangent1 = tangent1 - Stroke.Position1;
            Stroke.Tangent2 = Stroke.Position2 - tangent2;

            // The camera jumps to the stroke start; with CameraGoalPosition set to the same point,
            // the next UpdateCameraPosition begins at zero distance.
            this.Camera.Transform.Position = Stroke.Position1;
            UpdateCameraRotation(this.Camera);

            CameraGoalPosition = Stroke.Position1;
            // A tangent of length 3 over a 6 s stroke gives 0.5; collapsed strokes start at 0.
            CameraSpeed = Helper.Length(tangent1 - Stroke.Position1) / Duration;

            // Values 0, 13 and 14 fall to the default, so spine and shoulder center each get 3/15,
            // head 5/15 and each ankle and wrist 1/15.
            switch (Random.Next(15))
            {
                default:
                    TargetBoneNames = this.DornetroSkeletonSetting.SpineBoneNames;
                    break;
                case 1:
                case 7:
                case 8:
                case 9:
                case 10:
                    TargetBoneNames = this.DornetroSkeletonSetting.HeadBoneNames;
                    break;
                case 2:
                case 11:
                case 12:
                    TargetBoneNames = this.DornetroSkeletonSetting.ShoulderCenterBoneNames;
                    break;
                case 3:
                    TargetBoneNames = this.DornetroSkeletonSetting.AnkleLeftBoneNames;
                    break;
                case 4:
                    TargetBoneNames = this.DornetroSkeletonSetting.AnkleRightBoneNames;
                    break;
                case 5:
                    TargetBoneNames = this.DornetroSkeletonSetting.WristLeftBoneNames;
                    break;
                case 6:
                    TargetBoneNames = this.DornetroSkeletonSetting.WristRightBoneNames;
                    break;
            }

            DornetroHelper._(StrokeChanged, handler => handler());
        }

        public void Update(float elapsedTime)
        {
            // Duration is 0 until the first stroke, so the first call here with non-negative
            // elapsed time calls NextStroke; a negative Time also restarts.
            if (this.Camera != null && Enabled)
            {
                Time += elapsedTime;
                if (Time < 0f || Time >= Duration)
                {
                    NextStroke();
                }
            }
            // Runs even when disabled or without a camera, using whatever Time and Duration hold.
            CameraGoalPosition = Stroke[this.Amount];
        }

        public void UpdateCameraPosition(float elapsedTime)
        {
            var camera = this.Camera;
            if (camera == null)
            {
                return;
            }

            var position = camera.Transform.Position;

            float distance;
            Helper.Distance(ref position, ref CameraGoalPosition, out distance);

            // The smaller of a distance-proportional step and the previous speed plus a fixed
            // increment, so speed ramps up and falls off near the goal. With default scaling and
            // 0.02 s both terms use 0.02624: one unit away allows 0.02624, and the ramp adds at
            // most that per call. The step stays below the distance while elapsedTime is under
            // about 0.76 s.
            CameraSpeed = Math.Min(distance * elapsedTime * 16 * CameraPointScaling, CameraSpeed + elapsedTime * 16 * CameraPointScaling);

            var toGoal = new Vector3();
            Helper.Subtract(ref CameraGoalPosition, ref position, out toGoal);

            if (Helper.LengthSquared(toGoal) > 0)
            {
                toGoal.Normalize();
                position += toGoal * CameraSpeed;
            }
            camera.Transform.Position = position;
        }

        /// <summary>
        /// Same easing as UpdateCameraPosition with factor 2 instead of 16; Camera is not
        /// null-checked here.
        /// </summary>
        public void UpdateTargetPosition(float elapsedTime)
        {
            float distance;
            var position = this.Camera.Target.Value;
            Helper.Distance(ref position, ref TargetGoalPosition, out distance);

            if (distance < FuzzyTargetRadius)
            {
                distance = Helper.SmoothStep2(0.0f, FuzzyTargetRadius, distance) * FuzzyTargetRadius;
            }

            CameraTargetSpeed = Math.Min(distance * elapsedTime * 2 * CameraPointScaling, CameraTargetSpeed + elapsedTime * 2 * CameraPointScaling);

            var toGoal = new Vector3();
            Helper.Subtract(ref TargetGoalPosition, ref position, out toGoal);

            if (Helper.LengthSquared(toGoal) > 0)
            {
                toGoal.Normalize();
                position += toGoal * CameraTargetSpeed;
            }

            this.Camera.Target.Value = position;
        }

        private void UpdateCameraRotation(Camera camera)
        {
            // The look-at matrix maps world to view space, so its inverse is the camera's world
            // transform.
            var matrix = new Matrix4x4();

            var position = camera.Transform.Position;
            var target = camera.Target.Value;
            var up = camera.Up.Value;

            MatrixHelper.CreateLookAt(ref position, ref target, ref up, out matrix);
            MatrixHelper.Invert(ref matrix, out matrix);

            camera.Transform.Value = DualQuaternion.CreateFromMatrix(matrix);
            camera.Transform.Position = position;
        }

        public void UpdateCameraTargetPositionAsGazeMode()
        {
            var model = this.Model;
            if (model != null)
            {
                var targetBoneNames = TargetBoneNames;
                if (targetBoneNames != null)
                {
                    // TargetBoneNames only gates this call; the target is always the spine bone,
                    // set at once without easing.
                    var spine = model.Bones.Find(item => item.Names == this.DornetroSkeletonSetting.SpineBoneNames);
                    if (spine != null)
                    {
                        var position = spine.WorldTransform.Position;

                        this.Camera.Target.Value = position;
                        UpdateCameraRotation(this.Camera);
                    }
                }
            }
        }

        public void UpdateCameraTargetPositionAsLazyGazeMode(float elapsedTime)
        {
            var model = this.Model;
            if (model != null)
            {
                var targetBoneNames = TargetBoneNames;
                if (targetBoneNames != null)
                {
                    // Uses the bone chosen by NextStroke and eases toward it before re-aiming.
                    var target = model.Bones.Find(item => item.Names == targetBoneNames);
                    if (target != null)
                    {
                        TargetGoalPosition = target.WorldTransform.Position;

                        UpdateTargetPosition(elapsedTime);
                        UpdateCameraRotation(this.Camera);
                    }
                }
            }
        }
    }
}
