// Stands in for UnityEngine.Events and UnityEngine.UI (uGUI): component state and events, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();

		// A copy for Instantiate: listeners on objects of the cloned tree go to their copies.
		internal UnityEventBase Copy(Dictionary<object, object> map)
		{
			UnityEventBase copy = (UnityEventBase)MemberwiseClone();
			copy.calls = calls.ConvertAll(d => d.Target != null && map.TryGetValue(d.Target, out object target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return gameObject.MakeRect(); } }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color pressedColor { get; set; }
		public static ColorBlock defaultColorBlock
		{
			get
			{
				// Only the normal and pressed colours are set, so the rest stay zero,
				// colorMultiplier included; Unity's default block also sets the highlighted,
				// selected and disabled colours, a multiplier of 1 and a fade of 0.1 seconds.
				return new ColorBlock
				{
					normalColor = Color.white,
					pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1),
				};
			}
		}
	}

	public struct SpriteState { }

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public SpriteState spriteState { get; set; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool on;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float min, max = 1, current;
		bool whole;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return min; } set { min = value; Set(current); } }
		public float maxValue { get { return max; } set { max = value; Set(current); } }
		public bool wholeNumbers { get { return whole; } set { whole = value; Set(current); } }
		public float value { get { return whole ? Mathf.Round(current) : current; } set { Set(value); } }

		// Clamped to min..max, rounded for whole numbers; onValueChanged only on a change.
		void Set(float input)
		{
			float v = Mathf.Clamp(input, min, max);
			if (whole) v = Mathf.Round(v);
			if (v == current) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable { }

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string current = string.Empty;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public string text
		{
			get { return current; }
			set
			{
				string v = value ?? string.Empty;
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
	}

	public class Outline : UIBehaviour { }
}
