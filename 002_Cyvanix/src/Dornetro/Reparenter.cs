/*
 * Moves named bones under other named bones whenever the attached automaton changes state. Start
 * subscribes to four automaton events: leaving a state uses LeaveSettings, while entering a state,
 * an aspect update and an animation load all use EnterSettings. For each setting whose state name
 * equals the current state's name, the bone and its new parent are looked up by name among all
 * descendants, and the bone is reparented with its local position and rotation reset, so it snaps
 * onto the parent's origin.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Cyvanix.Dornetro {
	[RequireComponent (typeof(DornetroAutomaton))]
	[AddComponentMenu("Dornetro/DornetroReparenters")]
	public class DornetroReparenters : MonoBehaviour {
		public bool Logging;
		public List<Reparenter> EnterSettings = new List<Reparenter>();
		public List<Reparenter> LeaveSettings = new List<Reparenter>();

		public DornetroAutomaton DornetroAutomaton {
			get { return GetComponent<DornetroAutomaton>(); }
		}

		/// <summary>
		/// Subscribing in Start means events raised before this component starts are not seen.
		/// </summary>
		void Start () {
			if (DornetroAutomaton != null) {
				DornetroAutomaton.StateEntered += OnEnteredState;
				DornetroAutomaton.StateLeaving += OnLeavingState;
				DornetroAutomaton.AspectUpdated += OnAspectUpdated;
				DornetroAutomaton.AnimationLoaded += OnAnimationLoaded;
			}
		}

		/// <summary>
		/// The handlers are removed when this component is destroyed, as the automaton may live on.
		/// </summary>
		void OnDestroy () {
			if (DornetroAutomaton != null) {
				DornetroAutomaton.StateEntered -= OnEnteredState;
				DornetroAutomaton.StateLeaving -= OnLeavingState;
				DornetroAutomaton.AspectUpdated -= OnAspectUpdated;
				DornetroAutomaton.AnimationLoaded -= OnAnimationLoaded;
			}
		}		

		private void OnLeavingState (DornetroAutomaton automaton) {
			OnStateChanged (automaton, LeaveSettings);
		}

		private void OnEnteredState (DornetroAutomaton automaton) {
			OnStateChanged (automaton, EnterSettings);
		}

		private void OnAspectUpdated (DornetroAutomaton automaton) {
			OnStateChanged (automaton, EnterSettings);
		}

		private void OnAnimationLoaded (DornetroAutomaton automaton) {
			OnStateChanged (automaton, EnterSettings);
		}		
		
		void OnStateChanged(DornetroAutomaton automaton, List<Reparenter> settings) {
			// Nothing happens while the automaton has no current state.
			if(settings!=null && automaton.Current!=null) {
				settings.ForEach (i => {
					if(i.WhereAutomatonState==automaton.Current.Name) {
						if(Logging) {
							Debug.Log (automaton.Current.Name);
						}
						// The first match in depth-first order is used if several descendants
						// share the name.
						GameObject bone = gameObject.ChildrenRecursive ().FirstOrDefault (j => j.name == i.Bone);
						if (bone != null) {
							GameObject parent = gameObject.ChildrenRecursive ().FirstOrDefault (j => j.name == i.ParentBone);
							if (parent != null) {
								bone.transform.parent = parent == null ? null : parent.transform;
								// Zero position and identity rotation place the bone exactly at
								// the parent's pivot, discarding its previous offset.
								bone.transform.localPosition = Vector3.zero;
								bone.transform.localRotation = Quaternion.identity;
							}
							else if(Logging && parent == null) {
								Debug.Log ("DornetroReparenters: Parent bone not found.");
							}
						}
						else if(Logging) {
							Debug.Log ("DornetroReparenters: " + i.Bone + " not found.");
						}
					}
				});
			}
		}
	}
	
	[Serializable]
	public class Reparenter {
		/// <summary>
		/// Compared by exact, case-sensitive string equality with the current state's name.
		/// </summary>
		public string WhereAutomatonState;
		public string Bone;
		public string ParentBone;
	}
}
