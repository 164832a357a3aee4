/*
 * Drives a state machine of animation states on the sibling DornetroDocument. Each frame it
 * advances time by a randomly deviated speed, checks the current state's transitions against
 * parameters and normalized time, and switches state, while the nested helper tracks the
 * cross-fade from the previous state. On start, once the registrar reports no error, animations
 * are loaded per distinct link and assigned to states. Child model renderers are enabled only
 * after both a document update and animation loading have been reported.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
	[AddComponentMenu("Dornetro/DornetroAutomaton")]
	[RequireComponent(typeof(DornetroDocument))]
	[ExecuteInEditMode]
	public class DornetroAutomaton : MonoBehaviour, DornetroDocumentDependency
	{
		public bool Logging;

		public event Action<DornetroAutomaton> StateEntered;
		public event Action<DornetroAutomaton> StateLeaving;
		public event Action<DornetroAutomaton> AspectUpdated;
		public event Action<DornetroAutomaton> AnimationLoaded;

		[HideInInspector] public Automaton Automaton = new Automaton();

		public readonly DocumentRegistrar Registrar = DocumentRegistrar.DornetroPagedAssets ("animation");

		private readonly Dictionary<Guid, Animation> animations = new Dictionary<Guid, Animation> ();

		public IEnumerable<Animation> LoadedAnimations {
			get {
				// States that share an animation yield it once per state, so duplicates are
				// possible.
				return Automaton.States.Select(i => i.Animation).Where(i => i != null);
			}
		}

		public float Speed = 1;
		public readonly DornetroAutomatonTransitionStates TransitionStates = new DornetroAutomatonTransitionStates();

		private AutomatonState current;
		public AutomatonState Current {
			get {
				return current;
			}
			// Only a non-null state touches the document; assigning null leaves the last animation
			// in place and does not reset this component's Time.
			protected set {
				current = value;
				if (current != null) {
					DornetroDocument.ResetBones ();
					DornetroDocument.SetAnimation (current.Animation);
					DornetroDocument.SetAnimationTime (0);
				}
			}
		}
		/// <summary>
		/// Last animation pushed by Update, so SetAnimation is called only when the state's
		/// animation changes.
		/// </summary>
		private Animation currentAnimation;

		public DornetroDocument DornetroDocument {
			get {
				return GetComponent<DornetroDocument> ();
			}
		}

		public float Time { get; protected set; }
		/// <summary>
		/// Returns 1 with no state, animation or positive duration, so Update treats such a state
		/// as ended every frame; e.g. Time 1.5 over Duration 2 gives 0.75.
		/// </summary>
		public float NormalizedTime {
			get {
				if (Current == null || Current.Animation == null)
					return 1;
				if (Current.Animation.Duration <= 0)
					return 1;
				return Time / Current.Animation.Duration;
			}
		}

		[SerializeField] private bool alive = true;

		public bool Alive {
			get {
				return alive;
			}
			set {
				alive = value;
			}
		}

		/// <summary>
		/// Acts only on a change: going dead clears the document's animation, coming alive restarts
		/// from the default state via Reset.
		/// </summary>
		public void SetAlive(bool value) {
			if (Alive != value) {
				Alive = value;
				if (!value) {
					DornetroDocument._(i => {
						i.SetAnimation(null);
					});
				}
				else {
					Reset();
				}
			}
		}

		public float SpeedDeviationRatio;
		[System.NonSerialized]
		public System.Random Random;

		/// <summary>
		/// The factor is uniform in [1 - ratio, 1 + ratio], from the seeded Random when one is set;
		/// e.g. Speed 1, ratio 0.2 gives 0.8 to 1.2.
		/// </summary>
		public float GetDeviatedSpeed() {
			if (Random != null)
				return Speed * ((float)(Random.NextDouble () * 2 - 1) * SpeedDeviationRatio + 1);
			else
				return Speed * (UnityEngine.Random.Range (-1f, 1f) * SpeedDeviationRatio + 1);
		}

		public void Update()
		{
			if (!Alive)
				return;
			
			var lastState = Current;
			var deltaTime = UnityEngine.Time.deltaTime * GetDeviatedSpeed();

			Time += deltaTime;
			TransitionStates.Update (deltaTime);

			// Measured before any transition, so a loop's repeat transformation and time wrap
			// belong to the state that just ended.
			var animationEnded = NormalizedTime >= 1;
			if (animationEnded) {
				ApplyRepeatTransformation ();
			}

			AutomatonState transitionedState = null;
			if (lastState != null && TransitionStates.CanEnter) {
				// The first transition whose conditions all hold wins; a transition with no
				// conditions never fires.
				var transition = lastState.Transitions.FirstOrDefault(b => Evaluate(b.Conditions));
				var nextState = transition != null ? Automaton.States.Find(s => s.Name == transition.Next) : null;
				// TryEnter stores the outgoing state and its unwrapped Time as the blend source.
				if (nextState != null && TransitionStates.TryEnter(current, transition, Time)) {
					Automaton.ResetTriggers(transition);
					transitionedState = nextState;
				}
			}

			if (animationEnded && lastState != null && lastState.Animation != null) {
				// Wraps into the next loop, e.g. Time 2.1 over Duration 2 becomes 0.1.
				Time -= lastState.Animation.Duration;
			}

			if (transitionedState != null) {
				if (StateLeaving != null) StateLeaving (this);
				// Zeroed before the setter runs, which also puts the document's animation time at
				// 0.
				Time = 0;
				Current = transitionedState;
				if (StateEntered != null) StateEntered (this);
			}

			if (Current != null && Current.Animation != currentAnimation) {
				DornetroDocument.SetAnimation (Current.Animation);
				currentAnimation = Current.Animation;
			}

			if (Current != null && TransitionStates.Playing) {
				// Blends from the previous animation at its own clock; otherwise the current
				// animation gets full weight.
				DornetroDocument.SetAnimationBlend (TransitionStates.PreviousState.Animation, TransitionStates.PreviousAnimationTime, TransitionStates.BlendAmount);
			}
			else {
				DornetroDocument.SetAnimationBlend (null, 0, 1);
			}
			if (lastState != null && lastState.Animation != null)
				DornetroDocument.SetAnimationTime (Time);
		}

		public void ApplyRepeatTransformation()
		{
			if (current != null) {
				// Per completed loop, the state's rotation is composed onto the local rotation,
				// then its translation, turned by the new rotation, is added to the position, so
				// motion accumulates cycle by cycle.
				transform.localRotation = current.RepeatTransformation.Real * transform.localRotation;
				transform.localPosition += transform.localRotation * Helper.Translation (current.RepeatTransformation.AsMatrix);
			}
		}

		public class DornetroAutomatonTransitionStates
		{
			public bool Playing { get; protected set; }
			public AutomatonState PreviousState { get; protected set; }
			public AutomatonTransition Transition { get; protected set; }
			public float PreviousAnimationTime { get; protected set; }
			public float Time { get; protected set; }
			public float NormalizedTime {
				get {
					if (Transition == null || Transition.Duration <= 0)
						return 1;
					return Time / Transition.Duration;
				}
			}

			/// <summary>
			/// Refuses only while an atomic transition is still playing; otherwise any running
			/// blend is replaced and restarts at 0.
			/// </summary>
			public bool TryEnter(AutomatonState previousState, AutomatonTransition transition, float animationTime) {
				if (!CanEnter)
					return false;

				PreviousState = previousState;
				Transition = transition;
				PreviousAnimationTime = animationTime;
				Time = 0;
				Playing = true;
				return true;
			}

			public void Update(float deltaTime) {
				if (Playing) {
					Time += deltaTime;
					if (PreviousState != null && PreviousState.Animation != null) {
						// The outgoing animation keeps looping during the fade, wrapping by its
						// duration.
						if ((PreviousAnimationTime += deltaTime) >= PreviousState.Animation.Duration) {
							PreviousAnimationTime -= PreviousState.Animation.Duration;
						}
					}
					if (Time >= Transition.Duration) {
						Playing = false;
					}
				}
			}

			/// <summary>
			/// A new transition may start unless the playing one is atomic.
			/// </summary>
			public bool CanEnter {
				get {
					return !Playing || Transition == null || !Transition.Atomic;
				}
			}

			public AutomatonTransition ActiveTransition {
				get {
					if (Playing)
						return Transition;
					return null;
				}
			}

			/// <summary>
			/// 1 when idle; otherwise the transition's curve at normalized time if it has keys,
			/// else linear, e.g. 0.25 s into a 0.5 s fade gives 0.5.
			/// </summary>
			public float BlendAmount {
				get {
					var t = ActiveTransition;
					if (!Playing) {
						return 1;
					} else {
						var x = NormalizedTime;
						return (t.BlendWeight != null && t.BlendWeight.length > 0) ? t.BlendWeight.Evaluate(x) : x;
					}
				}
			}
		}

		bool Evaluate(List<AutomatonCondition> conditions)
		{
			// An empty list is false, not vacuously true.
			return conditions.Count > 0 && conditions.All(c => Evaluate(c));
		}

		/// <summary>
		/// parameterの比較
		/// </summary>
		bool Evaluate(AutomatonCondition c)
		{
			switch (c.Type) {
			case AutomatonConditionType.Time:
				{
					// Compares the current state's normalized time, so 1 means one full loop.
					return NormalizedTime >= c.ValueAsFloat;
				}
			case AutomatonConditionType.Boolean:
				{
					var p = Automaton.Parameters.Find (i => i.Name == c.Parameter);
					// An unknown parameter name fails the condition rather than throwing.
					if (p == null)
						return false;
					return p.BooleanValue == c.ValueAsBoolean;
				}
			case AutomatonConditionType.Float:
				{
					var p = Automaton.Parameters.Find (i => i.Name == c.Parameter);
					if (p == null)
						return false;
					switch (c.Function) {
					case AutomatonFunction.GreaterEqual:
						return p.FloatValue >= c.ValueAsFloat;
					case AutomatonFunction.GreaterThan:
						return p.FloatValue > c.ValueAsFloat;
					case AutomatonFunction.LessEqual:
						return p.FloatValue <= c.ValueAsFloat;
					case AutomatonFunction.LessThan:
						return p.FloatValue < c.ValueAsFloat;
					}
					// Any function other than the four comparisons fails.
					return false;
				}
			}
			return false;
		}

		public void LoadRegistry() {
			Registrar.Refresh ();
		}

		void Start()
		{
			// Loading and Reset run only when the registrar's callback reports no exception;
			// errors are logged and the state stays unset.
			Registrar.Awake (this, ex => {
				if (ex == null) {
					LoadRegistry();
					LoadAnimations ();
					Reset ();
				} else {
					Debug.LogException(ex);
				}
			}, false);

			DornetroDocument._(i => {
				i.DocumentUpdated += OnDocumentUpdated;
				// The document starts hidden; OnContentChanged turns child renderers on once
				// content is ready.
				i.AutoInvisible = true;
				i.AutoVisible = false;
			});
		}

		void OnDestroy()
		{
			DornetroDocument._(i => {
				i.DocumentUpdated -= OnDocumentUpdated;
			});
		}

		private bool aspectUpdated, animationLoaded;
		void OnDocumentUpdated ()
		{
			// Sets one of the two flags OnContentChanged needs.
			aspectUpdated = true;
			OnContentChanged ();

			this.AspectUpdated._(i => i (this));
		}

		public void Reset()
		{
			Current = Automaton != null ? Automaton.DefaultState : null;

			// Raised even when no default state exists and Current is null.
			if (StateEntered != null) StateEntered (this);
		}
			
		public void UnloadAnimations()
		{
			animations.Clear ();
		}
		
		public void LoadAnimations()
		{
			LoadAnimations(DornetroDocument, result => {
				animationLoaded = true;
				OnContentChanged ();

				this.AnimationLoaded._(i => i (this));
			});
		}

		void OnContentChanged()
		{
			if (Logging) {
				Debug.Log (string.Format("OnContentChanged: aspect = {0}, animation = {1}", aspectUpdated, animationLoaded));
			}
			// Both flags must be set, in either order, before renderers are enabled.
			if (!aspectUpdated || !animationLoaded)
				return;
			foreach (var model in GetComponentsInChildren<DornetroModel> ()) {
				model.SkinnedMeshRenderer._(renderer => renderer.enabled = true);
			}
		}
		
		public void LoadAnimations(DornetroDocument target, Action<bool> result)
		{
			UnloadAnimations ();

			var states = Automaton.States;
			// Distinct links, so states sharing an animation trigger one load whose result is
			// assigned to all of them.
			var animationIds = states.Select (s => s.AnimationLink).Distinct ().ToList ();
			int loading = animationIds.Count, loaded = 0;

			animationIds.ForEach (id => {

				// loadAnimation
				target.LoadAnimation(id, animation => {
					// An empty link returning nothing is expected and not warned about.
					if (id != Guid.Empty && animation == null) {
						Debug.LogWarning(string.Format("Animation {0} was not loaded.", id));
					}
					++loaded;

					for (int i = 0; i < states.Count; ++i) {
						if (states[i].AnimationLink == id)
							states[i].Animation = animation;
					}

					// The last callback to return reports completion; result is always passed
					// true, even when some loads fail.
					if (loading == loaded) {
						result(true);
					}
				});
			});

			// With no states no callback ever runs, so completion is reported here.
			if (loading == 0) {
				result(true);
			}
		}

		public IEnumerable<Guid> DependedDornetroDocuments {
			get {
				// Skips null states and empty links, but does not remove duplicates.
				return Automaton == null ? Enumerable.Empty<Guid>() : Automaton.States.Where(i => i != null).Select (i => i.AnimationLink).Where(i => i != Guid.Empty);
			}
		}

		public void SetAutomatonBooleanParameter(string parameterName)
		{
			Automaton.Set(parameterName, true);
		}

		public void ResetAutomatonBooleanParameter(string parameterName)
		{
			Automaton.Set(parameterName, false);
		}

		public void LogSingle(float value)
		{
			Debug.Log (value);
		}

	}
}
