/*
 * Feeds Unity input into the parameters of the automaton held by the sibling DornetroAutomaton
 * component. Awake probes every configured axis and button and flags missing ones so that Update
 * skips them. Update then writes, in order, the enabled axes and buttons, the first touch's
 * movement delta and the pressed state of the on-screen buttons drawn by OnGUI. Because later
 * writes replace earlier ones, a touch overrides the Horizontal and Vertical axis values in the
 * same frame.
 */
namespace Cyvanix.Dornetro
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	[RequireComponent(typeof(DornetroAutomaton))]
	[AddComponentMenu("Dornetro/DornetroInputParameterBridge")]
	[ExecuteInEditMode]
	public class DornetroInputParameterBridge : MonoBehaviour
	{
		public bool MoveByTouch = true;
		public bool AxesEnabled = true;
		public bool BottonsEnabled = true;
		public List<Bridge> Axes = new List<Bridge> { new Bridge { Enabled = true, Source = "Horizontal", Target = "Horizontal" }, new Bridge { Enabled = true, Source = "Vertical", Target = "Vertical" } };
		public List<Bridge> Buttons = new List<Bridge> { new Bridge { Enabled = true, Source = "Jump", Target = "Jump" } };
		public bool ShowGUI;
		public List<GuiBridge> GuiButtons = new List<GuiBridge> { new GuiBridge { Enabled = true, Name = "Jump", Target = "Jump", Rect = new Rect(0, 0, 0.25f, 0.25f) } };

		/// <summary>
		/// This calls GetComponent on every access; RequireComponent keeps the component present.
		/// </summary>
		public DornetroAutomaton Automaton
		{
			get
			{
				return this.GetComponent<DornetroAutomaton>();
			}
		}

		private void Awake()
		{
			this.SetIgnoreSettings();
		}

		/// <summary>
		/// Input.GetAxisRaw and Input.GetButton throw UnityException for a name that is not defined
		/// in the input settings, and that exception is what marks a bridge Ignored here.
		/// </summary>
		public void SetIgnoreSettings()
		{
			if (this.Axes != null)
				this.Axes.ForEach(b => { try { Input.GetAxisRaw(b.Source); b.Ignored = false; } catch (UnityException) { b.Ignored = true; Debug.LogWarning(string.Format("Ignored: Input axis {0} is not found.", b.Source)); } });
			if (this.Buttons != null)
				this.Buttons.ForEach(b => { try { Input.GetButton(b.Source); b.Ignored = false; } catch (UnityException) { b.Ignored = true; Debug.LogWarning(string.Format("Ignored: Input button {0} is not found.", b.Source)); } });
		}

		public void ResetIgnoreSettings()
		{
			if (this.Axes != null)
				this.Axes.ForEach(b => { b.Ignored = false; });
			if (this.Buttons != null)
				this.Buttons.ForEach(b => { b.Ignored = false; });
		}

		private void OnGUI()
		{
			int w = Screen.width, h = Screen.height;
			if (!this.ShowGUI || this.GuiButtons == null)
				return;
			bool used = false;
			foreach (var i in this.GuiButtons.OrderBy(i => i.Depth))
			{
				// Rect holds fractions of the screen, so the default Jump rect from 0,0 to
				// 0.25,0.25 becomes 0,0 to 200,150 pixels on an 800 by 600 screen.
				Rect r = Rect.MinMaxRect(i.Rect.xMin * w, i.Rect.yMin * h, i.Rect.xMax * w, i.Rect.yMax * h);
				i.Value = GUI.RepeatButton(r, i.Name);
				used |= i.Value;
			}
			// Consuming the event while any button is held keeps later GUI code from handling the
			// same input.
			if (used)
				Event.current.Use();
		}

		private void Update()
		{
			// Axes and buttons, like the touch and GUI writes below, are written only when the inner
			// automaton exists.
			if (this.Automaton.Automaton != null)
			{
				if (this.AxesEnabled && this.Axes != null)
					this.Axes.ForEach(b => { if (b.Enabled && !b.Ignored) this.Automaton.Automaton.Set(b.Target, Input.GetAxisRaw(b.Source)); });
				if (this.BottonsEnabled && this.Buttons != null)
					this.Buttons.ForEach(b => { if (b.Enabled && !b.Ignored) this.Automaton.Automaton.Set(b.Target, Input.GetButton(b.Source)); });
			}
			if (this.MoveByTouch && this.Automaton.Automaton != null)
			{
				if (Input.touchCount > 0)
				{
					Touch touch = Input.GetTouch(0);

					this.Automaton.Automaton.Set("Horizontal", touch.deltaPosition.x);
					this.Automaton.Automaton.Set("Vertical", touch.deltaPosition.y);
				}
			}
			if (this.ShowGUI && this.GuiButtons != null && this.Automaton.Automaton != null)
			{
				// Value is whatever the latest OnGUI pass left, so a repeat button reads true only
				// while it is held.
				this.GuiButtons.ForEach(b =>
				{
					if (b.Enabled) this.Automaton.Automaton.Set(b.Target, b.Value);
				});
			}
		}
	}

	[Serializable]
	public sealed class Bridge
	{
		public string Source;
		public string Target;
		public bool Enabled;
		public bool Ignored { get; set; }
	}

	[Serializable]
	public sealed class GuiBridge
	{
		public string Name;
		public string Target;
		public bool Value;
		public bool Enabled;
		public Rect Rect;
		public int Depth;
	}
}
