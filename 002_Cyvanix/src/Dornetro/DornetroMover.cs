using UnityEngine;

namespace Cyvanix.Dornetro {
	/// <summary>
	/// Dornetro Mover.
	/// </summary>
	[AddComponentMenu ("Dornetro/DornetroMover")]
	[RequireComponent (typeof (DornetroAutomaton), typeof (CharacterController))]
	[ExecuteInEditMode]
	public class DornetroMover : MonoBehaviour {
		/// <summary>
		/// Speed gained per second at full Vertical input, before drag and the SpeedLimit clamp.
		/// </summary>
		public float Power = 30.0f;
		public float SpeedLimit = 10.0f;
		public float Drag = 5.0f;
		public bool Negative = true;
		public float TurningSpeed = 1.0f;

		public float Velocity;

		public bool UseGravity = true;

		public bool BackwardEnabled;

		public bool Collidable = true;

		public DornetroAutomaton Automaton {
			get { return GetComponent<DornetroAutomaton> (); }
		}

		/// <summary>
		/// 駆動パラメータを初期化します。
		/// </summary>
		private void Awake ()
		{
			var automaton = Automaton.Automaton;
			if (automaton != null)
			{
				// Looked up once; if the automaton has no parameter with this name, turning or
				// forward drive is skipped in Step.
				horizontal = automaton.Parameters.Find (p => p.Name == "Horizontal");
				vertical = automaton.Parameters.Find (p => p.Name == "Vertical");
			}
		}

		/// <summary>
		/// 指定された時間だけゲームオブジェクトを進めます。
		/// </summary>
		/// <param name="deltaTime"></param>
		private void Step (float deltaTime)
		{
			var automaton = Automaton.Automaton;
			if (automaton != null) {
				if(horizontal!=null)
				{
					transform.localRotation *= Quaternion.AngleAxis (horizontal.FloatValue * TurningSpeed * deltaTime, Vector3.up);
				}
				var velocity = Velocity;
				if(vertical!=null) {
					velocity += vertical.FloatValue * Power * deltaTime;
					// Drag scales by Time.deltaTime rather than deltaTime, so each step keeps 1 -
					// Drag*dt of the speed; with Drag 5 at 60 fps that is about 0.917. A frame
					// time of 0.2 s or more stops the mover rather than turning it round.
					velocity *= Mathf.Max(0f, 1f - Drag * Time.deltaTime);
					if(BackwardEnabled) {
						velocity = Mathf.Clamp (velocity, -SpeedLimit, SpeedLimit);
					} else {
						velocity = Mathf.Clamp (velocity, 0f, SpeedLimit);
					}
					Velocity = velocity;
				}
				// Negative flips only the applied step; the stored Velocity keeps its own sign, so
				// clamping and drag always work on the unflipped value.
				if (Negative) {
					velocity = -velocity;
				}

				Move (transform.localRotation * Vector3.forward * velocity * deltaTime);
			}
		}

		private void Update ()
		{
			Step (Time.deltaTime);
		}

		/// <summary>
		/// Gravity velocity, kept apart from the forward Velocity and applied only in FixedUpdate.
		/// </summary>
		Vector3 velocity;
		AutomatonParameter horizontal;
		AutomatonParameter vertical;

		private void FixedUpdate ()
		{
			if (UseGravity) {
				velocity += Physics.gravity * Time.fixedDeltaTime;
			}
			Move (velocity * Time.fixedDeltaTime);
			// Once grounded, the part of the velocity along gravity is removed, so fall speed does
			// not keep building while the character rests on the ground.
			GetComponent<CharacterController> ()._ (i => {
				if (i.isGrounded) {
					var normal = Physics.gravity.normalized;
					velocity -= Vector3.Dot (normal, velocity) * normal;
				}
			});
		}

		/// <summary>
		/// ゲームオブジェクトに並進速度を与えます。
		/// </summary>
		/// <param name="translation"></param>
		public void Move(Vector3 translation)
		{
			// Without an enabled CharacterController, or with Collidable off, the transform moves
			// directly and collision is skipped.
			var c = GetComponent<CharacterController> ();
			if(Collidable && c!=null && c.enabled)
			{
				c.Move (translation);
			}
			else
			{
				transform.localPosition += translation;
			}
		}
	}
}
