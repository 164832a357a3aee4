/*
 * Lets the user switch a character between pause, physics-only, animation-only and mixed ragdoll
 * modes, through an on-screen button grid or the public RagdollMode field. ApplyMode sets the
 * ragdoll physics flags and turns every DornetroAutomaton on the object on or off.
 * appliedRagdollMode records the last mode applied, so Update only reapplies after an outside
 * change. The mode is also reapplied whenever the automaton raises AspectUpdated, and that handler
 * is removed again in OnDestroy.
 */
using UnityEngine;

namespace Cyvanix.Dornetro {
  [AddComponentMenu("Dornetro/RagdollSwitch")]
  [RequireComponent(typeof(DornetroAutomaton))]
  public class RagdollSwitch : MonoBehaviour {
    private GUIStyle style;
    private RagdollMode appliedRagdollMode;

    public bool ShowGUI = true;
    public bool DisableColliderOfCharacterControllerOnStart = true;
    public RagdollMode RagdollMode = RagdollMode.DecorativeAutomaton;

    /// <summary>
    /// The grid index is cast straight to RagdollMode, so this order must follow the enum's numeric
    /// values. Three columns lay the six buttons out in two rows.
    /// </summary>
    private static readonly GUIContent[] items = {
      new GUIContent("Pause"),
      new GUIContent("Hybrid\n(Decorative physics only)"),
      new GUIContent("Ragdoll\n(Full physics only)"),
      new GUIContent("Kinematic+Automaton\n(Animation only)"),
      new GUIContent("Hybrid+Automaton\n(Decorative)"),
      new GUIContent("Ragdoll+Automaton\n(Full featured)"),
    };

    // Use this for initialization
    void Start() {
      // Runs before the first ApplyMode, so the starting mode is set up with the controller
      // collider already off.
      if (DisableColliderOfCharacterControllerOnStart) {
        GetComponent<CharacterController>().enabled = false;
      }
      this.ApplyMode(this.RagdollMode);
      // Reapplies the current mode after each aspect update from the automaton.
      GetComponent<DornetroAutomaton>()._(i => {
        i.AspectUpdated += this.AspectUpdated;
      });
    }

    void OnDestroy() {
      GetComponent<DornetroAutomaton>()._(i => {
        i.AspectUpdated -= this.AspectUpdated;
      });
    }

    void AspectUpdated(DornetroAutomaton automaton) {
      this.ApplyMode(this.RagdollMode);
    }

    void Update() {
      // Picks up changes to RagdollMode made from outside, such as by another script. ApplyMode
      // records the mode, so this runs once per change.
      if (this.appliedRagdollMode != this.RagdollMode) {
        this.ApplyMode(this.RagdollMode);
      }
    }

    void OnGUI() {
      if (!ShowGUI) {
        return;
      }
      // The button style is fetched on the first OnGUI call and then reused.
      if (style == null) {
        style = GUI.skin.GetStyle("button");
      }
      GUILayout.Label("Dornetro");
      GUILayout.Label("Ragdoll Switcher (Physics / Automaton)");
      var mode = this.RagdollMode;
      this.RagdollMode = (RagdollMode)GUILayout.SelectionGrid((int)this.RagdollMode, items, 3, style,
        GUILayout.Height(100));
      // The mode is applied at once on a click, which updates appliedRagdollMode so Update does
      // not apply it a second time.
      if (mode != this.RagdollMode) {
        this.ApplyMode(this.RagdollMode);
      }
    }

    private void SetDornetroAutomatonAlive(bool value) {
      foreach (var i in GetComponents<DornetroAutomaton>()) {
        i.SetAlive(value);
      }
    }

    public void ApplyMode(RagdollMode ragdollMode) {
      // Recorded before the switch, so a value with no case still counts as applied and is not
      // retried every frame.
      this.appliedRagdollMode = ragdollMode;
      switch (ragdollMode) {
        // Pause and Automaton pass the same flags; the two differ only in whether the automatons
        // are alive. DecorativePhysics/DecorativeAutomaton and Ragdoll/RagdollAutomaton pair up
        // the same way.
        case RagdollMode.Pause:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, false, false, false);
          SetDornetroAutomatonAlive(false);
          break;
        case RagdollMode.DecorativePhysics:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, false, false, true);
          SetDornetroAutomatonAlive(false);
          break;
        case RagdollMode.Ragdoll:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, true, true, true);
          SetDornetroAutomatonAlive(false);
          break;
        case RagdollMode.Automaton:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, false, false, false);
          SetDornetroAutomatonAlive(true);
          break;
        case RagdollMode.DecorativeAutomaton:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, false, false, true);
          SetDornetroAutomatonAlive(true);
          break;
        case RagdollMode.RagdollAutomaton:
          DornetroPhysicsHelper.ApplyRagdoll(this.gameObject, true, true, true);
          SetDornetroAutomatonAlive(true);
          break;
      }
    }
  }
}
