/*
 * Builds a randomized dance AnimationSequence from the document's animations: an opening note,
 * random intermediate notes until a target duration is filled, a closing note, then turn, walk and
 * homing notes chosen to carry the figure back toward the origin. Every note goes into the shared
 * `sequence` field. Probe helpers append a note, compile, read a transform and remove the note
 * again, so they act on whatever that field holds. BuildMoves also overwrites that field, so
 * BuildTranslationMoves must run before Generate creates its working sequence, which Generate does
 * itself. SequenceAwaiter lets another thread read progress and request cancellation, which
 * Generate polls once per loop pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public class DanceSequenceGenerator
	{
		private AnimationSequence turnLeft45;
		private AnimationSequence turnLeft90;
		private AnimationSequence turnLeft135;
		private AnimationSequence turnLeft180;
		private AnimationSequence turnRight45;
		private AnimationSequence turnRight90;
		private AnimationSequence turnRight135;
		private AnimationSequence turnRight180;

		private AnimationSequence walkStart;
		private AnimationSequence walkForward;
		private AnimationSequence walkEnd;

		/// <summary>
		/// Combined XZ span of WalkStart plus WalkEnd. A target closer than this gets no walk at
		/// all.
		/// </summary>
		private float minimumWalkDistance;
		/// <summary>
		/// XZ length covered by one WalkForward playback.
		/// </summary>
		private float walkDistance;

		/// <summary>
		/// Current facing as one of 16 directions, kept in 0..15 by masking with 15.
		/// </summary>
		private int angleIndex;

		/// <summary>
		/// Indexed by GetTurnIndex. Slots 0 and 15 stay null, meaning no turn note is added.
		/// </summary>
		private readonly AnimationSequence[] turnSequences;

		private AnimationPlayer player;
		private Document document;
		private System.Random random;


		private AnimationSequence sequence;
		private readonly List<AnimationSequence> translationSequences;
		private readonly List<AnimationSequence> stepSequences;

		public DanceSequenceGenerator(AnimationPlayer player, Document document, System.Random random)
		{
			this.translationSequences = new List<AnimationSequence>();
			this.stepSequences = new List<AnimationSequence>();
			this.turnSequences = new AnimationSequence[16];

			this.InitialTransform = new RefDualQuaternion
			{
				Value = DualQuaternion.Identity,
			};

			this.TargetDuration = 120.0f;
			this.FadeDuration = 0.2f;
			this.MaximumHomingNotes = 100;
			this.MinimumHomingStepZoneRadius = 110.0f;
			this.MaximumHomingStepZoneRadius = 125.0f;

			this.player = player;
			this.document = document;
			this.random = random;

			this.BuildTranslationMoves(false);
		}

		public RefDualQuaternion InitialTransform
		{
			get;
			set;
		}

		private static Vector3 GetLastTranslation(AnimationSequence sequence)
		{
			// Each prebuilt sequence holds two copies of one animation, with the first at
			// identity, so the last note's position is read as that animation's displacement.
			return sequence.Notes.Last().Transform.Position;
		}

		private void AddResetTurn(Vector3 translation)
		{
			// The facing is used directly as a turn slot. For example, facing 4 picks slot 4
			// (TurnLeft90), tagged with angle 4, before facing resets to 0.
			int index = this.angleIndex & 15;
			var sequence = this.turnSequences[index];
			if (sequence != null)
			{
				this.AddNoteFromSequence(sequence, this.angleIndex).Fade.Duration = 0.0f;
			}

			this.angleIndex = 0;
		}

		private static float LengthXZ(Vector3 value)
		{
			return (float)Math.Sqrt((value.x * value.x) + (value.z * value.z));
		}

		private static float LengthXZ(ref Vector3 value)
		{
			return LengthXZ(value);
		}

		private static void DistanceSquaredXZ(ref Vector3 a, ref Vector3 b, out float result)
		{
			var dx = a.x - b.x;
			var dz = a.z - b.z;
			result = (dx * dx) + (dz * dz);
		}

		private bool TryWalk(ref Vector3 targetTranslation)
		{
			// Appends a WalkEnd probe to measure where the figure would stand if the walk ended
			// now, and which direction leads back from there.
			this.AddNoteFromSequence(this.walkEnd, this.angleIndex).Fade.Duration = 0;
			targetTranslation = this.GetTargetTranslation(this.walkEnd.Notes.Last().Animation);

			int index = AnimationCompiledSequence.GetAngleIndex(targetTranslation);
			// Wrapped difference between the direction back and the current facing. With facing 3,
			// direction 5 gives 2 and is rejected, while direction 2 gives 15 and is accepted.
			// Only 0, 1 and 15 pass.
			int distance = (index - this.angleIndex + 16) & 15;
			if (distance >= 2 && distance <= 14)
			{
				// Removes the probe and the walk note added just before TryWalk, so the caller
				// must not remove that walk note again.
				this.RemoveLastNote();
				this.RemoveLastNote();

				targetTranslation = this.GetTargetTranslation(this.walkEnd.Notes.Last().Animation);
				return false;
			}

			// Only the probe is removed, which keeps the walk note.
			this.RemoveLastNote();
			return true;
		}

		private void RemoveLastNote()
		{
			this.sequence.Notes.RemoveAt(this.sequence.Notes.Count - 1);
		}

		private void AddTurnAndWalk(ref Vector3 targetTranslation, ref int? newAngleIndex)
		{
			float targetLengthXZ = LengthXZ(ref targetTranslation);
			if (targetLengthXZ < this.minimumWalkDistance)
			{
				// スタート地点に近すぎるので無演算にしておく
				return;
			}

			var oldAngleIndex = this.angleIndex;
			// A null index means the direction is computed from the target. The chosen value is
			// written back through the ref, so Generate can reuse it.
			if (newAngleIndex == null)
			{
				newAngleIndex = AnimationCompiledSequence.GetAngleIndex(targetTranslation);
			}

			int turnIndex = GetTurnIndex(oldAngleIndex, newAngleIndex.Value);
			this.angleIndex = newAngleIndex.Value;

			var turnSequence = this.turnSequences[turnIndex];
			if (turnSequence != null)
			{
				// The turn note is tagged with the facing before the turn, because the turn starts
				// from there.
				this.AddNoteFromSequence(turnSequence, oldAngleIndex).Fade.Duration = 0.0f;
			}

			this.AddNoteFromSequence(this.walkStart, this.angleIndex).Fade.Duration = 0.0f;
			if (this.TryWalk(ref targetTranslation) == false)
			{
				// TryWalk has already removed WalkStart. Only the turn note is left, and it is
				// undone here along with the facing.
				if (turnSequence != null)
				{
					this.RemoveLastNote();
				}

				this.angleIndex = oldAngleIndex;
				targetTranslation = this.GetTargetTranslation(this.walkEnd.Notes.Last().Animation);
				return;
			}

			// 目的地点の直前まで歩く
			float space = targetLengthXZ - this.minimumWalkDistance;
			// Example: target 300, minimum 100 and walk 80 give floor(200 / 80) = 2, times 2, for
			// 4 attempts. The loop stops at the first rejected step.
			int walkCount = (int)Math.Floor(space / this.walkDistance) * 2;
			int walkedCount = 0;
			for (int i = 0; i < walkCount; i++)
			{
				this.AddNoteFromSequence(this.walkForward, this.angleIndex).Fade.Duration = 0.0f;
				if (this.TryWalk(ref targetTranslation) == false)
				{
					break;
				}

				walkedCount++;
			}

			// Every successful walk is closed with WalkEnd, and the target is then re-measured
			// from the new end position.
			this.AddNoteFromSequence(this.walkEnd, this.angleIndex).Fade.Duration = 0.0f;
			targetTranslation = this.GetTargetTranslation(this.walkEnd.Notes.Last().Animation);
		}

		private static int GetTurnIndex(int oldAngleIndex, int newAngleIndex)
		{
			int distance = 16 + oldAngleIndex - newAngleIndex;
			// Even facings add 15 and odd facings add 0, before wrapping. From 0 to 2: (15 + 14) &
			// 15 = 13, which is TurnRight45. From 1 to 3: 14, also TurnRight45. Same facing gives
			// 15 or 0, so there is no turn.
			int margin = ((oldAngleIndex & 1) == 0) ? (16 - 1) : (0);

			return (margin + distance) & 15;
		}

		private AnimationNote AddNoteFromSequence(AnimationSequence sequence, int angleIndex)
		{
			// Null arrives when a turn or walk animation was missing and errorIfNotFound was
			// false.
			if (sequence == null)
			{
				throw new ArgumentNullException("sequence");
			}

			// Only the first note's animation is reused. The new note gets the generator's default
			// fade and an identity transform.
			var note = this.AddNote(sequence.Notes.First().Animation);
			note.AngleIndex = angleIndex;
			return note;
		}

		private void BuildTurnAndWalkSequences(bool errorIfNotFound)
		{
			this.turnLeft45 = this.CreateSequence("TurnLeft45", errorIfNotFound);
			this.turnLeft90 = this.CreateSequence("TurnLeft90", errorIfNotFound);
			this.turnLeft135 = this.CreateSequence("TurnLeft135", errorIfNotFound);
			this.turnLeft180 = this.CreateSequence("TurnLeft180", errorIfNotFound);

			this.turnRight45 = this.CreateSequence("TurnRight45", errorIfNotFound);
			this.turnRight90 = this.CreateSequence("TurnRight90", errorIfNotFound);
			this.turnRight135 = this.CreateSequence("TurnRight135", errorIfNotFound);
			this.turnRight180 = this.CreateSequence("TurnRight180", errorIfNotFound);

			this.turnSequences[0] = null;
			this.turnSequences[1] = this.turnLeft45;
			this.turnSequences[2] = this.turnLeft45;
			this.turnSequences[3] = this.turnLeft90;
			this.turnSequences[4] = this.turnLeft90;
			this.turnSequences[5] = this.turnLeft135;
			this.turnSequences[6] = this.turnLeft135;
			this.turnSequences[7] = this.turnLeft180;
			this.turnSequences[8] = this.turnRight180;
			this.turnSequences[9] = this.turnRight135;
			this.turnSequences[10] = this.turnRight135;
			this.turnSequences[11] = this.turnRight90;
			this.turnSequences[12] = this.turnRight90;
			this.turnSequences[13] = this.turnRight45;
			this.turnSequences[14] = this.turnRight45;
			this.turnSequences[15] = null;

			this.walkStart = this.CreateSequence("WalkStart", errorIfNotFound);
			this.walkForward = this.CreateSequence("WalkForward", errorIfNotFound);
			this.walkEnd = this.CreateSequence("WalkEnd", errorIfNotFound);

			// The distances are computed only when all three walk animations exist. Otherwise they
			// keep their earlier values, which start at 0.
			if (this.walkStart != null && this.walkEnd != null && this.walkForward != null)
			{
				this.minimumWalkDistance = LengthXZ(GetLastTranslation(this.walkStart) + GetLastTranslation(this.walkEnd));
				this.walkDistance = LengthXZ(GetLastTranslation(this.walkForward));
			}
		}

		private AnimationSequence CreateSequence(string name, bool errorIfNotFound = true)
		{
			var animation = this.document.Animations.Find(item => item.Name == name);
			if (animation == null)
			{
				if (errorIfNotFound)
				{
					// With errorIfNotFound false, a missing animation yields null instead of
					// throwing.
					throw new Exception(String.Format("There is no animation '{0}'.", name));
				}

				return null;
			}

			var sequence = new AnimationSequence()
			{
				Notes = new ObservableCollection<AnimationNote>(),
			};

			for (int i = 0; i < 2; i++)
			{
				sequence.Notes.Add(new AnimationNote()
				{
					Name = animation.Name,
					Animation = animation,
					Fade = new AnimationFade(),
					Transform = new RefDualQuaternion()
					{
						Value = DualQuaternion.Identity,
					},
					Duration = animation.Duration,
				});
			}

			sequence.Compile();
			// Computed without InitialTransform, so the positions are relative to the origin.
			this.UpdateTransform(sequence, useInitialTransform: false);
			return sequence;
		}

		public void UpdateTransform(AnimationSequence sequence, bool useInitialTransform)
		{
			// Only the first note is seeded here. AnimationCompiledSequence.UpdateTransform
			// derives the rest from it.
			if (sequence.Notes.Count > 0)
			{
				if (useInitialTransform == true)
				{
					sequence.Notes.First().Transform.Value = this.InitialTransform.Value;
				}
				else
				{
					sequence.Notes.First().Transform.Value = DualQuaternion.Identity;
				}
			}

			AnimationCompiledSequence.UpdateTransform(this.player, sequence);
		}

		public void SetDocument(Document document)
		{
			this.document = document;
		}

		public void BuildTranslationMoves(bool errorIfNotFound)
		{
			this.BuildMoves(this.translationSequences, MoveContext.Homing);
			this.BuildMoves(this.stepSequences, MoveContext.Step);
			this.BuildTurnAndWalkSequences(errorIfNotFound);
		}

		public void BuildMoves(List<AnimationSequence> translationSequences, MoveContext moveContext)
		{
			var animations = this.document.Animations;

			// The list is cleared, then refilled with one two-note sequence for each animation
			// that shares any flag bit with moveContext.
			translationSequences.Clear();
			foreach (var animation in animations)
			{
				if (MoveContextHelper.HasFlag(animation.MoveContext, moveContext) == false)
				{
					continue;
				}

				// Reuses the shared working field as scratch, replacing any sequence under
				// construction.
				this.sequence = new AnimationSequence()
				{
					Notes = new ObservableCollection<AnimationNote>(),
				};

				for (int i = 0; i < 2; i++)
				{
					this.sequence.Notes.Add(new AnimationNote()
					{
						Fade = new AnimationFade(),
						Name = animation.Name,
						Duration = animation.Duration,
						Animation = animation,
						Transform = new RefDualQuaternion()
						{
							Value = DualQuaternion.Identity,
						},
						MoveContext = animation.MoveContext,
					});
				}

				this.sequence.Compile();
				this.UpdateTransform(this.sequence, useInitialTransform: false);

				translationSequences.Add(this.sequence);
			}
		}

		private Animation FindOptimalTranslationXZAnimation(
			List<AnimationSequence> sequences,
			Vector3 targetTranslation,
			out Vector3 resultTranslation)
		{
			// Height is ignored, so only ground-plane distance decides.
			targetTranslation.y = 0;

			resultTranslation = Vector3Helper.Zero;
			Animation result = null;
			var minDistance = float.PositiveInfinity;
			foreach (var sequence in sequences)
			{
				var position = sequence.Notes[1].Transform.Position;
				position.y = 0;

				float distance;
				DistanceSquaredXZ(ref targetTranslation, ref position, out distance);
				// A strict less-than keeps the earliest sequence on ties. An empty list returns
				// null with a zero translation.
				if (distance < minDistance)
				{
					minDistance = distance;
					result = sequence.Notes[0].Animation;
					resultTranslation = position;
				}
			}

			return result;
		}

		/// <summary>
		/// Compared with summed note MainDuration values, in the same units as animation durations.
		/// </summary>
		public float TargetDuration
		{
			get;
			set;
		}

		public float FadeDuration
		{
			get;
			set;
		}

		/// <summary>
		/// Upper bound on homing notes appended at the end of Generate.
		/// </summary>
		public int MaximumHomingNotes
		{
			get;
			set;
		}

		/// <summary>
		/// Together with the maximum radius, maps the distance from the origin to the chance of
		/// picking a step move.
		/// </summary>
		public float MinimumHomingStepZoneRadius
		{
			get;
			set;
		}

		public float MaximumHomingStepZoneRadius
		{
			get;
			set;
		}

		public AnimationSequence Generate(string name, SequenceAwaiter awaiter)
		{
			this.angleIndex = 0;

			// Throws if any turn or walk animation is missing, unlike the constructor's lenient
			// build.
			this.BuildTranslationMoves(true);

			this.sequence = new AnimationSequence()
			{
				Name = name,
				Notes = new ObservableCollection<AnimationNote>(),
			};

			var animations = this.document.Animations;
			var openAnimations = animations.FindAll(item => MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Open));
			var closeAnimations = animations.FindAll(item => MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Close));
			var intermediateAnimations = animations.FindAll(item =>
				MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Move) ||
				MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Stop) ||
				MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Start_Move) ||
				MoveContextHelper.HasFlag(item.MoveContext, MoveContext.Free));
			if (openAnimations.Count == 0)
			{
				throw new Exception("There are no animations of move context 'Open'.");
			}

			if (closeAnimations.Count == 0)
			{
				throw new Exception("There are no animations of move context 'Close'.");
			}

			if (intermediateAnimations.Count == 0)
			{
				throw new Exception("There are no animations of move context for intermediate.");
			}

			var openAnimation = this.ChoiceOne(openAnimations);
			var openNote = this.AddNote(openAnimation);

			var closeAnimation = this.ChoiceOne(closeAnimations);

			// Example: target 120, open MainDuration 10 and close Duration 8 leave 102 for
			// intermediate notes.
			float remainingDuration = this.TargetDuration - (openNote.MainDuration + closeAnimation.Duration);
			float duration = 0.0f;
			while (duration < remainingDuration)
			{
				if (awaiter != null)
				{
					awaiter.progress = duration / remainingDuration;
					if (awaiter.cancelRequested == true)
					{
						awaiter.cancelAccepted = true;
						return null;
					}
				}

				// Probes with the close animation, without InitialTransform, and negates the
				// translation to get the vector back to the origin.
				var lastTransform = this.GetLastTransform(closeAnimation, applyInitialTransform: false);
				var lastTranslation = -Helper.Translation(lastTransform.AsMatrix);
				var homingStepRate = this.GetHomingStepRate(lastTranslation);
				Animation animation;
				// When the draw is at or below the rate from SmoothStep2, the step move whose
				// displacement best matches that vector is used. With no step sequences, a random
				// intermediate is used instead.
				if (this.random.NextDouble() <= homingStepRate)
				{
					Vector3 resultTranslation;
					animation = this.FindOptimalTranslationXZAnimation(
						this.stepSequences,
						lastTranslation,
						out resultTranslation) ?? this.ChoiceOne(intermediateAnimations);
				}
				else
				{
					animation = this.ChoiceOne(intermediateAnimations);
				}

				var note = this.AddNote(animation);
				duration += note.MainDuration;
			}

			// An overshooting last note is dropped, so the filled time may end below the remaining
			// duration.
			if (duration > remainingDuration)
			{
				this.RemoveLastNote();
			}

			this.AddNote(closeAnimation);

			this.sequence.SetRepeatFromLastNote();

			// Measured from the spine with InitialTransform applied, so it points from the end of
			// the dance back to the origin.
			Vector3 targetTranslation = this.GetTargetTranslation(closeAnimation);

			int? newAngleIndex = null;

			this.AddTurnAndWalk(ref targetTranslation, ref newAngleIndex);

			// Flips the lowest bit, so 6 becomes 7 and 7 becomes 6. If the first walk returned
			// early, the value stays null and the second call picks its own direction.
			newAngleIndex = newAngleIndex ^ 1;
			this.AddTurnAndWalk(ref targetTranslation, ref newAngleIndex);

			this.AddResetTurn(targetTranslation);

			targetTranslation = this.GetTargetTranslation(closeAnimation);
			if (this.translationSequences.Count > 0)
			{
				// Each pass appends the homing move nearest the remaining vector. It stops once
				// that move's reach covers the remaining length (within 1e-5), when none exists,
				// or after MaximumHomingNotes passes.
				for (int i = 0; i < this.MaximumHomingNotes; i++)
				{
					Vector3 resultTranslation;
					var animation = this.FindOptimalTranslationXZAnimation(
						this.translationSequences,
						targetTranslation,
						out resultTranslation);
					if (animation == null)
					{
						break;
					}

					this.AddNote(animation).Fade.Duration = 0.0f;

					if (LengthXZ(ref resultTranslation) >= LengthXZ(ref targetTranslation) - 0.00001f)
					{
						break;
					}

					// Re-measured because the note just added moved the end position.
					targetTranslation = this.GetTargetTranslation(closeAnimation);
				}
			}

			this.sequence.Compile();
			// The final pass seeds the first note with InitialTransform, so the whole dance is
			// placed in world space.
			this.UpdateTransform(this.sequence, useInitialTransform: true);

			return this.sequence;
		}

		private Vector3 GetTargetTranslation(Animation dummyAnimation)
		{
			return -Helper.Translation(this.GetLastSpineTransform(dummyAnimation, applyInitialTransform: true).AsMatrix);
		}

		// 骨盤固定位置の移動量を返す
		private DualQuaternion GetLastSpineTransform(Animation dummyLastAnimation, bool applyInitialTransform)
		{
			// The probe note is removed again after the spine transform is read, so the sequence's
			// note count is unchanged on return.
			this.AddNote(dummyLastAnimation);
			this.sequence.Compile();

			this.UpdateTransform(this.sequence, applyInitialTransform);

			var result = this.sequence.GetSpineLastWorldTransform(this.player);
			this.RemoveLastNote();
			return result;
		}

		// ノードの最後のアニメーションでの移動量を返す
		private DualQuaternion GetLastTransform(Animation dummyLastAnimation, bool applyInitialTransform)
		{
			this.AddNote(dummyLastAnimation);
			this.sequence.Compile();

			this.UpdateTransform(this.sequence, applyInitialTransform);

			var notes = this.sequence.Notes;
			var note = notes[notes.Count - 1];
			// The probe is removed before returning. Its transform object still holds the value
			// computed for it.
			this.RemoveLastNote();

			return note.Transform;
		}

		private float GetHomingStepRate(Vector3 translation)
		{
			return Helper.SmoothStep2(this.MinimumHomingStepZoneRadius, this.MaximumHomingStepZoneRadius, LengthXZ(ref translation));
		}

		private AnimationNote AddNote(Animation animation)
		{
			var note = new AnimationNote()
			{
				Name = animation.Name,
				Animation = animation,
				Duration = animation.Duration,
				MoveContext = animation.MoveContext,
				Fade = new AnimationFade()
				{
					Blend = AnimationBlend.Linear,
					Duration = this.FadeDuration,
				},
				Transform = new RefDualQuaternion()
				{
					Value = DualQuaternion.Identity,
				},
			};

			this.sequence.Notes.Add(note);
			return note;
		}

		private Animation ChoiceOne(IList<Animation> animations)
		{
			// Uniform pick. Callers make sure the list is not empty.
			return animations[this.random.Next(animations.Count)];
		}
	}

	/// <summary>
	/// Bundles a generated sequence, the exception it ended with, and the time taken.
	/// </summary>
	public class ResultSequence
	{
		public AnimationSequence Sequence;
		public Exception Exception;
		public TimeSpan ComputationTime;
	}

	/// <summary>
	/// シーケンス生成の待機
	/// </summary>
	public class SequenceAwaiter : IMediaAwaiter<ResultSequence>
	{
		/// <summary>
		/// Written by the generating thread and read by the caller.
		/// </summary>
		internal bool isCompleted;
		internal bool cancelRequested;
		internal bool cancelAccepted;
		internal ResultSequence result;
		internal float progress;

		public SequenceAwaiter()
		{
		}

		public float Progress
		{
			get
			{
				return this.progress;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return this.isCompleted;
			}
		}

		public ResultSequence GetResult()
		{
			return this.result;
		}

		/// <summary>
		/// 処理のキャンセルをリクエストして、キャンセルされるまで待機する
		/// </summary>
		public void Cancel()
		{
			this.cancelRequested = true;
			while (true)
			{
				// Generate sets cancelAccepted only while filling intermediate notes. A request
				// arriving later ends the wait only once isCompleted is set.
				if (this.cancelAccepted == true || this.isCompleted == true)
				{
					break;
				}

				Thread.Sleep(0);
			}
		}
	}
}
