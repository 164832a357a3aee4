using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Serializable state-machine data: states with layout rects, transitions between them, and
	/// named parameters.
	/// </summary>
	[System.Serializable]
	/// <summary>
	/// Automaton.
	/// </summary>
	public class Automaton
	{
		/// <summary>
		/// The name.
		/// </summary>
		public string Name;

		/// <summary>
		/// The rect.
		/// </summary>
		public Rect Rect = new Rect(0.0f, 0.0f, 1024.0f, 1024.0f);

		/// <summary>
		/// The margin.
		/// </summary>
		public RectOffset Margin = new RectOffset(16.0f, 16.0f, 16.0f, 16.0f);

		/// <summary>
		/// The layout quantization.
		/// </summary>
		public bool LayoutQuantization = true;

		/// <summary>
		/// The quantization unit.
		/// </summary>
		public Vector2 QuantizationUnit = new Vector2(16.0f, 16.0f);

		/// <summary>
		/// The states.
		/// </summary>
		public List<AutomatonState> States = new List<AutomatonState> { AutomatonState.CreateDefault() };

		/// <summary>
		/// The parameters.
		/// </summary>
		public List<AutomatonParameter> Parameters = new List<AutomatonParameter>();

		/// <summary>
		/// Quantize the specified rect.
		/// </summary>
		/// <returns>The rect as quantized.</returns>
		/// <param name="rect">Rect.</param>
		public void Quantize(ref Rect rect)
		{
			// Snaps each value to the nearest multiple of the unit, with halves rounding up; for
			// example with a unit of 16, x=23 becomes 16 and x=24 becomes 32.
			if (LayoutQuantization)
			{
				var halfUnit = QuantizationUnit * 0.5f;
				// C# % keeps the sign of the dividend, so negative coordinates do not snap the
				// same way.
				rect.x -= ((rect.x + halfUnit.x) % QuantizationUnit.x) - halfUnit.x;
				rect.y -= ((rect.y + halfUnit.y) % QuantizationUnit.y) - halfUnit.y;
				rect.width -= ((rect.width + halfUnit.x) % QuantizationUnit.x) - halfUnit.x;
				rect.height -= ((rect.height + halfUnit.y) % QuantizationUnit.y) - halfUnit.y;
			}
		}

		/// <summary>
		/// Fits the layout.
		/// </summary>
		public void FitLayout()
		{
			// Moves every state so the layout's top-left sits at the margin, then sizes Rect to
			// enclose the layout plus margins.
			var bounds = Bounds;
			States.ForEach(s =>
			{
				s.Rect.x -= bounds.xMin - Margin.left;
				s.Rect.y -= bounds.yMin - Margin.top;
			});

			Rect = new Rect(0.0f, 0.0f, bounds.width + Margin.horizontal, bounds.height + Margin.vertical);
		}

		/// <summary>
		/// Gets the bounds.
		/// </summary>
		/// <value>The bounds.</value>
		public Rect Bounds
		{
			get
			{
				// With no states the result is built from infinities, and FitLayout then spreads
				// them into the state rects.
				var min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
				var max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
				States.ForEach(s =>
				{
					min.x = Mathf.Min(min.x, s.Rect.xMin);
					min.y = Mathf.Min(min.y, s.Rect.yMin);
					max.x = Mathf.Max(max.x, s.Rect.xMax);
					max.y = Mathf.Max(max.y, s.Rect.yMax);
				});

				return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
			}
		}

		/// <summary>
		/// Gets the specified parameter.
		/// </summary>
		/// <returns>The parameter.</returns>
		/// <param name="parameterName">Parameter name.</param>
		public AutomatonParameter GetParameter(string parameterName)
		{
			// Matches the name only; the type is not checked.
			return Parameters.FirstOrDefault(i => i.Name == parameterName);
		}

		/// <summary>
		/// Gets the boolean parameter.
		/// </summary>
		/// <returns>The boolean parameter.</returns>
		/// <param name="parameterName">Parameter name.</param>
		public AutomatonParameter GetBooleanParameter(string parameterName)
		{
			return Parameters.FirstOrDefault(i => i.Name == parameterName && i.Type == AutomatonParameterType.Boolean);
		}

		/// <summary>
		/// Gets the float parameter.
		/// </summary>
		/// <returns>The float parameter.</returns>
		/// <param name="parameterName">Parameter name.</param>
		public AutomatonParameter GetFloatParameter(string parameterName)
		{
			return Parameters.FirstOrDefault(i => i.Name == parameterName && i.Type == AutomatonParameterType.Float);
		}

		/// <summary>
		/// Set the specified parameterName and value.
		/// </summary>
		/// <param name="parameterName">Parameter name.</param>
		/// <param name="value">Value.</param>
		public bool Set(string parameterName, bool value)
		{
			var p = GetParameter(parameterName);
			if (p == null)
			{
				return false;
			}

			p.BooleanValue = value;
			return true;
		}

		/// <summary>
		/// Set the specified parameterName and value.
		/// </summary>
		/// <param name="parameterName">Parameter name.</param>
		/// <param name="value">Value.</param>
		public bool Set(string parameterName, float value)
		{
			var p = GetParameter(parameterName);
			if (p == null)
			{
				return false;
			}

			p.FloatValue = value;
			return true;
		}

		/// <summary>
		/// Resets the triggers.
		/// </summary>
		/// <returns>The triggers.</returns>
		/// <param name="transition">Transition.</param>
		public void ResetTriggers(AutomatonTransition transition)
		{
			// Trigger conditions are turned back off once their transition has been taken.
			foreach (var c in transition.Conditions.Where((condition) => condition.Trigger))
			{
				Set(c.Parameter, false);
			}
		}

		/// <summary>
		/// Validate this instance.
		/// </summary>
		public void Validate()
		{
		}

		public AutomatonState DefaultState
		{
			get
			{
				return States.FirstOrDefault(i => i.IsDefault);
			}

			set
			{
				// Null is accepted and clears IsDefault on every state; a state outside States
				// throws.
				if (value != null && States.Contains(value) == false)
				{
					throw new System.Exception("This value does not contain.");
				}

				States.ForEach(i => i.IsDefault = (i == value));
			}
		}
	}

	[System.Serializable]
	public class AutomatonState
	{
		public bool IsDefault;
		public string Name;
		public Rect Rect;

		[SerializeField]
		string link;
		/// <summary>
		/// Stored as a string because Unity does not serialize Guid; an empty string reads back as
		/// Guid.Empty.
		/// </summary>
		public Guid AnimationLink
		{
			get
			{
				if (string.IsNullOrEmpty(link))
				{
					return Guid.Empty;
				}

				// A link that is not a valid Guid string throws here.
				return new Guid(link);
			}

			set
			{
				link = value.ToString();
			}
		}
		public Animation Animation;
		[SerializeField]
		public Vector3 repeatTranslation;
		[SerializeField]
		public Quaternion repeatRotation = Quaternion.identity;
		/// <summary>
		/// Only the rotation and translation are stored; the dual quaternion is rebuilt on every
		/// read.
		/// </summary>
		public DualQuaternion RepeatTransformation
		{
			get
			{
				return DualQuaternion.CreateFromRotationPosition(repeatRotation, repeatTranslation);
			}
			set
			{
				repeatRotation = value.Real;
				repeatTranslation = value.AsMatrix.Translation();
			}
		}
		public List<AutomatonTransition> Transitions = new List<AutomatonTransition>();

		/// <summary>
		/// Create default instance.
		/// </summary>
		/// <returns>Default automaton state.</returns>
		internal static AutomatonState CreateDefault()
		{
			var result = new AutomatonState();
			result.IsDefault = true;
			result.Name = "Default";
			result.Transitions = new List<AutomatonTransition>();
			result.Rect = CreateRect(new Vector2(16.0f, 16.0f));
			return result;
		}

		/// <summary>
		/// Create default layout rect.
		/// </summary>
		/// <returns>Default layout rect.</returns>
		public static Rect CreateRect(Vector2 min)
		{
			// The default node is 208 by 48, that is 13 grid units of 16 wide and 3 units tall.
			return new Rect(min.x, min.y, 16.0f * 13, 48.0f);
		}
	}

	[System.Serializable]
	public class AutomatonTransition
	{
		public string Name;
		public string Next;
		public float Duration;
		public bool Atomic;
		public AnimationCurve BlendWeight;
		public List<AutomatonCondition> Conditions = new List<AutomatonCondition>();
	}

	[System.Serializable]
	public class AutomatonCondition
	{
		public AutomatonConditionType Type;
		public AutomatonFunction Function;
		public string Parameter;

		[SerializeField]
		bool booleanValue;

		[SerializeField]
		float floatValue;
		/// <summary>
		/// The trigger.
		/// </summary>
		public bool Trigger;

		/// <summary>
		/// Gets the value as float.
		/// </summary>
		/// <value>The value as float.</value>
		public float ValueAsFloat
		{
			get
			{
				return floatValue;
			}
		}

		/// <summary>
		/// Gets the value as boolean.
		/// </summary>
		/// <value>The value as boolean.</value>
		public bool ValueAsBoolean
		{
			get
			{
				return booleanValue;
			}
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <value>The value.</value>
		public object Value
		{
			set
			{
				if (value is bool)
				{
					booleanValue = (bool)value;
				}

				if (value is float)
				{
					floatValue = (float)value;
				}
			}
		}
	}

	[System.Serializable]
	public class AutomatonParameter
	{
		public AutomatonParameterType Type;
		public string Name;
		public bool BooleanValue;
		public float FloatValue;
	}

	/// <summary>
	/// Rect offset with float precision.
	/// </summary>
	[System.Serializable]
	public sealed class RectOffset
	{
		public float left;
		public float top;
		public float right;
		public float bottom;

		public RectOffset(float left, float top, float right, float bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public float horizontal
		{
			get
			{
				return left + right;
			}
		}

		public float vertical
		{
			get
			{
				return top + bottom;
			}
		}
	}
}
