/*
 * Each frame writes Movement as |Horizontal| plus Vertical, counting negative Vertical as 0 unless
 * BackwardEnabled, which uses its absolute value. The three parameters are looked up once in
 * Awake; if any is missing, Update does nothing.
 */
using UnityEngine;

namespace Cyvanix.Dornetro		
{
	[RequireComponent(typeof(DornetroAutomaton))]
	[ExecuteInEditMode]
	public class DornetroAutomatonParameterProcessor : MonoBehaviour {

		public DornetroAutomaton Automaton
		{
			get {
				return GetComponent<DornetroAutomaton>();
			}
		}

		public bool BackwardEnabled;

		private AutomatonParameter horizontal, vertical, movement;

		void Awake()
		{
			var automaton = this.Automaton.Automaton;
			if (automaton != null) {
				horizontal = automaton.GetFloatParameter("Horizontal");
				vertical = automaton.GetFloatParameter("Vertical");
				movement = automaton.GetFloatParameter("Movement");
			}
		}

		// Update is called once per frame
		void Update ()
		{
			if (Automaton.Automaton!=null && horizontal != null && vertical != null && movement != null) {
				var v = vertical.FloatValue;
				// E.g. Horizontal -0.5, Vertical -0.3 gives 0.5, or 0.8 with BackwardEnabled.
				v = BackwardEnabled ? Mathf.Abs( v ) : Mathf.Clamp(v, 0, float.PositiveInfinity);
				var value = Mathf.Abs( horizontal.FloatValue ) + v;
				movement.FloatValue = value;
			}
		}
	}
}
